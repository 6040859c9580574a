/*
 * Shows the three applied chef candidates after a hire search has finished, and lets the player
 * pick one or skip them all. Refresh fills each slot under RootChef from the applied chef list by
 * index: sprite atlas, stars, a name or friend photo, and two stat gauges. Tapping a chef image
 * highlights that slot. The slot is scaled up, animated, lifted above the Dimmer_Top widget by
 * adding the dimmer's depth, and given a light behind it, and the chosen chef is passed to the
 * chef menu panel. StopAllChefAnim undoes the highlight, and the skip button clears the applied
 * chefs and starts a new search.
 */
using UnityEngine;
using Protocol;
using Melsanor;

public class MenuChef_SearchFinish : MonoBehaviour 
{
	GameUI mGameUI;
	MenuPanel_Chef mChefMenuPanel;
	
	UISprite mLight;
	
	Transform mRootFull;
	
	// Use this for initialization
	void Awake () 
	{
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		mChefMenuPanel = mGameUI.transform.Find("MenuPanel_Chef").GetComponent<MenuPanel_Chef>();
		
		// The dimmer and light start hidden and are only shown once a chef is tapped.
		transform.Find("Dimmer_Top").gameObject.SetActive(false);
		
		mLight = transform.Find("Light").GetComponent<UISprite>();
		mLight.gameObject.SetActive(false);
		
		mRootFull = transform.Find("RootFull");
		mRootFull.Find("FullLabel").GetComponent<UILabel>().text = StringTable.Get("str.slot.full");
	}
	
	void Start () 
	{
		useGUILayout = false;

		Transform rootChef = transform.Find("RootChef");
		for(int i=0; i<rootChef.childCount; ++i)
		{
			Transform chefImg = rootChef.GetChild(i).Find("ChefImage");
			
			// Each slot's ChefImage routes to OnSelectChef, which later finds the slot from the
			// image's parent transform rather than from an index.
			this.SetBtnHandler(chefImg, "OnSelectChef");
		}
		
		this.SetBtnHandler(transform.Find("BtnSkip"), "OnBtnSkip");
		transform.Find("BtnSkip/Txt").GetComponent<UILabel>().text = StringTable.Get("str.skip.hire");
	}

	void Update () 
	{
	
	}
	
	void OnEnable()
	{
		// The full notice shows only when the chef count exactly equals the cap, and it is checked
		// again each time the panel is enabled.
		mRootFull.gameObject.SetActive(UserDataManager.instance.user.chefs.Count == UserDataManager.instance.userEnc.ChefCap);
	}
	
	public void Refresh()
	{
		// Clears any highlight left from a previous selection before the slots are rebuilt.
		StopAllChefAnim();
		
		mLight.gameObject.SetActive(false);
		transform.Find("Dimmer_Top").gameObject.SetActive(false);
		
		// Outside SEARCH_FINISHED only the reset above happens, and the slots keep their old
		// contents.
		if(HireManager.instance.GetHireState() != HIRE_STATE.SEARCH_FINISHED)
			return;
		
		UIAtlas atlas = Resources.Load<GameObject>("UI/Atlas_Chef").GetComponent<UIAtlas>();
		UIAtlas atlas2 = Resources.Load<GameObject>("UI/Atlas_Chef2").GetComponent<UIAtlas>();

		Transform rootChef = transform.Find("RootChef");
		for(int i=0; i<rootChef.childCount; ++i)
		{
			Transform chef = rootChef.GetChild(i);
			// Slot i is paired with applied chef i, so the list needs at least as many entries as
			// RootChef has children.
			MsgUserChef userChef = UserDataManager.instance.GetAppliedChefList()[i];
			MsgChef chefData = GameDataManager.instance.GetChef(userChef.uid);
	
			UISprite chefImg = chef.Find("ChefImage").GetComponent<UISprite>();
			// Atlas_Chef is tried first. If neither atlas holds the idle sprite, the image keeps
			// whatever atlas it already had.
			if(atlas.GetSprite(chefData.idle_sprite) != null)
			{
				chefImg.atlas = atlas;
			}
			else if(atlas2.GetSprite(chefData.idle_sprite) != null)
			{
				chefImg.atlas = atlas2;
			}
			chefImg.spriteName = chefData.idle_sprite;
			chefImg.MakePixelPerfect();
			
			UIButton chefBtn = chefImg.GetComponent<UIButton>();
			// Every button state uses the idle sprite, so hovering or pressing does not swap the
			// chef image.
			chefBtn.normalSprite = chefData.idle_sprite;
			chefBtn.hoverSprite = chefData.idle_sprite;
			chefBtn.pressedSprite = chefData.idle_sprite;
			
			UISprite star = chef.Find("Star").GetComponent<UISprite>();
			// A star value outside 1 to 3 leaves the previous star sprite in place.
			switch(userChef.star)
			{
			case 1:
				star.spriteName = "ui_star_1";
				break;
			case 2:
				star.spriteName = "ui_star_2";
				break;
			case 3:
				star.spriteName = "ui_star_3";
				break;
			default: break;
			}
			star.MakePixelPerfect();
			
			UILabel nameLabel = chef.Find("Name").GetComponent<UILabel>();
			
			Transform rootPhoto = chef.Find("RootPhoto");
			
			// Friend candidates show the friend's name and photo, and the photo root is hidden
			// when no photo texture is available.
			if(userChef.is_facebook_friend)
			{
				MsgFacebookFriend fbFriend = UserDataManager.instance.GetFacebookFriend(userChef.facebook_uid);
				nameLabel.text = fbFriend.name;
				
				Texture2D photoImg = Utils.GetFacebookPhoto(fbFriend);
				if(photoImg != null)
				{
					UITexture fbImg = rootPhoto.Find("FBImage").GetComponent<UITexture>();
					fbImg.mainTexture = photoImg;
					rootPhoto.gameObject.SetActive(true);
				}
				else
				{
					rootPhoto.gameObject.SetActive(false);
				}
			}
			else
			{
				nameLabel.text = StringTable.Get(chefData.name);
				rootPhoto.gameObject.SetActive(false);
			}
			
			// Stats are divided by 20 to give gauge units, for example stat_price 50 gives 2.5,
			// which FillGauge shows as two full pieces and half of a third.
			float priceFill = (float)userChef.stat_price / 20.0f;
			float guestFill = (float)userChef.stat_guest / 20.0f;
			
			Transform gaugePrice = chef.Find("RootGaugePrice");
			Transform gaugeGuest = chef.Find("RootGaugeGuest");
			
			FillGauge(gaugePrice, priceFill);
			FillGauge(gaugeGuest, guestFill);
		}

        // During the tutorial the arrow points at the second slot, the same one OnSelectChef
        // accepts during the tutorial.
        if (mGameUI.isTutorialShowing())
        {
            Transform chefObj = rootChef.GetChild(1).Find("ChefImage").transform;
            Vector3 pos = new Vector3(chefObj.position.x, chefObj.position.y, 0.0f);
            mGameUI.SetTutorialArrowPos(pos);
        }
	}
	
	/// <summary>
	/// Each child of parent is one gauge piece, and piece i is full when val is at least i+1,
	/// otherwise it gets val - i clamped at 0. With val 2.5 and four pieces the fills are 1, 1,
	/// 0.5, 0.
	/// </summary>
	void FillGauge(Transform parent, float val)
	{
		for(int i=0; i<parent.childCount; ++i)
		{
			UISprite img = parent.GetChild(i).GetComponent<UISprite>();
			float fill = 0.0f;
			if(i+1 <= val)
			{
				fill = 1.0f;
			}
			else
			{
				fill = Mathf.Max(0, val - i);
			}
			
			img.fillAmount = fill;
		}
	}
	
	void OnSelectChef(GameObject obj)
	{
        if (mGameUI.IsDialogShowing())
            return;

        if (mGameUI.isTutorialShowing())
        {
            // In the tutorial only the TAP_CHEF_TO_HIRE step accepts taps, and only on the slot
            // named RootChef2. That tap moves the tutorial on to the negotiate button step.
            if (mGameUI.GetTutorialStep() != TUTORIAL_STEP.TAP_CHEF_TO_HIRE)
                return;
            if (obj.transform.parent.gameObject.name != "RootChef2")
                return;

            mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_NEGOTIATE_BTN);
        }

		SoundManager.instance.PlayFx(FX.Button);
	
		int idx = -1;
		Transform rootChef = transform.Find("RootChef");
		Transform rootChef_tg = obj.transform.parent;
		
		Transform dimmerObj = transform.Find("Dimmer_Top");
		dimmerObj.gameObject.SetActive(true);
		// The dimmer's depth is the offset used to move slot widgets above or below the dimmer.
		int depth = dimmerObj.GetComponent<UIWidget>().depth;
		for(int i=0; i<rootChef.childCount; ++i)
		{
			Transform rootChef_i = rootChef.GetChild(i);
			Transform chef = rootChef_i.Find("ChefImage");
			if(rootChef_i == rootChef_tg)
			{
				idx = i;
				chef.localScale = new Vector3(1.25f, 1.25f, 1.25f);
				StartAnimate(obj, i);
				
				UIWidget[] widgets = rootChef_i.GetComponentsInChildren<UIWidget>();
				foreach(UIWidget wt in widgets)
				{
					// Widgets of the selected slot below the dimmer depth get it added so they
					// draw above the dimmer, for example depth 3 with dimmer depth 10 becomes 13.
					// The check stops a repeated tap from adding it twice.
					if(wt.depth < depth)
						wt.depth += depth;
				}
			}
			else
			{
				chef.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				StopAnimate(chef.gameObject);
				
				UIWidget[] widgets = rootChef_i.GetComponentsInChildren<UIWidget>();
				foreach(UIWidget wt in widgets)
				{
					// Other slots have the offset removed from widgets above the dimmer depth,
					// which puts them back under the dimmer.
					if(wt.depth > depth)
						wt.depth -= depth;
				}
			}
		}
		
		
		// 주목어 라이트
		float x = 0;
		// Local x position of the light for each slot index. Any other index leaves x at 0.
		switch(idx)
		{
		case 0: x = -153.0f; break;
		case 1: x = 46.0f; break;
		case 2: x = 237.0f; break;
		default: break;
		}
		
		mLight.gameObject.SetActive(true);
		mLight.transform.localPosition = new Vector3(x, mLight.transform.localPosition.y, mLight.transform.localPosition.z);
		
		MsgUserChef userChef = UserDataManager.instance.GetAppliedChefList()[idx];
		// Hands the tapped candidate to the chef menu panel.
		mChefMenuPanel.SetSelectedChef(userChef);
	}
	
	void StartAnimate(GameObject chefImg, int idx)
	{
		// An animation is added only once per image, and its frames are the sprites named with the
		// chef's prefix plus "_anim".
		if(chefImg.GetComponent<UISpriteAnimation>() != null)
			return;
		
		MsgUserChef userChef = UserDataManager.instance.GetAppliedChefList()[idx];
		MsgChef chefData = GameDataManager.instance.GetChef(userChef.uid);
		
		string namePrefix = string.Format("{0}_anim", chefData.prefix);
		UISpriteAnimation anim = chefImg.AddComponent<UISpriteAnimation>();
		anim.framesPerSecond = 7;
		anim.snap = false;
		anim.loop = true;
		anim.namePrefix = namePrefix;
	}
	
	void StopAnimate(GameObject chefImg)
	{
		// Resizes the sprite to its pixel size before the animation component is removed.
		chefImg.GetComponent<UISprite>().MakePixelPerfect();
		
		Destroy(chefImg.GetComponent<UISpriteAnimation>());
	}
	
	/// <summary>
	/// Applies the unselected-slot reset to every slot and hides the dimmer. Refresh calls this
	/// first.
	/// </summary>
	public void StopAllChefAnim()
	{
		Transform dimmerObj = transform.Find("Dimmer_Top");
		dimmerObj.gameObject.SetActive(false);
		int depth = dimmerObj.GetComponent<UIWidget>().depth;
		
		Transform rootChef = transform.Find("RootChef");
		for(int i=0; i<rootChef.childCount; ++i)
		{
			Transform rootChef_i = rootChef.GetChild(i);
			Transform chef = rootChef_i.Find("ChefImage");
			

				chef.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				StopAnimate(chef.gameObject);
				
				UIWidget[] widgets = rootChef_i.GetComponentsInChildren<UIWidget>();
				foreach(UIWidget wt in widgets)
				{
					if(wt.depth > depth)
						wt.depth -= depth;
				}

		}
	}
	
	void OnBtnSkip()
	{
		if(mGameUI.IsDialogShowing())
			return;
		if(mGameUI.isTutorialShowing())
			return;
		
		// Reads the first three applied_chefs entries directly by index.
		MsgUserChef chef1 = UserDataManager.instance.user.applied_chefs[0];
		MsgUserChef chef2 = UserDataManager.instance.user.applied_chefs[1];
		MsgUserChef chef3 = UserDataManager.instance.user.applied_chefs[2];
		
		// The skip event is logged only when all three candidates are present.
		if(chef1 != null && chef2 != null && chef3 != null)
		{
			SSUnityGameLib.SSUnityGameWebLog.Log("click_skip_hire"
				, "chef1", GameDataManager.instance.GetStrByUid(chef1.uid)
				, "chef2", GameDataManager.instance.GetStrByUid(chef2.uid)
				, "chef3", GameDataManager.instance.GetStrByUid(chef3.uid)
				, "chef1_is_facebook", chef1.is_facebook_friend.ToString()
				, "chef2_is_facebook", chef2.is_facebook_friend.ToString()
				, "chef3_is_facebook", chef3.is_facebook_friend.ToString()
				, "chef_count", UserDataManager.instance.user.chefs.Count.ToString()
				, "max_floor", UserDataManager.instance.user.stores.Count.ToString()
				, "playtime", UserDataManager.instance.user.playtime.ToString());
		}
		SoundManager.instance.PlayFx(FX.Button);
		
		// The applied list is cleared before searching restarts, because MenuChef_Searching.Update
		// treats a non-empty list as a finished search and would switch straight back.
		UserDataManager.instance.user.applied_chefs.Clear();
		HireManager.instance.StartSearching();
		mChefMenuPanel.ChangeUI(HIRE_STATE.SEARCHING);
        QuestManager.instance.HireSkipped();
	}
}
