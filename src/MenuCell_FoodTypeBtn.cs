/*
 * Renders one category tab built from a background button and a separate icon sprite, and reports
 * the tab's category to a callback when clicked. SetData picks the icon for the category and
 * orders the icon and background by depth. SetSelected swaps the background sprite; the caller can
 * pass the current selection to each tab so that only tabs of that category appear highlighted.
 */
using UnityEngine;

public class MenuCell_FoodTypeBtn : MonoBehaviour {

    public delegate void MenuCell_FoodTypeBtn_OnTouch(Protocol.FoodType type);
    MenuCell_FoodTypeBtn_OnTouch mDeleOnTouch;

    Protocol.FoodType mType;
    UIButton mBtn;

    void Awake()
    {
        mBtn = transform.Find("Bg").GetComponent<UIButton>();
        this.SetBtnHandler("Bg", "OnClick");
    }

    void Start () {
	
	}
	
	void Update () {
	}

    /// <summary>
    /// depth is the icon's drawing depth; the background goes one lower so the icon always draws on
    /// top of it.
    /// </summary>
    public void SetData( Protocol.FoodType type, int depth, MenuCell_FoodTypeBtn_OnTouch dele )
    {
        mType = type;
        mDeleOnTouch = dele;

        // The icon is looked up on each call rather than cached in Awake.
        UISprite icon = transform.Find("Icon").GetComponent<UISprite>();
        string spriteName = string.Empty;
        switch( type )
        {
            case Protocol.FoodType.KOREAN:
                spriteName = "ui_icn_korea_2";
                break;
            case Protocol.FoodType.MEXICAN:
                spriteName = "ui_icn_mx_2";
                break;
            case Protocol.FoodType.CAFE:
                spriteName = "ui_icn_cafe_2";
                break;
            case Protocol.FoodType.FRENCH:
                spriteName = "ui_icn_fr_2";
                break;
            case Protocol.FoodType.CHINESE:
                spriteName = "ui_icn_china_2";
                break;
            case Protocol.FoodType.JAPANESE:
                spriteName = "ui_icn_japan_2";
                break;
            case Protocol.FoodType.ITALIAN:
                spriteName = "ui_icn_italy_2";
                break;
            case Protocol.FoodType.THAI:
                spriteName = "ui_icn_thai_2";
                break;
            case Protocol.FoodType.AMERICAN:
                spriteName = "ui_icn_usa_2";
                break;
        }
        icon.spriteName = spriteName;

        icon.GetComponent<UIWidget>().depth = depth;
        mBtn.GetComponent<UIWidget>().depth = depth-1;
    }

    /// <summary>
    /// Compares against the type given to SetData, so SetData must run first. A matching tab gets
    /// the alternate background sprite.
    /// </summary>
    public void SetSelected( Protocol.FoodType type )
    {
        if( mType == type )
        {
            mBtn.normalSprite = "ui_bttn_category2";
            mBtn.pressedSprite = "ui_bttn_category2";
        }
        else
        {
            mBtn.normalSprite = "ui_bttn_category";
            mBtn.pressedSprite = "ui_bttn_category";
        }
        // Resizes the background to the swapped sprite, since the two sprites may differ in size.
        mBtn.GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// Does nothing until SetData has supplied a callback.
    /// </summary>
    void OnClick()
    {
        if (mDeleOnTouch != null)
        {
            mDeleOnTouch(mType);
        }
    }
}
