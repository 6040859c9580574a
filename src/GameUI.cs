/*
 * Runs the main game screen's UI layer. Awake caches labels, panels, badges and buttons by fixed
 * hierarchy paths and binds their handlers. Start sets up ads, local notifications and chat, then
 * starts either the tutorial or the banner ad. The bottom bar switches between a row of menu
 * buttons and a row of skill buttons; opening one menu panel hides the others along with every
 * badge, and closing it recomputes the badges. Update grants random resources on a timer and sends
 * the Escape key, in priority order, to the tutorial, dialogs, skill mode, chef locate mode and
 * the quit prompt, while button handlers advance tutorial steps only when the current step
 * matches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Melsanor;
using Protocol;
using SSUnityGameLib;

/// <summary>
/// Most members use the fields that Awake caches, so they depend on Awake having run; only
/// GetDialogDepth finds RootDialog again if its field is still empty.
/// </summary>
public class GameUI : MonoBehaviour
{
		/// <summary>
		/// Scene controller found by object name; menus call it to enable or disable scrolling,
		/// cancel chef locate mode, collect gold and build stores.
		/// </summary>
		private GameScene	mGameScene;
		private UILabel 	mMoneyLabel;
		private UILabel 	mDiaLabel;
		private UILabel 	mRevenuePerSecondLabel;
		/// <summary>
		/// Parent of modal dialogs. IsDialogShowing counts any child here as an open dialog, so a
		/// dialog must be parented under it to block touches, badges and menu buttons.
		/// </summary>
		private Transform	mRootDialog;
		/// <summary>
		/// Parent for the coin shower and resource-gain effects spawned by ShowCoinEffect and
		/// GainResource.
		/// </summary>
		private Transform	mRootCoin;
		/// <summary>
		/// Skill buttons row; exactly one of this row and the menu row is active at a time, and
		/// OnBtnSwap switches them along with mIsSkillMode.
		/// </summary>
		private Transform	mRootSkillBtn;
		private Transform	mRootMenuBtn;
		
		private GameObject	mCollectBtn;
		private GameObject	mBtnAd;
		private GameObject  mBtnLocateCancel;
		private GameObject  mGamecenterMenu;
		private GameObject  mSettingMenu;
		private GameObject	mBtnSwap;

		/// <summary>
		/// The six panels that IsMenuShowing checks and HideAllMenu closes; opening any one of them
		/// through its button closes the other five first.
		/// </summary>
		private Transform	mMenuPanel_Food;
		private Transform	mMenuPanel_Chef;
		private Transform	mMenuPanel_Skill;
		private Transform	mMenuPanel_Store;
		private Transform	mMenuPanel_Quest;
		private Transform	mMenuPanel_Shop;

		/// <summary>
		/// Five badges; the shop button has none, which is why OnBtnShop never recomputes badges on
		/// close.
		/// </summary>
		private GameObject	mBadge_Food;
		private GameObject	mBadge_Chef;
		private GameObject	mBadge_Skill;
		private GameObject	mBadge_Store;
		private GameObject	mBadge_Quest;
		
		/// <summary>
		/// Set by StartTutorial and cleared by FinishTutorial; while true, most button handlers
		/// either return at once or only accept the tap that matches the current tutorial step.
		/// </summary>
		private bool		mIsTutorialShowing 	= false;
		private Tutorial	mTutorial;

		private GoogleMobileAds.Api.BannerView						mBannerView;
		
		/// <summary>
		/// True while the skill row replaces the menu row; every badge check returns early in this
		/// mode, so badges are not updated until the menu row is back.
		/// </summary>
		private bool		mIsSkillMode		= false;

		/// <summary>
		/// Assigned in Start, so it is still null during Awake; methods that can run before Start
		/// test it before use.
		/// </summary>
		private GameObject	mChatDialog 		= null;
		private GameObject	mChatPopup 			= null;
		private ChatMiniBar	mChatBar;

		/// <summary>
		/// Last quit prompt. During the tutorial, Update uses it being null to decide between
		/// opening a prompt and cancelling the open one; once the dialog object is destroyed,
		/// Unity's null comparison treats it as null again.
		/// </summary>
		private GameObject	mQuitDialog;

		/// <summary>
		/// Time.timeScale saved by ShowQuitDialog; Escape during the tutorial restores it when it
		/// cancels the prompt, since the tutorial can run at a scale other than 1.
		/// </summary>
		private	float		mTimeScaleOnTutorial;
		/// <summary>
		/// Records whether the previous touch release happened on the LAST_COMMENT step, so
		/// OnTouchUp needs a second release on that step before it ends the tutorial.
		/// </summary>
		private bool		mLastCommentTouched;

		/// <summary>
		/// Quest badge wanted by outside code; CheckQuestBadge shows it only outside the tutorial
		/// and skill mode, and opening the quest panel clears it.
		/// </summary>
		private bool		mShowQuestBadge		= false;

		/// <summary>
		/// Loading overlay. While it is active OnTouchUp ignores every release; SetLoadingVisible,
		/// the cloud check and the Facebook callbacks switch it.
		/// </summary>
		private GameObject	mDarkPanel;

		/// <summary>
		/// Write-only: setting it stores the wish and applies it to the badge at once through
		/// CheckQuestBadge.
		/// </summary>
		public bool ShowQuestBadge {
				set {
						mShowQuestBadge = value;
						CheckQuestBadge ();
				}
		}

		//----------

		void Awake ()
		{		
				// GameObject.Find searches by name across the scene and fails here if no object
				// named MainGameObject exists.
				mGameScene = GameObject.Find ("MainGameObject").GetComponent<GameScene> ();
				
				mMoneyLabel = transform.Find ("BottomMenu/RootMoney/Txt").GetComponent<UILabel> ();
				mDiaLabel = transform.Find ("TopBar/RootDia/DiaLabel").GetComponent<UILabel> ();
				mRevenuePerSecondLabel = transform.Find ("TopBar/RootRevenuePerSecond/Txt").GetComponent<UILabel> ();
				mRootDialog = transform.Find ("RootDialog");
				mRootCoin = transform.Find ("RootCoin");
				mCollectBtn = transform.Find ("BottomMenu/RootMoney/BtnCollect").gameObject;
				mBtnAd = transform.Find ("TopBar/BtnAd").gameObject;
				mBtnLocateCancel = transform.Find ("BottomMenu/BtnCancelLocate").gameObject;
				// These two use GameObject.Find, which only finds active objects, so both menus
				// must be active in the scene when Awake runs; Start hides them right afterwards.
				mGamecenterMenu = GameObject.Find ("TopBar/RootGameCenter/GameCenterMenu");
				mSettingMenu = GameObject.Find ("TopBar/RootSetting/SettingMenu");
				mBtnSwap = transform.Find ("BottomMenu/BtnSwap").gameObject;

				mRootMenuBtn = transform.Find ("BottomMenu/RootMenuBtn");
				mRootSkillBtn = transform.Find ("BottomMenu/RootSkillBtn");
				// The skill row starts centred and hidden, matching mIsSkillMode starting false.
				mRootSkillBtn.localPosition = new Vector3 (0f, 0f, 0f);
				mRootSkillBtn.gameObject.SetActive (false);
				
				mMenuPanel_Food = transform.Find ("MenuPanel_Food");
				mMenuPanel_Chef = transform.Find ("MenuPanel_Chef");
				mMenuPanel_Skill = transform.Find ("MenuPanel_Skill");
				mMenuPanel_Store = transform.Find ("MenuPanel_Store");
				mMenuPanel_Quest = transform.Find ("MenuPanel_Quest");
				mMenuPanel_Shop = transform.Find ("MenuPanel_Shop");

				mBadge_Food = mRootMenuBtn.Find ("BtnMenuFood/Badge").gameObject;
				mBadge_Chef = mRootMenuBtn.Find ("BtnMenuChef/Badge").gameObject;
				mBadge_Skill = mRootMenuBtn.Find ("BtnMenuSkill/Badge").gameObject;
				mBadge_Store = mRootMenuBtn.Find ("BtnMenuStore/Badge").gameObject;
				mBadge_Quest = mRootMenuBtn.Find ("BtnMenuQuest/Badge").gameObject;

				mDarkPanel = transform.Find ("DarkPanel").gameObject;
				
				// Every child of the skill row is bound to OnSkill, which finds the tapped
				// button's child index and uses it to index GetActiveSkills, so child order must
				// match that list.
				for (int i = 0; i < mRootSkillBtn.childCount; i++) {
						Transform skillBtn = mRootSkillBtn.GetChild (i);
						
						this.SetBtnHandler (skillBtn, "OnSkill");
				}
				// Visible captions come from StringTable keys, so each key must exist in the
				// string table.
				transform.Find ("BottomMenu/RootMoney/BtnCollect/TxtCollect").GetComponent<UILabel> ().text = StringTable.Get ("str.btn.collect");
				transform.Find ("BottomMenu/BtnCancelLocate/Txt").GetComponent<UILabel> ().text = StringTable.Get ("str.cancel");

				transform.Find ("BottomMenu/RootMenuBtn/BtnMenuFood/Title").GetComponent<UILabel> ().text = StringTable.Get ("str.title.food");
				transform.Find ("BottomMenu/RootMenuBtn/BtnMenuChef/Title").GetComponent<UILabel> ().text = StringTable.Get ("str.title.chef");
				transform.Find ("BottomMenu/RootMenuBtn/BtnMenuStore/Title").GetComponent<UILabel> ().text = StringTable.Get ("str.title.manage");
				transform.Find ("BottomMenu/RootMenuBtn/BtnMenuSkill/Title").GetComponent<UILabel> ().text = StringTable.Get ("str.title.skill");
				transform.Find ("BottomMenu/RootMenuBtn/BtnMenuQuest/Title").GetComponent<UILabel> ().text = StringTable.Get ("str.title.quest");
				transform.Find ("BottomMenu/RootMenuBtn/BtnMenuShop/Title").GetComponent<UILabel> ().text = StringTable.Get ("str.title.shop");

				// Handlers are named by string, so each string must match the name of a method
				// below exactly.
				this.SetBtnHandler ("BottomMenu/RootMenuBtn/BtnMenuFood", "OnBtnFood");
				this.SetBtnHandler ("BottomMenu/RootMenuBtn/BtnMenuChef", "OnBtnChef");
				this.SetBtnHandler ("BottomMenu/RootMenuBtn/BtnMenuSkill", "OnBtnSkill");
				this.SetBtnHandler ("BottomMenu/RootMenuBtn/BtnMenuStore", "OnBtnStore");
				this.SetBtnHandler ("BottomMenu/RootMenuBtn/BtnMenuQuest", "OnBtnQuest");
				this.SetBtnHandler ("BottomMenu/RootMenuBtn/BtnMenuShop", "OnBtnShop");
				this.SetBtnHandler ("BottomMenu/RootMoney/BtnCollect", "OnBtnCollect");
				this.SetBtnHandler ("BottomMenu/BtnSwap", "OnBtnSwap");
				this.SetBtnHandler ("BottomMenu/BtnCancelLocate", "OnBtnCancelLocate");
				this.SetBtnHandler ("TopBar/RootGameCenter/BtnGameCenter", "OnBtnGameCenter");
				this.SetBtnHandler ("TopBar/RootSetting/BtnSetting", "OnBtnSetting");
				this.SetBtnHandler ("TopBar/RootGameCenter/GameCenterMenu/BtnAchievement", "OnBtnAchievement");
				this.SetBtnHandler ("TopBar/BtnFacebook", "OnBtnFacebook");
				this.SetBtnHandler ("TopBar/BtnAd", "OnBtnAd");
				
				this.SetBtnHandler ("TopBar/DlgChatControl/BtnChat", "OnBtnChat");
				this.SetBtnHandler ("TopBar/RootSetting/SettingMenu/BtnSound", "OnBtnEnableSound");
				this.SetBtnHandler ("TopBar/RootSetting/SettingMenu/BtnChat", "OnBtnEnableChat");
				this.SetBtnHandler ("TopBar/RootSetting/SettingMenu/BtnPush", "OnBtnEnablePush");
				this.SetBtnHandler ("TopBar/RootSetting/SettingMenu/BtnFx", "OnBtnEnableCoinFx");
				
				// One-time wipe of stored Facebook data for each saved user: the reward flag,
				// saved friends and every chef's friend link are cleared, then the flag is set and
				// saved so this block runs only once per user.
				if (!UserDataManager.instance.user.cleared_facebook_data) {
						UserDataManager.instance.user.recieved_facebook_reward = false;
						UserDataManager.instance.user.facebook_friends_saved = false;
						UserDataManager.instance.user.facebook_friends.Clear ();
						
						// Both hired chefs and applying chefs can carry a friend link, so both
						// lists are cleared.
						foreach (MsgUserChef chef in UserDataManager.instance.user.chefs) {
								if (chef.is_facebook_friend) {
										chef.is_facebook_friend = false;
										chef.facebook_uid = string.Empty;
								}
						}
						foreach (MsgUserChef chef in UserDataManager.instance.user.applied_chefs) {
								if (chef.is_facebook_friend) {
										chef.is_facebook_friend = false;
										chef.facebook_uid = string.Empty;
								}
						}
						UserDataManager.instance.user.cleared_facebook_data = true;
						UserDataManager.instance.SaveUser ();
				}
				
				//for quest
				if (UserDataManager.instance.user.recieved_facebook_reward && UserDataManager.instance.user.facebook_friends_saved && UserDataManager.instance.user.facebook_friends.Count > 0) {
						// A user who already holds the Facebook reward and a non-empty saved
						// friend list gets the Facebook button hidden, and every
						// FACEBOOK_LOGGED_IN quest uid is added to the completed quests.
						transform.Find ("TopBar/BtnFacebook").gameObject.SetActive (false);
						
						foreach (MsgQuest quest in GameDataManager.instance.quests) {
								if (quest.type == MsgQuest.QuestType.FACEBOOK_LOGGED_IN) {
										UserDataManager.instance.user.completed_quest.Add (quest.uid);
								}
						}
				}
		}

		// Use this for initialization
		void Start ()
		{		
				// Keeps the device screen on while the game runs.
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				useGUILayout = false;
				
				SoundManager.instance.PlayBG (BG.BG_NORMAL);
				
				// CheckAdReady runs at once and then once a second for the life of this component.
				InvokeRepeating ("CheckAdReady", 0f, 1.0f);

				// Brings the four setting icons into line with the stored settings before the
				// first frame is drawn.
				CheckCoinFxBtnImage ();
				CheckSoundBtnImage ();
				CheckChatBtnImage ();
				CheckPushBtnImage ();
				
				UpdateGoldLabel ();
				UpdateDiaLabel ();
				
				HideGameCenterMenu ();
				HideSettingMenu ();
				
				CheckSkillButtons ();
				CheckAllBadegeToShow ();
				
				// The locate-cancel button stays hidden until the scene enters chef locate mode.
				ShowLocateCancelBtn (false);
				
				// Reschedules the week of daily reminder notifications each time the screen
				// starts.
				AddLocalPush ();
				
				SetVideoAdDelegate ();
				CheckReward20160324 ();

				// Global touch-release hook used to advance tap-to-continue tutorial steps.
				EasyTouch.On_TouchUp += OnTouchUp;
				
				// A first-run user gets the tutorial with every badge hidden; the banner ad and
				// scroll hint wait until FinishTutorial, which requests the same two things.
				if (!UserDataManager.instance.user.tutorial_finished) {
						HideAllBadges ();
						StartTutorial ();
				} else {
						RequestBannerAd ();
						ShowScrollTutorial ();
				}
				
				// Chat objects are found by absolute paths under UI Root, so these paths must
				// exist in the scene.
				mChatBar = GameObject.Find ("UI Root/TopBar/DlgChatControl").GetComponent<ChatMiniBar> ();
				mChatDialog = GameObject.Find ("UI Root").transform.Find ("TopBar/Dialog_Chat").gameObject;
				if (mChatDialog != null) {
						// Dismissing chat hides the dialog rather than destroying it, and turns
						// scrolling back on because OnBtnChat turned it off.
						mChatDialog.GetComponent<DialogChat> ().OnDisMiss = delegate {
								mChatDialog.SetActive (false);
								mGameScene.EnableScroll (true);		
						};
				}
				
				StartCoroutine (StartChatDialog ());
				
				UpdateChat ();
				
				mGameScene.CheckPosition ();

				// The first resource gain happens once Time.time passes one interval; Update then
				// moves the deadline forward by the same interval.
				mResourceGainInterval = GameDataManager.GetSetting ("interval_resource").v_float;
				mNextResourceGainTime = mResourceGainInterval;
		}
		
		/// <summary>
		/// Shows the scroll hint once per install; the flag is set right after the dialog is
		/// created, so it is never shown again even if closed at once.
		/// </summary>
		void ShowScrollTutorial ()
		{
				if (!SSUnityGameLib.SSUnitySingleton<SSUnityGameLib.SSUnityGameProperty>.Instance.GetBool ("did_show_scroll_tutorial", false)) {
						GameObject prefab = Resources.Load ("UI/Dialog_Tutorial_Scroll") as GameObject;
						GameObject dialog = Instantiate (prefab) as GameObject;
						// Parented under RootDialog, so IsDialogShowing reports true for as long
						// as the hint stays open.
						dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
						dialog.transform.localPosition = new Vector3 (0f, 0f, 0f);
						dialog.transform.localScale = new Vector3 (1f, 1f, 1f);
						
						SSUnityGameLib.SSUnitySingleton<SSUnityGameLib.SSUnityGameProperty>.Instance.SetBool ("did_show_scroll_tutorial", true);
				}
		}

		void CheckReward20160324 ()
		{
		}

		/// <summary>
		/// Schedules two reminders for each of the next seven days, using separate weekday and
		/// weekend messages and fire times. Each id, from localpush_1_1 to localpush_7_2, is
		/// removed before it is added again, so repeated calls keep one notification per id.
		/// </summary>
		void AddLocalPush ()
		{
				DateTime now = DateTime.Now;
				
				// Nothing is scheduled unless the weekday message exists in the string table.
				if (StringTable.ExistString ("str.localpush.weekday")) {
						for (int i = 0; i < 7; i++) {
								DateTime addedNow = now.AddDays (i + 1);
								
								// A day is skipped unless all four fire-time settings exist.
								if (GameDataManager.GetSetting ("localpush_fire_time_weekend1") != null &&
										GameDataManager.GetSetting ("localpush_fire_time_weekend2") != null &&
										GameDataManager.GetSetting ("localpush_fire_time_weekday1") != null &&
										GameDataManager.GetSetting ("localpush_fire_time_weekday2") != null) {
										
										// Weekend is judged by the target day, not by today: the
										// day after a Friday counts as a weekend.
										bool isWeekend = addedNow.DayOfWeek == DayOfWeek.Saturday || addedNow.DayOfWeek == DayOfWeek.Sunday;
										string localpush_id_1 = string.Format ("localpush_{0}_1", i + 1);
										string localpush_id_2 = string.Format ("localpush_{0}_2", i + 1);
										string message = isWeekend ? StringTable.Get ("str.localpush.weekend") : StringTable.Get ("str.localpush.weekday");
										string time1 = isWeekend ? GameDataManager.GetSetting ("localpush_fire_time_weekend1").v_string : GameDataManager.GetSetting ("localpush_fire_time_weekday1").v_string;
										string time2 = isWeekend ? GameDataManager.GetSetting ("localpush_fire_time_weekend2").v_string : GameDataManager.GetSetting ("localpush_fire_time_weekday2").v_string;
										
										// Fire times are read as four digits, hours then minutes;
										// for example "2130" gives hour 21 and minute 30, and
										// int.Parse throws on a shorter or non-numeric setting.
										int hour1 = int.Parse (time1.Substring (0, 2));
										int minute1 = int.Parse (time1.Substring (2, 2));
										int hour2 = int.Parse (time2.Substring (0, 2));
										int minute2 = int.Parse (time2.Substring (2, 2));
										
										DateTime targetTime1 = new DateTime (addedNow.Year, addedNow.Month, addedNow.Day, hour1, minute1, 0);
										DateTime targetTime2 = new DateTime (addedNow.Year, addedNow.Month, addedNow.Day, hour2, minute2, 0);
										
										// Builds a 14-digit local timestamp from year down to
										// second; a 21:30 fire time ends in 213000.
										string targetTimeString1 = string.Format ("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", targetTime1.Year, targetTime1.Month, targetTime1.Day, targetTime1.Hour, targetTime1.Minute, targetTime1.Second);
										string targetTimeString2 = string.Format ("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", targetTime2.Year, targetTime2.Month, targetTime2.Day, targetTime2.Hour, targetTime2.Minute, targetTime2.Second);
										
										SSUnityGameLib.SSUnityGameLocalPush.RemoveLocalPush (localpush_id_1);
										SSUnityGameLib.SSUnityGameLocalPush.RemoveLocalPush (localpush_id_2);
										
										SSUnityGameLib.SSUnityGameLocalPush.AddLocalPush (localpush_id_1, targetTimeString1, message, 1, string.Empty);
										SSUnityGameLib.SSUnityGameLocalPush.AddLocalPush (localpush_id_2, targetTimeString2, message, 1, string.Empty);
								}
						}
				}
		}

		/// <summary>
		/// Compares a cloud save with device data once per install, tracked by a PlayerPrefs flag.
		/// On Android it reads the Google Play saved game "userinfo" and offers the cloud copy only
		/// when its revenue per second is higher. On every path that completes, the flag is stored
		/// and CloudEnabled is set; once the flag is set, later calls just hide the overlay and
		/// enable cloud.
		/// </summary>
		public void CheckCloudData ()
		{
				// The flag is stored as an int, and any non-zero value reads as true.
				bool didCheckCloudData = System.Convert.ToBoolean (PlayerPrefs.GetInt ("did_check_cloud_data", 0));

				Utils.Log(string.Format("Cloud Data Checked : {0}", didCheckCloudData));
				
				if (!didCheckCloudData) {
						if (Application.platform == RuntimePlatform.Android) {
								// The callback is set before the read starts so that the result is
								// caught; it hides the loading overlay first, whatever the read
								// returns.
								GooglePlayDataManager.instance.OnReadComplete = delegate(MsgUser userdata) {
										mDarkPanel.SetActive (false);
										
										if (userdata == null) {	// no cloud data
												Utils.Log("Cloud Data Null");
												PlayerPrefs.SetInt ("did_check_cloud_data", 1);
												PlayerPrefs.Save ();
												UserDataManager.instance.CloudEnabled = true;
										} else {					// cloud data exist
												Utils.Log(string.Format("Cloud : {0}", Utils.CalcualteRevenuePerSec(userdata)));
												// Strictly greater: a cloud save whose revenue
												// equals the device's is dropped without asking, and
												// cloud use is enabled.
												if(Utils.CalcualteRevenuePerSec(userdata) > Utils.CalcualteRevenuePerSec(UserDataManager.instance.user))
												{
													ShowCloudDataExistDialog (userdata);	
												}
												else
												{
													PlayerPrefs.SetInt ("did_check_cloud_data", 1);
													PlayerPrefs.Save ();
													UserDataManager.instance.CloudEnabled = true;
												}												
										}
								};
								GooglePlayDataManager.instance.ReadSavedGame ("userinfo");
						} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
						}
				} else {
						mDarkPanel.SetActive (false);
						UserDataManager.instance.CloudEnabled = true;
				}
		}

		/// <summary>
		/// Hides menus, the overlay and the tutorial, then shows the data choice. Picking a side
		/// hides the choice and asks for confirmation. Cancel shows the choice again. Confirm
		/// applies the choice, marks the cloud check done, destroys the choice dialog and sets time
		/// back to normal speed.
		/// </summary>
		void ShowCloudDataExistDialog (MsgUser serverUserData)
		{
				HideAllMenu ();
				mDarkPanel.SetActive (false);
				
				if (mTutorial != null) {
						mTutorial.gameObject.SetActive (false);
				}
				
				GameObject prefab = Resources.Load ("UI/Dialog_SelectData") as GameObject;
				GameObject dialog_cloud = Instantiate (prefab) as GameObject;
				dialog_cloud.transform.parent = mRootDialog.transform;
				dialog_cloud.transform.localPosition = new Vector3 (0f, 0f, 0f);
				dialog_cloud.transform.localScale = new Vector3 (1f, 1f, 1f);
				// The cloud copy is passed in so the choice dialog can show it beside the device
				// data.
				dialog_cloud.GetComponent<Dialog_SelectData> ().SetCloudData (serverUserData);
				dialog_cloud.GetComponent<Dialog_SelectData> ().OnSelectData = delegate(bool useLocalData, MsgUser cloudData) {
						// Hidden rather than destroyed so that cancelling the confirmation can
						// show it again; it still counts as an open dialog while hidden.
						dialog_cloud.SetActive (false);
						
						string msg = useLocalData ? StringTable.Get ("str.msg.overwrite.device.data") : StringTable.Get ("str.msg.overwrite.cloud.data");
						string yes_caption = useLocalData ? StringTable.Get ("str.button.use.device.data") : StringTable.Get ("str.button.use.cloud.data");
						
						GameObject dialog = Utils.ShowDialog ("UI/Dialog", StringTable.Get ("str.notice"), msg, yes_caption, StringTable.Get ("str.cancel"), false, false);
						dialog.GetComponent<Dialog> ().AllowBackBtnOnTutorial = true;
						dialog.GetComponent<Dialog> ().OnDissMiss = delegate(bool confirmed) {
								if (confirmed) {
										if (!useLocalData) {
												// Finishing first destroys the tutorial and clears
												// its flag, so the Reset below does not finish it
												// again; the save FinishTutorial makes goes to
												// device data that the next call replaces.
												if (mIsTutorialShowing) {
														FinishTutorial ();
												}
												
												// The cloud copy replaces the device data, then the
												// scene and this UI rebuild from it.
												UserDataManager.instance.ReplaceUserData (serverUserData);
												mGameScene.Reset ();
												Reset ();
										} else {
												if (mTutorial != null) {
														// Keeping device data brings back the tutorial that
														// was hidden when the choice opened.
														mTutorial.gameObject.SetActive (true);
												}
										}
					
										PlayerPrefs.SetInt ("did_check_cloud_data", 1);
										PlayerPrefs.Save ();
										UserDataManager.instance.CloudEnabled = true;
					
										Destroy (dialog_cloud);
					
										// Runs on both confirmed choices, undoing any slowdown the
										// tutorial had set.
										Time.timeScale = 1f;
								} else {
										dialog_cloud.SetActive (true);
								}
						};
				};			
		}
		
		/// <summary>
		/// Shows the video ad button only when the per-user wait between videos has passed and an
		/// ad is loaded. During the tutorial the button is left as StartTutorial set it.
		/// </summary>
		void CheckAdReady ()
		{				
				if (mIsTutorialShowing) {
						return;
				}
				
				bool adReady = false;
				
				if (UserDataManager.instance.IsWaitingForVideoAdInterval ()) {
						adReady = false;
				} else {
						adReady = VideoAdManager.instance.IsVideoAdReady ();
				}
				
				mBtnAd.SetActive (adReady);
		}
		
		/// <summary>
		/// Each call destroys any existing banner and requests a new standard-size banner at the
		/// bottom of the screen, so calling it again never stacks banners.
		/// </summary>
		void RequestBannerAd ()
		{
				string bannerID = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
				
				if (!string.IsNullOrEmpty (bannerID)) {
						if (mBannerView != null) {
								mBannerView.Destroy ();
						}
						
						GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder ().Build ();
						
						mBannerView = new GoogleMobileAds.Api.BannerView (bannerID, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);
						mBannerView.OnAdOpening += (sender, e) => {
				
						};
						// A banner click that leaves the app bumps a per-user counter and sends it
						// to the web log with playtime; the counter is not saved here.
						mBannerView.OnAdLeavingApplication += (sender, e) => {
								Utils.Log ("banner AdLeftApplication");
								UserDataManager.instance.user.banner_ad_click_count++;
								SSUnityGameLib.SSUnityGameWebLog.Log ("click_banner_ad", "click_count", UserDataManager.instance.user.banner_ad_click_count.ToString (), "playtime", UserDataManager.instance.user.playtime.ToString ());
						};
						mBannerView.LoadAd (request);	
				}
		}

		/// <summary>
		/// Touch releases do nothing under the loading overlay or any dialog. During the tutorial,
		/// steps that wait for any tap move to their next step; steps that wait for a specific
		/// button are left to that button's handler.
		/// </summary>
		void OnTouchUp (Gesture gesture)
		{	
				if (mDarkPanel.activeSelf || IsDialogShowing ()) {
						return;
				}
				
				if (mIsTutorialShowing) {
						TUTORIAL_STEP	currentStep = mTutorial.GetStep ();
						if (currentStep == TUTORIAL_STEP.FIRST_COMMENT) {
								mTutorial.GoToStep (TUTORIAL_STEP.WAIT_FOR_GUEST);
						} else if (currentStep == TUTORIAL_STEP.GUEST_ENTERED) {
								mTutorial.GoToStep (TUTORIAL_STEP.WAIT_FOR_BUBBLE);
						} else if (currentStep == TUTORIAL_STEP.EXPLAIN_SKILL_MENU) {
								mTutorial.GoToStep (TUTORIAL_STEP.EXPLAIN_QUEST_MENU);
						} else if (currentStep == TUTORIAL_STEP.EXPLAIN_QUEST_MENU) {
								mTutorial.GoToStep (TUTORIAL_STEP.TAP_BALLON);		
						} else if (currentStep == TUTORIAL_STEP.LAST_COMMENT && mLastCommentTouched) {
								FinishTutorial ();
						}
						// The balloon's touch shows the last comment when it begins, so its own
						// release leaves the comment up and the next tap ends the tutorial.
						mLastCommentTouched = currentStep == TUTORIAL_STEP.LAST_COMMENT;
				}
		}
		
		/// <summary>
		/// Picks one resource by cumulative probability. With probabilities 0.5, 0.3 and 0.2 and a
		/// roll of 0.65, the running sum is 0.5 (no) and then 0.8 (yes), so the second resource is
		/// chosen. If the roll is above the sum of all probabilities, nothing is gained.
		/// </summary>
		void GainResource ()
		{
				float rand = UnityEngine.Random.Range (0f, 1f);
				float sum = 0f;
				
				MsgResource resource = null;
				foreach (MsgResource res in GameDataManager.instance.resources) {
						sum += res.prob;
						if (rand <= sum) {
								resource = res;
								break;
						}
				}
				
				if (resource != null) {
						UserDataManager.instance.GainResouce (resource);
						
						// The gain effect is spawned under the coin root with the chosen
						// resource's icon and played at double animation speed.
						GameObject fx = ResourceManager.instance.LoadAndInstantiate ("Effect/Fx_ResourceGain", mRootCoin, null);
						fx.transform.localScale = new Vector3 (1.5f, 1.5f, 1f);
						fx.transform.Find ("Img").GetComponent<UISprite> ().spriteName = resource.icon;
						fx.GetComponent<Animator> ().speed = 2.0f;
				}
		}
		
		/// <summary>
		/// Resource timer state: the next deadline in Time.time and the interval from settings,
		/// both first set in Start.
		/// </summary>
		float	mNextResourceGainTime;
		float	mResourceGainInterval;

		void Update ()
		{
				// At most one gain per frame. The deadline moves forward by the interval instead
				// of being reset to now, so after a long stall gains come on consecutive frames
				// until the deadline catches up. Time.time is scaled time and stops while
				// timeScale is 0.
				if (Time.time > mNextResourceGainTime) {
						GainResource ();
						
						mNextResourceGainTime += mResourceGainInterval;
				}
				
				// Escape, which Unity also reports for the Android back button, is handled by the
				// first matching case below, in priority order.
				if (Input.GetKeyDown (KeyCode.Escape)) {
						// During the tutorial, Escape toggles the quit prompt. It hides the
						// tutorial while the prompt is open, and on cancel it shows the tutorial
						// again and restores the saved time scale.
						if (mIsTutorialShowing && !IsDialogShowing ()) {
								if (mQuitDialog == null) {
										mTutorial.gameObject.SetActive (false);
										ShowQuitDialog ();
								} else {
										mQuitDialog.GetComponent<DialogThreeButton> ().OnCancel ();
										mTutorial.gameObject.SetActive (true);
										Time.timeScale = mTimeScaleOnTutorial;
								}
						} else if (mRootDialog.childCount == 1 && mRootDialog.GetChild (0).gameObject.name.Contains ("Dialog_BuyRegion")) {
								ShowQuitDialog ();
						} else if (!IsDialogShowing () && !IsMenuShowing () && mIsSkillMode) {
								OnBtnSwap ();
						} else if (mGameScene.IsLocateMode) {
								mGameScene.CancelChefLocateMode ();
						} else if (!VideoAdManager.instance.IsAdShowing ()) {
								if (mChatDialog != null && mChatDialog.activeSelf) {
										mChatDialog.GetComponent<DialogChat> ().OnClose ();
								} else if (!IsMenuShowing () && !IsDialogShowing () && !mIsSkillMode) {
										// The user is saved before the prompt so that quitting
										// from it keeps the latest state.
										UserDataManager.instance.SaveUser ();

										ShowQuitDialog ();			
								}
						}			
				}
		}
		
		/// <summary>
		/// Saves the current time scale and opens a three-button quit prompt. Button 0 sets a
		/// review flag in PlayerPrefs, opens the store page and quits. Button 1 quits, or only sets
		/// UserDataManager.IsScheduledToQuit while a save is in progress. Cancel does nothing.
		/// </summary>
		void ShowQuitDialog ()
		{
				mTimeScaleOnTutorial = Time.timeScale;
				
				mQuitDialog = Utils.ShowDialogThreeButton (StringTable.Get ("str.notice"), StringTable.Get ("str.msg.quit.app"), StringTable.Get ("str.button.go.review"), StringTable.Get ("str.ok"), StringTable.Get ("str.cancel"), true, false);
				mQuitDialog.GetComponent<DialogThreeButton> ().OnDissMiss = delegate(bool confirmed, int buttonIdx) {
						if (confirmed) {
								if (buttonIdx == 0) {
										PlayerPrefs.SetInt ("review", 1);
										PlayerPrefs.Save ();
										
										Application.OpenURL (string.Format ("market://details?id={0}", Constants.AppID));
										Application.Quit ();
								} else if (buttonIdx == 1) {
										if(UserDataManager.instance.IsSaving)
										{
											UserDataManager.IsScheduledToQuit = true;
										}
										else
										{
									Application.Quit ();
										}
								}
						}
				};
		}
		
		/// <summary>
		/// The label shows the boosted value, but quests get the value with active skill
		/// multipliers divided out. For example, 1200 with a guest boost of 2 and a price boost of
		/// 3 gives 1200/2 = 600, then 600/3 = 200; integer division drops remainders.
		/// </summary>
		public void UpdateRevenuePerSecond (ulong val)
		{
				mRevenuePerSecondLabel.text = Utils.ConvertToStringWithComma (val, 4, false);
		
				ulong normalRevenuePerSec = val;
				
				if (ActiveSkillManager.instance.IsGuestUpActive ()) {
						MsgSkill guestUpActiveSkill = GameDataManager.instance.GetSkill (Constants.GuestUpActiveSkillUid);
						MsgUserSkill userGuestUpActiveSkill = UserDataManager.instance.GetUserSkillByUid (guestUpActiveSkill.uid);
						// The skill level is 1-based, so level 1 reads upgrade_list[0].
						normalRevenuePerSec /= (ulong)guestUpActiveSkill.upgrade_list [(int)userGuestUpActiveSkill.lev - 1].value;
				}
				
				if (ActiveSkillManager.instance.IsPriceUpActive ()) {
						MsgSkill priceUpActiveSkill = GameDataManager.instance.GetSkill (Constants.PriceUpActiveSkillUid);
						MsgUserSkill userPriceUpActiveSkill = UserDataManager.instance.GetUserSkillByUid (priceUpActiveSkill.uid);
						normalRevenuePerSec /= (ulong)priceUpActiveSkill.upgrade_list [(int)userPriceUpActiveSkill.lev - 1].value;
				}
				
				QuestManager.instance.RevenuePerSecUpdated (normalRevenuePerSec);
		}
		
		public void UpdateGoldLabel ()
		{				
				// Gold is shown from its two stored parts, GoldUpper and Gold, combined by Utils.
				mMoneyLabel.text = Utils.ConvertUserGoldToString (UserDataManager.instance.userEnc.GoldUpper, UserDataManager.instance.userEnc.Gold);
		}
		
		public void UpdateDiaLabel ()
		{
				mDiaLabel.text = Utils.ConvertToStringWithComma (UserDataManager.instance.userEnc.Gem, 6, false);
		}
		
		/// <summary>
		/// Gems are added at once, shown and saved, unlike gold gains, which are animated and not
		/// saved here.
		/// </summary>
		public void GainDia (ulong amount)
		{
				UserDataManager.instance.userEnc.Gem += amount;
				UpdateDiaLabel ();
				UserDataManager.instance.SaveUser ();
		}

		/// <summary>
		/// The gain is spread over frames by ChangeMoney; the balance only reaches its final value
		/// when the coroutine ends.
		/// </summary>
		public void GainMoney (ulong amount)
		{
				StartCoroutine (ChangeMoney (amount, true));
		}

		/// <summary>
		/// Spending is applied in one step and not saved here.
		/// </summary>
		public void SpendMoney (ulong amount)
		{
				UserDataManager.instance.userEnc.Gold -= amount;				
				UpdateGoldLabel ();
		}
		
		/// <summary>
		/// Moves gold by about one 25th of the amount per frame, with the last step cut to land
		/// exactly. For 110: the step is 110/25 = 4, 27 frames reach 108, and the 28th adds 2.
		/// Amounts under 25 move 1 per frame. When done, badges and any open lists are refreshed,
		/// since what the player can afford may have changed.
		/// </summary>
		IEnumerator ChangeMoney (ulong amount, bool add)
		{
				ulong sum = 0;
				ulong n = (ulong)Mathf.Abs (amount);
				ulong increment = (ulong)Mathf.Max (1f, n / 25);
				
				// An amount of zero skips the loop but still runs the refreshes below.
				while (sum < n) {		
						if (sum + increment >= n) {
								increment = n - sum;
						}
		
						if (add) {
								UserDataManager.instance.userEnc.Gold += increment;
						} else {
								UserDataManager.instance.userEnc.Gold -= increment;
						}
						
						sum += increment;
						
						// The derived gold value is recalculated after every step so the label and
						// any reader see consistent totals while the animation runs.
						UserDataManager.instance.CalculateUserGold ();					
						UpdateGoldLabel ();				
						yield return new WaitForEndOfFrame ();
				}
				
				CheckAllBadegeToShow ();
				RefreshFoodList ();
				RefreshChefList ();
				RefreshStoreList ();
				RefreshSkillList ();
		}
		
		//----------
		
		public void HideAllMenu ()
		{
				// Closes all six panels and the chat dialog; it neither turns scrolling back on
				// nor recomputes badges, so callers handle both.
				mMenuPanel_Food.gameObject.SetActive (false);
				mMenuPanel_Chef.gameObject.SetActive (false);
				mMenuPanel_Skill.gameObject.SetActive (false);
				mMenuPanel_Store.gameObject.SetActive (false);
				mMenuPanel_Quest.gameObject.SetActive (false);
				mMenuPanel_Shop.gameObject.SetActive (false);
				
				if (mChatDialog != null) {
						mChatDialog.SetActive (false);
				}
		}

		/// <summary>
		/// Badges are hidden while a panel is open, and CheckAllBadegeToShow stays a no-op until
		/// every panel is closed.
		/// </summary>
		void HideAllBadges ()
		{
				mBadge_Food.SetActive (false);
				mBadge_Chef.gameObject.SetActive (false);
				mBadge_Store.gameObject.SetActive (false);
				mBadge_Skill.gameObject.SetActive (false);
				mBadge_Quest.gameObject.SetActive (false);
		}
		
		public bool IsMenuShowing ()
		{
				// True if any one of the six panels is active.
				return mMenuPanel_Food.gameObject.activeSelf ||
						mMenuPanel_Chef.gameObject.activeSelf ||
						mMenuPanel_Skill.gameObject.activeSelf ||
						mMenuPanel_Store.gameObject.activeSelf ||
						mMenuPanel_Quest.gameObject.activeSelf ||
						mMenuPanel_Shop.gameObject.activeSelf;
		}

		public bool IsDialogShowing ()
		{
				// childCount includes inactive children, so a dialog hidden with SetActive(false),
				// such as the data choice while its confirmation is up, still counts as showing.
				return (mChatDialog != null && mChatDialog.activeSelf) || mRootDialog.transform.childCount > 0;
		}
		
		/// <summary>
		/// Returns one more than the highest NGUI panel depth under RootDialog, counting the root
		/// panel and inactive panels but skipping the given dialog's own subtree. With a root depth
		/// of 10 and other dialogs at 12 and 15, the result is 16; with no other dialogs it is 11.
		/// </summary>
		public int GetDialogDepth (Transform dialog)
		{
				// Finding the root again lets this work even if called before this component's
				// Awake has cached it.
				if (mRootDialog == null) {
						mRootDialog = transform.Find ("RootDialog");
				}
				int maxDepth = mRootDialog.GetComponent<UIPanel> ().depth;
		
				for (int i = 0; i < mRootDialog.transform.childCount; i++) {
						Transform child = mRootDialog.transform.GetChild (i);
						if (dialog != child) {
								if (child.GetComponent<UIPanel> () != null) {
										maxDepth = Mathf.Max (maxDepth, child.GetComponent<UIPanel> ().depth); 
								}
								UIPanel[] panels = child.GetComponentsInChildren<UIPanel> (true);
								foreach (UIPanel panel in panels) {
										maxDepth = Mathf.Max (maxDepth, panel.depth);
								}
						}
				}
				
				return maxDepth + 1;
		}
		
		/// <summary>
		/// Unlike GetDialogDepth, this starts from 0, ignores the root panel's own depth and
		/// excludes nothing; with no dialogs open it returns 0.
		/// </summary>
		public int GetMaxDialogDepth ()
		{
				int maxDepth = 0;
				
				for (int i = 0; i < mRootDialog.transform.childCount; i++) {
						Transform child = mRootDialog.transform.GetChild (i);
						
						if (child.GetComponent<UIPanel> () != null) {
								maxDepth = Mathf.Max (maxDepth, child.GetComponent<UIPanel> ().depth); 
						}
						UIPanel[] panels = child.GetComponentsInChildren<UIPanel> (true);
						foreach (UIPanel panel in panels) {
								maxDepth = Mathf.Max (maxDepth, panel.depth);
						}
				}
				
				return maxDepth;
		}

		/// <summary>
		/// Opens the chef panel straight on its list view and clears the scene's selected chef;
		/// scrolling is left unchanged.
		/// </summary>
		public void ShowChefList ()
		{			
				// hide other menu
				HideAllMenu ();
				HideAllBadges ();
				
				mMenuPanel_Chef.gameObject.SetActive (true);
				mMenuPanel_Chef.GetComponent<MenuPanel_Chef> ().ShowListMenuFromStart = true;
				mMenuPanel_Chef.GetComponent<MenuPanel_Chef> ().Refresh ();
				mMenuPanel_Chef.GetComponent<MenuPanel_Chef> ().OnBtnListMenu (false);
				
				mGameScene.SelectedChef = null;
		}
		
		/// <summary>
		/// Shows or hides the food panel without closing the other panels or touching badges or
		/// scrolling.
		/// </summary>
		public void ShowFoodMenu (bool show)
		{
				mMenuPanel_Food.gameObject.SetActive (show);
				
				if (show) {
						mMenuPanel_Food.GetComponent<MenuPanel_Food> ().Refresh ();
				}
		}
		
		void OnBtnFood ()
		{
				// During the tutorial, only the two food-menu steps accept this tap, and each
				// moves to its matching upgrade step; any other step ignores it.
				if (mIsTutorialShowing) {
						TUTORIAL_STEP currentStep = mTutorial.GetStep ();
						if (currentStep == TUTORIAL_STEP.TAP_FOOD_MENU_1) {
								mTutorial.GoToStep (TUTORIAL_STEP.TAP_FOOD_UPGRADE);
						} else if (currentStep == TUTORIAL_STEP.TAP_FOOD_MENU_2) {
								mTutorial.GoToStep (TUTORIAL_STEP.TAP_FOOD_UPGRADE2);
						} else {
								return;
						}
				}
		
				SoundManager.instance.PlayFx (FX.Button);
				
				// Toggle: closing recomputes badges; opening closes the other panels, hides
				// badges, refreshes the list and leaves chef locate mode.
				if (mMenuPanel_Food.gameObject.activeSelf) {
						mMenuPanel_Food.gameObject.SetActive (false);
						
						CheckAllBadegeToShow ();
				} else {
						HideAllMenu ();
						HideAllBadges ();
						
						mMenuPanel_Food.gameObject.SetActive (true);
						mMenuPanel_Food.GetComponent<MenuPanel_Food> ().Refresh ();
						
						mGameScene.CancelChefLocateMode ();
				}
				
				// Scrolling is on only while the panel is closed.
				mGameScene.EnableScroll (!mMenuPanel_Food.gameObject.activeSelf);
		}

		void OnBtnChef ()
		{
				// During the tutorial, only the chef-menu step accepts this tap, and it moves on
				// to the hire step.
				if (mIsTutorialShowing) {
						TUTORIAL_STEP currentStep = mTutorial.GetStep ();
						if (currentStep != TUTORIAL_STEP.TAP_CHEF_MENU) {
								return;
						} else {
								mTutorial.GoToStep (TUTORIAL_STEP.TAP_CHEF_TO_HIRE);
						}
				}
		
				SoundManager.instance.PlayFx (FX.Button);
				
				if (mMenuPanel_Chef.gameObject.activeSelf) {
						mMenuPanel_Chef.gameObject.SetActive (false);
						
						CheckAllBadegeToShow ();
				} else {
						HideAllMenu ();
						HideAllBadges ();
						
						mMenuPanel_Chef.gameObject.SetActive (true);
						mMenuPanel_Chef.GetComponent<MenuPanel_Chef> ().Refresh ();
				
						mGameScene.CancelChefLocateMode ();
				}
				
				mGameScene.EnableScroll (!mMenuPanel_Chef.gameObject.activeSelf);
		}
		
		/// <summary>
		/// Same toggle as the food panel, but blocked for the whole tutorial; the skill panel is
		/// not refreshed on open.
		/// </summary>
		void OnBtnSkill ()
		{
				if (mIsTutorialShowing) {
						return;
				}
		
				SoundManager.instance.PlayFx (FX.Button);
				
				if (mMenuPanel_Skill.gameObject.activeSelf) {
						mMenuPanel_Skill.gameObject.SetActive (false);
				
						CheckAllBadegeToShow ();
				} else {
						HideAllMenu ();
						HideAllBadges ();
						
						mMenuPanel_Skill.gameObject.SetActive (true);
						
						mGameScene.CancelChefLocateMode ();
				}
				
				mGameScene.EnableScroll (!mMenuPanel_Skill.gameObject.activeSelf);
		}
		
		void OnBtnStore ()
		{
				// During the tutorial, only the store-menu step accepts this tap, and it moves on
				// to the store-upgrade step.
				if (mIsTutorialShowing) {
						TUTORIAL_STEP currentStep = mTutorial.GetStep ();
						if (currentStep != TUTORIAL_STEP.TAP_STORE_MENU) {
								return;
						} else {
								mTutorial.GoToStep (TUTORIAL_STEP.TAP_STORE_UPGRADE);
						}
				}
			
				SoundManager.instance.PlayFx (FX.Button);
				
				if (mMenuPanel_Store.gameObject.activeSelf) {
						mMenuPanel_Store.gameObject.SetActive (false);
				
						CheckAllBadegeToShow ();
				} else {
						HideAllMenu ();
						HideAllBadges ();
						
						mMenuPanel_Store.gameObject.SetActive (true);
						mMenuPanel_Store.GetComponent<MenuPanel_Store> ().Refresh ();
				
						mGameScene.CancelChefLocateMode ();
				}
				
				mGameScene.EnableScroll (!mMenuPanel_Store.gameObject.activeSelf);
		}
		
		/// <summary>
		/// Blocked during the tutorial. Opening the panel clears the quest badge wish, so the badge
		/// stays off after closing until something sets ShowQuestBadge again.
		/// </summary>
		void OnBtnQuest ()
		{
				if (mIsTutorialShowing) {
						return;
				}
			
				SoundManager.instance.PlayFx (FX.Button);
				
				if (mMenuPanel_Quest.gameObject.activeSelf) {
						mMenuPanel_Quest.gameObject.SetActive (false);
				
						CheckAllBadegeToShow ();
				} else {
						HideAllMenu ();
						HideAllBadges ();
						
						mMenuPanel_Quest.gameObject.SetActive (true);
						mMenuPanel_Quest.GetComponent<MenuPanel_Quest> ().Refresh ();
				
						mGameScene.CancelChefLocateMode ();
						
						mShowQuestBadge = false;
				}
				
				mGameScene.EnableScroll (!mMenuPanel_Quest.gameObject.activeSelf);
		}

		/// <summary>
		/// The shop has no badge, so closing it skips the badge recompute; opening reloads its
		/// items.
		/// </summary>
		void OnBtnShop ()
		{
				if (mIsTutorialShowing) {
						return;
				}
		
				SoundManager.instance.PlayFx (FX.Button);
				
				if (mMenuPanel_Shop.gameObject.activeSelf) {
						mMenuPanel_Shop.gameObject.SetActive (false);
				} else {
						HideAllMenu ();
						HideAllBadges ();
						
						mMenuPanel_Shop.gameObject.SetActive (true);
						mMenuPanel_Shop.GetComponent<MenuPanel_Shop> ().LoadItems (true);
						
						mGameScene.CancelChefLocateMode ();
				}
				
				mGameScene.EnableScroll (!mMenuPanel_Shop.gameObject.activeSelf);
		}

		void OnBtnFacebook ()
		{
				// Login is only offered when no menu or dialog is open.
				if (IsMenuShowing () || IsDialogShowing ()) {
						return;
				}
				
				LoginToFacebook ();
		}

		/// <summary>
		/// Hides the Facebook button and starts login. A failed login shows a notice, hides the
		/// overlay, shows the button again and logs the failure. A successful login does nothing in
		/// this result callback; the overlay is hidden and the quest is notified when the photo has
		/// loaded.
		/// </summary>
		public void LoginToFacebook ()
		{
				transform.Find ("TopBar/BtnFacebook").gameObject.SetActive (false);
		
				FacebookManager.instance.OnLoadPhotoFinished = delegate {
						// The reward flag is set and saved only once, with a success log; the
						// quest notification runs on every photo load.
						if (!UserDataManager.instance.user.recieved_facebook_reward) {
								UserDataManager.instance.user.recieved_facebook_reward = true;
								UserDataManager.instance.SaveUser ();
								
								SSUnityGameLib.SSUnityGameWebLog.Log ("connect_facebook", "result", "success", "playtime", UserDataManager.instance.user.playtime.ToString ());
						}
						
						mDarkPanel.SetActive (false);

						QuestManager.instance.FacebookLoggedIn ();
				};
		
				FacebookManager.instance.OnLoginResult = delegate(bool succ) {
						if (!succ) {
								Utils.ShowDialog ("UI/Dialog_Single", StringTable.Get ("str.notice"), StringTable.Get ("str.msg.faceebook.connect.fail"), StringTable.Get ("str.ok"), StringTable.Get ("str.cancel"), false, false);
								mDarkPanel.SetActive (false);
								transform.Find ("TopBar/BtnFacebook").gameObject.SetActive (true);
								
								SSUnityGameLib.SSUnityGameWebLog.Log ("connect_facebook", "result", "fail", "playtime", UserDataManager.instance.user.playtime.ToString ());
						}
				};
				
				FacebookManager.instance.Login ();
		}

		//------
		
		void OnBtnAd ()
		{
				// A video only starts when no menu or dialog is open.
				if (IsMenuShowing () || IsDialogShowing ()) {
						return;
				}
				
				VideoAdManager.instance.ShowVideoAd ();
		}
		
		/// <summary>
		/// Registers the video result handler. It restores normal time speed, gives the configured
		/// gem reward and a quest credit for a finished video or a skipped notice otherwise, and
		/// always stamps the last video time with DateTime.Now.ToString, which is not saved here.
		/// </summary>
		void SetVideoAdDelegate ()
		{
				VideoAdManager.instance.OnVideoResult = delegate(bool finished) {
						Time.timeScale = 1f;
				
						string title = StringTable.Get ("str.notice");
						string msg = string.Empty;
						if (finished) {
								// The gem reward comes from the reward_video_ad setting and is
								// saved through GainDia.
								int gain = GameDataManager.GetSetting ("reward_video_ad").v_int;
								GainDia ((ulong)gain);
								msg = string.Format (StringTable.Get ("str.msg.video.rewad.complete"), gain);
								
								QuestManager.instance.VideoAdWatched ();
						} else {
								msg = StringTable.Get ("str.msg.video.skipped");
						}
				
						Utils.ShowDialog ("UI/Dialog_Single", title, msg, string.Empty, string.Empty, false, false);
						
						UserDataManager.instance.user.last_video_ad_time = DateTime.Now.ToString ();
				};
		}

		/// <summary>
		/// GetComponentsInChildren without includeInactive only returns active buttons, so buttons
		/// that are inactive now keep their state.
		/// </summary>
		public void SetButtonsEnabled (bool enable)
		{
				UIButton[] btns = transform.GetComponentsInChildren<UIButton> ();
				foreach (UIButton btn in btns) {
						btn.isEnabled = enable;
				}
		}
		
		public void BlinkCollectBtn ()
		{
				mCollectBtn.GetComponent<BlinkColor> ().StartAnim ();
		}
		
		void OnBtnSwap ()
		{
				// During the tutorial, only the two swap steps accept this tap. The first moves on
				// to using skill 1 and points the arrow at that button; the second moves on to the
				// skill menu explanation.
				if (mIsTutorialShowing) {
						TUTORIAL_STEP step = mTutorial.GetStep ();
						if (step != TUTORIAL_STEP.TAP_SKILL_SWAP_BTN && step != TUTORIAL_STEP.TAP_SKILL_SWAP_BTN2) {
								return;
						}
			
						Vector3 pos = Vector3.zero;
						if (step == TUTORIAL_STEP.TAP_SKILL_SWAP_BTN) {
								mTutorial.GoToStep (TUTORIAL_STEP.TAP_SKILL_USE_BTN1);
								pos = transform.Find ("BottomMenu/RootSkillBtn/Btn1").transform.position;
								SetTutorialArrowPos (pos);
						} else {
								mTutorial.GoToStep (TUTORIAL_STEP.EXPLAIN_SKILL_MENU);
						}
				}
		
				SoundManager.instance.PlayFx (FX.Button);
				// Toggles between the rows: skill mode shows the skill buttons and hides the menu
				// buttons, and the reverse.
				mIsSkillMode = !mIsSkillMode;
				if (mIsSkillMode) {
						mRootSkillBtn.gameObject.SetActive (true);
						mRootMenuBtn.gameObject.SetActive (false);
		
						// A y scale of -1 mirrors the swap arrow vertically to show which row is
						// active.
						transform.Find ("BottomMenu/BtnSwap/Img").transform.localScale = new Vector3 (1f, -1f, 1f);
				} else {
						mRootSkillBtn.gameObject.SetActive (false);
						mRootMenuBtn.gameObject.SetActive (true);
		
						transform.Find ("BottomMenu/BtnSwap/Img").transform.localScale = new Vector3 (1f, 1f, 1f);
						
						// Back on the menu row during the skill menu explanation, the arrow moves
						// to the skill menu button.
						if (mIsTutorialShowing && mTutorial.GetStep () == TUTORIAL_STEP.EXPLAIN_SKILL_MENU) {
								Vector3 pos = transform.Find ("BottomMenu/RootMenuBtn/BtnMenuSkill").transform.position;
								SetTutorialArrowPos (pos);
						}
				}
		}
		
		void OnBtnCollect (GameObject btn)
		{
				// During the tutorial, only the collect step accepts this tap. It sets time back
				// to normal speed, hides the tutorial text and moves on to the first food-menu
				// step.
				if (mIsTutorialShowing) {
						TUTORIAL_STEP step = mTutorial.GetStep ();
						if (step != TUTORIAL_STEP.TAP_COLLECT_BTN) {
								return;
						} else {
								Time.timeScale = 1.0f;
								mTutorial.SetTextBoxActive (false);
								mTutorial.GoToStep (TUTORIAL_STEP.TAP_FOOD_MENU_1);
						}
				}
				// Nothing happens when the stores hold no gold, even though the tutorial step
				// above has already advanced.
				if (mGameScene.GetTotalGoldInStores () > 0) {						
						BlinkColor blink = mCollectBtn.GetComponent<BlinkColor> ();
						blink.Stop (false);
						
						SoundManager.instance.PlayFx (FX.Collect_Btn);
						// The coin sound follows the button sound 0.15 seconds later.
						SoundManager.instance.PlayFxAfterDelay (FX.Collect_Coin, 0.15f);
						mGameScene.CollectAll ();
						
						// The coin shower is on by default; the setting is toggled by
						// OnBtnEnableCoinFx.
						if (SSUnitySingleton<SSUnityGameProperty>.Instance.GetBool ("show_coin_fx", true)) {
								StartCoroutine (ShowCoinEffect ());
						}

						// The button is locked for one second to block repeat collects.
						StartCoroutine (DisableButton (btn.GetComponent<UIButton> (), 1.0f));
			
						QuestManager.instance.CollectBtnClicked ();
						
				}
		}
		
		/// <summary>
		/// Takes 64 coins from the pool and spreads them over the screen, alternating left and
		/// right. Every 10th coin (0, 10, … 60, seven in all) also shows its extra effect. The
		/// coroutine yields after coins 0, 4, … 60, so spawning spans 16 frames.
		/// </summary>
		public IEnumerator ShowCoinEffect ()
		{
				int coinCount = 64;
		
				for (int i = 0; i < coinCount; i++) {
						GameObject coin = ObjectPoolManager.instance.GetReusableObject (ObjectType.Coin);
						float sign = (i % 2 == 0) ? 1f : -1f;
						coin.transform.parent = mRootCoin;
						// x is within 360 units either side of the centre, with its sign
						// alternating per coin; y ranges from -228 to 654.
						coin.transform.localPosition = new Vector3 (sign * UnityEngine.Random.Range (0f, 360f), UnityEngine.Random.Range (-228f, 654f), 0f);
						coin.transform.localScale = new Vector3 (1f, 1f, 1f);
						// Pooled coins are reset before use so they do not carry state from an
						// earlier shower.
						coin.GetComponent<Fx_Coin> ().Reset ();
						coin.GetComponent<Fx_Coin> ().ShowFx = (i % 10 == 0);
				
						if ((i % 4) == 0) {
								yield return new WaitForEndOfFrame ();
						}
				}
		}

		/// <summary>
		/// Disables the button, waits the given seconds in scaled time and enables it again.
		/// </summary>
		IEnumerator DisableButton (UIButton btn, float duration)
		{
				btn.isEnabled = false;
				yield return new WaitForSeconds (duration);
				btn.isEnabled = true;
		}
		
		void OnSkill (GameObject obj)
		{
				// Skill taps are ignored while any dialog, active or not, is parented under
				// RootDialog.
				if (mRootDialog.transform.childCount > 0) {
						return;
				}
				int skillIndex = -1;
				for (int i = 0; i < mRootSkillBtn.childCount; i++) {
						Transform skillBtn = mRootSkillBtn.GetChild (i);
						if (obj.transform == skillBtn) {
								skillIndex = i;
								break;
						}
				}
				
				// During the tutorial, the first use step accepts only the first skill button and
				// the second use step only the second; every other tap returns.
				if (mIsTutorialShowing) {
						if (mTutorial.GetStep () == TUTORIAL_STEP.TAP_SKILL_USE_BTN1 && skillIndex == 0) {
								mTutorial.GoToStep (TUTORIAL_STEP.TAP_SKILL_USE_BTN2);
						} else if (mTutorial.GetStep () == TUTORIAL_STEP.TAP_SKILL_USE_BTN2 && skillIndex == 1) {
								mTutorial.GoToStep (TUTORIAL_STEP.TAP_SKILL_SWAP_BTN2);
						} else {
								return;
						}
				}
				
				MsgSkill skill = GameDataManager.instance.GetActiveSkills () [skillIndex];
				// A skill still cooling down can be used early for gems; a ready skill is free.
				bool is_cooltime = !ActiveSkillManager.instance.IsSkillReady (skill);
				ulong price = (ulong)GameDataManager.GetSetting ("cost_skill_use").v_int;
				
				// With a price of 10 and 7 gems, a tap during cooldown does nothing; once the
				// skill is ready the same tap uses it at no cost.
				if (is_cooltime && UserDataManager.instance.userEnc.Gem < price) {
						return;
				}
				
				if (is_cooltime) {
						UserDataManager.instance.userEnc.Gem -= price;
						UpdateDiaLabel ();
						
						// The gem spend is logged with the skill's string key and the amount.
						SSUnityGameLib.SSUnityGameWebLog.Log ("use_diamond", "type", "use_" + GameDataManager.instance.GetStrByUid (skill.uid), "amount", price.ToString ());
				}
				ActiveSkillManager.instance.UseSkill (skill, is_cooltime);
				
				SoundManager.instance.PlayFx (FX.Button);
				
				QuestManager.instance.SkillUsed ();
		}
		
		/// <summary>
		/// Asks every skill button to refresh its own state, for example after a cooldown or a gem
		/// change.
		/// </summary>
		public void CheckSkillButtons ()
		{
				for (int i = 0; i < mRootSkillBtn.childCount; i++) {
						Transform skillBtn = mRootSkillBtn.GetChild (i);
						skillBtn.GetComponent<SkillButton> ().CheckState ();
				}
		}
		
		/// <summary>
		/// Opens the build dialog only when no dialog is open. A build creates the store in the
		/// current region, updates gold, adds the store to the scene, recalculates revenue, saves
		/// and announces the build in chat. It may then ask for a review or a Facebook share,
		/// credits the quest and scrolls to the top.
		/// </summary>
		public void ShowBuildDialog ()
		{
				if (IsDialogShowing ()) {
						return;
				}
				
				GameObject prefab = Resources.Load ("UI/Dialog_Build") as GameObject;
				GameObject dialog = Instantiate (prefab) as GameObject;
				dialog.transform.parent = mRootDialog;
				dialog.transform.localPosition = new Vector3 (0f, 0f, 0f);
				dialog.transform.localScale = new Vector3 (1f, 1f, 1f);
				
				dialog.GetComponent<Dialog_Build> ().OnStoreBuild = delegate(MsgStore store) {						
						MsgRegion currentRegion = mGameScene.CurrentRegion;
						MsgUserStore newStore = UserDataManager.instance.BuildNewStore (store, currentRegion);
						UpdateGoldLabel ();
						mGameScene.BuildStore (newStore, currentRegion);
						mGameScene.CalculateRevenuePerSecond ();
						UserDataManager.instance.SaveUser ();
						
						string region_title = StringTable.Get (currentRegion.title);
						// The chat notice is filled with the chat user name, region title, new
						// floor number and the store's first-level name.
						string notice = string.Format (StringTable.Get ("str.system.msg.build.region"), HSChatManager.Instance.User.userName, region_title, newStore.floor, StringTable.Get (store.upgrade_list [0].name));
						HSChatManager.Instance.SendSystemMessage (notice);
						
						int index = GameDataManager.instance.regions.IndexOf (currentRegion);
						// The review prompt appears only when the third floor is built in the
						// first region.
						if (index == 0 && newStore.floor == 3) {
								GameObject goReview = Utils.ShowDialog ("UI/Dialog_TxtButton", StringTable.Get ("str.notice"), StringTable.Get ("str.msg.go.review.floor3"), StringTable.Get ("str.button.go.review"), StringTable.Get ("str.cancel"), false, false);
								goReview.GetComponent<Dialog> ().OnDissMiss = delegate(bool confirmed) {
										if (confirmed) {
												Application.OpenURL (string.Format ("market://details?id={0}", Constants.AppID));
										}
								};
						}
						
						// The share offer is skipped during the tutorial; its message includes the
						// share reward from settings.
						if (!mIsTutorialShowing) {
								string msg = string.Format (StringTable.Get ("str.msg.fb.share.build"), StringTable.Get (store.upgrade_list [0].name), GameDataManager.GetSetting ("reward_facebook_share").v_int);	
								string fb_cap = string.Format (StringTable.Get ("str.fb.caption.build"), StringTable.Get (store.upgrade_list [0].name));
								Utils.ShowFacebookShareDialog (ShareType.BUILD, msg, fb_cap);
						}

						QuestManager.instance.BuiltStore ();
						mGameScene.AdjstScrollContents (GameScene.POSITION.TOP);
				};
		}
		
		public void RefreshFoodList ()
		{
				// The list overloads only refresh a panel that is open; the index versions refresh
				// a single cell.
				if (mMenuPanel_Food.gameObject.activeSelf) {
						mMenuPanel_Food.GetComponent<MenuPanel_Food> ().Refresh ();
				}
		}
		
		public void RefreshFoodList (int index)
		{
				if (mMenuPanel_Food.gameObject.activeSelf) {
						mMenuPanel_Food.GetComponent<MenuPanel_Food> ().RefreshCell (index);
				}
		}
		
		public void ReloadStoreList ()
		{
				// Reloads the store panel whether or not it is open.
				mMenuPanel_Store.GetComponent<MenuPanel_Store> ().Reload ();
		}
		
		public void RefreshStoreList ()
		{
				if (mMenuPanel_Store.gameObject.activeSelf) {
						mMenuPanel_Store.GetComponent<MenuPanel_Store> ().Refresh ();
				}
		}
		
		public void RefreshStoreList (int index)
		{
				if (mMenuPanel_Store.gameObject.activeSelf) {
						mMenuPanel_Store.GetComponent<MenuPanel_Store> ().RefreshCell (index);
				}
				// With every menu closed, the store badge is recomputed right away, since the
				// store at this index may have changed.
				if (!IsMenuShowing ()) {
						CheckStoreBadge ();
				}
		}
		
		public void RefreshChefList ()
		{
				if (mMenuPanel_Chef.gameObject.activeSelf) {
						mMenuPanel_Chef.GetComponent<MenuPanel_Chef> ().Refresh ();
				} else if (!IsMenuShowing () && !CheckChefHireBadge ()) {
						CheckChefLevelupBadge ();
				}
		}
		
		public void RefreshChefList (int index)
		{
				if (mMenuPanel_Chef.gameObject.activeSelf) {
						mMenuPanel_Chef.GetComponent<MenuPanel_Chef> ().RefreshCell (index);
				}
		}
		
		public void RefreshSkillList ()
		{
				if (mMenuPanel_Skill.gameObject.activeSelf) {
						mMenuPanel_Skill.GetComponent<MenuPanel_Skill> ().Refresh ();
				}
		}
		
		/// <summary>
		/// Lights the food badge if any food can be paid for: the next upgrade of a learned food
		/// below its top level, or learning a new food. Learning needs its required food at the
		/// required level, or none, plus an owned store of the same type at the required level.
		/// </summary>
		void CheckFoodBadge ()
		{
				if (mIsTutorialShowing || mIsSkillMode) {
						return;
				}
				
				bool show = false;
				
				foreach (MsgFood food in GameDataManager.instance.foods) {
						MsgUserFood userFood = UserDataManager.instance.GetUserFoodByUid (food.uid);
						if (userFood != null) {
								// The level doubles as the index of the next upgrade: at level 2,
								// entry 2 (the third) is next, and a level equal to the list count
								// means the food is at its top level.
								if (userFood.lev < food.upgrade_list.Count) {
										MsgPrice upgradeCost = food.upgrade_list [(int)userFood.lev].learn_cost;
										if (UserDataManager.instance.CanPay (upgradeCost)) {
												show = true;
												break;
										}
								}
						} else {
								//food not learned yet
								bool prereq_learned = true;
								if (food.required_food != null) {
										MsgUserFood prereqFood = UserDataManager.instance.GetUserFoodByUid (food.required_food.uid);
										if (prereqFood == null) {
												prereq_learned = false;
										} else {
												prereq_learned = prereqFood.lev >= food.required_food.lev;
										}
								}
				
								bool store_exist = false;
								foreach (MsgUserStore userStore in UserDataManager.instance.user.stores) {
										MsgStore store = GameDataManager.instance.GetStore (userStore.uid);
										if (store.type == food.type && userStore.lev >= food.required_level) {
												store_exist = true;
												break;
										}
								}
				
								if (prereq_learned && store_exist) {
										MsgPrice upgradeCost = food.upgrade_list [0].learn_cost;
										if (UserDataManager.instance.CanPay (upgradeCost)) {
												show = true;
												break;
										}
								}
						}
				}
				mBadge_Food.SetActive (show);
		}
		
		/// <summary>
		/// Returns whether the hire badge is shown. With the chef panel open, or during the
		/// tutorial or skill mode, it returns false without touching the badge.
		/// </summary>
		public bool CheckChefHireBadge ()
		{
				if (mMenuPanel_Chef.gameObject.activeSelf) {
						return false;
				}
				
				if (mIsTutorialShowing || mIsSkillMode) {
						return false;
				}
				
				bool show = false;
				if (UserDataManager.instance.IsWaitingForNegotiate ()) {
						show = true;
				}
				mBadge_Chef.SetActive (show);
				return show;
		}
		
		/// <summary>
		/// Lights the chef badge if any chef under three stars has reached its grade's maximum
		/// level and the grade-up cost can be paid.
		/// </summary>
		public void CheckChefLevelupBadge ()
		{
				if (mMenuPanel_Chef.gameObject.activeSelf) {
						return;
				}
				
				if (mIsTutorialShowing || mIsSkillMode) {
						return;
				}
				
				bool show = false;
				
				foreach (MsgUserChef chef in UserDataManager.instance.user.chefs) {
						MsgChefGrade grade = GameDataManager.instance.GetChefGradeByStar (chef.star);
						
						if (chef.star < 3 && chef.lev == grade.max_lv && UserDataManager.instance.CanPay (grade.cost_gradeUp)) {
								show = true;
								break;
						}
				}
				mBadge_Chef.SetActive (show);
		}
		
		/// <summary>
		/// Lights the store badge if any store below its top level meets both level-up conditions
		/// and its cost can be paid. The sales goal comes from the current level's entry and the
		/// food condition from the next entry, so a level 2 store reads entry 1 for sales and entry
		/// 2 for food.
		/// </summary>
		public void CheckStoreBadge ()
		{
				if (mIsTutorialShowing || mIsSkillMode) {
						return;
				}
				
				bool show = false;
				
				foreach (MsgUserStore store in UserDataManager.instance.user.stores) {
						MsgStore info = GameDataManager.instance.GetStore (store.uid);
						
						if (store.lev == info.upgrade_list.Count) {
								continue;
						}
						
						ulong currentSales = store.total_sales_count;
						ulong salesGoal = info.upgrade_list [((int)store.lev) - 1].required_sales;
						
						bool sales_cond = false;
						bool food_cond = false;
						if (currentSales >= salesGoal && store.lev < info.upgrade_list.Count) {
								sales_cond = true;
						}
						
						MsgUidAndLevel foodCond = info.upgrade_list [((int)store.lev)].levelup_condition;
						// A null food condition means the level-up needs no food.
						if (foodCond == null) {
								food_cond = true;
						} else {
								MsgUserFood userFood = UserDataManager.instance.GetUserFoodByUid (foodCond.uid);
								if (userFood != null && userFood.lev >= foodCond.lev) {								
										food_cond = true;
								}
						}
						
						if (sales_cond && food_cond) {
								MsgPrice cost = UserDataManager.instance.GetStoreLevelUpCost (store);
								if (UserDataManager.instance.CanPay (cost)) {
										show = true;
										break;
								}
						}
				}
				mBadge_Store.SetActive (show);
		}
		
		/// <summary>
		/// Lights the skill badge if any skill can be learned or upgraded: an unlearned skill is
		/// priced at its first upgrade, a learned one below its top level at upgrade_list[lev], and
		/// a skill at its top level is skipped.
		/// </summary>
		public void CheckSkillBade ()
		{
				if (mIsTutorialShowing || mIsSkillMode) {
						return;
				}
				
				bool show = false;
				
				foreach (MsgSkill skill in GameDataManager.instance.skills) {
						MsgUserSkill userSkill = UserDataManager.instance.GetUserSkillByUid (skill.uid);
						MsgPrice levelupCost = null;
						if (userSkill != null) {
								if (userSkill.lev == skill.upgrade_list.Count) {
										continue;
								} else {
										MsgSkillUpgrade upgrade = skill.upgrade_list [((int)userSkill.lev)];
										levelupCost = upgrade.cost;
								}
						} else {
								MsgSkillUpgrade upgrade = skill.upgrade_list [0];
								levelupCost = upgrade.cost;
						}
						if (UserDataManager.instance.CanPay (levelupCost)) {
								show = true;
								break;
						}
				}
				mBadge_Skill.SetActive (show);
		}
		
		public void CheckQuestBadge ()
		{
				// Forced off during the tutorial and skill mode; otherwise it follows the stored
				// wish.
				if (mIsTutorialShowing || mIsSkillMode) {
						mBadge_Quest.SetActive (false);
				} else {
						mBadge_Quest.SetActive (mShowQuestBadge);
				}
		}
		
		public void CheckAllBadegeToShow ()
		{
				// Does nothing while any dialog or menu is open or during the tutorial or skill
				// mode, so badges hidden by HideAllBadges stay hidden until all of these end.
				if (IsDialogShowing () || IsMenuShowing () || mIsTutorialShowing || mIsSkillMode) {
						return;
				}
				CheckFoodBadge ();
				if (!CheckChefHireBadge ()) {
						CheckChefLevelupBadge ();
				}
				CheckStoreBadge ();
				CheckSkillBade ();
				CheckQuestBadge ();
		}

		//----------
		
		public bool isTutorialShowing ()
		{
				// Plain accessor for the tutorial flag.
				return mIsTutorialShowing;
		}

		public TUTORIAL_STEP GetTutorialStep ()
		{
				// Returns FIRST_COMMENT when there is no tutorial object, including after
				// FinishTutorial destroys it.
				if (mTutorial != null) {
						return mTutorial.GetStep ();
				}
				return TUTORIAL_STEP.FIRST_COMMENT;
		}
		
		void StartTutorial ()
		{
				// Guarded so a second call cannot create a second tutorial.
				if (mIsTutorialShowing) {
						return;
				}
		
				mIsTutorialShowing = true;
				// The tutorial prefab is created under this UI; the Facebook and ad buttons are
				// hidden, and CheckAdReady leaves the ad button alone until the tutorial ends.
				mTutorial = ResourceManager.instance.LoadAndInstantiate ("UI/Tutorial", transform).GetComponent<Tutorial> ();
				transform.Find ("TopBar/BtnFacebook").gameObject.SetActive (false);
				transform.Find ("TopBar/BtnAd").gameObject.SetActive (false);
		}
		
		/// <summary>
		/// Destroys the tutorial, sets time back to normal speed, stores and saves the finished
		/// flag, shows the Facebook and ad buttons again, then requests the banner and scroll hint
		/// that Start skipped. CheckAdReady hides the ad button again within a second if no ad is
		/// ready.
		/// </summary>
		public void FinishTutorial ()
		{
				Destroy (mTutorial.gameObject);
				Time.timeScale = 1.0f;
				mIsTutorialShowing = false;
				UserDataManager.instance.user.tutorial_finished = true;
				UserDataManager.instance.SaveUser ();
				
				transform.Find ("TopBar/BtnFacebook").gameObject.SetActive (true);
				transform.Find ("TopBar/BtnAd").gameObject.SetActive (true);
				
				RequestBannerAd ();
				ShowScrollTutorial ();
		}

		public void StartTutorialStep (TUTORIAL_STEP step)
		{
				// Does nothing when no tutorial exists, so callers need not check.
				if (mTutorial != null) {
						mTutorial.GoToStep (step);
				}
		}
		
		public void SetTutorialArrowPos (Vector3 pos)
		{
				if (mTutorial != null) {
						mTutorial.SetArrowPosition (pos);
				}
		}
		
		/// <summary>
		/// Shows the level-up result for a chef. If the chef is placed on a floor, that store's
		/// chef info is refreshed at once; on dismiss, the open chef panel is refreshed and guest
		/// intervals and revenue are recalculated.
		/// </summary>
		public void ShowChefLevelupDialog (MsgUserChef userChef)
		{												
				GameObject prefab = Resources.Load ("UI/Dialog_LevelUp_Success") as GameObject;
				GameObject dialog = Instantiate (prefab) as GameObject;
				dialog.transform.parent = mRootDialog;
				dialog.transform.localPosition = new Vector3 (0f, 0f, 0f);
				dialog.transform.localScale = new Vector3 (1f, 1f, 1f);
				
				dialog.GetComponent<Dialog_Levelup_Success> ().SetChef (userChef);
				dialog.GetComponent<Dialog_Levelup_Success> ().OnDissMiss = delegate(bool confirmed) {
						if (mMenuPanel_Chef.gameObject.activeSelf) {
								mMenuPanel_Chef.GetComponent<MenuPanel_Chef> ().Refresh ();
						}
						
						mGameScene.UpdateAllStoreGuestInterval ();
						mGameScene.CalculateRevenuePerSecond ();
				};
				
				if (userChef.floor > 0) {
						Store store = mGameScene.GetStoreInfo ((int)userChef.floor, GameDataManager.instance.GetRegion (userChef.region));
						store.RefreshChefInfo ();
				}
		}
		
		/// <summary>
		/// Creates a generic dialog with only a title and message under RootDialog and returns it
		/// so the caller can attach callbacks.
		/// </summary>
		public GameObject ShowDialog (string title, string msg)
		{
				GameObject prefab = Resources.Load ("UI/Dialog") as GameObject;
				GameObject dialog = Instantiate (prefab) as GameObject;
				dialog.transform.parent = mRootDialog;
				dialog.transform.localPosition = new Vector3 (0f, 0f, 0f);
				dialog.transform.localScale = new Vector3 (1f, 1f, 1f);
				dialog.GetComponent<Dialog> ().SetStrings (title, msg, null, null);
				
				return dialog;
		}

		void OnBtnGameCenter ()
		{
				// Blocked during the tutorial. Opening the menu schedules an automatic close after
				// 3 seconds, and closing it by hand cancels that close.
				if (mIsTutorialShowing) {
						return;
				}
				
				SoundManager.instance.PlayFx (FX.Button);
				
				mGamecenterMenu.SetActive (!mGamecenterMenu.activeSelf);
				if (mGamecenterMenu.activeSelf) {
						Invoke ("HideGameCenterMenu", 3.0f);
				} else {
						CancelInvoke ("HideGameCenterMenu");
				}
		}
		
		void OnBtnSetting ()
		{
				if (mIsTutorialShowing) {
						return;
				}
				
				SoundManager.instance.PlayFx (FX.Button);
				
				mSettingMenu.SetActive (!mSettingMenu.activeSelf);
				if (mSettingMenu.activeSelf) {
						Invoke ("HideSettingMenu", 3.0f);
				} else {
						CancelInvoke ("HideSettingMenu");
				}
		}
		
		/// <summary>
		/// Cancels any pending automatic close first, so hiding by hand and by timer never leaves a
		/// stray call behind.
		/// </summary>
		void HideGameCenterMenu ()
		{
				CancelInvoke ("HideGameCenterMenu");
				if (mGamecenterMenu.activeSelf) {
						mGamecenterMenu.SetActive (false);
				}
		}
		
		void HideSettingMenu ()
		{
				CancelInvoke ("HideSettingMenu");
				if (mSettingMenu.activeSelf) {
						mSettingMenu.SetActive (false);
				}
		}
		
		/// <summary>
		/// Each use restarts the 3-second auto-hide. Without game service sign-in, iOS shows a
		/// notice and Android starts login; with sign-in, the leaderboard is shown.
		/// </summary>
		void OnBtnRanking ()
		{
				SoundManager.instance.PlayFx (FX.Button);
				
				CancelInvoke ("HideGameCenterMenu");
				Invoke ("HideGameCenterMenu", 3.0f);
				
				if (!SSUnitySingleton<SSUnityGameCenter>.Instance.DidGameCenterAuthenticationComplete ()) {
						if (Application.platform == RuntimePlatform.IPhonePlayer) {
								Utils.ShowDialog ("UI/Dialog", StringTable.Get ("str.notice"), StringTable.Get ("str.msg.gameceter.not.connected"), StringTable.Get ("str.ok"), StringTable.Get ("str.cancel"), false, false);
						} else if (Application.platform == RuntimePlatform.Android) {
								SSUnitySingleton<SSUnityGameCenter>.Instance.Login ();
						}
				} else {
						SSUnitySingleton<SSUnityGameCenter>.Instance.ShowLeaderboard (Constants.LeaderboardID);
				}
		}
		
		/// <summary>
		/// Same as the ranking handler but opens the achievements view, and it is blocked while a
		/// dialog is open.
		/// </summary>
		void OnBtnAchievement ()
		{
				if (IsDialogShowing ()) {
						return;
				}
				
				SoundManager.instance.PlayFx (FX.Button);
				
				CancelInvoke ("HideGameCenterMenu");
				Invoke ("HideGameCenterMenu", 3.0f);
				
				if (!SSUnitySingleton<SSUnityGameCenter>.Instance.DidGameCenterAuthenticationComplete ()) {
						if (Application.platform == RuntimePlatform.IPhonePlayer) {
								Utils.ShowDialog ("UI/Dialog", StringTable.Get ("str.notice"), StringTable.Get ("str.msg.gameceter.not.connected"), StringTable.Get ("str.ok"), StringTable.Get ("str.cancel"), false, false);
						} else if (Application.platform == RuntimePlatform.Android) {
								SSUnitySingleton<SSUnityGameCenter>.Instance.Login ();
						}
				} else {
						SSUnitySingleton<SSUnityGameCenter>.Instance.ShowAchievementUI ();
				}
		}
		
		/// <summary>
		/// Each settings toggle restarts the 3-second auto-hide so the menu stays open while in
		/// use. The coin shower flag lives in game properties with a default of on.
		/// </summary>
		void OnBtnEnableCoinFx ()
		{
				if (IsDialogShowing ()) {
						return;
				}
				
				SoundManager.instance.PlayFx (FX.Button);
				CancelInvoke ("HideSettingMenu");
				Invoke ("HideSettingMenu", 3.0f);
				
				bool curSet = SSUnitySingleton<SSUnityGameProperty>.Instance.GetBool ("show_coin_fx", true);
				SSUnitySingleton<SSUnityGameProperty>.Instance.SetBool ("show_coin_fx", !curSet);

				CheckCoinFxBtnImage ();
		}
		
		void OnBtnEnablePush ()
		{
				if (IsDialogShowing ()) {
						return;
				}
				
				SoundManager.instance.PlayFx (FX.Button);
				CancelInvoke ("HideSettingMenu");
				Invoke ("HideSettingMenu", 3.0f);
				
				// Turning reminders off removes the gold-full and search-finished notifications;
				// the flag is saved with the user and checked on the next pause.
				bool curSet = UserDataManager.instance.user.refused_localpush;
				UserDataManager.instance.user.refused_localpush = !curSet;
				UserDataManager.instance.SaveUser ();
				
				if (UserDataManager.instance.user.refused_localpush) {
						string localpush_full = "localpush_full";
						string localpush_search_finished = "localpush_search_finished";
							
						SSUnityGameLib.SSUnityGameLocalPush.RemoveLocalPush (localpush_full);
						SSUnityGameLib.SSUnityGameLocalPush.RemoveLocalPush (localpush_search_finished);
				}

				CheckPushBtnImage ();
		}
		
		void OnBtnEnableSound ()
		{
				if (IsDialogShowing ()) {
						return;
				}
				
				SoundManager.instance.PlayFx (FX.Button);
				CancelInvoke ("HideSettingMenu");
				Invoke ("HideSettingMenu", 3.0f);
				
				bool curSet = UserDataManager.instance.user.is_muted;
				UserDataManager.instance.user.is_muted = !curSet;
				UserDataManager.instance.SaveUser ();
				
				// !curSet is the new muted value, so the sound manager follows the stored flag.
				SoundManager.instance.SetMuted (!curSet);

				CheckSoundBtnImage ();
		}
		
		void OnBtnEnableChat ()
		{
				if (IsDialogShowing ()) {
						return;
				}
				
				SoundManager.instance.PlayFx (FX.Button);
				CancelInvoke ("HideSettingMenu");
				Invoke ("HideSettingMenu", 3.0f);
				
				// The chat flag is flipped here, then EnableChat writes the same value again,
				// closes an open chat when it is turned off and updates the mini bar.
				HSChatManager.Instance.IsChatOn = !HSChatManager.Instance.IsChatOn;
				
				EnableChat (HSChatManager.Instance.IsChatOn);
				
				CheckChatBtnImage ();
		}

		void CheckCoinFxBtnImage ()
		{
				// All four button states get the same sprite so the icon reflects the setting
				// whether or not the button is pressed.
				UISprite btn = transform.Find ("TopBar/RootSetting/SettingMenu/BtnFx").GetComponent<UISprite> ();
				string spriteName = SSUnitySingleton<SSUnityGameProperty>.Instance.GetBool ("show_coin_fx", true) ? "icn_fxOn" : "icn_fxOff";
				btn.spriteName = spriteName;
				btn.GetComponent<UIButton> ().normalSprite = spriteName;
				btn.GetComponent<UIButton> ().hoverSprite = spriteName;
				btn.GetComponent<UIButton> ().pressedSprite = spriteName;
				btn.GetComponent<UIButton> ().disabledSprite = spriteName;
		}
		
		void CheckSoundBtnImage ()
		{
				UISprite btn = transform.Find ("TopBar/RootSetting/SettingMenu/BtnSound").GetComponent<UISprite> ();
				string spriteName = UserDataManager.instance.user.is_muted ? "icn_soundOff" : "icn_soundOn";
				btn.spriteName = spriteName;
				btn.GetComponent<UIButton> ().normalSprite = spriteName;
				btn.GetComponent<UIButton> ().hoverSprite = spriteName;
				btn.GetComponent<UIButton> ().pressedSprite = spriteName;
				btn.GetComponent<UIButton> ().disabledSprite = spriteName;
		}
		
		void CheckChatBtnImage ()
		{
				UISprite btn = transform.Find ("TopBar/RootSetting/SettingMenu/BtnChat").GetComponent<UISprite> ();
				string spriteName = HSChatManager.Instance.IsChatOn ? "icn_chatOn" : "icn_chatOff";
				btn.spriteName = spriteName;
				btn.GetComponent<UIButton> ().normalSprite = spriteName;
				btn.GetComponent<UIButton> ().hoverSprite = spriteName;
				btn.GetComponent<UIButton> ().pressedSprite = spriteName;
				btn.GetComponent<UIButton> ().disabledSprite = spriteName;
		}
		
		void CheckPushBtnImage ()
		{
				UISprite btn = transform.Find ("TopBar/RootSetting/SettingMenu/BtnPush").GetComponent<UISprite> ();
				string spriteName = UserDataManager.instance.user.refused_localpush ? "icn_alarmOff" : "icn_alarmOn";
				btn.spriteName = spriteName;
				btn.GetComponent<UIButton> ().normalSprite = spriteName;
				btn.GetComponent<UIButton> ().hoverSprite = spriteName;
				btn.GetComponent<UIButton> ().pressedSprite = spriteName;
				btn.GetComponent<UIButton> ().disabledSprite = spriteName;
		}
		
		void OnBtnCancelLocate ()
		{
				mGameScene.CancelChefLocateMode ();
		}
		
		public void ShowLocateCancelBtn (bool show)
		{
				// Always hidden during the tutorial, whatever the caller asks.
				if (mIsTutorialShowing) {
						show = false;
				}
				
				mBtnLocateCancel.SetActive (show);
		}
		
		public Vector3 GetGroundEdge ()
		{
				// Converts a UI marker from the UI camera's world space into the main camera's
				// world space through viewport coordinates, then sets z to 0.
				Vector3 world = transform.Find ("BottomMenu/GroundEdge").position;
				Vector3 view = UICamera.mainCamera.WorldToViewportPoint (world);
				Vector3 ret = Camera.main.ViewportToWorldPoint (view);
				return new Vector3 (ret.x, ret.y, 0f);
		}
		
		void OnBtnChat ()
		{
				// Chat opens only outside the tutorial, with no dialog open, and with chat turned
				// on.
				if (mIsTutorialShowing || IsDialogShowing () || mChatDialog.activeSelf || !HSChatManager.Instance.IsChatOn) {
						return;
				}
				
				if (IsMenuShowing ()) {
						HideAllMenu ();
				}
				
				// Scrolling stays off while chat is open; the dismiss callback set in Start turns
				// it back on.
				mGameScene.EnableScroll (false);		
				
				UserDataManager.instance.UpdateChatUserInfo ();
				
				// A missing chat user id (0) or a name containing square brackets sends the user
				// through the nickname popup first; the chosen name is applied to chat and to the
				// saved user before chat opens.
				if (HSChatManager.Instance.User.userId == 0 || UserDataManager.instance.user.name.Contains ("[") || UserDataManager.instance.user.name.Contains ("]")) {
						// An earlier popup is destroyed so only one is ever open.
						if (mChatPopup) {
								Destroy (mChatPopup);
						}
						mChatPopup = Utils.ShowChatPopupNick ();
						mChatPopup.GetComponent<DialogPopupNick> ().OnDissMiss = delegate(string name) {
								HSChatManager.Instance.ResetUserName (name);
								UserDataManager.instance.user.name = name;
								UserDataManager.instance.SaveUser ();
								
								StartCoroutine (ShowChatDialog ());
						};
				} else {
						StartCoroutine (ShowChatDialog ());
				}
		}
		
		void EnableChat (bool bEnable)
		{
				HSChatManager.Instance.IsChatOn = bEnable;
				
				if (!bEnable && mChatDialog != null && mChatDialog.activeSelf) {
						mChatDialog.GetComponent<DialogChat> ().OnClose ();			
				}
				
				if (mChatBar != null) {
						mChatBar.EnableChat (bEnable);
				}
		}
		
		/// <summary>
		/// Waits one frame, applies chat settings, waits another frame, then shows the dialog.
		/// </summary>
		IEnumerator ShowChatDialog ()
		{
				yield return null;
				UpdateChat ();
				yield return null;
				mChatDialog.SetActive (true);
		}
		
		/// <summary>
		/// Activates the chat dialog for a single frame and then hides it again.
		/// </summary>
		IEnumerator StartChatDialog ()
		{
				mChatDialog.SetActive (true);		
				yield return null;
				mChatDialog.SetActive (false);
		}
		
		/// <summary>
		/// Applies server settings to the chat manager: a fixed app name, a domain chosen by system
		/// language (a Korean device keeps the current one), channel limits that default to 100
		/// users and 9999 channels, the system message duration and the message colours.
		/// </summary>
		public void UpdateChat ()
		{
				if (!HSChatManager.Instance.AppName.Equals ("melsanor")) {
						HSChatManager.Instance.AppName = "melsanor";
				}
				
				if (Application.systemLanguage != SystemLanguage.Korean) {
						if (Application.systemLanguage == SystemLanguage.ChineseSimplified) {
								HSChatManager.Instance.DomainName = "china";
						} else {
								HSChatManager.Instance.DomainName = "others";
						}
				}
				
				int max_user_in_channel = 100;
				int max_channel = 9999;
				if (GameDataManager.GetSetting ("chat_max_user_in_channel") != null) {
						max_user_in_channel = GameDataManager.GetSetting ("chat_max_user_in_channel").v_int;
				}
				if (GameDataManager.GetSetting ("chat_max_channel") != null) {
						max_channel = GameDataManager.GetSetting ("chat_max_channel").v_int;
				}
				
				if (GameDataManager.GetSetting ("chat_force_display_system_message") != null) {
						GameObject chatControl = GameObject.Find ("TopBar/DlgChatControl");
						if (chatControl != null) {
								chatControl.GetComponent<ChatMiniBar> ().SystemMessageDuration = GameDataManager.GetSetting ("chat_force_display_system_message").v_float;
						}
				}
				
				if (GameDataManager.GetSetting ("chat_message_color_rgb_system") != null) {
						MsgSetting chatColorSetting = GameDataManager.GetSetting ("chat_message_color_rgb_system");
						string chatColorStr = chatColorSetting != null ? chatColorSetting.v_string : "255.255.255";
						// Colour slot 0 is for system messages and slot 2 for normal ones; each
						// colour is a dotted decimal RGB string.
						HSChatManager.Instance.ChatColor [0].SetColorByDecimal (chatColorStr);
				}
				
				if (GameDataManager.GetSetting ("chat_message_color_rgb_normal") != null) {
						MsgSetting chatColorSetting = GameDataManager.GetSetting ("chat_message_color_rgb_normal");
						string chatColorStr = chatColorSetting != null ? chatColorSetting.v_string : "255.255.255";
						HSChatManager.Instance.ChatColor [2].SetColorByDecimal (chatColorStr);
				}
				
				int grade = 1;
				// Slots 3 to 8 take grade colours 1 to 6, so slot 5 reads
				// chat_message_color_rgb_grade3; a missing grade falls back to white.
				for (int colorSlot = 3; colorSlot < 9; colorSlot++) {
						string grade_str = grade.ToString ();
						MsgSetting chatColorSetting = GameDataManager.GetSetting ("chat_message_color_rgb_grade" + grade_str);
						string chatColorStr = chatColorSetting != null ? chatColorSetting.v_string : "255.255.255";
						HSChatManager.Instance.ChatColor [colorSlot].SetColorByDecimal (chatColorStr);
						grade++;
				}
				
				HSChatManager.Instance.MaxUser = max_user_in_channel;
				HSChatManager.Instance.MaxChannel = max_channel;
				
				UserDataManager.instance.UpdateChatUserInfo ();
		}
		
		public void SetSwapButtonBlink (bool blink)
		{
				UISpriteAnimation[] sprite_anims = mBtnSwap.GetComponentsInChildren<UISpriteAnimation> ();
				foreach (UISpriteAnimation anim in sprite_anims) {
						// Blinking is only switched on outside the tutorial; a request to blink
						// during the tutorial leaves the animations as they are.
						if (blink && !mIsTutorialShowing) {
								anim.enabled = true;
						} else if (!blink) {
								anim.enabled = false;
						}
				}
				
				// Stopping also puts back the swap button's resting sprites, since the animation
				// may have stopped on another frame.
				if (!blink) {
						mBtnSwap.GetComponent<UISprite> ().spriteName = "bttn_swpBG_1";
						mBtnSwap.transform.Find ("Img").GetComponent<UISprite> ().spriteName = "bttn_swpArrow1";
				}
		}
		
		/// <summary>
		/// Re-syncs this UI with freshly loaded user data after a cloud restore. Unity also calls a
		/// MonoBehaviour method named Reset in the editor when the component is reset.
		/// </summary>
		void Reset ()
		{
				CheckSoundBtnImage ();
				CheckChatBtnImage ();
				
				UpdateGoldLabel ();
				UpdateDiaLabel ();
				
				HideGameCenterMenu ();
				HideSettingMenu ();
				
				CheckSkillButtons ();
				CheckAllBadegeToShow ();
				
				ShowLocateCancelBtn (false);
				
				RequestBannerAd ();
				
				UserDataManager.instance.UpdateChatUserInfo ();
				HireManager.instance.CheckState ();
				
				// A tutorial still running is ended, so restored data that has finished it is not
				// blocked by it.
				if (mIsTutorialShowing) {
						FinishTutorial ();
						mIsTutorialShowing = false;
				}
		
				transform.Find ("TopBar/BtnFacebook").gameObject.SetActive (true);
		
				// Pending gold-full and search-finished notifications from the replaced data are
				// removed.
				SSUnityGameLib.SSUnityGameLocalPush.RemoveLocalPush ("localpush_full");
				SSUnityGameLib.SSUnityGameLocalPush.RemoveLocalPush ("localpush_search_finished");
		}
		
		public void SetLoadingVisible (bool visible, string msg = null)
		{
				// A null message shows the default "Loading..." text; the text is updated even
				// when hiding.
				if (msg == null) {
						mDarkPanel.transform.Find ("Bg/Txt").GetComponent<UILabel> ().text = "Loading...";
				} else {
						mDarkPanel.transform.Find ("Bg/Txt").GetComponent<UILabel> ().text = msg;
				}
				
				mDarkPanel.SetActive (visible);
		}
		
		void OnApplicationPause (bool pauseStatus)
		{
				// On resume: skill cooldowns and hiring state are checked again. A stored
				// background time at least 180 seconds old fills every store's gold, except during
				// the tutorial, and the stamp is cleared. The pending gold-full notification is
				// removed. For example, 200 seconds away fills the stores; 120 does not.
				if (!pauseStatus) { //resume
						StartCoroutine (ActiveSkillManager.instance.CheckCooltimes ());
						
						HireManager.instance.CheckState ();
						
						if (!string.IsNullOrEmpty (UserDataManager.instance.user.enter_background_time)) {
								DateTime now = DateTime.Now;
								// Parses the string written by DateTime.Now.ToString on pause, so
								// both sides use the device's current culture format.
								DateTime enterbg = Convert.ToDateTime (UserDataManager.instance.user.enter_background_time);
								TimeSpan ts = now.Subtract (enterbg);
						
								if (ts.TotalSeconds >= 180f && !mIsTutorialShowing) {
										mGameScene.SetAllStoretoFull (); //full gold
								}
						
								UserDataManager.instance.user.enter_background_time = string.Empty;
						}
			
						SSUnityGameLib.SSUnityGameLocalPush.RemoveLocalPush ("localpush_full");
				} else { //pause
						// Pausing during the tutorial records nothing, so resuming neither fills
						// stores nor uses a stale stamp.
						if (!mIsTutorialShowing) {
								UserDataManager.instance.user.enter_background_time = DateTime.Now.ToString ();
				
								if (!UserDataManager.instance.user.refused_localpush) {
										string localpush_full = "localpush_full";
										string localpush_full_msg = StringTable.Get ("str.localpush.gold.full");
										// The notification fires at 185 seconds, just after the
										// 180-second mark at which resuming fills the stores.
										DateTime when = DateTime.Now.AddSeconds (185.0f);
										string when_str = string.Format ("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", when.Year, when.Month, when.Day, when.Hour, when.Minute, when.Second);
					
										SSUnityGameLib.SSUnityGameLocalPush.RemoveLocalPush (localpush_full);
										SSUnityGameLib.SSUnityGameLocalPush.AddLocalPush (localpush_full, when_str, localpush_full_msg, 1, string.Empty);
								}
						}
				}
		}
}
