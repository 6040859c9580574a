/*
 * Shows a purchase dialog for one region and reports the player's choice through OnBuyRegion.
 * Start attaches the panel to the UI Root's GameUI, sets the panel depth, labels both buttons and
 * wires them to OnBuy and OnQuickBuy. SetRegion must be called with the region to show. It fills
 * the title, both prices and two condition lines, and it enables each button according to the
 * player's progress and funds. Both handlers pass the stored region to the callback, with quickBuy
 * false for the normal buy and true for the quick buy.
 */
using UnityEngine;

public class Dialog_BuyRegion : MonoBehaviour
{
	public delegate void DialogDelegate(Protocol.MsgRegion region, bool quickBuy);
	/// <summary>
	/// Called by both buttons. If it is null, clicks do nothing.
	/// </summary>
	public DialogDelegate OnBuyRegion;
	private GameUI mGameUI = null;
	private Protocol.MsgRegion mRegion;
	// Use this for initialization
	void Awake () {

	}
	void Start () {
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		gameObject.GetComponent<UIPanel>().depth = mGameUI.GetDialogDepth(transform); 
		Utils.SetLabelText(transform, "BtnQuick/Txt", "str.btn.buy.quick");
		Utils.SetLabelText(transform, "BtnBuy/Txt", "str.btn.buy.region");
		this.SetBtnHandler("BtnBuy", "OnBuy");
		this.SetBtnHandler("BtnQuick", "OnQuickBuy");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void SetRegion(Protocol.MsgRegion region){
		mRegion = region;
		// If game data has no entry for the required region, the dialog destroys itself and
		// returns before any label or button is set.
		Protocol.MsgRegion reqReg = GameDataManager.instance.GetRegion(region.required_region.uid);
		if(reqReg == null){
			GameObject.Destroy(gameObject);
			return;
		}
		transform.Find("Title").GetComponent<UILabel>().text = Melsanor.StringTable.Get(region.title);
		transform.Find("BtnBuy/Cost").GetComponent<UILabel>().text = region.cost.price.ToString();
		transform.Find("BtnQuick/Cost").GetComponent<UILabel>().text = region.cost_quick.price.ToString();
		GameScene gs = GameObject.Find("MainGameObject").GetComponent<GameScene>();
		string recStr = string.Format(Melsanor.StringTable.Get("str.msg.region.condition1"),Melsanor.StringTable.Get(reqReg.title),region.required_region.amount);
		string revStr = string.Format(Melsanor.StringTable.Get("str.msg.region.condition2"),Utils.ConvertToStringWithComma(region.required_revenue, 4, true));
		// The store condition holds only if the user owns the required region and has at least
		// required_region.amount stores there. For example, an amount of 3 with 2 stores fails.
		bool hasRequiredStores = Melsanor.UserDataManager.instance.GetUserRegionByUid(reqReg.uid) != null && Melsanor.UserDataManager.instance.GetStoreCountAtRegion(reqReg) >= region.required_region.amount;
		bool hasRequiredRevenue =  Utils.CalcualteRevenuePerSec(Melsanor.UserDataManager.instance.user) >= region.required_revenue;
		// NGUI colour markup paints each unmet condition red, so the player can see which
		// requirement blocks the normal buy.
		if(!hasRequiredStores){
			recStr = string.Format("[ff0000]{0}[-]",recStr);
		}
		if(!hasRequiredRevenue){
			revStr = string.Format("[ff0000]{0}[-]",revStr);
		}
		transform.Find("Msg").GetComponent<UILabel>().text = string.Format("{0}\n{1}",recStr,revStr);
		UIButton btn = transform.Find("BtnBuy").GetComponent<UIButton>();
		UIButton btnQuick = transform.Find("BtnQuick").GetComponent<UIButton>();
		// The normal buy needs both conditions and enough to pay cost. The quick buy below checks
		// only that cost_quick can be paid, so it can skip the conditions.
		btn.isEnabled = hasRequiredStores && hasRequiredRevenue && Melsanor.UserDataManager.instance.CanPay(region.cost);
		btnQuick.isEnabled = Melsanor.UserDataManager.instance.CanPay(region.cost_quick);
	}
	void OnBuy(){
		if(OnBuyRegion != null){
			OnBuyRegion(mRegion,false);
		}
	}
	void OnQuickBuy(){
		if(OnBuyRegion != null){
			OnBuyRegion(mRegion,true);
		}
	}
}
