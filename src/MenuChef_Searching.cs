/*
 * Shows the progress of a running chef search. The search ends when its time runs out, when
 * applied chefs already exist, or when the player pays gems for a quick search. Every finish path
 * calls HireManager.SearchFinished, hides the detail info and switches the chef panel to
 * SEARCH_FINISHED.
 */
using UnityEngine;
using Protocol;
using Melsanor;

public class MenuChef_Searching : MonoBehaviour 
{
	GameUI mGameUI;
	MenuPanel_Chef mChefMenuPanel;
	
	UISprite mProgressBar;
	
	// Use this for initialization
	void Awake () 
	{
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		mChefMenuPanel = mGameUI.transform.Find("MenuPanel_Chef").GetComponent<MenuPanel_Chef>();
		
		mProgressBar = transform.Find("Progress").GetComponent<UISprite>();
		transform.Find("SearchingLabel").GetComponent<UILabel>().text = StringTable.Get("str.searching.for.hire");
		
		transform.Find("BtnQuick/Txt").GetComponent<UILabel>().text = StringTable.Get("str.quick.search");
		// The cost label and the gem checks all read the same cost_quick_search setting.
		transform.Find("BtnQuick/Cost").GetComponent<UILabel>().text = GameDataManager.GetSetting("cost_quick_search").v_int.ToString();
		
		this.SetBtnHandler("BtnQuick", "OnBtnQuick");
	}

	// Use this for initialization
	void Start () 
	{
	    useGUILayout = false;
	}
	
	void OnEnable()
	{
		UIButton btnQuickSearch = transform.Find("BtnQuick").GetComponent<UIButton>();
		ulong cost = (ulong)GameDataManager.GetSetting("cost_quick_search").v_int;
		// The quick button's enabled state is set only on enable and is not updated while the
		// panel stays open.
		btnQuickSearch.isEnabled = UserDataManager.instance.userEnc.Gem >= cost;
	}
	
	void OnBtnQuick()
	{
		SoundManager.instance.PlayFx(FX.Button);
		
		ulong cost = (ulong)GameDataManager.GetSetting("cost_quick_search").v_int;
		
		// Gem is unsigned and the button is only checked on enable, so the gems are checked again
		// here; without enough gems the tap does nothing.
		if(UserDataManager.instance.userEnc.Gem < cost)
		{
			return;
		}
		// Gems are deducted and saved, and the gem label is refreshed before the search is
		// finished.
		UserDataManager.instance.userEnc.Gem -= cost;
		UserDataManager.instance.SaveUser();
		mGameUI.UpdateDiaLabel();
		
		HireManager.instance.SearchFinished();
		mChefMenuPanel.SetShowDetailInfo(false);
		mChefMenuPanel.ChangeUI(HIRE_STATE.SEARCH_FINISHED);
		
		SSUnityGameLib.SSUnityGameWebLog.Log("click_quick_search"
				, "chef_count", UserDataManager.instance.user.chefs.Count.ToString()
				, "max_floor", UserDataManager.instance.user.stores.Count.ToString()
				, "playtime", UserDataManager.instance.user.playtime.ToString());
		SSUnityGameLib.SSUnityGameWebLog.Log("use_diamond", "type", "quick_search", "amount", cost.ToString());
	}
	

	// Update is called once per frame
	void Update () 
	{
		// A non-empty applied list means results already exist, so the search finishes at once
		// without updating the progress bar.
		if(UserDataManager.instance.user.applied_chefs != null && UserDataManager.instance.user.applied_chefs.Count > 0)
		{
			HireManager.instance.SearchFinished();
			mChefMenuPanel.SetShowDetailInfo(false);
			mChefMenuPanel.ChangeUI(HIRE_STATE.SEARCH_FINISHED);
			return;
		}
		
		float remainTime = UserDataManager.instance.GetRemainingTimeToSearch();
		
		float interval = GameDataManager.GetSetting("interval_search").v_float;
		float bonus = UserDataManager.instance.GetSearchTimeBonusByPassiveSkill();
		// The passive skill bonus shortens the interval, for example 600 with a bonus of 0.1 gives
		// 540.
		interval *= (1.0f - bonus);
		// Remaining time counts up toward 0 while searching, so its absolute value shrinks. With
		// remainTime -135 and interval 540 the fill is 0.75.
		float fill = 1.0f - Mathf.Abs(remainTime) / interval;
		mProgressBar.fillAmount = fill;
		
		// Reaching 0 or above ends the search; this check runs every frame while the panel is
		// active.
		if(remainTime >= 0)
		{
			HireManager.instance.SearchFinished();
			mChefMenuPanel.SetShowDetailInfo(false);
			mChefMenuPanel.ChangeUI(HIRE_STATE.SEARCH_FINISHED);
		}
	}
	
	public void Refresh()
	{
		
	}
}
