/*
 * An on-screen button for one active skill, chosen by Index from the active skill list. CheckState
 * sorts the skill into one of four states (not learned, active, ready or on cooldown) and shows
 * the lock, the cooldown dimmer or the active border to match. Update changes only the fill
 * amounts and whether the button is enabled. It draws the remaining active time on the border and
 * the remaining cooldown on the dimmer, and calls CheckState once the cooldown ratio reaches 0.
 */
using Protocol;
using Melsanor;
using UnityEngine;

public class SkillButton: MonoBehaviour
{
    /// <summary>
    /// This is an index into GetActiveSkills(), and it must be set before Start reads it.
    /// </summary>
    public int Index;
    
    UILabel mDescLabel;
    UISprite mDimmer;
    UISprite mBorder;
    UIButton mButton;
    MsgSkill mSkill;

    Transform mRootDim;
    Transform mLock;

    SKILL_STATE mState;

    void Awake()
    {        
        mRootDim = transform.Find("RootDim");
        mLock = transform.Find("Lock");

        mDimmer = mRootDim.Find("Dim").GetComponent<UISprite>();
        mBorder = transform.Find("Border").GetComponent<UISprite>();
        mDescLabel = transform.Find("Desc").GetComponent<UILabel>();
        mButton = GetComponent<UIButton>();
    }

    void Start()
    {
        useGUILayout = false;

        transform.Find("RootDim/Txt").GetComponent<UILabel>().text = StringTable.Get("str.btn.skill.quick");
        // The cost label shows the cost_skill_use setting.
        transform.Find("RootDim/Cost").GetComponent<UILabel>().text = GameDataManager.GetSetting("cost_skill_use").v_int.ToString();

        // CheckState also loads the skill if it is null, because outside code may call it before
        // Start.
        mSkill = GameDataManager.instance.GetActiveSkills()[Index];

        mDescLabel.text = StringTable.Get(mSkill.name);

        CheckState();
    }

    // Update is called once per frame
    void Update()
    {
        // The ready and locked states are not polled. After CheckState sets READY or NOT_LEARNED,
        // the button stays that way until CheckState is called again.
        if (mState != SKILL_STATE.READY && mState != SKILL_STATE.NOT_LEARNED)
        {
            // Update sets only the state and the fill here. Which of the lock, dimmer and border
            // objects is visible changes only in CheckState.
            if (ActiveSkillManager.instance.IsSkillActive(mSkill))
            {
                mState = SKILL_STATE.ACTIVE;

                var ratio = ActiveSkillManager.instance.GetRemainingActiveTimeRatio(mSkill);
                mBorder.fillAmount = ratio;

                mButton.isEnabled = false;
            }
            else
            {
                mState = SKILL_STATE.NOT_READY;

                var ratio = ActiveSkillManager.instance.GetRemainingCoolTimeRatio(mSkill);
                mDimmer.fillAmount = ratio;

                mButton.isEnabled = true;
                // When the cooldown ratio is exactly 0, CheckState reclassifies the skill, and a
                // READY result stops this polling.
                if (ratio == 0f)
                    CheckState();
            }

        }
    }

    public void CheckState()
    {
        if (mSkill == null)
        {
            mSkill = GameDataManager.instance.GetActiveSkills()[Index];
        }

        // The checks run in order: not learned first, then active, then ready. A learned skill
        // that is both active and ready counts as ACTIVE.
        if (UserDataManager.instance.GetUserSkillByUid(mSkill.uid) == null)
            mState = SKILL_STATE.NOT_LEARNED;
        else if (ActiveSkillManager.instance.IsSkillActive(mSkill))
            mState = SKILL_STATE.ACTIVE;
        else if (ActiveSkillManager.instance.IsSkillReady(mSkill))
            mState = SKILL_STATE.READY;
        else
            mState = SKILL_STATE.NOT_READY;

        // Each state shows at most one of the lock, dimmer and border. The button is disabled only
        // while the skill is not learned or is active.
        if (mState == SKILL_STATE.NOT_LEARNED)
        {
            mLock.gameObject.SetActive(true);
            mRootDim.gameObject.SetActive(false);
            mBorder.gameObject.SetActive(false);
            mButton.isEnabled = false;
        }
        else if (mState == SKILL_STATE.ACTIVE)
        {
            mLock.gameObject.SetActive(false);
            mRootDim.gameObject.SetActive(false);
            mBorder.gameObject.SetActive(true);
            mButton.isEnabled = false;
        }
        else if (mState == SKILL_STATE.READY)
        {
            mLock.gameObject.SetActive(false);
            mRootDim.gameObject.SetActive(false);
            mBorder.gameObject.SetActive(false);
            mButton.isEnabled = true;
        }
        else if (mState == SKILL_STATE.NOT_READY)
        {
            mLock.gameObject.SetActive(false);
            mRootDim.gameObject.SetActive(true);
            mBorder.gameObject.SetActive(false);
            mButton.isEnabled = true;
        }
    }
}
