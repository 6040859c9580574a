using System;
using UnityEngine;
using Protocol;
using Melsanor;

/// <summary>
/// Counts game events toward the quests. Each hook raises MsgUserQuest.complete_amount of the
/// quests of its type (a quest with a targetUid counts only that food); a quest reaching its
/// targetAmount is completed once: it goes into user.completed_quest, its nickname reward is
/// granted, the complete dialog and the quest badge are shown and the user is saved.
/// </summary>
public class QuestManager
{
	private static QuestManager mInstance;
	public static QuestManager instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new QuestManager();
			}
			return mInstance;
		}
	}

	public bool IsQuestComplete(MsgQuest quest)
	{
		return UserDataManager.instance.user.completed_quest.Contains(quest.uid) ||
			UserDataManager.instance.GetProgressAmount(quest) >= quest.targetAmount;
	}

	public void BoughtDiamond(ulong amount) { Progress(MsgQuest.QuestType.BOUGHT_DIAMOND, 0, p => p + amount); }
	public void BuiltStore() { Progress(MsgQuest.QuestType.BUILT_STORE, 0, p => p + 1); }
	public void CollectBtnClicked() { Progress(MsgQuest.QuestType.COLLECT_BTN_CLICKED, 0, p => p + 1); }
	public void FacebookLoggedIn() { Progress(MsgQuest.QuestType.FACEBOOK_LOGGED_IN, 0, p => p + 1); }
	public void SkillUsed() { Progress(MsgQuest.QuestType.SKILL_USED, 0, p => p + 1); }
	public void VideoAdWatched() { Progress(MsgQuest.QuestType.VIDEO_AD_WATCHED, 0, p => p + 1); }
	public void ChefFired() { Progress(MsgQuest.QuestType.CHEF_FIRED, 0, p => p + 1); }
	public void StoreLevelUp() { Progress(MsgQuest.QuestType.STORE_LEVEL_UP, 0, p => p + 1); }
	public void HireSkipped() { Progress(MsgQuest.QuestType.HIRE_SKIPPED, 0, p => p + 1); }
	public void FoodSold(MsgFood food) { Progress(MsgQuest.QuestType.FOOD_SOLD, food.uid, p => p + 1); }
	public void FoodSoldNotMatching(MsgFood food) { Progress(MsgQuest.QuestType.FOOD_SOLD_NOT_MATCHING, food.uid, p => p + 1); }

	/// <summary>
	/// Revenue quests keep the best revenue per second reached.
	/// </summary>
	public void RevenuePerSecUpdated(ulong revenue) { Progress(MsgQuest.QuestType.REVENUE_PER_SEC, 0, p => Math.Max(p, revenue)); }

	private void Progress(MsgQuest.QuestType type, uint targetUid, Func<ulong, ulong> next)
	{
		foreach (MsgQuest quest in GameDataManager.instance.quests)
		{
			if (quest.type != type || (quest.targetUid != 0 && quest.targetUid != targetUid) || IsQuestComplete(quest))
			{
				continue;
			}

			MsgUserQuest userQuest = UserDataManager.instance.GetUserQuestByUid(quest.uid);
			userQuest.complete_amount = next(userQuest.complete_amount);

			if (IsQuestComplete(quest))
			{
				Complete(quest);
			}
		}
	}

	private void Complete(MsgQuest quest)
	{
		UserDataManager.instance.user.completed_quest.Add(quest.uid);

		if (quest.reward_type == MsgQuest.RewardType.NICK_NAME && !UserDataManager.instance.HasNickName(quest.reward_uid))
		{
			MsgUserNickName nickname = new MsgUserNickName();
			nickname.uid = quest.reward_uid;
			UserDataManager.instance.user.nicknames.Add(nickname);
		}

		Utils.ShowQuestCompleteDialog(quest);
		GameObject.Find("UI Root").GetComponent<GameUI>().ShowQuestBadge = true;
		UserDataManager.instance.SaveUser();
	}
}
