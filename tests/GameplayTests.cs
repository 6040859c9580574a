using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Melsanor;
using Protocol;
using SSUnityGameLib;
using UnityEngine;
using Xunit;

// The Game scene's jobs on the game's own classes: a scene of the objects GameScene, GameUI and
// Store look up (Resources "Scene"), whose GameScene.Awake loads the game data below from
// Resources "CommonData/gamedata" and the user save, as it does without the download. GameScene
// and GameUI are switched off after their Awake, so frames run the stores, guests and effects but
// not the patch download and chat of their Start. Jobs that rest on the repository's data open the
// scene again on data/gamedata.json.
[Collection("Engine")]
public class GameplayTests : IDisposable
{
	string mDir = Path.Combine(Path.GetTempPath(), "gameplay-" + Guid.NewGuid().ToString("N"));
	string mOldResources = StubHost.ResourcesPath;
	string mOldPersistent = StubHost.PersistentDataPath;
	GameScene mScene;
	GameUI mUI;
	MsgRegion mRegion;

	const string ScenePrefab = @"
MainGameObject GameScene
""Main Camera"" Camera
""Main Camera"" GameObject tag=MainCamera
""UI Root"" GameUI
""UI Root/BottomMenu/RootMoney/Txt"" UILabel
""UI Root/BottomMenu/RootMoney/BtnCollect"" UISprite
""UI Root/BottomMenu/RootMoney/BtnCollect"" BlinkColor
""UI Root/BottomMenu/RootMoney/BtnCollect/TxtCollect"" UILabel
""UI Root/BottomMenu/BtnCancelLocate/Txt"" UILabel
""UI Root/BottomMenu/BtnSwap"" UISprite
""UI Root/BottomMenu/BtnSwap/Img"" UISprite
""UI Root/BottomMenu/RootSkillBtn""
""UI Root/BottomMenu/RootMenuBtn/BtnMenuFood/Badge""
""UI Root/BottomMenu/RootMenuBtn/BtnMenuFood/Title"" UILabel
""UI Root/BottomMenu/RootMenuBtn/BtnMenuChef/Badge""
""UI Root/BottomMenu/RootMenuBtn/BtnMenuChef/Title"" UILabel
""UI Root/BottomMenu/RootMenuBtn/BtnMenuSkill/Badge""
""UI Root/BottomMenu/RootMenuBtn/BtnMenuSkill/Title"" UILabel
""UI Root/BottomMenu/RootMenuBtn/BtnMenuStore/Badge""
""UI Root/BottomMenu/RootMenuBtn/BtnMenuStore/Title"" UILabel
""UI Root/BottomMenu/RootMenuBtn/BtnMenuQuest/Badge""
""UI Root/BottomMenu/RootMenuBtn/BtnMenuQuest/Title"" UILabel
""UI Root/BottomMenu/RootMenuBtn/BtnMenuShop/Title"" UILabel
""UI Root/TopBar/RootDia/DiaLabel"" UILabel
""UI Root/TopBar/RootRevenuePerSecond/Txt"" UILabel
""UI Root/TopBar/BtnAd""
""UI Root/TopBar/BtnFacebook""
""UI Root/RootDialog"" UIPanel
""UI Root/RootCoin""
""UI Root/DarkPanel/Bg/Txt"" UILabel
""UI Root/MenuPanel_Food"" GameObject active=false
""UI Root/MenuPanel_Chef"" GameObject active=false
""UI Root/MenuPanel_Chef"" MenuPanel_Chef
""UI Root/MenuPanel_Chef/Title"" UILabel
""UI Root/MenuPanel_Chef/BtnHireMenu/Badge""
""UI Root/MenuPanel_Chef/BtnListMenu/Badge""
""UI Root/MenuPanel_Chef/RootHire/RootSearching"" MenuChef_Searching
""UI Root/MenuPanel_Chef/RootHire/RootSearching/Progress"" UISprite
""UI Root/MenuPanel_Chef/RootHire/RootSearching/SearchingLabel"" UILabel
""UI Root/MenuPanel_Chef/RootHire/RootSearching/BtnQuick/Txt"" UILabel
""UI Root/MenuPanel_Chef/RootHire/RootSearching/BtnQuick/Cost"" UILabel
""UI Root/MenuPanel_Chef/RootHire/RootSearchFinish"" MenuChef_SearchFinish
""UI Root/MenuPanel_Chef/RootHire/RootSearchFinish/Dimmer_Top""
""UI Root/MenuPanel_Chef/RootHire/RootSearchFinish/Light"" UISprite
""UI Root/MenuPanel_Chef/RootHire/RootSearchFinish/RootFull/FullLabel"" UILabel
""UI Root/MenuPanel_Chef/RootHire/RootSelectedChefInfo"" MenuChef_SelectedChefInfo
""UI Root/MenuPanel_Chef/RootHire/RootSelectedChefInfo/BtnNego"" UIButton
""UI Root/MenuPanel_Chef/RootHire/RootSelectedChefInfo/BtnNego/Txt"" UILabel
""UI Root/MenuPanel_Chef/RootHire/RootSelectedChefInfo/BtnBuy"" UIButton
""UI Root/MenuPanel_Chef/RootHire/RootSelectedChefInfo/BtnBuy/Txt"" UILabel
""UI Root/MenuPanel_Chef/RootHire/RootSelectedChefInfo/BtnBuy/DiaPrice"" UILabel
""UI Root/MenuPanel_Chef/RootHire/RootSelectedChefInfo/RootInfo/TitlePrice"" UILabel
""UI Root/MenuPanel_Chef/RootHire/RootSelectedChefInfo/RootInfo/TitleGuest"" UILabel
""UI Root/MenuPanel_Chef/RootList/RootRegionBtn""
""UI Root/MenuPanel_Chef/RootList/Panel/List"" UIInfiniteTableView CellHeight=100 LineCount=1
""UI Root/MenuPanel_Chef/RootList/Panel/List"" UIPanel
""UI Root/MenuPanel_Skill"" GameObject active=false
""UI Root/MenuPanel_Store"" GameObject active=false
""UI Root/MenuPanel_Quest"" GameObject active=false
""UI Root/MenuPanel_Shop"" GameObject active=false
Canvas/Panel/ScrollRect ScrollRect
Canvas/Panel/ScrollRect/RectTransform RectTransform
Canvas/Panel/ScrollRect/RectTransform/RootExpand/BtnExpand Button
Canvas/Panel/ScrollRect/RectTransform/RootRegion/R1/RootStore
Canvas/Panel/ScrollRect/RectTransform/RootRegion/R1/BgImg
Canvas/Panel/ScrollRect/RectTransform/RootRegion/R2/RootStore
Canvas/Panel/ScrollRect/RectTransform/RootRegion/R2/BgImg
Canvas/Panel/ScrollRect/RectTransform/Top
Canvas/Panel/RootGround/G1 Image
Canvas/Panel/RootGround/G2 Image
";

	static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
	{
		{ "Guest/guest1", ". Guest\nImg Image\nImg Animator\nFx_Bubble Fx_Order\nFx_Bubble Animator\nFx_Bubble/Icon Image\nFx_Bubble/Gauge Image" },
		{ "Chef/chef1", ". Chef\n. Animator\nRootPhoto/Photo Image\nBgInfo/Lv Text\nBgInfo/Star1\nBgInfo/Star2\nBgInfo/Star3" },
		{ "Store/store1", ". Store\nRootGuest\nMoney Text\nRootInfo/Progress Image\nRootInfo/Floor Text\nRootInfo/Level Text\nRootLocate\nBtnLocate Image\nTxtBox/Txt Text\nRootSkill\nRootChef\nKitchen" },
		{ "UI/Tip", ". Tip\n. Image" },
		{ "UI/TipGainText", ". TipGainText\n. Text" },
		{ "UI/Dialog_Quest_Complete", ". Dialog_Quest_Complete\n. UIPanel\nTitle UILabel\nIcon UISprite\nMsg UILabel" },
		{ "UI/Dialog_Share", ". Dialog_Share\n. UIPanel\nTitle UILabel\nMsg UILabel\nBtnOK UIButton" },
		{ "UI/Dialog_Single", ". Dialog\n. UIPanel\nTitle UILabel\nMsg UILabel" },
		{ "Effect/Fx_Coin", ". Fx_Coin\nFx" },
		{ "Effect/Fx_Skill3", ". Animator" },
		{ "UI/Tutorial", ". Tutorial\nTextBox/Txt UILabel\nArrow UISprite" },
		{ "UI/Balloon", ". UISprite" },
		{ "UI/Dialog_Tutorial_Scroll", ". UIPanel" },
		{ "UI/Dialog", ". UIPanel\n. Dialog\nTitle UILabel\nMsg UILabel\nBtnOK UIButton\nBtnCancel UIButton" },
		{ "UI/MenuCell_Chef", ChefCell },
		{ "Effect/Fx_Skill2", ". Animator" },
		{ "UI/Dialog_Build", ". Dialog_Build\n. UIPanel\nPanel/List UIInfiniteTableView CellHeight=100 LineCount=1\nPanel/List UIPanel" },
		{ "UI/ListItem_Build", ". Dialog_Build_ListItem\nType UISprite\nImg UISprite\nBg UISprite\nName UILabel\nBtn UIButton\nBtn/Cost UILabel\nBtn/Txt UILabel\nRootCondition/Floor UILabel\nRootCondition/Store UILabel\nDim" },
	};

	// A cell of the chef list (the table view of MenuPanel_Chef's RootList).
	const string ChefCell = @"
. MenuCell_Chef
Bg UISprite
BgMatch UISprite
Dim
RootEmpty/EmptyTxt UILabel
RootInfo/Icon UISprite
RootInfo/IconFB UITexture
RootInfo/Star UISprite
RootInfo/IconType UISprite
RootInfo/Progress UISprite
RootInfo/Name UILabel
RootInfo/SkillDesc UILabel
RootInfo/ProressTxt UILabel
RootInfo/StatPrice UILabel
RootInfo/StatGuest UILabel
RootInfo/Floor UILabel
RootInfo/TitlePrice UILabel
RootInfo/TitleGuest UILabel
RootInfo/RootGaugePrice
RootInfo/RootGaugeGuest
BtnLocate UIButton
BtnLocate/Txt UILabel
BtnFire UIButton
BtnFire/Txt UILabel
BtnBuySlot UIButton
BtnBuySlot/Txt UILabel
BtnBuySlot/Cost UILabel
BtnGradeUp UIButton
";

	// What the tutorial's steps use besides: the UI camera and the first two skill buttons.
	static readonly string TutorialScene = @"
""UI Root/Camera"" Camera
""UI Root/Camera"" UICamera
" + string.Format(SkillButton, 1, 0) + string.Format(SkillButton, 2, 1);

	const string SkillButton = @"
""UI Root/BottomMenu/RootSkillBtn/Btn{0}"" SkillButton Index={1}
""UI Root/BottomMenu/RootSkillBtn/Btn{0}"" UIButton
""UI Root/BottomMenu/RootSkillBtn/Btn{0}/RootDim/Dim"" UISprite
""UI Root/BottomMenu/RootSkillBtn/Btn{0}/RootDim/Txt"" UILabel
""UI Root/BottomMenu/RootSkillBtn/Btn{0}/RootDim/Cost"" UILabel
""UI Root/BottomMenu/RootSkillBtn/Btn{0}/Lock""
""UI Root/BottomMenu/RootSkillBtn/Btn{0}/Border"" UISprite
""UI Root/BottomMenu/RootSkillBtn/Btn{0}/Desc"" UILabel
";

	public GameplayTests()
	{
		StubHost.Reset();
		StubHost.ResourcesPath = Path.Combine(mDir, "Resources");
		StubHost.PersistentDataPath = Path.Combine(mDir, "save");
		Directory.CreateDirectory(StubHost.PersistentDataPath);
		Write("UI/Atlas_UI.prefab", ". UIAtlas spriteNames=q1,q2");
		Write("UI/Atlas_UI2.prefab", ". UIAtlas");
		Write("Food/Src/f1.png", "png");
		Write("Food/Src/f2.png", "png");
		using (var stream = new MemoryStream())
		{
			new Serializer().Serialize(stream, MakeData());
			Write("CommonData/gamedata.bytes", null, stream.ToArray());
		}

		// The singletons of earlier tests go, so this scene loads its own data, save and strings.
		GameProcess.ClearStatics();
		OpenScene();
	}

	// The scene again, on the repository's data and the game's Resources, loaded as the Intro scene
	// leaves them to the Game scene.
	void OpenSceneOnRepositoryData(string more = "")
	{
		StubHost.Reset();
		GameProcess.LoadRepositoryData(Path.Combine(mDir, "repo"));
		Constants.useDownloadData = true;
		OpenScene(more);
	}

	void OpenScene(string more = "")
	{
		Write("Scene.prefab", ScenePrefab + more);
		foreach (var prefab in Prefabs)
			Write(prefab.Key + ".prefab", prefab.Value);
		ObjectPoolManager.instance.Reset();

		GameObject scene = UnityEngine.Object.Instantiate(Resources.Load("Scene")) as GameObject;
		mScene = scene.GetComponentInChildren<GameScene>();
		mUI = scene.GetComponentInChildren<GameUI>();
		mScene.enabled = false;
		mUI.enabled = false;
		mRegion = GameDataManager.instance.regions[0];
	}

	public void Dispose()
	{
		for (int i = 0; i < 200 && UserDataManager.instance.IsSaving; i++)
			System.Threading.Thread.Sleep(10);
		StubHost.Reset();
		StubHost.ResourcesPath = mOldResources;
		StubHost.PersistentDataPath = mOldPersistent;
		try { Directory.Delete(mDir, true); } catch (IOException) {}
	}

	void Write(string path, string text, byte[] bytes = null)
	{
		string file = Path.Combine(StubHost.ResourcesPath, path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllBytes(file, bytes ?? System.Text.Encoding.UTF8.GetBytes(text));
	}

	// The smallest data the jobs read: two regions, two Korean foods, one store with two levels,
	// one guest kind with a sure tip, six grade-1 chefs (three are the tutorial applicants), the
	// three active skills and a passive one, quests with a nickname reward, two resources, a
	// research and a gem shop item.
	static MsgGameData MakeData()
	{
		var d = new MsgGameData();
		Func<ulong, MsgPrice> gold = p => new MsgPrice { type = PriceType.PRICE_GOLD, price = p };
		Func<ulong, MsgPrice> dia = p => new MsgPrice { type = PriceType.PRICE_DIA, price = p };
		Action<uint, string> uid = (u, s) => d.uids.Add(new MsgUid { uid = u, str_uid = s });
		Action<uint, string, int, float, string> set = (u, s, i, f, v) => { uid(u, s); d.settings.Add(new MsgSetting { uid = u, v_int = i, v_float = f, v_string = v }); };

		set(1, "amount_initial_dia", 100, 0, null);
		set(2, "amount_initial_gold", 1000, 0, null);
		set(3, "chef.tutorial.1", 0, 0, "chef.1");
		set(4, "chef.tutorial.2", 0, 0, "chef.2");
		set(5, "chef.tutorial.3", 0, 0, "chef.3");
		set(6, "interval_search", 0, 600, null);
		set(7, "prob_fb_friend_appear", 0, 0, null);
		set(8, "max_chef_slot", 10, 0, null);
		set(9, "cost_destroy", 10, 0, null);
		set(10, "reward_facebook_share", 5, 0, null);
		set(11, "interval_video_ad", 0, 60, null);
		set(12, "refund_rate", 0, 0.5f, null);

		uid(101, "region.1");
		uid(102, "region.2");
		d.regions.Add(new MsgRegion { uid = 101, title = "r1", groundSprite = "g1" });
		d.regions.Add(new MsgRegion { uid = 102, title = "r2", groundSprite = "g2", cost = dia(50), cost_quick = dia(80) });
		for (uint f = 1; f <= 3; f++)
			d.floors.Add(new MsgFloor { uid = 110 + f, floor = f, weight_build_cost = f == 2 ? 0.5f : 0f, chef_grade_probs = { 1f, 0f, 0f } });

		uid(201, "food.korean.1");
		uid(202, "food.korean.2");
		d.foods.Add(new MsgFood { uid = 201, name = "f1", type = FoodType.KOREAN, icon_small = "f1", upgrade_list = { new MsgFoodUpgrade { sell_price = 10, learn_cost = gold(0) }, new MsgFoodUpgrade { sell_price = 20, learn_cost = gold(100) } } });
		d.foods.Add(new MsgFood { uid = 202, name = "f2", type = FoodType.KOREAN, icon_small = "f2", required_level = 2, required_food = new MsgUidAndLevel { uid = 201, lev = 2 }, upgrade_list = { new MsgFoodUpgrade { sell_price = 40, learn_cost = gold(300) } } });

		uid(301, "store.korean.1");
		var probs = new List<MsgGuestProb> { new MsgGuestProb { uid = 401, prob = 1f } };
		d.stores.Add(new MsgStore { uid = 301, type = FoodType.KOREAN, upgrade_list = {
			new MsgStoreUpgrade { name = "s1", prefab = "store1", cost = gold(500), required_sales = 1, food_sell = 201, gold_capacity = 1000, guest_visit = 20, guest_probs = probs },
			new MsgStoreUpgrade { name = "s2", prefab = "store1", cost = gold(200), required_sales = 1, levelup_condition = new MsgUidAndLevel { uid = 201, lev = 2 }, food_sell = 202, gold_capacity = 2000, guest_visit = 30, guest_probs = probs } } });
		d.guests.Add(new MsgGuest { uid = 401, prefab = "guest1", tip = 501 });
		d.tips.Add(new MsgTip { uid = 501, prob = 1f, rate = 0.5f });

		d.chefStats.Add(new MsgChefStat { uid = 601, prob_stat_price = 0.5f, prob_stat_guest = 0.3f });
		d.chefGrades.Add(new MsgChefGrade { uid = 701, grade = 1, max_lv = 3, cost_gradeUp = dia(10), initial_stat = 3, stat_inc = 1 });
		d.chefGrades.Add(new MsgChefGrade { uid = 702, grade = 2, max_lv = 5, cost_gradeUp = dia(20), initial_stat = 6, stat_inc = 2 });
		for (uint c = 1; c <= 6; c++)
		{
			uid(900 + c, "chef." + c);
			d.chefs.Add(new MsgChef { uid = 900 + c, name = "chef" + c, type = FoodType.KOREAN, grade = 701, stat_type = 601, prefab = "chef1", cost_min = 100, cost_max = 200, skillType = MsgChef.ChefSkill.CHEF_SKILL_AUTOMATIC_COLLECT });
		}

		uid(3001, "skill.1");
		uid(3003, "skill.2");
		uid(3004, "skill.3");
		uid(3006, "skill.6");
		MsgSkillUpgrade Up(float value, float duration, float cooltime, MsgPrice cost) { return new MsgSkillUpgrade { value = value, duration = duration, cooltime = cooltime, cost = cost }; }
		MsgSkill Skill(uint u, SkillType type, bool active, params MsgSkillUpgrade[] ups)
		{
			var skill = new MsgSkill { uid = u, name = "skill" + u, type = type, isActive = active };
			skill.upgrade_list.AddRange(ups);
			return skill;
		}
		d.skills.Add(Skill(3001, SkillType.Rich, true, Up(0, 10, 60, gold(100))));
		d.skills.Add(Skill(Constants.GuestUpActiveSkillUid, SkillType.Boost, true, Up(2, 10, 60, gold(0))));
		d.skills.Add(Skill(Constants.PriceUpActiveSkillUid, SkillType.Gold, true, Up(2, 10, 60, gold(0)), Up(3, 20, 30, gold(200))));
		d.skills.Add(Skill(3006, SkillType.SkillType_Store, false, Up(0.1f, 0, 0, gold(100))));

		d.nicknames.Add(new MsgNickName { uid = 1201 });
		d.quests.Add(new MsgQuest { uid = 1101, type = MsgQuest.QuestType.COLLECT_BTN_CLICKED, title = "q1", targetAmount = 2, icon = "q1", reward_type = MsgQuest.RewardType.NICK_NAME, reward_uid = 1201 });
		d.quests.Add(new MsgQuest { uid = 1102, type = MsgQuest.QuestType.FOOD_SOLD, title = "q2", targetUid = 202, targetAmount = 1, icon = "q2" });
		d.quests.Add(new MsgQuest { uid = 1103, type = MsgQuest.QuestType.REVENUE_PER_SEC, title = "q3", targetAmount = 1000000, icon = "q2" });
		d.quests.Add(new MsgQuest { uid = 1104, type = MsgQuest.QuestType.CHEF_FIRED, title = "q4", targetAmount = 5, icon = "q2" });

		d.resources.Add(new MsgResource { uid = 1301, prob = 0.5f });
		d.resources.Add(new MsgResource { uid = 1302, prob = 0.5f });
		d.researches.Add(new MsgResearch { uid = 1401, type = FoodType.KOREAN, bonusType = MsgResearch.BonusType.Price, bonusValue = 0.5f, required_resources = { 1301, 1302 } });
		d.shopItems.Add(new MsgShopItem { uid = 1501, type = MsgShopItem.ShopItemType.Dia, title = "shop1", amount = 100, price = new MsgPrice { type = PriceType.PRICE_DOLLAR, priceString = "0.99" }, product_id_playstore = "gem_100", product_id_appstore = "ios.gem_100" });
		return d;
	}

	UserDataManager User { get { return UserDataManager.instance; } }
	MsgSkill Skill(uint uid) { return GameDataManager.instance.GetSkill(uid); }

	// The first store as GameScene.LoadStores puts it on the screen.
	Store ShowFirstStore()
	{
		mScene.BuildStore(User.user.stores[0], mRegion);
		return mScene.GetStoreInfo(1, mRegion);
	}

	void Frames(float seconds)
	{
		for (float t = 0f; t < seconds; t += 0.1f)
			StubHost.Frame(0.1f);
	}

	// Moves a skill's last use back in time, as if that many seconds had passed.
	void SkillUsedSecondsAgo(MsgSkill skill, double seconds)
	{
		User.user.skill_used_times[GameDataManager.instance.skills.IndexOf(skill)] = DateTime.Now.AddSeconds(-seconds).ToString();
	}

	[Fact]
	public void Store_IsBuiltLevelledUpAndDestroyed_WithRefund()
	{
		MsgStore store = GameDataManager.instance.GetStore(301);
		User.userEnc.Gold = 1000;

		// Floor 2 weighs build costs 1.5 times: 500 becomes 750.
		MsgUserStore built = User.BuildNewStore(store, mRegion);
		mScene.BuildStore(built, mRegion);
		Assert.Equal(2u, built.floor);
		Assert.Equal(250ul, User.userEnc.Gold);
		Assert.Same(built, mScene.GetStoreInfo(2, mRegion).UserStore);

		// Level 2 needs the sales of level 1 and food.korean.1 at level 2 (the badge's rule).
		built.total_sales_count = 1;
		User.UpgradeFood(GameDataManager.instance.GetFood(201));
		MsgPrice cost = User.GetStoreLevelUpCost(built);
		Assert.Equal(300ul, cost.price);
		Assert.False(User.Pay(cost));
		User.userEnc.Gold += 1000;
		Assert.True(User.Pay(cost));
		User.LevelupStore(built);
		mScene.GetStoreInfo(2, mRegion).SetStoreInfo(built);
		QuestManager.instance.StoreLevelUp();
		Assert.Equal(2u, built.lev);
		Assert.Equal(0ul, built.total_sales_count);
		Assert.Equal("Lv.2", mScene.GetStoreInfo(2, mRegion).transform.Find("RootInfo/Level").GetComponent<UnityEngine.UI.Text>().text);

		// Destroying refunds half of both levels' floor-weighted costs, (500 + 200) * 1.5 / 2, and
		// drops the store's stored gold entry.
		ulong before = User.userEnc.Gold;
		User.DestroyStore(built);
		Assert.Single(User.user.stores);
		Assert.Single(User.user.stored_gold);
		Assert.Equal(before + 525, User.userEnc.Gold);
	}

	[Fact]
	public void Food_IsLearnedAfterItsStoreLevelAndFood_ThenUpgraded()
	{
		MsgFood first = GameDataManager.instance.GetFood(201);
		MsgFood second = GameDataManager.instance.GetFood(202);
		Assert.False(User.IsFoodUnlocked(second));
		Assert.False(User.CanLearnFood(second));

		Assert.True(User.UpgradeFood(first));
		Assert.Equal(2u, User.GetUserFoodByUid(201).lev);
		Assert.Equal(900ul, User.userEnc.Gold);
		User.user.stores[0].lev = 2;
		Assert.True(User.IsFoodUnlocked(second));
		Assert.True(User.CanLearnFood(second));

		Assert.True(User.UpgradeFood(second));
		Assert.Equal(1u, User.GetUserFoodByUid(202).lev);
		Assert.Equal(600ul, User.userEnc.Gold);
	}

	// A cell of the food list for food.korean.2 at level 2, whose level 3 costs 5 gems.
	[Fact]
	public void FoodCell_WithAGemCost_ReadsLevelUp()
	{
		OpenSceneOnRepositoryData();
		string prefab = ". MenuCell_Food\nRootInfo/Bg UISprite\nRootInfo/Icon UISprite\nRootInfo/Title UILabel\nRootInfo/Desc UILabel\nRootInfo/Price UILabel\nRootInfo/Level UILabel\nRootInfo/Condition UILabel\nRootInfo/Btn UIButton\nRootInfo/Btn/Txt UILabel\nRootInfo/Btn/Icon UISprite\nRootInfo/Btn/UpgradePrice UILabel\nRootInfo/RootLock/Dim UISprite\nRootInfo/RootLock/Lock UISprite\n";
		for (int i = 0; i < 10; i++)
			prefab += "RootInfo/RootLevel/" + i + " UISprite\n";
		Write("UI/MenuCell_Food.prefab", prefab);
		MsgFood food = GameDataManager.instance.GetFood(GameDataManager.instance.GetUidByString("food.korean.2"));
		User.user.foods.Add(new MsgUserFood { uid = food.uid, lev = 2 });

		Transform cell = (UnityEngine.Object.Instantiate(Resources.Load("UI/MenuCell_Food")) as GameObject).transform;
		cell.GetComponent<MenuCell_Food>().SetData(food, 1, f => {});
		Assert.Equal("ui_icn_dia", cell.Find("RootInfo/Btn/Icon").GetComponent<UISprite>().spriteName);
		Assert.Equal("Level up", cell.Find("RootInfo/Btn/Txt").GetComponent<UILabel>().text);
	}

	// The quick search (5 gems) tapped after the gems ran out while the search screen was open.
	[Fact]
	public void Chef_QuickSearch_WithTooFewGems_TakesNoneAndKeepsSearching()
	{
		OpenSceneOnRepositoryData();
		User.HireChef(User.GetAppliedChefList()[0], true, false);
		HireManager.instance.StartSearching();
		User.userEnc.Gem = 5;
		mUI.transform.Find("BottomMenu/RootMenuBtn/BtnMenuChef").gameObject.SendMessage("OnClick");
		StubHost.Frame();
		Transform quick = mUI.transform.Find("MenuPanel_Chef/RootHire/RootSearching/BtnQuick");
		Assert.True(quick.GetComponent<UIButton>().isEnabled);

		User.userEnc.Gem = 0;
		quick.gameObject.SendMessage("OnClick");
		Assert.Equal(0ul, User.userEnc.Gem);
		Assert.Equal(HIRE_STATE.SEARCHING, HireManager.instance.GetHireState());
	}

	[Fact]
	public void Chef_SearchFinishes_ThenOneIsHiredPlacedGradedUpAndFired()
	{
		// A new user has the three tutorial applicants waiting.
		Assert.Equal(HIRE_STATE.SEARCH_FINISHED, HireManager.instance.GetHireState());
		HireManager.instance.StartSearching();
		Assert.Equal(HIRE_STATE.SEARCHING, HireManager.instance.GetHireState());
		HireManager.instance.CheckState();
		Assert.Equal(HIRE_STATE.SEARCHING, HireManager.instance.GetHireState());

		// Once the appear time is past, CheckState finishes the search with three applicants,
		// and finishing again (MenuChef_Searching every frame) keeps them.
		User.user.chef_appear_time = DateTime.Now.AddSeconds(-1).ToString();
		HireManager.instance.CheckState();
		Assert.Equal(HIRE_STATE.SEARCH_FINISHED, HireManager.instance.GetHireState());
		var applicants = new List<MsgUserChef>(User.GetAppliedChefList());
		Assert.Equal(3, applicants.Count);
		HireManager.instance.SearchFinished();
		Assert.Equal(applicants, User.GetAppliedChefList());

		// Hired (MenuChef_SelectedChefInfo), which starts the next search.
		MsgUserChef chef = User.HireChef(applicants[0], true, false);
		HireManager.instance.StartSearching();
		Assert.Contains(chef, User.user.chefs);
		Assert.Equal(HIRE_STATE.SEARCHING, HireManager.instance.GetHireState());

		// Placed: locate mode, then the store's locate button.
		Store store = ShowFirstStore();
		mScene.SetChefLocateMode(chef);
		store.OnBtnLocate();
		Assert.Same(chef, store.WorkingChef);
		Assert.Equal(1u, chef.floor);
		Assert.NotNull(store.GetComponentInChildren<Chef>());

		// Graded up at its grade's max level (MenuPanel_Chef), then fired.
		chef.lev = 3;
		Assert.True(User.Pay(GameDataManager.instance.GetChefGradeByStar(chef.star).cost_gradeUp));
		User.GradeUpChef(chef);
		store.RefreshChefInfo();
		Assert.Equal(2u, chef.star);
		Assert.Equal(1u, chef.lev);
		Assert.Equal(6u, chef.stat_price + chef.stat_guest + chef.stat_speed);

		store.SetChef(null);
		User.FireChef(chef);
		QuestManager.instance.ChefFired();
		Assert.DoesNotContain(chef, User.user.chefs);
		Assert.Null(store.WorkingChef);
		Assert.Equal(1ul, User.GetProgressAmount(GameDataManager.instance.GetQuest(1104)));
	}

	// A chef in no store, graded up from the chef list: the gems paid, the grade raised, and the
	// gem label and the list redrawn, with no exception logged on the way.
	[Fact]
	public void Chef_InNoStore_IsGradedUpFromTheChefList()
	{
		OpenSceneOnRepositoryData();
		var exceptions = new List<string>();
		Application.logMessageReceived += (log, stack, type) => { if (type == LogType.Exception) exceptions.Add(log); };
		MsgUserChef chef = User.HireChef(User.GetAppliedChefList()[0], true, false);
		HireManager.instance.StartSearching();
		chef.lev = 3;	// its grade's max level
		mUI.transform.Find("MenuPanel_Chef/RootList/Panel/List").GetComponent<UIInfiniteTableView>().TemplatePrefab = Resources.Load<GameObject>("UI/MenuCell_Chef");
		mUI.transform.Find("BottomMenu/RootMenuBtn/BtnMenuChef").gameObject.SendMessage("OnClick");
		StubHost.Frame();
		mUI.transform.Find("MenuPanel_Chef/BtnListMenu").gameObject.SendMessage("OnClick");
		Transform cell = mUI.transform.Find("MenuPanel_Chef").GetComponentInChildren<MenuCell_Chef>().transform;
		cell.Find("BtnGradeUp").gameObject.SendMessage("OnClick");
		StubHost.Frame();
		mUI.transform.Find("RootDialog").GetComponentInChildren<Dialog>().transform.Find("BtnOK").gameObject.SendMessage("OnClick");

		Assert.Equal(2u, chef.star);
		Assert.Equal(40ul, User.userEnc.Gem);
		Assert.Equal("40", mUI.transform.Find("TopBar/RootDia/DiaLabel").GetComponent<UILabel>().text);
		Assert.Equal("ui_star32_2", cell.Find("RootInfo/Star").GetComponent<UISprite>().spriteName);
		Assert.Empty(exceptions);
	}

	// The repository's data holds chefs enough that, with every slot bought and filled, a search
	// still finds three applicants.
	[Fact]
	public void Chef_SearchFindsThreeApplicants_WithEverySlotFilled()
	{
		OpenSceneOnRepositoryData();
		User.userEnc.ChefCap = (uint)GameDataManager.GetSetting("max_chef_slot").v_int;
		while (User.user.chefs.Count < User.userEnc.ChefCap)
		{
			User.HireChef(User.GetAppliedChefList()[0], true, false);
			HireManager.instance.StartSearching();
			User.user.chef_appear_time = DateTime.Now.AddSeconds(-1).ToString();
			HireManager.instance.CheckState();
		}

		Assert.Equal(3, User.GetAppliedChefList().Count);
		Assert.All(User.GetAppliedChefList(), applicant => Assert.Null(User.GetUserChefByUid(applicant.uid)));
	}

	// Data that offers two chefs: the search ends with those two.
	[Fact]
	public void Chef_SearchWithTwoChefsOnOffer_FindsThoseTwo()
	{
		OpenSceneOnRepositoryData();
		List<MsgChef> chefs = GameDataManager.instance.GetChefList(false);
		for (int i = 2; i < chefs.Count; i++)
			chefs[i].isHidden = true;
		HireManager.instance.StartSearching();
		User.user.chef_appear_time = DateTime.Now.AddSeconds(-1).ToString();
		HireManager.instance.CheckState();

		List<MsgUserChef> applicants = User.GetAppliedChefList();
		Assert.Equal(2, applicants.Count);
		Assert.Contains(applicants, applicant => applicant.uid == chefs[0].uid);
		Assert.Contains(applicants, applicant => applicant.uid == chefs[1].uid);
	}

	// A floor number is per region: a chef moved to floor 1 of the second region takes the place
	// of that region's chef there, and the first region's chef on floor 1 stays.
	[Fact]
	public void Chef_MovedToAFloor_ReplacesOnlyThatRegionsChef()
	{
		OpenSceneOnRepositoryData();
		MsgRegion second = GameDataManager.instance.regions[1];
		List<MsgUserChef> chefs = new List<MsgUserChef>(User.GetAppliedChefList());
		chefs.ForEach(chef => User.HireChef(chef, true, false));
		User.MoveChefToFloor(chefs[0], 1, mRegion);
		User.MoveChefToFloor(chefs[1], 1, second);
		User.MoveChefToFloor(chefs[2], 1, second);

		Assert.Same(chefs[0], User.GetUserChefAtFloor(1, mRegion));
		Assert.Same(chefs[2], User.GetUserChefAtFloor(1, second));
		Assert.Equal(0u, chefs[1].floor);
	}

	// The tutorial of a new user on the repository's data, each step taken where the game takes it:
	// GameUI's touch-ups and buttons, the guest, the store and the build dialog. The menus' steps
	// (their panels are not in this scene) are taken as the menus take them, with the tutorial's
	// purchases.
	[Fact]
	public void Tutorial_RunsFromItsFirstStepToItsEnd_OnTheRepositoryData()
	{
		OpenSceneOnRepositoryData(TutorialScene);
		Store store = ShowFirstStore();
		Action tap = () => mUI.gameObject.SendMessage("OnTouchUp", new Gesture());
		Action<string> click = path => mUI.transform.Find(path).gameObject.SendMessage("OnClick");
		Func<string, MsgFood> food = name => GameDataManager.instance.GetFood(GameDataManager.instance.GetUidByString(name));

		// GameUI's start for a user whose tutorial is not finished: the chat brought up (no chat
		// server answers here) and the tutorial; the loading panel gone, as the sign-in's answer
		// takes it. The first comment comes a second later.
		_ = HSChatManager.Instance;
		mUI.gameObject.SendMessage("StartTutorial");
		mUI.transform.Find("DarkPanel").gameObject.SetActive(false);
		Frames(1.1f);
		Assert.Equal(TUTORIAL_STEP.FIRST_COMMENT, mUI.GetTutorialStep());
		tap();
		Frames(2.1f);
		Assert.Equal(TUTORIAL_STEP.GUEST_ENTERED, mUI.GetTutorialStep());
		tap();
		Frames(1.6f);
		Assert.Equal(TUTORIAL_STEP.TAP_BUBBLE, mUI.GetTutorialStep());
		store.transform.Find("RootGuest").GetComponentInChildren<Guest>().OnTap();
		Frames(5f);
		Assert.Equal(TUTORIAL_STEP.TAP_COLLECT_BTN, mUI.GetTutorialStep());
		click("BottomMenu/RootMoney/BtnCollect");
		Frames(1f);
		Assert.Equal(TUTORIAL_STEP.TAP_FOOD_MENU_1, mUI.GetTutorialStep());
		Assert.Equal(1110ul, User.userEnc.Gold);

		// The food, store and chef menus: food.korean.1 to level 5, the store's level 2,
		// food.korean.1 to level 10, food.korean.2 learned, the second applicant hired.
		mUI.StartTutorialStep(TUTORIAL_STEP.TAP_FOOD_UPGRADE);
		while (User.GetUserFoodByUid(food("food.korean.1").uid).lev < 5)
			Assert.True(User.UpgradeFood(food("food.korean.1")));
		mUI.StartTutorialStep(TUTORIAL_STEP.TAP_STORE_UPGRADE);
		Assert.True(User.Pay(User.GetStoreLevelUpCost(User.user.stores[0])));
		User.LevelupStore(User.user.stores[0]);
		mUI.StartTutorialStep(TUTORIAL_STEP.TAP_FOOD_UPGRADE2);
		while (User.GetUserFoodByUid(food("food.korean.1").uid).lev < 10)
			Assert.True(User.UpgradeFood(food("food.korean.1")));
		mUI.StartTutorialStep(TUTORIAL_STEP.TAP_FOOD_LEARN);
		Assert.True(User.UpgradeFood(food("food.korean.2")));
		mUI.StartTutorialStep(TUTORIAL_STEP.TAP_CHEF_LOCATE_BTN);
		mScene.SetChefLocateMode(User.HireChef(User.GetAppliedChefList()[1], true, false));
		mUI.StartTutorialStep(TUTORIAL_STEP.TAP_STORE_TO_LOCATE);
		store.OnBtnLocate();
		Assert.Equal(TUTORIAL_STEP.TAP_BUILD_BTN, mUI.GetTutorialStep());
		Assert.Equal(170ul, User.userEnc.Gold);

		// The build button, then the store on floor 2 for 150 gold from the dialog's first entry.
		Resources.Load<GameObject>("UI/Dialog_Build").transform.Find("Panel/List").GetComponent<UIInfiniteTableView>().TemplatePrefab = Resources.Load<GameObject>("UI/ListItem_Build");
		mScene.OnBtnExpand();
		Assert.Equal(TUTORIAL_STEP.TAP_BUILD_CONFIRM, mUI.GetTutorialStep());
		StubHost.Frame();
		Transform build = mUI.GetComponentInChildren<Dialog_Build_ListItem>().transform.Find("Btn");
		Assert.True(build.GetComponent<UIButton>().isEnabled);
		build.gameObject.SendMessage("OnClick");
		StubHost.Frame();
		Assert.Equal(TUTORIAL_STEP.TAP_SKILL_SWAP_BTN, mUI.GetTutorialStep());
		Assert.Equal(2, User.user.stores.Count);
		Assert.Equal(20ul, User.userEnc.Gold);

		// The skill bar, its two skills, the menu bar, two comments and the balloon.
		click("BottomMenu/BtnSwap");
		click("BottomMenu/RootSkillBtn/Btn1");
		click("BottomMenu/RootSkillBtn/Btn2");
		click("BottomMenu/BtnSwap");
		Assert.Equal(TUTORIAL_STEP.EXPLAIN_SKILL_MENU, mUI.GetTutorialStep());
		tap();
		tap();
		Assert.Equal(TUTORIAL_STEP.TAP_BALLON, mUI.GetTutorialStep());

		// The balloon's touch begins: GameScene.Update shows the last comment (the engine stand-in
		// has no touches). Its release leaves the comment up; the next tap ends the tutorial.
		mUI.StartTutorialStep(TUTORIAL_STEP.LAST_COMMENT);
		tap();
		Assert.True(mUI.isTutorialShowing());
		Assert.Equal(TUTORIAL_STEP.LAST_COMMENT, mUI.GetTutorialStep());
		tap();
		Assert.False(mUI.isTutorialShowing());
		Assert.True(User.user.tutorial_finished);
	}

	[Fact]
	public void Skill_IsUpgradedUsed_ActiveThenCoolingThenReady()
	{
		ShowFirstStore();
		MsgSkill priceUp = Skill(Constants.PriceUpActiveSkillUid);
		User.userEnc.Gold = 1000;
		Assert.True(User.UpgradeSkill(priceUp));
		Assert.Equal(800ul, User.userEnc.Gold);

		UILabel revenue = mUI.transform.Find("TopBar/RootRevenuePerSecond/Txt").GetComponent<UILabel>();
		mScene.CalculateRevenuePerSecond();
		string normal = revenue.text;

		// Level 2 runs 20 s, then cools 30 s; GameScene hears of the start and the end.
		Assert.True(ActiveSkillManager.instance.IsSkillReady(priceUp));
		ActiveSkillManager.instance.UseSkill(priceUp, false);
		Assert.True(ActiveSkillManager.instance.IsPriceUpActive());
		Assert.False(ActiveSkillManager.instance.IsSkillReady(priceUp));
		Assert.NotEqual(normal, revenue.text);

		SkillUsedSecondsAgo(priceUp, 10);
		Assert.InRange(ActiveSkillManager.instance.GetRemainingActiveTimeRatio(priceUp), 0.4f, 0.55f);

		// The resume coroutine closes a skill that ended while the game was away.
		SkillUsedSecondsAgo(priceUp, 35);
		IEnumerator resume = ActiveSkillManager.instance.CheckCooltimes();
		while (resume.MoveNext()) {}
		Assert.False(ActiveSkillManager.instance.IsSkillActive(priceUp));
		Assert.False(ActiveSkillManager.instance.IsSkillReady(priceUp));
		Assert.InRange(ActiveSkillManager.instance.GetRemainingCoolTimeRatio(priceUp), 0.4f, 0.55f);
		Assert.Equal(normal, revenue.text);

		SkillUsedSecondsAgo(priceUp, 51);
		Assert.True(ActiveSkillManager.instance.IsSkillReady(priceUp));
		Assert.Equal(0f, ActiveSkillManager.instance.GetRemainingCoolTimeRatio(priceUp));
	}

	[Fact]
	public void Skill_UsedWhileCooling_StartsOverAndEndsOnAFrame()
	{
		ShowFirstStore();
		MsgSkill rich = Skill(3001);
		User.UpgradeSkill(rich);
		ActiveSkillManager.instance.UseSkill(rich, false);
		Assert.True(ActiveSkillManager.instance.IsInstantSellActive());

		SkillUsedSecondsAgo(rich, 20);
		ActiveSkillManager.instance.UseSkill(rich, true);
		Assert.True(ActiveSkillManager.instance.IsInstantSellActive());

		SkillUsedSecondsAgo(rich, 11);
		StubHost.Frame();
		Assert.False(ActiveSkillManager.instance.IsInstantSellActive());
		Assert.False(ActiveSkillManager.instance.IsSkillReady(rich));
	}

	[Fact]
	public void Guest_Orders_IsServed_SellsAndDropsATip()
	{
		Store store = ShowFirstStore();
		ulong goldBefore = User.userEnc.Gold;

		// The first guest comes at 3 s, orders after a 2 s walk (the bubble puts it to wait), is
		// served 5 s later and its gold counts into the store over the next frames.
		Frames(7f);
		Guest guest = store.transform.Find("RootGuest").GetComponentInChildren<Guest>();
		Assert.True(guest.IsWaiting);
		Assert.True(guest.transform.Find("Fx_Bubble").gameObject.activeSelf);
		Frames(3.5f);
		Assert.True(guest.IsComplete);
		Assert.Equal(1ul, User.user.stores[0].total_sales_count);
		Frames(1f);
		Assert.Equal(10ul, store.StoredGold);

		// The sure tip is half the sale; tapping it pays it out.
		Tip tip = store.gameObject.GetComponentInChildren<Tip>(true);
		tip.OnTap();
		Frames(1f);
		Assert.Equal(goldBefore + 5, User.userEnc.Gold);
	}

	[Fact]
	public void Pool_ReusesAGuestThatLeft_ButNotOneWaitingOutside()
	{
		GameObject left = ObjectPoolManager.instance.GetGuestObject(0);
		left.GetComponent<Guest>().RemoveFromParent();
		Assert.Same(left, ObjectPoolManager.instance.GetGuestObject(0));

		left.GetComponent<Guest>().Floor = 1;
		left.SetActive(false);
		Assert.NotSame(left, ObjectPoolManager.instance.GetGuestObject(0));
	}

	// A chef's locate mode holds the guests of a shown store; the store's own step out of it (which
	// GameScene runs for each store before it sets their visibility again) lets them walk on.
	[Fact]
	public void Guests_HeldByLocateMode_WalkOnWhenItIsLeft()
	{
		Store store = ShowFirstStore();
		Frames(3.5f);
		Guest guest = store.transform.Find("RootGuest").GetComponentInChildren<Guest>();
		mScene.SetChefLocateMode(User.HireChef(User.GetAppliedChefList()[0], true, false));
		Assert.False(guest.gameObject.activeSelf);

		store.CancelChefLocateMode();
		Assert.True(guest.gameObject.activeSelf);
	}

	[Fact]
	public void Quest_CollectTaps_CompleteIt_AndGrantTheNickname()
	{
		ShowFirstStore();
		GameObject collect = mUI.transform.Find("BottomMenu/RootMoney/BtnCollect").gameObject;
		MsgQuest quest = GameDataManager.instance.GetQuest(1101);
		GameObject badge = mUI.transform.Find("BottomMenu/RootMenuBtn/BtnMenuQuest/Badge").gameObject;
		badge.SetActive(false);

		for (int i = 0; i < 2; i++)
		{
			Assert.False(QuestManager.instance.IsQuestComplete(quest));
			mScene.SetAllStoretoFull();
			collect.SendMessage("OnClick");
			Frames(1.5f);
		}

		Assert.True(QuestManager.instance.IsQuestComplete(quest));
		Assert.True(User.HasNickName(1201));
		Assert.Contains(1101u, User.user.completed_quest);
		Assert.NotNull(mUI.transform.Find("RootDialog").GetComponentInChildren<Dialog_Quest_Complete>());
		Assert.True(badge.activeSelf);
		// The 128 coins of both collects flew as fewer objects: landed coins are reused.
		Assert.InRange(mUI.transform.Find("RootCoin").GetComponentsInChildren<Fx_Coin>(true).Length, 1, 63);
	}

	[Fact]
	public void Quest_CountsOnlyItsTargetFood_AndRevenueKeepsTheBest()
	{
		MsgQuest food = GameDataManager.instance.GetQuest(1102);
		QuestManager.instance.FoodSold(GameDataManager.instance.GetFood(201));
		Assert.Equal(0ul, User.GetProgressAmount(food));
		QuestManager.instance.FoodSold(GameDataManager.instance.GetFood(202));
		Assert.True(QuestManager.instance.IsQuestComplete(food));

		MsgQuest revenue = GameDataManager.instance.GetQuest(1103);
		QuestManager.instance.RevenuePerSecUpdated(500);
		QuestManager.instance.RevenuePerSecUpdated(200);
		Assert.Equal(500ul, User.GetProgressAmount(revenue));
	}

	[Fact]
	public void Research_Completes_AndRaisesTheSellPrice()
	{
		Store store = ShowFirstStore();
		Assert.Equal(10ul, store.GetFoodSellPrice(false));
		foreach (MsgResource resource in GameDataManager.instance.resources)
			User.GainResouce(resource);

		MsgResearch research = GameDataManager.instance.GetResearch(1401);
		foreach (uint resource in research.required_resources)
			User.UseResource(resource);
		User.ResearchComplete(research);

		Assert.Equal(0, User.GetResourceCount(GameDataManager.instance.resources[0]));
		Assert.Equal(1.5f, User.GetSellPriceBonusByResearch());
		Assert.Equal(15ul, store.GetFoodSellPrice(false));
	}

	[Fact]
	public void Region_IsBought_WithGems_OnlyWhenTheyAreThere_AndItsShareGivesGemsOnlyWhenShared()
	{
		MsgRegion second = GameDataManager.instance.regions[1];
		User.userEnc.Gem = 40;
		Assert.False(User.BuyRegion(second, false));
		Assert.Null(User.GetUserRegionByUid(second.uid));

		User.userEnc.Gem = 90;
		Assert.True(User.BuyRegion(second, true));
		Assert.NotNull(User.GetUserRegionByUid(second.uid));
		Assert.Equal(10ul, User.userEnc.Gem);

		// OK on the share offer shares; Facebook's stand-in answers not shared, so no gems. Only a
		// shared answer, the test's own, gives them.
		Dialog_Share share = mUI.transform.Find("RootDialog").GetComponentInChildren<Dialog_Share>();
		StubHost.Frame();
		share.transform.Find("BtnOK").gameObject.SendMessage("OnClick");
		StubHost.Frame();
		Assert.Equal(0, mUI.transform.Find("RootDialog").childCount);
		Assert.Equal(10ul, User.userEnc.Gem);
		FacebookManager.instance.OnShareResult(true);
		Assert.Equal(15ul, User.userEnc.Gem);
	}

	[Fact]
	public void Gems_BoughtInTheShop_AreUnpaidOffTheDevice_AndGrantedOnThePaidAnswerForTheirPlayStoreId()
	{
		// The shop's purchase handler and products, as GameScene sets them up once the patch is done.
		typeof(GameScene).GetMethod("InitSSGameLib", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mScene, null);
		GameObject loading = mUI.transform.Find("DarkPanel").gameObject;
		ulong gems = User.userEnc.Gem;

		// Bought as MenuPanel_Shop does: the loading cover up, then the product by its Play Store id.
		loading.SetActive(true);
		SSUnityGameIAP.ProductInfo info = SSUnityGameIAP.Instance.GetProductInfo("gem_100");
		SSUnityGameIAP.Instance.PurchaseItem(info.productId, info.title, info.readablePrice, info.itemType);
		Assert.Equal(gems, User.userEnc.Gem);
		Assert.False(loading.activeSelf);
		Assert.Equal("str.title.buy.gem.fail", mUI.transform.Find("RootDialog").GetComponentInChildren<UILabel>().text);

		// A store's paid answer (the test's own) grants the item.
		SSUnityGameIAP.Instance.OnPurchaseProductResult("{\"productId\":\"gem_100\",\"purchaseType\":1}");
		Assert.Equal(gems + 100, User.userEnc.Gem);
	}

	[Fact]
	public void Pay_RefusesWhatTheUserCannotPay_AndBreaksAnUpperGoldUnit()
	{
		User.userEnc.Gold = 100;
		User.userEnc.GoldUpper = 0;
		User.userEnc.Gem = 5;
		var gold = new MsgPrice { type = PriceType.PRICE_GOLD, price = 150 };
		Assert.False(User.CanPay(gold));
		Assert.False(User.Pay(gold));
		Assert.False(User.Pay(new MsgPrice { type = PriceType.PRICE_DIA, price = 6 }));
		Assert.False(User.Pay(new MsgPrice { type = PriceType.PRICE_POINT, price = 1 }));
		Assert.Equal(100ul, User.userEnc.Gold);
		Assert.Equal(5ul, User.userEnc.Gem);

		User.userEnc.GoldUpper = 1;
		Assert.True(User.CanPay(gold));
		Assert.True(User.Pay(gold));
		Assert.Equal(0ul, User.userEnc.GoldUpper);
		Assert.Equal(Constants.GoldUnitConvertThreshold - 50, User.userEnc.Gold);
	}
}
