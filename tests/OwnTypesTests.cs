/*
 * Each test gets a fresh temporary Resources folder holding a base string file, a Korean override
 * and a banned-word list, with the host pinned to English and the invariant culture. The cached
 * string table is dropped so the first lookup reads that folder. Dispose puts back the host path,
 * language and culture captured when the instance was built, resets the host, drops the table
 * again and deletes the folder. The Engine collection keeps these tests from running alongside
 * others that share the static host state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Clover;
using Melsanor;
using Protocol;
using UnityEngine;
using Xunit;

// The game's small own types and the rules under them that run without a scene: the string
// table over a Resources folder, the chat's banned-word filter fed from it, the price and gold
// strings, TypeUtility, LoginManager's MD5 and the button handlers.
[Collection("Engine")]
public class OwnTypesTests : IDisposable
{
	/// <summary>
	/// A GUID-named folder per instance keeps runs from reading each other's files.
	/// </summary>
	string mDir = Path.Combine(Path.GetTempPath(), "owntypes-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// These three values are captured before the constructor changes them, so Dispose can restore
	/// them.
	/// </summary>
	string mOldResources = StubHost.ResourcesPath;
	SystemLanguage mOldLanguage = StubHost.SystemLanguage;
	CultureInfo mOldCulture = CultureInfo.CurrentCulture;

	public OwnTypesTests()
	{
		Directory.CreateDirectory(Path.Combine(mDir, "CommonData"));
		// Line endings are mixed on purpose, and the value of str.two.lines holds a literal
		// backslash-n, which the table returns as a real newline.
		File.WriteAllText(Path.Combine(mDir, "CommonData", "strings.txt"), "str.unit.1\tK\nstr.unit.2\tM\nstr.unit.3\tB\nstr.unit.4\tQ\r\nstr.two.lines\tone\\ntwo\n");
		// The Korean file only overrides str.unit.1, and the other keys fall back to the base
		// file.
		File.WriteAllText(Path.Combine(mDir, "CommonData", "strings_Korean.txt"), "str.unit.1\t만\n");
		// The blank line is skipped, so the filter gets three words in file order.
		File.WriteAllText(Path.Combine(mDir, "CommonData", "forbidden.txt"), "bad\n\nab\nabcd\n");
		StubHost.ResourcesPath = mDir;
		StubHost.SystemLanguage = SystemLanguage.English;
		// The invariant culture fixes the comma and dot separators expected by the price asserts.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		StubHost.Reset();
		// The reset comes first, so the reloaded table reads the new path and language.
		ReloadStrings();
	}

	public void Dispose()
	{
		StubHost.ResourcesPath = mOldResources;
		StubHost.SystemLanguage = mOldLanguage;
		CultureInfo.CurrentCulture = mOldCulture;
		StubHost.Reset();
		ReloadStrings();
		Directory.Delete(mDir, true);
	}

	// The table loads once per run; drop it so the next use reads the current Resources folder.
	static void ReloadStrings()
	{
		// This sets the private static mInstance field to null through reflection.
		typeof(StringTable).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	[Fact]
	public void StringTable_GivesTheTextForTheSystemLanguage_OrTheKey()
	{
		Assert.Equal("K", StringTable.Get("str.unit.1"));
		Assert.Equal("Q", StringTable.Get("str.unit.4"));
		Assert.Equal("one\ntwo", StringTable.Get("str.two.lines"));
		Assert.Equal("str.no.such", StringTable.Get("str.no.such"));
		Assert.True(StringTable.ExistString("str.unit.2"));
		Assert.False(StringTable.ExistString("str.no.such"));
		Assert.Equal(new[] { "bad", "ab", "abcd" }, StringTable.instance.ForbiddenStringTable.Values);

		StubHost.SystemLanguage = SystemLanguage.Korean;
		ReloadStrings();
		Assert.Equal("만", StringTable.Get("str.unit.1"));
		Assert.Equal("M", StringTable.Get("str.unit.2"));
	}

	[Fact]
	public void SlangInfo_FromTheForbiddenTable_FindsAndMarksBannedWords()
	{
		SlangInfo slang = new SlangInfo();
		slang.LoadSlangs(StringTable.instance.ForbiddenStringTable);
		Assert.True(slang.FindSlang("so bad"));
		Assert.False(slang.FindSlang("good day"));

		// Positions are half-open; a longer match at the same start makes the scan skip past it.
		var pos = new List<Pair<int, int>>();
		int count = 0;
		// In "xxabcdbad", "ab" gives (2,4) and "abcd" gives (2,6). The scan then resumes at 6 and
		// finds "bad" at (6,9).
		Assert.True(slang.FindSlang("xxabcdbad", ref pos, ref count));
		Assert.Equal(3, count);
		Assert.Equal(new[] { (2, 4), (2, 6), (6, 9) }, pos.Take(count).Select(p => (p.First, p.Second)));
		// A miss leaves count at its earlier value rather than resetting it.
		Assert.False(slang.FindSlang("fine", ref pos, ref count));
		Assert.Equal(3, count);
	}

	[Fact]
	public void Utils_SplitsPricesAtTheThreshold_AndShortensNumbersWithUnits()
	{
		ulong t = Constants.GoldUnitConvertThreshold;
		// 1.5 thresholds times 2.0 is exactly 3 thresholds, so it all moves to price_upper with no
		// remainder.
		MsgPrice converted = Utils.GetPriceConverted(new MsgPrice { price = t / 2 * 3 }, 2.0);
		Assert.Equal(3UL, converted.price_upper);
		Assert.Equal(0UL, converted.price);
		// 1001 times 1.5 is 1501.5, which is below the threshold and comes back as 1501.
		converted = Utils.GetPriceConverted(new MsgPrice { price = 1001 }, 1.5);
		Assert.Equal(0UL, converted.price_upper);
		Assert.Equal(1501UL, converted.price);

		Assert.Equal("0", Utils.ConvertToStringWithComma(0, 4));
		Assert.Equal("1,234", Utils.ConvertToStringWithComma(1234, 4));
		// 1,234,567 becomes 1,234.6K using the test table's unit. Passing true drops the decimal,
		// so it rounds to 1,235K.
		Assert.Equal("1,234.6K", Utils.ConvertToStringWithComma(1234567, 4));
		Assert.Equal("1,235K", Utils.ConvertToStringWithComma(1234567, 4, true));
		Assert.Equal("12M", Utils.ConvertToStringWithComma(12000000, 2));

		Assert.Equal("0", Utils.ConvertUserGoldToString(0, 0));
		// 999,999 stays whole, while 1,500,000 and 2,000,000,000,000 take the K and B units with
		// their leading part kept in full.
		Assert.Equal("999,999", Utils.ConvertUserGoldToString(0, 999999));
		Assert.Equal("1,500K", Utils.ConvertUserGoldToString(0, 1500000));
		Assert.Equal("2,000B", Utils.ConvertUserGoldToString(0, 2000000000000));
		// One price_upper unit displays as one Q, so 2 upper units plus half a threshold gives
		// 2.5Q.
		Assert.Equal("2.5Q", Utils.ConvertUserGoldToString(2, t / 2));
		Assert.Equal("1.5Q", Utils.ConvertToStringWithUpperGold(new MsgPrice { price_upper = 1, price = t / 2 }));
	}

	[Fact]
	public void TypeUtility_RoundTripsValues_AndAnEmptyStringBecomesASpace()
	{
		TypeUtility tu = new TypeUtility();
		ITypeUtility<int> i = tu;
		ITypeUtility<ulong> ul = tu;
		ITypeUtility<double> d = tu;
		ITypeUtility<string> s = tu;
		Assert.Equal(-123456, i.ToValue(i.FromValue(-123456)));
		Assert.Equal(ulong.MaxValue, ul.ToValue(ul.FromValue(ulong.MaxValue)));
		Assert.Equal(0.25, d.ToValue(d.FromValue(0.25)));
		Assert.Equal("가나 ab", s.ToValue(s.FromValue("가나 ab")));
		// An empty string comes back as a single space. SizeOf counts two bytes per character, so
		// the empty string counts as that one space.
		Assert.Equal(" ", s.ToValue(s.FromValue("")));
		Assert.Equal(2, s.SizeOf(""));
		Assert.Equal(8, s.SizeOf("abcd"));
		Assert.Equal(4, i.SizeOf(7));
		// Two bytes are too short for an int.
		Assert.Throws<ArgumentException>(() => i.ToValue(new byte[2]));
	}

	[Fact]
	public void LoginManager_Md5Sum_IsLowercaseHex_OrEmptyForAMissingFile()
	{
		string file = Path.Combine(mDir, "data.pb");
		File.WriteAllBytes(file, new byte[] { 1, 2, 3, 10 });
		LoginManager login = LoginManager.Instance;
		Assert.Same(login, LoginManager.Instance);
		// The expected value is the framework's own MD5 of the file, written as lowercase hex.
		Assert.Equal(Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant(), login.Md5Sum(file));
		// A missing file and an empty path both give an empty string rather than throwing.
		Assert.Equal(string.Empty, login.Md5Sum(Path.Combine(mDir, "missing.pb")));
		Assert.Equal(string.Empty, login.Md5Sum(""));
	}

	/// <summary>
	/// The handlers are private, so they are reached only by name through SetBtnHandler.
	/// </summary>
	public class Picker : MonoBehaviour
	{
		public GameObject picked;
		public int plain;
		void OnPick(GameObject go) { picked = go; }
		void OnPlain() { plain++; }
	}

	[Fact]
	public void SetBtnHandler_CallsTheNamedMethod_OnClick()
	{
		// The game's Dialog wires its OK button by name in Start; a click confirms and closes it.
		new GameObject("UI Root");
		GameObject dlg = new GameObject("Dialog");
		dlg.AddComponent<UIPanel>();
		new GameObject("BtnOK").transform.SetParent(dlg.transform);
		dlg.transform.Find("BtnOK").gameObject.AddComponent<UIButton>();
		bool? confirmed = null;
		dlg.AddComponent<Dialog>().OnDissMiss = ok => confirmed = ok;
		// The frame runs Dialog's Start, which wires the OK button before the click is sent.
		StubHost.Frame();
		dlg.transform.Find("BtnOK").gameObject.SendMessage("OnClick");
		Assert.True(confirmed);

		// A handler may take the clicked object; registering again replaces the handler, a
		// disabled button calls nothing, and an unknown method name does nothing.
		GameObject root = new GameObject("Panel");
		GameObject btn = new GameObject("Btn");
		btn.transform.SetParent(root.transform);
		Picker picker = root.AddComponent<Picker>();
		picker.SetBtnHandler("Btn", "OnPick");
		// The registration by transform replaces the one by name, so only OnPlain runs.
		picker.SetBtnHandler(btn.transform, "OnPlain");
		btn.SendMessage("OnClick");
		Assert.Equal(1, picker.plain);
		Assert.Null(picker.picked);
		picker.SetBtnHandler("Btn", "OnPick");
		btn.SendMessage("OnClick");
		Assert.Same(btn, picker.picked);
		btn.GetComponent<UIButton>().isEnabled = false;
		picker.picked = null;
		btn.SendMessage("OnClick");
		Assert.Null(picker.picked);
		btn.GetComponent<UIButton>().isEnabled = true;
		picker.SetBtnHandler("Btn", "OnNoSuchMethod");
		btn.SendMessage("OnClick");
		Assert.Null(picker.picked);
	}
}
