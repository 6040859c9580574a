/*
 * Lets the player choose a gold salary offer for a chef with a slider between the chef's minimum
 * and maximum cost. The dialog shows the offer, the hire chance and whether the player can afford
 * it. SetChef must run before Start, because Start's first CheckProb reads the cost bounds that
 * SetChef builds. On confirm it rolls success, shows a progress animation, and when that animation
 * ends it passes the chef, offer and result to OnConfirm and destroys itself. While a tutorial is
 * showing, the buttons are locked and the negotiation always succeeds.
 */
using UnityEngine;
using System;
using Protocol;
using Melsanor;

public class Dialog_Nego : MonoBehaviour
{
	public delegate void DialogNegoDelegate(MsgUserChef userChef, MsgPrice offer, bool isSucc);

	/// <summary>
	/// Invoked at most once, from the progress animation callback, and skipped if no handler is
	/// set.
	/// </summary>
	public DialogNegoDelegate OnConfirm;

	private MsgUserChef mUserChef			= null;
	/// <summary>
	/// Cost bounds are split into two gold units, price_upper and price; SetChef creates them and
	/// CheckProb reads them.
	/// </summary>
	private MsgPrice minCost				= null;
	private MsgPrice maxCost				= null;
	/// <summary>
	/// Created on the first CheckProb and then updated in place, so the same instance goes to
	/// OnConfirm.
	/// </summary>
	private MsgPrice mOffer					= null;
	private GameUI mGameUI					= null;
	private UIButton mBtnOK					= null;
	private UIButton mBtnCancel				= null;
	private Transform mRootProgress			= null;
	private bool mIsLevelup					= false;
	/// <summary>
	/// Set by the roll in OnBtnConfirm and read later by the animation-end callback.
	/// </summary>
	private bool mIsSucc					= false;
	private UILabel mProbLabel				= null;
	private UILabel mAmountLabel			= null;
	private UILabel mNotEnoughGoldLabel		= null;
	private UISlider mSlider				= null;
	private UISprite mSliderBar				= null;
	private UISprite mSliderCircle			= null;
	private UISprite mSliderThumb			= null;

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		mBtnOK = transform.Find("BtnOK").GetComponent<UIButton>();
		mBtnCancel = transform.Find("BtnClose").GetComponent<UIButton>();
		mRootProgress = transform.Find("RootProgress");
		// The progress root stays hidden until confirm; while it is visible, Update ignores
		// Escape.
		mRootProgress.gameObject.SetActive(false);
		mBtnOK.isEnabled = false;
		
		// Stacks this panel above open dialogs; Update compares this depth with the maximum so
		// that Escape closes only the topmost dialog.
		gameObject.GetComponent<UIPanel>().depth = mGameUI.GetDialogDepth(transform);
		mRootProgress.Find("ProgessLabel").GetComponent<UILabel>().text = StringTable.Get("str.negotiating");
		mProbLabel = transform.Find("ProbLabel").GetComponent<UILabel>();
		mAmountLabel = transform.Find("OfferAmountLabel").GetComponent<UILabel>();
		mNotEnoughGoldLabel = transform.Find("NotEnoughGold").GetComponent<UILabel>();
		mNotEnoughGoldLabel.text = StringTable.Get("str.not.enough.gold");
		mSlider = transform.Find("Slider").GetComponent<UISlider>();
		mSliderBar = transform.Find("Slider/Gauge").GetComponent<UISprite>();
		mSliderCircle = transform.Find("Slider/Circle").GetComponent<UISprite>();
		mSliderThumb = transform.Find("Slider/Thumb").GetComponent<UISprite>();

		this.SetBtnHandler("BtnOK", "OnBtnConfirm");
		this.SetBtnHandler("BtnClose", "OnBtnClose");
		EventDelegate.Add(mSlider.onChange, new EventDelegate(this, "OnSliderChange"));

		// In the slide-to-max tutorial step both buttons are locked and the arrow points at the
		// slider; CheckProb unlocks OK only when the slider is full.
		if (mGameUI.isTutorialShowing() == true && mGameUI.GetTutorialStep() == TUTORIAL_STEP.SLIDE_TO_MAX)
		{
			mBtnCancel.isEnabled = false;
			mBtnOK.isEnabled = false;
			mGameUI.SetTutorialArrowPos(mSlider.transform.position);
		}

		// Fills the labels for the slider's starting value.
		CheckProb(mSlider.value);
	}

	// Update is called once per frame
	void Update ()
	{
		// Escape acts like the close button only when no negotiation is running, this dialog is
		// topmost and no tutorial is showing.
		if (mRootProgress.gameObject.activeSelf == false &&
		    Input.GetKeyDown(KeyCode.Escape) == true &&
		    mGameUI != null &&
		    gameObject.GetComponent<UIPanel>().depth == mGameUI.GetMaxDialogDepth() &&
		    mGameUI.isTutorialShowing() == false)
		{
			OnBtnClose();
		}
	}

	public void SetChef(MsgUserChef userChef, bool isLevelup)
	{
		mUserChef = userChef;
		mIsLevelup = isLevelup;

		MsgChef chef = GameDataManager.instance.GetChef(mUserChef.uid);
		MsgUserChef hiredChef = UserDataManager.instance.GetUserChefByUid(chef.uid);

		minCost = new MsgPrice();
		minCost.type = PriceType.PRICE_GOLD;
		minCost.price = userChef.cost_min;
		minCost.price_upper = userChef.cost_min_upper;

		maxCost = new MsgPrice();
		maxCost.type = PriceType.PRICE_GOLD;
		maxCost.price = userChef.cost_max;
		maxCost.price_upper = userChef.cost_max_upper;

		// A food type with no case here leaves the icon sprite unchanged.
		UISprite sprType = transform.Find("TypeIcon").GetComponent<UISprite>();
		switch (chef.type)
		{
		case FoodType.KOREAN:
			sprType.spriteName = "ui_icn_korea";
			break;
		case FoodType.AMERICAN:
			sprType.spriteName = "ui_icn_usa";
			break;
		case FoodType.JAPANESE:
			sprType.spriteName = "ui_icn_japan";
			break;
		case FoodType.ITALIAN:
			sprType.spriteName = "ui_icn_italy";
			break;
		case FoodType.CAFE:
			sprType.spriteName = "ui_icn_cafe";
			break;
		case FoodType.CHINESE:
			sprType.spriteName = "ui_icn_china";
			break;
		case FoodType.THAI:
			sprType.spriteName = "ui_icn_thai";
			break;
		case FoodType.FRENCH:
			sprType.spriteName = "ui_icn_fr";
			break;
		case FoodType.MEXICAN:
			sprType.spriteName = "ui_icn_mx";
			break;
		default:
			break;
		}

		UISprite sprStar = transform.Find("Star").GetComponent<UISprite>();
		// Star counts outside 1 to 3 keep the sprite it already has.
		switch (userChef.star)
		{
		case 1:
			sprStar.spriteName = "ui_star32_1";
			break;
		case 2:
			sprStar.spriteName = "ui_star32_2";
			break;
		case 3:
			sprStar.spriteName = "ui_star32_3";
			break;
		default:
			break;
		}

		sprStar.MakePixelPerfect();

		string chefName = string.Empty;
		UITexture texFB = transform.Find("FBImage").GetComponent<UITexture>();
		UISprite sprChef = transform.Find("ChefImage").GetComponent<UISprite>();

		// Facebook-friend chefs show the friend's name and photo, and fall back to the chef sprite
		// when no photo is returned.
		if (userChef.is_facebook_friend == true)
		{
			MsgFacebookFriend facebookFriend = UserDataManager.instance.GetFacebookFriend(userChef.facebook_uid);
			chefName = facebookFriend.name;

			Texture2D photo = Utils.GetFacebookPhoto(facebookFriend);

			if (photo != null)
			{
				texFB.gameObject.SetActive(true);
				sprChef.gameObject.SetActive(false);
				texFB.mainTexture = photo;
			}
			else
			{
				texFB.gameObject.SetActive(false);
				sprChef.gameObject.SetActive(true);
			}
		}
		else
		{
			chefName = StringTable.Get(chef.name);
			texFB.gameObject.SetActive(false);
			sprChef.gameObject.SetActive(true);
		}

		sprChef.spriteName = chef.icon;

		transform.Find("Name").GetComponent<UILabel>().text = string.Format("{0}", chefName, hiredChef == null ? 1 : hiredChef.lev);
		transform.Find("Salary").GetComponent<UILabel>().text = StringTable.Get("str.salary.want");
		transform.Find("NegoAmount").GetComponent<UILabel>().text = StringTable.Get("str.salary.offer");
		// Amounts with a nonzero upper part use the upper-gold format; otherwise the lower amount
		// is shown with commas.
		string min = minCost.price_upper > 0 ? Utils.ConvertToStringWithUpperGold(minCost) : Utils.ConvertToStringWithComma(minCost.price, 4);
		string max = maxCost.price_upper > 0 ? Utils.ConvertToStringWithUpperGold(maxCost) : Utils.ConvertToStringWithComma(maxCost.price, 4);
		transform.Find("SalaryRange").GetComponent<UILabel>().text = string.Format("{0}~{1}", min, max);
		// The skill value is a fraction shown as a whole percent, so 0.15 becomes 15.
		transform.Find("SkillDesc").GetComponent<UILabel>().text = string.Format(StringTable.Get(chef.skill_desc), Mathf.FloorToInt(chef.skill_value * 100f));
		transform.Find("TitlePrice").GetComponent<UILabel>().text = StringTable.Get("str.stat.price");
		transform.Find("TitleGuest").GetComponent<UILabel>().text = StringTable.Get("str.stat.guest");
		transform.Find("StatPrice").GetComponent<UILabel>().text = string.Format("+{0}%", userChef.stat_price);
		transform.Find("StatGuest").GetComponent<UILabel>().text = string.Format("+{0}%", userChef.stat_guest);

		// Each gauge cell stands for 20 stat points, so a stat of 30 gives 1.5 cells.
		float valPrice = (float)userChef.stat_price / 20f;
		float valGuest = (float)userChef.stat_guest / 20f;

		Transform parentPrice = transform.Find("RootGaugePrice");
		Transform parentGuest = transform.Find("RootGaugeGuest");

		FillGauge(parentPrice, valPrice);
		FillGauge(parentGuest, valGuest);
	}

	/// <summary>
	/// Cell i is full when val is at least i+1; otherwise it is filled by val-i, clamped at zero.
	/// With val 1.5 and three cells the fills are 1, 0.5 and 0, and values past the cell count just
	/// fill every cell.
	/// </summary>
	void FillGauge(Transform parent, float val)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			UISprite gauge = parent.GetChild(i).GetComponent<UISprite>();

			float fill = 0f;

			if (i + 1 <= val)
			{
				fill = 1f;
			}
			else
			{
				fill = Mathf.Max(0f, val - i);
			}

			gauge.fillAmount = fill;
		}
	}

	void OnSliderChange()
	{
		CheckProb(mSlider.value);
	}

	/// <summary>
	/// Recomputes the offer, affordability, thumb sprite and labels from the slider position.
	/// </summary>
	void CheckProb(float sliderValue)
	{
		if (mOffer == null)
		{
			mOffer = new MsgPrice();
			mOffer.type = PriceType.PRICE_GOLD;
			mOffer.price = 0;
			mOffer.price_upper = 0;
		}

		// Puts each bound into one number in upper units: the upper part plus the lower part
		// divided by the conversion threshold.
		double begin = (double)minCost.price_upper + (minCost.price / (double)Constants.GoldUnitConvertThreshold);
		double end = (double)maxCost.price_upper + (maxCost.price / (double)Constants.GoldUnitConvertThreshold);
		// Linear interpolation from the minimum at slider 0 to the maximum at 1; for bounds of 1
		// and 3 upper units, slider 0.5 gives 2.0.
		double response = (begin + (end - begin) * sliderValue);

		// The integer part becomes price_upper, and the remaining fraction scaled by the threshold
		// becomes price.
		mOffer.price_upper = (ulong)Mathf.FloorToInt((float)response);
		mOffer.price = (ulong)((response - (double)mOffer.price_upper) * Constants.GoldUnitConvertThreshold);

		// The shown chance rises from 10% at slider 0 to 100% at slider 1 and leaves out the
		// passive-skill bonus that OnBtnConfirm applies.
		float prob = 0.1f + 0.9f * sliderValue;

		// A running tutorial skips the affordability check, so the offer never shows as too
		// expensive.
		if (UserDataManager.instance.CanPay(mOffer) == true ||
		    mGameUI.isTutorialShowing() == true)
		{
			mNotEnoughGoldLabel.gameObject.SetActive(false);
			mSliderBar.color = new Color(15f / 255f, 149f / 255f, 28f / 255f);
			mSliderCircle.color = new Color(15f / 255f, 149f / 255f, 28f / 255f);
			mBtnOK.isEnabled = true;
		}
		else
		{
			mNotEnoughGoldLabel.gameObject.SetActive(true);
			mSliderBar.color = new Color(1f, 0f, 0f);
			mSliderCircle.color = new Color(1f, 0f, 0f);
			mBtnOK.isEnabled = false;
		}

		// Thumb sprite tiers: exactly 0.1, then [0.1, 0.4), [0.4, 0.7), [0.7, 1) and 1 or more.
		// For example, slider 0.5 gives 0.55, which picks the third sprite.
		if (prob == 0.1f)
		{
			mSliderThumb.spriteName = "bttn_slider_1";
		}
		else if (prob >= 0.1f && prob < 0.4f)
		{
			mSliderThumb.spriteName = "bttn_slider_2";
		}
		else if (prob >= 0.4f && prob < 0.7f)
		{
			mSliderThumb.spriteName = "bttn_slider_3";
		}
		else if (prob >= 0.7f && prob < 1f)
		{
			mSliderThumb.spriteName = "bttn_slider_4";
		}
		else
		{
			mSliderThumb.spriteName = "bttn_slider_5";
		}

		mAmountLabel.text = mOffer.price_upper > 0 ? Utils.ConvertToStringWithUpperGold(mOffer) : Utils.ConvertToStringWithComma(mOffer.price, 4);
		// The percent is truncated, so 0.55 shows as 55.
		mProbLabel.text = string.Format(StringTable.Get("str.format.hire.prob"), (int)(prob * 100f));

		// Overrides the button states set above: in the tutorial both stay locked until the slider
		// is full, then OK unlocks and the tutorial moves to the confirm step.
		if (mGameUI.isTutorialShowing() == true)
		{
			mBtnOK.isEnabled = false;
			mBtnCancel.isEnabled = false;

			if (prob == 1f)
			{
				mBtnOK.isEnabled = true;
				mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_NEGOTIATE_CONFIRM);
				mGameUI.SetTutorialArrowPos(mBtnOK.transform.position);
			}
		}
	}

	/// <summary>
	/// Closes without calling OnConfirm.
	/// </summary>
	void OnBtnClose()
	{
		SoundManager.instance.PlayFx(FX.Button);
		GameObject.Destroy(this.gameObject);
	}

	void OnBtnConfirm()
	{
		// Locks both buttons so the roll and animation cannot be started again or cut short.
		mBtnOK.isEnabled = false;
		mBtnCancel.isEnabled = false;
		SoundManager.instance.PlayFx(FX.Button);

		float prob = 0.1f + 0.9f * mSlider.value;
		// The bonus multiplies the chance; a product of 1 or more always succeeds, because the
		// random value never exceeds 1.
		prob *= UserDataManager.instance.GetHireProbBonusByPassiveSkill();

		mIsSucc = UnityEngine.Random.Range(0f, 1f) <= prob;

		// The tutorial forces success whatever the roll gave.
		if (mGameUI.isTutorialShowing() == true)
		{
			mIsSucc = true;
			mGameUI.StartTutorialStep(TUTORIAL_STEP.WAIT_FOR_NEGO_RESULT);
		}

		ShowProgressEffect();
	}

	void ShowProgressEffect()
	{
		mRootProgress.gameObject.SetActive(true);
		// The callback is attached before StartAnim so it is in place when the animation finishes;
		// it reports the result and then removes the dialog.
		mRootProgress.GetComponent<Fx_NegoProgress>().OnAnimationEnd = () =>
		{
			if (OnConfirm != null)
			{
				OnConfirm(mUserChef, mOffer, mIsSucc);
			}

			GameObject.Destroy(this.gameObject);
		};
		mRootProgress.GetComponent<Fx_NegoProgress>().StartAnim(mIsSucc);
	}
}
