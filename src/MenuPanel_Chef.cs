/*
 * Runs the chef menu panel, which switches between a hire view and a list view of the user's
 * chefs. Awake caches the scene, the UI and the hire submenus. Start builds the region tabs and
 * then opens the view that ShowListMenuFromStart asks for, and OnEnable brings the active view up
 * to date when the panel is shown again. In hire mode, ChangeUI shows the submenu that matches the
 * state read from HireManager. In list mode, SelectRegion lays out the tabs and calls LoadItems,
 * which fills an infinite table whose cells start the grade-up, fire, locate and buy-slot flows.
 */
using UnityEngine;
using System.Collections.Generic;
using Melsanor;
using SSUnityGameLib;
using Protocol;

public class MenuPanel_Chef : MonoBehaviour
{


	private GameScene mGameScene;
	private GameUI mGameUI;
	private Transform mList;
	

	private Transform mRootHire;
	private Transform mRootList;
	private UIInfiniteTableView mTableView;

		
	// Hire
	private HIRE_STATE mState;
	private MenuChef_SearchFinish mMenuSearchFinished;
	private MenuChef_Searching mMenuSearching;
	private MenuChef_SelectedChefInfo mMenuSelectedChefInfo;

	/// <summary>
	/// When true, Start opens the list view through OnBtnListMenu(false) instead of the hire view.
	/// </summary>
	public bool ShowListMenuFromStart = false;
	/// <summary>
	/// Slot count worked out at the last LoadItems: ChefCap, plus one buy-slot cell unless ChefCap
	/// equals max_chef_slot. Refresh and RefreshCell compare it against the current value to notice
	/// that a slot was bought.
	/// </summary>
	private int mCellCount = 0;

	private Transform mHireBadge, mListBadge;
	/// <summary>
	/// Tab 0 is the "all" tab. Any tab i above 0 maps to GameDataManager.instance.regions[i - 1].
	/// </summary>
	private int mSelectedTabIdx;
	/// <summary>
	/// Tells which of the two views is showing. OnEnable, Refresh and RefreshCell branch on it.
	/// </summary>
	private bool mIsHireMode = true;

	void Awake ()
	{
		mGameScene = GameObject.Find("MainGameObject").GetComponent<GameScene>();
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();

		mList = this.transform.Find("RootList/Panel/List");
		mTableView = mList.GetComponent<UIInfiniteTableView>();

		mRootHire = this.transform.Find("RootHire");
		mRootList = this.transform.Find("RootList");

		mHireBadge = transform.Find("BtnHireMenu/Badge");
		mListBadge = transform.Find("BtnListMenu/Badge");

		mMenuSearching = this.transform.Find ("RootHire/RootSearching").GetComponent<MenuChef_Searching>();
		mMenuSearchFinished = this.transform.Find ("RootHire/RootSearchFinish").GetComponent<MenuChef_SearchFinish>();
		mMenuSelectedChefInfo = this.transform.Find ("RootHire/RootSelectedChefInfo").GetComponent<MenuChef_SelectedChefInfo> ();

		transform.Find("Title").GetComponent<UILabel>().text = StringTable.Get ("str.title.chef");
		this.SetBtnHandler("BtnHireMenu", "OnBtnHireMenu");
		this.SetBtnHandler("BtnListMenu", "OnBtnListMenu");
		this.SetBtnHandler("BtnClose", "OnBtnClose");

		// Both submenus start hidden and ChangeUI turns on at most one of them. mState stays NONE
		// until it is first read from HireManager.
		mMenuSearching.gameObject.SetActive(false);
		mMenuSearchFinished.gameObject.SetActive(false);

		mState = HIRE_STATE.NONE;
	}

	void OnEnable()
	{
		CheckShowBadge();

		// The hire view reads the hire state again because it may have changed while the panel was
		// hidden. The list view only relabels the tabs and re-enables them by region ownership; it
		// does not call SelectRegion, so the current tab and list are kept.
		if (mIsHireMode) {
			mState = HireManager.instance.GetHireState ();
			ChangeUI (mState);
		} else {
			LoadRegionBtn(false);
		}
	}

	void Start ()
	{
		this.useGUILayout = false; 
		CheckShowBadge ();

		// Passing true selects tab 0, so the all-chefs list is loaded before either view opens.
		LoadRegionBtn(true);

		if (ShowListMenuFromStart)
		{
			// Passing false keeps the open-dialog check in place.
			OnBtnListMenu(false);
		}
		else
		{
			OnBtnHireMenu ();
		}
	}

	/// <summary>
	/// Tab i is child i of RootRegionBtn. Child 0 is the "all" tab and is always enabled. A child i
	/// above 0 shows regions[i - 1] and is enabled only when GetUserRegionByUid finds that region
	/// for the user.
	/// </summary>
	private void LoadRegionBtn(bool showAll = false)
	{
		var rootGrid = transform.Find("RootList/RootRegionBtn");
		for (int i = 0; i < rootGrid.childCount; i++)
		{
			var btn = rootGrid.GetChild(i);

			// The click handler sits on each tab's Bg child, which is why OnRegionBtn matches on
			// the parent of the clicked object.
			this.SetBtnHandler(string.Format("RootList/RootRegionBtn/{0}/Bg", btn.gameObject.name), "OnRegionBtn");

			string txt = (i == 0) ? StringTable.Get("str.all") : StringTable.Get(GameDataManager.instance.regions[i - 1].title);
			btn.GetComponentInChildren<UILabel>().text = txt;
			var button = btn.GetComponentInChildren<UIButton>();
			button.isEnabled = true;

			if (i > 0)
			{
				button.isEnabled = UserDataManager.instance.GetUserRegionByUid(GameDataManager.instance.regions[i - 1].uid) != null;
			}
		}

		if (showAll)
			SelectRegion(0);

	}

	/// <summary>
	/// Finds the tab whose transform is the parent of the clicked object and selects it. If no tab
	/// matches, nothing happens.
	/// </summary>
	private void OnRegionBtn(GameObject btn)
	{
		var rootGrid = transform.Find("RootList/RootRegionBtn");
		for (int i = 0; i < rootGrid.childCount; i++)
		{
			var tab = rootGrid.GetChild(i);

			if (btn.transform.parent == tab)
			{
				SelectRegion(i);
				break;
			}
		}
	}

	/// <summary>
	/// Lays the tabs out left to right from x = -240: the selected tab is 108 wide, the others 82,
	/// with a gap of 1.5. Example with three tabs and tab 1 selected: tab 0 sits at -240, tab 1 at
	/// -156.5 (-240 + 82 + 1.5), and tab 2 at -47 (-156.5 + 108 + 1.5).
	/// </summary>
	private void SelectRegion(int idx)
	{
		mSelectedTabIdx = idx;
		float selectedTabWidth = 108f;
		float normalTabWidth = 82f;
		float firstTabPos = -240f;
		float tabGap = 1.5f;

		float pos = firstTabPos;
		var rootGrid = transform.Find("RootList/RootRegionBtn");
		for (int i = 0; i < rootGrid.childCount; i++)
		{
			var btn = rootGrid.GetChild(i);

			bool selected = (idx == i);

			var btnController = btn.GetComponentInChildren<UIButton>();
			var label = btn.GetComponentInChildren<UILabel>();

			// The selected tab uses the same colour for default, pressed and hover, so it does not
			// change when touched. The label colour flips between light and dark along with the
			// selection.
			btnController.defaultColor = selected ? new Color(0.9607843f, 0.76862746f, 0.09803922f) : new Color(0.67058825f, 0.7882353f, 0.80784315f);
			btnController.pressed = selected ? new Color(0.9607843f, 0.76862746f, 0.09803922f) : new Color(0.67058825f, 0.7882353f, 0.80784315f);
			btnController.hover = selected ? new Color(0.9607843f, 0.76862746f, 0.09803922f) : new Color(0.67058825f, 0.7882353f, 0.80784315f);
			label.color = selected ? new Color(0.972549f, 0.9490196f, 0.9490196f) : new Color(0.16470589f, 0.15686275f, 0.15686275f);
			var width = selected ? (int)selectedTabWidth : (int)normalTabWidth;

			// Every UIWidget under the tab gets the new width, so the background and the label
			// resize together.
			foreach (var uiWidget in btn.GetComponentsInChildren<UIWidget>())
			{
				uiWidget.width = width;
			}

			btn.localPosition = new Vector3(pos, btn.localPosition.y, btn.localPosition.z);

			pos += width + tabGap;
		}

		// Each tab selection reloads the list with its scroll position reset.
		if (idx == 0)
		{
			// Show All
			LoadItems(null, true, true);
		}
		else
		{
			LoadItems(GameDataManager.instance.regions[idx - 1], false, true);
		}
	}

	void Update ()
	{
		// Escape closes the panel unless a dialog is showing. OnBtnClose also refuses to close
		// while a tutorial is showing.
		if (Input.GetKeyDown(KeyCode.Escape) && mGameUI != null)
		{
			if (!mGameUI.IsDialogShowing())
				this.OnBtnClose ();
		}
	}

	/// <summary>
	/// Hides both submenus and then shows only the one that matches the state; for any other state,
	/// such as NONE, both stay hidden. In both shown cases the selected-chef detail view is hidden.
	/// The badges are recomputed at the end.
	/// </summary>
	public void ChangeUI(HIRE_STATE state)
	{
		Utils.Log (string.Format ("Change UI to {0}",state));

		mMenuSearching.gameObject.SetActive (false);
		mMenuSearchFinished.gameObject.SetActive (false);

		if (state == HIRE_STATE.SEARCHING) {
			mMenuSearching.gameObject.SetActive (true);
			this.mMenuSelectedChefInfo.SetShowInfo (false);
		} else if (state == HIRE_STATE.SEARCH_FINISHED) {
			mMenuSearchFinished.gameObject.SetActive (true);
			mMenuSearchFinished.Refresh ();
			this.mMenuSelectedChefInfo.SetShowInfo (false);
		} 
		CheckShowBadge ();
	}

	// 초기화면으로 돌아가기
	public void SetShowDetailInfo(bool show)
	{
		this.mMenuSelectedChefInfo.SetShowInfo (show);
	}

	public void SetSelectedChef(MsgUserChef seleceted)
	{
		this.SetShowDetailInfo (true);
		this.mMenuSelectedChefInfo.SetChefInfo (seleceted);
	}

	public void Close()
	{
		this.OnBtnClose ();
	}

	/// <summary>
	/// Does nothing while a dialog or a tutorial is up. Otherwise it clears the scene's
	/// SelectedFloor, hides the panel, turns scene scrolling back on and recomputes the main UI
	/// badges.
	/// </summary>
	private void OnBtnClose()
	{
		if (mGameUI.IsDialogShowing())
			return;

		if (mGameUI.isTutorialShowing())
			return;

		SoundManager.instance.PlayFx(FX.Button);
		mGameScene.SelectedFloor = null;
		this.gameObject.SetActive(false);
		mGameScene.EnableScroll(true);
		mGameUI.CheckAllBadegeToShow();
	}

	/// <summary>
	/// Swaps the roots, marks the hire button with the category2 sprite, and then redraws the hire
	/// submenu from HireManager's current state.
	/// </summary>
	private void OnBtnHireMenu()
	{
		if (mGameUI.IsDialogShowing())
			return;

		SoundManager.instance.PlayFx(FX.Button);
		mRootList.gameObject.SetActive (false);
		mRootHire.gameObject.SetActive (true);

		mIsHireMode = true;

		var btnHire = transform.Find("BtnHireMenu").GetComponent<UIButton>();
		var btnList = transform.Find ("BtnListMenu").GetComponent<UIButton> ();
	
		btnHire.normalSprite = "ui_bttn_category2";
		btnHire.pressedSprite = "ui_bttn_category2";

		btnList.normalSprite = "ui_bttn_category";
		btnList.pressedSprite = "ui_bttn_category";

		mState = HireManager.instance.GetHireState ();
		ChangeUI (mState);
	}

	/// <summary>
	/// mIsHireMode is cleared before Refresh is called, because Refresh does nothing while it is
	/// true.
	/// </summary>
	public void OnBtnListMenu(bool forceClick = false)
	{
		if (!forceClick && mGameUI.IsDialogShowing())
			return;
			
		SoundManager.instance.PlayFx(FX.Button);
		mRootList.gameObject.SetActive (true);
		mRootHire.gameObject.SetActive (false);
		mIsHireMode = false;
		
		var btnHire = transform.Find("BtnHireMenu").GetComponent<UIButton>();
		var btnList = transform.Find ("BtnListMenu").GetComponent<UIButton> ();
		
		btnList.normalSprite = "ui_bttn_category2";
		btnList.pressedSprite = "ui_bttn_category2";
		
		btnHire.normalSprite = "ui_bttn_category";
		btnHire.pressedSprite = "ui_bttn_category";

		this.Refresh ();
	}

	public void ScrollListToLast()
	{
		mTableView.ScrollToEnd(false);
	}

	/// <summary>
	/// Which cell a row gets depends on its index compared with ChefCap, not on the list length.
	/// The all view has ChefCap cells plus a buy-slot cell below the max; for example, ChefCap 4
	/// with a max of 10 gives 5 cells, and index 4 is the buy slot. A region view has max(5, count
	/// + 1) cells, so 2 chefs still give 5 cells.
	/// </summary>
	public void LoadItems(MsgRegion region, bool showAll, bool resetPosition)
	{

		// The list and table view are looked up again if they are not cached yet.
		if (mList == null)
		{
			mList = this.transform.Find("RootList/Panel/List");
		}

		if (mTableView == null)
		{
			mTableView = mList.GetComponent<UIInfiniteTableView>();
		}

		var gameScene = GameObject.Find("MainGameObject").GetComponent<GameScene>();

		List<MsgUserChef> list = (showAll) ? UserDataManager.instance.user.chefs : UserDataManager.instance.GetChefListByRegion(region);
		int cellCount = 0;
		if (showAll)
		{
			cellCount = (UserDataManager.instance.userEnc.ChefCap == GameDataManager.GetSetting("max_chef_slot").v_int) ? (int)UserDataManager.instance.userEnc.ChefCap : (int)(UserDataManager.instance.userEnc.ChefCap + 1);
		}
		else
		{
			cellCount = Mathf.Max(5, list.Count + 1);
		}

		// 슬롯 넓혀졌는지 체크하기 위해 
		mCellCount = (UserDataManager.instance.userEnc.ChefCap == GameDataManager.GetSetting("max_chef_slot").v_int) ? (int)UserDataManager.instance.userEnc.ChefCap : (int)(UserDataManager.instance.userEnc.ChefCap + 1);

		// The callback runs for each visible cell index. Below ChefCap, an index shows a chef
		// while it is inside the list and an empty slot past it. An index at or above ChefCap
		// shows the buy slot.
		mTableView.Init(cellCount, (item ,index) => 
		{
			// 고용한 직원
			// 맨마지막 셀 처리
			var go = item.Target;
			var cell = go.GetComponent<MenuCell_Chef>();

			int idx = index;

			if (index < UserDataManager.instance.userEnc.ChefCap)
			{
				if ( index < list.Count)
				{
					cell.SetData(list[idx], (userChef, btn) => {
						SoundManager.instance.PlayFx(FX.Button);

						if (btn == ChefListBtn.GradeUp)
						{
							// Price comes from the grade for the chef's current star, and the
							// dialog shows that price and star + 1. After the user confirms,
							// nothing changes unless Pay succeeds.
							var gradeInfo = GameDataManager.instance.GetChefGradeByStar( userChef.star );
							var cost_upGrade = gradeInfo.cost_gradeUp;
							
							string title = StringTable.Get("str.notice");
							string contents = string.Format(StringTable.Get("str.msg.chef.grade.up" ), cost_upGrade.price, userChef.star + 1);
							
							var dlg = mGameUI.ShowDialog( title, contents);
							dlg.GetComponent<Dialog>().OnDissMiss = (confirmed) => {
								if (confirmed )
								{
									// consume food or gem
									if (UserDataManager.instance.Pay( cost_upGrade ))
									{
										UserDataManager.instance.GradeUpChef( userChef );
										// info is null when the chef's region is unknown or
										// GetStoreInfo returns nothing. In that case no store
										// display is refreshed.
										var info = GameDataManager.instance.GetRegion( userChef.region ) != null ? gameScene.GetStoreInfo( (int)userChef.floor, GameDataManager.instance.GetRegion( userChef.region )) : null;
										if (info != null)
										{
											info.RefreshChefInfo();
										}

										mGameUI.UpdateDiaLabel();
										mGameScene.CalculateRevenuePerSecond();
										
										mTableView.RefreshAllCells();

										SSUnityGameWebLog.Log( "use_diamond", 
			                                  new string[] {"type", "chef_star_up", "amount", cost_upGrade.price.ToString()});
									}
								}
							};

						}
						else if (btn == ChefListBtn.Fire)
						{
							string title = StringTable.Get("str.notice");
							string contents = StringTable.Get("str.msg.fire");
							
							var dlg = mGameUI.ShowDialog( title, contents);
							dlg.GetComponent<Dialog>().OnDissMiss = (confirmed) => {
								if (confirmed)
								{
									// 일단 가게에 속해있으면, separate
									if (GameDataManager.instance.GetRegion( userChef.region) != null)
									{
										var storeInfo = gameScene.GetStoreInfo((int)userChef.floor, GameDataManager.instance.GetRegion(userChef.region));
										if (storeInfo != null)
										{
											storeInfo.SetChef(null);
										} 
									}
										
									UserDataManager.instance.FireChef( userChef );
									// FireChef QUEST
									QuestManager.instance.ChefFired();
									mGameScene.CalculateRevenuePerSecond();


									// showAll and region come from the LoadItems call that built
									// this cell, so the reload repeats that same view.
									if (showAll)
									{
										LoadItems(null, true, true);
									}
									else
									{
										LoadItems(region, false, true);
									}
								}
							};
						}
						else if (btn == ChefListBtn.Locate)
						{
							// All menus close first. With a floor selected, the chef is handed to
							// the scene straight away; otherwise the scene enters locate mode for
							// this chef.
							mGameUI.HideAllMenu();
							if (mGameScene.SelectedFloor != null)
							{
								// no matter which store, received signal on selected area
								mGameScene.OnChefSelect( userChef );
							}
							else
							{
								gameScene.SetChefLocateMode(userChef);
							}   
						}
					});
				}
				else
				{
					// empty한 셀
					cell.SetEmpty( idx );
				}
			}
			else
			{
				// 마지막셀 - buy slot
				cell.SetBuySlot( idx, (c, btn) => {
					if (btn == ChefListBtn.BuySlot)
					{
						SoundManager.instance.PlayFx(FX.Button);

						// Price comes from the cost_buy_slot setting. The dialog's OK button is
						// disabled when Gem is below the price.
						ulong price = (ulong)GameDataManager.GetSetting("cost_buy_slot").v_int;
						
						string title = StringTable.Get("str.notice");
						string contents = string.Format( StringTable.Get ("str.msg.buy.slot"), price );
						
						var dlg = mGameUI.ShowDialog( title, contents);

						var btn_ok = dlg.transform.Find ("BtnOK").GetComponent<UIButton> ();
						btn_ok.isEnabled = (UserDataManager.instance.userEnc.Gem >= price);

						dlg.GetComponent<Dialog>().OnDissMiss = (confirmed) => {
							if (confirmed)
							{
								// Takes the gems, raises ChefCap by one, lets HireManager recheck
								// its state and saves. It then reloads the all-chefs list so the
								// new slot and the next buy-slot cell appear.
								UserDataManager.instance.userEnc.Gem -= price;							
								UserDataManager.instance.userEnc.ChefCap ++;
								
								HireManager.instance.CheckState();
								
								UserDataManager.instance.SaveUser();
								
								LoadItems(null, true, true);

								// Update DIA label
								mGameUI.UpdateDiaLabel();

								SSUnityGameWebLog.Log( "use_diamond", 
								                      new string[] {"type", "extend_slot", "amount", price.ToString()});
							}
						};
					}
				});
			}
		}, null);

		// The scroll position returns to the start only when the caller asks for it.
		if (resetPosition)
		{
			mTableView.ResetPosition();
		}

	}

	/// <summary>
	/// During a tutorial it returns early and leaves the badges as they are. The hire badge shows
	/// when a search has finished. The list badge shows when any chef below 3 stars is at its
	/// grade's max level and its grade-up cost can be paid.
	/// </summary>
	public void CheckShowBadge()
	{
		if (mGameUI.isTutorialShowing())
			return;

		mHireBadge.gameObject.SetActive( false );
		mListBadge.gameObject.SetActive( false );

		var hireState = HireManager.instance.GetHireState ();
		if (hireState == HIRE_STATE.SEARCH_FINISHED) {
			mHireBadge.gameObject.SetActive( true );
		}

		foreach( var chef in UserDataManager.instance.user.chefs)
		{
			// 별 3개 미만
			var gradeInfo = GameDataManager.instance.GetChefGradeByStar( chef.star );

			if (chef.star < 3 && chef.lev == gradeInfo.max_lv && UserDataManager.instance.CanPay(gradeInfo.cost_gradeUp))
			{
				mListBadge.gameObject.SetActive( true );
				break;
			}
		}
	}

	/// <summary>
	/// Works only in list mode. If the slot count differs from mCellCount, it rebuilds the list for
	/// the selected tab with the position reset; otherwise it just redraws the existing cells.
	/// </summary>
	public void Refresh()
	{
		if (!mIsHireMode)
		{
			var size = (UserDataManager.instance.userEnc.ChefCap == GameDataManager.GetSetting("max_chef_slot").v_int) ? (int)UserDataManager.instance.userEnc.ChefCap : (int)(UserDataManager.instance.userEnc.ChefCap + 1);

			if (mCellCount != size)
			{
				LoadItems (mSelectedTabIdx == 0 ? null : GameDataManager.instance.regions [mSelectedTabIdx - 1], mSelectedTabIdx == 0, true);
			} else {
				mTableView.RefreshAllCells();
			}
		}
	}

	/// <summary>
	/// Same check as Refresh, but when the slot count is unchanged it redraws only the cell at
	/// index.
	/// </summary>
	public void RefreshCell(int index)
	{
		if (!mIsHireMode)
		{
			Debug.Log ("Refresh Cell " + index);
			if (mCellCount != ((UserDataManager.instance.userEnc.ChefCap == GameDataManager.GetSetting("max_chef_slot").v_int) ? (int)UserDataManager.instance.userEnc.ChefCap : (int)(UserDataManager.instance.userEnc.ChefCap + 1)))
			{
				LoadItems (mSelectedTabIdx == 0 ? null : GameDataManager.instance.regions [mSelectedTabIdx - 1], mSelectedTabIdx == 0, true);
			} else {
				mTableView.RefreshCell (index);		
			}
		}
	}
}
