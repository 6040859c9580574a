/*
 * Tests the game's store, player-service, sign-in, video-ad and achievement wrappers against the
 * stub engine host, switching StubHost.Platform to Android where a call should cross the device
 * bridge and checking StubHost.AndroidCalls for it. Each test supplies the device's answers
 * itself, either by calling the wrapper's On… callback with JSON or text, or by setting
 * StubHost.AndroidHandler. StubHost is reset both before and after each test, and the platform is
 * put back afterwards, because these engine-wide statics are shared by every test in the "Engine"
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Melsanor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Protocol;
using SSUnityGameLib;
using UnityEngine;
using Xunit;

// The platform services as the game calls them: the store, the player service, sign-in, the video ad
// and achievements. On Android the calls go to the device stand-in, which answers nothing: unpaid, not
// signed in; a test answers for the device itself where it needs to.
[Collection("Engine")]
public class ServicesTests : IDisposable
{
	/// <summary>
	/// Read when the test instance is built, before the test body changes the platform, so Dispose
	/// can restore it.
	/// </summary>
	RuntimePlatform mOldPlatform = StubHost.Platform;

	public ServicesTests()
	{
		StubHost.Reset();
	}

	public void Dispose()
	{
		StubHost.Platform = mOldPlatform;
		StubHost.Reset();
	}

	// Records what SSUnityGameIServiceAPI hands to its handler.
	public class Recorder : DispatchProxy
	{
		public List<string> Calls = new List<string>();
		protected override object Invoke(MethodInfo method, object[] args)
		{
			// Logs the handler method's name and its arguments joined by commas; bools format as
			// True/False, which is the text the assertions compare against.
			Calls.Add(method.Name + "(" + string.Join(",", args) + ")");
			return null;
		}
	}

	[Fact]
	public void ShopPurchase_OnAndroid_StoreAnswersUnpaid_OnlyItsPaidAnswerIsReportedOnce()
	{
		StubHost.Platform = RuntimePlatform.Android;
		SSUnityGameIAP iap = SSUnityGameIAP.Instance;
		var reported = new List<string>();
		// Records the product id with the purchase type's enum name, e.g. "gem_100
		// PurchaseTypePurchased".
		iap.SetOnPurchaseProductResult = (pi, type) => reported.Add(pi.productId + " " + type);
		iap.AddProductInfo(new SSUnityGameIAP.ProductInfo { productId = "gem_100", title = "100 gems", readablePrice = "$0.99", itemType = SSUnityGameIAP.ItemType.ItemTypeConsumable });
		iap.RequestAllProductInfos();

		// Bought as MenuPanel_Shop does; the store takes it and answers nothing.
		SSUnityGameIAP.ProductInfo info = iap.GetProductInfo("gem_100");
		iap.PurchaseItem(info.productId, info.title, info.readablePrice, info.itemType);
		StubHost.Frame();
		Assert.Contains(StubHost.AndroidCalls, c => c.EndsWith(".SSGameIAP.purchaseItemInternal"));
		Assert.Empty(reported);

		// The store's answers, given by the test: a paid one is reported once, one for an unknown id is not.
		iap.OnPurchaseProductResult("{\"productId\":\"gem_100\",\"purchaseType\":1}");
		// gem_999 was never added with AddProductInfo, so its answer is dropped and only gem_100's
		// is reported.
		iap.OnPurchaseProductResult("{\"productId\":\"gem_999\",\"purchaseType\":1}");
		Assert.Equal(new[] { "gem_100 PurchaseTypePurchased" }, reported);
	}

	[Fact]
	public void RealmRegistration_ReachesTheHandler_AtOnceOffDevice_OnAndroidWithThePluginsAnswer()
	{
		SSUnityGameIServiceAPIHandler handler = DispatchProxy.Create<SSUnityGameIServiceAPIHandler, Recorder>();
		List<string> calls = ((Recorder)(object)handler).Calls;
		SSUnityGameIServiceAPI.Instance.SetHandler(handler);
		SSUnityGameIServiceAPI.Instance.PlayerRegisterToRealm("game_melsanor");
		// Off-device the handler is called at once with success true and new false, with no plugin
		// involved.
		Assert.Equal(new[] { "OnPlayerRegisterToRealm(True,False)" }, calls);

		StubHost.Platform = RuntimePlatform.Android;
		SSUnityGameIServiceAPI.Instance.PlayerRegisterToRealm("game_melsanor");
		Assert.Contains(StubHost.AndroidCalls, c => c.EndsWith(".SSUnityGameIServiceAPI.playerRegisterToRealm"));
		// On Android the handler still has only the first call; the plugin's JSON answer, fed in
		// next, produces the second.
		Assert.Single(calls);
		SSUnityGameIServiceAPI.Instance.OnPlayerRegisterToRealm("{\"isSucc\":false,\"isNew\":false}");
		Assert.Equal("OnPlayerRegisterToRealm(False,False)", calls[1]);
	}

	[Fact]
	public void Login_AnswersNotSignedIn_ThroughTheCallbackOnTheNextFrame_UnlessThePluginSignsIn()
	{
		var answers = new List<bool>();
		SSUnityGameCenter.EnableSavedGame = true;
		SSUnityGameCenter center = SSUnityGameCenter.Instance;
		center.SetOnLoginResult = ok => answers.Add(ok);
		center.Login();
		StubHost.Platform = RuntimePlatform.Android;
		center.Login();
		// Neither Login has answered yet, since each answer arrives through the callback only on
		// the following frame.
		Assert.Empty(answers);
		StubHost.Frame();
		Assert.Contains(StubHost.AndroidCalls, c => c.EndsWith(".SSGameCenter.login"));
		Assert.Equal(new[] { false, false }, answers);
		Assert.False(center.DidGameCenterAuthenticationComplete());

		// A plugin that starts the sign-in answers later through OnLoginResult.
		StubHost.AndroidHandler = (call, args) => call.EndsWith(".login") ? (object)true : null;
		center.Login();
		StubHost.Frame();
		Assert.Equal(2, answers.Count);
		center.OnLoginResult("True");
		Assert.True(answers[2]);
		Assert.True(center.DidGameCenterAuthenticationComplete());
	}

	[Fact]
	public void VideoAd_IsNeverReady_AndShowingItReportsNotFinished()
	{
		var results = new List<bool>();
		VideoAdManager.instance.OnVideoResult = finished => results.Add(finished);
		Assert.False(VideoAdManager.instance.IsVideoAdReady());
		VideoAdManager.instance.ShowVideoAd();
		Assert.Equal(new[] { false }, results);
		Assert.False(VideoAdManager.instance.IsAdShowing());
	}

	[Fact]
	public void StoreBuilt_ReportsAchievementProgress_OnAndroid()
	{
		string dir = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));
		string oldResources = StubHost.ResourcesPath, oldPersistent = StubHost.PersistentDataPath;
		try
		{
			GameProcess.LoadRepositoryData(dir);

			StubHost.Platform = RuntimePlatform.Android;
			var reported = new List<string>();
			StubHost.AndroidHandler = (call, args) => { if (call.EndsWith(".reportAchievementProgress")) reported.Add(args[0] + " " + args[1]); return null; };
			UserDataManager.instance.userEnc.Gold = 10000;
			// The gold of 10000 covers the build. The expected progress follows from this being
			// the second of five floors: 2 / 5 × 100 = 40. The American store is complete, so it
			// reports 100.
			UserDataManager.instance.BuildNewStore(GameDataManager.instance.GetStore(2101), GameDataManager.instance.regions[0]);

			// The second of five floors, and the American store itself.
			Assert.Equal(new[] { "achievement_five_floors 40", "achievement_american_store 100" }, reported);
		}
		finally
		{
			// Waits at most 200 × 10 ms = 2 s for a background save to finish before the paths are
			// restored and the directory is deleted.
			for (int i = 0; i < 200 && UserDataManager.instance.IsSaving; i++)
				System.Threading.Thread.Sleep(10);
			StubHost.ResourcesPath = oldResources;
			StubHost.PersistentDataPath = oldPersistent;
			// An IOException during cleanup is ignored so it cannot fail an otherwise passing
			// test.
			try { Directory.Delete(dir, true); } catch (IOException) {}
		}
	}
}
