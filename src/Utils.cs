/*
 * Static helpers for a Unity game: they parse colours, load a friend's photo from disk into a
 * texture, compute store refund prices and per-second revenue from the user's game data, format
 * gold amounts for display, clear a transform's children and open dialog prefabs. Gold is carried
 * in MsgPrice values split into an upper part and a lower part, with
 * Constants.GoldUnitConvertThreshold as the carry boundary between them. GetStoreRefundPrice sums
 * per-level costs through GetPriceConverted and carries any overflow into the upper part. Game
 * data comes from GameDataManager and display text from StringTable. Most dialog helpers follow
 * the same order: load a prefab from Resources, instantiate it, configure its component, parent it
 * under "UI Root/RootDialog", then reset its local position and scale.
 */
using UnityEngine;
using System;
using System.IO;
using System.Resources;
using System.Collections.Generic;

using Melsanor;
using Protocol;

public class Utils : ScriptableObject
{
	/// <summary>
	/// Splits on comma, slash, space or period and reads the first three tokens as 0–255 channels,
	/// dividing each by 255. A token that fails to parse becomes 0. The input must yield at least
	/// three tokens, or the indexing throws. Adjacent delimiters make empty tokens: "255, 128, 0"
	/// splits into "255", "", "128", "", "0" and gives r=255, g=0, b=128.
	/// </summary>
	static public Color GetColorFromString(string str)
	{
		char[] delimiterChars = { ',', '/', ' ', '.' };
		string[] multi = str.Split(delimiterChars);
		int r, g, b;

		if (!Int32.TryParse(multi[0], out r))
		{
			r = 0;
		}

		if (!Int32.TryParse(multi[1], out g))
		{
			g = 0;
		}

		if (!Int32.TryParse(multi[2], out b))
		{
			b = 0;
		}

		return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
	}

	/// <summary>
	/// Returns null for an empty path, an empty file, or any exception thrown while reading.
	/// </summary>
	static public Texture2D GetFacebookPhoto(MsgFacebookFriend fbFriend)
	{
		if (!String.IsNullOrEmpty(fbFriend.photoPath))
		{
			try
			{
				byte[] bytes = File.ReadAllBytes(fbFriend.photoPath);

				if (bytes != null)
				{
					if (bytes.Length > 0)
					{
						// 이미지 생성.
						Texture2D texture = new Texture2D(150, 150, TextureFormat.ARGB32, false);
						texture.filterMode = FilterMode.Bilinear;
						// LoadImage replaces the placeholder 150x150 size with the decoded image's
						// own dimensions.
						texture.LoadImage(bytes);
						return texture;
					}
				}
			}
			catch
			{
				return null;
			}
		}

		return null;
	}

	/// <summary>
	/// Adds the converted upgrade cost of every level the store has reached, indices 0 to lev-1,
	/// each scaled by (1 + floor.weight_build_cost) * refund_rate. The result is always typed as
	/// gold, whatever the cost types are.
	/// </summary>
	static public MsgPrice GetStoreRefundPrice(MsgUserStore userStore)
	{
		MsgPrice retPrice = new MsgPrice();
		retPrice.type = PriceType.PRICE_GOLD;
		retPrice.price = 0;
		retPrice.price_upper = 0;

		float rate = GameDataManager.GetSetting("refund_rate").v_float;
		MsgFloor floor = GameDataManager.instance.GetFloorInfo(userStore.floor);
		MsgStore storeInfo = GameDataManager.instance.GetStore(userStore.uid);

		for (int i = 0; i < userStore.lev; ++i)
		{
			MsgPrice price = GetPriceConverted(storeInfo.upgrade_list[i].cost, (1 + floor.weight_build_cost) * rate);
			retPrice.price_upper += price.price_upper;
			retPrice.price += price.price;
			// One carry per step is enough. Each converted lower part is below the threshold and
			// so is the running sum, so their total is below twice the threshold.
			if (retPrice.price >= Constants.GoldUnitConvertThreshold)
			{
				retPrice.price_upper += 1;
				retPrice.price -= Constants.GoldUnitConvertThreshold;
			}
		}

		return retPrice;
	}

	/// <summary>
	/// Scales basePrice.price by multiplier and splits the result into upper and lower parts;
	/// basePrice.price_upper is not read. With a threshold of 1000, price 1500 and multiplier 2
	/// give price_tmp 3000. The upper branch then computes 1.5 * 2 = 3.0, giving upper 3 and lower
	/// 0.
	/// </summary>
	static public MsgPrice GetPriceConverted(MsgPrice basePrice, double multiplier)
	{
		ulong threshold = Constants.GoldUnitConvertThreshold;

		MsgPrice priceConverted = new MsgPrice();
		priceConverted.type = basePrice.type;

		ulong price_tmp = (ulong)Math.Floor(basePrice.price * multiplier);
		if (price_tmp >= threshold)
		{
			// Dividing before multiplying keeps the integer part in upper units. The fractional
			// remainder is scaled back by the threshold and floored to form the lower part.
			double price_converted = (double)basePrice.price / threshold * multiplier;
			ulong price_upper = (ulong)Math.Floor(price_converted);
			ulong price_lower = (ulong)Math.Floor((price_converted - price_upper) * threshold);
			priceConverted.price_upper = price_upper;
			priceConverted.price = price_lower;

			Debug.Log(String.Format("Price : {0:#,###} / Multiplier : {1}", basePrice.price, multiplier));
			Debug.Log(String.Format("New Price / {0} / {1:#,###}", priceConverted.price_upper, priceConverted.price));
		}
		else
		{
			// Below the threshold the floored product fits in the lower part alone.
			priceConverted.price_upper = 0;
			priceConverted.price = price_tmp;
		}

		return priceConverted;
	}

	/// <summary>
	/// Per-second revenue is the sum over stores of sellPrice * visitGuest / 60, truncated per
	/// store. For example, sellPrice 100 with 30 guests per minute gives guestTime 2 seconds and 50
	/// gold per second. A visitGuest of 0 makes guestTime infinite, so that store adds 0.
	/// </summary>
	static public ulong CalcualteRevenuePerSec(MsgUser userData)
	{
		ulong ret = 0;
		float userMulti = 1.0f, chefMulti = 1.0f;
		float researchMulti = 1.0f;

		uint skill6listUid, skill5listUid;
		skill6listUid = GameDataManager.instance.GetUidByString("skill.6");
		skill5listUid = GameDataManager.instance.GetUidByString("skill.5");

		// 연구소 매출 증가 배수
		foreach (MsgUserResearch userResearch in userData.researches)
		{
			MsgResearch research = GameDataManager.instance.GetResearch(userResearch.uid);

			if (research != null && research.bonusType == MsgResearch.BonusType.Price)
			{
				researchMulti *= 1.0f + research.bonusValue;
			}
		}

		// 유저 스킬 획득 배수
		foreach (MsgUserSkill userSkill in userData.skills)
		{
			if (userSkill.uid == skill6listUid)
			{
				MsgSkill skillInfo = GameDataManager.instance.GetSkill(userSkill.uid);
				MsgSkillUpgrade upgradeInfo = skillInfo.upgrade_list[(int)userSkill.lev - 1];
				userMulti = 1.0f + upgradeInfo.value;
			}
			else if (userSkill.uid == skill5listUid)
			{
				MsgSkill skillInfo = GameDataManager.instance.GetSkill(userSkill.uid);
				MsgSkillUpgrade upgradeInfo = skillInfo.upgrade_list[(int)userSkill.lev - 1];
				chefMulti = 1.0f + upgradeInfo.value;
			}
		}

		foreach (MsgUserStore userStore in userData.stores)
		{
			// Store levels are 1-based as well. The food sold is the one listed at the store's
			// current upgrade level.
			MsgStore storeInfo = GameDataManager.instance.GetStore(userStore.uid);
			MsgFood food = GameDataManager.instance.GetFood(storeInfo.upgrade_list[(int)userStore.lev - 1].food_sell);
			MsgUserFood userFood = null;
			// No break here, so the last matching food record wins, whereas the chef search below
			// stops at the first chef on the floor.
			foreach (MsgUserFood uf in userData.foods)
			{
				if (uf.uid == food.uid)
				{
					userFood = uf;
				}
			}

			// A store whose food the user does not own contributes nothing.
			if (userFood == null)
				continue;

			MsgUserChef userChef = null;
			foreach (MsgUserChef uc in userData.chefs)
			{
				if (uc.floor == userStore.floor)
				{
					userChef = uc;
					break;
				}
			}

			// 음식 1개당 가격
			ulong sellPrice = 0;
			if (userFood != null)
			{
				sellPrice = food.upgrade_list[(int)userFood.lev - 1].sell_price;
				// Truncation to ulong happens after the user and research multipliers and again
				// after the chef's price stat. For example, 100 * 1.2 * 1.1 = 132, and a
				// stat_price of 10 then gives 145.
				sellPrice = (ulong)(sellPrice * userMulti * researchMulti);    // 유저스킬 * 연구소

				if (userChef != null)
				{
					float fstat = (1f + (userChef.stat_price / 100f));
					sellPrice = (ulong)(sellPrice * fstat);                     // 쉐프스킬
				}
			}

			// 60초당 매장에 방문할 총 손님수
			float visitGuest = 0;
			MsgStoreUpgrade upgradeInfo = storeInfo.upgrade_list[(int)userStore.lev - 1];
			// chefMulti here comes from skill.5, not from the chef assigned to the floor.
			visitGuest = upgradeInfo.guest_visit * chefMulti;                   // 유저스킬1
			if (userChef != null)
			{
				float fstat = 1 + (userChef.stat_guest / 100f);
				MsgChef chefInfo = GameDataManager.instance.GetChef(userChef.uid);
				// The type bonus compounds with the guest stat only when the chef's type matches
				// the store's type.
				if (chefInfo.type == storeInfo.type)
				{
					fstat = fstat * (1 + userChef.stat_type_bonus);
				}

				visitGuest = visitGuest * fstat;                                // 쉐프스킬
			}

			// 손님 1명 입장하는데 필요한 초
			float guestTime = 60 / visitGuest;

			// sellPrice * 손님수 / 입장시간
			ret += (ulong)(sellPrice * 1 / guestTime);
		}

		return ret;
	}

	static public void Log(string str)
	{
	}

	/// <summary>
	/// Any value not listed below returns an empty string.
	/// </summary>
	public static string GetFoodTypeString(FoodType type)
	{
		string foodTypeString = string.Empty;

		switch (type)
		{
			case FoodType.KOREAN:
				foodTypeString = StringTable.Get("str.type.korean");
				break;
			case FoodType.AMERICAN:
				foodTypeString = StringTable.Get("str.type.american");
				break;
			case FoodType.JAPANESE:
				foodTypeString = StringTable.Get("str.type.japanese");
				break;
			case FoodType.ITALIAN:
				foodTypeString = StringTable.Get("str.type.italian");
				break;
			case FoodType.CAFE:
				foodTypeString = StringTable.Get("str.type.cafe");
				break;
			case FoodType.CHINESE:
				foodTypeString = StringTable.Get("str.type.chinese");
				break;
			case FoodType.THAI:
				foodTypeString = StringTable.Get("str.type.thai");
				break;
			case FoodType.FRENCH:
				foodTypeString = StringTable.Get("str.type.french");
				break;
			case FoodType.MEXICAN:
				foodTypeString = StringTable.Get("str.type.mexican");
				break;
			default:
				break;
		}

		return foodTypeString;
	}

	/// <summary>
	/// Children are gathered into a list first, so the destroy loop does not walk the hierarchy it
	/// is changing. Object.Destroy is deferred to the end of the frame, so the children stay
	/// attached and counted until then.
	/// </summary>
	static public void DestroyAllChild(Transform parent)
	{
		if (parent == null)
			return;

		var childList = new List<Transform>();

		for (int i = 0; i < parent.childCount; ++i)
		{
			childList.Add(parent.GetChild(i));
		}

		foreach (var child in childList)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	static public GameObject GetRootObject()
	{
		GameObject scrollView = GameObject.Find("Canvas/Panel/ScrollRect/RectTransform/Root");
		if (scrollView != null)
		{
			return scrollView;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Turns a two-part gold amount into a short string. Korean system language uses 10^4, 10^8 and
	/// 10^12 groupings. Other languages use thousands, millions and billions, or switch to the
	/// upper unit.
	/// </summary>
	static public string ConvertUserGoldToString(ulong upperGold, ulong gold)
	{
		if (upperGold == 0 && gold == 0)
		{
			return "0";
		}

		string ret_str = string.Empty;
		string unit_1 = string.Empty;
		string unit_2 = string.Empty;

		if (Application.systemLanguage == SystemLanguage.Korean)
		{
			double remain = 0;
			double factor = 0;

			// Picks the largest unit that gold reaches and the next lower unit as remain, then
			// splits gold into whole counts of each. For example, 123456789 gives factor 10^8 and
			// remain 10^4, with parts 1 and 2345.
			if (gold >= 10000)
			{
				if (gold >= 1000000000000)
				{
					// 조 단위
					factor = 1000000000000;
					remain = 100000000;
					unit_1 = StringTable.Get("str.unit.3");
					unit_2 = StringTable.Get("str.unit.2");
				}
				else if (gold >= 100000000)
				{
					// 억 단위
					factor = 100000000;
					remain = 10000;
					unit_1 = StringTable.Get("str.unit.2");
					unit_2 = StringTable.Get("str.unit.1");
				}
				else
				{
					// 만 단위
					factor = 10000;
					remain = 1;
					unit_1 = StringTable.Get("str.unit.1");
					unit_2 = string.Empty;
				}

				// 상위 단위
				double val_first = gold / factor;
				double fract_first = val_first - System.Math.Truncate(val_first);
				double cut_first_upper = val_first - fract_first;

				// 하위 단위
				double val_second = (gold - cut_first_upper * factor) / remain;
				double fract_second = val_second - System.Math.Truncate(val_second);
				double cut_second_upper = val_second - fract_second;

				// When the lower unit count is 0, only the top unit is shown: 50000 gives "5"
				// followed by str.unit.1.
				if (cut_second_upper == 0)
				{
					ret_str = string.Format("{0}{1}", cut_first_upper, unit_1);
				}
				else
				{
					string val_first_str = string.Format("{0}", cut_first_upper);
					string val_second_str = string.Format("{0}", cut_second_upper);

					// Both parts are left-padded with '-' to four characters. 123456 becomes
					// "--12", str.unit.1, then "3456".
					while (val_first_str.Length < 4)
					{
						val_first_str = val_first_str.Insert(0, "-");
					}

					while (val_second_str.Length < 4)
					{
						val_second_str = val_second_str.Insert(0, "-");
					}

					if (string.IsNullOrEmpty(unit_2))
					{
						ret_str = string.Format("{0}{1}{2:0000}", val_first_str, unit_1, val_second_str);
					}
					else
					{
						ret_str = string.Format("{0}{1}{2:0000}{3}", val_first_str, unit_1, val_second_str, unit_2);
					}
				}
			}
			else
			{
				// The "#,###" format renders zero as an empty string, so gold 0 with upperGold
				// above 0 shows only the upper part.
				ret_str = string.Format("{0:#,###}", gold);
			}

			// 상한 골드 단위가 있으면
			if (upperGold > 0)
			{
				string val_first_str = string.Format("{0}", upperGold);

				while (val_first_str.Length < 4)
				{
					val_first_str = val_first_str.Insert(0, "-");
				}

				// Only the first five characters of the lower-gold text follow the padded upper
				// amount and str.unit.4.
				string ret_sub = ret_str.Substring(0, Mathf.Min(ret_str.Length, 5));
				ret_str = string.Format("{0}{1}{2}", val_first_str, StringTable.Get("str.unit.4"), ret_sub);
			}
		}
		else
		{
			// 기타 언어권 - 상한 골드가 있으면 상한 골드 변환 (소수점 한자리)
			if (upperGold > 0)
			{
				// Shows the upper amount with one decimal, folding in gold as a fraction of the
				// threshold. Upper 2 with gold at half the threshold gives "2.5" followed by
				// str.unit.4.
				float valBasedOnUpGold = (float)upperGold + (float)gold / (float)Constants.GoldUnitConvertThreshold;
				ret_str = string.Format("{0:0.0}{1}", valBasedOnUpGold, StringTable.Get("str.unit.4"));
			}
			else if (gold < 1000000)
			{
				ret_str = string.Format("{0:#,###}", gold);
			}
			else if (gold < 1000000000)
			{
				// 천 단위
				ulong val_first = gold / 1000;
				ret_str = string.Format("{0:#,###}{1}", val_first, StringTable.Get("str.unit.1"));
			}
			else if (gold < 1000000000000)
			{
				// 백만 단위
				ulong val_first = gold / 1000000;
				ret_str = string.Format("{0:#,###}{1}", val_first, StringTable.Get("str.unit.2"));
			}
			else
			{
				// 10억 단위
				ulong val_first = gold / 1000000000;
				ret_str = string.Format("{0:#,###}{1}", val_first, StringTable.Get("str.unit.3"));
			}
		}

		return ret_str;
	}

	static public string ConvertToStringWithUpperGold(MsgPrice price)
	{
		// Same one-decimal upper-unit format as the non-Korean branch of ConvertUserGoldToString,
		// but regardless of system language.
		float valBasedOnUpGold = (float)price.price_upper + (float)price.price / (float)Constants.GoldUnitConvertThreshold;
		return string.Format("{0:0.0}{1}", valBasedOnUpGold, StringTable.Get("str.unit.4"));
	}

	/// <summary>
	/// Returns val with comma grouping when its digit count fits maxDigit. Otherwise it divides by
	/// 1000 (10000 for Korean) until the integer part fits or four divisions are done; the division
	/// count picks str.unit.1 to str.unit.4. For example, 1234567 with maxDigit 4 in a non-Korean
	/// language gives 1234.567 after one division. That shows as "1,234.6" plus str.unit.1, or
	/// "1,235" plus str.unit.1 when roundUp is true.
	/// </summary>
	static public string ConvertToStringWithComma(ulong val, int maxDigit, bool roundUp = false)
	{
		if (val == 0)
		{
			return "0";
		}

		// Log10(val) + 1 floored counts decimal digits: 999 gives 3 and 1000 gives 4.
		if (Mathf.FloorToInt((float)Math.Log10(val) + 1) <= maxDigit)
		{
			return string.Format("{0:#,###}", val);
		}

		string val_str = string.Empty;
		string unit_str = string.Empty;

		int cnt = 1;
		float val_round = (float)val;
		float factor = 1000f;

		if (Application.systemLanguage == SystemLanguage.Korean)
		{
			factor = 10000f;
		}

		while (true)
		{
			val_round = val_round / factor;

			int numDigit = Mathf.FloorToInt((float)Math.Log10(val_round) + 1);
			// The cnt cap stops the loop at the largest unit even if the value still has more
			// digits than maxDigit.
			if (numDigit <= maxDigit || cnt >= 4)
			{
				switch (cnt)
				{
					case 1:
						unit_str = StringTable.Get("str.unit.1");
						break;
					case 2:
						unit_str = StringTable.Get("str.unit.2");
						break;
					case 3:
						unit_str = StringTable.Get("str.unit.3");
						break;
					case 4:
						unit_str = StringTable.Get("str.unit.4");
						break;
					default:
						break;
				}

				if (roundUp)
				{
					val_str = string.Format("{0:#,###}{1}", val_round, unit_str);
				}
				else
				{
					val_str = string.Format("{0:#,###.#}{1}", val_round, unit_str);
				}
				break;
			}

			++cnt;
		}

		return val_str;
	}

	#region Show Dialogs

	/// <summary>
	/// The returned instance lets the caller wire up button callbacks.
	/// </summary>
	static public GameObject ShowDialog(string prefabName, string title, string msg, string okTitle, string cancelTitle, bool pauseGame, bool blockTouch = false)
	{
		GameObject go = Resources.Load(prefabName) as GameObject;
		GameObject dialog = Instantiate(go) as GameObject;

		dialog.GetComponent<Dialog>().SetStrings(title, msg, okTitle, cancelTitle);
		dialog.GetComponent<Dialog>().BlockTouchOnShow = blockTouch;
		dialog.GetComponent<Dialog>().PauseOnShow = pauseGame;

		// Assigning transform.parent keeps the world position, so the local position and scale are
		// reset afterwards to centre the dialog at unit scale under the dialog root.
		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.transform.localScale = new Vector3(1, 1, 1);

		return dialog;
	}

	/// <summary>
	/// A null or empty sprite leaves the sprites as they are, and a null button does nothing.
	/// Otherwise all four state sprites get the same name, so the button looks the same in every
	/// state. The enabled flag toggles the component itself.
	/// </summary>
	static public void SetButtonState(UIButton button, string sprite, bool enabled)
	{
		if (button == null)
		{
			return;
		}

		if (!string.IsNullOrEmpty(sprite))
		{
			button.normalSprite = sprite;
			button.hoverSprite = sprite;
			button.pressedSprite = sprite;
			button.disabledSprite = sprite;
		}

		button.enabled = enabled;
	}

	/// <summary>
	/// Does nothing when the named child or its UILabel is missing.
	/// </summary>
	static public void SetLabelText(Transform parent, string labelName, string stringKey)
	{
		Transform findChild = parent.Find(labelName);
		if (findChild == null)
		{
			return;
		}

		UILabel titleLabel = parent.Find(labelName).GetComponent<UILabel>();
		if (titleLabel != null)
		{
			titleLabel.text = StringTable.Get(stringKey);
		}
	}

	static public GameObject ShowChatDialog()
	{
		GameObject go = Resources.Load("UI/Dialog_Chat") as GameObject;
		GameObject dialog = Instantiate(go) as GameObject;

		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.transform.localScale = new Vector3(1, 1, 1);

		return dialog;
	}

	static public GameObject ShowChatPopupNick()
	{
		GameObject go = Resources.Load("UI/Dialog_Popup_Nick") as GameObject;
		GameObject dialog = Instantiate(go) as GameObject;

		// StringTable.Get returning its own key is treated as a missing entry, and then the
		// prefab's label text is kept.
		string t = StringTable.Get("str.title.set.nickname").Equals("str.title.set.nickname") ? null : StringTable.Get("str.title.set.nickname");
		string m = StringTable.Get("str.msg.set.nickname").Equals("str.msg.set.nickname") ? null : StringTable.Get("str.msg.set.nickname");
		string p = StringTable.Get("str.placeholder.type.nickname").Equals("str.placeholder.type.nickname") ? null : StringTable.Get("str.placeholder.type.nickname");

		if (t != null)
			dialog.transform.Find("wndTranslation/TxtTitle").GetComponent<UILabel>().text = t;
		if (m != null)
			dialog.transform.Find("wndTranslation/TxtMsg").GetComponent<UILabel>().text = m;
		if (p != null)
			dialog.transform.Find("wndTranslation/InputName/TxtName").GetComponent<UILabel>().text = p;

		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.transform.localScale = new Vector3(1, 1, 1);

		return dialog;
	}

	static public GameObject ShowChatPopupAlert(string msg, string sub = null)
	{
		GameObject go = Resources.Load("UI/Dialog_Popup_Alert") as GameObject;
		GameObject dialog = Instantiate(go) as GameObject;

		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.Find("wndTranslation/TxtMsg").GetComponent<UILabel>().text = msg;
		// Without a subtitle the subtitle label's game object is hidden rather than left with
		// prefab text.
		if (sub != null)
			dialog.transform.Find("wndTranslation/TxtSub").GetComponent<UILabel>().text = sub;
		else
			dialog.transform.Find("wndTranslation/TxtSub").GetComponent<UILabel>().gameObject.SetActive(false);
		dialog.transform.Find("wndTranslation/TxtTitle").GetComponent<UILabel>().text = StringTable.Get("str.notice");
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.transform.localScale = new Vector3(1, 1, 1);

		return dialog;
	}

	/// <summary>
	/// Passes the two action button titles and the cancel title to DialogThreeButton and applies
	/// the pause flag.
	/// </summary>
	static public GameObject ShowDialogThreeButton(string title, string msg, string btn1Title, string btn2Title, string cancelTitle, bool pauseGame, bool blockTouch = false)
	{
		GameObject go = Resources.Load("UI/Dialog_Select3") as GameObject;
		GameObject dialog = Instantiate(go) as GameObject;

		dialog.GetComponent<DialogThreeButton>().SetStrings(title, msg, btn1Title, btn2Title, cancelTitle);
		dialog.GetComponent<DialogThreeButton>().PauseOnShow = pauseGame;

		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.transform.localScale = new Vector3(1, 1, 1);

		return dialog;
	}

	/// <summary>
	/// Hands the quest to Dialog_Quest_Complete before the dialog is placed under the dialog root.
	/// </summary>
	static public GameObject ShowQuestCompleteDialog(MsgQuest quest)
	{
		GameObject go = Resources.Load("UI/Dialog_Quest_Complete") as GameObject;
		GameObject dialog = Instantiate(go) as GameObject;

		dialog.GetComponent<Dialog_Quest_Complete>().SetData(quest);

		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.transform.localScale = new Vector3(1, 1, 1);

		return dialog;
	}

	static public GameObject ShowResearchCompleteDialog(MsgResearch research, bool succ)
	{
		// succ selects both the prefab and the component type below, so each prefab must carry the
		// matching component.
		GameObject go = Resources.Load(succ ? "UI/Dialog_Research_Complete" : "UI/Dialog_Research_Fail") as GameObject;
		GameObject dialog = Instantiate(go) as GameObject;

		if (succ)
		{
			dialog.GetComponent<Dialog_Research_Complete>().SetData(research);
		}
		else
		{
			dialog.GetComponent<Dialog_Research_Fail>().SetData(research);
		}

		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.transform.localScale = new Vector3(1, 1, 1);

		return dialog;
	}

	/// <summary>
	/// Hands the research to the Dialog_Research component of the loaded prefab.
	/// </summary>
	static public GameObject ShowResearchDialog(MsgResearch research)
	{
		GameObject go = Resources.Load("UI/Dialog_Research") as GameObject;
		GameObject dialog = Instantiate(go) as GameObject;

		dialog.GetComponent<Dialog_Research>().SetData(research);

		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.transform.localScale = new Vector3(1, 1, 1);

		return dialog;
	}

	/// <summary>
	/// The share type, message and description are passed unchanged to Dialog_Share.SetData.
	/// </summary>
	static public GameObject ShowFacebookShareDialog(ShareType type, string msg, string desc)
	{
		GameObject go = Resources.Load("UI/Dialog_Share") as GameObject;
		GameObject dialog = Instantiate(go) as GameObject;

		dialog.GetComponent<Dialog_Share>().SetData(type, msg, desc);

		dialog.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.transform.localScale = new Vector3(1, 1, 1);

		return dialog;
	}

	#endregion
}
