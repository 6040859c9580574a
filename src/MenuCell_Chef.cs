/*
 * One row of the chef list, shown in one of three modes: a slot for sale (SetBuySlot), an empty
 * slot (SetEmpty) or a hired chef (SetData). Awake caches the row's child widgets and wires its
 * buttons, so the mode setters can only run after it; Start then fills the fixed captions from
 * StringTable. Each setter toggles the same seven roots and buttons, so a row can be switched
 * between modes and reused. A click calls OnBtnClick with the chef last given to SetData and a
 * ChefListBtn naming the button, and the caller decides what to do.
 */
using UnityEngine;
using Melsanor;
using Protocol;

public class MenuCell_Chef : MonoBehaviour
{
	/// <summary>
	/// The callback for every button of the row; c is null until SetData has run on this row.
	/// </summary>
	public delegate void MenuCell_Chef_OnTouch(MsgUserChef c, ChefListBtn btn);

	public delegate void MenuCell_Chef_OnLeveupNegoFinish(MsgUserChef c);

	public MenuCell_Chef_OnTouch OnBtnClick;

	public MenuCell_Chef_OnLeveupNegoFinish OnLevelupNegoFinish;

	/// <summary>
	/// Set only by SetData; the button handlers pass it to OnBtnClick.
	/// </summary>
	private MsgUserChef mChef;

	private UISprite mBgImage;

	private UISprite mIcon;

	private UITexture mIconFB;

	private UISprite mStar;

	private UISprite mTypeIcon;

	private UISprite mBgMatch;

	private UISprite mProgressBar;

	private UILabel mNameLabel;

	private UILabel mSkillDescLabel;

	private UILabel mProgressLabel;

	private UILabel mStatPriceLabel;

	private UILabel mStateGuestLabel;

	private UILabel mFloorLabel;

	private Transform mRootInfo;

	private Transform mRootEmpty;

	private Transform mDimmer;

	private UIButton mBtnLocate;

	private UIButton mBtnFire;

	private UIButton mBtnBuySlot;

	private UIButton mBtnGradeUp;

	/// <summary>
	/// The paths must match the row prefab: a missing child makes Find return null, and the
	/// GetComponent call on it throws.
	/// </summary>
	private void Awake()
	{
		mBgImage = transform.Find("Bg").GetComponent<UISprite>();
		mIcon = transform.Find("RootInfo/Icon").GetComponent<UISprite>();
		mIconFB = transform.Find("RootInfo/IconFB").GetComponent<UITexture>();
		mStar = transform.Find("RootInfo/Star").GetComponent<UISprite>();
		mBgMatch = transform.Find("BgMatch").GetComponent<UISprite>();
		mTypeIcon = transform.Find("RootInfo/IconType").GetComponent<UISprite>();
		mProgressBar = transform.Find("RootInfo/Progress").GetComponent<UISprite>();
		mNameLabel = transform.Find("RootInfo/Name").GetComponent<UILabel>();
		mSkillDescLabel = transform.Find("RootInfo/SkillDesc").GetComponent<UILabel>();
		mProgressLabel = transform.Find("RootInfo/ProressTxt").GetComponent<UILabel>();
		mStatPriceLabel = transform.Find("RootInfo/StatPrice").GetComponent<UILabel>();
		mStateGuestLabel = transform.Find("RootInfo/StatGuest").GetComponent<UILabel>();
		mFloorLabel = transform.Find("RootInfo/Floor").GetComponent<UILabel>();
		mRootInfo = transform.Find("RootInfo");
		mRootEmpty = transform.Find("RootEmpty");
		mDimmer = transform.Find("Dim");
		mBtnLocate = transform.Find("BtnLocate").GetComponent<UIButton>();
		mBtnFire = transform.Find("BtnFire").GetComponent<UIButton>();
		mBtnBuySlot = transform.Find("BtnBuySlot").GetComponent<UIButton>();
		mBtnGradeUp = transform.Find("BtnGradeUp").GetComponent<UIButton>();
		// Handlers are found by method name through reflection, so renaming one of the private
		// OnBtn methods below silently unwires its button.
		this.SetBtnHandler("BtnFire", "OnBtnFire");
		this.SetBtnHandler("BtnLocate", "OnBtnLocate");
		this.SetBtnHandler("BtnBuySlot", "OnBtnBuySlot");
		this.SetBtnHandler("BtnGradeUp", "OnBtnGradeUp");
	}

	private void Start()
	{
		// The row has no OnGUI, so Unity's GUI layout pass is turned off for it.
		useGUILayout = false;
		// A key missing from StringTable shows as the key itself.
		transform.Find("BtnFire/Txt").GetComponent<UILabel>().text = StringTable.Get("str.fire");
		transform.Find("BtnLocate/Txt").GetComponent<UILabel>().text = StringTable.Get("str.locate");
		transform.Find("RootEmpty/EmptyTxt").GetComponent<UILabel>().text = StringTable.Get("str.empty");
		transform.Find("BtnBuySlot/Txt").GetComponent<UILabel>().text = StringTable.Get("str.buy.slot");
		transform.Find("RootInfo/TitlePrice").GetComponent<UILabel>().text = StringTable.Get("str.stat.price");
		transform.Find("RootInfo/TitleGuest").GetComponent<UILabel>().text = StringTable.Get("str.stat.guest");
	}

	private void Update()
	{
	}

	/// <summary>
	/// A locked slot: the empty root under a dimmer with only the buy button, enabled when the
	/// user's gems cover the setting cost_buy_slot, e.g. a cost of 50 with 49 gems leaves it
	/// disabled. dele replaces any earlier OnBtnClick.
	/// </summary>
	public void SetBuySlot(int index, MenuCell_Chef_OnTouch dele)
	{
		// Rows alternate backgrounds by index parity: even indices get ui_chefList_bl, odd ones
		// ui_chefList_bg.
		mBgImage.spriteName = ((index % 2 == 0) ? "ui_chefList_bl" : "ui_chefList_bg");
		mRootInfo.gameObject.SetActive(false);
		mRootEmpty.gameObject.SetActive(true);
		mDimmer.gameObject.SetActive(true);
		mBtnBuySlot.gameObject.SetActive(true);
		mBtnLocate.gameObject.SetActive(false);
		mBtnFire.gameObject.SetActive(false);
		mBtnGradeUp.gameObject.SetActive(false);
		int slotCost = GameDataManager.GetSetting("cost_buy_slot").v_int;
		mBtnBuySlot.transform.Find("Cost").GetComponent<UILabel>().text = slotCost.ToString();
		mBtnBuySlot.isEnabled = UserDataManager.instance.userEnc.Gem >= (ulong)slotCost;
		OnBtnClick = dele;
	}

	/// <summary>
	/// An empty slot: locate and fire stay visible but disabled, the match strip is gray, and
	/// OnBtnClick and the chef are left as they were.
	/// </summary>
	public void SetEmpty(int idx)
	{
		mBgImage.spriteName = ((idx % 2 == 0) ? "ui_chefList_bl" : "ui_chefList_bg");
		mRootInfo.gameObject.SetActive(false);
		mRootEmpty.gameObject.SetActive(true);
		mDimmer.gameObject.SetActive(false);
		mBtnBuySlot.gameObject.SetActive(false);
		mBtnLocate.gameObject.SetActive(true);
		mBtnFire.gameObject.SetActive(true);
		mBtnGradeUp.gameObject.SetActive(false);
		mBtnLocate.isEnabled = false;
		mBtnFire.isEnabled = false;
		mBgMatch.color = new Color(148f / 255f, 148f / 255f, 148f / 255f);
	}

	public void SetData(MsgUserChef userChef, MenuCell_Chef_OnTouch dele)
	{
		OnBtnClick = dele;
		mChef = userChef;
		MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);
		// Parity comes from the chef's place in user.chefs; a chef not in the list gives -1, and
		// -1 % 2 is -1 in C#, so it gets the odd background.
		int index = UserDataManager.instance.user.chefs.IndexOf(userChef);
		mBgImage.spriteName = ((index % 2 == 0) ? "ui_chefList_bl" : "ui_chefList_bg");
		mRootInfo.gameObject.SetActive(true);
		mRootEmpty.gameObject.SetActive(false);
		mDimmer.gameObject.SetActive(false);
		mBtnBuySlot.gameObject.SetActive(false);
		mBtnLocate.gameObject.SetActive(true);
		mBtnFire.gameObject.SetActive(true);
		mBtnLocate.isEnabled = true;
		mBtnFire.isEnabled = true;
		MsgChefGrade chefGradeByStar = GameDataManager.instance.GetChefGradeByStar(userChef.star);
		MsgPrice gradeUpCost = chefGradeByStar.cost_gradeUp;
		// Grade-up is shown only at the grade's max level and below 3 stars, and can be clicked at
		// max level when the grade's cost can be paid.
		mBtnGradeUp.isEnabled = userChef.lev == chefGradeByStar.max_lv && UserDataManager.instance.CanPay(gradeUpCost);
		mBtnGradeUp.gameObject.SetActive(userChef.lev == chefGradeByStar.max_lv && userChef.star < 3);
		mIcon.spriteName = chef.icon;
		// A Facebook friend chef shows the friend's name and photo, falling back to the chef
		// sprite set above when no photo is available.
		if (userChef.is_facebook_friend)
		{
			mIcon.gameObject.SetActive(false);
			mIconFB.gameObject.SetActive(true);
			MsgFacebookFriend facebookFriend = UserDataManager.instance.GetFacebookFriend(userChef.facebook_uid);
			Texture2D facebookPhoto = Utils.GetFacebookPhoto(facebookFriend);
			if (facebookPhoto != null)
			{
				mIcon.gameObject.SetActive(false);
				mIconFB.gameObject.SetActive(true);
				mIconFB.mainTexture = facebookPhoto;
			}
			else
			{
				mIcon.gameObject.SetActive(true);
				mIconFB.gameObject.SetActive(false);
			}
			mNameLabel.text = facebookFriend.name;
		}
		else
		{
			mIcon.gameObject.SetActive(true);
			mIconFB.gameObject.SetActive(false);
			mNameLabel.text = StringTable.Get(chef.name);
		}
		// A chef on a floor of a known region shows that floor, e.g. 3F, and a green match strip
		// when the store there sells the chef's food type; otherwise the strip is gray.
		if (userChef.floor > 0 && GameDataManager.instance.GetRegion(userChef.region) != null)
		{
			mFloorLabel.gameObject.SetActive(true);
			mFloorLabel.text = string.Format("{0}F", userChef.floor);
			MsgUserStore userStore = UserDataManager.instance.GetUserStore(userChef.floor, userChef.region);
			MsgStore store = GameDataManager.instance.GetStore(userStore.uid);
			if (store.type == chef.type)
			{
				mBgMatch.color = new Color(15f / 255f, 149f / 255f, 28f / 255f);
			}
			else
			{
				mBgMatch.color = new Color(148f / 255f, 148f / 255f, 148f / 255f);
			}
		}
		else
		{
			mFloorLabel.gameObject.SetActive(false);
			mBgMatch.color = new Color(148f / 255f, 148f / 255f, 148f / 255f);
		}
		// The skill text gets the value as a whole percent: skill_value 0.25 gives 25.
		mSkillDescLabel.text = string.Format(StringTable.Get(chef.skill_desc), Mathf.Floor(chef.skill_value * 100f));
		// Star counts outside 1 to 3 show the one-star sprite.
		switch (userChef.star)
		{
		case 1u:
			mStar.spriteName = "ui_star32_1";
			break;
		case 2u:
			mStar.spriteName = "ui_star32_2";
			break;
		case 3u:
			mStar.spriteName = "ui_star32_3";
			break;
		default:
			mStar.spriteName = "ui_star32_1";
			break;
		}
		mStar.MakePixelPerfect();
		// A type not listed here keeps whatever sprite the row showed before.
		switch (chef.type)
		{
		case FoodType.KOREAN:
			mTypeIcon.spriteName = "ui_icn_korea";
			break;
		case FoodType.AMERICAN:
			mTypeIcon.spriteName = "ui_icn_usa";
			break;
		case FoodType.JAPANESE:
			mTypeIcon.spriteName = "ui_icn_japan";
			break;
		case FoodType.ITALIAN:
			mTypeIcon.spriteName = "ui_icn_italy";
			break;
		case FoodType.CAFE:
			mTypeIcon.spriteName = "ui_icn_cafe";
			break;
		case FoodType.CHINESE:
			mTypeIcon.spriteName = "ui_icn_china";
			break;
		case FoodType.THAI:
			mTypeIcon.spriteName = "ui_icn_thai";
			break;
		case FoodType.FRENCH:
			mTypeIcon.spriteName = "ui_icn_fr";
			break;
		case FoodType.MEXICAN:
			mTypeIcon.spriteName = "ui_icn_mx";
			break;
		}
		ulong salesCount = userChef.sales_count;
		// The target is the sales count needed for the next level.
		ulong requiredSalesAmount = GameDataManager.instance.GetRequiredSalesAmount(userChef.lev + 1);
		if (chef.skillType == MsgChef.ChefSkill.CHEF_SKILL_REDUCE_SALES_REQUIRED_BY_LEV)
		{
			// CHEF_SKILL_REDUCE_SALES_REQUIRED_BY_LEV lowers the sales target by skill_value as a fraction, e.g. 1000 sales at
			// skill_value 0.2 becomes 800; the research multiplier is then applied on top.
			requiredSalesAmount = (ulong)Mathf.RoundToInt((float)requiredSalesAmount * (1f - chef.skill_value));
		}
		// The research factor scales the target last, e.g. 800 at 0.9 rounds to 720.
		requiredSalesAmount = (ulong)Mathf.RoundToInt((float)requiredSalesAmount * UserDataManager.instance.GetChefExpReduceByResearch());
		// Progress is the share of the target reached, e.g. 360 of 720 fills half the bar; the bar
		// hides once the target is met.
		float progress = (float)salesCount / (float)requiredSalesAmount;
		mProgressBar.fillAmount = progress;
		mProgressBar.gameObject.SetActive(salesCount < requiredSalesAmount);
		mProgressLabel.text = string.Format("Lv.{0}", userChef.lev);
		// At the grade's max level the bar is shown full, whatever the sales.
		if (userChef.lev == chefGradeByStar.max_lv)
		{
			mProgressBar.gameObject.SetActive(true);
			mProgressBar.fillAmount = 1f;
		}
		mStatPriceLabel.text = string.Format("+{0}%", userChef.stat_price);
		mStateGuestLabel.text = string.Format("+{0}%", userChef.stat_guest);
		// Each gauge segment stands for 20 stat points: stat_price 50 gives 2.5 segments.
		float priceGauge = (float)userChef.stat_price / 20f;
		float guestGauge = (float)userChef.stat_guest / 20f;
		Transform priceGaugeRoot = transform.Find("RootInfo/RootGaugePrice");
		Transform guestGaugeRoot = transform.Find("RootInfo/RootGaugeGuest");
		FillGauge(priceGaugeRoot, priceGauge);
		FillGauge(guestGaugeRoot, guestGauge);
	}

	/// <summary>
	/// Fills the child sprites in order: segment i is full when val reaches i + 1, else it holds
	/// the remainder. For val 2.5 and four segments the fills are 1, 1, 0.5, 0; a val past the
	/// segment count leaves all of them full.
	/// </summary>
	private void FillGauge(Transform parent, float val)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			UISprite segment = parent.GetChild(i).GetComponent<UISprite>();
			float fill = (i + 1 <= val) ? 1f : Mathf.Max(0f, val - i);
			segment.fillAmount = fill;
		}
	}

	/// <summary>
	/// Each handler forwards its button to OnBtnClick and does nothing when no callback is set.
	/// </summary>
	private void OnBtnBuySlot()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, ChefListBtn.BuySlot);
		}
	}

	private void OnBtnLevelUp()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, ChefListBtn.Levelup);
		}
	}

	private void OnBtnFire()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, ChefListBtn.Fire);
		}
	}

	private void OnBtnLocate()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, ChefListBtn.Locate);
		}
	}

	private void OnBtnGradeUp()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, ChefListBtn.GradeUp);
		}
	}
}
