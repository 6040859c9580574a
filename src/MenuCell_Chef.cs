/// <summary>
/// A list cell with three states: a purchasable slot, an empty slot, or a filled chef with stats.
/// Each setter turns every button on or off so that a reused cell shows no leftover state.
/// </summary>
public class MenuCell_Chef : global::UnityEngine.MonoBehaviour
{
	public delegate void MenuCell_Chef_OnTouch(global::Protocol.MsgUserChef c, global::Melsanor.ChefListBtn btn);

	public delegate void MenuCell_Chef_OnLeveupNegoFinish(global::Protocol.MsgUserChef c);

	public global::MenuCell_Chef.MenuCell_Chef_OnTouch OnBtnClick;

	public global::MenuCell_Chef.MenuCell_Chef_OnLeveupNegoFinish OnLevelupNegoFinish;

	private global::Protocol.MsgUserChef mChef;

	private global::UISprite mBgImage;

	private global::UISprite mIcon;

	private global::UITexture mIconFB;

	private global::UISprite mStar;

	private global::UISprite mTypeIcon;

	private global::UISprite mBgMatch;

	private global::UISprite mProgressBar;

	private global::UILabel mNameLabel;

	private global::UILabel mSkillDescLabel;

	private global::UILabel mProgressLabel;

	private global::UILabel mStatPriceLabel;

	private global::UILabel mStateGuestLabel;

	private global::UILabel mFloorLabel;

	private global::UnityEngine.Transform mRootInfo;

	private global::UnityEngine.Transform mRootEmpty;

	private global::UnityEngine.Transform mDimmer;

	private global::UIButton mBtnLocate;

	private global::UIButton mBtnFire;

	private global::UIButton mBtnBuySlot;

	private global::UIButton mBtnGradeUp;

	private void Awake()
	{
		mBgImage = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("Bg")).GetComponent<global::UISprite>();
		mIcon = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/Icon")).GetComponent<global::UISprite>();
		mIconFB = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/IconFB")).GetComponent<global::UITexture>();
		mStar = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/Star")).GetComponent<global::UISprite>();
		mBgMatch = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("BgMatch")).GetComponent<global::UISprite>();
		mTypeIcon = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/IconType")).GetComponent<global::UISprite>();
		mProgressBar = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/Progress")).GetComponent<global::UISprite>();
		mNameLabel = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/Name")).GetComponent<global::UILabel>();
		mSkillDescLabel = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/SkillDesc")).GetComponent<global::UILabel>();
		mProgressLabel = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/ProressTxt")).GetComponent<global::UILabel>();
		mStatPriceLabel = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/StatPrice")).GetComponent<global::UILabel>();
		mStateGuestLabel = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/StatGuest")).GetComponent<global::UILabel>();
		mFloorLabel = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/Floor")).GetComponent<global::UILabel>();
		mRootInfo = ((global::UnityEngine.Component)this).transform.Find("RootInfo");
		mRootEmpty = ((global::UnityEngine.Component)this).transform.Find("RootEmpty");
		mDimmer = ((global::UnityEngine.Component)this).transform.Find("Dim");
		mBtnLocate = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("BtnLocate")).GetComponent<global::UIButton>();
		mBtnFire = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("BtnFire")).GetComponent<global::UIButton>();
		mBtnBuySlot = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("BtnBuySlot")).GetComponent<global::UIButton>();
		mBtnGradeUp = ((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("BtnGradeUp")).GetComponent<global::UIButton>();
		this.SetBtnHandler("BtnFire", "OnBtnFire");
		this.SetBtnHandler("BtnLocate", "OnBtnLocate");
		this.SetBtnHandler("BtnBuySlot", "OnBtnBuySlot");
		this.SetBtnHandler("BtnGradeUp", "OnBtnGradeUp");
	}

	private void Start()
	{
		base.useGUILayout = false;
		((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("BtnFire/Txt")).GetComponent<global::UILabel>().text = global::Melsanor.StringTable.Get("str.fire");
		((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("BtnLocate/Txt")).GetComponent<global::UILabel>().text = global::Melsanor.StringTable.Get("str.locate");
		((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootEmpty/EmptyTxt")).GetComponent<global::UILabel>().text = global::Melsanor.StringTable.Get("str.empty");
		((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("BtnBuySlot/Txt")).GetComponent<global::UILabel>().text = global::Melsanor.StringTable.Get("str.buy.slot");
		((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/TitlePrice")).GetComponent<global::UILabel>().text = global::Melsanor.StringTable.Get("str.stat.price");
		((global::UnityEngine.Component)((global::UnityEngine.Component)this).transform.Find("RootInfo/TitleGuest")).GetComponent<global::UILabel>().text = global::Melsanor.StringTable.Get("str.stat.guest");
	}

	private void Update()
	{
	}

	public void SetBuySlot(int index, global::MenuCell_Chef.MenuCell_Chef_OnTouch dele)
	{
		mBgImage.spriteName = ((index % 2 == 0) ? "ui_chefList_bl" : "ui_chefList_bg");
		((global::UnityEngine.Component)mRootInfo).gameObject.SetActive(false);
		((global::UnityEngine.Component)mRootEmpty).gameObject.SetActive(true);
		((global::UnityEngine.Component)mDimmer).gameObject.SetActive(true);
		((global::UnityEngine.Component)mBtnBuySlot).gameObject.SetActive(true);
		((global::UnityEngine.Component)mBtnLocate).gameObject.SetActive(false);
		((global::UnityEngine.Component)mBtnFire).gameObject.SetActive(false);
		((global::UnityEngine.Component)mBtnGradeUp).gameObject.SetActive(false);
		int v_int = global::GameDataManager.GetSetting("cost_buy_slot").v_int;
		((global::UnityEngine.Component)((global::UnityEngine.Component)mBtnBuySlot).transform.Find("Cost")).GetComponent<global::UILabel>().text = v_int.ToString();
		// The buy button is enabled only when gems cover the configured slot cost; the int cost is
		// widened for comparison with the unsigned gem count.
		mBtnBuySlot.isEnabled = global::Melsanor.UserDataManager.instance.userEnc.Gem >= (ulong)(long)v_int;
		// OnBtnClick is set without mChef, so BuySlot reports whatever chef this cell last held,
		// or null.
		OnBtnClick = dele;
	}

	public void SetEmpty(int idx)
	{
		mBgImage.spriteName = ((idx % 2 == 0) ? "ui_chefList_bl" : "ui_chefList_bg");
		((global::UnityEngine.Component)mRootInfo).gameObject.SetActive(false);
		((global::UnityEngine.Component)mRootEmpty).gameObject.SetActive(true);
		((global::UnityEngine.Component)mDimmer).gameObject.SetActive(false);
		((global::UnityEngine.Component)mBtnBuySlot).gameObject.SetActive(false);
		((global::UnityEngine.Component)mBtnLocate).gameObject.SetActive(true);
		((global::UnityEngine.Component)mBtnFire).gameObject.SetActive(true);
		((global::UnityEngine.Component)mBtnGradeUp).gameObject.SetActive(false);
		// An empty slot shows the locate and fire buttons but keeps them disabled.
		mBtnLocate.isEnabled = false;
		mBtnFire.isEnabled = false;
		mBgMatch.color = new global::UnityEngine.Color(148f / 255f, 148f / 255f, 148f / 255f);
	}

	public void SetData(global::Protocol.MsgUserChef userChef, global::MenuCell_Chef.MenuCell_Chef_OnTouch dele)
	{
		OnBtnClick = dele;
		mChef = userChef;
		global::Protocol.MsgChef chef = global::GameDataManager.instance.GetChef(userChef.uid);
		// Alternating backgrounds depend on the chef's position in the user's chef list, so the
		// cell's order must match that list.
		int index = global::Melsanor.UserDataManager.instance.user.chefs.IndexOf(userChef);
		mBgImage.spriteName = ((index % 2 == 0) ? "ui_chefList_bl" : "ui_chefList_bg");
		((global::UnityEngine.Component)mRootInfo).gameObject.SetActive(true);
		((global::UnityEngine.Component)mRootEmpty).gameObject.SetActive(false);
		((global::UnityEngine.Component)mDimmer).gameObject.SetActive(false);
		((global::UnityEngine.Component)mBtnBuySlot).gameObject.SetActive(false);
		((global::UnityEngine.Component)mBtnLocate).gameObject.SetActive(true);
		((global::UnityEngine.Component)mBtnFire).gameObject.SetActive(true);
		mBtnLocate.isEnabled = true;
		mBtnFire.isEnabled = true;
		global::Protocol.MsgChefGrade chefGradeByStar = global::GameDataManager.instance.GetChefGradeByStar(userChef.star);
		global::Protocol.MsgPrice cost_gradeUp = chefGradeByStar.cost_gradeUp;
		// Grade-up is clickable only at max level for this star and when the cost can be paid; it
		// is shown only at max level below three stars, so at three stars it stays hidden even
		// when it would be enabled.
		mBtnGradeUp.isEnabled = userChef.lev == chefGradeByStar.max_lv && global::Melsanor.UserDataManager.instance.CanPay(cost_gradeUp);
		((global::UnityEngine.Component)mBtnGradeUp).gameObject.SetActive(userChef.lev == chefGradeByStar.max_lv && userChef.star < 3);
		mIcon.spriteName = chef.icon;
		if (userChef.is_facebook_friend)
		{
			((global::UnityEngine.Component)mIcon).gameObject.SetActive(false);
			((global::UnityEngine.Component)mIconFB).gameObject.SetActive(true);
			global::Protocol.MsgFacebookFriend facebookFriend = global::Melsanor.UserDataManager.instance.GetFacebookFriend(userChef.facebook_uid);
			global::UnityEngine.Texture2D facebookPhoto = global::Utils.GetFacebookPhoto(facebookFriend);
			// Without a loaded photo the cell falls back to the regular chef sprite, but the name
			// still comes from the friend record.
			if (facebookPhoto != null)
			{
				((global::UnityEngine.Component)mIcon).gameObject.SetActive(false);
				((global::UnityEngine.Component)mIconFB).gameObject.SetActive(true);
				mIconFB.mainTexture = facebookPhoto;
			}
			else
			{
				((global::UnityEngine.Component)mIcon).gameObject.SetActive(true);
				((global::UnityEngine.Component)mIconFB).gameObject.SetActive(false);
			}
			mNameLabel.text = facebookFriend.name;
		}
		else
		{
			((global::UnityEngine.Component)mIcon).gameObject.SetActive(true);
			((global::UnityEngine.Component)mIconFB).gameObject.SetActive(false);
			mNameLabel.text = global::Melsanor.StringTable.Get(chef.name);
		}
		// The floor label and match colour need both a placed chef and a known region; otherwise
		// the background stays grey.
		if (userChef.floor > 0 && global::GameDataManager.instance.GetRegion(userChef.region) != null)
		{
			((global::UnityEngine.Component)mFloorLabel).gameObject.SetActive(true);
			mFloorLabel.text = string.Format("{0}F", userChef.floor);
			global::Protocol.MsgUserStore userStore = global::Melsanor.UserDataManager.instance.GetUserStore(userChef.floor, userChef.region);
			global::Protocol.MsgStore store = global::GameDataManager.instance.GetStore(userStore.uid);
			// A green background marks a chef whose food type matches the store on that floor;
			// grey means no match.
			if (store.type == chef.type)
			{
				mBgMatch.color = new global::UnityEngine.Color(15f / 255f, 149f / 255f, 28f / 255f);
			}
			else
			{
				mBgMatch.color = new global::UnityEngine.Color(148f / 255f, 148f / 255f, 148f / 255f);
			}
		}
		else
		{
			((global::UnityEngine.Component)mFloorLabel).gameObject.SetActive(false);
			mBgMatch.color = new global::UnityEngine.Color(148f / 255f, 148f / 255f, 148f / 255f);
		}
		// skill_value is a fraction, shown as a whole percent, e.g. 0.155 shows as 15.
		mSkillDescLabel.text = string.Format(global::Melsanor.StringTable.Get(chef.skill_desc), global::UnityEngine.Mathf.Floor(chef.skill_value * 100f));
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
		// Any star outside 1 to 3 falls back to the one-star sprite.
		default:
			mStar.spriteName = "ui_star32_1";
			break;
		}
		mStar.MakePixelPerfect();
		// A food type not listed here keeps whatever icon the cell showed before, since cells are
		// filled again with new data.
		switch (chef.type)
		{
		case global::Protocol.FoodType.KOREAN:
			mTypeIcon.spriteName = "ui_icn_korea";
			break;
		case global::Protocol.FoodType.AMERICAN:
			mTypeIcon.spriteName = "ui_icn_usa";
			break;
		case global::Protocol.FoodType.JAPANESE:
			mTypeIcon.spriteName = "ui_icn_japan";
			break;
		case global::Protocol.FoodType.ITALIAN:
			mTypeIcon.spriteName = "ui_icn_italy";
			break;
		case global::Protocol.FoodType.CAFE:
			mTypeIcon.spriteName = "ui_icn_cafe";
			break;
		case global::Protocol.FoodType.CHINESE:
			mTypeIcon.spriteName = "ui_icn_china";
			break;
		case global::Protocol.FoodType.THAI:
			mTypeIcon.spriteName = "ui_icn_thai";
			break;
		case global::Protocol.FoodType.FRENCH:
			mTypeIcon.spriteName = "ui_icn_fr";
			break;
		case global::Protocol.FoodType.MEXICAN:
			mTypeIcon.spriteName = "ui_icn_mx";
			break;
		}
		ulong sales_count = userChef.sales_count;
		ulong requiredSalesAmount = global::GameDataManager.instance.GetRequiredSalesAmount(userChef.lev + 1);
		if (chef.skillType == global::Protocol.MsgChef.ChefSkill.CHEF_SKILL_REDUCE_SALES_REQUIRED_BY_LEV)
		{
			// CHEF_SKILL_REDUCE_SALES_REQUIRED_BY_LEV lowers the sales target by skill_value as a fraction, e.g. 1000 sales at
			// skill_value 0.2 becomes 800; the research multiplier is then applied on top.
			requiredSalesAmount = (ulong)global::UnityEngine.Mathf.RoundToInt((float)requiredSalesAmount * (1f - chef.skill_value));
		}
		requiredSalesAmount = (ulong)global::UnityEngine.Mathf.RoundToInt((float)requiredSalesAmount * global::Melsanor.UserDataManager.instance.GetChefExpReduceByResearch());
		// If both reductions round the target down to zero, this divides by zero and gives
		// Infinity or NaN for the fill amount.
		float num = (float)sales_count / (float)requiredSalesAmount;
		mProgressBar.fillAmount = num;
		((global::UnityEngine.Component)mProgressBar).gameObject.SetActive(sales_count < requiredSalesAmount);
		mProgressLabel.text = string.Format("Lv.{0}", userChef.lev);
		// At max level for the current star grade the bar is forced visible and full, whatever the
		// sales ratio says.
		if (userChef.lev == chefGradeByStar.max_lv)
		{
			((global::UnityEngine.Component)mProgressBar).gameObject.SetActive(true);
			mProgressBar.fillAmount = 1f;
		}
		mStatPriceLabel.text = string.Format("+{0}%", userChef.stat_price);
		mStateGuestLabel.text = string.Format("+{0}%", userChef.stat_guest);
		// Stats are scaled so that each 20 percent fills one gauge segment, e.g. stat_price 50
		// gives 2.5, which is two full segments and one half segment.
		float val = (float)userChef.stat_price / 20f;
		float val2 = (float)userChef.stat_guest / 20f;
		global::UnityEngine.Transform parent = ((global::UnityEngine.Component)this).transform.Find("RootInfo/RootGaugePrice");
		global::UnityEngine.Transform parent2 = ((global::UnityEngine.Component)this).transform.Find("RootInfo/RootGaugeGuest");
		FillGauge(parent, val);
		FillGauge(parent2, val2);
	}

	private void FillGauge(global::UnityEngine.Transform parent, float val)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			global::UISprite component = ((global::UnityEngine.Component)parent.GetChild(i)).GetComponent<global::UISprite>();
			float num = 0f;
			// Segment i is full when val reaches i+1, otherwise it holds the leftover fraction
			// clamped at zero; with val 2.5 the fills are 1, 1, 0.5, 0, 0.
			num = ((!((float)(i + 1) <= val)) ? global::UnityEngine.Mathf.Max(0f, val - (float)i) : 1f);
			component.fillAmount = num;
		}
	}

	private void OnBtnBuySlot()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, global::Melsanor.ChefListBtn.BuySlot);
		}
	}

	private void OnBtnLevelUp()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, global::Melsanor.ChefListBtn.Levelup);
		}
	}

	private void OnBtnFire()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, global::Melsanor.ChefListBtn.Fire);
		}
	}

	private void OnBtnLocate()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, global::Melsanor.ChefListBtn.Locate);
		}
	}

	private void OnBtnGradeUp()
	{
		if (OnBtnClick != null)
		{
			OnBtnClick(mChef, global::Melsanor.ChefListBtn.GradeUp);
		}
	}
}
