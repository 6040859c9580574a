/*
 * A two-tab menu panel shows either a quest list or a research list, each in its own infinite
 * table view. Awake caches the two tab roots and tables and binds the buttons. Start builds a row
 * of food-type cells, where tapping a cell reloads the research table for that type, and then
 * opens the quest tab. Left and right buttons slide that row, clamped at both ends. Closing, by
 * button or by Escape while no dialog is showing, hides the panel, turns the game scene's
 * scrolling back on and asks the UI to recheck its badges.
 */
using System.Collections.Generic;
using Protocol;
using Melsanor;
using SSUnityGameLib;
using UnityEngine;

public class MenuPanel_Quest : MonoBehaviour
{
    /// <summary>
    /// Both tables are found in Awake, and each tab handler looks its table up again if it is still
    /// null before using it.
    /// </summary>
    UIInfiniteTableView mTableViewQuest;
    UIInfiniteTableView mTableViewResearch;
    GameUI mGameUI;

    Transform mRootQuest;
    Transform mRootResearch;

    void Awake()
    {
        mRootQuest = transform.Find("RootQuest");
        mRootResearch = transform.Find("RootResearch");
        mTableViewQuest = transform.Find("RootQuest/QuestPanel/List").GetComponent<UIInfiniteTableView>();
        mTableViewResearch = transform.Find("RootResearch/ResearchPanel/List").GetComponent<UIInfiniteTableView>();
        // Needed by Update to check for open dialogs and by OnBtnClose to recheck badges.
        mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();

        transform.Find("Title").GetComponent<UILabel>().text = StringTable.Get("str.title.quest");

        // The handler is given as a method name in a string, so these strings must match the
        // method names below.
        this.SetBtnHandler("BtnQuest", "OnBtnQuest");
        this.SetBtnHandler("BtnResearch", "OnBtnResearch");
        this.SetBtnHandler("BtnClose", "OnBtnClose");
        this.SetBtnHandler("RootResearch/BtnLeft", "OnBtnLeft");
        this.SetBtnHandler("RootResearch/BtnRight", "OnBtnRight");
    }

    void Start()
    {
        // Turning off useGUILayout tells Unity to skip the OnGUI layout pass for this behaviour.
        useGUILayout = false;

        var scrollView = transform.Find("RootResearch/TypeScrollView").GetComponent<UIScrollView>();
        // The position is reset here and again after the cells are added, so the scroll bounds
        // include the new children.
        scrollView.ResetPosition();

        var foodTypeGrid = transform.Find("RootResearch/TypeScrollView/UIGrid");
        var prefab = Resources.Load("UI/ListItem_FoodType") as GameObject;

        var width = 68;
        var height = 50;
        var space = 40;
        // The first cell is centred 10 units in from the panel's left edge. For example, a panel
        // 600 wide gives 10 - 300 + 34 = -256.
        var baseX = 10 - scrollView.GetComponent<UIPanel>().width / 2 + width / 2;
        var y = 0;
        foreach (var type in GameDataManager.instance.GetFoodTypeList())
        {
            var obj = Instantiate(prefab) as GameObject;
            // Cells are placed by the enum value, not by their order in the list. Type 2 lands at
            // baseX + 2 * 108, and a type missing from the list leaves a gap.
            var index = (int)type;
            obj.transform.parent = foodTypeGrid;
            obj.transform.localPosition = new Vector3(baseX + index * (width + space), y, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);
            // This lets a drag that starts on a cell scroll the type row.
            obj.GetComponent<UIDragScrollView>().scrollView = scrollView;
            obj.GetComponent<MenuCell_FoodType>().SetData(type,
                t =>
                {
                    // Tapping a type cell reloads the research table with that type's list.
                    ReloadResearch(t);                    
                });
        }

        scrollView.ResetPosition();

        // The quest tab is the one shown first.
        OnBtnQuest();
    }

    void Update()
    {
        // Escape is ignored while a dialog is up, so it closes the dialog rather than this panel.
        if (Input.GetKeyDown(KeyCode.Escape) && mGameUI != null && !mGameUI.IsDialogShowing())
        {
            OnBtnClose();
        }
    }

    void OnEnable()
    {
        // The quest cells are refreshed each time the panel is shown again, so changes made while
        // it was hidden appear.
        if(mTableViewQuest != null)
            mTableViewQuest.RefreshAllCells();
    }


    // btn
    void OnBtnClose()
    {
        SoundManager.instance.PlayFx(FX.Button);
        gameObject.SetActive(false);
        // Scrolling on the game scene is turned back on when this panel closes.
        GameObject.Find("MainGameObject").GetComponent<GameScene>().EnableScroll(true);
		mGameUI.CheckAllBadegeToShow ();
    }

    void OnBtnQuest()
    {
        Utils.SetLabelText(transform, "Title", "str.title.quest");
        mRootQuest.gameObject.SetActive(true);
        mRootResearch.gameObject.SetActive(false);

        var btnQuest = transform.Find("BtnQuest").GetComponent<UIButton>();
        var btnResearch = transform.Find("BtnResearch").GetComponent<UIButton>();
        // The active tab takes the "category2" sprite for both its normal and pressed states, and
        // the other tab takes the plain sprite.
        btnQuest.normalSprite = "ui_bttn_category2";
        btnQuest.pressedSprite = "ui_bttn_category2";
        btnResearch.normalSprite = "ui_bttn_category";
        btnResearch.pressedSprite = "ui_bttn_category";

        if (mTableViewQuest == null)
        {
            mTableViewQuest = mRootQuest.transform.Find("QuestPanel/List").GetComponent<UIInfiniteTableView>();
        }

        // The lambda below reads from this list by index whenever a cell is bound, so the row
        // count comes from its Count at this moment.
        var quests = GameDataManager.instance.quests;
        mTableViewQuest.Init(quests.Count, (item, index) =>
        {
            var obj = item.Target;
            var cell = obj.GetComponent<MenuCell_Quest>();            
            cell.SetData(quests[index], quest =>
                {
                    // Only nickname rewards do anything here. Tapping one toggles it: with 5
                    // selected, tapping reward 5 clears the choice to 0, and tapping reward 7
                    // selects 7.
                    if(quest.reward_type == MsgQuest.RewardType.NICK_NAME)
                    {
                        if (UserDataManager.instance.user.selected_nickname == quest.reward_uid)
                            UserDataManager.instance.user.selected_nickname = 0;
                        else
                            UserDataManager.instance.user.selected_nickname = quest.reward_uid;
                        UserDataManager.instance.SaveUser();                        
                        // All cells are refreshed, not just this one, because the previously
                        // selected nickname's cell must change too.
                        mTableViewQuest.RefreshAllCells();
                    }
                });
        },null);
        // The list is scrolled back to the top each time the quest tab opens.
        mTableViewQuest.ResetPosition();
    }

    void OnBtnResearch()
    {
        Utils.SetLabelText(transform, "Title", "str.title.research");
        mRootQuest.gameObject.SetActive(false);
        mRootResearch.gameObject.SetActive(true);

        var btnQuest = transform.Find("BtnQuest").GetComponent<UIButton>();
        var btnResearch = transform.Find("BtnResearch").GetComponent<UIButton>();        
        btnResearch.normalSprite = "ui_bttn_category2";
        btnResearch.pressedSprite = "ui_bttn_category2";
        btnQuest.normalSprite = "ui_bttn_category";
        btnQuest.pressedSprite = "ui_bttn_category";
        
        if (mTableViewResearch == null)
        {
            mTableViewResearch = mRootResearch.transform.Find("ResearchPanel/List").GetComponent<UIInfiniteTableView>();            
        }
        // Switching to this tab always goes back to the first category, whatever type was picked
        // before.
        ReloadResearch(FoodType.KOREAN); 
    }

    /// <summary>
    /// Both tables must be set, which Awake does.
    /// </summary>
    public void Refresh()
    {
        mTableViewQuest.RefreshAllCells();
        mTableViewResearch.RefreshAllCells();
    }

    void ReloadResearch(FoodType type)
    {        
        // The table is fully re-initialised because the row count changes with the type.
        var researches = GameDataManager.instance.GetResearchListByType(type);
        mTableViewResearch.Init(researches.Count, (item, index) =>
        {
            var obj = item.Target;
            var cell = obj.GetComponent<MenuCell_Research>();
            cell.SetData(researches[index], index, research =>
                {
                    // Tapping a research cell hides this panel while the research dialog is open.
                    // OnBack shows the panel again and refreshes the cells so the research's new
                    // state appears.
                    gameObject.SetActive(false);
                    var dialogObj = Utils.ShowResearchDialog(research);
                    dialogObj.GetComponent<Dialog_Research>().OnBack = () =>
                                                                       {
                                                                           gameObject.SetActive(true);
                                                                           mTableViewResearch.RefreshAllCells();
                                                                       };
                });
        }, null);
        mTableViewResearch.ResetPosition();
    }

    void OnBtnLeft()
    {
        var panel = transform.Find("RootResearch/TypeScrollView");
        var vec = panel.transform.localPosition;
        // Slides the type row 120 right, but never past x = 40. From -100 it moves to 20, and from
        // 0 it stops at 40. SpringPanel animates the move with strength 10.
        var newVec = new Vector3(Mathf.Min(40, vec.x + 120), vec.y, vec.z);
        SpringPanel.Begin(panel.gameObject, newVec, 10f);
    }

    void OnBtnRight()
    {
        var panel = transform.Find("RootResearch/TypeScrollView");
        var vec = panel.transform.localPosition;
        // Slides the type row 120 left, but never past x = -417. From -350 it stops at -417.
        var newVec = new Vector3(Mathf.Max(-417, vec.x - 120), vec.y, vec.z);
        SpringPanel.Begin(panel.gameObject, newVec, 10f);
    }
}
