/*
 * Fills one row of the skill list. SetData takes a skill definition, its row index and a touch
 * callback, and looks up the user's level for that skill. From the skill's upgrade list it picks
 * the current and next upgrade, then sets the title, description, lock overlay, next-level
 * preview, and the level-up button's cost and enabled state. Awake caches the child widgets by
 * path and wires the "Btn" child to OnTouch, so SetData has to run after Awake. OnTouch hands the
 * stored skill back to the callback.
 */
using UnityEngine;

using System;
using Protocol;
using Melsanor;

public class MenuCell_Skill : MonoBehaviour 
{
	public delegate void MenuCell_Skill_OnTouch(MsgSkill m);
	MenuCell_Skill_OnTouch mDeleOnTouch = null;
	
	MsgSkill mSkill = null;
	
	UISprite mIcon = null;
	UISprite mBgImage = null;
	UILabel mTitleLabel;
	UILabel mDescLabel;
	UILabel mDescNextLabel;
	UILabel mTypeLabel;

	void Awake()
	{
		mBgImage = transform.Find("Bg").GetComponent<UISprite>();
		mIcon = transform.Find("Icon").GetComponent<UISprite>();
		mTitleLabel = transform.Find("Title").GetComponent<UILabel>();
		mDescLabel = transform.Find("Desc").GetComponent<UILabel>();
		mDescNextLabel = transform.Find("DescNext").GetComponent<UILabel>();
		mTypeLabel = transform.Find("Type").GetComponent<UILabel>();

		this.SetBtnHandler( "Btn", "OnTouch" );
		
	}
	// Use this for initialization
	void Start () 
	{
		useGUILayout = false;

	}

	void Update()
	{
		
	}
	
	public void SetData(MsgSkill skill, int idx, MenuCell_Skill.MenuCell_Skill_OnTouch dele)
	{
		mDeleOnTouch = dele;
		mSkill = skill;

		// Alternates the background sprite by row parity: rows 0, 2, 4 get the first sprite and
		// odd rows get the second.
		mBgImage.spriteName = (idx % 2 == 0) ? "ui_skillBG_bl" : "ui_skillBG_bg";

		bool is_max = false;
		bool enablePay = false;

		MsgUserSkill user_skill = Melsanor.UserDataManager.instance.GetUserSkillByUid(skill.uid);
		MsgSkillUpgrade user_skill_upgrade = null;
		MsgSkillUpgrade next_skill_upgrade = null;

		// A skill the user doesn't own shows its level-1 entry (upgrade_list[0]) under the lock
		// overlay. An owned skill at level n uses upgrade_list[n-1] as current and upgrade_list[n]
		// as next, so levels are 1-based. For example, level 2 in a 3-entry list gives current
		// index 1 and next index 2.
		if(user_skill == null)
		{
			user_skill_upgrade = skill.upgrade_list[0];
			if(skill.upgrade_list.Count > 1)
			{
				next_skill_upgrade = skill.upgrade_list[1];
			}
		}
		else
		{
			user_skill_upgrade = skill.upgrade_list[(int)user_skill.lev - 1];
			if(user_skill.lev < skill.upgrade_list.Count)
			{
				next_skill_upgrade = skill.upgrade_list[(int)user_skill.lev];
			}

			// Only an owned skill can reach max. Its level must equal the list length, so an
			// unowned skill keeps is_max false.
			is_max = (user_skill.lev == skill.upgrade_list.Count);
		}

		transform.Find("Lock").gameObject.SetActive(user_skill == null);
		mDescNextLabel.gameObject.SetActive(user_skill != null);

		mIcon.spriteName = skill.icon;

		mTitleLabel.text = string.Format("Lv.{0} {1}", user_skill_upgrade.lev, StringTable.Get(skill.name));

		// Active skills fill the description with the duration, and passive ones with the value as
		// a whole percent, so a value of 0.15 shows as 15. The [000000]...[-] wrapper is NGUI
		// colour markup for black text.
		mDescLabel.text = string.Format(
			            "[000000]{0}[-]",
			string.Format(	StringTable.Get(skill.desc), 
	              (skill.isActive) 	? user_skill_upgrade.duration 
	              					: Mathf.FloorToInt(user_skill_upgrade.value * 100.0f)
	            )
        );

		mTypeLabel.text = (skill.isActive) ? "Active" : "Passive";

		string btn_cost_text = string.Empty;
		UILabel btnCostLabel = transform.Find("Btn/CostLabel").GetComponent<UILabel>();
		UILabel btnTxtLabel = transform.Find("Btn/Txt").GetComponent<UILabel>();
		UISprite btnIcon = transform.Find("Btn/Icon").GetComponent<UISprite>();
		bool is_gem = false;
		
		if(is_max == true)
		{
			mDescNextLabel.text = StringTable.Get("str.level.max");
			enablePay = false;
			
			btnCostLabel.text = string.Empty;
			btnTxtLabel.text = StringTable.Get("str.btn.skill.max");

			btn_cost_text = string.Format("[ff0000]{0}[-]", StringTable.Get("str.level.max"));
			
			btnCostLabel.gameObject.SetActive(false);
			btnIcon.gameObject.SetActive(false);

			btnTxtLabel.transform.localPosition = new Vector3(0, 0, 0);
		}
		else
		{
			if(skill.isActive)
			{
				float cur = user_skill_upgrade.duration;
				float next = (next_skill_upgrade != null) ? next_skill_upgrade.duration : 0.0f;
				
				btn_cost_text = string.Format("[000000]{0}[-]",string.Format(StringTable.Get("str.skill.next.level.active"),Mathf.FloorToInt(cur),Mathf.FloorToInt(next)));
			}
			else
			{
				float cur = user_skill_upgrade.value;
				float next = (next_skill_upgrade != null) ? next_skill_upgrade.value : 0.0f;
				
				btn_cost_text = string.Format("[000000]{0}[-]",string.Format(StringTable.Get("str.skill.next.level.passive"),Mathf.FloorToInt(cur*100.0f),Mathf.FloorToInt(next*100.0f)));
			}

			// An unowned skill charges its level-1 cost, which unlocks it. An owned skill below
			// max charges the next level's cost; below max, a next upgrade always exists.
			Protocol.MsgPrice price = (user_skill == null) ? user_skill_upgrade.cost : next_skill_upgrade.cost;

			btnCostLabel.gameObject.SetActive(true);
			btnIcon.gameObject.SetActive(true);
			btnTxtLabel.transform.localPosition = new Vector3(0, 12.0f, 0);
			
			// A diamond price switches the button to the diamond icon and uses different icon and
			// cost-label offsets. Any other price type shows gold.
			is_gem = (price.type == PriceType.PRICE_DIA);

			enablePay = Melsanor.UserDataManager.instance.CanPay(price);

			btnTxtLabel.text = Melsanor.StringTable.Get("str.btn.level.up");
			btnCostLabel.text = Utils.ConvertToStringWithComma(price.price, 4);
		}

		if(is_gem == false)
		{
			btnIcon.spriteName = "icn_gold";

			btnIcon.transform.localPosition = new Vector3(-37, -57, 0);
			btnCostLabel.transform.localPosition = new Vector3(-17.3f, -57, 0);
		}
		else
		{
			btnIcon.spriteName = "ui_icn_dia";

			btnIcon.transform.localPosition = new Vector3(-12, -57, 0);
			btnCostLabel.transform.localPosition = new Vector3(7, -57, 0);
		}
		btnIcon.MakePixelPerfect();

		// This overwrites the max-level text set in the max branch with the red-marked version
		// built there. Below max, it shows the current-to-next preview.
		mDescNextLabel.text = btn_cost_text;

		UIButton btn = transform.Find("Btn").GetComponent<UIButton>();
		btn.isEnabled = enablePay;
		btn.RefreshButtonOffset();
	}

	void OnTouch()
	{
		// The callback is optional; a touch arriving before SetData does nothing.
		if(mDeleOnTouch != null)
		{
			mDeleOnTouch(mSkill);
		}
	}
}
