/*
 * A store-management panel shows a row of region tabs and a table of the user's stores in the
 * selected region. Tabs are enabled only for regions the user owns. Selecting a tab recolours and
 * resizes the tabs, lays them out left to right, and loads that region's stores. Each store cell
 * can level up the store, paying gold and updating the scene, or destroy it after a confirm dialog
 * that spends gems. mCellCount records the user's total store count at load, so Refresh and
 * RefreshCell rebuild the table when that count has changed.
 */
using System.Collections.Generic;
using Protocol;
using Melsanor;
using UnityEngine;

public class MenuPanel_Store : MonoBehaviour
{
    Transform mList;
    GameUI mGameUI;
    GameScene mGameScene;
    UIInfiniteTableView mTableView;
    /// <summary>
    /// This is the user's total store count across all regions, not the number of rows in the
    /// table.
    /// </summary>
    int mCellCount = 0;
    /// <summary>
    /// Reload, Refresh and RefreshCell use this to reload the same region.
    /// </summary>
    int mSelectedTabIdx = 0;

    void Awake()
    {
        mList = transform.Find("Panel/List");
        mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
        mGameScene = GameObject.Find("MainGameObject").GetComponent<GameScene>();
        mTableView = mList.GetComponent<UIInfiniteTableView>();

        transform.Find("Title").GetComponent<UILabel>().text = StringTable.Get("str.title.manage");

        this.SetBtnHandler("BtnClose", "OnBtnClose");
    }

    void Start()
    {
        useGUILayout = false;

        LoadRegionBtn();
        // The tabs are set up before the first region is selected, so they already have their
        // titles and enabled states.
        SelectRegion(0);

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && mGameUI != null && !mGameUI.IsDialogShowing())
        {
            OnBtnClose();
        }
    }

    void OnEnable()
    {
        // The enabled state of the region tabs is re-evaluated each time the panel is shown, since
        // the user may have gained regions while it was hidden.
        LoadRegionBtn();
    }
    
    // btn
    void OnBtnClose()
    {
        // Closing is blocked during the tutorial, whether by button or by Escape.
        if(mGameUI.isTutorialShowing())
            return;
        
        SoundManager.instance.PlayFx(FX.Button);
        
        gameObject.SetActive(false);
        mGameScene.EnableScroll(true);
		mGameUI.CheckAllBadegeToShow ();
    }
    
    void LoadRegionBtn()
    {
        var panel = transform.Find("RootRegionBtn");
        // Child i is paired with regions[i], so the child order must match the region list, and
        // there must be at least as many regions as children.
        for(int i=0;i<panel.childCount;i++)
        {
            var obj = panel.GetChild(i);
            this.SetBtnHandler(string.Format("RootRegionBtn/{0}/Bg", obj.gameObject.name), "OnRegionBtn");
            var title = StringTable.Get(GameDataManager.instance.regions[i].title);            
            obj.GetComponentInChildren<UILabel>().text = title;

            var btn = obj.GetComponentInChildren<UIButton>();            
            // A tab is enabled only when the user has a record for that region.
            btn.isEnabled = UserDataManager.instance.GetUserRegionByUid(GameDataManager.instance.regions[i].uid) != null;
        }
    }

    void OnRegionBtn(GameObject btn)
    {
        var panel = transform.Find("RootRegionBtn");
        for (int i = 0; i < panel.childCount; i++)
        {
            var obj = panel.GetChild(i);
            // The handler is bound to each tab's Bg child, so the tab index is the position of the
            // clicked object's parent.
            if(btn.transform.parent == obj)
            {
                SelectRegion(i);
                break;
            }
        }
    }

    void SelectRegion(int idx)
    {
        mSelectedTabIdx = idx;

        // Tabs are laid out from x = -285 with a 1.5 gap. With tab 1 selected out of three, tab 0
        // sits at -285 (108 wide), tab 1 at -175.5 (154 wide), and tab 2 at -20.
        const int
            selectedWidth = 154,
            normalWidth = 108,
            baseX = -285;
        const float space = 1.5f;

        float nextX = baseX;
        
        var panel = transform.Find("RootRegionBtn");
        for (int i = 0; i < panel.childCount; i++)
        {
            var obj = panel.GetChild(i);
            var selected = idx == i;

            var btn = obj.GetComponentInChildren<UIButton>();
            var lbl = obj.GetComponentInChildren<UILabel>();
            // The selected tab uses one colour set for its button states and label, and the other
            // tabs use a second set.
            btn.defaultColor = selected ? new Color(0.9607843f, 0.7686275f, 0.09803922f) : new Color(0.6705883f, 0.7882353f, 0.8078432f);
            btn.pressed = selected ? new Color(0.9607843f, 0.7686275f, 0.09803922f) : new Color(0.6705883f, 0.7882353f, 0.8078432f);
            btn.hover = selected ? new Color(0.9607843f, 0.7686275f, 0.09803922f) : new Color(0.6705883f, 0.7882353f, 0.8078432f);
            lbl.color = selected ? new Color(0.972549f, 0.9490196f, 0.9490196f) : new Color(0.1647059f, 0.1568628f, 0.1568628f);

            var width = selected ? selectedWidth : normalWidth;

            // Every widget under the tab, including its label and Bg, takes the new width.
            var widgets = obj.GetComponentsInChildren<UIWidget>();
            foreach (var widget in widgets)
            {
                widget.width = width;
            }            

            obj.localPosition = new Vector3(nextX, obj.localPosition.y, obj.localPosition.z);
            nextX += width + space;
        }

        LoadItems(GameDataManager.instance.regions[idx], true);
    }

    public void LoadItems(MsgRegion region, bool resetPosition)
    {
        if (mList == null)
            mList = transform.Find("Panel/List");

        if (mTableView == null)
            mTableView = mList.GetComponent<UIInfiniteTableView>();
        
        var items = UserDataManager.instance.GetStoreListByRegion(region);

        // The table rows are only this region's stores, but the total count is recorded so that a
        // store added or destroyed anywhere triggers a reload.
        mCellCount = UserDataManager.instance.user.stores.Count;
        mTableView.Init(items.Count, (item, Index) =>
        {
            var obj = item.Target;
            var cell = obj.GetComponent<MenuCell_Store>();
            // Each cell gets the user store and the matching store object in the scene, found by
            // floor and region.
            cell.SetData(items[Index], mGameScene.GetStoreInfo((int)items[Index].floor, GameDataManager.instance.GetRegion(items[Index].region)), (userStore, btn ) =>
            {
                SoundManager.instance.PlayFx(FX.Button);
                if (btn == StoreBtn.Levelup)
                {
                    var price = UserDataManager.instance.GetStoreLevelUpCost(userStore);                    
                    // If Pay fails, for example when gold is short, the tap has no effect apart
                    // from the button sound.
                    if (UserDataManager.instance.Pay(price))
                    {
                        var levelledStore = UserDataManager.instance.LevelupStore(userStore);
                        var store = mGameScene.GetStoreInfo((int) userStore.floor, GameDataManager.instance.GetRegion(userStore.region));
                        // The scene's store object takes the levelled data, then its label, the
                        // revenue rate, the cells and the gold label are updated. The quest
                        // progress is bumped and the user is saved.
                        store.SetStoreInfo(levelledStore);
                        store.UpdateStoreLevelLabel();
                        mGameScene.CalculateRevenuePerSecond();
                        mTableView.RefreshAllCells();
                        mGameUI.UpdateGoldLabel();
                        QuestManager.instance.StoreLevelUp();
                        UserDataManager.instance.SaveUser();

                        // During the upgrade tutorial step, a successful upgrade closes this panel
                        // and moves the tutorial on to the food menu step.
                        if (mGameUI.isTutorialShowing() && mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_STORE_UPGRADE)
                        {
                            gameObject.SetActive(false);
                            mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_FOOD_MENU_2);
                        }
                    }
                }
                else if (btn == StoreBtn.Destroy)
                {
                    var store = GameDataManager.instance.GetStore(userStore.uid);
                    var price = Utils.GetStoreRefundPrice(userStore);                    
                        
                    // The refund uses the upper-gold format when price_upper is above 0, and the
                    // comma format otherwise.
                    var priceString = (price.price_upper > 0) ? Utils.ConvertToStringWithUpperGold(price) : Utils.ConvertToStringWithComma(price.price, 4);

                    // The message arguments are the gem cost of destroying, the region title, the
                    // floor, the name of the store's current level, and the refund text. The level
                    // name comes from upgrade_list[lev - 1], so lev 3 reads entry 2.
                    var msg = string.Format(StringTable.Get("str.msg.destroy.store.region"), GameDataManager.GetSetting("cost_destroy").v_int,
                        StringTable.Get(GameDataManager.instance.GetRegion(userStore.region).title),
                        userStore.floor, StringTable.Get(store.upgrade_list[(int) userStore.lev - 1].name),
                        priceString);
                    var dialogObj = Utils.ShowDialog("UI/Dialog_Destory", StringTable.Get("str.notice"), msg, string.Empty, string.Empty, false, false);
                    // Nothing happens unless the dialog is confirmed.
                    dialogObj.GetComponent<Dialog>().OnDissMiss = confirmed =>
                    {
                        if (confirmed)
                        {
                            // On confirm, the panel is closed first, then the gem cost is taken,
                            // the gem label is updated and the store is destroyed in the scene.
                            OnBtnClose();
                            UserDataManager.instance.userEnc.Gem -= (ulong) GameDataManager.GetSetting("cost_destroy").v_int;                                    
                            mGameUI.UpdateDiaLabel();
                            mGameScene.DestroyStore(userStore);
                        }
                    };                            
                }
            });
        }, null);

        // During the upgrade tutorial step, the tutorial arrow points at the first row's upgrade
        // button, so the region must have at least one store.
        if (mGameUI.isTutorialShowing() && mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_STORE_UPGRADE)
        {
            var btnPos = mTableView.List[0].Target.transform.Find("BtnUpgrade").transform.position;
            mGameUI.SetTutorialArrowPos(btnPos);
        }
        
        if (resetPosition)
            mTableView.ResetPosition();
    }

    public void Reload()
    {
        LoadItems(GameDataManager.instance.regions[mSelectedTabIdx], true);
    }

    public void Refresh()
    {
        // A changed total store count means rows may have appeared or gone, so the table is
        // rebuilt; otherwise the existing cells are only refreshed.
        if (mCellCount != UserDataManager.instance.user.stores.Count)
        {
            LoadItems(GameDataManager.instance.regions[mSelectedTabIdx], true);
        }
        else
        {
            mTableView.RefreshAllCells();
        }
        
    }

    public void RefreshCell(int index)
    {
        if (mCellCount != UserDataManager.instance.user.stores.Count)
        {
            LoadItems(GameDataManager.instance.regions[mSelectedTabIdx], true);
        }
        else
        {
            // This index is a table row within the current region.
            mTableView.RefreshCell(index);
        }
    }
}
