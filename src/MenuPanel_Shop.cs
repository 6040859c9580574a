/*
 * A shop menu panel lists the shop items in an infinite table view and handles each item tap by
 * its type. Offer-wall items open the offer wall, video-ad items play a video ad, and every other
 * item starts an in-app purchase. Nothing in the panel fills the table on its own; the public
 * LoadItems does that. Closing, by button or by Escape while no dialog is showing, hides the
 * panel, turns the game scene's scrolling back on and rechecks the badges.
 */
using System.Collections.Generic;
using Protocol;
using Melsanor;
using SSUnityGameLib;
using UnityEngine;

public class MenuPanel_Shop : MonoBehaviour
{
    Transform mList;
    GameUI mGameUI;


    // Use this for initialization
    void Awake()
    {
        // LoadItems looks this up again when null, because Unity runs Awake only once the object
        // is first active, and LoadItems may be called before that.
        mList = transform.Find("Panel/List");
        mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();

        transform.Find("Title").GetComponent<UILabel>().text = StringTable.Get("str.title.shop");

        this.SetBtnHandler("BtnClose", "OnBtnClose");
    }

    void Start()
    {
        useGUILayout = false;

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && mGameUI != null && !mGameUI.IsDialogShowing())
        {
            OnBtnClose();
        }
    }


    // btn
    void OnBtnClose()
    {
        SoundManager.instance.PlayFx(FX.Button);
        
        gameObject.SetActive(false);
        GameObject.Find("MainGameObject").GetComponent<GameScene>().EnableScroll(true);
		mGameUI.CheckAllBadegeToShow ();
        
    }

    public void LoadItems(bool resetPosition)
    {
        if (mList == null)
            mList = transform.Find("Panel/List");

        var table = mList.GetComponent<UIInfiniteTableView>();

        var items = GameDataManager.instance.shopItems;
        // The callback binds the cell at Index to the item at the same index in shopItems.
        table.Init(items.Count, (item, Index) =>
        {
            var obj = item.Target;
            var cell = obj.GetComponent<MenuCell_ShopItem>();
            cell.SetData(items[Index], shopItem =>
                {
                    if (shopItem.type == MsgShopItem.ShopItemType.ShopItem_OfferWall)
                    {
                        TnkAdManager.instance.ShowOfferWall(StringTable.Get("str.tnk.offerwall.title"));
                    }
                    else if (shopItem.type == MsgShopItem.ShopItemType.ShopItem_VideoAd)
                    {
                        VideoAdManager.instance.ShowVideoAd();
                    }
                    else
                    {
                        string productId = string.Empty;
                        // Purchases always use the Play Store product id.
                        productId = shopItem.product_id_playstore;
        
                        // The loading overlay is shown before the purchase starts; it is not
                        // hidden anywhere in this panel.
                        mGameUI.transform.Find("DarkPanel/Bg/Txt").GetComponent<UILabel>().text = "Loading...";
                        mGameUI.transform.Find("DarkPanel").gameObject.SetActive(true);
                        // Product info is looked up by id so its title, price and item type can be
                        // passed to the purchase call.
                        var pInfo = SSUnitySingleton<SSUnityGameIAP>.Instance.GetProductInfo(productId);
                        SSUnitySingleton<SSUnityGameIAP>.Instance.PurchaseItem(pInfo.productId, pInfo.title, pInfo.readablePrice, pInfo.itemType);
                            
                        Utils.Log(string.Format("try buy : {0}/ {1}/ {2}/ {3}", productId, pInfo.title, pInfo.readablePrice, pInfo.itemType));

                    }

                    // Every tap, including ad and offer-wall taps, refreshes all cells.
                    table.RefreshAllCells();
                });            
        }, null);

        // Passing false keeps the current scroll position, for example when only the item states
        // changed.
        if (resetPosition)
            table.ResetPosition();
    }
}
