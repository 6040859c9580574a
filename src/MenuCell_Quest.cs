/*
 * Shows one quest row and sets its button's text, colors, sprites and enabled state from the
 * quest's completion and reward type. For nickname rewards the button can be enabled to show or
 * equip the nickname. For other rewards it only reports completion and stays disabled. Touches
 * pass the stored quest to the callback that SetData supplied.
 */
using UnityEngine;
using Melsanor;

public class MenuCell_Quest : MonoBehaviour {

    public delegate void MenuCell_Quest_OnTouch(Protocol.MsgQuest m);
    MenuCell_Quest_OnTouch mDeleOnTouch;

    Protocol.MsgQuest mQuest;

    UISprite mBgImage;
    UISprite mIcon;
    UILabel mTitleLabel;
    UILabel mDescLabel;
    UIButton mBtn;

    void Awake()
    {
        mBgImage = transform.Find("Bg").GetComponent<UISprite>();
        mIcon = transform.Find("Icon").GetComponent<UISprite>();
        mTitleLabel = transform.Find("Title").GetComponent<UILabel>();
        mDescLabel = transform.Find("Desc").GetComponent<UILabel>();
        mBtn = transform.Find("Btn").GetComponent<UIButton>();
        this.SetBtnHandler("Btn", "OnTouch");
    }

    void Start () {
	
	}
	
	void Update () {
	}

    /// <summary>
    /// Each call resets the button sprites first, because the completed-quest branch replaces them
    /// and the same cell may be filled again.
    /// </summary>
    public void SetData(Protocol.MsgQuest quest, MenuCell_Quest_OnTouch dele)
    {
        mDeleOnTouch = dele;
        mQuest = quest;

        mIcon.spriteName = quest.icon;
        mTitleLabel.text = StringTable.Get(quest.title);
        mDescLabel.text = StringTable.Get(quest.desc);

        // The background alternates by the quest's position in the global quest list. An index of
        // 0 gets the first color; a quest not in the list gets -1, and since -1 % 2 is -1 in C#,
        // it gets the second color.
        int idx = GameDataManager.instance.quests.IndexOf(quest);
        mBgImage.color = (idx%2 == 0 ) ? new Color(0.66666667f, 0.78823529f, 0.81176471f) : new Color(0.95686275f, 0.85490197f, 0.68235296f);

        bool isBtnEnabled = false;
        mBtn.normalSprite = "bttn_plc";
        mBtn.hoverSprite = "bttn_plc";
        mBtn.pressedSprite = "bttn_push";
        mBtn.disabledSprite = "bttn_plc";

        UILabel txt = mBtn.transform.Find("Txt").GetComponent<UILabel>();

        if( quest.reward_type == Protocol.MsgQuest.RewardType.NICK_NAME )
        {
            if (QuestManager.instance.IsQuestComplete(quest) == true)
            {
                Protocol.MsgNickName nickname = GameDataManager.instance.GetNickname(quest.reward_uid);
                // The nickname already in use still gets an enabled button, labeled as in use.
                if (UserDataManager.instance.user.selected_nickname == nickname.uid)
                {
                    isBtnEnabled = true;
                    txt.text = StringTable.Get("str.btn.nickname.using");

                    mBtn.defaultColor = new Color(0.9647058823529412f, 0.5529411764705883f, 0.14901960784313725f);
                    mBtn.hover = new Color(0.9647058823529412f, 0.5529411764705883f, 0.14901960784313725f);
                    mBtn.pressed = new Color(0.9647058823529412f, 0.5529411764705883f, 0.14901960784313725f);
                    mBtn.disabledColor = new Color(0.9647058823529412f, 0.5529411764705883f, 0.14901960784313725f);
                }
                else
                {
                    // If the player does not have the nickname, the button stays disabled and
                    // keeps whatever text and colors it had before.
                    bool canEaquip = UserDataManager.instance.HasNickName(nickname.uid);
                    if (canEaquip == true)
                    {
                        isBtnEnabled = true;
                        txt.text = StringTable.Get("str.btn.nickname.use");

                        mBtn.defaultColor = new Color(0.08627451f, 0.67058825f, 0.8627451f);
                        mBtn.hover = new Color(0.08627451f, 0.67058825f, 0.8627451f);
                        mBtn.pressed = new Color(0.08627451f, 0.67058825f, 0.8627451f);
                        mBtn.disabledColor = new Color(0.08627451f, 0.67058825f, 0.8627451f);
                    }
                }
            }
            else
            {
                isBtnEnabled = false;
                txt.text = StringTable.Get("str.btn.quest.not.complete");

                mBtn.defaultColor = new Color(0.39215686274509803f, 0.39215686274509803f, 0.39215686274509803f);
                mBtn.hover = new Color(0.39215686274509803f, 0.39215686274509803f, 0.39215686274509803f);
                mBtn.pressed = new Color(0.39215686274509803f, 0.39215686274509803f, 0.39215686274509803f);
                mBtn.disabledColor = new Color(0.39215686274509803f, 0.39215686274509803f, 0.39215686274509803f);
            }
        }
        else
        {
            // For non-nickname rewards both branches leave the button disabled; only the label,
            // sprites and colors differ.
            if( QuestManager.instance.IsQuestComplete(quest) )
            {
                isBtnEnabled = false;
                txt.text = StringTable.Get("str.btn.quest.complete");

                mBtn.normalSprite = "ui_rect_rnd10";
                mBtn.hoverSprite = "ui_rect_rnd10";
                mBtn.pressedSprite = "ui_rect_rnd10";
                mBtn.disabledSprite = "ui_rect_rnd10";

                mBtn.defaultColor = new Color(0.5607843137254902f, 0.792156862745098f, 0.11764705882352941f);
                mBtn.hover = new Color(0.5607843137254902f, 0.792156862745098f, 0.11764705882352941f);
                mBtn.pressed = new Color(0.5607843137254902f, 0.792156862745098f, 0.11764705882352941f);
                mBtn.disabledColor = new Color(0.5607843137254902f, 0.792156862745098f, 0.11764705882352941f);
            }
            else
            {
                isBtnEnabled = false;
                txt.text = StringTable.Get("str.btn.quest.not.complete");

                mBtn.defaultColor = new Color(0.39215686274509803f, 0.39215686274509803f, 0.39215686274509803f);
                mBtn.hover = new Color(0.39215686274509803f, 0.39215686274509803f, 0.39215686274509803f);
                mBtn.pressed = new Color(0.39215686274509803f, 0.39215686274509803f, 0.39215686274509803f);
                mBtn.disabledColor = new Color(0.39215686274509803f, 0.39215686274509803f, 0.39215686274509803f);
            }
        }

        mBtn.isEnabled = isBtnEnabled;
    }

    void OnTouch()
    {
        // Uses the quest stored by the last SetData call.
        mDeleOnTouch(mQuest);
    }
}
