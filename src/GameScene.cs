using System;
using System.Collections;
using System.Collections.Generic;
using Protocol;
using SSUnityGameLib;
using Melsanor;
using UnityEngine;
using UnityEngine.UI;

public class GameScene : MonoBehaviour, SSUnityGameIServiceAPIHandler
{
	public enum POSITION
	{
		TOP,
		BOTTOM,
		STAY = 3
	};

	private Camera mMainCamera;
	private GameUI mGameUI;
	private ScrollRect mScrollRect;
	private MsgUserChef mSelectedChef = null;
	private MsgUserStore mSelectedStore = null;

	private GameObject mBalloon;

	private Transform mBtnExpand;
	private GameObject mDarkPanel;

	public bool IsLocateMode = false;
	
	private RectTransform mRectTransform;
	private float mFloorHeight = 2.77f;
	private float mInitialPosY;
	private float mDataSaveInterval = 60.0f;
	private float mNextDataSaveTime = 60.0f;

	private float mScreenWidth;

	private int mLowestVisibleFloor = -1;

	private MsgRegion mCurrentRegion;
	private bool mSwipeDisabled;
	private Transform mRootRegion;

	void Awake()
	{
		
		mMainCamera	= GameObject.Find("Main Camera").GetComponent<Camera>();
		mGameUI	= GameObject.Find("UI Root").GetComponent<GameUI>();
		mScrollRect	= GameObject.Find("Canvas/Panel/ScrollRect").GetComponent<ScrollRect>();
		mBtnExpand = mScrollRect.transform.Find("RectTransform/RootExpand/BtnExpand");
		mDarkPanel	= mGameUI.transform.Find("DarkPanel").gameObject;
		mDarkPanel.SetActive(true);
		mRectTransform = GameObject.Find("Canvas/Panel/ScrollRect/RectTransform").GetComponent<RectTransform>();
		mRootRegion = mRectTransform.Find("RootRegion");

		if(!Constants.useDownloadData)
		{
			GameDataManager.instance.LoadGameData();
			UserDataManager.instance.Init();			
		}

		UserDataManager.instance.SetGameUI();


		float height = Camera.main.orthographicSize * 2.0f;
		float width = height * Screen.width / Screen.height;

		mScreenWidth = width / (GameObject.Find("Canvas").transform.localScale.x * mRectTransform.localScale.x);

		mCurrentRegion = GameDataManager.instance.regions[0];

		EasyTouch.On_SwipeEnd += OnSwipeEnd;

		LoadRegions();
	}

	void OnDestroy () {
		EasyTouch.On_SwipeEnd -= OnSwipeEnd;
	}

	public MsgUserChef SelectedChef {
		set {
			mSelectedChef = value;
		}
	}

	public MsgUserStore SelectedFloor {
		get { return mSelectedStore; }
		set { mSelectedStore = value; }
	}

	public MsgRegion CurrentRegion {
		get { return mCurrentRegion; }
	}

	// Use this for initialization
	void Start () {
		Application.targetFrameRate = 30;
		useGUILayout = false;
		LoginManager mgr = MonoBehaviourSingleton<LoginManager>.Instance;
		mgr.SetOnPatchProgress = (float f) => {
		};
		mgr.SetOnDownloadProgress = (float f1,float f2, string msg) => {
		};
		mgr.SetOnPatchCompleted = (bool ok) => {
			InitSSGameLib();
			LoginGameCenter();
		};
		mgr.StartPatch();

		ResetCloudAnimation();

		ResizeSpriteToScreen();
	}

	private void LoadRegions() 
	{
		for(int i=0; i<mRootRegion.childCount; i++)
		{
			Transform regionRoot = mRootRegion.GetChild (i);
			regionRoot.transform.position = new Vector3(i*mScreenWidth,regionRoot.transform.position.y,regionRoot.transform.position.z);
		}

		float groundWidth = mRootRegion.GetChild(1).transform.localPosition.x - 
			mRootRegion.GetChild(0).transform.localPosition.x;


		Transform rootGround = GameObject.Find("Canvas/Panel/RootGround").transform;
		int index = 0;
		foreach(MsgRegion region in GameDataManager.instance.regions)
		{
			Transform ground = rootGround.GetChild (index);
			ground.GetComponent<Image>().sprite = Resources.Load(string.Format ("BG/Src/{0}", region.groundSprite),
			                                                     typeof(Sprite)) as Sprite;
			ground.GetComponent<RectTransform>().sizeDelta = new Vector2(groundWidth * mRectTransform.localScale.x, 430);
			ground.transform.position = new Vector3(index*mScreenWidth,ground.transform.position.y,ground.transform.position.z);

			if(!string.IsNullOrEmpty(region.bgSprite))
			{
				Transform bg = mRootRegion.GetChild (index).Find ("BgImg");
				Image img = bg.gameObject.AddComponent<Image>();
				Sprite bgSprite = Resources.Load(string.Format ("BG/Src/{0}", region.bgSprite),
				                                 typeof(Sprite)) as Sprite;
				img.sprite = bgSprite;
				RectTransform rt = img.GetComponent<RectTransform>();
				rt.sizeDelta = new Vector2(bgSprite.rect.width / 100.0f, bgSprite.rect.height / 100.0f);
				rt.pivot = new Vector2(0.5f, 0.0f);
			}
			index++;
		}

	}
	
	private void ResizeSpriteToScreen()
	{
	}

	private void ResetCloudAnimation() {
		
		GameObject cloud1 = mRectTransform.Find ("Top/cloud1").gameObject;
		GameObject cloud2 = mRectTransform.Find ("Top/cloud2").gameObject;
		GameObject cloud3 = mRectTransform.Find ("Top/cloud3").gameObject;
		
		iTween.Stop(cloud1);
		iTween.Stop(cloud2);
		iTween.Stop(cloud3);
		
		cloud1.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2.7f, 4.66f), cloud1.transform.localPosition.y, cloud1.transform.localPosition.z);
		cloud2.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2.7f, 4.66f), cloud2.transform.localPosition.y, cloud2.transform.localPosition.z);
		cloud3.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2.7f, 4.66f), cloud3.transform.localPosition.y, cloud3.transform.localPosition.z);
		
		AnimateCloud(cloud1);
		AnimateCloud(cloud2);
		AnimateCloud(cloud3);
	}
	
	void CloudAnimEnd(GameObject obj) {
		
		obj.transform.localPosition = new Vector3(6.62f, obj.transform.localPosition.y, obj.transform.localPosition.z);
		AnimateCloud(obj);
	}
	
	void AnimateCloud(GameObject obj) {
		
		Hashtable hash = new Hashtable();		
		hash.Add("position", new Vector3(-7.0f, obj.transform.localPosition.y, obj.transform.localPosition.z));
		hash.Add("time", UnityEngine.Random.Range(25.0f, 50.0f));
		hash.Add("easetype", iTween.EaseType.linear);
		hash.Add("islocal", true);
		hash.Add("oncomplete", "CloudAnimEnd");
		hash.Add("oncompleteparams", obj);
		hash.Add("oncompletetarget", gameObject);
		
		iTween.MoveTo(obj, hash);
	}

	public void LoginGameCenter()
	{
		SSUnityGameLib.SSUnityGameCenter.EnableSavedGame = true;
		SSUnityGameLib.SSUnityGameCenter.Instance.Login();
		if(!UserDataManager.instance.user.tutorial_finished)
		{
			mDarkPanel.SetActive(true);
		}
		else
		{
			mDarkPanel.SetActive(false);
		}

	}

	public void CheckPosition()
	{
		StartCoroutine(_CheckPosition());
	}

	IEnumerator _CheckPosition()
	{		
		yield return new WaitForEndOfFrame();
		GameObject.Find ("Canvas").transform.position = mGameUI.GetGroundEdge ();
		
		// Initial height of the ScrollRect 
		// It should be decreased by scrolling
		mInitialPosY = mRectTransform.localPosition.y;
		
		LoadStores ();
		
		if(UserDataManager.instance.user.tutorial_finished)
		{
			SpawnBallon();
		}

		CalculateRevenuePerSecond ();

	}

	void InitSSGameLib()
	{

		// IAP
		SSUnityGameIAP.Instance.SetOnPurchaseProductResult = (SSUnityGameLib.SSUnityGameIAP.ProductInfo pi, SSUnityGameLib.SSUnityGameIAP.PurchaseType type) => {
			Utils.Log(string.Format("Purchase result: {0}", type.ToString()));
			if (type == SSUnityGameLib.SSUnityGameIAP.PurchaseType.PurchaseTypePurchased) {                                
				Utils.Log("Purchase succeeded:" + pi.ToString()); 
				foreach(MsgShopItem item in GameDataManager.instance.shopItems)
				{																	
					if(item.type == MsgShopItem.ShopItemType.Dia)
					{
						string productId = string.Empty;
						#if UNITY_ANDROID || UNITY_IPHONE
						productId = item.product_id_playstore;
						#else
						productId = item.product_id_appstore;
						#endif
						
						if(!string.IsNullOrEmpty(productId) && productId == pi.productId)
						{
							Utils.ShowDialog("UI/Dialog_Single", StringTable.Get("str.title.buy.gem.succ"), string.Format (StringTable.Get ("str.msg.buy.gem.succ"), item.amount), StringTable.Get("str.ok"), StringTable.Get("str.cancel"), false, false);
							mGameUI.GainDia(item.amount);
							QuestManager.instance.BoughtDiamond(item.amount);
							break;
						}                       
					} 
				} 										
			} else {   
				Utils.ShowDialog("UI/Dialog_Single", StringTable.Get("str.title.buy.gem.fail"), StringTable.Get ("str.msg.buy.gem.fail"), StringTable.Get("str.ok"), StringTable.Get("str.cancel"), false, false);
			}
			mDarkPanel.SetActive(false);
		};
		
		SSUnityGameIAP.Instance.SetOnRestoreProductResult = (List<string> ids, SSUnityGameLib.SSUnityGameIAP.PurchaseType type) => {
		};
		
		// Game center
		SSUnityGameCenter.Instance.SetOnLoginResult = (bool isSucc) => {
			Utils.Log("GameCenter Login : " + isSucc);
			SSUnityGamePatcher.Instance.ShowEvents();
			if(isSucc)                        
			{
				mGameUI.CheckCloudData();
			}            
			else                        
			{                                                
				string message = string.Empty;
				#if UNITY_IPHONE
				message = StringTable.Get("str.msg.cloud.not.connected");
				#elif UNITY_ANDROID
				message = StringTable.Get("str.msg.cloud.not.connected.android");
				#endif
				Utils.ShowDialog("UI/Dialog_Single", StringTable.Get("str.notice"), message, StringTable.Get("str.ok"), null, false, false);
				mDarkPanel.SetActive(false);
			}         
		};
		
		// Community
		SSUnityGameBoard.Instance.SetOnClosed = () => {  
		};

		foreach(MsgShopItem item in GameDataManager.instance.shopItems)
		{									
			if(item.type == MsgShopItem.ShopItemType.Dia)
			{
				SSUnityGameLib.SSUnityGameIAP.ProductInfo product = new SSUnityGameLib.SSUnityGameIAP.ProductInfo();
				#if UNITY_IPHONE                                
				product.productId = item.product_id_appstore;
				#elif UNITY_ANDROID                                
				product.productId = item.product_id_playstore; 
				#endif                                                                  
				product.title = string.Format(StringTable.Get(item.title), item.amount);
				product.readablePrice = string.Format ("${0}", item.price.priceString);
				product.valuePrice = item.price.priceString;
				product.countryCode = "US";
				#if UNITY_IPHONE                                
				product.currencyCode = item.price.currencyCode;
				#elif UNITY_ANDROID                                
				product.currencyCode = "$"; 
				#endif                                
				product.itemType = SSUnityGameLib.SSUnityGameIAP.ItemType.ItemTypeConsumable;
				SSUnityGameIAP.Instance.AddProductInfo(product);
			}
		} 
		
		SSUnityGameIAP.Instance.RequestAllProductInfos ();

		SSUnityGameIServiceAPI.Instance.SetHandler(this);
		SSUnityGameIServiceAPI.Instance.PlayerRegisterToRealm("game_melsanor");
	}

	public void OnPlayerRegisterToRealm(bool isSucc, bool isNew)
	{
    }
    
    public void OnPlayerGetMetaByKey(bool isSucc, string res)
	{
    }
    
    public void OnPlayerSetMetaByKey(bool isSucc)
	{
    }
    
    public void OnPlayerSetMetaExtensionByKey(bool isSucc, string res, string tag)
	{
    }
    
    public void OnPlayerClearMetaByKey(bool isSucc, string tag)
	{
    }
    
    public void OnCounter(bool isSucc, string key, int count)
	{
    }
    
    public void OnPlayerRegisterToKakao(bool isSucc, bool isNew)
	{
    }
    
    public void OnPlayerGetMetaByKakaoId(bool isSucc, string res, string tag)
	{
    }

    public void OnSendPaymentToKakao(bool isSucc)
	{
    }
    
    public void OnPlayerRegisterToFacebook(bool isSucc, bool isNew)
	{
    }
    
    public void OnPlayerGetMetaByFacebookId(bool isSucc, string res, string tag)
	{
    }
    
    public void OnEventList(bool isSucc, string res)
	{
    }
    
    public void OnEventApply(bool isSucc, int eventId, int count)
	{
    }

	public void OnAndroidBack()
	{
        Application.Quit();
    }

	// Load every store
	void LoadStores()
	{
		mRectTransform.sizeDelta = new Vector3 (7.2f, 8.3f);
		mRectTransform.localPosition = new Vector3(0.0f, -420.8f, 1.0f);
		
		foreach(MsgUserStore userStore in UserDataManager.instance.user.stores)
		{
			BuildStore(userStore, GameDataManager.instance.GetRegion (userStore.region));
		}
		AdjstScrollContents(POSITION.TOP);
	}
	public Store GetStoreInfo(int floor, MsgRegion region)
	{
		for(int i=0; i<GetStoreRoot(region).childCount; i++)
		{
			Transform floorObj = GetStoreRoot(region).GetChild(i);
			Store store = floorObj.GetComponent<Store>();
			if( store != null && store.Floor == floor)
			{
				return store;
			}
		}
		return null;
	}

	void Update() 
	{	
		UserDataManager.instance.user.playtime += Time.deltaTime;
		// Check timer for data save
		if(Time.time > mNextDataSaveTime)
		{
			UserDataManager.instance.SaveToCloud = true;
			UserDataManager.instance.SaveUser();
			mNextDataSaveTime += mDataSaveInterval;
			System.GC.Collect();
		}
		UserDataManager.instance.CheckUserPrefSave();
		// for checking visible stores
		if(Time.time > 10)
		{
			CheckVisibleFloors();
		}
		
		// for checking guest taps
		Vector3 touchPos = Vector3.zero;   
		bool tapFound = false;
		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Began)
			{
				touchPos = touch.position;
				tapFound = true;
			}
		}
		
		if(tapFound)
		{
			// Find the closest guest
			Ray ray = mMainCamera.ScreenPointToRay(touchPos);  
			RaycastHit[] hits = Physics.RaycastAll(ray);
			List<Guest> targetFound = new List<Guest>();
			foreach(RaycastHit hit in hits)
			{
				GameObject hitObj = hit.transform.gameObject;
				Guest guest = hitObj.GetComponent<Guest>();
				
				if(guest != null && guest.IsWaiting && !guest.IsComplete)
				{
					targetFound.Add (guest);
				}
				
				Tip tip = hitObj.GetComponent<Tip>();
				if(tip != null)
				{
					tip.OnTap();
				}
				
				// The tutorial's balloon step ends when the balloon is tapped.
				if(hitObj == mBalloon && mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_BALLON)
					mGameUI.StartTutorialStep(TUTORIAL_STEP.LAST_COMMENT);
			}
			
			if(targetFound.Count > 0)
			{
				float elapsed = 0f;
				Guest target = null;
				
				foreach(Guest guest in targetFound)
				{
					if(guest.Elapsed > elapsed)
					{
						elapsed = guest.Elapsed;
						target = guest;
					}
				}
				
				if(target != null)
				target.OnTap();
			}
		}
		
	}
	
	void CheckVisibleFloors()
	{
		float displacement = Mathf.Max(0f, mInitialPosY - mRectTransform.localPosition.y);
		float floorPosInterval = mRectTransform.localScale.y * mFloorHeight;
		int lowestVisibleFloor = Mathf.FloorToInt(displacement / floorPosInterval) + 1;
		
		if(lowestVisibleFloor != mLowestVisibleFloor)
		{
			SetStoreVisible(mCurrentRegion, lowestVisibleFloor, lowestVisibleFloor + 3);					
			mLowestVisibleFloor = lowestVisibleFloor;			                        
		}
	}
	
	public void OnBtnExpand()
	{
		if(mGameUI.IsMenuShowing() || UserDataManager.instance.GetUserRegionByUid(mCurrentRegion.uid) == null)
			return;
		if(mGameUI.isTutorialShowing())
		{
			if(mGameUI.GetTutorialStep () != TUTORIAL_STEP.TAP_BUILD_BTN)
				return;
			
			mGameUI.StartTutorialStep (TUTORIAL_STEP.TAP_BUILD_CONFIRM);
			
		}
		SoundManager.instance.PlayFx(FX.Button);
		EnableScroll(false);
		mGameUI.ShowBuildDialog();
	}
	
	public void BuildStore(MsgUserStore userStore, MsgRegion region = null)
	{
		if(region == null)
			region = mCurrentRegion;
		
		MsgStore store = GameDataManager.instance.GetStore(userStore.uid);
		
		string path = string.Format("Store/{0}", store.upgrade_list[(int)userStore.lev - 1].prefab);
		GameObject obj = ResourceManager.instance.LoadAndInstantiate(path, GetStoreRoot(region));
		obj.transform.localPosition = new Vector3(0.0f, mFloorHeight * (userStore.floor - 1), 0.0f);
		obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		MsgUserChef userChef = UserDataManager.instance.GetUserChefAtFloor(userStore.floor, region);		
		obj.GetComponent<Store>().SetStoreInfo(userStore);
		obj.GetComponent<Store>().SetChef(userChef);
		userStore.region = region.uid;
	}
	
	public void AdjstScrollContents(POSITION type)
	{
		int storeCount = UserDataManager.instance.GetStoreCountAtRegion (mCurrentRegion);
		int regionIndex = GameDataManager.instance.regions.IndexOf (mCurrentRegion);
		
		float visibleScrollHeight = 8.33f; // Height of the scroll area shown to users
		float initialScrollPosY = -420.8f; // y pos when user open the game.
		
		float maxScrollHeight = storeCount > 2 ? mFloorHeight * (storeCount - 2) + 2f : 0f;
		float scrollMovingY = storeCount > 2 ? - mFloorHeight * (storeCount - 2) * mRectTransform.localScale.y : 0f;
		
		float posY = 0.0f;
		switch (type) {
		case POSITION.TOP:
			posY = initialScrollPosY + scrollMovingY;
			break;
		case POSITION.BOTTOM:
			posY = initialScrollPosY;
			break;
		case POSITION.STAY :
			posY = mRectTransform.localPosition.y;
			break;
		default:
			break;
		}
		
		mRectTransform.sizeDelta = new Vector2 (mRectTransform.rect.width, visibleScrollHeight + maxScrollHeight);
		mRectTransform.localPosition = new Vector3 (0, posY, 0);		
		mRectTransform.position = new Vector3 (regionIndex * -mScreenWidth, mRectTransform.position.y, mRectTransform.position.z);

		mBtnExpand.parent.localPosition = new Vector3 (0.0f, storeCount > 0 ? 6.5f + mFloorHeight * storeCount : 9.56f, 0.0f);
		mBtnExpand.parent.position = new Vector3 (0.0f, mBtnExpand.parent.position.y, 
		                                          mBtnExpand.parent.position.z);
		mBtnExpand.gameObject.SetActive (UserDataManager.instance.GetUserRegionByUid (mCurrentRegion.uid) != null);

		// top pos

		Transform top = mRectTransform.Find ("Top");
		top.position = new Vector3(mBtnExpand.parent.position.x, storeCount > 2 ? mBtnExpand.parent.position.y - 6.5f : -1.0f, 0.0f);
	}
	
	
	public void EnableScroll(bool enable)
	{
		mScrollRect.enabled = enable;
	}

	void OnSwipeEnd(Gesture gesture)
	{
		if(mGameUI.isTutorialShowing() || mGameUI.IsMenuShowing())
			return;

		{
			if(gesture.swipeLength > 100 && !mSwipeDisabled)
			{				
				List<MsgRegion> list = GameDataManager.instance.regions;
				int index = list.IndexOf(mCurrentRegion);
				MsgRegion target = null;
				if(gesture.swipe == EasyTouch.SwipeDirection.Left)
				{					
					if(index == list.Count - 1)
					{
						return;
					} else
					{
						target = list[index + 1];
					}
				} else if(gesture.swipe == EasyTouch.SwipeDirection.Right)
				{
					if(index == 0)
					{
						return;
					} else
					{
						target = list[index - 1];
					}
				} else
				{
					return;
				}

				if(mGameUI.IsDialogShowing())
				{
					Transform rootDialog = mGameUI.transform.Find ("RootDialog");
					if(rootDialog.childCount == 1)
					{
						if(rootDialog.GetChild(0).gameObject.name.Contains("Dialog_BuyRegion") ||
						   rootDialog.GetChild(0).gameObject.name.Contains("Dialog_Tutorial_Scroll"))
						{
							Utils.DestroyAllChild(rootDialog);
						} else
						{
							return;
						} 
					} else
					{
						return;
					}                        
				}
				
				if(target != null)
				{
					mScrollRect.StopMovement();         
					ScrollToRegion (target, true);
				}
			}
		}        
	}

	void ScrollToRegion(MsgRegion region, bool animate)
	{
		int indexCurr = GameDataManager.instance.regions.IndexOf (mCurrentRegion);
		int indexTarget = GameDataManager.instance.regions.IndexOf (region);
		
		float offset = (indexCurr - indexTarget) * mScreenWidth;
		GameObject groundObj = GameObject.Find ("Canvas/Panel/RootGround");
		Transform bgObj = GameObject.Find("Canvas/Panel/RootBg/Bg").transform;
		
		if (animate) {
			mSwipeDisabled = true;
			
			float moveTime = 0.3f;
			Hashtable args = new Hashtable ();
			
			args.Add ("amount", new Vector3 (offset, 0f, 0f));
			args.Add ("time", moveTime); // Time in seconds
			args.Add ("easetype", iTween.EaseType.linear);
			args.Add ("oncomplete", "ScrollRegionEnd");
			args.Add ("oncompletetarget", gameObject);
			
			iTween.MoveBy (mRectTransform.gameObject, args);
			args.Remove ("oncomplete");
			args.Remove ("concompletetarget");
			
			iTween.MoveBy (groundObj, args);

			// changing background color gradually
			FadeColor fader = bgObj.gameObject.AddComponent<FadeColor>();
			fader.FromColor = Utils.GetColorFromString(mCurrentRegion.bgColor);
			fader.ToColor = Utils.GetColorFromString(region.bgColor);
			fader.Duration = moveTime;
			fader.Img = bgObj.GetComponent<Image>();
			fader.StartFade();

			mCurrentRegion = region;
		} else {
			mRectTransform.position = new Vector3 (mRectTransform.position.x + offset, mRectTransform.position.y, mRectTransform.position.z);
			groundObj.transform.position = new Vector3 (groundObj.transform.position.x + offset, groundObj.transform.position.y, groundObj.transform.position.z);
			bgObj.GetComponent<Image> ().color = Utils.GetColorFromString (region.bgColor);
			mCurrentRegion = region;
			ScrollRegionEnd ();
		}
	}

	void ScrollRegionEnd()
	{
		mSwipeDisabled = false;
		mLowestVisibleFloor = -1;
		CheckVisibleFloors ();
		ResetCloudAnimation ();

		AdjstScrollContents(POSITION.BOTTOM);

		if(UserDataManager.instance.GetUserRegionByUid(mCurrentRegion.uid) == null)
		{
			GameObject prefab = Resources.Load("UI/Dialog_BuyRegion") as GameObject;		
			GameObject go = Instantiate(prefab) as GameObject;
			go.GetComponent<Dialog_BuyRegion>().SetRegion(mCurrentRegion);
			go.GetComponent<Dialog_BuyRegion>().OnBuyRegion = (MsgRegion region, bool quickBuy) => {
				
				go.SetActive(false);
				
				ulong cost = quickBuy ? region.cost_quick.price : region.cost.price;
				string msg = string.Format(StringTable.Get("str.msg.confirm.buy.region"), cost, StringTable.Get (region.title));
				
				GameObject dialog = Utils.ShowDialog("UI/Dialog", StringTable.Get("str.notice"), msg, string.Empty, string.Empty, false, false);
				dialog.GetComponent<Dialog>().OnDissMiss = (bool confirmed) => {
					if(confirmed)
					{
						if(UserDataManager.instance.BuyRegion(region, quickBuy))
						{
							mGameUI.UpdateDiaLabel();
							string regionName = StringTable.Get (region.title);
							string strSysMsg = 
								string.Format (StringTable.Get ("str.system.msg.buy.region"), 
								               HSChatManager.Instance.User.userName, regionName);
							HSChatManager.Instance.SendSystemMessage(strSysMsg);
						}
						
						Destroy(go);
						mBtnExpand.gameObject.SetActive(true);
					} else
					{
						go.SetActive(true);
					}
				};
			};
			
			go.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
			go.transform.localPosition = new Vector3(0f, 0f, 0f);
			go.transform.localScale = new Vector3(1f, 1f, 1f);

		}
	}

	// Get all the money from the stores
	public void CollectAll()
	{
		foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
		{
			store.CollectMoney();
		}
	}

	public ulong GetTotalGoldInStores()
	{
		ulong total = 0;
		foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
		{
			total += store.StoredGold;
		}
		return total;
	}

	public void SkillActivated(uint uid)
	{
		MsgSkill skill = GameDataManager.instance.GetSkill(uid);
		foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
		{
			store.ShowSkillEffect(skill, true);

			if(skill.type == SkillType.Rich)
			{
				store.SetAllGuestWaitingTimeToZero();
			} else if(skill.type == SkillType.Boost)
			{				
				store.UpdateGuestInterval();
			} else if(skill.type == SkillType.Gold)
			{				
			}
		}

		if(skill.type == SkillType.Boost)
		{
			SoundManager.instance.PlayBG (BG.BG_BOOST);
		}
		else if(skill.type == SkillType.Gold)
		{
			SoundManager.instance.PlayFx (FX.Skill_Gold);
		}

		mGameUI.CheckSkillButtons ();
		CalculateRevenuePerSecond ();
	}

	public void UpdateAllStoreGuestInterval()
	{
		foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
		{
			store.UpdateGuestInterval();
		}

	}

	public void SkillDeactivated(uint uid)
	{
		MsgSkill skill = GameDataManager.instance.GetSkill(uid);
		foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
		{
			store.ShowSkillEffect(skill, false);

			if(skill.type == SkillType.Boost)
			{				
				store.UpdateGuestInterval();
			}
			else if(skill.type == SkillType.Rich)
			{				
			}
			else if(skill.type == SkillType.Gold)
			{				
				SoundManager.instance.StopFx (FX.Skill_Gold);
			}

		}

		if(skill.type == SkillType.Boost)
		{
			SoundManager.instance.PlayBG (BG.BG_NORMAL);
		}
		else if(skill.type == SkillType.Gold)
		{
			SoundManager.instance.StopFx (FX.Skill_Gold);
		}

		mGameUI.CheckSkillButtons ();
		CalculateRevenuePerSecond ();
	}

	public void SetChefLocateMode(MsgUserChef userChef)
	{		
		EnableScroll (true);
		mSelectedChef = userChef;
		foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
		{
			store.SetChefLocateMode(true, userChef);
		}
		mBtnExpand.GetComponent<Button>().interactable = false;

		mGameUI.ShowLocateCancelBtn (true);

		IsLocateMode = true;
	}

	public void CancelChefLocateMode()
	{
		if(mSelectedChef == null)
			return;
		
		float displacement = Mathf.Max(0f, mInitialPosY - mRectTransform.localPosition.y);
		float floorPosInterval = mRectTransform.localScale.y * mFloorHeight;
		mLowestVisibleFloor = -1;
		int lowestVisibleFloor = Mathf.FloorToInt(displacement / floorPosInterval) + 1;
		
		if(lowestVisibleFloor != mLowestVisibleFloor)
		{	  
			mLowestVisibleFloor = lowestVisibleFloor;			                        
		}
		
		if(mSelectedChef != null)
		{
			mSelectedChef = null;
			foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
			{				
				store.CancelChefLocateMode();
				store.SetVisible (store.UserStore.region == mCurrentRegion.uid &&
				                         store.Floor >= lowestVisibleFloor &&
				                         !(store.Floor > lowestVisibleFloor + 3), true);
			}	
		}

		mBtnExpand.GetComponent<Button>().interactable = true;
		mGameUI.ShowLocateCancelBtn (false);
		IsLocateMode = false;
	}
	
	private void ReplaceChef(MsgUserChef userChef, MsgUserStore toMove)
	{
		MsgRegion prevRegion = GameDataManager.instance.GetRegion(userChef.region);
		MsgRegion currRegion = GameDataManager.instance.GetRegion (toMove.region);

		Store currStore = GetStoreInfo((int)toMove.floor, currRegion);

		if(prevRegion != null) // moving from default or previous store
		{
			Store prevStore = GetStoreInfo((int)userChef.floor, prevRegion);
			if(currStore == prevStore) return;
			prevStore.SetChef(null);
		}
		
		currStore.SetChef(userChef);
		MsgChef chef = GameDataManager.instance.GetChef (userChef.uid);
		MsgStore store = currStore.GetStoreInfo ();

		bool match = chef.type == store.type;
		SSUnityGameWebLog.Log ("assign_chef", new string[]{ "match", match.ToString (), "playtime", UserDataManager.instance.user.playtime.ToString () });
	}

	public void OnChefSelect(MsgUserChef selected)
	{		
		if(mSelectedStore != null)
		{
			ReplaceChef(selected, mSelectedStore);	
			mSelectedStore = null;	

			CalculateRevenuePerSecond();
		}  

		EnableScroll(true);
	}
	
	public void OnBtnLocate(MsgUserStore userStore) 
	{
		if(mGameUI.IsDialogShowing() || mGameUI.IsMenuShowing())
			return;
		
		if(mSelectedChef != null)
		{
			ReplaceChef(mSelectedChef, userStore);
			
			foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
			{
				store.SetChefLocateMode(false, null);
			}
			
			mSelectedChef = null;
			
			mBtnExpand.GetComponent<Button>().interactable = true;

			CalculateRevenuePerSecond();

			CancelChefLocateMode();
			mGameUI.ShowLocateCancelBtn (false);
			IsLocateMode = false;

			mLowestVisibleFloor = -1;
			CheckVisibleFloors();
		} else
		{
			mSelectedStore = userStore;
			mGameUI.ShowChefList();            
		}
	}

	public GameObject SpawnGuestForTutorial ()
	{
		Store store = GetStoreInfo (1, GameDataManager.instance.regions[0]);
		return store.SpawnGuestForTutorial ();
	}

	public void SpawnBallon ()
	{
		Store store = GetStoreInfo (1, GameDataManager.instance.regions[0]);
		mBalloon = ResourceManager.instance.LoadAndInstantiate ("UI/Balloon", store.transform.Find ("Kitchen"));
		mBalloon.transform.localPosition = new Vector3 (-2.29f, -0.28f, 0.0f);
	}
	
	public GameObject GetBalloon()
	{
		return mBalloon;
	}
	
	public ulong CalculateRevenuePerSecond()
	{
		ulong revenue = 0;
		foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
		{
			revenue += store.GetRevenuePerSecond();
		}
		mGameUI.UpdateRevenuePerSecond (revenue);
		return revenue;
	}

	public void Reset()
	{
		// Glitter effect
		GameObject prefabFlash = ResourceManager.instance.Load("Effect/Fx_Flash") as GameObject;
		GameObject flash = Instantiate (prefabFlash) as GameObject;
		flash.transform.SetParent(mRectTransform.transform.Find ("RootExpand"));
		flash.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		flash.transform.localScale = new Vector3 (100.0f, 100.0f, 1.0f);

		// Reseting
		Utils.DestroyAllChild (GetStoreRoot(mCurrentRegion));
		ObjectPoolManager.instance.Reset ();
		
		CheckPosition ();
		
		EnableScroll (true);
	}
	
	public void DestroyStore(MsgUserStore userStore)
	{
		MsgRegion region = GameDataManager.instance.GetRegion(userStore.region);
		ScrollToRegion (region, false);
		GameObject target = GetStoreInfo ((int)userStore.floor, region).gameObject;
		
		// Moving up the camera
		Vector3 pos = mRectTransform.localPosition;
		mRectTransform.localPosition = new Vector3 (pos.x, mInitialPosY - 
		                                            Mathf.Max (0.0f, (float)userStore.floor - 2.0f)*mFloorHeight*mRectTransform.localScale.y, pos.z);
		
		mSwipeDisabled = true;
		
		float moveTime = 1.5f;		
		Hashtable args = new Hashtable();

		args.Add("amount", new Vector3(7.0f, 0f, 0f));
		args.Add("time", moveTime); // Time in seconds
		args.Add("easetype", iTween.EaseType.linear);
		args.Add("islocal", true);
		args.Add("oncomplete", "DestroyStoreAnimEnd");
		args.Add("oncompleteparams", target);
		args.Add("oncompletetarget", gameObject );
		
		iTween.MoveBy (target, args);
		
		GameObject prefab = ResourceManager.instance.Load("Effect/Fx_Bulldozer") as GameObject;
		GameObject bulldozer = Instantiate (prefab) as GameObject;
		bulldozer.transform.SetParent(mRectTransform);
		bulldozer.transform.position = new Vector3 (-3.82f, target.transform.position.y, 0.0f);
		bulldozer.transform.localScale = new Vector3 (0.01f, 0.01f, 0.0f);

		Hashtable moveArgs = new Hashtable ();
		moveArgs.Add("amount", new Vector3(7.0f, 0f, 0f));
		moveArgs.Add("time", moveTime); // Time in seconds
		moveArgs.Add("easetype", iTween.EaseType.linear);
		moveArgs.Add("islocal", true);
		
		iTween.MoveBy (bulldozer, moveArgs);
		DestroyMySelf destroy = bulldozer.AddComponent<DestroyMySelf>();
		destroy.DestroyTime = moveTime;

		SoundManager.instance.PlayFx (FX.Bulldozer);
	}
	
	void DestroyStoreAnimEnd(System.Object val)
	{
		Store store = ((GameObject)val).GetComponent<Store> ();
		MsgUserStore userStore = store.UserStore;
		MsgRegion destroyRegion = GameDataManager.instance.GetRegion (userStore.region);

		
		UserDataManager.instance.DestroyStore(userStore);

		store.RemoveAllGuests ();

		store.transform.SetParent(null);
		Destroy(store.gameObject);
		
		// Make other stores fall down
		for(int i = 0; i < GetStoreRoot(destroyRegion).childCount; i++)
		{
			Store targetStore = GetStoreRoot(destroyRegion).GetChild (i).GetComponent<Store>();
			targetStore.RefreshStoreInfo();
			if(targetStore.Floor >= store.Floor)
			{
				Vector3 posTarget = new Vector3(0.0f, mFloorHeight * (targetStore.Floor - 1), 0.0f);
				
				if(targetStore.Floor <= store.Floor + 3)
				{
					Hashtable moveArgs = new Hashtable();
					moveArgs.Add ("position", posTarget);
					moveArgs.Add("time", 0.3f); // Time in seconds
					moveArgs.Add("easetype", iTween.EaseType.spring);
					moveArgs.Add("islocal", true);
					
					iTween.MoveTo (targetStore.gameObject, moveArgs);
				} else
				{
					targetStore.transform.localPosition = posTarget;
				}
			}
		}
		
		float fallTime = 0.3f;
		Hashtable args = new Hashtable();
		
		args.Add ("amount", new Vector3(0.0f, -mFloorHeight, 0.0f));
		args.Add("time", fallTime); // Time in seconds							
		args.Add("easetype", iTween.EaseType.spring);
		args.Add("islocal", true);
		args.Add("oncomplete", "FallDownAnimEnd");
		args.Add("oncompletetarget", gameObject);
		iTween.MoveBy (mBtnExpand.parent.gameObject, args);
	}
	
	private void FallDownAnimEnd()
	{
		mSwipeDisabled = false;
		AdjstScrollContents(POSITION.STAY);
		mGameUI.UpdateGoldLabel();
		mGameUI.ReloadStoreList();
		CalculateRevenuePerSecond();
	}
	
	public void SetAllStoretoFull()
	{
		foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
		{
			store.SetStoredGoldToFull();
		}
	}
	
	private void SetStoreVisible(MsgRegion region, int min, int max)
	{
		foreach(Store store in mRootRegion.GetComponentsInChildren<Store>())
		{
			store.SetVisible(store.UserStore.region == region.uid && 
			                         store.Floor >= min &&
			                         !(store.Floor > max), false);
		}
	}
	
	private Transform GetStoreRoot(MsgRegion region)
	{
		int i = GameDataManager.instance.regions.IndexOf (region);
		
		return mRootRegion.GetChild (i).Find ("RootStore");
	}

	public int GetFloorCountForCurrentRegion ()
	{
		return UserDataManager.instance.GetStoreCountAtRegion(mCurrentRegion);
	}
}
