/*
 * Shows one research row with an icon, a title, a bonus description and a category label, all
 * derived from the research's bonus type. The button is enabled only while the player has no saved
 * entry for this research; after that it shows the completed text. A touch forwards the stored
 * research to the callback from SetData.
 */
using UnityEngine;
using Melsanor;

public class MenuCell_Research : MonoBehaviour {

    public delegate void MenuCell_Research_OnTouch(Protocol.MsgResearch m);
    MenuCell_Research_OnTouch mDeleOnTouch;

    Protocol.MsgResearch mResearch;

    UISprite mBgImage;
    UISprite mIcon;
    UISprite mTypeIcon;
    UILabel mTitleLabel;
    UILabel mDescLabel;
    UIButton mBtn;

    void Awake()
    {
        mBgImage    = transform.Find("Bg").GetComponent<UISprite>();
        mIcon       = transform.Find("Icon").GetComponent<UISprite>();
        mTypeIcon   = transform.Find("Type").GetComponent<UISprite>();
        mTitleLabel = transform.Find("Title").GetComponent<UILabel>();
        mDescLabel  = transform.Find("Desc").GetComponent<UILabel>();
        mBtn        = transform.Find("Btn").GetComponent<UIButton>();
        this.SetBtnHandler("Btn", "OnTouch");
    }

    void Start () {
	
	}
	
	void Update () {
	}

    /// <summary>
    /// idx only chooses the alternating background color, even or odd.
    /// </summary>
    public void SetData( Protocol.MsgResearch research, int idx, MenuCell_Research_OnTouch dele )
    {
        mDeleOnTouch = dele;
        mResearch = research;

        mIcon.spriteName = research.icon;
        mTitleLabel.text = StringTable.Get(research.title);

        string strId = string.Empty;
        switch (research.bonusType)
        {
            case Protocol.MsgResearch.BonusType.Price:
                strId = "str.research.reward.price";
                break;
            case Protocol.MsgResearch.BonusType.Critical:
                strId = "str.research.reward.critical";
                break;
            case Protocol.MsgResearch.BonusType.BuildCost:
                strId = "str.research.reward.build";
                break;
            case Protocol.MsgResearch.BonusType.UpgradeCost:
                strId = "str.research.reward.exp";
                break;
        }
        // The bonus is stored as a fraction and shown multiplied by 100, so 0.05 is formatted as
        // about 5. A bonus type not in the switch leaves the string id empty.
        mDescLabel.text = string.Format(StringTable.Get(strId), research.bonusValue * 100f);
        
        mBgImage.color = (idx%2 == 0 ) ? new Color(0.66666667f, 0.78823529f, 0.81176471f) : new Color(0.95686275f, 0.85490197f, 0.68235296f);
        string typeIconName = string.Empty;
        switch (research.bonusType)
        {
            case Protocol.MsgResearch.BonusType.Price:
                typeIconName = "ui_label_price";
                break;
            case Protocol.MsgResearch.BonusType.Critical:
                typeIconName = "ui_label_critical";
                break;
            case Protocol.MsgResearch.BonusType.BuildCost:
                typeIconName = "ui_label_build";
                break;
            case Protocol.MsgResearch.BonusType.UpgradeCost:
                typeIconName = "ui_label_upgrade";
                break;
        }
        mTypeIcon.spriteName = typeIconName;

        // A saved user entry means the research is already done.
        bool isResearched = (Melsanor.UserDataManager.instance.GetUserResearchByUid(research.uid) != null);
        mBtn.isEnabled = !isResearched;
        // The label is looked up here on each call rather than cached in Awake.
        transform.Find("Btn/Txt").GetComponent<UILabel>().text = (!isResearched) ? StringTable.Get("str.btn.research") : StringTable.Get("str.btn.quest.complete");
    }

    void OnTouch()
    {
        if(mDeleOnTouch != null)
        {
            mDeleOnTouch(mResearch);
        }
    }
}
