using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Protocol;
using Melsanor;
using SSUnityGameLib;

/// <summary>
/// Times the active skills. A use keeps its start time in user.skill_used_times and the cool time
/// that follows it in user.skill_cooltime_remains, both at the skill's index in
/// GameDataManager.skills, so the timers run on across restarts. A skill is active for its level's
/// duration from the start, then cools down for that cool time, then is ready again. Each frame
/// GameScene is told when a skill starts or ends.
/// </summary>
public class ActiveSkillManager : MonoBehaviour
{
	private static ActiveSkillManager mInstance;
	public static ActiveSkillManager instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new GameObject("ActiveSkillManager").AddComponent<ActiveSkillManager>();
			}
			return mInstance;
		}
	}

	// Skills GameScene was told are active.
	private List<uint> mActiveSkills = new List<uint>();
	private bool mAnyReady = false;
	private GameScene mGameScene;

	void Update()
	{
		CheckSkills();
	}

	/// <summary>
	/// Gems for a use during the cool time are taken by the caller; the skill then starts over.
	/// </summary>
	public void UseSkill(MsgSkill skill, bool paidInCooldown)
	{
		int index = GameDataManager.instance.skills.IndexOf(skill);
		UserDataManager.instance.user.skill_used_times[index] = DateTime.Now.ToString();
		UserDataManager.instance.user.skill_cooltime_remains[index] = GetUpgrade(skill).cooltime;

		SSUnityGameWebLog.Log("use_skill", "uid", GameDataManager.instance.GetStrByUid(skill.uid), "paid", paidInCooldown.ToString(), "playtime", UserDataManager.instance.user.playtime.ToString());

		CheckSkills();
		UserDataManager.instance.SaveUser();
	}

	/// <summary>
	/// Resume: skills that ended while the game was away are closed and the buttons redrawn.
	/// </summary>
	public IEnumerator CheckCooltimes()
	{
		CheckSkills();
		GameObject.Find("UI Root").GetComponent<GameUI>().CheckSkillButtons();
		yield break;
	}

	private MsgSkillUpgrade GetUpgrade(MsgSkill skill)
	{
		return skill.upgrade_list[(int)UserDataManager.instance.GetUserSkillByUid(skill.uid).lev - 1];
	}

	private int GetIndex(MsgSkill skill)
	{
		return GameDataManager.instance.skills.IndexOf(skill);
	}

	/// <summary>
	/// Seconds since the last use, or -1 for a skill never used.
	/// </summary>
	private double GetElapsed(MsgSkill skill)
	{
		string usedTime = UserDataManager.instance.user.skill_used_times[GetIndex(skill)];
		if (string.IsNullOrEmpty(usedTime))
		{
			return -1;
		}
		return DateTime.Now.Subtract(Convert.ToDateTime(usedTime)).TotalSeconds;
	}

	public bool IsSkillActive(MsgSkill skill)
	{
		double elapsed = GetElapsed(skill);
		return elapsed >= 0 && elapsed < GetUpgrade(skill).duration;
	}

	public bool IsSkillReady(MsgSkill skill)
	{
		double elapsed = GetElapsed(skill);
		return elapsed < 0 || elapsed >= GetUpgrade(skill).duration + UserDataManager.instance.user.skill_cooltime_remains[GetIndex(skill)];
	}

	/// <summary>
	/// 1 when the skill starts, 0 when it ends.
	/// </summary>
	public float GetRemainingActiveTimeRatio(MsgSkill skill)
	{
		return Mathf.Clamp01(1f - (float)GetElapsed(skill) / GetUpgrade(skill).duration);
	}

	/// <summary>
	/// 1 when the cool time starts, 0 once the skill is ready.
	/// </summary>
	public float GetRemainingCoolTimeRatio(MsgSkill skill)
	{
		if (IsSkillReady(skill))
		{
			return 0f;
		}
		float coolTime = UserDataManager.instance.user.skill_cooltime_remains[GetIndex(skill)];
		return Mathf.Clamp01((GetUpgrade(skill).duration + coolTime - (float)GetElapsed(skill)) / coolTime);
	}

	public bool IsGuestUpActive()
	{
		return IsSkillActive(GameDataManager.instance.GetSkill(Constants.GuestUpActiveSkillUid));
	}

	public bool IsPriceUpActive()
	{
		return IsSkillActive(GameDataManager.instance.GetSkill(Constants.PriceUpActiveSkillUid));
	}

	/// <summary>
	/// The Rich skill serves every guest at once while it is active.
	/// </summary>
	public bool IsInstantSellActive()
	{
		foreach (MsgSkill skill in GameDataManager.instance.GetActiveSkills())
		{
			if (skill.type == SkillType.Rich && IsSkillActive(skill))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Tells GameScene of each learned skill that started or ended since the last check, and
	/// blinks the swap button while any learned skill is ready.
	/// </summary>
	private void CheckSkills()
	{
		if (mGameScene == null)
		{
			mGameScene = GameObject.Find("MainGameObject").GetComponent<GameScene>();
		}
		bool anyReady = false;

		foreach (MsgSkill skill in GameDataManager.instance.GetActiveSkills())
		{
			if (UserDataManager.instance.GetUserSkillByUid(skill.uid) == null)
			{
				continue;
			}

			bool active = IsSkillActive(skill);
			if (active && !mActiveSkills.Contains(skill.uid))
			{
				mActiveSkills.Add(skill.uid);
				mGameScene.SkillActivated(skill.uid);
			}
			else if (!active && mActiveSkills.Remove(skill.uid))
			{
				mGameScene.SkillDeactivated(skill.uid);
			}
			anyReady |= IsSkillReady(skill);
		}

		if (anyReady != mAnyReady)
		{
			mAnyReady = anyReady;
			GameObject.Find("UI Root").GetComponent<GameUI>().SetSwapButtonBlink(anyReady);
		}
	}
}
