namespace Clover
{
	public static class StringHelper
	{
		public static bool IsAllWhiteSpace(string str)
		{
			foreach (char c in str)
			{
				if (!char.IsWhiteSpace(c))
					return false;
			}
			return true;
		}

		// Drops '[' and ']' so a name cannot carry NGUI markup such as [FF0000].
		public static string RemoveBracketFromString(string str)
		{
			return str.Replace("[", string.Empty).Replace("]", string.Empty);
		}
	}
}
