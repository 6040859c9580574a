/*
 * Shows one food-category icon button and reports its category to a callback when clicked. SetData
 * stores the category and the callback and picks a sprite name for the listed categories. It
 * assigns that sprite to every button state, so the icon looks the same in normal, hover, pressed
 * and disabled states.
 */
using UnityEngine;

public class MenuCell_FoodType : MonoBehaviour {

    public delegate void MenuCell_FoodType_OnTouch(Protocol.FoodType type);
    MenuCell_FoodType_OnTouch mDeleOnTouch;

    Protocol.FoodType mType;
    UIButton mIcon;

    void Awake()
    {
        mIcon = transform.Find("Icon").GetComponent<UIButton>();
        // The string must match the name of the OnClick method below.
        this.SetBtnHandler("Icon", "OnClick");
    }

    void Start () {
	
	}
	
	void Update () {
	}

    public void SetData( Protocol.FoodType type, MenuCell_FoodType_OnTouch dele )
    {
        mType = type;
        mDeleOnTouch = dele;

        // A type missing from the switch leaves this as string.Empty.
        string iconPath= string.Empty;
        
        switch (type)
        {
            case Protocol.FoodType.KOREAN:
                iconPath = "ui_icn_korea";
                break;
            case Protocol.FoodType.MEXICAN:
                iconPath = "ui_icn_mx";
                break;
            case Protocol.FoodType.CAFE:
                iconPath = "ui_icn_cafe";
                break;
            case Protocol.FoodType.FRENCH:
                iconPath = "ui_icn_fr";
                break;
            case Protocol.FoodType.CHINESE:
                iconPath = "ui_icn_china";
                break;
            case Protocol.FoodType.JAPANESE:
                iconPath = "ui_icn_japan";
                break;
            case Protocol.FoodType.ITALIAN:
                iconPath = "ui_icn_italy";
                break;
            case Protocol.FoodType.THAI:
                iconPath = "ui_icn_thai";
                break;
            case Protocol.FoodType.AMERICAN:
                iconPath = "ui_icn_usa";
                break;
        }
        mIcon.normalSprite = iconPath;
        mIcon.hoverSprite = iconPath;
        mIcon.pressedSprite = iconPath;
        mIcon.disabledSprite = iconPath;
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
