/// <summary>
/// The game's fixed settings. useDownloadData is false until IntroScene turns it on, so a Game
/// scene started directly loads the game data from Resources itself.
/// </summary>
public static class Constants
{
	public static bool useDownloadData = false;

	// An "_android" id makes the patcher ask for the phone list: {patch host}/version/{CmsID}_gals.
	public const string CmsID = "restaurant_android";
	public const string AppID = "com.example.restaurant";
	public const string ResourceDomain = "http://patch.example";
	public const string LeaderboardID = "leaderboard_revenue";

	// Uids (MsgUid.uid) of the active skills that raise guest visits and sale prices.
	public const uint GuestUpActiveSkillUid = 3003;
	public const uint PriceUpActiveSkillUid = 3004;

	// Gold is kept as GoldUpper blocks of this size plus the rest; the Korean unit str.unit.4
	// (10^16) is the upper unit, shown after the upper part.
	public const ulong GoldUnitConvertThreshold = 10000000000000000;

	public const int MaxResourceCount = 99;
}
