/*
 * A row in a store-building list: Awake caches the row's child widgets and binds its two buttons,
 * then SetData fills the row for one food type and decides whether it can be built. SetData prices
 * the first upgrade level for the next floor up, checks the minimum floor and each prerequisite
 * store level against the player's data, and greys out the row with the unmet conditions listed.
 * Pressing the build button hands the stored type to the delegate given to SetData, so SetData
 * must run before any touch; the close button destroys the row.
 */
using UnityEngine;
using Melsanor.Util;
using Melsanor;
using Protocol;

public class Dialog_Build_ListItem : MonoBehaviour
{
    /// <summary>
    /// Callback that receives the food type of the row whose build button was pressed.
    /// </summary>
    public delegate void OnBuildTouch(Protocol.FoodType type);

    OnBuildTouch mDeleOnTouch;

    FoodType mType;

    UISprite mTypeIcon;
    UISprite mImage;
    UISprite mBgImage;
    UILabel mNameLabel;
    UILabel mCostLabel;
    UIButton mBtn;

    // Use this for initialization
    void Awake ()
    {
        // Relies on children named Type, Img, Bg, Name and Btn (with Cost and Txt beneath Btn); if
        // one is missing, Find returns null and GetComponent throws.
        mTypeIcon = transform.Find("Type").GetComponent<UISprite>();
        mImage = transform.Find("Img").GetComponent<UISprite>();
        mBgImage = transform.Find("Bg").GetComponent<UISprite>();
        mNameLabel = transform.Find("Name").GetComponent<UILabel>();
        mCostLabel = transform.Find("Btn/Cost").GetComponent<UILabel>();
        mBtn = transform.Find("Btn").GetComponent<UIButton>();

        UILabel btnTxt = transform.Find("Btn/Txt").GetComponent<UILabel>();
        btnTxt.text = StringTable.Get("str.btn.build");

        this.SetBtnHandler("BtnClose", "OnClose");
        this.SetBtnHandler("Btn", "OnTouch");
    }
	

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	
    }

    /// <summary>
    /// maxFloor is compared with the store's minimum floor, and floor maxFloor + 1 supplies the
    /// cost weight.
    /// </summary>
    public void SetData(Protocol.FoodType type, int maxFloor, OnBuildTouch dele)
    {
        mDeleOnTouch = dele;
        mType = type;

        string typeName = string.Empty;
        string imageN = string.Empty;
        string flag = string.Empty;
        // A type not listed here leaves the name, image and flag strings empty, so the sprites get
        // empty names.
        switch (type)
        {
            case FoodType.KOREAN:
                typeName = StringTable.Get("str.name.store.kr");
                imageN = "build_kr";
                flag = "ui_icn_korea";
                break;
            case FoodType.AMERICAN:
                typeName = StringTable.Get("str.name.store.us");
                imageN = "build_usa";
                flag = "ui_icn_usa";
                break;
            case FoodType.JAPANESE:
                typeName = StringTable.Get("str.name.store.jp");
                imageN = "build_jp";
                flag = "ui_icn_japan";
                break;
            case FoodType.ITALIAN:
                typeName = StringTable.Get("str.name.store.it");
                imageN = "build_it";
                flag = "ui_icn_italy";
                break;
            case FoodType.CAFE:
                typeName = StringTable.Get("str.name.store.cafe");
                imageN = "build_cafe";
                flag = "ui_icn_cafe";
                break;
            case FoodType.CHINESE:
                typeName = StringTable.Get("str.name.store.ch");
                imageN = "build_chn";
                flag = "ui_icn_china";
                break;
            case FoodType.THAI:
                typeName = StringTable.Get("str.name.store.th");
                imageN = "build_thai";
                flag = "ui_icn_thai";
                break;
            case FoodType.FRENCH:
                typeName = StringTable.Get("str.name.store.fr");
                imageN = "build_fr";
                flag = "ui_icn_fr";
                break;
            case FoodType.MEXICAN:
                typeName = StringTable.Get("str.name.store.mx");
                imageN = "build_mx";
                flag = "ui_icn_mx";
                break;
        }

        // For maxFloor 3 this reads floor 4's info.
        MsgFloor floorInfo = GameDataManager.instance.GetFloorInfo((uint)(maxFloor + 1));
        MsgStore store = GameDataManager.instance.GetStoreByType(type);


        MsgPrice unitPrice = new Protocol.MsgPrice();
        unitPrice.type = PriceType.PRICE_GOLD;
        // Base cost is the first upgrade entry's gold price scaled by the research reduction and
        // truncated to ulong, e.g. 1000 * 0.9 gives 900.
        unitPrice.price = (ulong)(store.upgrade_list[0].cost.price * Melsanor.UserDataManager.instance.GetBuildCostReduceByResearch());
        unitPrice.price_upper = 0;

        // The floor weight enters as a factor of 1 + weight_build_cost, e.g. 1.5 for a weight of
        // 0.5.
        MsgPrice price = Utils.GetPriceConverted(unitPrice, 1.0f + floorInfo.weight_build_cost);

        bool canPay = Melsanor.UserDataManager.instance.CanPay(price);
        Transform rootCon = transform.Find("RootCondition");
        bool isPassCond = true;
        bool canByFloor = maxFloor >= store.min_floor;
        if (store.min_floor > 0)
        {
            // Child 0 is kept for the minimum-floor line when one applies, and the loop below
            // skips it.
            Transform floorCondition = rootCon.GetChild(0);
            floorCondition.gameObject.SetActive(true);
            floorCondition.GetComponent<UILabel>().text = string.Format(StringTable.Get("str.msg.min.floor"), store.min_floor);
            floorCondition.GetComponent<UILabel>().color = canByFloor ? new Color(1.0f, 1.0f, 1.0f) : new Color(1.0f, 0.0f, 0.0f);
        }

        // cnt walks build_condition separately from i because child 0 may be skipped; with a
        // minimum floor, three children and one condition, child 1 shows condition 0 and child 2
        // is hidden.
        int cnt = 0;
        for (int i = 0; i < rootCon.childCount; i++)
        {
            if (i == 0 && store.min_floor > 0)
                continue;

            Transform con = rootCon.GetChild(i);
            if (cnt < store.build_condition.Count)
            {
                MsgUidAndLevel ul = store.build_condition[cnt];
                MsgStore s = GameDataManager.instance.GetStore(ul.uid);
                con.GetComponent<UILabel>().text = string.Format("Lv{0} {1}",ul.lev,StringTable.Get(s.upgrade_list[0].name));
                con.gameObject.SetActive(true);

                bool isPass = false;

                // A store the player does not own counts as an unmet condition.
                MsgUserStore userStore = Melsanor.UserDataManager.instance.GetUserStoreByUid(s.uid);
                if(userStore!=null)
                {
                    isPass = (userStore.lev >= ul.lev);
                }
                con.GetComponent<UILabel>().color = isPass ? new Color(1.0f, 1.0f, 1.0f) : new Color(1.0f, 0.0f, 0.0f);
                if (!isPass)
                {
                    isPassCond = false;
                }
            }
            else
            {
                con.gameObject.SetActive(false);
            }
            cnt++;
        }

        // Dim and the condition list appear only when a floor or store requirement fails; lacking
        // gold alone does not show them.
        transform.Find("Dim").gameObject.SetActive((!isPassCond || !canByFloor));
        rootCon.gameObject.SetActive((!isPassCond || !canByFloor));
        // Background colour alternates by whether the enum value is even or odd.
        mBgImage.color = (int)type % 2 == 0 ? new Color(170f / 255f, 201f / 255f, 207f / 255f) : new Color(244/255f,218/255f,174/255f);
        mImage.spriteName = imageN;
        mTypeIcon.spriteName = flag;
        mNameLabel.text = StringTable.Get(store.upgrade_list[0].name);
        // The upper-gold format is used only when the price spills into price_upper.
        mCostLabel.text = (price.price_upper > 0)?Utils.ConvertToStringWithUpperGold(price):Utils.ConvertToStringWithComma(price.price, 4, true);
        // Building needs the cost to be affordable and every condition to pass.
        mBtn.isEnabled = (canPay && isPassCond && canByFloor);

    }

    void OnTouch()
    {
        // Throws if SetData has not supplied a delegate.
        mDeleOnTouch(mType);
    }

    void OnClose()
    {
        Destroy(this.gameObject);
    }
}
