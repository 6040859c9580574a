// The game's protobuf messages (namespace Protocol), written for protobuf-net with only the fields
// the game's code reads or writes. Field numbers follow the order of the fields here.
using System.Collections.Generic;
using ProtoBuf;

namespace Protocol
{
	// In the order of every switch over it; (int)type is a layout slot and (FoodType)0..35 are probed.
	public enum FoodType
	{
		/// <summary>
		/// Each member is written to the wire as its integer, so an existing member must keep its
		/// number for saved and shipped data to read back. MEXICAN = 8 is the highest named value,
		/// so casting 9 to 35 gives a FoodType with no name.
		/// </summary>
		KOREAN = 0,
		AMERICAN = 1,
		JAPANESE = 2,
		ITALIAN = 3,
		CAFE = 4,
		CHINESE = 5,
		THAI = 6,
		FRENCH = 7,
		MEXICAN = 8,
	}

	public enum PriceType
	{
		/// <summary>
		/// A price whose type field is absent reads as PRICE_GOLD, because protobuf-net leaves an
		/// absent enum field at its zero value.
		/// </summary>
		PRICE_GOLD = 0,
		PRICE_DIA = 1,
		PRICE_POINT = 2,
		PRICE_DOLLAR = 3,
	}

	public enum SkillType
	{
		Rich = 0,
		Boost = 1,
		Gold = 2,
		SkillType_Store = 3,
	}

	// Messages of the game data (MsgGameData, read from gamedata_v5.pb)
	[ProtoContract]
	public class MsgGameData
	{
		/// <summary>
		/// Each list starts empty, and protobuf-net adds the entries of its repeated field to that
		/// list, so a file without a section gives an empty list, not null. The ProtoMember numbers
		/// identify the data, not the field names: a name can change freely, but a changed number
		/// or type makes existing files read wrongly or fail.
		/// </summary>
		[ProtoMember(1)] public List<MsgUid> uids = new List<MsgUid>();
		[ProtoMember(2)] public List<MsgSetting> settings = new List<MsgSetting>();
		[ProtoMember(3)] public List<MsgFood> foods = new List<MsgFood>();
		[ProtoMember(4)] public List<MsgChef> chefs = new List<MsgChef>();
		[ProtoMember(5)] public List<MsgChefStat> chefStats = new List<MsgChefStat>();
		[ProtoMember(6)] public List<MsgChefGrade> chefGrades = new List<MsgChefGrade>();
		[ProtoMember(7)] public List<MsgChefSales> chefSales = new List<MsgChefSales>();
		[ProtoMember(8)] public List<MsgStore> stores = new List<MsgStore>();
		[ProtoMember(9)] public List<MsgGuest> guests = new List<MsgGuest>();
		[ProtoMember(10)] public List<MsgTip> tips = new List<MsgTip>();
		[ProtoMember(11)] public List<MsgFloor> floors = new List<MsgFloor>();
		[ProtoMember(12)] public List<MsgSkill> skills = new List<MsgSkill>();
		[ProtoMember(13)] public List<MsgQuest> quests = new List<MsgQuest>();
		[ProtoMember(14)] public List<MsgShopItem> shopItems = new List<MsgShopItem>();
		[ProtoMember(15)] public List<MsgAchievement> achievements = new List<MsgAchievement>();
		[ProtoMember(16)] public List<MsgNickName> nicknames = new List<MsgNickName>();
		[ProtoMember(17)] public List<MsgResearch> researches = new List<MsgResearch>();
		[ProtoMember(18)] public List<MsgResource> resources = new List<MsgResource>();
		[ProtoMember(19)] public List<MsgRegion> regions = new List<MsgRegion>();
	}

	[ProtoContract]
	public class MsgUid
	{
		/// <summary>
		/// Pairs a uint uid with a string form; when absent, they read as 0 and null.
		/// </summary>
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public string str_uid;
	}

	[ProtoContract]
	public class MsgSetting
	{
		/// <summary>
		/// Slots absent from the data read as 0, 0f or null, so a reader must know which slot a
		/// given uid uses.
		/// </summary>
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public int v_int;
		[ProtoMember(3)] public float v_float;
		[ProtoMember(4)] public string v_string;
	}

	[ProtoContract]
	public class MsgPrice
	{
		[ProtoMember(1)] public PriceType type;
		/// <summary>
		/// price and price_upper are each stored as an unsigned varint, covering 0 to
		/// ulong.MaxValue.
		/// </summary>
		[ProtoMember(2)] public ulong price;
		[ProtoMember(3)] public ulong price_upper;
		/// <summary>
		/// These two strings read as null when absent, while the numeric fields read as 0.
		/// </summary>
		[ProtoMember(4)] public string priceString;
		[ProtoMember(5)] public string currencyCode;
	}

	[ProtoContract]
	public class MsgUidAndLevel
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public uint lev;
	}

	[ProtoContract]
	public class MsgUidAndAmount
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public uint amount;
	}

	[ProtoContract]
	public class MsgFood
	{
		[ProtoMember(1)] public uint uid;
		/// <summary>
		/// An absent type reads as KOREAN, the zero member.
		/// </summary>
		[ProtoMember(2)] public FoodType type;
		[ProtoMember(3)] public string name;
		[ProtoMember(4)] public string desc;
		[ProtoMember(5)] public string icon;
		[ProtoMember(6)] public string icon_small;
		[ProtoMember(7)] public uint required_level;
		/// <summary>
		/// An absent nested message stays null. So required_food, and every single MsgPrice,
		/// MsgUidAndLevel or MsgUidAndAmount field below, needs a null check before use.
		/// </summary>
		[ProtoMember(8)] public MsgUidAndLevel required_food;
		/// <summary>
		/// Entries keep the order in which they were written, so an index into upgrade_list stays
		/// the same after a round trip.
		/// </summary>
		[ProtoMember(9)] public List<MsgFoodUpgrade> upgrade_list = new List<MsgFoodUpgrade>();
	}

	[ProtoContract]
	public class MsgFoodUpgrade
	{
		[ProtoMember(1)] public ulong sell_price;
		[ProtoMember(2)] public MsgPrice learn_cost;
	}

	[ProtoContract]
	public class MsgChef
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public FoodType type;
		[ProtoMember(3)] public uint grade;
		[ProtoMember(4)] public bool isHidden;
		[ProtoMember(5)] public string name;
		[ProtoMember(6)] public string prefix;
		[ProtoMember(7)] public string prefab;
		[ProtoMember(8)] public string icon;
		[ProtoMember(9)] public string idle_sprite;
		[ProtoMember(10)] public string dialog_success;
		[ProtoMember(11)] public string dialog_fail;
		/// <summary>
		/// Its type is the nested enum MsgChef.ChefSkill declared below; an absent value reads as
		/// CHEF_SKILL_AUTOMATIC_COLLECT.
		/// </summary>
		[ProtoMember(12)] public ChefSkill skillType;
		[ProtoMember(13)] public float skill_value;
		[ProtoMember(14)] public string skill_desc;
		[ProtoMember(15)] public uint stat_type;
		[ProtoMember(16)] public float type_bonus;
		[ProtoMember(17)] public ulong cost_min;
		[ProtoMember(18)] public ulong cost_max;
		[ProtoMember(19)] public uint cost_dia;

		public enum ChefSkill
		{
			CHEF_SKILL_AUTOMATIC_COLLECT = 0,
			CHEF_SKILL_INSTANT_SERVING = 1,
			CHEF_SKILL_REDUCE_SALES_REQUIRED_BY_LEV = 2,
			CHEF_SKILL_INCREASE_GUEST_VISIT = 3,
			CHEF_SKILL_STRETCH_THROUH_SALES = 4,
		}
	}

	[ProtoContract]
	public class MsgChefStat
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public float prob_stat_price;
		[ProtoMember(3)] public float prob_stat_guest;
	}

	[ProtoContract]
	public class MsgChefGrade
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public uint grade;
		[ProtoMember(3)] public uint max_lv;
		[ProtoMember(4)] public MsgPrice cost_gradeUp;
		[ProtoMember(5)] public uint initial_stat;
		[ProtoMember(6)] public uint stat_inc;
		[ProtoMember(7)] public float type_bonus_inc;
	}

	[ProtoContract]
	public class MsgChefSales
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public uint lev;
		[ProtoMember(3)] public ulong amount;
	}

	[ProtoContract]
	public class MsgStore
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public FoodType type;
		[ProtoMember(3)] public uint min_floor;
		[ProtoMember(4)] public List<MsgUidAndLevel> build_condition = new List<MsgUidAndLevel>();
		[ProtoMember(5)] public List<MsgStoreUpgrade> upgrade_list = new List<MsgStoreUpgrade>();
	}

	[ProtoContract]
	public class MsgStoreUpgrade
	{
		[ProtoMember(1)] public string name;
		[ProtoMember(2)] public string prefab;
		[ProtoMember(3)] public MsgPrice cost;
		[ProtoMember(4)] public ulong required_sales;
		[ProtoMember(5)] public MsgUidAndLevel levelup_condition;
		[ProtoMember(6)] public uint food_sell;
		[ProtoMember(7)] public ulong gold_capacity;
		[ProtoMember(8)] public float guest_visit;
		/// <summary>
		/// guest_probs holds uid and prob pairs; nothing in the message makes the probs add up to
		/// any total.
		/// </summary>
		[ProtoMember(9)] public List<MsgGuestProb> guest_probs = new List<MsgGuestProb>();
	}

	[ProtoContract]
	public class MsgGuestProb
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public float prob;
	}

	[ProtoContract]
	public class MsgGuest
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public string prefab;
		[ProtoMember(3)] public uint tip;
	}

	[ProtoContract]
	public class MsgTip
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public float prob;
		[ProtoMember(3)] public float rate;
	}

	[ProtoContract]
	public class MsgFloor
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public uint floor;
		[ProtoMember(3)] public float weight_build_cost;
		[ProtoMember(4)] public List<float> chef_grade_probs = new List<float>();
	}

	[ProtoContract]
	public class MsgSkill
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public SkillType type;
		/// <summary>
		/// isActive reads false when absent, as do all bool fields here.
		/// </summary>
		[ProtoMember(3)] public bool isActive;
		[ProtoMember(4)] public string name;
		[ProtoMember(5)] public string desc;
		[ProtoMember(6)] public string icon;
		[ProtoMember(7)] public List<MsgSkillUpgrade> upgrade_list = new List<MsgSkillUpgrade>();
	}

	[ProtoContract]
	public class MsgSkillUpgrade
	{
		[ProtoMember(1)] public uint lev;
		[ProtoMember(2)] public float value;
		[ProtoMember(3)] public float duration;
		[ProtoMember(4)] public float cooltime;
		[ProtoMember(5)] public MsgPrice cost;
	}

	[ProtoContract]
	public class MsgQuest
	{
		[ProtoMember(1)] public uint uid;
		/// <summary>
		/// QuestType and RewardType are nested, so code outside this class names them
		/// MsgQuest.QuestType and MsgQuest.RewardType.
		/// </summary>
		[ProtoMember(2)] public QuestType type;
		[ProtoMember(3)] public uint targetUid;
		/// <summary>
		/// This targetAmount is a ulong, while MsgAchievement.targetAmount is a uint, so a value
		/// copied from here to there must fit in 32 bits.
		/// </summary>
		[ProtoMember(4)] public ulong targetAmount;
		[ProtoMember(5)] public string title;
		[ProtoMember(6)] public string desc;
		[ProtoMember(7)] public string icon;
		[ProtoMember(8)] public RewardType reward_type;
		[ProtoMember(9)] public uint reward_uid;

		public enum QuestType
		{
			COLLECT_BTN_CLICKED = 0,
			BUILT_STORE = 1,
			STORE_LEVEL_UP = 2,
			FOOD_SOLD = 3,
			FOOD_SOLD_NOT_MATCHING = 4,
			REVENUE_PER_SEC = 5,
			SKILL_USED = 6,
			CHEF_FIRED = 7,
			HIRE_SKIPPED = 8,
			BOUGHT_DIAMOND = 9,
			VIDEO_AD_WATCHED = 10,
			FACEBOOK_LOGGED_IN = 11,
		}

		public enum RewardType
		{
			/// <summary>
			/// This is the only member and also the zero value, so a quest with no reward_type in
			/// the data reads as NICK_NAME too.
			/// </summary>
			NICK_NAME = 0,
		}
	}

	[ProtoContract]
	public class MsgAchievement
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public AchievementType type;
		[ProtoMember(3)] public uint targetUid;
		[ProtoMember(4)] public uint targetAmount;
		[ProtoMember(5)] public string playstoreId;

		public enum AchievementType
		{
			NUMBER_OF_ALL_STORES = 0,
			STORE = 1,
			NUMBER_OF_CHEFS_BY_GRADE = 2,
		}
	}

	[ProtoContract]
	public class MsgShopItem
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public ShopItemType type;
		[ProtoMember(3)] public string title;
		[ProtoMember(4)] public string desc;
		[ProtoMember(5)] public string icon;
		[ProtoMember(6)] public string button_text;
		[ProtoMember(7)] public MsgPrice price;
		[ProtoMember(8)] public ulong amount;
		/// <summary>
		/// There is a separate product id for each of the two stores; either one reads as null when
		/// the data leaves it out.
		/// </summary>
		[ProtoMember(9)] public string product_id_playstore;
		[ProtoMember(10)] public string product_id_appstore;

		public enum ShopItemType
		{
			Dia = 0,
			RANDOM = 1,
			ShopItem_VideoAd = 2,
			ShopItem_OfferWall = 3,
		}
	}

	[ProtoContract]
	public class MsgNickName
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public string spriteName;
	}

	[ProtoContract]
	public class MsgResearch
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public FoodType type;
		[ProtoMember(3)] public bool isHidden;
		[ProtoMember(4)] public string title;
		[ProtoMember(5)] public string icon;
		[ProtoMember(6)] public BonusType bonusType;
		[ProtoMember(7)] public float bonusValue;
		[ProtoMember(8)] public List<uint> required_resources = new List<uint>();

		public enum BonusType
		{
			Price = 0,
			Critical = 1,
			BuildCost = 2,
			UpgradeCost = 3,
		}
	}

	[ProtoContract]
	public class MsgResource
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public string icon;
		[ProtoMember(3)] public float prob;
	}

	[ProtoContract]
	public class MsgRegion
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public string title;
		[ProtoMember(3)] public string groundSprite;
		[ProtoMember(4)] public string bgSprite;
		[ProtoMember(5)] public string bgColor;
		[ProtoMember(6)] public MsgPrice cost;
		[ProtoMember(7)] public MsgPrice cost_quick;
		[ProtoMember(8)] public MsgUidAndAmount required_region;
		[ProtoMember(9)] public ulong required_revenue;
	}

	// Messages of the user's save (MsgUser)
	[ProtoContract]
	public class MsgUser
	{
		/// <summary>
		/// This is the save. Its lists start empty as in MsgGameData, and fields 1 to 37 must keep
		/// their numbers for saves already written to load.
		/// </summary>
		[ProtoMember(1)] public uint user_id;
		[ProtoMember(2)] public string name;
		[ProtoMember(3)] public string private_key;
		[ProtoMember(4)] public string public_key;
		[ProtoMember(5)] public ulong gold;
		[ProtoMember(6)] public ulong gold_upper;
		[ProtoMember(7)] public ulong gem;
		[ProtoMember(8)] public uint chef_capacity;
		[ProtoMember(9)] public uint chef_hire_count;
		[ProtoMember(10)] public bool tutorial_finished;
		[ProtoMember(11)] public float playtime;
		[ProtoMember(12)] public List<MsgUserFood> foods = new List<MsgUserFood>();
		[ProtoMember(13)] public List<MsgUserStore> stores = new List<MsgUserStore>();
		[ProtoMember(14)] public List<ulong> stored_gold = new List<ulong>();
		[ProtoMember(15)] public List<MsgUserSkill> skills = new List<MsgUserSkill>();
		[ProtoMember(16)] public List<string> skill_used_times = new List<string>();
		[ProtoMember(17)] public List<float> skill_cooltime_remains = new List<float>();
		[ProtoMember(18)] public List<MsgUserChef> chefs = new List<MsgUserChef>();
		/// <summary>
		/// chefs and applied_chefs share the MsgUserChef type but are separate fields, 18 and 19,
		/// so each entry is written under one of them only.
		/// </summary>
		[ProtoMember(19)] public List<MsgUserChef> applied_chefs = new List<MsgUserChef>();
		[ProtoMember(20)] public List<uint> hired_chefs = new List<uint>();
		/// <summary>
		/// chef_appear_time, last_video_ad_time and enter_background_time are kept as plain
		/// strings. Their format is whatever the writing code produces, and protobuf-net does not
		/// check it.
		/// </summary>
		[ProtoMember(21)] public string chef_appear_time;
		[ProtoMember(22)] public List<MsgUserQuest> quests = new List<MsgUserQuest>();
		[ProtoMember(23)] public List<uint> completed_quest = new List<uint>();
		[ProtoMember(24)] public List<uint> resources = new List<uint>();
		[ProtoMember(25)] public List<MsgUserRegion> regions = new List<MsgUserRegion>();
		[ProtoMember(26)] public List<MsgUserResearch> researches = new List<MsgUserResearch>();
		[ProtoMember(27)] public List<MsgUserNickName> nicknames = new List<MsgUserNickName>();
		[ProtoMember(28)] public uint selected_nickname;
		[ProtoMember(29)] public List<MsgFacebookFriend> facebook_friends = new List<MsgFacebookFriend>();
		/// <summary>
		/// protobuf-net writes nothing for an empty list, so an empty facebook_friends list cannot
		/// be told apart from one that was never set; this flag is stored on its own.
		/// </summary>
		[ProtoMember(30)] public bool facebook_friends_saved;
		[ProtoMember(31)] public bool cleared_facebook_data;
		[ProtoMember(32)] public bool recieved_facebook_reward;
		[ProtoMember(33)] public string last_video_ad_time;
		[ProtoMember(34)] public uint banner_ad_click_count;
		[ProtoMember(35)] public bool refused_localpush;
		[ProtoMember(36)] public bool is_muted;
		[ProtoMember(37)] public string enter_background_time;
	}

	[ProtoContract]
	public class MsgUserChef
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public uint star;
		[ProtoMember(3)] public uint lev;
		[ProtoMember(4)] public uint floor;
		[ProtoMember(5)] public uint region;
		/// <summary>
		/// sales_count and the cost fields are ulong varints, and each cost is split into a value
		/// and an _upper value, the same way MsgPrice stores its price.
		/// </summary>
		[ProtoMember(6)] public ulong sales_count;
		[ProtoMember(7)] public ulong cost_min;
		[ProtoMember(8)] public ulong cost_min_upper;
		[ProtoMember(9)] public ulong cost_max;
		[ProtoMember(10)] public ulong cost_max_upper;
		[ProtoMember(11)] public uint stat_price;
		[ProtoMember(12)] public uint stat_guest;
		[ProtoMember(13)] public uint stat_speed;
		[ProtoMember(14)] public float stat_type_bonus;
		[ProtoMember(15)] public bool is_facebook_friend;
		[ProtoMember(16)] public string facebook_uid;
	}

	[ProtoContract]
	public class MsgUserStore
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public uint lev;
		[ProtoMember(3)] public uint floor;
		[ProtoMember(4)] public uint region;
		[ProtoMember(5)] public ulong total_sales_count;
		[ProtoMember(6)] public ulong total_sales_revenue;
	}

	[ProtoContract]
	public class MsgUserFood
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public uint lev;
	}

	[ProtoContract]
	public class MsgUserSkill
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public uint lev;
	}

	[ProtoContract]
	public class MsgUserQuest
	{
		[ProtoMember(1)] public uint uid;
		[ProtoMember(2)] public ulong complete_amount;
	}

	[ProtoContract]
	public class MsgUserRegion
	{
		[ProtoMember(1)] public uint uid;
	}

	[ProtoContract]
	public class MsgUserResearch
	{
		[ProtoMember(1)] public uint uid;
	}

	[ProtoContract]
	public class MsgUserNickName
	{
		[ProtoMember(1)] public uint uid;
	}

	[ProtoContract]
	public class MsgFacebookFriend
	{
		/// <summary>
		/// Unlike every other uid in these messages, this one is a string.
		/// </summary>
		[ProtoMember(1)] public string uid;
		[ProtoMember(2)] public string name;
		[ProtoMember(3)] public string photoPath;
	}
}
