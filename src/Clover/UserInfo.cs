namespace Clover
{
	// The chat identity of the player: name, id (0 until one is given), grade and the channel
	// joined (0 when in no room).
	public class UserInfo
	{
		public string userName;
		public int userId;
		public int userGrade;
		public int currChannel;

		public UserInfo(string name)
		{
			userName = name;
		}

		public void Set(string name, int id, int grade)
		{
			userName = name;
			userId = id;
			userGrade = grade;
		}
	}
}
