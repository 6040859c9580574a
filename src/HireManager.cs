using System;
using Melsanor;
using SSUnityGameLib;

/// <summary>
/// The chef hiring cycle on top of UserDataManager's search data: a search runs until
/// user.chef_appear_time, then three applicants wait in user.applied_chefs until one is hired or
/// they are skipped, and a new search starts.
/// </summary>
public class HireManager
{
	private static HireManager mInstance;
	public static HireManager instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new HireManager();
			}
			return mInstance;
		}
	}

	private const string LocalPushSearchFinished = "localpush_search_finished";

	public HIRE_STATE GetHireState()
	{
		if (UserDataManager.instance.IsWaitingForNegotiate())
		{
			return HIRE_STATE.SEARCH_FINISHED;
		}
		if (UserDataManager.instance.IsSearchingChefs())
		{
			return HIRE_STATE.SEARCHING;
		}
		return HIRE_STATE.NONE;
	}

	/// <summary>
	/// Starts a new search and, unless the user refused reminders, schedules one for its end.
	/// </summary>
	public void StartSearching()
	{
		UserDataManager.instance.StartSearching();

		if (!UserDataManager.instance.user.refused_localpush)
		{
			DateTime when = Convert.ToDateTime(UserDataManager.instance.user.chef_appear_time);
			SSUnityGameLocalPush.RemoveLocalPush(LocalPushSearchFinished);
			SSUnityGameLocalPush.AddLocalPush(LocalPushSearchFinished, when.ToString("yyyyMMddHHmmss"), StringTable.Get("str.localpush.search.finished"), 1, string.Empty);
		}
	}

	/// <summary>
	/// Ends the search with applicants. Applicants already waiting are kept, not rolled again.
	/// </summary>
	public void SearchFinished()
	{
		if (!UserDataManager.instance.IsWaitingForNegotiate())
		{
			UserDataManager.instance.SearchFinished();
			SSUnityGameLocalPush.RemoveLocalPush(LocalPushSearchFinished);
		}
	}

	/// <summary>
	/// After a resume, a slot purchase or a data replace: a search whose time is up is finished,
	/// and a new one starts when neither a search nor applicants are there.
	/// </summary>
	public void CheckState()
	{
		HIRE_STATE state = GetHireState();
		if (state == HIRE_STATE.SEARCHING && UserDataManager.instance.GetRemainingTimeToSearch() >= 0)
		{
			SearchFinished();
		}
		else if (state == HIRE_STATE.NONE)
		{
			StartSearching();
		}
	}
}
