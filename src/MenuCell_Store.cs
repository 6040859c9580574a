/*
 * Fills one row of the owned-store list. SetData takes the user's store record, a Store object
 * that supplies guest rate, stored gold and capacity, and a callback. It looks up the store
 * definition and its current and next upgrades, then works out sales progress, the food needed for
 * the next level, the level-up cost and the button states. Awake caches widgets and finds the
 * GameUI, which SetData asks about tutorial mode. Start fills the fixed localized texts. OnLevelUp
 * and OnDestroyStore report the store together with a StoreBtn value.
 */
using UnityEngine;

using System;
using Protocol;
using Melsanor;

public class MenuCell_Store : MonoBehaviour 
{
	public delegate void MenuCell_Store_OnTouch(MsgUserStore m, StoreBtn btn);
	MenuCell_Store_OnTouch mDeleOnTouch = null;
	
	MsgUserStore mUserStore = null;
	
	UISprite mBgImage = null;
	UISprite mTypeIcon = null;
	UISprite mSalesProgressBar;
	UISprite mFoodProgressBar;

	UILabel mTitleLabel;
	UILabel mLevelLabel;
	UILabel mGuestLabel;
	UILabel mUpgradeCostLabel;
	UILabel mSalesLabel;
	UILabel mCapacityLabel;
	UILabel mRequiredFoodLabel;
	UILabel mFloorLabel;
	
	UIButton mUpgradeBtn;
	UIButton mDestroyBtn;

	GameUI mGameUI;
	void Awake()
	{
		mBgImage = transform.Find("Bg").GetComponent<UISprite>();
		mTypeIcon = transform.Find("TypeIcon").GetComponent<UISprite>();
		mFloorLabel = transform.Find("Floor").GetComponent<UILabel>();
		mSalesProgressBar = transform.Find("RootSales/Progress").GetComponent<UISprite>();
		mFoodProgressBar = transform.Find("RootCondition/Progress").GetComponent<UISprite>();
		
		mTitleLabel = transform.Find("Title").GetComponent<UILabel>();
		mLevelLabel = transform.Find("Level").GetComponent<UILabel>();
		mSalesLabel = transform.Find("RootSales/Amount").GetComponent<UILabel>();
		mGuestLabel = transform.Find("RootGuest/Amount").GetComponent<UILabel>();
		mCapacityLabel = transform.Find("RootGold/Amount").GetComponent<UILabel>();
		mRequiredFoodLabel = transform.Find("RootCondition/Amount").GetComponent<UILabel>();
		mUpgradeCostLabel = transform.Find("BtnUpgrade/Cost").GetComponent<UILabel>();
		
		mUpgradeBtn = transform.Find("BtnUpgrade").GetComponent<UIButton>();
		mDestroyBtn = transform.Find("BtnDestroy").GetComponent<UIButton>();
		
		// SetData's tutorial checks depend on this object. If no "UI Root" object exists, Find
		// returns null and GetComponent throws.
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();

		this.SetBtnHandler( "IconBg", "OnDetail" );
		this.SetBtnHandler( "BtnUpgrade", "OnLevelUp" );
		this.SetBtnHandler( "BtnDestroy", "OnDestroyStore" );
	}
	// Use this for initialization
	void Start () 
	{
		useGUILayout = false;
		
		transform.Find("Require").GetComponent<UILabel>().text = StringTable.Get("str.require.condition");
		transform.Find("RootGold/Title").GetComponent<UILabel>().text = StringTable.Get("str.stored.gold");
		transform.Find("RootGuest/Title").GetComponent<UILabel>().text = StringTable.Get("str.guest.rate");
		transform.Find("BtnUpgrade/Txt").GetComponent<UILabel>().text = StringTable.Get("str.btn.level.up");
		transform.Find("BtnDestroy/Txt").GetComponent<UILabel>().text = StringTable.Get("str.btn.destroy");
		// The "cost_destroy" setting is also the gem amount that SetData checks before enabling
		// the destroy button.
		transform.Find("BtnDestroy/Cost").GetComponent<UILabel>().text = GameDataManager.GetSetting("cost_destroy").v_int.ToString();
	}
	
	void Update()
	{
		
	}
	
	public void SetData(MsgUserStore userStore, Store storeInfo, MenuCell_Store.MenuCell_Store_OnTouch dele)
	{
		
		// Picks the background sprite by floor parity, not by list position.
		mBgImage.spriteName = (userStore.floor % 2 == 0) ? "ui_restaList_Bg" : "ui_restaList_Bl";
		mDeleOnTouch = dele;
		mUserStore = userStore;
		
		MsgStore store = GameDataManager.instance.GetStore(userStore.uid);
		// Store levels are 1-based: level n reads upgrade_list[n-1].
		MsgStoreUpgrade store_upgrade = store.upgrade_list[(int)userStore.lev - 1];
		
		// While the tutorial shows, both counts are forced to 1, so the sales bar is full and the
		// sales requirement is met.
		var req_sales_count = (mGameUI.isTutorialShowing()) ? 1 : store.upgrade_list[(int)userStore.lev - 1].required_sales;
		var cur_sales_count = (mGameUI.isTutorialShowing()) ? 1 : userStore.total_sales_count;

		// Clamps the count so the bar and text never pass the target: 150 sales against 100 shows
		// 100/100 with fill 1.
		if(cur_sales_count > req_sales_count){ cur_sales_count = req_sales_count; }
		
		mFloorLabel.text = string.Format("{0}F", userStore.floor);
		mTitleLabel.text = StringTable.Get(store_upgrade.name);
		mLevelLabel.text = string.Format("Lv.{0}", userStore.lev);
		mGuestLabel.text = string.Format(StringTable.Get("str.format.guest.per.min"), storeInfo.GuestRate);
		
		mSalesProgressBar.fillAmount = (float)cur_sales_count / req_sales_count;
		mSalesLabel.text = string.Format("{0}/{1}", Utils.ConvertToStringWithComma(cur_sales_count, 6, false), Utils.ConvertToStringWithComma(req_sales_count, 6, false));
		
		mCapacityLabel.text = string.Format("{0}/{1}", Utils.ConvertToStringWithComma(storeInfo.StoredGold, 6, false), Utils.ConvertToStringWithComma(storeInfo.GoldCapacity, 6, false));
		// Turns the gold text red once stored gold reaches capacity.
		mCapacityLabel.color = (storeInfo.StoredGold == storeInfo.GoldCapacity) ? new Color(1, 0, 0) : new Color(0, 0, 0);

		// The button is enabled when the user's gems cover the destroy cost. This still runs on
		// floor 1, where the button is hidden below.
		mDestroyBtn.isEnabled = Melsanor.UserDataManager.instance.userEnc.Gem >= (ulong)((long)GameDataManager.GetSetting("cost_destroy").v_int);
		
		// Floor 1 has no destroy button, so the upgrade button moves down and takes the full 215
		// height. Other floors use 142 and sit higher to leave room.
		if(userStore.floor == 1)
		{
			mUpgradeBtn.transform.localPosition = new Vector3(275.8f, 0, 0);
			mUpgradeBtn.GetComponent<UIWidget>().SetDimensions(138, 215);
			mDestroyBtn.gameObject.SetActive(false);
		}
		else
		{
			mUpgradeBtn.transform.localPosition = new Vector3(275.8f, 39.0f, 0);
			mUpgradeBtn.GetComponent<UIWidget>().SetDimensions(138, 142);
			mDestroyBtn.gameObject.SetActive(true);
		}
		
		// A food type not listed here leaves the icon sprite as it was.
		switch(store.type)
		{
			case FoodType.KOREAN: mTypeIcon.spriteName = "ui_icn_korea"; break;
			case FoodType.AMERICAN: mTypeIcon.spriteName = "ui_icn_usa"; break;
			case FoodType.JAPANESE: mTypeIcon.spriteName = "ui_icn_japan"; break;
			case FoodType.ITALIAN: mTypeIcon.spriteName = "ui_icn_italy"; break;
			case FoodType.CAFE: mTypeIcon.spriteName = "ui_icn_cafe"; break;
			case FoodType.CHINESE: mTypeIcon.spriteName = "ui_icn_china"; break;
			case FoodType.THAI: mTypeIcon.spriteName = "ui_icn_thai"; break;
			case FoodType.FRENCH: mTypeIcon.spriteName = "ui_icn_fr"; break;
			case FoodType.MEXICAN: mTypeIcon.spriteName = "ui_icn_mx"; break;
		}
		
		
		// At the top level there is no next upgrade. The row shows max text with a full bar and
		// the upgrade button disabled.
		if(userStore.lev >= (ulong)store.upgrade_list.Count)
		{
			mUpgradeCostLabel.text = StringTable.Get("str.level.max");
			mUpgradeBtn.isEnabled = false;
			mSalesProgressBar.fillAmount = 1.0f;
			mSalesLabel.text = StringTable.Get("str.level.max");
			mRequiredFoodLabel.text = "-";
		}
		else
		{
			bool is_enough_food = true;
			MsgStoreUpgrade next_upgrade = store.upgrade_list[(int)userStore.lev];
			// The next level's condition names a food uid and the level the user must own it at. A
			// null condition needs no food.
			MsgUidAndLevel cond = next_upgrade.levelup_condition;
			if(cond != null)
			{
				MsgUserFood userFood = Melsanor.UserDataManager.instance.GetUserFoodByUid(cond.uid);
				float gauge_fill_amount = 0.0f;
				if(userFood == null)
				{
					is_enough_food = false;
				}
				else
				{
					is_enough_food = (userFood.lev >= cond.lev);
					// For example, owned food level 3 against a required 5 fills 0.6. Unowned food
					// leaves the gauge at 0 and blocks the upgrade.
					gauge_fill_amount = (float)userFood.lev / (float)cond.lev;
				}
				
				mRequiredFoodLabel.text = string.Format("{0} Lv.{1} ", StringTable.Get(GameDataManager.instance.GetFood(cond.uid).name), cond.lev);
				mFoodProgressBar.fillAmount = gauge_fill_amount;
			}
			else
			{
				mRequiredFoodLabel.text = string.Empty;
				mFoodProgressBar.fillAmount = 0.0f;
			}
			
			MsgPrice cost = Melsanor.UserDataManager.instance.GetStoreLevelUpCost(mUserStore);
			// Costs with a nonzero upper part use the upper-gold format, and the rest use comma
			// formatting.
			mUpgradeCostLabel.text = (cost.price_upper > 0) ? Utils.ConvertToStringWithUpperGold(cost): Utils.ConvertToStringWithComma(cost.price, 4);
			// Level-up needs met sales, an affordable cost and enough food. During the tutorial
			// the next step enables it anyway.
			mUpgradeBtn.isEnabled = cur_sales_count >= req_sales_count && Melsanor.UserDataManager.instance.CanPay(cost) && is_enough_food;
			
			if(mGameUI.isTutorialShowing())
			{
				mUpgradeBtn.isEnabled = true; 
			}
		}
	}

	void OnLevelUp()
	{
		// Both buttons go through the same optional callback, distinguished by the StoreBtn value.
		if(mDeleOnTouch != null)
		{
			mDeleOnTouch(mUserStore, StoreBtn.Levelup);
		}
	}

	void OnDestroyStore()
	{
		if(mDeleOnTouch != null)
		{
			mDeleOnTouch(mUserStore, StoreBtn.Destroy);
		}
	}
}
