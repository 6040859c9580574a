/*
 * Shows the result of a successful chef level-up, rolls the chef's stat gains and applies them to
 * the user's chef record. Awake looks up GameUI, sets the title and disables the OK button until
 * SetChef has filled the dialog. SetChef draws random stat points, shows each value before and
 * after the gain, then adds the gains, resets sales_count, raises the level and saves the user.
 * Pressing OK, or Escape while this dialog is the topmost one, runs OnConfirm. OnConfirm plays a
 * sound, reports true through OnDissMiss and destroys the dialog.
 */
using UnityEngine;

public class Dialog_Levelup_Success : MonoBehaviour {
	public delegate void DialogDelegate(bool confirmed);
	public DialogDelegate OnDissMiss;
	private GameUI mGameUI = null;
	private UIButton mBtnOK;
	private Protocol.MsgUserChef mUserChef;
	void Awake () {
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		transform.Find("Title").GetComponent<UILabel>().text = Melsanor.StringTable.Get("str.level.up.succ");
		
		mBtnOK = transform.Find("BtnOK").GetComponent<UIButton>();
		// Enabled again as the last display step of SetChef.
		mBtnOK.isEnabled = false;
		this.SetBtnHandler(mBtnOK.transform,"OnConfirm");
	}
	
	// Use this for initialization
	void Start () {
		SoundManager.instance.PlayFx(Melsanor.FX.Chef_Succ,false);
	}
	
	// Update is called once per frame
	void Update () {
		// Escape confirms only when this dialog is topmost and no tutorial is showing.
		if(Input.GetKeyDown(KeyCode.Escape) && mGameUI != null && gameObject.GetComponent<UIPanel>().depth == mGameUI.GetMaxDialogDepth() && !mGameUI.isTutorialShowing()){
			OnConfirm();
		}
	}
	
	public void SetChef(Protocol.MsgUserChef userChef){
		mUserChef = userChef;
		Protocol.MsgChef chef = GameDataManager.instance.GetChef(mUserChef.uid);
		Protocol.MsgChefGrade chefGrade = GameDataManager.instance.GetChefGradeByStar(userChef.star);
		Protocol.MsgChefStat chefStat = GameDataManager.instance.GetChefStat(chef.stat_type);
		uint incPrice = 0;
		uint incSpeed = 0;
		uint incGuest = 0;
		float incTypeBonus = chefGrade.type_bonus_inc;
		UISprite defaultChefImg = transform.Find("ChefImage").GetComponent<UISprite>();
		
		// Each of the grade's stat_inc points goes to one stat. A roll below prob_stat_price gives
		// price, a roll below prob_stat_price plus prob_stat_guest gives guest, and any other roll
		// gives speed. With price 0.3 and guest 0.5, rolls of 0.2, 0.6 and 0.9 give price, guest
		// and speed.
		for(int i=0;i<chefGrade.stat_inc;i++){
			float rndVal = Random.Range(0.0f,1.0f);
			if(rndVal < chefStat.prob_stat_price){
				incPrice++;
			}else if(rndVal >= chefStat.prob_stat_price && rndVal < chefStat.prob_stat_price + chefStat.prob_stat_guest){
				incGuest++;
			}else{
				incSpeed++;
			}
		}
		
		UILabel userChefName = transform.Find("Name").GetComponent<UILabel>();
		
		if(userChef.is_facebook_friend){
			Protocol.MsgFacebookFriend ff = Melsanor.UserDataManager.instance.GetFacebookFriend(userChef.facebook_uid);
			userChefName.text = ff.name;
		}else{
			userChefName.text = Melsanor.StringTable.Get(chef.name);
		}
		
		UITexture userChefFBImage = transform.Find("FBImage").GetComponent<UITexture>();
		// A Facebook friend chef shows the friend's photo when one is available. Otherwise the
		// default chef sprite is shown.
		if(userChef.is_facebook_friend){
			Protocol.MsgFacebookFriend ff = Melsanor.UserDataManager.instance.GetFacebookFriend(userChef.facebook_uid);
			userChefName.text = ff.name;
			Texture2D userPhoto = Utils.GetFacebookPhoto(ff);
			if(userPhoto != null){
				userChefFBImage.gameObject.SetActive(true);
				defaultChefImg.gameObject.SetActive(false);
				userChefFBImage.mainTexture = userPhoto;
			}else{
				userChefFBImage.gameObject.SetActive(false);
				defaultChefImg.gameObject.SetActive(true);
			}
			
		}else{
			userChefName.text = Melsanor.StringTable.Get(chef.name);
			userChefFBImage.gameObject.SetActive(false);
			defaultChefImg.gameObject.SetActive(true);
		}
		defaultChefImg.spriteName = chef.icon;
		
		// The labels use the stats and level from before the gains. The gains are applied only
		// after display, so each label shows the old value going to the new one.
		transform.Find("Level").GetComponent<UILabel>().text = string.Format("[000000]Lv.{0} [FB0004]-> [0F951C]Lv.{1}",userChef.lev,userChef.lev + 1);
		// An arrow and the new value appear only when the stat gained points. Speed gains are
		// applied but not shown.
		if(incPrice > 0 ){
			transform.Find("StatPrice").GetComponent<UILabel>().text = string.Format("[000000]+{0}% [FB0004]-> [-][0F951C]+{1}%[-]",userChef.stat_price,userChef.stat_price + incPrice);
		}else{
			transform.Find("StatPrice").GetComponent<UILabel>().text = string.Format("[000000]+{0}%",userChef.stat_price);
		}
		if(incGuest > 0 ){
			transform.Find("StatGuest").GetComponent<UILabel>().text = string.Format("[000000]+{0}% [FB0004]-> [-][0F951C]+{1}%[-]",userChef.stat_guest,userChef.stat_guest + incGuest);
		}else{
			transform.Find("StatGuest").GetComponent<UILabel>().text = string.Format("[000000]+{0}%",userChef.stat_guest);
		}
		// Type bonus is shown as floored whole percent. For example, 0.25 plus an increase of 0.25
		// shows 25 going to 50.
		transform.Find("StatTypeBonus").GetComponent<UILabel>().text = string.Format(Melsanor.StringTable.Get("str.type.bonus.inc"),Mathf.FloorToInt(userChef.stat_type_bonus * 100),Mathf.FloorToInt((userChef.stat_type_bonus + incTypeBonus) * 100));
		
		transform.Find("TitlePrice").GetComponent<UILabel>().text = Melsanor.StringTable.Get("str.stat.price");
		transform.Find("TitleGuest").GetComponent<UILabel>().text = Melsanor.StringTable.Get("str.stat.guest");
		
		UISprite typeIcon = transform.Find("TypeIcon").GetComponent<UISprite>();
		switch(chef.type){
		case Protocol.FoodType.KOREAN:		typeIcon.spriteName = "ui_icn_korea";break;
		case Protocol.FoodType.AMERICAN:		typeIcon.spriteName = "ui_icn_usa";break;
		case Protocol.FoodType.JAPANESE:		typeIcon.spriteName = "ui_icn_japan";break;
		case Protocol.FoodType.ITALIAN:		typeIcon.spriteName = "ui_icn_italy";break;
		case Protocol.FoodType.CAFE:		typeIcon.spriteName = "ui_icn_cafe";break;
		case Protocol.FoodType.CHINESE:		typeIcon.spriteName = "ui_icn_china";break;
		case Protocol.FoodType.THAI:		typeIcon.spriteName = "ui_icn_thai";break;
		case Protocol.FoodType.FRENCH:		typeIcon.spriteName = "ui_icn_fr";break;
		case Protocol.FoodType.MEXICAN:		typeIcon.spriteName = "ui_icn_mx";break;
		default:break;
		}
		
		UISprite userChefStar = transform.Find("Star").GetComponent<UISprite>();
		
		// Only stars 1 to 3 set a sprite. Any other value leaves the sprite as it was.
		switch(userChef.star){
		case 1: userChefStar.spriteName = "ui_star32_1";break;
		case 2: userChefStar.spriteName = "ui_star32_2";break;
		case 3: userChefStar.spriteName = "ui_star32_3";break;
		default: break;
		}
		userChefStar.MakePixelPerfect();
		
		mBtnOK.isEnabled = true;
		mUserChef.stat_price += incPrice;
		mUserChef.stat_speed += incSpeed;
		mUserChef.stat_guest += incGuest;
		mUserChef.stat_type_bonus += incTypeBonus;
		
		// A level-up starts the sales count for the next level at zero.
		mUserChef.sales_count = 0;
		mUserChef.lev += 1;
		// Each gauge segment stands for 20 stat points. A stat_price of 50 gives 2.5 segments.
		float valPrice = (float)mUserChef.stat_price / 20f;
		float valGuest = (float)mUserChef.stat_guest / 20f;
		Transform tfGaugePrice = transform.Find("RootGaugePrice");
		Transform tfGaugeGuest = transform.Find("RootGaugeGuest");
		FillGauge(tfGaugePrice,valPrice);
		FillGauge(tfGaugeGuest,valGuest);
		// Persists the user data after the chef record has been changed.
		Melsanor.UserDataManager.instance.SaveUser();
	}
	
	/// <summary>
	/// Child i is full when i+1 is at most val. Otherwise it is filled by val minus i, floored at
	/// 0. With val 2.5 and four children, the fills are 1, 1, 0.5 and 0.
	/// </summary>
	private void FillGauge(Transform parent,float val){
		for(int i=0;i<parent.childCount;i++){
			UISprite gauge = parent.GetChild(i).GetComponent<UISprite>();
			float fill = 0.0f;
			if(i+1 <= val){
				fill = 1.0f;
			}else{
				fill = Mathf.Max(0.0f,val - i);
			}
			gauge.fillAmount = fill;
		}
	}
	
	/// <summary>
	/// The callback runs before Destroy, so listeners see the confirmation while the dialog still
	/// exists.
	/// </summary>
	void OnConfirm(){
		SoundManager.instance.PlayFx(Melsanor.FX.Button,false);
		if(OnDissMiss != null)
			OnDissMiss(true);
		Destroy(gameObject);
	}
}
