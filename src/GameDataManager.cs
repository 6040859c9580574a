/*
 * Loads the game's static data table from a serialized MsgGameData, taken either from a downloaded
 * file or from a bundled text asset, and indexes it by uid for fast lookup. Before indexing,
 * entries whose art cannot be found are dropped, so the foods, chefs, stores, guests and quests
 * that are kept match the resources that exist. LoadGameData must run before any other member: the
 * list properties read mGameData directly, and the Get methods read maps that only LoadGameData
 * fills. Uid lookups return null, 0 or an empty string on a miss, and scans over a list return its
 * first match.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

using Protocol;
using Melsanor;

public class GameDataManager : ScriptableObject 
{
	/// <summary>
	/// Single shared instance, created on first access through the instance property.
	/// </summary>
	private static GameDataManager mInstance;
    private MsgGameData mGameData;
    /// <summary>
    /// The uid, string-to-uid and uid-to-string maps are filled in one pass over mGameData.uids, so
    /// the two string maps stay inverse to each other.
    /// </summary>
    private Dictionary<uint, MsgUid> mUidMap = new Dictionary<uint, MsgUid>();
    private Dictionary<string, uint> mStrToUidMap = new Dictionary<string, uint>();
    private Dictionary<uint, string> mUidToStrMap = new Dictionary<uint, string>();
    /// <summary>
    /// Filled before resource pruning. The maps after it are filled only after pruning, so they
    /// never hold entries that were removed.
    /// </summary>
    private Dictionary<uint, MsgSetting> mSettingMap = new Dictionary<uint, MsgSetting>();
    private Dictionary<uint, MsgFood> mFoodMap = new Dictionary<uint, MsgFood>();
    private Dictionary<uint, MsgChef> mChefMap = new Dictionary<uint, MsgChef>();
    private Dictionary<uint, MsgChefStat> mChefStatMap = new Dictionary<uint, MsgChefStat>();
    private Dictionary<uint, MsgChefGrade> mChefGradeMap = new Dictionary<uint, MsgChefGrade>();
    private Dictionary<uint, MsgChefSales> mChefSalesMap = new Dictionary<uint, MsgChefSales>();
    private Dictionary<uint, MsgStore> mStoreMap = new Dictionary<uint, MsgStore>();
    private Dictionary<uint, MsgGuest> mGuestMap = new Dictionary<uint, MsgGuest>();
    private Dictionary<uint, MsgTip> mTipMap = new Dictionary<uint, MsgTip>();
    private Dictionary<uint, MsgFloor> mFloorMap = new Dictionary<uint, MsgFloor>();
    private Dictionary<uint, MsgSkill> mSkillMap = new Dictionary<uint, MsgSkill>();
    private Dictionary<uint, MsgQuest> mQuestMap = new Dictionary<uint, MsgQuest>();
    private Dictionary<uint, MsgAchievement> mAchievementtMap = new Dictionary<uint, MsgAchievement>();
    private Dictionary<uint, MsgShopItem> mShopItemMap = new Dictionary<uint, MsgShopItem>();
    private Dictionary<uint, MsgNickName> mNicknameMap = new Dictionary<uint, MsgNickName>();
    private Dictionary<uint, MsgResearch> mResearchMap = new Dictionary<uint, MsgResearch>();
    private Dictionary<uint, MsgResource> mResourceMap = new Dictionary<uint, MsgResource>();
	private Dictionary<uint, MsgRegion> mRegionMap = new Dictionary<uint, MsgRegion>();



	/// <summary>
	/// ScriptableObject instances are made through CreateInstance, not a constructor. The instance
	/// is built on first read and reused after that, but it holds no data until LoadGameData is
	/// called on it.
	/// </summary>
	public static GameDataManager instance
	{
		get
		{
			if(mInstance == null)
			{
				mInstance = ScriptableObject.CreateInstance<GameDataManager>();
			}
			return mInstance;
		}
	}

    /// <summary>
    /// Returns the live list inside mGameData, not a copy, so changes made by callers affect every
    /// later reader. This also applies to the other list properties below.
    /// </summary>
    public List<MsgFood> foods
    {
        get { return this.mGameData.foods; }
    }
    
    /// <summary>
    /// With includeHidden true, the live chefs list is returned. Otherwise a new list holding only
    /// chefs whose isHidden is false is returned, in their original order.
    /// </summary>
    public List<MsgChef> GetChefList(bool includeHidden)
    {
        if (includeHidden)
            return this.mGameData.chefs;
        List<MsgChef> chef_list = new List<MsgChef>();
        foreach (MsgChef chef in this.mGameData.chefs)
        {
            if (!chef.isHidden)
                chef_list.Add(chef);
        }
        return chef_list;
    }
    
    public List<MsgChefStat> chef_stats
    {
        get { return this.mGameData.chefStats; }
    }
    
    public List<MsgChefGrade> chefs_grades
    {
        get { return this.mGameData.chefGrades; }
    }
    
    public List<MsgChefSales> chefs_sales
    {
        get { return this.mGameData.chefSales; }
    }
    
    public List<MsgStore> stores
    {
        get { return this.mGameData.stores; }
    }
    
    public List<MsgGuest> guests
    {
        get { return this.mGameData.guests; }
    }
    
    public List<MsgTip> tips
    {
        get { return this.mGameData.tips; }
    }
    
    public List<MsgFloor> floors
    {
        get { return this.mGameData.floors; }
    }
    
    public List<MsgSkill> skills
    {
        get { return this.mGameData.skills; }
    }
    
    public List<MsgQuest> quests
    {
        get { return this.mGameData.quests; }
    }
    
    public List<MsgShopItem> shopItems
    {
        get { return this.mGameData.shopItems; }
    }
    
    public List<MsgAchievement> achievements
    {
        get { return this.mGameData.achievements; }
    }
    
    public List<MsgNickName> nicknames
    {
        get { return this.mGameData.nicknames; }
    }
    
    public List<MsgResearch> researches
    {
        get { return this.mGameData.researches; }
    }
    
    public List<MsgResource> resources
    {
        get { return this.mGameData.resources; }
    }
    
    public List<MsgRegion> regions
    {
        get { return this.mGameData.regions; }
    }

    /// <summary>
    /// Must be called once. The maps are never cleared, so a second call adds the same uids again
    /// and Dictionary.Add throws ArgumentException. A duplicate uid inside any one list also throws
    /// on the first load.
    /// </summary>
    public void LoadGameData()
    {
        if (Constants.useDownloadData)
        {
            var path = LoginManager.Instance.GetFileFullPath("gamedata_v5.pb");
            // An empty path means the data file could not be provided. A dialog is shown instead,
            // with its title and message chosen by system language, and the app quits when the
            // dialog is dismissed. The early return leaves mGameData null and every map empty.
            if (string.IsNullOrEmpty(path))
            {
                string title = Application.systemLanguage == SystemLanguage.Korean ? "알림" : "Notice";
                string result = Application.systemLanguage == SystemLanguage.Korean ? "네트워크 연결을 확인 후 다시 실행해 주세요." : "Please check your network condition and try again.";
                var go = Utils.ShowDialog("UI/Dialog_Single",
                                    title, result, string.Empty, string.Empty, true, false);
                Dialog dialog = go.GetComponent<Dialog>();
                dialog.OnDissMiss = (confirm) =>
                {
                    Application.Quit();
                };
                return;
            }

            byte[] buffer = File.ReadAllBytes(path);
            {
                Protocol.Serializer serializer = new Protocol.Serializer();
                MemoryStream stream = new MemoryStream(buffer);
                // The "as" cast gives null if the stream does not hold a MsgGameData. The first
                // foreach below would then throw on mGameData.uids.
                mGameData = serializer.Deserialize(stream, null, typeof(MsgGameData)) as MsgGameData;
            }
        }
        else
        {
            // The bundled copy is loaded through ResourceManager and read from the TextAsset's raw
            // bytes, so it goes through the same deserializer as the downloaded file.
            TextAsset txtAsset = ResourceManager.instance.Load("CommonData/gamedata", null) as TextAsset;
            Protocol.Serializer serializer = new Protocol.Serializer();
            MemoryStream stream = new MemoryStream(txtAsset.bytes);
            mGameData = serializer.Deserialize(stream, null, typeof(MsgGameData)) as MsgGameData;

        }

        // build game data and language map
        foreach (MsgUid uid in mGameData.uids)
        {
            mUidMap.Add(uid.uid, uid);
            mStrToUidMap.Add(uid.str_uid, uid.uid);
            mUidToStrMap.Add(uid.uid, uid.str_uid);
        }
        
        foreach (MsgSetting setting in mGameData.settings)
        {
            mSettingMap.Add(setting.uid, setting);
        }

        //	Resources에 리소스가 존재하지 않으면 GameData에서 삭제
        CheckResourcesAndRemoveData();
        
        foreach (MsgFood food in mGameData.foods)
        {
            mFoodMap.Add(food.uid, food);
        }
        
        foreach (MsgChef chef in mGameData.chefs)
        {
            mChefMap.Add(chef.uid, chef);
        }
        
        foreach (MsgChefStat chef_stat in mGameData.chefStats)
        {
            mChefStatMap.Add(chef_stat.uid, chef_stat);
        }
        
        foreach (MsgChefGrade chef_grdae in mGameData.chefGrades)
        {
            mChefGradeMap.Add(chef_grdae.uid, chef_grdae);
        }
        
        foreach (MsgChefSales chef_sales in mGameData.chefSales)
        {
            mChefSalesMap.Add(chef_sales.uid, chef_sales);
        }
        
        foreach (MsgStore store in mGameData.stores)
        {
            mStoreMap.Add(store.uid, store);
        }
        
        foreach (MsgGuest guest in mGameData.guests)
        {
            mGuestMap.Add(guest.uid, guest);
        }
        
        foreach (MsgTip tip in mGameData.tips)
        {
            mTipMap.Add(tip.uid, tip);
        }
        
        foreach (MsgFloor floor in mGameData.floors)
        {
            mFloorMap.Add(floor.uid, floor);
        }
        
        foreach (MsgSkill skill in mGameData.skills)
        {
            mSkillMap.Add(skill.uid, skill);
        }

        MsgShopItem randomJewel = null;
        foreach (MsgShopItem shopItem in mGameData.shopItems)
        {
            if (shopItem.type == MsgShopItem.ShopItemType.RANDOM)
            {
                randomJewel = shopItem;
                break;
            }
        }
        foreach (MsgShopItem shopItem in mGameData.shopItems)
        {
            mShopItemMap.Add(shopItem.uid, shopItem);
        }

        foreach (MsgQuest quest in mGameData.quests)
        {
            mQuestMap.Add(quest.uid, quest);
        }
        
        foreach (MsgAchievement achievement in mGameData.achievements)
        {
            mAchievementtMap.Add(achievement.uid, achievement);
        }
        
        foreach (MsgNickName nickname in mGameData.nicknames)
        {
            mNicknameMap.Add(nickname.uid, nickname);
        }

        foreach (MsgResearch research in mGameData.researches)
        {
            mResearchMap.Add(research.uid, research);
        }

        foreach (MsgResource resource in mGameData.resources)
        {
            mResourceMap.Add(resource.uid, resource);
        }

        foreach (MsgRegion region in mGameData.regions)
        {
            mRegionMap.Add(region.uid, region);
        }
    }

    public MsgFood GetFood(uint uid)
    {
        MsgFood food = null;
        mFoodMap.TryGetValue(uid, out food);
        return food;
    }
    
    public MsgChef GetChef(uint uid)
    {
        MsgChef chef = null;
        mChefMap.TryGetValue(uid, out chef);
        return chef;
    }

    /// <summary>
    /// Resolves the string uid first. An unknown string resolves to 0, so this then looks up chef
    /// uid 0 and returns null unless such a chef exists.
    /// </summary>
    public MsgChef GetChef(string uid)
    {
        uint uid_value = GetUidByString(uid);
        return GetChef(uid_value);
    }

    public MsgChefGrade GetChefGrade(uint uid)
    {
        MsgChefGrade grade = null;
        mChefGradeMap.TryGetValue(uid, out grade);
        return grade;
    }

    /// <summary>
    /// Matches on the grade value stored in each MsgChefGrade, not on its uid. Scans in list order
    /// and returns the first hit, or null.
    /// </summary>
    public MsgChefGrade GetChefGradeByStar(uint star)
    {
        foreach (var item in this.mGameData.chefGrades)
            if (item.grade == star)
                return item;
        return null;
    }
    
    /// <summary>
    /// The chef's grade field is used as a key into the chef grade map, and that entry's grade
    /// value is returned. If the key is missing, grade is null and reading it throws.
    /// </summary>
    public uint GetGrade(MsgChef chef)
    {
        MsgChefGrade grade = GetChefGrade(chef.grade);
        return grade.grade;
    }
    
    /// <summary>
    /// Looks the chef up from the user chef's uid. A chef removed during pruning is not in the chef
    /// map, so chef is null and chef.grade throws.
    /// </summary>
    public uint GetGrade(MsgUserChef userChef)
    {
        MsgChef chef = GetChef(userChef.uid);
        MsgChefGrade grade = GetChefGrade(chef.grade);
        return grade.grade;
    }

    /// <summary>
    /// Returns the amount of the first chefSales entry whose lev equals lev. If no entry matches,
    /// it returns 0, which cannot be told apart from a real requirement of 0.
    /// </summary>
    public ulong GetRequiredSalesAmount(uint lev)
    {
        foreach (var item in this.mGameData.chefSales)
        {
            if (item.lev == lev)
                return item.amount;
        }
        return 0;
    }
    
    public MsgChefStat GetChefStat(uint uid)
    {
        MsgChefStat stat = null;
        mChefStatMap.TryGetValue(uid, out stat);
        return stat;
    }
    
    public MsgStore GetStore(uint uid)
    {
        MsgStore store = null;
        mStoreMap.TryGetValue(uid, out store);
        return store;
    }
    
    /// <summary>
    /// Scans the pruned stores list and returns the first store of the given type, or null.
    /// </summary>
    public MsgStore GetStoreByType(FoodType type)
    {
        foreach (var item in this.stores)
        {
            if (item.type == type)
                return item;
        }
        return null;
    }
    
    public MsgGuest GetGuest(uint uid)
    {
        MsgGuest guest = null;
        mGuestMap.TryGetValue(uid, out guest);
        return guest;
    }
    
    public MsgTip GetTip(uint uid)
    {
        MsgTip tip = null;
        mTipMap.TryGetValue(uid, out tip);
        return tip;
    }
    
    public MsgFloor GetFloor(uint uid)
    {
        MsgFloor floor = null;
        mFloorMap.TryGetValue(uid, out floor);
        return floor;
    }
    
    public MsgSkill GetSkill(uint uid)
    {
        MsgSkill skill = null;
        mSkillMap.TryGetValue(uid, out skill);
        return skill;
    }
    
    public MsgShopItem GetShopItem(uint uid)
    {
        MsgShopItem item = null;
        mShopItemMap.TryGetValue(uid, out item);
        return item;
    }
    
    public MsgQuest GetQuest(uint uid)
    {
        MsgQuest quest = null;
        mQuestMap.TryGetValue(uid, out quest);
        return quest;
    }
    
    public MsgNickName GetNickname(uint uid)
    {
        MsgNickName nick = null;
        mNicknameMap.TryGetValue(uid, out nick);
        return nick;
    }

    public MsgResearch GetResearch(uint uid)
    {
        MsgResearch research = null;
        mResearchMap.TryGetValue(uid, out research);
        return research;
    }

    public MsgResource GetResource(uint uid)
    {
        MsgResource resource = null;
        mResourceMap.TryGetValue(uid, out resource);
        return resource;
    }

    public MsgRegion GetRegion(uint uid)
    {
        MsgRegion region = null;
        mRegionMap.TryGetValue(uid, out region);
        return region;
    }

    /// <summary>
    /// Returns string.Empty both for an unknown uid and for a uid mapped to an empty string.
    /// </summary>
    public string GetStrByUid(uint uid)
    {
        string str = string.Empty;
        if (mUidToStrMap.TryGetValue(uid, out str))
            return str;
        
        return string.Empty;
    }
    
    /// <summary>
    /// Returns 0 for an unknown string. Callers treat 0 as "not found", so a real uid of 0 cannot
    /// be told apart from a miss.
    /// </summary>
    public uint GetUidByString(string str_uid)
    {
        uint uid = 0;
        if (mStrToUidMap.TryGetValue(str_uid, out uid))
            return uid;
        
        return 0;
    }
    
    /// <summary>
    /// Unlike the other uid lookups, a miss here also logs an error before returning null.
    /// </summary>
    public MsgSetting GetSetting(uint uid)
    {
        MsgSetting setting;
        if (mSettingMap.TryGetValue(uid, out setting))
            return setting;
        
        Debug.LogError(string.Format("GetSetting. uid not exist({0})", uid));
        return null;
    }
    
    /// <summary>
    /// A missing string uid logs twice. For example, "X" resolves to 0, GetSetting(0) logs "uid not
    /// exist(0)", and this method then logs "uid not exist(X)". Both happen only if uid 0 itself is
    /// not a setting.
    /// </summary>
    public static MsgSetting GetSetting(String strUid)
    {
        MsgSetting setting = GameDataManager.instance.GetSetting(GameDataManager.instance.GetUidByString(strUid));
        if(setting == null)
        {
            Debug.LogError(string.Format("GetSetting. uid not exist({0})", strUid));
        }
        return setting;
    }
    
    /// <summary>
    /// Filters mGameData.foods by type in list order. The result is a new list and is empty when
    /// nothing matches.
    /// </summary>
    public List<MsgFood> GetFoodListByType(FoodType type, bool showHidden = false)
    {
        List<MsgFood> list = new List<MsgFood>();
        foreach (MsgFood food in mGameData.foods)
        {
            if (food.type == type)
            {
                list.Add(food);
            }
        }
        return list;
    }
    
    public List<MsgResearch> GetResearchListByType(FoodType type)
    {
        List<MsgResearch> list = new List<MsgResearch>();
        foreach (MsgResearch research in mGameData.researches)
        {
            if (research.type == type)
            {
                list.Add(research);
            }
        }
        return list;
    }
    
    /// <summary>
    /// Casts each integer from 0 to 35 to FoodType. A type is kept only if it has at least one food
    /// and the sprite of its first food in list order can be loaded. Other foods of that type are
    /// not checked.
    /// </summary>
    public List<FoodType> GetFoodTypeList()
    {
        List<FoodType> list = new List<FoodType>();
        for (int i = 0; i < 36; i++)
        {
            List<MsgFood> food_list = GetFoodListByType((FoodType)i);
            if (food_list.Count > 0)
            {
                if (CheckExistFoodResource(food_list[0]))
                {
                    list.Add((FoodType)i);
                }
            }
        }
        return list;
    }
    
    /// <summary>
    /// Matches on the floor's floor field, not its uid, and returns the first match or null.
    /// </summary>
    public MsgFloor GetFloorInfo(uint maxFloor)
    {
        foreach (var item in floors)
        {
            if (item.floor == maxFloor)
                return item;
        }
        return null;
    }
    
    /// <summary>
    /// Collects chefs of the given star grade whose uid is not among the current user's chefs, then
    /// picks one with Random.Range(int, int), whose upper bound is exclusive. For example, 3
    /// matches give an index of 0, 1 or 2. At least one chef must match: with none, Range(0, 0)
    /// returns 0 and indexing the empty list throws.
    /// </summary>
    private MsgChef GetRandomChefByGrade(int grade)
    {
        List<MsgChef> matchedChef = new List<MsgChef>();
        foreach (MsgChef chef in mGameData.chefs)
        {
            bool bFound = false;
            foreach (MsgUserChef userChef in UserDataManager.instance.user.chefs)
            {
                if (userChef.uid == chef.uid)
                {
                    bFound = true;
                    break;
                }
            }
            // Throws if a chef's grade key has no entry in the chef grade map, even for chefs the
            // user already owns.
            MsgChefGrade gradeInfo = GetChefGrade(chef.grade);
            if (bFound == false && gradeInfo.grade == grade)
            {
                matchedChef.Add(chef);
            }
        }
        
        int rand = UnityEngine.Random.Range(0, matchedChef.Count);
        return matchedChef[rand];
    }
    
    /// <summary>
    /// GetActiveSkills and GetPassiveSkills split skills by isActive, so together they return every
    /// skill exactly once.
    /// </summary>
    public List<MsgSkill> GetActiveSkills()
    {
        List<MsgSkill> list = new List<MsgSkill>();
        foreach (MsgSkill skill in mGameData.skills)
        {
            if (skill.isActive)
                list.Add(skill);
        }
        return list;
    }
    
    public List<MsgSkill> GetPassiveSkills()
    {
        List<MsgSkill> list = new List<MsgSkill>();
        foreach (MsgSkill skill in mGameData.skills)
        {
            if (skill.isActive == false)
                list.Add(skill);
        }
        return list;
    }
    
    /// <summary>
    /// Returns false if no foods of this food's type are in the list. Otherwise it checks only
    /// whether this food's small icon sprite loads from Resources under Food/Src.
    /// </summary>
    private bool CheckExistFoodResource(MsgFood food)
    {
        List<MsgFood> list = GetFoodListByType(food.type);
        if (list == null) return false;
        if (list.Count == 0) return false;
        
        string path = string.Format("Food/Src/{0}", food.icon_small);
        Sprite sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
        if (sprite != null) { sprite = null; return true; }
            
        // The missing food is logged by its localized name through StringTable, not by its icon
        // path.
        Debug.Log(string.Format("Resource not exist : {0}", StringTable.Get(food.name)));
        return false;
    }
    
    private bool CheckExistGuestResource(MsgGuest guest)
    {
        string path = string.Format("Guest/{0}", guest.prefab);
        GameObject prefab = 
            ResourceManager.instance.Load(
                path, null) as GameObject;
        if (prefab != null) { prefab = null; return true; }
        return false;
    }
    
    /// <summary>
    /// True only if the atlas has a sprite named after the quest's icon.
    /// </summary>
    private bool CheckExistQuestResource(MsgQuest quest, UIAtlas atlas)
    {
        return atlas.GetSprite(quest.icon) != null;
    }
    
    /// <summary>
    /// Chef and guest checks load the prefab through ResourceManager, under Chef/ and Guest/
    /// respectively, and treat a null result as missing.
    /// </summary>
    private bool CheckExistChefResource(MsgChef chef)
    {
        string path = string.Format("Chef/{0}", chef.prefab);
        GameObject prefab = 
            ResourceManager.instance.Load(
                path, null) as GameObject;
        if (prefab != null) { prefab = null; return true; }
        return false;
    }
    
    /// <summary>
    /// Only the first upgrade's prefab is checked. An empty upgrade_list throws here and stops the
    /// whole load.
    /// </summary>
    private bool CheckExistStoreResource(MsgStore store)
    {
        string path = string.Format("Store/{0}", store.upgrade_list[0].prefab);
        GameObject prefab = 
            ResourceManager.instance.Load(
                path, null) as GameObject;
        if (prefab != null) { prefab = null; return true; }
        return false;
    }
    
    /// <summary>
    /// Both UI atlas prefabs must exist and carry a UIAtlas. A null prefab or component throws
    /// before any pruning happens.
    /// </summary>
    private void CheckResourcesAndRemoveData()
    {
        UIAtlas atlas = 
           Resources.Load<GameObject>("UI/Atlas_UI").GetComponent<UIAtlas>();
        UIAtlas atlas2 = 
            Resources.Load<GameObject>("UI/Atlas_UI2").GetComponent<UIAtlas>();
        
        List<MsgFood> removeFoodList = new List<MsgFood>();
        // Matches are collected first and removed afterwards, because removing from a List while a
        // foreach is enumerating it throws InvalidOperationException. The same two-pass pattern is
        // used for each list below.
        foreach (MsgFood food in mGameData.foods)
        {
            if (!CheckExistFoodResource(food))
                removeFoodList.Add(food);
        }
        foreach (MsgFood food in removeFoodList)
            mGameData.foods.Remove(food);
        
        List<MsgChef> removeChefList = new List<MsgChef>();
        foreach (MsgChef chef in mGameData.chefs)
        {
            if (!CheckExistChefResource(chef))
                removeChefList.Add(chef);
        }
        foreach (MsgChef chef in removeChefList)
            mGameData.chefs.Remove(chef);

        List<MsgStore> removeStoreList = new List<MsgStore>();
        foreach (MsgStore store in mGameData.stores)
        {
            if (!CheckExistStoreResource(store))
                removeStoreList.Add(store);
        }
        foreach (MsgStore store in removeStoreList)
            mGameData.stores.Remove(store);

        List<MsgGuest> removeGuestList = new List<MsgGuest>();
        foreach (MsgGuest guest in mGameData.guests)
        {
            if (!CheckExistGuestResource(guest))
                removeGuestList.Add(guest);
        }
        foreach (MsgGuest guest in removeGuestList)
            mGameData.guests.Remove(guest);

        List<MsgQuest> removeQuestList = new List<MsgQuest>();
        foreach (MsgQuest quest in mGameData.quests)
        {
            // A quest is kept if its icon is found in either atlas. It is removed only when both
            // lookups fail.
            if (!CheckExistQuestResource(quest, atlas) 
                && !CheckExistQuestResource(quest, atlas2))
                removeQuestList.Add(quest);
        }
        foreach (MsgQuest quest in removeQuestList)
            mGameData.quests.Remove(quest);
    }
    
}
