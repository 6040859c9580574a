namespace Melsanor
{
	/// <summary>
	/// The live currencies of the user, kept masked in memory with a per-instance key, built from
	/// MsgUser and copied back into it by UserDataManager before a save. MsgUser holds no star
	/// (point) count, so Star starts at 0.
	/// </summary>
	public class UserEncData
	{
		private readonly ulong mKey = (ulong)new System.Random().NextInt64();
		private ulong mGold, mGoldUpper, mGem, mStar;
		private uint mChefCap;

		public UserEncData(Protocol.MsgUser user)
		{
			Gold = user.gold;
			GoldUpper = user.gold_upper;
			Gem = user.gem;
			ChefCap = user.chef_capacity;
			Star = 0;
		}

		public ulong Gold { get { return mGold ^ mKey; } set { mGold = value ^ mKey; } }
		public ulong GoldUpper { get { return mGoldUpper ^ mKey; } set { mGoldUpper = value ^ mKey; } }
		public ulong Gem { get { return mGem ^ mKey; } set { mGem = value ^ mKey; } }
		public ulong Star { get { return mStar ^ mKey; } set { mStar = value ^ mKey; } }
		public uint ChefCap { get { return mChefCap ^ (uint)mKey; } set { mChefCap = value ^ (uint)mKey; } }
	}
}
