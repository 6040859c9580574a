/*
 * A skill menu panel lists skills in an infinite table view. The Active and Passive buttons swap
 * the source list and reload the table; before either is pressed, the full skill list is shown.
 * Tapping a cell tries to upgrade that skill. On success it refreshes the table, the revenue rate,
 * the gold and gem labels and the skill buttons, then saves the user. Closing hides the panel,
 * turns scrolling back on and rechecks the badges.
 */
using System.Collections.Generic;
using Protocol;
using Melsanor;
using UnityEngine;

public class MenuPanel_Skill : MonoBehaviour
{
    Transform mList;
    GameUI mGameUI;
    GameScene mGameScene;
    UIInfiniteTableView mTableView;
    /// <summary>
    /// A null value means no filter has been picked yet, and LoadItems falls back to the full skill
    /// list.
    /// </summary>
    List<MsgSkill> mSkills;
        
    void Awake()
    {
        mList = transform.Find("Panel/List");
        mTableView = mList.GetComponent<UIInfiniteTableView>();

        mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
        mGameScene = GameObject.Find("MainGameObject").GetComponent<GameScene>();

        transform.Find("Title").GetComponent<UILabel>().text = StringTable.Get("str.title.skill");

        this.SetBtnHandler("BtnActive", "OnBtnActive");
        this.SetBtnHandler("BtnPassive", "OnBtnPassive");
        this.SetBtnHandler("BtnClose", "OnBtnClose");               
    }

    void Start()
    {
        useGUILayout = false;
        // The table is filled once at start, using the unfiltered list.
        LoadItems(true);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && mGameUI != null && !mGameUI.IsDialogShowing())
        {
            OnBtnClose();
        }
    }

    public void Refresh()
    {
        if (mTableView == null)
        {
            mTableView = mList.GetComponent<UIInfiniteTableView>();
        }
        mTableView.RefreshAllCells();
    }


    // btn
    void OnBtnActive()
    {
        mSkills = GameDataManager.instance.GetActiveSkills();
        LoadItems(true);
    }

    void OnBtnPassive()
    {
        mSkills = GameDataManager.instance.GetPassiveSkills();
        LoadItems(true);
    }

    void OnBtnClose()
    {
        SoundManager.instance.PlayFx(FX.Button);
        gameObject.SetActive(false);
        mGameScene.EnableScroll(true);
        mGameUI.CheckAllBadegeToShow();
    }
    
    public void LoadItems(bool resetPosition)
    {
        if (mList == null)
            mList = transform.Find("Panel/List");

        var table = mList.GetComponent<UIInfiniteTableView>();

        // Until a filter button is pressed, mSkills is null and every skill is listed.
        var items = mSkills ?? GameDataManager.instance.skills;
        table.Init(items.Count, (item, Index) =>
        {
            var obj = item.Target;
            var cell = obj.GetComponent<MenuCell_Skill>();
            cell.SetData(items[Index], Index, s =>
                {
                    // If the upgrade fails, nothing else runs: no sound, refresh or save.
                    if (UserDataManager.instance.UpgradeSkill(s))
                    {
                        SoundManager.instance.PlayFx(FX.Button);
                        // A passive store skill changes how often guests arrive at stores, so the
                        // store guest intervals are recomputed.
                        if (s.isActive == false && s.type == SkillType.SkillType_Store)
                        {
                            mGameScene.UpdateAllStoreGuestInterval();
                        }

                        table.RefreshAllCells();
                        // Revenue is recomputed before the labels are updated, and the user is
                        // saved last, after everything shown is current.
                        mGameScene.CalculateRevenuePerSecond();
                        mGameUI.UpdateGoldLabel();
                        mGameUI.UpdateDiaLabel();
                        mGameUI.CheckSkillButtons();
                        UserDataManager.instance.SaveUser();
                    }
                   
                });
        }, null);

        if (resetPosition)
            table.ResetPosition();
        
    }

}
