using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Clover;
using Melsanor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Protocol;
using UnityEngine;
using Xunit;

// The chat against the chat server stand-in (stubs/ChatServer, started here with node on a free
// 127.0.0.1 port): HSChatManager driven frame by frame as the game does, with the chat dialog on
// top and, where needed, another client (SocketIOClient) in the same channel. The chat user
// comes from a save made on the project's game data (data/gamedata.json, put in a copy of the
// game's Resources as "CommonData/gamedata"), the banned words from its "CommonData/forbidden".
[Collection("Engine")]
public class ChatTests : IDisposable
{
	string mDir = Path.Combine(Path.GetTempPath(), "chat-" + Guid.NewGuid().ToString("N"));
	string mOldResources = StubHost.ResourcesPath;
	string mOldPersistent = StubHost.PersistentDataPath;
	Process mServer;
	SocketIOClient.SocketIO mOther;
	List<(DialogChat.ChatDlgMassageHandlerType type, ChatItem item, bool mine)> mDlg = new List<(DialogChat.ChatDlgMassageHandlerType, ChatItem, bool)>();
	List<ChatMiniBar.MiniChatMassageHandlerType> mMini = new List<ChatMiniBar.MiniChatMassageHandlerType>();

	public ChatTests()
	{
		StubHost.Reset();
		GameProcess.LoadRepositoryData(mDir);
		UserDataManager.instance.user.name = "tester";	// as the nickname popup sets it
	}

	// The server on a free port; its channel size is the game's (50) unless given.
	void StartServer(string channelSize = "")
	{
		mServer = Process.Start(new ProcessStartInfo("node", "server.js 0 " + channelSize) { WorkingDirectory = Path.Combine(GameProcess.Repo(), "stubs", "ChatServer"), RedirectStandardOutput = true, UseShellExecute = false });
		string line = mServer.StandardOutput.ReadLine();	// chat server listening on 127.0.0.1:<port>
		Environment.SetEnvironmentVariable("CHAT_SERVER_URL", "http://" + line.Substring(line.LastIndexOf(' ') + 1));
	}

	public void Dispose()
	{
		try
		{
			StubHost.Reset();
			if (mOther != null)
				mOther.Dispose();
		}
		finally
		{
			mServer?.Kill();
			mServer?.WaitForExit();
		}
		for (int i = 0; i < 200 && UserDataManager.instance.IsSaving; i++)
			System.Threading.Thread.Sleep(10);
		StubHost.ResourcesPath = mOldResources;
		StubHost.PersistentDataPath = mOldPersistent;
		try { Directory.Delete(mDir, true); } catch (IOException) {}
	}

	// The chat as the game starts it: the manager (ChatMiniBar's first Instance call), the chat
	// user from the save (GameUI.UpdateChat), the mini bar's handler (here a recorder) and the
	// dialog, whose Start registers its handler (here wrapped by a recorder).
	DialogChat StartChat(int maxUser = 100)
	{
		HSChatManager chat = HSChatManager.Instance;
		chat.MaxUser = maxUser;
		UserDataManager.instance.UpdateChatUserInfo();
		chat.MiniChatHandler = (type, ci, mine) => mMini.Add(type);

		GameObject go = new GameObject("Dialog_Chat");
		Child(go, "TxtChat").AddComponent<UILabel>();
		Child(go, "InputMsg").AddComponent<UIInput>();
		Child(go, "InputChannel").AddComponent<UIInput>();
		foreach (string btn in new[] { "BtnSend", "BtnChannel", "BtnIgnore", "BtnClose" })
			Child(go, btn).AddComponent<UIButton>();
		DialogChat dlg = go.AddComponent<DialogChat>();
		StubHost.Frame();
		HSChatManager.ChatDlgDelegate shown = chat.ChatDlgHandler;
		chat.ChatDlgHandler = (type, ci, mine) => { mDlg.Add((type, ci, mine)); shown(type, ci, mine); };
		return dlg;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	static void Enter(DialogChat dlg, string input, string text, string button)
	{
		dlg.transform.Find(input).GetComponent<UIInput>().value = text;
		dlg.transform.Find(button).gameObject.SendMessage("OnClick");
	}

	UserChatItem WaitForChat(string msg)
	{
		(DialogChat.ChatDlgMassageHandlerType type, ChatItem item, bool mine) found = default;
		StubHost.RunUntil(() => (found = mDlg.Find(e => e.item is UserChatItem && e.item.Msg == msg)).item != null, 10f);
		return (UserChatItem)found.item;
	}

	bool IsMine(ChatItem item) { return mDlg.Find(e => e.item == item).mine; }

	// Another player: joins the given channel and waits for the members answer.
	void OtherJoins(string room)
	{
		mOther = new SocketIOClient.SocketIO(new Uri(Environment.GetEnvironmentVariable("CHAT_SERVER_URL")));
		TaskCompletionSource<bool> joined = new TaskCompletionSource<bool>();
		mOther.On("members", ctx => { joined.TrySetResult(true); return Task.CompletedTask; });
		mOther.ConnectAsync().Wait();
		mOther.EmitAsync("join", new object[] { new { appName = "melsanor", domain = "korea", room = room, identifier = "7", name = "other" } }).Wait();
		Assert.True(joined.Task.Wait(10000));
	}

	[Fact]
	public void JoinsAChannelChatsAndMovesToAnother()
	{
		StartServer();
		DialogChat dlg = StartChat();
		HSChatManager chat = HSChatManager.Instance;

		// The client raises "open" when it connects, which starts the auto-join; the server picks
		// channel 1, and the members answer brings the welcome line and enables the chat.
		Assert.True(StubHost.RunUntil(() => mDlg.Exists(e => e.type == DialogChat.ChatDlgMassageHandlerType.Enable), 10f));
		Assert.Equal(1, chat.User.currChannel);
		Assert.Equal("0001", ((JoinChatItem)mDlg.Find(e => e.item is JoinChatItem).item).Room);

		// Own lines come back marked as own; a banned word is masked before it is sent.
		Enter(dlg, "InputMsg", "hello one", "BtnSend");
		UserChatItem first = WaitForChat("hello one");
		Assert.NotNull(first);
		Assert.True(IsMine(first));
		Enter(dlg, "InputMsg", "hello badword", "BtnSend");
		UserChatItem second = WaitForChat("hello *******");
		Assert.NotNull(second);
		Assert.True(IsMine(second));
		Assert.Equal("tester", second.UserName);

		// Another player's line: not own, its grade kept, characters outside the allowed ranges
		// dropped.
		OtherJoins("0001");
		mOther.EmitAsync("chat", new object[] { new { msg = "hi from other \U0001F600", metadata = new { msgType = "user", msgId = "77", userGrade = "3" } } }).Wait();
		UserChatItem other = WaitForChat("hi from other ");
		Assert.NotNull(other);
		Assert.False(IsMine(other));
		Assert.Equal("other", other.UserName);
		Assert.Equal(3, other.UserGrade);
		UILabel lines = dlg.transform.Find("TxtChat").GetComponent<UILabel>();
		Assert.Contains("other : hi from other", lines.text);

		// Ignored from the dialog, the other player's next line reaches the dialog but is not shown.
		Enter(dlg, "InputMsg", "other", "BtnIgnore");
		Assert.Contains("other", UserDataManager.instance.IgnoreList);
		mOther.EmitAsync("chat", new object[] { new { msg = "second from other", metadata = new { msgType = "user", msgId = "78", userGrade = "3" } } }).Wait();
		Assert.NotNull(WaitForChat("second from other"));
		Assert.DoesNotContain("second from other", lines.text);

		// Moving to channel 5 from the dialog.
		Enter(dlg, "InputChannel", "5", "BtnChannel");
		Assert.True(StubHost.RunUntil(() => mDlg.Exists(e => e.item is JoinChatItem && ((JoinChatItem)e.item).Room == "0005"), 10f));
		Assert.Equal(5, chat.User.currChannel);
	}

	[Fact]
	public void ASystemMessageBeforeJoiningClosesTheLinkAndIsNotSent()
	{
		StartServer();
		StartChat();
		HSChatManager chat = HSChatManager.Instance;
		Assert.True(StubHost.RunUntil(() => chat.IsStatOn(HSChatManager.STAT_JOINING), 10f));
		Assert.True(chat.IsAlive);
		Assert.Equal(0, chat.User.currChannel);

		chat.SendSystemMessage("tester opened a store");

		Assert.False(chat.IsAlive);
		Assert.False(chat.IsConnect);
		StubHost.RunUntil(() => false, 1f);
		Assert.Equal(0, chat.User.currChannel);
		Assert.DoesNotContain(chat.ChatList, ci => ci is SystemChatItem);
	}

	[Fact]
	public void AnAutomaticJoinGoesToTheNextChannelWhenTheFirstIsFull()
	{
		StartServer("1");
		OtherJoins("0001");
		StartChat(maxUser: 1);
		HSChatManager chat = HSChatManager.Instance;

		Assert.True(StubHost.RunUntil(() => mDlg.Exists(e => e.type == DialogChat.ChatDlgMassageHandlerType.Enable), 10f));
		Assert.Equal(2, chat.User.currChannel);
		Assert.DoesNotContain(ChatMiniBar.MiniChatMassageHandlerType.PopupFailedJoin, mMini);
	}
}
