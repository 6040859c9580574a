using System;
using System.Collections.Generic;
using System.IO;
using Melsanor;
using Protocol;
using UnityEngine;
using Xunit;

// Menus and dialogs: the recycling table view under every menu list, and the rules the dialogs and
// their effects rest on (pause while a dialog is up, which button retries, the negotiation effect
// ending with time held, pooled coins coming back).
[Collection("Engine")]
public class DialogsTests : IDisposable
{
	string mDir = Path.Combine(Path.GetTempPath(), "dialogs-" + Guid.NewGuid().ToString("N"));
	string mOldResources = StubHost.ResourcesPath;

	public DialogsTests()
	{
		Directory.CreateDirectory(Path.Combine(mDir, "UI"));
		Directory.CreateDirectory(Path.Combine(mDir, "Effect"));
		StubHost.ResourcesPath = mDir;
		StubHost.Reset();
		ObjectPoolManager.instance.Reset();
	}

	public void Dispose()
	{
		StubHost.ResourcesPath = mOldResources;
		StubHost.Reset();
		ObjectPoolManager.instance.Reset();
		Directory.Delete(mDir, true);
	}

	void Prefab(string path, string text)
	{
		File.WriteAllText(Path.Combine(mDir, path + ".prefab"), text);
	}

	static void Click(Transform button)
	{
		button.gameObject.SendMessage("OnClick");
	}

	// The scene part the dialogs hang under, without a GameUI.
	static Transform RootDialog()
	{
		GameObject root = new GameObject("UI Root");
		GameObject dialogs = new GameObject("RootDialog");
		dialogs.transform.parent = root.transform;
		dialogs.AddComponent<UIPanel>();
		return dialogs.transform;
	}

	// A table view of cells 100 high in a clip region of the given size.
	static UIInfiniteTableView TableView(UIInfiniteTableView.EArrangement arrangement, float cellWidth, float width, float height, int lineCount)
	{
		GameObject template = new GameObject("Cell");
		template.AddComponent<UILabel>().SetDimensions((int)cellWidth, 100);

		GameObject list = new GameObject("List");
		list.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, width, height);
		UIInfiniteTableView view = list.AddComponent<UIInfiniteTableView>();
		view.Arrangement = arrangement;
		view.movement = arrangement == UIInfiniteTableView.EArrangement.Vertical ? UIScrollView.Movement.Vertical : UIScrollView.Movement.Horizontal;
		view.CellWidth = cellWidth;
		view.CellHeight = 100f;
		view.LineCount = lineCount;
		view.TemplatePrefab = template;
		return view;
	}

	[Fact]
	public void TableView_ShowsAWindowOfCells_RecyclesThemWhileScrolling_RefreshesAndResets()
	{
		UIInfiniteTableView view = TableView(UIInfiniteTableView.EArrangement.Vertical, 400f, 400f, 500f, 1);
		GameObject list = view.gameObject;

		string prefix = "row ";
		view.Init(20, (item, index) => item.Target.GetComponent<UILabel>().text = prefix + index);
		StubHost.Frame();

		// 500 high with 100 high cells: five rows and a spare, top row centred at y 200.
		Func<string> shown = () => string.Join(",", view.List.ConvertAll(i => i.Index + "=" + i.Target.GetComponent<UILabel>().text + "@" + i.Target.transform.localPosition.y));
		Assert.Equal("0=row 0@200,1=row 1@100,2=row 2@0,3=row 3@-100,4=row 4@-200,5=row 5@-300", shown());
		List<GameObject> cells = view.List.ConvertAll(i => i.Target);

		// Scrolling down 350 shows rows 3 to 8 in the same six cells.
		view.MoveRelative(new Vector3(0f, 350f, 0f));
		Assert.Equal("3=row 3@-100,4=row 4@-200,5=row 5@-300,6=row 6@-400,7=row 7@-500,8=row 8@-600", shown());
		Assert.True(view.List.TrueForAll(i => cells.Contains(i.Target)));
		Assert.Equal(8, list.transform.childCount);	// six cells and the two hidden templates

		prefix = "new ";
		view.RefreshAllCells();
		Assert.Equal("new 3", view.List[0].Target.GetComponent<UILabel>().text);

		view.ResetPosition();
		Assert.Equal(0f, list.transform.localPosition.y);
		Assert.Equal("0=new 0@200,1=new 1@100,2=new 2@0,3=new 3@-100,4=new 4@-200,5=new 5@-300", shown());
	}

	// Two columns end at their tenth row, a row is scrolled to from where the view is, and a list
	// of cells of their own heights that shrinks keeps the heights of the entries left.
	[Fact]
	public void TableView_EndsAtItsLastRow_ScrollsToAnEntry_AndShrinksFromItsEnd()
	{
		UIInfiniteTableView columns = TableView(UIInfiniteTableView.EArrangement.Vertical, 100f, 200f, 500f, 2);
		columns.Init(20, (item, index) => {});
		StubHost.Frame();
		columns.ScrollToEnd();
		Assert.Equal(500f, columns.transform.localPosition.y);

		// Four columns show; entry 10 comes two columns in from the left edge.
		UIInfiniteTableView row = TableView(UIInfiniteTableView.EArrangement.Horizontal, 100f, 400f, 100f, 1);
		row.Init(20, (item, index) => {});
		StubHost.Frame();
		row.MoveRelative(new Vector3(-300f, 0f, 0f));
		row.ScrollToNearByIndex(10);
		Assert.Equal(-800f, row.transform.localPosition.x);

		// Entry 16 is twice as high; the ten entries left are all 100 high.
		UIInfiniteTableView chat = TableView(UIInfiniteTableView.EArrangement.Vertical, 400f, 400f, 500f, 1);
		chat.InitOrRefresh(20, (item, index) => {}, index => index == 16 ? 200f : 100f);
		chat.InitOrRefresh(10, (item, index) => {}, index => index == 16 ? 200f : 100f);
		Assert.Equal("0@150,1@50,2@-50,3@-150,4@-250,5@-350,6@-450", string.Join(",", chat.List.ConvertAll(i => i.Index + "@" + i.Target.transform.localPosition.y)));
	}

	// The fonts are numbered above the art, except in a DialogBase, which keeps its own depths.
	[Fact]
	public void DepthSort_PutsFontsAboveTheArt_ButLeavesADialogBase()
	{
		Prefab("UI/Sorted", ". DepthSortRule\nBg UISprite\nTitle UILabel\nDialogBase/Txt UILabel depth=50\n");
		GameObject dialog = UnityEngine.Object.Instantiate(Resources.Load("UI/Sorted")) as GameObject;
		dialog.transform.Find("Bg").GetComponent<UIWidget>().material = new Material { name = "Atlas" };
		foreach (string label in new[] { "Title", "DialogBase/Txt" })
			dialog.transform.Find(label).GetComponent<UIWidget>().material = new Material { name = "Font Material" };

		dialog.GetComponent<DepthSortRule>().Refresh(0);
		Assert.Equal(2, dialog.transform.Find("Title").GetComponent<UILabel>().depth);
		Assert.Equal(50, dialog.transform.Find("DialogBase/Txt").GetComponent<UILabel>().depth);
	}

	// The cuisine strip of the food menu moves down by 120 from where it is.
	[Fact]
	public void FoodMenu_DownButton_MovesTheCuisineStripDown()
	{
		new GameObject("UI Root");
		new GameObject("MainGameObject");
		Prefab("UI/MenuPanel_Food", ". MenuPanel_Food enabled=false\nTitle UILabel\nPanel/List\nTypeScrollView UIPanel\nBtnDown UIButton\n");
		GameObject panel = UnityEngine.Object.Instantiate(Resources.Load("UI/MenuPanel_Food")) as GameObject;

		Click(panel.transform.Find("BtnDown"));
		StubHost.Frame();
		Assert.Equal(-120f, panel.transform.Find("TypeScrollView").localPosition.y);
	}

	[Fact]
	public void ShowDialog_WithPauseGame_HoldsTimeUntilDismissed()
	{
		Prefab("UI/Dialog", ". UIPanel\n. Dialog\nTitle UILabel\nMsg UILabel\nBtnOK UIButton\nBtnOK/Txt UILabel\nBtnCancel UIButton\nBtnCancel/Txt UILabel\n");
		Transform root = RootDialog();

		GameObject dialog = Utils.ShowDialog("UI/Dialog", "Notice", "Quit?", "OK", "Cancel", true);
		bool? result = null;
		dialog.GetComponent<Dialog>().OnDissMiss = confirmed => result = confirmed;
		StubHost.Frame();
		StubHost.Frame();
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Quit?", dialog.transform.Find("Msg").GetComponent<UILabel>().text);

		Click(dialog.transform.Find("BtnCancel"));
		StubHost.Frame();
		Assert.Equal(false, result);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, root.childCount);
	}

	[Fact]
	public void ResearchFail_OkRetries_CancelGivesUp_AndEitherCloses()
	{
		Prefab("UI/Dialog_Research_Fail", ". UIPanel\n. Dialog_Research_Fail\nTitle UILabel\nMsg UILabel\nIcon UISprite\nBtnOK UIButton\nBtnOK/Txt UILabel\nBtnCancel UIButton\nBtnCancel/Txt UILabel\n");
		Transform root = RootDialog();
		MsgResearch research = new MsgResearch { uid = 1, title = "research.1", icon = "icn_research_1", isHidden = true };

		List<bool> results = new List<bool>();
		foreach (string button in new[] { "BtnOK", "BtnCancel" })
		{
			GameObject dialog = Utils.ShowResearchCompleteDialog(research, false);
			dialog.GetComponent<Dialog_Research_Fail>().OnDissMiss = retry => results.Add(retry);
			StubHost.Frame();
			Assert.Equal("ui_icn_unknown", dialog.transform.Find("Icon").GetComponent<UISprite>().spriteName);

			Click(dialog.transform.Find(button));
			StubHost.Frame();
			Assert.Equal(0, root.childCount);
		}
		Assert.Equal(new List<bool> { true, false }, results);
	}

	[Fact]
	public void NegoProgress_EndsOnceAfterItsDuration_EvenWithTimeHeld()
	{
		Fx_NegoProgress fx = new GameObject("RootProgress").AddComponent<Fx_NegoProgress>();
		fx.Duration = 1f;
		int ended = 0;
		fx.OnAnimationEnd = () => ended++;
		Time.timeScale = 0f;	// the tutorial holds time while it waits for the result

		fx.StartAnim(true);
		for (int i = 0; i < 20; i++)
			StubHost.Frame(0.1f);

		Assert.Equal(1, ended);
	}

	[Fact]
	public void Coin_FliesToTheGoldLabel_ThenGoesBackToThePool()
	{
		Prefab("Effect/Fx_Coin", ". UISprite\n. Fx_Coin Duration=0.5\nFx UISprite\n");
		GameObject money = new GameObject("UI Root");
		GameObject target = new GameObject("BottomMenu");
		target.transform.parent = money.transform;
		target = new GameObject("RootMoney");
		target.transform.parent = money.transform.Find("BottomMenu");
		target.transform.position = new Vector3(-1f, -2f, 0f);

		GameObject coin = ObjectPoolManager.instance.GetReusableObject(ObjectType.Coin);
		coin.transform.position = new Vector3(1f, 3f, 0f);
		coin.GetComponent<Fx_Coin>().Reset();
		coin.GetComponent<Fx_Coin>().ShowFx = true;
		Assert.True(coin.transform.Find("Fx").gameObject.activeSelf);

		StubHost.Frame(0.25f);
		Assert.True(coin.activeSelf);
		Assert.Equal(new Vector3(0f, 0.5f, 0f), coin.transform.position);
		StubHost.Frame(0.25f);
		Assert.False(coin.activeSelf);
		Assert.Equal(new Vector3(-1f, -2f, 0f), coin.transform.position);

		Assert.Same(coin, ObjectPoolManager.instance.GetReusableObject(ObjectType.Coin));
	}
}
