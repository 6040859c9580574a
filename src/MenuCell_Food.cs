/*
 * Fills one food row of a list from a static food record and the player's saved progress for that
 * food, then forwards touches on the row's button to a callback. Awake caches the row's child
 * widgets by hierarchy path. SetData must run before any touch, because it stores both the food
 * and the callback. SetData picks one of two layouts: a locked row when the player has no saved
 * entry for the food, or an owned row that shows the current level and the cost of the next one.
 * The currency icon and the button's enabled state are applied last, on top of either layout.
 */
using UnityEngine;
using Melsanor;
using Protocol;

public class MenuCell_Food : MonoBehaviour {

    public delegate void MenuCell_Food_OnTouch(MsgFood m);
    MenuCell_Food_OnTouch mDeleOnTouch;

    MsgFood mFood;

    UISprite mIcon;
    UILabel mTitleLabel;
    UILabel mDescLabel;
    UILabel mPriceLabel;
    UILabel mLevelLabel;
    UILabel mUpgradeCostLabel;

    UILabel mConditionLabel;
    UILabel mButtonTxt;
    UIButton mButton;

    Transform mRootGauge;

    UISprite mBgImage;
    UISprite mLockImage;
    Melsanor.STATE mState;

    /// <summary>
    /// Each lookup depends on the prefab's child paths; if a path is missing, Find returns null and
    /// GetComponent throws.
    /// </summary>
    void Awake()
    {

        mIcon = transform.Find("RootInfo/Icon").GetComponent<UISprite>();
        mTitleLabel = transform.Find("RootInfo/Title").GetComponent<UILabel>();
        mDescLabel = transform.Find("RootInfo/Desc").GetComponent<UILabel>();
        mPriceLabel = transform.Find("RootInfo/Price").GetComponent<UILabel>();
        mLevelLabel = transform.Find("RootInfo/Level").GetComponent<UILabel>();
        mUpgradeCostLabel = transform.Find("RootInfo/Btn/UpgradePrice").GetComponent<UILabel>();

        mConditionLabel = transform.Find("RootInfo/Condition").GetComponent<UILabel>();
        mButtonTxt = transform.Find("RootInfo/Btn/Txt").GetComponent<UILabel>();

        mBgImage = transform.Find("RootInfo/Bg").GetComponent<UISprite>();
        mDimmer = transform.Find("RootInfo/RootLock/Dim").GetComponent<UISprite>();
        mLockImage = transform.Find("RootInfo/RootLock/Lock").GetComponent<UISprite>();

        mButton     = transform.Find("RootInfo/Btn").GetComponent<UIButton>();

        mRootGauge  = transform.Find("RootInfo/RootLevel");
        // The string must match the name of the handler method below.
        this.SetBtnHandler("RootInfo/Btn", "OnTouch");
    }

    void Start () {
        // Turns off Unity's OnGUI layout pass for this component.
        useGUILayout = false;
    }

    void Update () {
	}

    //---------------
    // 初期化
    //---------------
    UISprite mDimmer;
    /// <summary>
    /// The index chooses the alternating background: an even index such as 0 gets the first sprite
    /// and an odd index such as 1 gets the second. Index 0 is also always drawn as locked.
    /// </summary>
    public void SetData(MsgFood food, int index, MenuCell_Food_OnTouch dele)
    {
        mDeleOnTouch = dele;
        mFood = food;

        mBgImage.spriteName = ((index%2 == 0) ? "ui_cntns_bg_bl" : "ui_cntns_bg_bg" );

        mButtonTxt.text = StringTable.Get("str.btn.food.levelup");

        // A null result means the player does not own this food yet, and the locked layout is used
        // below.
        MsgUserFood uf = UserDataManager.instance.GetUserFoodByUid(food.uid);
        // The shown level and the upgrade-list index default to 1 for an unowned food, while the
        // gauge below uses 0.
        uint userLev = 1;
        if( uf != null )
        {
            userLev = uf.lev;
        }

        int ownedLevel = (uf == null)? 0 : (int)uf.lev;
        // Expects at least ten gauge children. A segment is shown when its 1-based position is at
        // or below the owned level, so level 3 lights segments 0 to 2 and an unowned food lights
        // none.
        for( int idx = 0; idx < 10; ++idx )
        {
            UISprite segment = mRootGauge.GetChild( idx ).GetComponent<UISprite>();
            segment.gameObject.SetActive( ( idx+1 <= ownedLevel ) );
        }

        bool hasCost = false;
        ulong nextPrice = 0;
        bool isDia = false;

        UISprite uispIcon = transform.Find("RootInfo/Btn/Icon").GetComponent<UISprite>();

        // UserDataになければ未開放
        if( uf == null )
        {
            bool isUnlock = UserDataManager.instance.IsFoodUnlocked( mFood );

            // Reads the first upgrade entry, so the list must not be empty.
            MsgPrice learnCost = mFood.upgrade_list[0].learn_cost;
            nextPrice = mFood.upgrade_list[0].sell_price;

            // 最初は特別にロック
            if( index == 0 )
            {
                // Lowering the button, its icon, cost and text below the dimmer's depth makes the
                // dim overlay cover them.
                mButton.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth-2;
                uispIcon.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth-1;
                mUpgradeCostLabel.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth-1;
                mButtonTxt.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth-1;

                hasCost = false;
            }
            else
            {
                // The food becomes buyable only when the required food is owned at or above the
                // required level.
                MsgUidAndLevel requiredFood = food.required_food;
                MsgUserFood requiredUserFood = UserDataManager.instance.GetUserFoodByUid( requiredFood.uid );
                if (requiredUserFood != null && requiredUserFood.lev >= requiredFood.lev)
                {
                    // Raising the button parts above the dimmer lets them show through the lock
                    // overlay. The dimmer and the lock image stay visible.
                    mButton.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth+1;
                    uispIcon.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth+2;
                    mUpgradeCostLabel.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth+2;
                    mButtonTxt.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth+2;

                    // Both conditions must hold: the food is unlocked and the player can pay the
                    // first learn cost.
                    if( isUnlock && UserDataManager.instance.CanPay( learnCost ) )
                    {
                        hasCost = true;
                    }
                    else
                    {
                        hasCost = false;
                    }
                }
                else
                {
                    mButton.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth-2;
                    uispIcon.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth-1;
                    mUpgradeCostLabel.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth-1;
                    mButtonTxt.GetComponent<UIWidget>().depth = mDimmer.GetComponent<UIWidget>().depth-1;

                    hasCost = false;
                }
            }

            mUpgradeCostLabel.gameObject.SetActive(true);
            uispIcon.gameObject.SetActive(true);
            // Moves the text up to make room for the cost row beneath it; the max-level layout
            // recenters it to 0.
            mButtonTxt.transform.localPosition = new Vector3( 0, 12, 0 );

            isDia = ( learnCost.type == PriceType.PRICE_DIA );

            var strId = "";
            switch(mFood.type) {
                case FoodType.KOREAN:
                    strId = "str.msg.not.enough.level.korean";
                    break;
                case FoodType.MEXICAN:
                    strId = "str.msg.not.enough.level.mexican";
                    break;
                case FoodType.CAFE:
                    strId = "str.msg.not.enough.level.cafe";
                    break;
                case FoodType.FRENCH:
                    strId = "str.msg.not.enough.level.french";
                    break;
                case FoodType.CHINESE:
                    strId = "str.msg.not.enough.level.chinese";
                    break;
                case FoodType.JAPANESE:
                    strId = "str.msg.not.enough.level.japanese";
                    break;
                case FoodType.ITALIAN:
                    strId = "str.msg.not.enough.level.italian";
                    break;
                case FoodType.THAI:
                    strId = "str.msg.not.enough.level.thai";
                    break;
                case FoodType.AMERICAN:
                    strId = "str.msg.not.enough.level.american";
                    break;
            }
            // Only the food types listed above get a message id. The required level fills the
            // string's format slot.
            mConditionLabel.text = string.Format( StringTable.Get( strId ), mFood.required_level );

            mPriceLabel.text = Utils.ConvertToStringWithComma( nextPrice, 6 );
            mUpgradeCostLabel.text = Utils.ConvertToStringWithComma( learnCost.price, 4 );
            
            mDimmer.gameObject.SetActive( true );
            mLockImage.gameObject.SetActive( true );
            // The condition text and the description are shown alternately: the condition when the
            // food is still locked, the description once it is unlocked.
            mConditionLabel.gameObject.SetActive( !isUnlock );

            mDescLabel.text = StringTable.Get(mFood.desc);
            mDescLabel.gameObject.SetActive( isUnlock );
        }
        else
        {
            // The price shown is the sell price of the current level: level 1 reads entry 0.
            nextPrice = mFood.upgrade_list[(int)(userLev-1)].sell_price;

            // At the top level (for example level 5 with five entries) there is no next cost, so
            // the cost row is hidden and the button reads as max.
            if( userLev == mFood.upgrade_list.Count )
            {
                hasCost = false;
                mUpgradeCostLabel.text =  string.Empty;
                mButtonTxt.text = StringTable.Get( "str.btn.food.max" );

                mUpgradeCostLabel.gameObject.SetActive(false);
                uispIcon.gameObject.SetActive(false);
                mButtonTxt.transform.localPosition = new Vector3( 0, 0, 0 );
            }
            else
            {
                // Indexing by the current level gives the next entry: level 2 reads entry 2, the
                // cost of reaching level 3.
                MsgPrice nextUpgadeCost = mFood.upgrade_list[(int)userLev].learn_cost;

                hasCost = UserDataManager.instance.CanPay( nextUpgadeCost );
                mUpgradeCostLabel.text = Utils.ConvertToStringWithComma( nextUpgadeCost.price, 4 );

                mUpgradeCostLabel.gameObject.SetActive(true);
                uispIcon.gameObject.SetActive(true);
                mButtonTxt.transform.localPosition = new Vector3( 0, 12, 0 );

                isDia = ( nextUpgadeCost.type == PriceType.PRICE_DIA );
            }

            mDimmer.gameObject.SetActive(false);
            mLockImage.gameObject.SetActive(false);

            mConditionLabel.gameObject.SetActive(false);

            mDescLabel.gameObject.SetActive(true);
            mDescLabel.text = StringTable.Get(mFood.desc);
            mPriceLabel.text = Utils.ConvertToStringWithComma( nextPrice, 6 );
        }

        // isDia stays false in the max-level case, so the max text is never overwritten by the
        // diamond branch below.
        if( !isDia )
        {
            uispIcon.spriteName = "icn_gold";

            // Gold and diamond icons use different positions for the icon and the cost label.
            uispIcon.transform.localPosition = new Vector3( -38.6f, -54, 0 );
            mUpgradeCostLabel.transform.localPosition = new Vector3( -19.2f, -54, 0 );
        }
        else
        {
            uispIcon.spriteName = "ui_icn_dia";

            uispIcon.transform.localPosition = new Vector3( -12, -54, 0 );
            mUpgradeCostLabel.transform.localPosition = new Vector3( 7, -54, 0 );

            mButtonTxt.text = StringTable.Get("str.btn.food.levelup");
        }
        // Resizes the icon widget to the newly set sprite.
        uispIcon.MakePixelPerfect();

        mIcon.spriteName = mFood.icon;
        mTitleLabel.text =  StringTable.Get(mFood.name);
        mLevelLabel.text =  userLev.ToString();

        // Disables the button whenever the player cannot pay or the food is locked or at max
        // level.
        mButton.isEnabled = hasCost;
        mButton.RefreshButtonOffset();
    }

	void OnTouch()
    {
        // Passes along the food stored by the last SetData call.
        mDeleOnTouch( mFood );
	}
}
