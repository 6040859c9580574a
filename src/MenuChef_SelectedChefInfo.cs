/*
 * Shows the details of the currently selected chef candidate in the chef hire menu and lets the
 * player either negotiate a gold salary or hire at once with gems. SetChefInfo fills the labels,
 * icons and stat gauges and remembers the chef in mSelectedChef. Negotiation opens a Dialog_Nego
 * whose OnConfirm callback pays and then calls ShowNegoResultDialog. Gem purchase goes through
 * OnBtnBuy. Both paths hire the chef through UserDataManager, show a result dialog built by
 * InstantiateNegoResultDialog and, on dismissal, restart HireManager searching before entering
 * chef-locate mode or returning to the list.
 */
using UnityEngine;
using System.IO;
using Melsanor;
using Protocol;
using ProtoBuf;

public class MenuChef_SelectedChefInfo : MonoBehaviour {
	private GameUI mGameUI;
	private MenuPanel_Chef mChefMenuPanel;

	private UIButton mBtnNego;
	private UIButton mBtnBuy;

	/// <summary>
	/// Set by SetChefInfo and cleared once a negotiation result is shown or a bought chef's dialog
	/// is dismissed; both buttons read it, so it must be set before they are pressed.
	/// </summary>
	private MsgUserChef mSelectedChef;

	/// <summary>
	/// References are looked up by fixed hierarchy names, so renaming any of these children or "UI
	/// Root" breaks the lookups with a null reference here.
	/// </summary>
	void Awake () {
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		mChefMenuPanel = mGameUI.transform.Find("MenuPanel_Chef").GetComponent<MenuPanel_Chef>();
		
		mBtnNego = transform.Find("BtnNego").GetComponent<UIButton>();
		mBtnBuy = transform.Find("BtnBuy").GetComponent<UIButton>();
		
		transform.Find("RootInfo/TitlePrice").GetComponent<UILabel>().text = StringTable.Get("str.stat.price");
		transform.Find("RootInfo/TitleGuest").GetComponent<UILabel>().text = StringTable.Get("str.stat.guest");

		mBtnNego.transform.Find("Txt").GetComponent<UILabel>().text = StringTable.Get("str.nego");
		mBtnBuy.transform.Find("Txt").GetComponent<UILabel>().text = StringTable.Get("str.hire.now");
	}
	
	// Use this for initialization
	void Start () {
		useGUILayout = false;

		// Handlers are passed by method name as strings, so renaming OnBtnNego or OnBtnBuy needs
		// these strings changed too.
		this.SetBtnHandler(mBtnNego.transform, "OnBtnNego");
		this.SetBtnHandler(mBtnBuy.transform, "OnBtnBuy");
		
		// The panel starts hidden with both buttons disabled until a chef is selected.
		SetShowInfo(false);
	}

	/// <summary>
	/// Re-applying the stored chef on re-enable recomputes labels and the Buy button's gem check,
	/// which may have changed while the panel was hidden.
	/// </summary>
	void OnEnable () {
		if (mSelectedChef != null) {
			SetChefInfo(mSelectedChef);
		}
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	/// <summary>
	/// A null chef is ignored and leaves the previous display and selection untouched.
	/// </summary>
	public void SetChefInfo (MsgUserChef userChef) {
		if (userChef == null) {
			return;
		}
		
		mSelectedChef = userChef;
		
		MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);
		
		UILabel nameLabel = transform.Find("RootInfo/Name").GetComponent<UILabel>();
		if (userChef.is_facebook_friend) {
			MsgFacebookFriend fbFriend = UserDataManager.instance.GetFacebookFriend(userChef.facebook_uid);
			nameLabel.text = fbFriend.name;
		} else {
			nameLabel.text = StringTable.Get(chef.name);
		}
		
		UISprite starUI = transform.Find("RootInfo/Star").GetComponent<UISprite>();
		// A star value outside 1–3 keeps whatever sprite was shown before.
		switch (userChef.star) {
		case 1:
			starUI.spriteName = "ui_star32_1";
			break;
		case 2:
			starUI.spriteName = "ui_star32_2";
			break;
		case 3:
			starUI.spriteName = "ui_star32_3";
			break;
		}
		starUI.MakePixelPerfect();
		
		UISprite typeUI   = transform.Find("RootInfo/TypeIcon").GetComponent<UISprite>();
		// A food type not listed here likewise keeps the previous icon.
		switch (chef.type) {
		case FoodType.KOREAN:
			typeUI.spriteName = "ui_icn_korea_2";
			break;
		case FoodType.AMERICAN:
			typeUI.spriteName = "ui_icn_usa_2";
			break;
		case FoodType.JAPANESE:
			typeUI.spriteName = "ui_icn_japan_2";
			break;
		case FoodType.ITALIAN:
			typeUI.spriteName = "ui_icn_italy_2"; 
			break;
		case FoodType.CAFE:
			typeUI.spriteName = "ui_icn_cafe_2";
			break;
		case FoodType.CHINESE:
			typeUI.spriteName = "ui_icn_china_2";
			break;
		case FoodType.THAI:
			typeUI.spriteName = "ui_icn_thai_2";
			break;
		case FoodType.FRENCH:
			typeUI.spriteName = "ui_icn_fr_2";
			break;
		case FoodType.MEXICAN:
			typeUI.spriteName = "ui_icn_mx_2";
			break;
		}
		typeUI.MakePixelPerfect();
		
		transform.Find("RootInfo/StatPriceLabel").GetComponent<UILabel>().text = string.Format("+{0}%", userChef.stat_price);
		transform.Find("RootInfo/StatGuestLabel").GetComponent<UILabel>().text = string.Format("+{0}%", userChef.stat_guest);
		
		MsgPrice minPrice = new MsgPrice();
		minPrice.type = PriceType.PRICE_GOLD;
		minPrice.price_upper = userChef.cost_min_upper;
		minPrice.price = userChef.cost_min;
		
		MsgPrice maxPrice = new MsgPrice();
		maxPrice.type = PriceType.PRICE_GOLD;
		maxPrice.price_upper = userChef.cost_max_upper;
		maxPrice.price = userChef.cost_max;
		
		// When the upper part of a price is above zero, it is formatted with the upper-gold
		// helper; otherwise only the lower part is formatted with commas.
		string low  = minPrice.price_upper > 0 ? Utils.ConvertToStringWithUpperGold(minPrice) : Utils.ConvertToStringWithComma(minPrice.price, 4, false);
		string high = maxPrice.price_upper > 0 ? Utils.ConvertToStringWithUpperGold(maxPrice) : Utils.ConvertToStringWithComma(maxPrice.price, 4, false);
		
		transform.Find("RootInfo/Salary").GetComponent<UILabel>().text = StringTable.Get("str.salary.want");
		transform.Find("RootInfo/SalaryAmount").GetComponent<UILabel>().text = string.Format("{0}~{1}", low, high);
		
		// The skill value is a fraction shown as a whole percent, e.g. 0.155 becomes 15 after
		// flooring.
		transform.Find("RootInfo/SkillDesc").GetComponent<UILabel>().text = string.Format(StringTable.Get(chef.skill_desc), Mathf.FloorToInt(chef.skill_value*100));
		
		transform.Find("BtnBuy/DiaPrice").GetComponent<UILabel>().text = chef.cost_dia.ToString();
		
		// Dividing by 20 turns a stat into a count of gauge segments, so stat_price 50 gives 2.5:
		// two full segments and one half-filled.
		float priceStatRatio = (float)userChef.stat_price/20;
		float guestStatRatio = (float)userChef.stat_guest/20;
		
		Transform priceStatGauge = transform.Find("RootInfo/RootGaugePrice");
		Transform guestStatGauge = transform.Find("RootInfo/RootGaugeGuest");
		
		FillGauge(priceStatGauge, priceStatRatio);
		FillGauge(guestStatGauge, guestStatRatio);
		
		mBtnNego.isEnabled = true;
		// Buy stays disabled during the tutorial and whenever the player's gems are below the
		// chef's gem cost.
		mBtnBuy.isEnabled  = !mGameUI.isTutorialShowing() && UserDataManager.instance.userEnc.Gem >= chef.cost_dia;
	}
	
	/// <summary>
	/// SetShowInfo(true) enables Buy without the gem check; that check only happens in SetChefInfo.
	/// </summary>
	public void SetShowInfo (bool show) {
		transform.Find("RootInfo").gameObject.SetActive(show);
		
		mBtnNego.isEnabled = show;
		mBtnBuy.isEnabled   = show;
		
		transform.Find("BtnBuy").Find("DiaPrice").GetComponent<UILabel>().text = string.Empty;
	}
	
	public MsgUserChef GetSelectedChef () {
		return mSelectedChef;
	}
	
	/// <summary>
	/// Segment i is full when i+1 &lt;= val, otherwise it gets val-i, clamped at 0. With val 2.5
	/// and four children the fills are 1, 1, 0.5, 0; values beyond the child count just fill every
	/// segment.
	/// </summary>
	private void FillGauge (Transform parent, float val) {
		for (int i = 0; i < parent.childCount; i++) {
			UISprite gaugeSprite = parent.GetChild(i).GetComponent<UISprite>();

			float amount = 0.0f;
			if (i + 1 <= val) {
				amount = 1.0f;
			} else {
				amount = Mathf.Max(0, val - i);
			}
			
			gaugeSprite.fillAmount = amount;
		}
	}
	
	/// <summary>
	/// During the tutorial the button only works at the TAP_NEGOTIATE_BTN step, which it advances
	/// to SLIDE_TO_MAX before opening the dialog.
	/// </summary>
	void OnBtnNego () {
		if (mGameUI.IsDialogShowing()) {
			return;
		}
		
		if (mGameUI.isTutorialShowing()) {
			if (mGameUI.GetTutorialStep() != TUTORIAL_STEP.TAP_NEGOTIATE_BTN) {
				return;
			}
			
			mGameUI.StartTutorialStep(TUTORIAL_STEP.SLIDE_TO_MAX);
		}
		
		SoundManager.instance.PlayFx(FX.Button, false);
		ShowNegoDialog();
	}

	public void ShowNegoDialog () {
		if (mGameUI.IsDialogShowing()) {
			return;
		}
		
		GameObject prefabDialog = Resources.Load("UI/Dialog_Nego") as GameObject;
		GameObject dialog       = GameObject.Instantiate(prefabDialog) as GameObject;
		
		// The dialog is parented under RootDialog with its local position and scale reset so it
		// appears centred at the prefab's size.
		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0,0,0);
		dialog.transform.localScale    = new Vector3(1,1,1);
		
		dialog.GetComponent<Dialog_Nego>().SetChef(mSelectedChef,false);
		// On success the offered gold is paid, except during the tutorial; the result dialog is
		// shown whether or not the negotiation succeeded.
		dialog.GetComponent<Dialog_Nego>().OnConfirm = (MsgUserChef _userChef, MsgPrice offer, bool isSucc) => {
			if (isSucc 				&&
				!mGameUI.isTutorialShowing()) {
				
				UserDataManager.instance.Pay(offer);
				
				mGameUI.UpdateGoldLabel();
			}
			
			ShowNegoResultDialog(_userChef, isSucc);
		};
	}
	
	/// <summary>
	/// Builds the success or failure dialog for a chef, showing a friend's name and saved photo
	/// when the chef is a friend, and the chef's name and sprite otherwise.
	/// </summary>
	private GameObject InstantiateNegoResultDialog (MsgUserChef userChef, bool isSucc) {
		MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);
		
		GameObject prefabDialog = Resources.Load(isSucc ? "UI/Dialog_Nego_Success" : "UI/Dialog_Nego_Fail") as GameObject;
		GameObject dialog       = GameObject.Instantiate(prefabDialog) as GameObject;
		
		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0,0,0);
		dialog.transform.localScale    = new Vector3(1,1,1);
		
		dialog.transform.Find("ChefImage").GetComponent<UISprite>().spriteName = chef.icon;
		
		UILabel nameLabel = dialog.transform.Find("Name").GetComponent<UILabel>();
		UITexture fbImg = dialog.transform.Find("FBImage").GetComponent<UITexture>();
		UISprite chefImg = dialog.transform.Find("ChefImage").GetComponent<UISprite>();
		
		if (userChef.is_facebook_friend) {
			MsgFacebookFriend fbFriend = UserDataManager.instance.GetFacebookFriend(userChef.facebook_uid);
			nameLabel.text = fbFriend.name;
			
			// Any read or decode exception, or an empty file, falls back to the chef sprite
			// instead of the photo.
			if(!string.IsNullOrEmpty(fbFriend.photoPath))
			{
				try
				{
					byte[] imageData;
					
					imageData = File.ReadAllBytes(fbFriend.photoPath);
					
					if(imageData != null && imageData.Length > 0)
					{
						// LoadImage replaces the texture's contents and size with the decoded
						// image, so 150×150 is only the starting size.
						Texture2D tex = new Texture2D(150, 150, TextureFormat.ARGB32, false);
						tex.filterMode = FilterMode.Bilinear;
						tex.LoadImage(imageData);
						
						fbImg.mainTexture = tex;
						fbImg.gameObject.SetActive(true);
						chefImg.gameObject.SetActive(false);
					}
					else
					{
						fbImg.gameObject.SetActive(false);
						chefImg.gameObject.SetActive(true);
					}
				}
				catch
				{
					fbImg.gameObject.SetActive(false);
					chefImg.gameObject.SetActive(true);
				}
			}
			else
			{
				fbImg.gameObject.SetActive(false);
				chefImg.gameObject.SetActive(true);
			}
		} else {
			nameLabel.text = StringTable.Get(chef.name);
			fbImg.gameObject.SetActive(false);
			chefImg.gameObject.SetActive(true);
		}
		
		// The sprite is assigned even when hidden, so switching back to it later shows the right
		// chef.
		chefImg.spriteName = chef.icon;
		
		dialog.transform.Find("Title").GetComponent<UILabel>().text = StringTable.Get(isSucc ? "str.nego.succ" : "str.nego.fail");
		dialog.transform.Find("Comment").GetComponent<UILabel>().text = StringTable.Get(isSucc ? chef.dialog_success : chef.dialog_fail);

		// On success the two buttons become Close and Locate; dismissing with OK is what triggers
		// locate mode.
		if (isSucc) {
			dialog.transform.Find("BtnCancel/Txt").GetComponent<UILabel>().text = StringTable.Get("str.close");
			dialog.transform.Find("BtnOK/Txt").GetComponent<UILabel>().text = StringTable.Get("str.locate.dialog");
		}

		UISprite starUI       = dialog.transform.Find("Star").GetComponent<UISprite>();
		switch (userChef.star) {
		case 1:
			starUI.spriteName    = "ui_star_1";
			break;
		case 2:
			starUI.spriteName    = "ui_star_2";
			break;
		case 3:
			starUI.spriteName    = "ui_star_3";
			break;
		}
		starUI.MakePixelPerfect();

		return dialog;
	}

	/// <summary>
	/// HireChef is called with the outcome in both cases, and the selection is cleared at once, so
	/// the dismiss handler uses the captured userChef instead.
	/// </summary>
	public void ShowNegoResultDialog (MsgUserChef userChef, bool isSucc) {
		GameObject dialog = InstantiateNegoResultDialog(userChef, isSucc);

		UserDataManager.instance.HireChef(userChef, isSucc, false);
		
		mSelectedChef = null;
		
		SoundManager.instance.PlayFx(isSucc ? FX.NegoOK : FX.NegoFail, false);
		
		// At this tutorial step Cancel is disabled and the arrow points at OK, forcing the locate
		// path.
		if (mGameUI.isTutorialShowing() &&
			mGameUI.GetTutorialStep() == TUTORIAL_STEP.WAIT_FOR_NEGO_RESULT) {
			
			mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_CHEF_LOCATE_BTN);
			
			dialog.transform.Find("BtnCancel").GetComponent<UIButton>().isEnabled = false;
			mGameUI.SetTutorialArrowPos(dialog.transform.Find("BtnOK").position);
		}

		// Every dismissal restarts searching; only a success then branches, to locate mode when
		// confirmed or back to the chef list when cancelled.
		dialog.GetComponent<Dialog>().OnDissMiss = delegate (bool confirmed) {
			HireManager.instance.StartSearching();
			mChefMenuPanel.ChangeUI(HIRE_STATE.SEARCHING);
			
			if (isSucc) {
				if (confirmed) {
					mChefMenuPanel.gameObject.SetActive(false);
					GameObject.Find("MainGameObject").GetComponent<GameScene>().SetChefLocateMode(userChef);
					
					if (mGameUI.isTutorialShowing() &&
						mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_CHEF_LOCATE_BTN) {
						mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_STORE_TO_LOCATE);
					}
				} else {
					mChefMenuPanel.OnBtnListMenu(true);
				}
			}
		};
	}
	
	/// <summary>
	/// Nothing happens during a dialog or the tutorial, or when Pay returns false because the gems
	/// cannot be spent.
	/// </summary>
	void OnBtnBuy () {
		if (mGameUI.IsDialogShowing() ||
			mGameUI.isTutorialShowing()) {
			return;
		}
		
		MsgChef chef = GameDataManager.instance.GetChef(mSelectedChef.uid);
		
		MsgPrice dia = new MsgPrice();
		dia.type = PriceType.PRICE_DIA;
		dia.price = (ulong)chef.cost_dia;
		
		if (UserDataManager.instance.Pay(dia)) {
			SoundManager.instance.PlayFx(FX.Button, false);
			
			GameObject dialog = InstantiateNegoResultDialog(mSelectedChef, true);
			// Unlike the negotiation path, this passes true as the third HireChef argument.
			UserDataManager.instance.HireChef(mSelectedChef, true, true);
			
			mGameUI.UpdateDiaLabel();
			
			// Here the selection is cleared only on dismissal, after SetChefLocateMode has
			// received it.
			dialog.GetComponent<Dialog>().OnDissMiss = delegate (bool confirmed) {
				HireManager.instance.StartSearching();
				mChefMenuPanel.ChangeUI(HIRE_STATE.SEARCHING);
				
				if (confirmed) {
					mChefMenuPanel.gameObject.SetActive(false);
					GameObject.Find("MainGameObject").GetComponent<GameScene>().SetChefLocateMode(mSelectedChef);
					mSelectedChef = null;
				} else {
					mChefMenuPanel.OnBtnListMenu(true);
					mSelectedChef = null;
				}
			};
			
			// Records the gem spend for hiring with the paid amount.
			SSUnityGameLib.SSUnityGameWebLog.Log("use_diamond", "type", "hire_chef", "amount", dia.price.ToString());
		}
	}
}
