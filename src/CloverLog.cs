// Formatted logging for the table view.
public static class CloverLog
{
	public static void LogError(string format, params object[] args)
	{
		UnityEngine.Debug.LogError(string.Format(format, args));
	}
}
