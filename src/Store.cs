/*
 * Runs one store floor. While the floor is visible, it spawns pooled guests on a timer. While
 * hidden, it simulates one sale per guest interval instead. Each sale adds gold to a stored amount
 * capped at mGoldCapacity, and that amount is copied into the user's stored_gold slot at the
 * store's index. SetStoreInfo must run before Update, spawning or any sale, because those steps
 * index mStore.upgrade_list with mUserStore.lev - 1. Chef, passive, research and active-skill
 * multipliers combine into the guest interval and the sell price. Locate mode freezes the timers
 * and pauses guests. Guests beyond capacity wait in a list until a guest leaves.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Melsanor;
using Protocol;
using SSUnityGameLib;

public class Store : MonoBehaviour {


	Transform mRootGuest;
	/// <summary>
	/// Seconds between guests, computed as 60 divided by a per-minute rate. For example, a rate of
	/// 20 per minute gives 3 seconds.
	/// </summary>
	float mGuestInterval;
	/// <summary>
	/// Due time for the next spawn, measured on mElapsedTime's clock. Awake resets it to 3.
	/// </summary>
	float mNextGuestRespawnTime = 2f;
	float mElapsedTime;
	/// <summary>
	/// Grows only while hidden and below gold capacity, and resets to 0 after each simulated sale.
	/// </summary>
	float mElapsedTimeNotVisible;
	/// <summary>
	/// Maximum number of guest children under RootGuest. Extra guests are parked in mGuestsOutside.
	/// </summary>
	int mGuestCapacity = 10;
	ulong mGoldCapacity;
	Chef mChefObject;
	Text mStoredMoneyText;
	MsgUserChef mWorkingChef;
	MsgChef mChefInfo;
	uint mFloor;

	/// <summary>
	/// Guests spawned while RootGuest was full. They are inactive and hidden in the hierarchy, and
	/// CheckGuestOutside releases them oldest first.
	/// </summary>
	List<GameObject> mGuestsOutside = new List<GameObject>();

	MsgStore mStore;
	MsgUserStore mUserStore;

	GameScene mGameScene;
	GameUI    mGameUI;

	float mDefaultGuestRate = 20f; // per minute
	/// <summary>
	/// Multiplier set by IncreaseGuestRate. A value of 1 leaves the rate unchanged.
	/// </summary>
	float mGuestBoostValue = 1f;

	ulong mStoredMoney;

	/// <summary>
	/// A non-null effect means that skill is showing. mFxSkill1 keeps the chef cooking in FoodSold,
	/// and mFxSkill2 doubles the animation speed of newly entering guests.
	/// </summary>
	GameObject mFxSkill1;
	GameObject mFxSkill2;
	GameObject mFxSkill3;

	Transform mRootLocate;
	Transform mBtnLocate;
	Transform mChefTxtBox;
	Transform mRootSkillFx;
	Image mExpBar;

	/// <summary>
	/// While true, Update returns at once, so neither the spawn timer nor the hidden-sale timer
	/// advances.
	/// </summary>
	bool mIsChefLocateMode;
	bool mIsVisible = true;

	public MsgUserChef WorkingChef{
		get{ return mWorkingChef; }
	}

	public uint Floor{
		set{ mFloor = value; }
		get{ return mFloor;}
	}

	public MsgStore GetStoreInfo(){
		return mStore;
	}

	public MsgUserStore UserStore{
		get{ return mUserStore; }
	}

	public float GuestRate{
		// Converts the interval back to guests per minute. For example, an interval of 2 seconds
		// gives 30.
		get{ return 60/mGuestInterval; }
	}

	public ulong GoldCapacity{
		get{ return mGoldCapacity; }
	}

	public ulong StoredGold{
		get{ return mStoredMoney; }
	}

	void Awake(){
		mNextGuestRespawnTime = 3;
		// Uses the default rate only until SetStoreInfo loads guest_visit and UpdateGuestInterval
		// applies the multipliers.
		mGuestInterval =  60/mDefaultGuestRate;
		mRootGuest = transform.Find ("RootGuest");

		mStoredMoneyText = transform.Find ("Money").GetComponent<Text> ();
		mGameUI = GameObject.Find ("UI Root").GetComponent<GameUI> ();
		mGameScene = GameObject.Find ("MainGameObject").GetComponent<GameScene> ();	
		mExpBar = transform.Find ("RootInfo/Progress").GetComponent<Image> ();

		mRootLocate = transform.Find ("RootLocate");
		mBtnLocate = transform.Find ("BtnLocate");
		mChefTxtBox = transform.Find ("TxtBox");
		mRootSkillFx = transform.Find ("RootSkill");

		mChefTxtBox.Find ("Txt").GetComponent<Text> ().text = StringTable.Get("str.chef.empty");

		mBtnLocate.gameObject.SetActive (false);
		mRootLocate.gameObject.SetActive (false);
	}

	// Use this for initialization
	void Start () {
		useGUILayout = false;

		// Makes the chef text box bob 0.05 units down and back in local space, with linear easing
		// and ping-pong looping.
		Hashtable hashTable = new Hashtable();
		hashTable.Add("y", -0.05f);
		hashTable.Add("speed", 0.1f);
		hashTable.Add("easetype", iTween.EaseType.linear);
		hashTable.Add("islocal", true);
		hashTable.Add("loopType", iTween.LoopType.pingPong);

		iTween.MoveBy(mChefTxtBox.gameObject, hashTable);

	}

	void Update () {

		if (mIsChefLocateMode) {
			return;
		}

		if( mIsVisible ){
			mElapsedTime += Time.deltaTime;

			// Compares against a cumulative schedule rather than resetting the timer, so each
			// spawn advances the due time by exactly one interval. After a long frame, later
			// frames catch up one guest per frame. The schedule still advances when SpawnGuest
			// returns early.
			if (mElapsedTime >= mNextGuestRespawnTime) {
				SpawnGuest ();
				mNextGuestRespawnTime += mGuestInterval;
			}
		}else{
			// While hidden, mElapsedTime is frozen and sales are simulated without guests at the
			// same interval. These simulated sales stop once stored gold reaches capacity.
			if (mStoredMoney < mGoldCapacity) {
				mElapsedTimeNotVisible += Time.deltaTime;
				
				if (mElapsedTimeNotVisible >= mGuestInterval ) {
					
					// FoodSold looks up the same food again and ignores this argument's value.
					var food = GameDataManager.instance.GetFood(mStore.upgrade_list[(int)mUserStore.lev - 1].food_sell);
					
					FoodSold (food);
					mElapsedTimeNotVisible = 0;
				}
			} 
		}
	}

	/// <summary>
	/// Called by GameUI when go back command had been executed. 
	/// </summary>
	public void RefreshStoreInfo(){
		SetStoreInfo(mUserStore);
	}

	/// <summary>
	/// userStore must be an element of user.stores, because its index selects the stored_gold slot.
	/// Its lev is 1-based.
	/// </summary>
	public void SetStoreInfo(MsgUserStore userStore){

		mUserStore = userStore;
		mStore = GameDataManager.instance.GetStore (mUserStore.uid);

		var upgradeInfo = mStore.upgrade_list[(int)mUserStore.lev - 1];

		mFloor = mUserStore.floor;
		mGoldCapacity = upgradeInfo.gold_capacity;

		// Uses the chef info set by an earlier SetChef. For example, a capacity of 1000 with a
		// skill_value of 0.5 becomes 1500.
		if (mChefInfo != null) {
			if (mChefInfo.skillType == MsgChef.ChefSkill.CHEF_SKILL_AUTOMATIC_COLLECT) {
				mGoldCapacity = (ulong)((float)upgradeInfo.gold_capacity * (1 + mChefInfo.skill_value));
			}
		}
		mDefaultGuestRate = upgradeInfo.guest_visit;
		int storeIndex = UserDataManager.instance.user.stores.IndexOf (userStore);

		// Stored gold is restored from the user data, so values from a previous store are
		// discarded.
		mStoredMoney = UserDataManager.instance.user.stored_gold [storeIndex];

		transform.Find ("RootInfo/Floor").GetComponent<Text>().text = string.Format("{0}F", userStore.floor);

		UpdateGuestInterval();
		UpdateStoredGoldLabel();
		UpdateStoreLevelLabel ();
		UpdateStoreExpBar ();
	}

	public void UpdateStoreLevelLabel(){
		transform.Find ("RootInfo/Level").GetComponent<Text> ().text = string.Format("Lv.{0}", mUserStore.lev);
		UpdateStoreExpBar ();
	}

	public void UpdateStoreExpBar(){
		var totalRequiredSales = mStore.upgrade_list [(int)mUserStore.lev - 1].required_sales;
		var currentSales = mUserStore.total_sales_count;

		// At the last upgrade level the bar is shown full. Otherwise it shows total_sales_count
		// over the current level's required_sales, so 30 of 120 gives 0.25.
		if (mUserStore.lev == mStore.upgrade_list.Count) {
			mExpBar.fillAmount = 1f;
		} else {
			mExpBar.fillAmount = (float)currentSales / (float)totalRequiredSales;
		}
	}

	public void SetChef( MsgUserChef userChef ){

		// The outgoing chef's floor and region are cleared before replacement, so it no longer
		// points at this store.
		if (mWorkingChef != null) {
			// 기존에 주방장이 있었다면 가게 정보가 초기화 되어 나타나는 것을 방지.
			mWorkingChef.floor = 0;
			mWorkingChef.region = 0;
		}

		Utils.DestroyAllChild (transform.Find ("RootChef"));
		mWorkingChef = userChef;

		// Capacity goes back to the base value first, so removing an auto-collect chef also
		// removes its bonus.
		var upgradeInfo = mStore.upgrade_list[(int)mUserStore.lev - 1];
		mGoldCapacity = upgradeInfo.gold_capacity;

		if (userChef == null) {
			mChefInfo = null;
			mChefObject = null;
		} else {
			mChefInfo = GameDataManager.instance.GetChef (mWorkingChef.uid);
			userChef.floor = mFloor;
			userChef.region = mUserStore.region;

			string resourcePath = string.Format ("Chef/{0}", mChefInfo.prefab);
			mChefObject = ResourceManager.instance
						.LoadAndInstantiate (resourcePath, 
			                     transform.Find ("RootChef"))
						.GetComponent <Chef>();

			// The chef prefab is shrunk to 0.01 on x and y under RootChef.
			mChefObject.transform.localScale = new Vector3(0.01f, 0.01f, 1f);

			RefreshChefInfo ();

			if (mChefInfo.skillType == MsgChef.ChefSkill.CHEF_SKILL_AUTOMATIC_COLLECT) {
				mGoldCapacity = (ulong)((float)upgradeInfo.gold_capacity * (1 + mChefInfo.skill_value));
			}

			Image chefPhoto = mChefObject.transform.Find ("RootPhoto/Photo").GetComponent<Image> ();
			Transform rootPhoto = mChefObject.transform.Find ( "RootPhoto" );

			// The photo is shown only for a friend chef whose texture loads. A 160x160 rect is
			// used at 1 pixel per unit.
			if (mWorkingChef.is_facebook_friend) {

				var friend = UserDataManager.instance.GetFacebookFriend (mWorkingChef.facebook_uid);


				var tex = Utils.GetFacebookPhoto(friend);

				if (tex != null) {
					var sprite = Sprite.Create (tex, new Rect (0f, 0f, 160f, 160f), new Vector2 (0.5f, 0.5f), 1.0f);
					chefPhoto.sprite = sprite;
					rootPhoto.gameObject.SetActive (true);
				} else {					
					rootPhoto.gameObject.SetActive (false);
				}
			} else {
				rootPhoto.gameObject.SetActive (false);
			}
		}

		mChefTxtBox.gameObject.SetActive (userChef == null);
		UpdateStoredGoldLabel ();
		// The guest rate includes a chef bonus, so the interval is recomputed after any chef
		// change.
		UpdateGuestInterval ();
	}

	/// <summary>
	/// Skips the tutorial, gold-capacity and guest-capacity checks. It uses pool slot 0 and the
	/// first food, and brings the guest in immediately.
	/// </summary>
	public GameObject SpawnGuestForTutorial(){

		GameObject nextGuest =  ObjectPoolManager.instance.GetGuestObject (0);
		float waitingTime = 5f;

		Guest guest = nextGuest.GetComponent<Guest> ();
		guest.WaitingTime = waitingTime;
		guest.Floor = mFloor;
		guest.Food = GameDataManager.instance.foods [0];
		guest.IsTutorial = true;

		BringInNextGuest(nextGuest);

		return nextGuest;
	}

	void SpawnGuest () {

		if (mGameUI.isTutorialShowing ()) {
			return;
		}

		if (mStoredMoney >= mGoldCapacity) {
			return;
		}

		// Walks the cumulative probabilities until the roll falls inside one. If they sum to less
		// than the roll, guestUid stays 0.
		float rand = UnityEngine.Random.Range (0f, 1f);
		float prob = 0;
		uint guestUid = 0;

		foreach (var guestAndProb in mStore.upgrade_list[(int)mUserStore.lev - 1].guest_probs) {
			prob += guestAndProb.prob;
			if (rand <= prob) {
				guestUid = guestAndProb.uid;
				break;
			}
		}

		var guestInfo = GameDataManager.instance.GetGuest (guestUid);

		// The pool is keyed by the guest's position in GameDataManager.guests, not by its uid.
		int guestIndex = GameDataManager.instance.guests.IndexOf (guestInfo);

		GameObject nextGuest =  ObjectPoolManager.instance.GetGuestObject (guestIndex);

		// The base wait is 5 seconds, divided by the product of the cook-speed bonuses. For
		// example, a bonus of 1.25 gives 4 seconds. A wait of 0 from instant serving stays 0 after
		// the division.
		float waitingTime = 5;
		float cookSpeedBonus = UserDataManager.instance.GetCookSpeedBonusByPassiveSkill ();

		if (mWorkingChef != null) {
			cookSpeedBonus *= UserDataManager.instance.GetCookSpeedBonusByChef (mWorkingChef);

			if(mChefInfo.skillType == MsgChef.ChefSkill.CHEF_SKILL_INSTANT_SERVING){
				// 확률에 따라 바로 제공.
				rand = UnityEngine.Random.Range(0f, 1f);
				if(rand <= mChefInfo.skill_value){
					waitingTime = 0f;
				}
			}
		}

		waitingTime /= cookSpeedBonus;

		// The instant-sell active skill overrides every earlier wait calculation.
		if(ActiveSkillManager.instance.IsInstantSellActive ()){
			Utils.Log ("Instant");
			waitingTime = 0;
		}

		Guest guest = nextGuest.GetComponent<Guest> ();
		guest.WaitingTime = waitingTime;
		guest.GuestInfo = guestInfo;
		guest.Floor = mFloor;
		guest.Food = GameDataManager.instance.GetFood (mStore.upgrade_list[(int)mUserStore.lev - 1].food_sell);

		// Once RootGuest has mGuestCapacity children, new guests are parked outside instead of
		// entering.
		if (mRootGuest.childCount < mGuestCapacity) {
			BringInNextGuest(nextGuest);
		} else {
			nextGuest.SetActive (false);
			nextGuest.hideFlags = HideFlags.HideInHierarchy;
			mGuestsOutside.Add (nextGuest);
			UpdateWaitingCountText ();
		}
	}

	void UpdateWaitingCountText () {
	}

	void UpdateStoredGoldLabel () {
		mStoredMoneyText.text = Utils.ConvertToStringWithComma(mStoredMoney, 8, true);
		// Turns red at or above capacity, which is also when spawning and hidden sales stop.
		mStoredMoneyText.color = (mStoredMoney >= mGoldCapacity) ? new Color (1, 0, 0) : new Color (1, 1, 1);
	}

	/// <summary>
	/// Adds the amount over about 25 frames. The step is max(1, n/25) using integer division, and
	/// the last step is trimmed so sum reaches n exactly. For example, 100 takes 25 steps of 4,
	/// while 10 takes 10 steps of 1.
	/// </summary>
	IEnumerator _GainMoney (ulong amount) {
		ulong sum = 0;
		ulong n = (ulong)Mathf.Abs(amount);
		ulong increment = (ulong)Mathf.Max(1f, n / 25);

		while( sum < n ){
			
			if (sum + increment >= n) {
				increment = n - sum;
			}

			mStoredMoney += increment;

			// Clamps at each step, so any gold past capacity is dropped, not deferred.
			if (mStoredMoney > mGoldCapacity) {
				mStoredMoney = mGoldCapacity;
			}

			sum += increment;

			UpdateStoredGoldLabel();

			yield return new WaitForEndOfFrame ();
		}

		CheckAutoCollect ();
		yield break;
	}

	/// <summary>
	/// Writes the stored gold back to the user slot and refreshes the list. At capacity, owning the
	/// skill keyed "skill.9" triggers an automatic collect, with a coin effect unless the
	/// "show_coin_fx" property is false. Without that skill, the collect button blinks instead.
	/// </summary>
	void CheckAutoCollect(){
		
		int storeIndex = UserDataManager.instance.user.stores.IndexOf (mUserStore);
		UserDataManager.instance.user.stored_gold [storeIndex] = mStoredMoney;
		mGameUI.RefreshStoreList();


		if (mStoredMoney >= mGoldCapacity) {
			var skill = UserDataManager.instance.GetUserSkillByUid(GameDataManager.instance.GetUidByString("skill.9"));

			if(skill != null){
				CollectMoney ();
				if ( SSUnitySingleton<SSUnityGameProperty>.Instance.GetBool("show_coin_fx", true )){
					StartCoroutine (mGameUI.ShowCoinEffect ());
				}
			}else{
				mGameUI.BlinkCollectBtn ();
			}
		}
	}

	void BringInNextGuest (GameObject nextGuest) {

		// Puts the guest at the RootGuest origin with unit scale. Clearing hideFlags undoes the
		// parking state.
		nextGuest.transform.parent = mRootGuest;
		nextGuest.transform.localPosition = new Vector3 (0, 0, 0);
		nextGuest.transform.localScale = new Vector3 (1, 1, 1);

		nextGuest.hideFlags = HideFlags.None;
		// Guests stay inactive during locate mode.
		nextGuest.SetActive (!mIsChefLocateMode);

		Guest guest = nextGuest.GetComponent<Guest> ();
		guest.Store = GetComponent<Store>();
		guest.Reset ();

		// A guest entering while skill 2 shows gets the doubled speed that ShowSkillEffect gave
		// the guests already inside.
		if (mFxSkill2 != null) {
			guest.AnimSpeed = 2;
			guest.IncreaseAnimationSpeed (2);
		}
	}

	public void CheckGuestOutside () {
		// Releases at most one parked guest per call, the one parked earliest.
		if (mGuestsOutside.Count > 0) {
			var guest = mGuestsOutside [0];
			mGuestsOutside.Remove(guest);
			BringInNextGuest (guest);
		}
	}

	public void StartCook () {
		if (mChefObject != null) {
			mChefObject.PlayAnim ("Cook");
		}
	}

	void PauseCook () {
		if (mChefObject != null) {
			mChefObject.PlayAnim ("Idle");
		}
	}

	public void FoodSold (MsgFood food) {



		bool noGuestWaiting = true;

		// The cook animation stops when no guest under RootGuest is still waiting, unless the
		// skill 1 effect is running.
		for (int i = 0; i < mRootGuest.childCount; ++i) {
			var child = mRootGuest.GetChild (i);
			var guest = child.GetComponent<Guest>();

			if (guest.IsWaiting) {
				noGuestWaiting = false;
				break;
			}
		}

		if (noGuestWaiting && (mFxSkill1 == null)) {
			// 마지막 손님이 음식을 받으면, COOK이 멈춘다.
			PauseCook ();
		}

		food = GameDataManager.instance.GetFood (mStore.upgrade_list[(int)mUserStore.lev - 1].food_sell);
		var userFood = UserDataManager.instance.GetUserFoodByUid (food.uid);

		// A sale counts only if the user owns the store's current food. Otherwise nothing is
		// gained or recorded.
		if (userFood != null) {

			// Passing true lets the random price doublings apply to this real sale.
			ulong sellPrice = GetFoodSellPrice(true);			

			mUserStore.total_sales_count++;
			mUserStore.total_sales_revenue += sellPrice;

			UpdateStoreExpBar ();
			QuestManager.instance.FoodSold (food);

			StartCoroutine(_GainMoney(sellPrice));

			if( mWorkingChef != null){
				var maxLev = GameDataManager.instance.GetChefGradeByStar(mWorkingChef.star).max_lv;

				// Chef sales count only below the max level for the chef's star grade.
				if (mWorkingChef.lev < maxLev){

					mWorkingChef.sales_count++;

					// Level up
					var salesCount = mWorkingChef.sales_count;
					var requiredAmount = GameDataManager.instance.GetRequiredSalesAmount(mWorkingChef.lev + 1);

					if(mChefInfo.skillType == MsgChef.ChefSkill.CHEF_SKILL_REDUCE_SALES_REQUIRED_BY_LEV){
						// For example, a requirement of 200 with a skill_value of 0.25 becomes
						// 150. A research factor of 0.9 then makes it 135.
						requiredAmount = (ulong)Mathf.RoundToInt((float)requiredAmount * (1 - mChefInfo.skill_value));
					}

					requiredAmount = (ulong)Mathf.RoundToInt((float)requiredAmount * UserDataManager.instance.GetChefExpReduceByResearch());

					// This only opens the dialog. The chef's level is not changed here.
					if(salesCount >= requiredAmount){
						// Chef is now leveled up.

						mGameUI.ShowChefLevelupDialog(mWorkingChef);
					}
				}

				// Reports the sale as mismatched when the chef's type differs from the store's
				// type.
				if (mChefInfo.type != mStore.type) {
					QuestManager.instance.FoodSoldNotMatching (food);
				}

				mGameUI.RefreshChefList();
			}
		}
	}

	public void OnGuestMoveOut (GameObject guest){
		// Detaching frees a RootGuest slot, so the oldest parked guest can enter.
		guest.transform.SetParent (null);
		guest.SetActive (false);

		CheckGuestOutside();
	}

	public void UpdateGuestInterval () {
		// The rate is the base rate times the passive bonus, the boost, the chef bonus, and, while
		// guest-up is active, that skill's level value and the chef skill factor. For example, 20
		// times 1.5 gives 30 per minute, or a 2-second interval. A rate of 0 gives an infinite
		// interval, so no guest becomes due.
		float guestRate = mDefaultGuestRate * 
			UserDataManager.instance.GetGuestVisitBonusByPassiveSkill () * mGuestBoostValue;

		if(mWorkingChef != null){
			guestRate *= UserDataManager.instance.GetGuestVisitBonusByChef (mWorkingChef, mStore);
		}

		if (ActiveSkillManager.instance.IsGuestUpActive ()) {

			var guestSkill = GameDataManager.instance.GetSkill (Constants.GuestUpActiveSkillUid);
			var userSkill = UserDataManager.instance.GetUserSkillByUid (guestSkill.uid);

			guestRate *= guestSkill.upgrade_list [(int)userSkill.lev - 1].value;

			if(mWorkingChef != null){
				if(mChefInfo.skillType == MsgChef.ChefSkill.CHEF_SKILL_INCREASE_GUEST_VISIT){
					guestRate *= (1f + mChefInfo.skill_value);
				}
			}
		}

		mGuestInterval =  60f/guestRate;
	}

	public void IncreaseGuestRate (float val) {
		// Replaces the boost rather than stacking it, so passing 1 removes it.
		mGuestBoostValue = val;	
		UpdateGuestInterval ();
	}

	public void ShowSkillEffect(MsgSkill skill, bool show){

		// Picks the effect by the skill's string key.
		var skillStr = GameDataManager.instance.GetStrByUid (skill.uid);

		if (string.Compare (skillStr, "skill.1") == 0) {
			// 음식 제작 시간 감소
			if (show == true && mChefObject != null) {
				// The skill 1 effect is created only when a chef is present. Hiding it resets the
				// chef animator speed to 1.
				mFxSkill1 = ResourceManager.instance.LoadAndInstantiate ("Effect/Fx_Skill1", mRootSkillFx);
				mFxSkill1.GetComponent<Animator> ().Play ("Start");

				mChefObject.GetComponent<Animator> ().speed = 2;
				mFxSkill1.SetActive (mIsVisible);
				StartCook ();
			} else {
				Destroy (mFxSkill1);
				if (mChefObject != null) {
					mChefObject.GetComponent<Animator> ().speed = 1;
				}
			}
		} else if (string.Compare (skillStr, "skill.2") == 0) {
			// 손님의 주문 음식 확인 시간 감소
			for (int i = 0; i < mRootGuest.childCount; ++i) {
				var child = mRootGuest.GetChild (i);
				var guest = child.GetComponent<Guest>();
				// Existing guests are multiplied by 2 when the effect shows and by 0.5 when it
				// hides, which undoes the earlier doubling.
				guest.IncreaseAnimationSpeed (show ? 2 : 0.5f);
				guest.AnimSpeed = show ? 2 : 1;
			}

			if (show == true) {
				mFxSkill2 = ResourceManager.instance.LoadAndInstantiate ("Effect/Fx_Skill2", mRootSkillFx);
				mFxSkill2.GetComponent<Animator> ().Play ("Start");
				mFxSkill2.SetActive (mIsVisible);
			} else {
				Destroy (mFxSkill2);
			} 
		} else if (string.Compare (skillStr, "skill.3") == 0) {
			// 음식 제작시간 감소와 제공 손님 수 증가가 동시에 일어난다.
			if (show == true) {
				mFxSkill3 = ResourceManager.instance.LoadAndInstantiate ("Effect/Fx_Skill3", mRootSkillFx);
				mFxSkill3.SetActive (mIsVisible);
			} else {
				Destroy (mFxSkill3);
			}
		} 
	}

	/// <summary>
	/// Does nothing when stored gold is 0. Otherwise it hands the whole amount to GameUI, zeroes
	/// it, and writes 0 to the user slot.
	/// </summary>
	public void CollectMoney () {
		if (mStoredMoney > 0) {
			// Total revenue is counted by the sale path, sale by sale, not again here.
			mGameUI.GainMoney(mStoredMoney);

			mStoredMoney = 0;

			int storeIndex = UserDataManager.instance.user.stores.IndexOf (mUserStore);
			UserDataManager.instance.user.stored_gold [storeIndex] = mStoredMoney;
			UpdateStoredGoldLabel ();
		}
	}

	/// <summary>
	/// Affects only guests currently under RootGuest. Parked guests keep their wait.
	/// </summary>
	public void SetAllGuestWaitingTimeToZero(){

		// 스킬 발동시 주문된 음식을 즉시 제공.

		for (int i = 0; i < mRootGuest.childCount; ++i) {
			var child = mRootGuest.GetChild (i);
			var guest = child.GetComponent<Guest>();

			if (guest != null) {
				guest.WaitingTime = 0;
			}
		}
	}

	public void SetChefLocateMode(bool b, MsgUserChef selectedChef = null){

		mIsChefLocateMode = b;

		// Hidden guests are already paused by SetVisible, so they are left alone here.
		if (mIsVisible) {
			// visible 상태에서만 손님이 계산대에 서있다.

			for (int i = 0; i < mRootGuest.childCount; ++i) {
				var child = mRootGuest.GetChild (i);
				var guest = child.GetComponent<Guest> ();

				if (guest != null) {
					guest.GetComponent<Guest> ().SetPause (b);
				}
			}
		}

		mBtnLocate.gameObject.SetActive (b);
		mRootLocate.gameObject.SetActive (b);

		if (b && selectedChef != null) {

			var chefInfo = GameDataManager.instance.GetChef (selectedChef.uid);
			// The button background depends on whether the selected chef's type matches the
			// store's type.
			string buttonBg = (chefInfo.type == mStore.type) ? "bttn_chef_bonus" : "bttn_chef_normal";

			transform.Find ("BtnLocate").GetComponent<Image> ().sprite =  ( Resources.Load( string.Format("Store/Src/{0}", buttonBg), typeof(Sprite)) as Sprite );

			// The locate controls are hidden when the selected chef already works here.
			if (mWorkingChef != null && mWorkingChef == selectedChef) {
				mBtnLocate.gameObject.SetActive (false);
				mRootLocate.gameObject.SetActive (false);
			}
		}

		mChefTxtBox.gameObject.SetActive (!b && mWorkingChef == null);
	}

	public void CancelChefLocateMode(){
		mIsChefLocateMode = false;

		mBtnLocate.gameObject.SetActive (false);
		mRootLocate.gameObject.SetActive (false);

		mChefTxtBox.gameObject.SetActive (mWorkingChef == null);

		// The forced call reapplies guest pause and effect state for the current visibility, which
		// releases the pause set by locate mode.
		SetVisible (mIsVisible, true);
	}

	public void OnBtnTextBox(){

		if (mGameUI.isTutorialShowing ()) {
			return;
		}

		mGameScene.EnableScroll (false);
		SoundManager.instance.PlayFx (FX.Button);
		OnBtnLocate ();
	}

	public void OnBtnLocate(){
		mGameScene.OnBtnLocate(mUserStore);

		// Moves the tutorial from TAP_STORE_TO_LOCATE to TAP_BUILD_BTN.
		if (mGameUI.isTutorialShowing() && 
		    mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_STORE_TO_LOCATE) {
			mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_BUILD_BTN);
		}
	}

	public void RefreshChefInfo(){
		if (mWorkingChef != null) {
			mChefObject.transform.Find ("BgInfo/Lv").GetComponent<Text> ().text = string.Format ("Lv.{0}", mWorkingChef.lev);

			uint star = mWorkingChef.star;

			var star1 = mChefObject.transform.Find ("BgInfo/Star1");
			var star2 = mChefObject.transform.Find ("BgInfo/Star2");
			var star3 = mChefObject.transform.Find ("BgInfo/Star3");

			// Any star value other than 1 or 2, including 0, shows all three stars.
			if (star == 1) {
				star1.gameObject.SetActive (true);
				star2.gameObject.SetActive (false);
				star3.gameObject.SetActive (false);
			} else if (star == 2) {
				star1.gameObject.SetActive (true);
				star2.gameObject.SetActive (true);
				star3.gameObject.SetActive (false);
			} else {
				star1.gameObject.SetActive (true);
				star2.gameObject.SetActive (true);
				star3.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Returns 0 when the user does not own the food. The price starts at the owned food level's
	/// sell_price, and each multiplier truncates to ulong. For example, 100 times 1.5 times 1.0
	/// gives 150. With skillEffective false, the random doublings are skipped, but the price-up
	/// skill still applies.
	/// </summary>
	public ulong GetFoodSellPrice (bool skillEffective=true) {

		var food = GameDataManager.instance.GetFood (mStore.upgrade_list[(int)mUserStore.lev - 1].food_sell);
		var userFood = UserDataManager.instance.GetUserFoodByUid (food.uid);
		
		ulong price = 0;
		
		if (userFood != null) {
			
			price = food.upgrade_list[(int)userFood.lev - 1].sell_price;
			price = (ulong)((float)price * UserDataManager.instance.GetSellBonusByPassiveSkill () * 
				UserDataManager.instance.GetSellPriceBonusByResearch());

			if (mWorkingChef != null) {

				price = (ulong)((float)price * UserDataManager.instance.GetSellBonusByChef (mWorkingChef));

				// stretch
				if(skillEffective){
					if(mChefInfo.skillType == MsgChef.ChefSkill.CHEF_SKILL_STRETCH_THROUH_SALES){
						
						float proc = UnityEngine.Random.Range (0f, 1f);
						
						if( proc <= mChefInfo.skill_value ){
							price *= 2;
						}
					}
				}
			}

			// The research critical chance doubles the price on its own roll, so stacking with the
			// chef stretch can quadruple it.
			if (skillEffective && (UserDataManager.instance.GetCriticalProbBonusByResearch () > 0)) {

				float proc = UnityEngine.Random.Range (0f, 1f);
				
				if( proc <= UserDataManager.instance.GetCriticalProbBonusByResearch() ){
					price *= 2;
				}
			}

			if (ActiveSkillManager.instance.IsPriceUpActive ()) {
				
				var skill = GameDataManager.instance.GetSkill (Constants.PriceUpActiveSkillUid);
				var userSkill = UserDataManager.instance.GetUserSkillByUid (skill.uid);
				
				price = (ulong)(price * skill.upgrade_list[(int)userSkill.lev - 1].value);

				if(mWorkingChef != null){
					
					// While price-up is active, a chef with CHEF_SKILL_INCREASE_GUEST_VISIT also
					// scales the price by 1 + skill_value.
					if(mChefInfo.skillType == MsgChef.ChefSkill.CHEF_SKILL_INCREASE_GUEST_VISIT){
						price = (ulong)(price * (1f + mChefInfo.skill_value));
					}
				}
			}
		}
		
		return price;
	}
	
	public ulong GetRevenuePerSecond(){
		
		ulong sellPrice = GetFoodSellPrice (false);
		// Uses the price without random doublings, divided by the interval. For example, 150 gold
		// every 3 seconds gives 50.
		return (ulong)((float)sellPrice * ( 1.0f / mGuestInterval ));
	}
	
	public void SetStoredGoldToFull () {
		mStoredMoney = mGoldCapacity;
		int storeIndex = UserDataManager.instance.user.stores.IndexOf (mUserStore);
		// Writes the full amount to the user slot so the store list matches.
		UserDataManager.instance.user.stored_gold [storeIndex] = mStoredMoney;
		UpdateStoredGoldLabel ();
	}

	public void SetVisible(bool visible, bool force=false){
		
		// Calls are ignored during locate mode unless forced, so locate mode's pause state is
		// kept.
		if (mIsChefLocateMode && force == false) {
			// ChefLocateMode에서 visible을 false 되는 것을 예방함.
			return;
		}

		// Applies only when visibility actually changes or when forced. Hidden guests are paused,
		// and the skill effects follow visibility.
		if (mIsVisible != visible || force==true) {
			// 활성 / 비활상황
			
			for (int i = 0; i < mRootGuest.childCount; ++i) {
				var child = mRootGuest.GetChild (i);
				var guest = child.GetComponent<Guest> ();
				
				if (guest != null) {
					guest.GetComponent<Guest> ().SetPause( !visible );
				}
			}

			if (mFxSkill1 != null) {
				mFxSkill1.SetActive(visible);
			}

			if (mFxSkill2 != null) {
				mFxSkill2.SetActive(visible);
			}

			if( mFxSkill3 != null){
				mFxSkill3.SetActive(visible);
			}

			mIsVisible = visible;
		}
	}
	
	public void RemoveAllGuests () {
		// Iterates backwards because SetParent(null) removes each child from RootGuest and shifts
		// later indices. Parked guests are not touched.
		for (int i = mRootGuest.childCount - 1; i >= 0; --i) {
			var child = mRootGuest.GetChild (i);
			GameObject guest = child.gameObject;
			guest.GetComponent<Guest>().RemoveFromParent ();
			guest.transform.SetParent (null);
			guest.SetActive (false);
		}
	}
}
