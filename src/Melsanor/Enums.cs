namespace Melsanor
{
	// Sound effects played through SoundManager.PlayFx.
	public enum FX
	{
		Button,
		Collect_Btn,
		Collect_Coin,
		Skill_Gold,
		Bulldozer,
		Chef_Succ,
		NegoOK,
		NegoFail,
	}

	// Background music: the normal loop, and the one played while the Boost skill is active.
	public enum BG
	{
		BG_NORMAL,
		BG_BOOST,
	}

	public enum TUTORIAL_STEP
	{
		FIRST_COMMENT,
		WAIT_FOR_GUEST,
		GUEST_ENTERED,
		WAIT_FOR_BUBBLE,
		TAP_BUBBLE,
		WAIT_FOR_GO_OUT,
		TAP_COLLECT_BTN,
		WAIT_FOR_COLLECT,
		TAP_FOOD_MENU_1,
		TAP_FOOD_UPGRADE,
		TAP_FOOD_UPGRADE2,
		TAP_STORE_MENU,
		TAP_STORE_UPGRADE,
		TAP_FOOD_MENU_2,
		TAP_FOOD_LEARN,
		TAP_CHEF_MENU,
		TAP_CHEF_TO_HIRE,
		TAP_NEGOTIATE_BTN,
		SLIDE_TO_MAX,
		TAP_NEGOTIATE_CONFIRM,
		WAIT_FOR_NEGO_RESULT,
		TAP_CHEF_LOCATE_BTN,
		TAP_STORE_TO_LOCATE,
		TAP_BUILD_BTN,
		TAP_BUILD_CONFIRM,
		TAP_SKILL_SWAP_BTN,
		TAP_SKILL_USE_BTN1,
		TAP_SKILL_USE_BTN2,
		TAP_SKILL_SWAP_BTN2,
		EXPLAIN_SKILL_MENU,
		EXPLAIN_QUEST_MENU,
		TAP_BALLON,
		LAST_COMMENT,
	}

	// The chef search cycle: nothing running, a search timer running, applicants waiting.
	public enum HIRE_STATE
	{
		NONE,
		SEARCHING,
		SEARCH_FINISHED,
	}

	// What a skill button shows.
	public enum SKILL_STATE
	{
		NOT_LEARNED,
		ACTIVE,
		READY,
		NOT_READY,
	}

	// The button of a chef list cell that was tapped.
	public enum ChefListBtn
	{
		BuySlot,
		Levelup,
		Fire,
		Locate,
		GradeUp,
	}

	// The button of a store list cell that was tapped.
	public enum StoreBtn
	{
		Levelup,
		Destroy,
	}

	// Only the type of MenuCell_Food's field mState, which nothing reads or sets.
	public enum STATE
	{
	}

	// What a share dialog is about.
	public enum ShareType
	{
		BUILD,
		CHEF,
		SKILL,
		REGION,
	}

	// Dialog_Build_ListItem imports this namespace; nothing in it is used.
	namespace Util
	{
	}
}
