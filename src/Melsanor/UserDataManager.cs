/*
 * Holds the player's save record in memory, reads it from an encrypted file with several
 * fallbacks, writes it back on a worker thread, and applies the game actions that change it, such
 * as building, hiring, paying and upgrading. Init must run first: it runs a one-time migration
 * from the older file and PlayerPrefs layout, sets the key used by Encrypt and Decrypt, then loads
 * the ignore list and the user. SaveUser serializes the record on the calling thread and hands the
 * bytes to SaveUserTask on a new thread. That thread encrypts them, rotates the .new, current and
 * .bak files, and leaves a Base64 copy that CheckUserPrefSave later stores in PlayerPrefs. Gold,
 * gems and chef capacity are read and changed through UserEncData and copied into the record just
 * before each serialize. Gold is split into a lower part and an upper part; CalculateUserGold and
 * Pay keep that split.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using SSUnityGameLib;

namespace Melsanor
{
	public class UserDataManager : ScriptableObject
	{
		/// <summary>
		/// When set, SaveUserTask quits the application once the last running save finishes.
		/// </summary>
		public static bool IsScheduledToQuit = false;
		
		#region Singleton

		private static UserDataManager mInstance = null;
		public static UserDataManager instance
		{
			get
			{
				if (mInstance == null)
				{
					// ScriptableObject types are made with CreateInstance rather than a
					// constructor; the instance is created on first access and reused afterwards.
					mInstance = ScriptableObject.CreateInstance<UserDataManager>();
				}
				
				return mInstance;
			}
		}
		
		#endregion
		
		private GameObject mGameUI = null;
		
		/// <summary>
		/// Read by both Encrypt and Decrypt at call time. Init sets it, and the migration and
		/// fallback reads change it for a while, so whatever it holds when a read or write runs
		/// decides which data can be decrypted.
		/// </summary>
		private static string mEncryptionKey = string.Empty;
		
		/// <summary>
		/// Filled from the comma-separated "ignore_list" property by LoadIgnoreList; IgnoreList
		/// hands out this same list object rather than a copy.
		/// </summary>
		private List<string> mIgnoreList = new List<string>();
		public List<string> IgnoreList { get { return mIgnoreList; } }
		
		private bool mIsCloudEnabled = false;
		public bool CloudEnabled { get { return mIsCloudEnabled; } set { mIsCloudEnabled = value; } }
		
		private bool mSaveToCloud = false;
		/// <summary>
		/// One-shot request: SaveUserTask clears it after the first save that sees it together with
		/// CloudEnabled, so each set asks for at most one cloud upload.
		/// </summary>
		public bool SaveToCloud { get { return mSaveToCloud; } set { mSaveToCloud = value; } }

		private static string _UserDataFullPath = string.Empty;
		private static string _OldUserDataFullPath = string.Empty;

		/// <summary>
		/// Built on first use under Application.persistentDataPath. SaveUserTask also uses the
		/// ".new" and ".bak" names beside it.
		/// </summary>
		private static string UserDataFullPath
		{
			get
			{
				if (string.IsNullOrEmpty(_UserDataFullPath) == true)
				{
					_UserDataFullPath = Application.persistentDataPath + "/.userv2.dat";
				}
				
				return _UserDataFullPath;
			}
		}

		/// <summary>
		/// Location of the older save; it is only read during migration and deleted by Init
		/// afterwards.
		/// </summary>
		private static string OldUserDataFullPath
		{
			get
			{
				if (string.IsNullOrEmpty(_OldUserDataFullPath) == true)
				{
					_OldUserDataFullPath = Application.persistentDataPath + "/.user.dat";
				}
				
				return _OldUserDataFullPath;
			}
		}

		/// <summary>
		/// mLock makes save threads run the encrypt and file-rotation steps one at a time, so two
		/// saves never rename the same files together. mLockPrefSave guards the hand-off of
		/// mUserDataString between a save thread and CheckUserPrefSave.
		/// </summary>
		private object mLock = new object();
		private object mLockPrefSave = new object();
		private Protocol.MsgUser mUser = null;
		private UserEncData mUserEnc = null;

		/// <summary>
		/// Base64 of the most recent encrypted save, waiting to be copied into PlayerPrefs; null
		/// when nothing is pending.
		/// </summary>
		private string mUserDataString = null;
		public bool IsSaving = false;
		private object mLockSaving = new object();
		/// <summary>
		/// Number of saves started but not yet finished, changed only under mLockSaving. IsSaving
		/// is true while this is above zero.
		/// </summary>
		private int mSavesRunning = 0;
		
		public void Init()
		{
			mUser = null;
			mUserEnc = null;
			
			// The PlayerPrefs flag is set even when no old data exists, so this check and the
			// migration run at most once per install.
			if (PlayerPrefs.GetInt("migrate_userv2", 0) == 0)
			{
				if (System.IO.File.Exists(OldUserDataFullPath) == true ||
				    System.IO.File.Exists(OldUserDataFullPath + ".bak") == true ||
				    string.IsNullOrEmpty(PlayerPrefs.GetString("__user", string.Empty)) == false)
				{
					// Old data was encrypted with this key. MigrateUserDataV2 switches to the
					// device ID before it writes the new file.
					mEncryptionKey = SystemInfo.deviceUniqueIdentifier;
					MigrateUserDataV2();

					// Failures to delete are ignored. The flag below is still set, so any old file
					// left behind is not read again.
					try
					{
						System.IO.File.Delete(OldUserDataFullPath);
					}
					catch {}
					
					try
					{
						System.IO.File.Delete(OldUserDataFullPath + ".bak");
					}
					catch {}

					try
					{
						PlayerPrefs.DeleteKey("__user");
					}
					catch {}
				}

				PlayerPrefs.SetInt("migrate_userv2", 1);
				PlayerPrefs.Save();
			}

			// From here on, all reads and writes use this key; LoadUser below relies on it.
			mEncryptionKey = SSUnityGameWebLog.GetDeviceID();
			
			LoadIgnoreList();
			LoadUser();
		}

		public void SetGameUI()
		{
			// Looked up by name and stays null when no such object exists; SaveUser calls this
			// again on each save while it is null.
			mGameUI = GameObject.Find("UI Root");
		}
		
		/// <summary>
		/// Derives key and IV with PBKDF2 from mEncryptionKey and a fixed salt, exactly as Decrypt
		/// does, so the same key string always gives the same 32-byte AES key and 16-byte IV.
		/// Aes.Create defaults to CBC with PKCS7 padding, so 20 input bytes come out as 32.
		/// </summary>
		byte[] Encrypt(byte[] clearBytes)
		{
			byte[] encryptedBytes = null;
			
			using (Aes aes = Aes.Create())
			{
				// Create a key and IV using the Rfc2898DeriveBytes class.
				Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(mEncryptionKey,
				                                                new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00});
				
				aes.Key = pdb.GetBytes(32);
				aes.IV = pdb.GetBytes(16);
				
				using (MemoryStream ms = new MemoryStream())
				{
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						cs.Write(clearBytes, 0, clearBytes.Length);
						// Closing flushes the final padded block into ms; reading ms.ToArray
						// before this would lose it.
						cs.Close();
					}
					
					encryptedBytes = ms.ToArray();
				}
			}
			
			return encryptedBytes;
		}
		
		/// <summary>
		/// Reverses Encrypt with the current mEncryptionKey. A wrong key or damaged bytes usually
		/// throws when the stream is closed, during the padding check, and that exception is what
		/// sends every loader to its next fallback source.
		/// </summary>
		public byte[] Decrypt(byte[] cipherBytes)
		{
			byte[] decryptedBytes = null;
			
			using (Aes aes = Aes.Create())
			{
				// Create a key and IV using the Rfc2898DeriveBytes class.
				Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(mEncryptionKey,
				                                                new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00});
				
				aes.Key = pdb.GetBytes(32);
				aes.IV = pdb.GetBytes(16);
				
				using (MemoryStream ms = new MemoryStream())
				{
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
					{
						cs.Write(cipherBytes, 0, cipherBytes.Length);
						cs.Close();
					}
					
					decryptedBytes = ms.ToArray();
				}
			}
			
			return decryptedBytes;
		}

		public void CheckUserPrefSave()
		{
			// Stores the pending string once and then clears it, so a second call with no new save
			// in between writes nothing.
			lock (mLockPrefSave)
			{
				if (mUserDataString != null)
				{
					PlayerPrefs.SetString("__userv2", mUserDataString);
					PlayerPrefs.Save();

					mUserDataString = null;
				}
			}
		}

		public void MigrateUserDataV2()
		{
			// Tries up to four sources in order and stops at the first that yields a record: the
			// old file, its .bak, the Base64 "__user" PlayerPrefs string, and the old file again
			// with the key cleared. Every read is skipped if mUser is already set; Init clears it
			// before calling.
			if (mUser == null)
			{
				if (System.IO.File.Exists(OldUserDataFullPath) == true)
				{
					try
					{
						byte[] userBytesEnc = System.IO.File.ReadAllBytes(OldUserDataFullPath);
						Protocol.Serializer serializer = new Protocol.Serializer();
						mUser = serializer.Deserialize(new MemoryStream(Decrypt(userBytesEnc)), null, typeof(Protocol.MsgUser)) as Protocol.MsgUser;
					}
					catch (System.Exception e)
					{
						SSUnityGameLib.SSUnityGameWebLog.Log("error_read_userdata", new string[] {"exception", e.ToString(), "step", "1"});
						
						mUser = null;
					}
				}
			}
			
			if (mUser == null)
			{
				if (System.IO.File.Exists(OldUserDataFullPath + ".bak") == true)
				{
					try
					{
						byte[] userBytesEnc = System.IO.File.ReadAllBytes(OldUserDataFullPath + ".bak");
						Protocol.Serializer serializer = new Protocol.Serializer();
						mUser = serializer.Deserialize(new MemoryStream(Decrypt(userBytesEnc)), null, typeof(Protocol.MsgUser)) as Protocol.MsgUser;
					}
					catch (System.Exception e)
					{
						mUser = null;
						
						SSUnityGameLib.SSUnityGameWebLog.Log("error_read_userdata", new string[] {"exception", e.ToString(), "step", "2"});
					}
				}
			}
			
			if (mUser == null)
			{
				try
				{
					string userStr = PlayerPrefs.GetString("__user", string.Empty);
					
					if (string.IsNullOrEmpty(userStr) == false)
					{
						byte[] userBytesEnc = Convert.FromBase64String(userStr);
						Protocol.Serializer serializer = new Protocol.Serializer();
						mUser = serializer.Deserialize(new MemoryStream(Decrypt(userBytesEnc)), null, typeof(Protocol.MsgUser)) as Protocol.MsgUser;
					}
				}
				catch (System.Exception)
				{
					// At this step the log carries fixed text instead of the exception.
					SSUnityGameLib.SSUnityGameWebLog.Log("error_read_userdata", new string[] {"exception", "PlayerPrefs is null", "step", "3"});
					
					mUser = null;
				}
			}
			
			if (mUser == null)
			{
				if (System.IO.File.Exists(OldUserDataFullPath) == true)
				{
					// The key stays cleared after this attempt until the device ID is set again
					// just before the write below; if no record was found, Init sets it
					// afterwards.
					mEncryptionKey = string.Empty;
					
					try
					{
						byte[] userBytesEnc = System.IO.File.ReadAllBytes(OldUserDataFullPath);
						Protocol.Serializer serializer = new Protocol.Serializer();
						mUser = serializer.Deserialize(new MemoryStream(Decrypt(userBytesEnc)), null, typeof(Protocol.MsgUser)) as Protocol.MsgUser;
					}
					catch (System.Exception e)
					{
						SSUnityGameLib.SSUnityGameWebLog.Log("error_read_userdata", new string[] {"exception", e.ToString(), "step", "4"});
						
						mUser = null;
					}
				}
			}

			if (mUser != null)
			{
				if (mUserEnc == null)
				{
					mUserEnc = new UserEncData(mUser);
				}

				using (MemoryStream mStream = new MemoryStream())
				{
					Protocol.Serializer serializer = new Protocol.Serializer();
					// The currency values come from UserEncData, not from the raw record fields.
					mUser.gold = mUserEnc.Gold;
					mUser.gem = mUserEnc.Gem;
					mUser.chef_capacity = mUserEnc.ChefCap;
					serializer.Serialize(mStream, mUser);

					mEncryptionKey = SSUnityGameWebLog.GetDeviceID();
					// SaveUserTask decrements this counter when it ends, so the matching increment
					// is needed here. IsSaving is not set to true first; SaveUserTask recomputes
					// it from the count.
					lock (mLockSaving)
					{
						mSavesRunning++;
					}
					// Runs on the calling thread, so the new file exists before Init goes on to
					// LoadUser. The CheckUserPrefSave call then stores the Base64 copy under
					// "__userv2" at once.
					SaveUserTask(mStream);
					CheckUserPrefSave();
				}
			}
		}
		
		public void LoadUser()
		{
			// Clearing both makes the first fallback run every time and makes sure a fresh
			// UserEncData is built from whatever record ends up loaded.
			mUser = null;
			mUserEnc = null;
			
			// Same four-source chain as the migration, on the new paths: file, .bak, "__userv2" in
			// PlayerPrefs, and the file again with the key cleared.
			if (mUser == null)
			{
				if (System.IO.File.Exists(UserDataFullPath) == true)
				{
					try
					{
						byte[] userBytesEnc = System.IO.File.ReadAllBytes(UserDataFullPath);
						Protocol.Serializer serializer = new Protocol.Serializer();
						mUser = serializer.Deserialize(new MemoryStream(Decrypt(userBytesEnc)), null, typeof(Protocol.MsgUser)) as Protocol.MsgUser;
					}
					catch (System.Exception e)
					{
						SSUnityGameLib.SSUnityGameWebLog.Log("error_read_userdata", new string[] {"exception", e.ToString(), "step", "1"});
						
						mUser = null;
					}
				}
			}
			
			if (mUser == null)
			{
				if (System.IO.File.Exists(UserDataFullPath + ".bak") == true)
				{
					try
					{
						byte[] userBytesEnc = System.IO.File.ReadAllBytes(UserDataFullPath + ".bak");
						Protocol.Serializer serializer = new Protocol.Serializer();
						mUser = serializer.Deserialize(new MemoryStream(Decrypt(userBytesEnc)), null, typeof(Protocol.MsgUser)) as Protocol.MsgUser;
					}
					catch (System.Exception e)
					{
						mUser = null;

						SSUnityGameLib.SSUnityGameWebLog.Log("error_read_userdata", new string[] {"exception", e.ToString(), "step", "2"});
					}
				}
			}
			
			if (mUser == null)
			{
				try
				{
					string userStr = PlayerPrefs.GetString("__userv2", string.Empty);
					
					if (string.IsNullOrEmpty(userStr) == false)
					{
						byte[] userBytesEnc = Convert.FromBase64String(userStr);
						Protocol.Serializer serializer = new Protocol.Serializer();
						mUser = serializer.Deserialize(new MemoryStream(Decrypt(userBytesEnc)), null, typeof(Protocol.MsgUser)) as Protocol.MsgUser;
					}
				}
				catch (System.Exception)
				{
					SSUnityGameLib.SSUnityGameWebLog.Log("error_read_userdata", new string[] {"exception", "PlayerPrefs is null", "step", "3"});
					
					mUser = null;
				}
			}
			
			if (mUser == null)
			{
				if (System.IO.File.Exists(UserDataFullPath) == true)
				{
					mEncryptionKey = string.Empty;
					
					try
					{
						byte[] userBytesEnc = System.IO.File.ReadAllBytes(UserDataFullPath);
						Protocol.Serializer serializer = new Protocol.Serializer();
						mUser = serializer.Deserialize(new MemoryStream(Decrypt(userBytesEnc)), null, typeof(Protocol.MsgUser)) as Protocol.MsgUser;
					}
					catch (System.Exception e)
					{
						SSUnityGameLib.SSUnityGameWebLog.Log("error_read_userdata", new string[] {"exception", e.ToString(), "step", "4"});
						
						mUser = null;
					}
					finally
					{
						// Puts the device-ID key back whether the cleared-key read worked or
						// threw.
						mEncryptionKey = SSUnityGameWebLog.GetDeviceID();
					}
				}
			}
			
			// With nothing readable, a fresh record is built and a save is started. That SaveUser
			// returns without saving while the tutorial UI is showing.
			if (mUser == null)
			{
				CreateUser();
				SaveUser();
			}
			
			if (mUserEnc == null)
				mUserEnc = new UserEncData(mUser);

			// Adds a zero-progress entry for every quest defined in game data that the save lacks.
			// Entries for quests no longer defined are kept here, unlike in ReplaceUserData.
			foreach (Protocol.MsgQuest quest in GameDataManager.instance.quests)
			{
				Protocol.MsgUserQuest userQuest = GetUserQuestByUid(quest.uid);
				if (userQuest == null)
				{
					userQuest = new Protocol.MsgUserQuest();
					userQuest.uid = quest.uid;
					userQuest.complete_amount = 0;
					mUser.quests.Add(userQuest);
				}
			}
			
			foreach (Protocol.MsgUserChef userChef in mUser.chefs)
			{
				// A star of 0 is treated as unset and filled from the chef's grade in game data.
				if (userChef.star == 0)
				{
					Protocol.MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);
					userChef.star = GameDataManager.instance.GetGrade(chef);
				}
				
				// Only chefs placed on a floor have their region checked; unplaced chefs keep
				// theirs.
				if (userChef.floor > 0 && GameDataManager.instance.GetRegion(userChef.region) == null)
				{
					userChef.region = GameDataManager.instance.GetUidByString("region.1");
				}
			}
			
			// True until the property is set a few lines below, so applicant salaries are
			// recomputed only once per property store. The number of stores is passed as the
			// floor.
			bool updateChefSalary = SSUnityGameProperty.Instance.GetBool("updated_chef_salary", false) == false;
			foreach (Protocol.MsgUserChef userChef in mUser.applied_chefs)
			{
				if (userChef.star == 0)
				{
					Protocol.MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);
					userChef.star = GameDataManager.instance.GetGrade(chef);
				}
				
				if (updateChefSalary == true)
				{
					SetChefSalary(userChef, (uint)mUser.stores.Count);
				}
			}
			SSUnityGameProperty.Instance.SetBool("updated_chef_salary", true);

			// Pads the list so every index of GameDataManager.resources is valid; 3 saved and 5
			// defined adds two zeros. A longer list is left as it is.
			if (mUser.resources.Count < GameDataManager.instance.resources.Count)
			{
				for (int i = mUser.resources.Count; i < GameDataManager.instance.resources.Count; i++)
				{
					mUser.resources.Add(0);
				}
			}

			foreach (Protocol.MsgUserStore userStore in mUser.stores)
			{
				if (GameDataManager.instance.GetRegion(userStore.region) == null)
				{
					userStore.region = GameDataManager.instance.GetUidByString("region.1");
				}
			}

			// Every record keeps at least the "region.1" entry.
			if (mUser.regions.Count == 0)
			{
				Protocol.MsgUserRegion userRegion = new Protocol.MsgUserRegion();
				userRegion.uid = GameDataManager.instance.GetUidByString("region.1");
				mUser.regions.Add(userRegion);
			}
			
			// Moves any overflow of the lower gold part into the upper part.
			CalculateUserGold();
		}
		
		/// <summary>
		/// Installs a record received from elsewhere. Friend links are cleared, quests are synced
		/// both ways against game data, resources are padded, unknown regions are replaced, and
		/// then the record and a new UserEncData replace the current ones and a save starts.
		/// </summary>
		public void ReplaceUserData(Protocol.MsgUser newUserData)
		{
			// 채용 리스트 api 호출 전까지는 서로 연결되지 않은 친구
			foreach (Protocol.MsgUserChef chef in newUserData.chefs)
			{
				if (chef.is_facebook_friend == true)
				{
					chef.is_facebook_friend = false;
				}

				// As in LoadUser, only placed chefs have their region repaired; applicants get no
				// region check.
				if (chef.floor > 0 && GameDataManager.instance.GetRegion(chef.region) == null)
				{
					chef.region = GameDataManager.instance.GetUidByString("region.1");
				}
			}
			
			foreach (Protocol.MsgUserChef chef in newUserData.applied_chefs)
			{
				if (chef.is_facebook_friend == true)
				{
					chef.is_facebook_friend = false;
				}
			}
			
			// 연결된 친구 리스트는 모두 초기화
			// 채용 리스트 api를 호출해서 리스트 생성
			newUserData.facebook_friends.Clear();
			newUserData.facebook_friends_saved = false;
			
			foreach (Protocol.MsgQuest quest in GameDataManager.instance.quests)
			{
				bool has = false;
				foreach (Protocol.MsgUserQuest uq in newUserData.quests)
				{
					if (uq.uid == quest.uid)
					{
						has = true;
						break;
					}
				}
				
				if (has == false)
				{
					Protocol.MsgUserQuest userQuest = new Protocol.MsgUserQuest();
					userQuest.uid = quest.uid;
					userQuest.complete_amount = 0;
					newUserData.quests.Add(userQuest);
				}
			}
			
			// Removal is done in a second pass because changing a List inside its own foreach
			// throws InvalidOperationException.
			List<Protocol.MsgUserQuest> removeList = new List<Protocol.MsgUserQuest>();
			foreach (Protocol.MsgUserQuest uq in newUserData.quests)
			{
				Protocol.MsgQuest quest = GameDataManager.instance.GetQuest(uq.uid);
				if (quest == null)
				{
					removeList.Add(uq);
				}
			}
			foreach (Protocol.MsgUserQuest uq in removeList)
			{
				newUserData.quests.Remove(uq);
			}
			
			
			if (newUserData.resources.Count < GameDataManager.instance.resources.Count)
			{
				for (int i = newUserData.resources.Count; i < GameDataManager.instance.resources.Count; i++)
				{
					newUserData.resources.Add(0);
				}
			}


			// 리젼 정보가 널일때 디폴트 값 넣어주기
			foreach (Protocol.MsgUserStore store in newUserData.stores)
			{
				if (GameDataManager.instance.GetRegion(store.region) == null)
				{
					store.region = GameDataManager.instance.GetUidByString("region.1");
				}
			}

			if (newUserData.regions.Count == 0)
			{
				Protocol.MsgUserRegion userRegion = new Protocol.MsgUserRegion();
				userRegion.uid = GameDataManager.instance.GetUidByString("region.1");
				newUserData.regions.Add(userRegion);
			}

			mUser = newUserData;
			// Currency now comes only from the incoming record; the old values are dropped.
			mUserEnc = new UserEncData(mUser);
			
			CalculateUserGold();
			
			SaveUser();
		}
		
		/// <summary>
		/// Total gold is GoldUpper times the threshold T, plus Gold. The loop keeps Gold at or
		/// below T: with Gold at 2T+5 it runs twice, giving GoldUpper plus 2 and Gold 5. A Gold
		/// equal to T exactly is left as it is.
		/// </summary>
		public void CalculateUserGold()
		{
			ulong maximumThreshold = Constants.GoldUnitConvertThreshold;
			while (mUserEnc.Gold > maximumThreshold)
			{
				mUserEnc.GoldUpper++;
				mUserEnc.Gold -= maximumThreshold;
			}
		}

		public void CreateUser()
		{
			Utils.Log("Create User");
			// Only builds a record when none is loaded. An existing one is kept, and only its
			// UserEncData is created.
			if (mUser == null)
			{
				mUser = new Protocol.MsgUser();
				
				mUser.user_id = 1;
				mUser.private_key = string.Empty;
				mUser.public_key = string.Empty;
				mUser.name = "name";
				// Starting gems and gold come from settings; the record starts with one food, one
				// level-1 store on floor 1 of "region.1", two skills and three tutorial
				// applicants.
				mUser.gem = (ulong)GameDataManager.GetSetting("amount_initial_dia").v_int;
				mUser.gold = (ulong)GameDataManager.GetSetting("amount_initial_gold").v_int;
				mUser.gold_upper = 0;
				mUser.chef_capacity = 5;
				mUser.tutorial_finished = false;
				mUser.playtime = 0.0f;
				
				Protocol.MsgUserFood food = new Protocol.MsgUserFood();
				food.uid = GameDataManager.instance.GetUidByString("food.korean.1");
				food.lev = 1;
				mUser.foods.Add(food);
				
				Protocol.MsgUserStore store = new Protocol.MsgUserStore();
				store.uid = GameDataManager.instance.GetUidByString("store.korean.1");
				store.floor = 1;
				store.region = GameDataManager.instance.GetUidByString("region.1");
				store.lev = 1;
				store.total_sales_count = 0;
				store.total_sales_revenue = 0;
				mUser.stores.Add(store);
				
				// stored_gold is kept index-aligned with stores: BuildNewStore appends to both,
				// and DestroyStore removes at the same index.
				mUser.stored_gold.Add(0);
				
				// One timing slot per skill defined in game data, indexed in the same order.
				for (int i = 0; i < GameDataManager.instance.skills.Count; i++)
				{
					mUser.skill_used_times.Add(string.Empty);
					mUser.skill_cooltime_remains.Add(0.0f);
				}
				
				// Always true for the record just created above.
				if (mUser.skills.Count == 0)
				{
					Protocol.MsgSkill skill = GameDataManager.instance.GetSkill(GameDataManager.instance.GetUidByString("skill.2"));
					Protocol.MsgUserSkill us = new Protocol.MsgUserSkill();
					us.uid = skill.uid;
					us.lev = 1;
					mUser.skills.Add(us);
					
					skill = GameDataManager.instance.GetSkill(GameDataManager.instance.GetUidByString("skill.3"));
					us = new Protocol.MsgUserSkill();
					us.uid = skill.uid;
					us.lev = 1;
					mUser.skills.Add(us);
				}
				
				string chef1Str = GameDataManager.GetSetting("chef.tutorial.1").v_string;
				string chef2Str = GameDataManager.GetSetting("chef.tutorial.2").v_string;
				string chef3Str = GameDataManager.GetSetting("chef.tutorial.3").v_string;
				
				Protocol.MsgChef tutorialChef1 = GameDataManager.instance.GetChef(chef1Str);
				Protocol.MsgChef tutorialChef2 = GameDataManager.instance.GetChef(chef2Str);
				Protocol.MsgChef tutorialChef3 = GameDataManager.instance.GetChef(chef3Str);
				
				Protocol.MsgUserChef userChef1 = GenerateRandomChefStat(tutorialChef1);
				Protocol.MsgUserChef userChef2 = GenerateRandomChefStat(tutorialChef2);
				Protocol.MsgUserChef userChef3 = GenerateRandomChefStat(tutorialChef3);
				
				// Tutorial applicants are priced as if for floor 1.
				SetChefSalary(userChef1, 1);
				SetChefSalary(userChef2, 1);
				SetChefSalary(userChef3, 1);
				
				mUser.applied_chefs.Add(userChef1);
				mUser.applied_chefs.Add(userChef2);
				mUser.applied_chefs.Add(userChef3);
			}
			
			if (mUserEnc == null)
			{
				mUserEnc = new UserEncData(mUser);
			}
		}

		/// <summary>
		/// Scales the chef's base cost range by 1 plus the floor's weight_build_cost through
		/// Utils.GetPriceConverted. A weight of 0.5 gives a factor of 1.5, and both the lower and
		/// upper parts of each result are stored on the chef.
		/// </summary>
		public void SetChefSalary(Protocol.MsgUserChef userChef, uint floor)
		{
			Protocol.MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);
			Protocol.MsgFloor floorInfo = GameDataManager.instance.GetFloorInfo(floor);

			Protocol.MsgPrice minPrice = new Protocol.MsgPrice();
			minPrice.type = Protocol.PriceType.PRICE_GOLD;
			minPrice.price = chef.cost_min;

			Protocol.MsgPrice maxPrice = new Protocol.MsgPrice();
			maxPrice.type = Protocol.PriceType.PRICE_GOLD;
			maxPrice.price = chef.cost_max;

			Protocol.MsgPrice minCost = Utils.GetPriceConverted(minPrice, 1.0f + floorInfo.weight_build_cost);
			Protocol.MsgPrice maxCost = Utils.GetPriceConverted(maxPrice, 1.0f + floorInfo.weight_build_cost);

			userChef.cost_min = minCost.price;
			userChef.cost_min_upper = minCost.price_upper;
			userChef.cost_max = maxCost.price;
			userChef.cost_max_upper = maxCost.price_upper;
		}
		
		/// <summary>
		/// Thread entry point that takes an object, as Thread's parameterized start requires; the
		/// argument must be the MemoryStream that SaveUser filled.
		/// </summary>
		public void SaveUserTask(object stream)
		{
			byte[] userBytes = null;
			byte[] userBytesEnc = null;
			
			string userStr = null;
			
			lock (mLock)
			{
				try
				{
					userBytes = ((MemoryStream)stream).ToArray();
					userBytesEnc = Encrypt(userBytes);
					userStr = Convert.ToBase64String(userBytesEnc);
				}
				catch (System.Exception e)
				{
					SSUnityGameWebLog.Log("error_encrypt_userdata", new string[] {"exception", e.ToString()});
				}
				
				if (userBytesEnc != null)
				{
					try
					{
						// The first save writes the file directly. Later saves write ".new",
						// replace ".bak" with the current file and then move ".new" into place.
						// Between the two moves only ".bak" exists, and LoadUser reads it as its
						// second source.
						if (System.IO.File.Exists(UserDataFullPath) == false)
						{
							System.IO.File.WriteAllBytes(UserDataFullPath, userBytesEnc);
						}
						else
						{
							System.IO.File.WriteAllBytes(UserDataFullPath + ".new", userBytesEnc);
							
							if (System.IO.File.Exists(UserDataFullPath + ".bak") == true)
							{
								System.IO.File.Delete(UserDataFullPath + ".bak");
							}
							System.IO.File.Move(UserDataFullPath, UserDataFullPath + ".bak");
							System.IO.File.Move(UserDataFullPath + ".new", UserDataFullPath);
						}
					}
					catch (System.Exception e)
					{
						SSUnityGameWebLog.Log("error_write_userdata", new string[] {"exception", e.ToString()});
					}
					
					Utils.Log(string.Format("Cloud Enabled : {0} // Save To Cloud : {1}", mIsCloudEnabled, mSaveToCloud));

					// The cloud upload gets the unencrypted serialized bytes and happens only on
					// Android. The request flag is cleared on any platform once this branch runs.
					if (mIsCloudEnabled == true && mSaveToCloud == true)
					{
						Utils.Log("Save To Cloud");

						if (Application.platform == RuntimePlatform.Android)
						{
							GooglePlayDataManager.instance.WriteSavedGame(userBytes);
						}

						mSaveToCloud = false;
					}
				}
			}

			if (userStr != null)
			{
				// A newer string replaces one that is still pending, so only the latest save
				// reaches PlayerPrefs.
				lock (mLockPrefSave)
				{
					mUserDataString = userStr;
				}
			}
			
			Utils.Log("@@@ Save File End @@@");
			// IsSaving was set by SaveUser on the calling thread and clears when the last running
			// save ends. A quit requested during the saves waits until then.
			lock (mLockSaving)
			{
				mSavesRunning--;
				IsSaving = mSavesRunning > 0;
			}

			// Only the save that brings the count to zero can quit, so a quit request waits for
			// every running save.
			if (IsScheduledToQuit == true && IsSaving == false)
			{
				Application.Quit();
			}
		}
		
		public void SaveUser()
		{
			if (mGameUI == null)
			{
				SetGameUI();
			}
			
			// While the tutorial UI reports it is showing, the call returns without saving and
			// without touching the counter.
			if (mGameUI != null && mGameUI.GetComponent<GameUI>() != null && mGameUI.GetComponent<GameUI>().isTutorialShowing() == true)
			{
				return;
			}
			
			Utils.Log("######## Save User #########");
			// Counting before the thread starts means IsSaving is already true when control
			// returns to the caller.
			lock (mLockSaving)
			{
				mSavesRunning++;
				IsSaving = true;
			}
			
			MemoryStream memStream = new MemoryStream();
			Protocol.Serializer serializer = new Protocol.Serializer();
			// Currency is copied in and the record serialized on the calling thread, so the worker
			// only ever sees a finished byte snapshot.
			mUser.gold = mUserEnc.Gold;
			mUser.gold_upper = mUserEnc.GoldUpper;
			mUser.gem = mUserEnc.Gem;
			mUser.chef_capacity = mUserEnc.ChefCap;
			serializer.Serialize(memStream, mUser);
			
			// Each save gets its own thread; mLock inside SaveUserTask makes them run one after
			// another.
			System.Threading.Thread thread = new System.Threading.Thread(SaveUserTask);
			thread.Start(memStream);
		}
		
		public Protocol.MsgUser user
		{
			get
			{
				return mUser;
			}
		}
		
		public UserEncData userEnc
		{
			get
			{
				return mUserEnc;
			}
		}
		
		public Protocol.MsgUserFood GetUserFoodByUid(string uidStr)
		{
			// Converts the string ID through game data and then looks it up by uint.
			uint uid = GameDataManager.instance.GetUidByString(uidStr);
			return GetUserFoodByUid(uid);
		}
		
		public Protocol.MsgUserFood GetUserFoodByUid(uint uid)
		{
			// These lookups scan linearly, return the first match, and return null when nothing
			// matches.
			foreach (Protocol.MsgUserFood food in mUser.foods)
			{
				if (food.uid == uid)
					return food;
			}
			return null;
		}
		
		public Protocol.MsgUserChef GetUserChefByUid(uint uid)
		{
			foreach (Protocol.MsgUserChef chef in mUser.chefs)
			{
				if (chef.uid == uid)
					return chef;
			}
			return null;
		}
		
		public Protocol.MsgUserResearch GetUserResearchByUid(uint uid)
		{
			foreach (Protocol.MsgUserResearch research in mUser.researches)
			{
				if (research.uid == uid)
					return research;
			}
			return null;
		}

		public Protocol.MsgUserStore GetUserStoreByUid(uint uid)
		{
			foreach (Protocol.MsgUserStore store in mUser.stores)
			{
				if (store.uid == uid)
					return store;
			}
			return null;
		}

		public Protocol.MsgUserStore GetUserStore(uint floor, uint region)
		{
			foreach (Protocol.MsgUserStore store in mUser.stores)
			{
				// Both floor and region must match, because floor numbers repeat from region to
				// region.
				if (store.floor == floor && store.region == region)
					return store;
			}
			return null;
		}

		public Protocol.MsgUserSkill GetUserSkillByUid(uint uid)
		{
			foreach (Protocol.MsgUserSkill skill in mUser.skills)
			{
				if (skill.uid == uid)
					return skill;
			}
			return null;
		}
		
		public Protocol.MsgUserQuest GetUserQuestByUid(uint uid)
		{
			foreach (Protocol.MsgUserQuest quest in mUser.quests)
			{
				if (quest.uid == uid)
					return quest;
			}
			return null;
		}

		public Protocol.MsgUserRegion GetUserRegionByUid(uint uid)
		{
			foreach (Protocol.MsgUserRegion region in mUser.regions)
			{
				if (region.uid == uid)
					return region;
			}
			return null;
		}

		public Protocol.MsgUserStore BuildNewStore(Protocol.MsgStore store, Protocol.MsgRegion region)
		{
			// The new store goes on top of this region's stack; with 3 stores in the region it
			// gets floor 4.
			uint newFloor = (uint)(GetStoreCountAtRegion(region) + 1);

			Protocol.MsgFloor floorInfo = GameDataManager.instance.GetFloorInfo(newFloor);

			Protocol.MsgPrice new_price = new Protocol.MsgPrice();
			new_price.type = Protocol.PriceType.PRICE_GOLD;
			// Base cost is the first upgrade entry times the research reduction, truncated to
			// ulong, and then scaled by 1 plus the new floor's weight; 1000 at a reduction of 0.9
			// becomes 900, then is converted by a factor of 1.2 for a weight of 0.2.
			new_price.price = (ulong)((float)store.upgrade_list[0].cost.price * instance.GetBuildCostReduceByResearch());
			new_price.price_upper = 0;

			Protocol.MsgPrice cost = Utils.GetPriceConverted(new_price, 1.0f + floorInfo.weight_build_cost);
			// When Pay fails nothing changes and null is returned.
			if (Pay(cost) == true)
			{
				Protocol.MsgUserStore userStore = new Protocol.MsgUserStore();
				userStore.uid = store.uid;
				userStore.lev = 1;
				userStore.floor = newFloor;
				userStore.region = region.uid;
				userStore.total_sales_count = 0;
				userStore.total_sales_revenue = 0;
				mUser.stores.Add(userStore);
				
				mUser.stored_gold.Add(0);
				
				// Makes sure the first food of the store's type is known, at level 1 if it is new.
				Protocol.MsgFood food = GameDataManager.instance.GetFoodListByType(store.type)[0];
				Protocol.MsgUserFood userFood = GetUserFoodByUid(food.uid);
				if (userFood == null)
				{
					userFood = new Protocol.MsgUserFood();
					userFood.uid = food.uid;
					userFood.lev = 1;
					mUser.foods.Add(userFood);
				}
				
				foreach (Protocol.MsgAchievement ma in GameDataManager.instance.achievements)
				{
					if (ma.type == Protocol.MsgAchievement.AchievementType.NUMBER_OF_ALL_STORES)
					{
						uint targetAmount = ma.targetAmount;
						// Progress counts stores across all regions: 3 stores against a target of
						// 10 reports 30, and the value can go past 100.
						float amount = (float)mUser.stores.Count / (float)targetAmount * 100.0f;
						string playstoreId = string.Empty;
						playstoreId = ma.playstoreId;
						
						SSUnityGameCenter.Instance.ReportAchievementProgress(playstoreId, amount);
					}
					else if (ma.type == Protocol.MsgAchievement.AchievementType.STORE && ma.targetUid == userStore.uid)
					{
						float amount = 100;
						string playstoreId = string.Empty;
						playstoreId = ma.playstoreId;
						
						SSUnityGameCenter.Instance.ReportAchievementProgress(playstoreId, amount);
					}
				}

				SSUnityGameWebLog.Log("build_floor", new string[] {"floor", mUser.stores.Count.ToString(), "region", GameDataManager.instance.GetStrByUid(userStore.region), "type", store.type.ToString(), "food_korean", GetLastFooUid(Protocol.FoodType.KOREAN), "food_american", GetLastFooUid(Protocol.FoodType.AMERICAN), "food_japanese", GetLastFooUid(Protocol.FoodType.JAPANESE), "food_italian", GetLastFooUid(Protocol.FoodType.ITALIAN), "playtime", mUser.playtime.ToString()});
				SaveUser();
				
				return userStore;
			}
			
			return null;
		}
		
		/// <summary>
		/// Removes a store and closes the gap in its region. Chefs on that floor are unplaced, and
		/// chefs and stores above it move down one floor; destroying floor 2 of four moves floors 3
		/// and 4 to 2 and 3. The gold refund is added and renormalized.
		/// </summary>
		public void DestroyStore(Protocol.MsgUserStore userStore)
		{
			Protocol.MsgRegion region = GameDataManager.instance.GetRegion(userStore.region);

			// 취업시킨 사람
			List<Protocol.MsgUserChef> chefList = GetChefListByRegion(region);
			foreach (Protocol.MsgUserChef userChef in chefList)
			{
				if (userChef.floor == userStore.floor)
				{
					userChef.floor = 0;
					userChef.region = 0;
				}
				else if (userChef.floor > userStore.floor)
				{
					userChef.floor--;
				}
			}
			
			// 층수 한개씩 밀어 위로
			List<Protocol.MsgUserStore> storeList = GetStoreListByRegion(region);
			foreach (Protocol.MsgUserStore otherUserStore in storeList)
			{
				if (otherUserStore.floor > userStore.floor)
				{
					otherUserStore.floor--;
				}
			}
			
			// 그 칸에 환불
			Protocol.MsgPrice refundPrice = Utils.GetStoreRefundPrice(userStore);
			// The refund is added to both parts, and CalculateUserGold carries any overflow.
			mUserEnc.GoldUpper += refundPrice.price_upper;
			mUserEnc.Gold += refundPrice.price;

			// 불필요한 골드 채움
			CalculateUserGold();

			// The index must be taken while the store is still in the list; removing the store
			// first would make IndexOf return -1.
			int storedGoldIndex = mUser.stores.IndexOf(userStore);
			mUser.stored_gold.RemoveAt(storedGoldIndex);

			// 유닛 삭제
			mUser.stores.Remove(userStore);
			
			// The cost_destroy setting is logged as a diamond use; this method takes no payment.
			SSUnityGameWebLog.Log("use_diamond", new string[] {"type", "destroy", "amount", GameDataManager.GetSetting("cost_destroy").v_int.ToString()});
			SSUnityGameWebLog.Log("remove_floor", new string[] {"uid", GameDataManager.instance.GetStrByUid(userStore.uid), "level", userStore.lev.ToString(), "floor", userStore.floor.ToString(), "region", GameDataManager.instance.GetStrByUid(userStore.region), "playtime", mUser.playtime.ToString()});
			SaveUser();
		}
		
		/// <summary>
		/// Raises the level, resets sales_count, and adds grade.stat_inc stat points, each picked
		/// at random. A roll below prob_stat_price goes to price, a roll below prob_stat_price plus
		/// prob_stat_guest goes to guest, and anything else goes to speed; with 0.3 and 0.5, rolls
		/// of 0.25, 0.6 and 0.9 add one point each to price, guest and speed. Nothing is saved
		/// here.
		/// </summary>
		public Protocol.MsgUserChef LevelupChef(Protocol.MsgUserChef userChef)
		{
			userChef.lev++;
			userChef.sales_count = 0;
			
			Protocol.MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);
			
			Protocol.MsgChefGrade grade = GameDataManager.instance.GetChefGradeByStar(userChef.star);
			Protocol.MsgChefStat stat = GameDataManager.instance.GetChefStat(chef.stat_type);
			
			// 확률로 세개의 스탯을 올린다.. 으... 복잡해~
			uint speedUpCount = 0;
			uint guestUpCount = 0;
			uint priceUpCount = 0;

			for (int i = 0; i < grade.stat_inc; i++)
			{
				float statResult = UnityEngine.Random.Range(0.0f, 1.0f);
				if (statResult < stat.prob_stat_price)
				{
					priceUpCount++;
				}
				else if (statResult >= stat.prob_stat_price && statResult < (stat.prob_stat_price + stat.prob_stat_guest))
				{
					guestUpCount++;
				}
				else 
				{
					speedUpCount++;
				}
			}

			userChef.stat_price += priceUpCount;
			userChef.stat_guest += guestUpCount;
			userChef.stat_speed += speedUpCount;

			return userChef;
		}
		
		/// <summary>
		/// Raises the level and resets the sales totals; no payment and no save happen here.
		/// </summary>
		public Protocol.MsgUserStore LevelupStore(Protocol.MsgUserStore userStore)
		{
			userStore.lev++;
			userStore.total_sales_count = 0;
			userStore.total_sales_revenue = 0;

			Protocol.MsgStore store = GameDataManager.instance.GetStore(userStore.uid);
			SSUnityGameWebLog.Log("levelup_restaurant", new string[] {"type", store.type.ToString(), "level", userStore.lev.ToString(), "floor", userStore.floor.ToString(), "playtime", mUser.playtime.ToString()});
			
			return userStore;
		}
		
		/// <summary>
		/// On success the chef joins the hired list unplaced, the chef ID is recorded once in
		/// hired_chefs, and grade achievements are reported; grade 3 also opens a share dialog. The
		/// log entry is written whether or not the hire succeeded. This method neither removes the
		/// chef from applied_chefs nor saves.
		/// </summary>
		public Protocol.MsgUserChef HireChef(Protocol.MsgUserChef userChef, bool succ, bool byGem)
		{
			Protocol.MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);

			if (succ)
			{
				userChef.floor = 0;

				mUser.chefs.Add(userChef);
				
				// 이미 등장했던 셰프는 넣어주지 않음 (도감을 위함)
				if (mUser.hired_chefs.Contains(userChef.uid) == false)
				{
					mUser.hired_chefs.Add(userChef.uid);
				}

				mUser.chef_hire_count++;
				
				foreach (Protocol.MsgAchievement ma in GameDataManager.instance.achievements)
				{
					if (ma.type == Protocol.MsgAchievement.AchievementType.NUMBER_OF_CHEFS_BY_GRADE && ma.targetAmount == GameDataManager.instance.GetGrade(chef))
					{
						float amount = 100;
						string playstoreId = string.Empty;
						playstoreId = ma.playstoreId;
						
						SSUnityGameCenter.Instance.ReportAchievementProgress(playstoreId, amount);
					}
				}

				if (GameDataManager.instance.GetGrade(chef) == 3)
				{
					string msg = string.Format(StringTable.Get("str.msg.fb.share.chef"), StringTable.Get(chef.name), GameDataManager.GetSetting("reward_facebook_share").v_int);
					string caption = string.Format(StringTable.Get("str.fb.caption.chef"), StringTable.Get(chef.name));
					Utils.ShowFacebookShareDialog(ShareType.CHEF, msg, caption);

				}
			}
			SSUnityGameWebLog.Log("hire_chef", new string[] {"uid", GameDataManager.instance.GetStrByUid(chef.uid), "facebook_friend", userChef.is_facebook_friend.ToString(), "max_floor", instance.user.stores.Count.ToString(), "playtime", instance.user.playtime.ToString(), "chef_count", instance.user.chefs.Count.ToString(), "by_dia", byGem.ToString(), "result", succ.ToString()});

			return userChef;
		}
		
		public void FireChef(Protocol.MsgUserChef userChef)
		{
			// Logged before removal, so chef_count still includes the chef being fired.
			SSUnityGameWebLog.Log("fire_chef", new string[] {"uid", GameDataManager.instance.GetStrByUid(userChef.uid), "level", userChef.lev.ToString(), "slot", mUserEnc.ChefCap.ToString(), "chef_count", instance.user.chefs.Count.ToString(), "max_floor", instance.user.stores.Count.ToString(), "playtime", instance.user.playtime.ToString()});
			mUser.chefs.Remove(userChef);

			SaveUser();
		}
		
		/// <summary>
		/// Matches a floor in any region, and a floor of 0 matches any unplaced chef.
		/// </summary>
		public bool ExistChefAtFloor(uint floor)
		{
			foreach (Protocol.MsgUserChef userChef in mUser.chefs)
			{
				if (userChef.floor == floor)
					return true;
			}
			return false;
		}
		
		public Protocol.MsgUserChef GetUserChefAtFloor(uint floor, Protocol.MsgRegion region)
		{
			foreach (Protocol.MsgUserChef userChef in mUser.chefs)
			{
				if (userChef.floor == floor && userChef.region == region.uid)
					return userChef;
			}
			return null;
		}
		
		/// <summary>
		/// The first chef on the target floor of the same region is unassigned before this chef
		/// takes the floor.
		/// </summary>
		public void MoveChefToFloor(Protocol.MsgUserChef userChef, uint floor, Protocol.MsgRegion region)
		{
			foreach (Protocol.MsgUserChef _userChef in mUser.chefs)
			{
				if (_userChef.floor == floor && _userChef.region == region.uid)
				{
					_userChef.floor = 0;
					_userChef.region = 0;
					break;
				}
			}
			
			// If userChef was itself the chef found on that floor, the loop unplaces it and these
			// lines place it back.
			userChef.floor = floor;
			userChef.region = region.uid;
		}

		public void RemoveChefFromStore(Protocol.MsgUserChef userChef)
		{
			// Only the floor is reset; GetChefListByRegion leaves out chefs on floor 0, so the
			// region value left behind does not count.
			userChef.floor = 0;
		}

		/// <summary>
		/// A food not yet known costs upgrade_list[0].learn_cost and is added at level 1. A known
		/// food at level n pays upgrade_list[n], so level 2 pays entry 2. The level must stay below
		/// upgrade_list.Count for the index to exist.
		/// </summary>
		public bool UpgradeFood(Protocol.MsgFood food)
		{
			bool result = false;

			Protocol.MsgUserFood userFood = GetUserFoodByUid(food.uid);
			Protocol.MsgPrice cost = null;
			if (userFood == null)
			{
				cost = food.upgrade_list[0].learn_cost;
				if (Pay(cost) == true)
				{
					userFood = new Protocol.MsgUserFood();
					userFood.uid = food.uid;
					userFood.lev = 1;
					mUser.foods.Add(userFood);
					result = true;
				}
			}
			else
			{
				cost = food.upgrade_list[(int)userFood.lev].learn_cost;
				if (Pay(cost) == true)
				{
					userFood.lev++;
					result = true;
				}
			}

			if (result == true)
			{
				SSUnityGameWebLog.Log("levelup_food", new string[] {"uid", GameDataManager.instance.GetStrByUid(food.uid), "level", userFood.lev.ToString(), "food_korean", GetLastFooUid(Protocol.FoodType.KOREAN), "food_american", GetLastFooUid(Protocol.FoodType.AMERICAN), "food_japanese", GetLastFooUid(Protocol.FoodType.JAPANESE), "food_italian", GetLastFooUid(Protocol.FoodType.ITALIAN), "playtime", mUser.playtime.ToString()});

				if (cost.type == Protocol.PriceType.PRICE_DIA)
				{
					SSUnityGameWebLog.Log("use_diamond", new string[] {"type", "food", "amount", cost.price.ToString()});
				}
			}

			return result;
		}

		/// <summary>
		/// Same indexing as UpgradeFood. Reaching a level equal to upgrade_list.Count, the last
		/// entry, opens the share dialog.
		/// </summary>
		public bool UpgradeSkill(Protocol.MsgSkill skill)
		{
			bool result = false;
			Protocol.MsgUserSkill userSkill = GetUserSkillByUid(skill.uid);

			Protocol.MsgPrice cost = null;
			if (userSkill == null)
			{
				cost = skill.upgrade_list[0].cost;
				if (Pay(cost) == true)
				{
					userSkill = new Protocol.MsgUserSkill();
					userSkill.uid = skill.uid;
					userSkill.lev = 1;
					mUser.skills.Add(userSkill);

					result = true;
				}
			}
			else
			{
				cost = skill.upgrade_list[(int)userSkill.lev].cost;
				if (Pay(cost) == true)
				{
					userSkill.lev++;

					result = true;
				}
			}

			if (result == true)
			{
				SSUnityGameWebLog.Log("upgrade_skill", new string[] {"uid", GameDataManager.instance.GetStrByUid(userSkill.uid), "level", userSkill.lev.ToString(), "playtime", instance.user.playtime.ToString()});
				
				if (cost.type == Protocol.PriceType.PRICE_DIA)
				{
					SSUnityGameWebLog.Log("use_diamond", new string[] {"type", "upgrade_" + GameDataManager.instance.GetStrByUid(userSkill.uid), "amount", cost.price.ToString()});
				}

				if (userSkill.lev == skill.upgrade_list.Count)
				{
					string msg = string.Format(StringTable.Get("str.msg.fb.share.skill"), StringTable.Get(skill.name), GameDataManager.GetSetting("reward_facebook_share").v_int);
					string caption = string.Format(StringTable.Get("str.fb.caption.skill"), StringTable.Get(skill.name));
					Utils.ShowFacebookShareDialog(ShareType.SKILL, msg, caption);
				}
			}
			
			return result;
		}

		/// <summary>
		/// True once any owned store of the food's type has reached the food's required_level.
		/// </summary>
		public bool IsFoodUnlocked(Protocol.MsgFood food)
		{
			bool result = false;
			foreach (Protocol.MsgUserStore store in mUser.stores)
			{
				Protocol.MsgStore s = GameDataManager.instance.GetStore(store.uid);
				if (s.type == food.type && store.lev >= food.required_level)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public bool CanLearnFood(Protocol.MsgFood food)
		{
			bool canUpgrade = true;
			
			// Learning requires the prerequisite food to be known and at least at the required
			// level.
			Protocol.MsgUserFood userFood = GetUserFoodByUid(food.required_food.uid);
			if (userFood == null)
			{
				// 배우지 않았음
				canUpgrade = false;
			}
			else
			{
				if (userFood.lev < food.required_food.lev)
				{
					// 레벨이 모자람
					canUpgrade = false;
				}
			}
			
			return canUpgrade;
		}
		
		/// <summary>
		/// Checks without changing anything. Gold is compared as a two-part number, upper part
		/// first: holding upper 2 and lower 10 covers upper 1 and lower 500. Price types other than
		/// diamonds, points and gold return false.
		/// </summary>
		public bool CanPay(Protocol.MsgPrice price)
		{
			// 다이아 사용
			if (price.type == Protocol.PriceType.PRICE_DIA)
			{
				if (price.price <= userEnc.Gem)
				{
					return true;
				}
				return false;
			}
			
			// 포인트 사용
			if (price.type == Protocol.PriceType.PRICE_POINT)
			{
				if (price.price <= userEnc.Star)
				{
					return true;
				}
				
				return false;
			}

			if (price.type == Protocol.PriceType.PRICE_GOLD)
			{
				if (mUserEnc.GoldUpper > price.price_upper)
				{
					return true;
				}
				else if (mUserEnc.GoldUpper == price.price_upper)
				{
					return mUserEnc.Gold >= price.price;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Deducts the price when the balance allows and returns whether it did; on false, nothing
		/// has changed.
		/// </summary>
		public bool Pay(Protocol.MsgPrice price)
		{
			// 다이아 사용
			if (price.type == Protocol.PriceType.PRICE_DIA)
			{
				if (price.price <= userEnc.Gem)
				{
					userEnc.Gem -= price.price;
					return true;
				}
				return false;
			}
			
			// 포인트 사용
			if (price.type == Protocol.PriceType.PRICE_POINT)
			{
				if (price.price <= userEnc.Star)
				{
					userEnc.Star -= price.price;
					return true;
				}
				
				return false;
			}

			// When the lower part is too small, one upper unit is borrowed. For example, with
			// upper 3 and lower 100 and a price of upper 1 and lower 400, the upper part drops to
			// 2, the lower part becomes 100 plus T, and the subtraction then leaves upper 1 and
			// lower 100+T-400.
			if ((price.type == Protocol.PriceType.PRICE_GOLD) == true && mUserEnc.GoldUpper >= price.price_upper)
			{
				if (mUserEnc.Gold >= price.price)
				{
					mUserEnc.GoldUpper -= price.price_upper;
					mUserEnc.Gold -= price.price;
					return true;
				}
				else if (mUserEnc.GoldUpper > price.price_upper)
				{
					mUserEnc.GoldUpper--;
					mUserEnc.Gold += Constants.GoldUnitConvertThreshold;
					
					mUserEnc.GoldUpper -= price.price_upper;
					mUserEnc.Gold -= price.price;
					
					return true;
				}
			}
			
			return false;
		}

		//----------------------- Skill Bonus 계산 -----------------------//
		public float GetSellBonusByPassiveSkill()
		{
			// Passive skill bonuses look up a fixed skill ID and read the upgrade entry for the
			// current level, so level L uses upgrade_list[L-1]. Without the skill the multiplier
			// stays 1.
			float result = 1.0f;

			uint skillId = GameDataManager.instance.GetUidByString("skill.6");
			Protocol.MsgUserSkill userSkill = GetUserSkillByUid(skillId);
			if (userSkill != null)
			{
				Protocol.MsgSkill skill = GameDataManager.instance.GetSkill(userSkill.uid);
				Protocol.MsgSkillUpgrade skillUpgrade = skill.upgrade_list[(int)userSkill.lev - 1];

				result = 1.0f + skillUpgrade.value;
			}

			return result;
		}

		public float GetSellBonusByChef(Protocol.MsgUserChef userChef)
		{
			// stat_price is read as a percentage, so 25 gives 1.25.
			return 1.0f + (float)userChef.stat_price / 100.0f;
		}

		public float GetGuestVisitBonusByPassiveSkill()
		{
			float result = 1.0f;
			
			uint skillId = GameDataManager.instance.GetUidByString("skill.5");
			Protocol.MsgUserSkill userSkill = GetUserSkillByUid(skillId);
			if (userSkill != null)
			{
				Protocol.MsgSkill skill = GameDataManager.instance.GetSkill(userSkill.uid);
				Protocol.MsgSkillUpgrade skillUpgrade = skill.upgrade_list[(int)userSkill.lev - 1];
				
				result = 1.0f + skillUpgrade.value;
			}
			
			return result;
		}

		public float GetGuestVisitBonusByChef(Protocol.MsgUserChef userChef, Protocol.MsgStore store)
		{
			// A stat_guest of 10 gives 1.1; when the chef's type matches the store's type, a
			// stat_type_bonus of 0.2 lifts it to 1.1 × 1.2 = 1.32.
			float result = 1.0f + (float)userChef.stat_guest / 100.0f;
			
			Protocol.MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);
			if (chef.type == store.type)
			{
				result *= 1.0f + userChef.stat_type_bonus;
			}
			
			return result;
		}

		public float GetCookSpeedBonusByPassiveSkill()
		{
			float result = 1.0f;
			
			uint skillId = GameDataManager.instance.GetUidByString("skill.4");
			Protocol.MsgUserSkill userSkill = GetUserSkillByUid(skillId);
			if (userSkill != null)
			{
				Protocol.MsgSkill skill = GameDataManager.instance.GetSkill(userSkill.uid);
				Protocol.MsgSkillUpgrade skillUpgrade = skill.upgrade_list[(int)userSkill.lev - 1];
				
				result = 1.0f + skillUpgrade.value;
			}
			
			return result;
		}
		
		public float GetSearchTimeBonusByPassiveSkill()
		{
			// Returns a fraction, not a multiplier: StartSearching multiplies the interval by 1
			// minus this, so 0.2 leaves 80% of the wait.
			float result = 0.0f;
			
			uint skillId = GameDataManager.instance.GetUidByString("skill.8");
			Protocol.MsgUserSkill userSkill = GetUserSkillByUid(skillId);
			if (userSkill != null)
			{
				Protocol.MsgSkill skill = GameDataManager.instance.GetSkill(userSkill.uid);
				Protocol.MsgSkillUpgrade skillUpgrade = skill.upgrade_list[(int)userSkill.lev - 1];
				
				result = skillUpgrade.value;
			}

			return result;
		}

		public float GetHireProbBonusByPassiveSkill()
		{
			float result = 1.0f;

			uint skillId = GameDataManager.instance.GetUidByString("skill.7");
			Protocol.MsgUserSkill userSkill = GetUserSkillByUid(skillId);
			if (userSkill != null)
			{
				Protocol.MsgSkill skill = GameDataManager.instance.GetSkill(userSkill.uid);
				Protocol.MsgSkillUpgrade skillUpgrade = skill.upgrade_list[(int)userSkill.lev - 1];
				
				result = 1.0f + skillUpgrade.value;
			}
			
			return result;
		}

		public float GetCookSpeedBonusByChef(Protocol.MsgUserChef userChef)
		{
			return 1.0f + (float)userChef.stat_speed / 100.0f;
		}

		/// <summary>
		/// Same formula as the build cost in BuildNewStore, but it uses the upgrade entry at the
		/// store's current level and the store's own floor weight.
		/// </summary>
		public Protocol.MsgPrice GetStoreLevelUpCost(Protocol.MsgUserStore userStore)
		{
			Protocol.MsgStore store = GameDataManager.instance.GetStore(userStore.uid);
			Protocol.MsgFloor floorInfo = GameDataManager.instance.GetFloorInfo(userStore.floor);
			Protocol.MsgPrice new_price = new Protocol.MsgPrice();
			new_price.type = Protocol.PriceType.PRICE_GOLD;
			new_price.price = (ulong)((float)store.upgrade_list[(int)userStore.lev].cost.price * instance.GetBuildCostReduceByResearch());
			new_price.price_upper = 0;

			return Utils.GetPriceConverted(new_price, 1.0f + floorInfo.weight_build_cost);
		}

		public bool IsSearchingChefs()
		{
			// A non-empty appear time means a search is running; GenerateAppliedChefList clears it
			// when the applicants are generated.
			return string.IsNullOrEmpty(mUser.chef_appear_time) == false;
		}
		
		public bool IsWaitingForNegotiate()
		{
			return mUser.applied_chefs != null && mUser.applied_chefs.Count > 0;
		}
		
		public void SkipNegotiate()
		{
			mUser.applied_chefs.Clear();
			StartSearching();
		}

		public void StartSearching()
		{
			Utils.Log("Start Search");
			
			instance.user.applied_chefs.Clear();
			DateTime current = DateTime.Now;
			
			float interval = GameDataManager.GetSetting("interval_search").v_float;
			
			float skillBonus = instance.GetSearchTimeBonusByPassiveSkill();
			interval *= (1.0f - skillBonus);
			
			// Stored as text in the current culture's default format and read back with
			// Convert.ToDateTime, which also uses the current culture.
			mUser.chef_appear_time = current.AddSeconds(interval).ToString();
			
			SaveUser();
		}
		
		public float GetRemainingTimeToSearch()
		{
			DateTime current = DateTime.Now;
			DateTime appearTime = Convert.ToDateTime(mUser.chef_appear_time);
			// Returns now minus the appear time: -30 when the appear time is 30 seconds ahead, and
			// positive once it has passed.
			return (float)(current.Subtract(appearTime).TotalSeconds);
		}
		
		public List<Protocol.MsgUserChef> GetAppliedChefList()
		{
			return mUser.applied_chefs;
		}
		
		public void SearchFinished()
		{
			// 완성되면 셰프를 세팅함
			GenerateAppliedChefList();
			
			SaveUser();
		}

		/// <summary>
		/// Rebuilds up to three applicants from chefs not already hired, grouped by grade 1 to 3.
		/// Grade odds and salaries use the floor info for the number of stores in the first region
		/// of game data. Afterwards one grade 1 or 2 applicant may be tied to a friend who is not
		/// already linked to a hired chef.
		/// </summary>
		void GenerateAppliedChefList()
		{
			Utils.Log("GenerateAppliedChefList");
			
			uint storeCount = (uint)GetStoreCountAtRegion(GameDataManager.instance.regions[0]);
			
			mUser.applied_chefs.Clear();
			List<Protocol.MsgChef> chefGrade1 = new List<Protocol.MsgChef>();
			List<Protocol.MsgChef> chefGrade2 = new List<Protocol.MsgChef>();
			List<Protocol.MsgChef> chefGrade3 = new List<Protocol.MsgChef>();

			foreach (Protocol.MsgChef chef in GameDataManager.instance.GetChefList(false))
			{
				// 이미 고용중인 직원은 제외!
				if (GetUserChefByUid(chef.uid) != null)
					continue;

				uint grade = GameDataManager.instance.GetGrade(chef);
				switch (grade)
				{
				case 1:
					chefGrade1.Add(chef);
					break;
				case 2:
					chefGrade2.Add(chef);
					break;
				case 3:
					chefGrade3.Add(chef);
					break;
				default:
					break;
				}
			}

			for (int i = 0; i < 3; i++)
			{
				// 층수 레벨
				int chefGradeResult = 0;
				Protocol.MsgFloor floorInfo = GameDataManager.instance.GetFloorInfo(storeCount);
				float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);
				float add = 0;
				// Cumulative pick over chef_grade_probs, with grade = position + 1. With 0.7, 0.25
				// and 0.05, a roll of 0.8 gives grade 2; a roll past the sum gives the last grade.
				foreach (float prob in floorInfo.chef_grade_probs)
				{
					add += prob;
					chefGradeResult++;
					if (randomValue <= add)
					{
						break;
					}
				}

				List<Protocol.MsgChef> chefListByGrade = null;
				switch (chefGradeResult)
				{
				case 1:
					chefListByGrade = chefGrade1;
					break;
				case 2:
					chefListByGrade = chefGrade2;
					break;
				case 3:
					chefListByGrade = chefGrade3;
					break;
				default:
					break;
				}

				Protocol.MsgChef chefResult = null;

				List<Protocol.MsgChef> list = null;
				// When the rolled grade has no chef left, one of the other two grades is used: the
				// one that still has chefs, or a coin flip when both have chefs or both are empty.
				if (chefListByGrade.Count == 0)
				{
					// 없으면 다른거 갖다줘~
					if (chefGradeResult == 1)
					{
						if (chefGrade2.Count == 0 && chefGrade3.Count > 0)
						{
							list = chefGrade3;
						}
						else if (chefGrade2.Count > 0 && chefGrade3.Count == 0)
						{
							list = chefGrade2;
						}
						else
						{
							list = UnityEngine.Random.Range(0, 2) == 0 ? chefGrade2 : chefGrade3;
						}
					}
					else if (chefGradeResult == 2)
					{
						if (chefGrade1.Count == 0 && chefGrade3.Count > 0)
						{
							list = chefGrade3;
						}
						else if (chefGrade1.Count > 0 && chefGrade3.Count == 0)
						{
							list = chefGrade1;
						}
						else
						{
							list = UnityEngine.Random.Range(0, 2) == 0 ? chefGrade1 : chefGrade3;
						}
					}
					else
					{
						if (chefGrade1.Count == 0 && chefGrade2.Count > 0)
						{
							list = chefGrade2;
						}
						else if (chefGrade1.Count > 0 && chefGrade2.Count == 0)
						{
							list = chefGrade1;
						}
						else
						{
							list = UnityEngine.Random.Range(0, 2) == 0 ? chefGrade1 : chefGrade2;
						}
					}
				}
				else
				{
					list = chefListByGrade;
				}

				// With no unhired chef left in any grade, the applicants found so far are all.
				if (list.Count == 0)
					break;

				chefResult = list[UnityEngine.Random.Range(0, list.Count)];
				// Taking the chef out of its grade list keeps the same chef from appearing twice
				// in one batch.
				list.Remove(chefResult);
				
				Protocol.MsgUserChef userChef = GenerateRandomChefStat(chefResult);
				SetChefSalary(userChef, floorInfo.floor);
				
				mUser.applied_chefs.Add(userChef);
			}
			
			if (mUser.facebook_friends_saved == true && mUser.facebook_friends.Count > 0)
			{
				List<Protocol.MsgUserChef> friendCandidates = new List<Protocol.MsgUserChef>();
				
				foreach (Protocol.MsgUserChef uc in mUser.applied_chefs)
				{
					uint grade = GameDataManager.instance.GetGrade(uc);
					if (grade == 1 || grade == 2)
					{
						friendCandidates.Add(uc);
					}
				}
				
				float fbProb = GameDataManager.GetSetting("prob_fb_friend_appear").v_float;
				float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);
				// The friend roll happens at most once per batch and needs a grade 1 or 2
				// applicant.
				if (friendCandidates.Count > 0 && randomValue <= fbProb)
				{
					Protocol.MsgFacebookFriend ff = GetRandomFacebookFriend();
					
					if (ff != null)
					{
						int selectedChefIndex = UnityEngine.Random.Range(0, friendCandidates.Count);
						Protocol.MsgUserChef uc = friendCandidates[selectedChefIndex];
						uc.is_facebook_friend = true;
						uc.facebook_uid = ff.uid;
					}
				}
			}
			
			mUser.chef_appear_time = string.Empty;
		}

		/// <summary>
		/// Leaves out friends already linked to a hired chef and picks uniformly from the rest;
		/// null when none are left. Friends linked to current applicants are not left out.
		/// </summary>
		public Protocol.MsgFacebookFriend GetRandomFacebookFriend()
		{
			List<Protocol.MsgFacebookFriend> ffList = new List<Protocol.MsgFacebookFriend>();
			
			foreach (Protocol.MsgFacebookFriend ff in mUser.facebook_friends)
			{
				bool added = false;
				foreach (Protocol.MsgUserChef uc in mUser.chefs)
				{
					if (uc.is_facebook_friend == true && uc.facebook_uid == ff.uid)
					{
						added = true;
					}
				}
				
				if (added == false)
				{
					ffList.Add(ff);
				}
			}
			
			if (ffList.Count > 0)
			{
				int resultIndex = UnityEngine.Random.Range(0, ffList.Count);
				return ffList[resultIndex];
			}
			else
			{
				return null;
			}
		}
		
		public Protocol.MsgFacebookFriend GetFacebookFriend(string fbId)
		{
			foreach (Protocol.MsgFacebookFriend ff in mUser.facebook_friends)
			{
				if (ff.uid == fbId)
				{
					return ff;
				}
			}
			
			return null;
		}

		/// <summary>
		/// With no chef passed in, it builds a level-1 applicant whose star is the chef's grade.
		/// With one passed in, that chef keeps its star and level. In both cases the three stats
		/// are overwritten, not added to, with grade.initial_stat points assigned by the same roll
		/// as LevelupChef.
		/// </summary>
		public Protocol.MsgUserChef GenerateRandomChefStat(Protocol.MsgChef chef, Protocol.MsgUserChef uc = null)
		{
			Protocol.MsgUserChef userChef = null;

			if (uc == null)
			{
				userChef = new Protocol.MsgUserChef();
				userChef.lev = 1;
				userChef.uid = chef.uid;
				userChef.floor = 0;
				userChef.star = GameDataManager.instance.GetGrade(chef);
			}
			else
			{
				userChef = uc;
			}
			
			Protocol.MsgChefGrade grade = GameDataManager.instance.GetChefGradeByStar(userChef.star);
			Protocol.MsgChefStat stat = GameDataManager.instance.GetChefStat(chef.stat_type);
			
			uint speedUpCount = 0;
			uint guestUpCount = 0;
			uint priceUpCount = 0;
			uint statUpCount = grade.initial_stat;
			
			for (int i = 0; i < statUpCount; i++)
			{
				float statResult = UnityEngine.Random.Range(0.0f, 1.0f);
				if (statResult < stat.prob_stat_price)
				{
					priceUpCount++;
				}
				else if (statResult >= stat.prob_stat_price && statResult < (stat.prob_stat_price + stat.prob_stat_guest))
				{
					guestUpCount++;
				}
				else 
				{
					speedUpCount++;
				}
			}
			
			userChef.stat_price = priceUpCount;
			userChef.stat_guest = guestUpCount;
			userChef.stat_speed = speedUpCount;

			// 장르 보너스		
			userChef.stat_type_bonus = chef.type_bonus;
			
			Utils.Log(string.Format("after // {0} / price : {1} / guest : {2} / speed : {3}", StringTable.Get(chef.name), userChef.stat_price, userChef.stat_guest, userChef.stat_speed));
			return userChef;
		}

		public ulong GetProgressAmount(Protocol.MsgQuest quest)
		{
			Protocol.MsgUserQuest userQuest = GetUserQuestByUid(quest.uid);
			if (userQuest != null)
			{
				return userQuest.complete_amount;
			}
			return 0;
		}
		
		public bool GetUserNameToChat(out string userName, out int userId)
		{
			// The default name "name", compared without regard to case, counts as no name set; the
			// chat ID comes from the name's hash code.
			if (mUser.name.ToLower().Equals("name") == false)
			{
				userName = instance.user.name;
				userId = userName.GetHashCode();
				return true;
			}
			else
			{
				userName = "name";
				userId = 0;
				return false;
			}
		}

		public void UpdateChatUserInfo()
		{
			string name = string.Empty;
			int id = 0;
			
			int grade = GetUserChatGrade();
			
			// Name and ID are pushed only when a name is set and its ID differs from the one chat
			// already has; otherwise only the grade is updated.
			if (GetUserNameToChat(out name, out id) == true && HSChatManager.Instance.User.userId != id)
			{
				HSChatManager.Instance.User.Set(name, id, grade);
				HSChatManager.Instance.UpdateUserName(name);
			
				if (HSChatManager.Instance.User.userId == 0)
					HSChatManager.Instance.User.userId = HSChatManager.Instance.User.userName.GetHashCode();
			}
			else
			{
				HSChatManager.Instance.User.userGrade = grade;
			}
		}
		
		/// <summary>
		/// Bands of five stores across all regions: 1 to 5 stores give 1, 6 to 10 give 2, and so on
		/// up to 6 for more than 25; 12 stores give 3.
		/// </summary>
		int GetUserChatGrade()
		{
			int result = 0;

			int count = mUser.stores.Count;
			if (count <= 5)
			{
				result = 1;
			}
			else if (count <= 10)
			{
				result = 2;
			}
			else if (count <= 15)
			{
				result = 3;
			}
			else if (count <= 20)
			{
				result = 4;
			}
			else if (count <= 25)
			{
				result = 5;
			}
			else
			{
				result = 6;
			}
			
			return result;
		}

		/// <summary>
		/// Returns the string ID of the last food in the game-data order for this type that the
		/// user knows, or "none".
		/// </summary>
		public string GetLastFooUid(Protocol.FoodType type)
		{
			List<Protocol.MsgFood> foodList = GameDataManager.instance.GetFoodListByType(type);
			Protocol.MsgFood lastFood = null;
			foreach (Protocol.MsgFood food in foodList)
			{
				if (GetUserFoodByUid(food.uid) != null)
					lastFood = food;
			}
			
			if (lastFood != null)
			{
				return GameDataManager.instance.GetStrByUid(lastFood.uid);
			}
			else
			{
				return "none";
			}
		}

		void LoadIgnoreList()
		{
			mIgnoreList.Clear();
			string ignoreList = SSUnityGameProperty.Instance.GetString("ignore_list", string.Empty);
			// Splitting an empty property yields a single empty-string entry, so the list then
			// holds "" rather than being empty.
			string[] ignores = ignoreList.Split(',');
			for (int i = 0; i < ignores.Length; i++)
			{
				mIgnoreList.Add(ignores[i]);
			}
		}

		public void AddIgnoreList(string name)
		{
			// Names already in the list are skipped. The stored string is extended with a comma
			// only when it already has content, and the list is then reloaded from it.
			if (mIgnoreList.Contains(name) == false)
			{
				string ignoreList = SSUnityGameProperty.Instance.GetString("ignore_list", string.Empty);
				if (string.IsNullOrEmpty(ignoreList) == false)
				{
					ignoreList += ",";
				}
				ignoreList += name;

				Debug.Log(ignoreList);

				SSUnityGameProperty.Instance.SetString("ignore_list", ignoreList);

				LoadIgnoreList();
			}
		}
		
		public void RemoveIgnoreList(string name)
		{
			string ignoreList = string.Empty;
			// Removes every copy of the name, writes the rest back joined by commas, and reloads.
			mIgnoreList.RemoveAll((obj) => obj.Equals(name));

			foreach (string s in mIgnoreList)
			{
				ignoreList += s;
				if (mIgnoreList.IndexOf(s) != mIgnoreList.Count - 1)
				{
					ignoreList += ",";
				}
			}
			
			Debug.Log(ignoreList);
			
			SSUnityGameProperty.Instance.SetString("ignore_list", ignoreList);
			
			LoadIgnoreList();
		}
		
		public bool HasNickName(uint uid)
		{
			foreach (Protocol.MsgUserNickName nickname in mUser.nicknames)
			{
				if (nickname.uid == uid)
				{
					return true;
				}
			}

			return false;
		}

		public bool IsWaitingForVideoAdInterval()
		{
			bool result = false;
			
			float interval = GameDataManager.GetSetting("interval_video_ad").v_float;
			
			if (string.IsNullOrEmpty(instance.user.last_video_ad_time) == false)
			{
				DateTime current = DateTime.Now;
				DateTime lastAdPlayTime = Convert.ToDateTime(instance.user.last_video_ad_time);
				// True while fewer than interval_video_ad seconds have passed since the last ad;
				// false when no ad time is recorded.
				result = current.Subtract(lastAdPlayTime).TotalSeconds < interval;
			}

			return result;
		}
		
		public int GetRemainingSecondToVideoAdReady()
		{
			if (string.IsNullOrEmpty(instance.user.last_video_ad_time) == false)
			{
				float interval = GameDataManager.GetSetting("interval_video_ad").v_float;
				
				DateTime current = DateTime.Now;
				DateTime lastAdPlayTime = Convert.ToDateTime(instance.user.last_video_ad_time);
				TimeSpan ts = current.Subtract(lastAdPlayTime);
				
				// Seconds left, truncated and never below zero: an interval of 300 with 120.7
				// seconds elapsed gives 179.
				return Mathf.Max(0, (int)(interval - ts.TotalSeconds));
			}
			else
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Raises the star by one, resets the level to 1, and rerolls all stats with the new
		/// grade's initial_stat count, which replaces every earlier stat gain.
		/// </summary>
		public Protocol.MsgUserChef GradeUpChef(Protocol.MsgUserChef userChef)
		{
			Protocol.MsgChef chef = GameDataManager.instance.GetChef(userChef.uid);

			userChef.star++;
		
			// 레벨 리셋
			userChef.lev = 1;
			
			Utils.Log(string.Format("before // {0} / price : {1} / guest : {2} / speed : {3}", StringTable.Get(chef.name), userChef.stat_price, userChef.stat_guest, userChef.stat_speed));

			return GenerateRandomChefStat(chef, userChef);
		}

		public void GainResouce(Protocol.MsgResource resource)
		{
			// The user's resource counts are indexed in the same order as
			// GameDataManager.resources, which is why LoadUser pads the list; a resource that is
			// not defined is ignored, and the count stops at Constants.MaxResourceCount.
			if (GameDataManager.instance.resources.Contains(resource) == true)
			{
				int index = GameDataManager.instance.resources.IndexOf(resource);
				if (mUser.resources[index] < Constants.MaxResourceCount)
				{
					mUser.resources[index]++;
				}
			}
		}
		
		public void UseResource(uint uid)
		{
			// Unknown IDs are ignored.
			Protocol.MsgResource resource = GameDataManager.instance.GetResource(uid);
			if (resource != null)
			{
				UseResource(resource);
			}
		}
		
		public void UseResource(Protocol.MsgResource resource)
		{
			if (GameDataManager.instance.resources.Contains(resource) == true)
			{
				int index = GameDataManager.instance.resources.IndexOf(resource);
				// Decrements without checking the current count.
				mUser.resources[index]--;
			}
		}

		public float GetSellPriceBonusByResearch()
		{
			// Price bonuses multiply: two researches of 0.1 give 1.1 × 1.1 = 1.21. Research IDs
			// missing from game data are skipped.
			float result = 1.0f;

			foreach (Protocol.MsgUserResearch userResearch in mUser.researches)
			{
				Protocol.MsgResearch research = GameDataManager.instance.GetResearch(userResearch.uid);
				if (research != null)
				{
					if (research.bonusType == Protocol.MsgResearch.BonusType.Price)
					{
						result *= 1.0f + research.bonusValue;
					}
				}
			}
			
			return result;
		}
		
		public float GetCriticalProbBonusByResearch()
		{
			// Critical bonuses add up instead: 0.05 and 0.1 give 0.15.
			float result = 0.0f;
			foreach (Protocol.MsgUserResearch userResearch in mUser.researches)
			{
				Protocol.MsgResearch research = GameDataManager.instance.GetResearch(userResearch.uid);
				if (research != null && research.bonusType == Protocol.MsgResearch.BonusType.Critical)
				{
					result += research.bonusValue;
				}
			}

			return result;
		}

		public float GetBuildCostReduceByResearch()
		{
			// Each build-cost research multiplies by 1 minus its value, so two of 0.1 give 0.81.
			float result = 1.0f;
			foreach (Protocol.MsgUserResearch userResearch in mUser.researches)
			{
				Protocol.MsgResearch research = GameDataManager.instance.GetResearch(userResearch.uid);
				if (research != null && research.bonusType == Protocol.MsgResearch.BonusType.BuildCost)
				{
					result *= 1.0f - research.bonusValue;
				}
			}
			
			return result;
		}

		public float GetChefExpReduceByResearch()
		{
			float result = 1.0f;
			foreach (Protocol.MsgUserResearch userResearch in mUser.researches)
			{
				Protocol.MsgResearch research = GameDataManager.instance.GetResearch(userResearch.uid);
				if (research != null && research.bonusType == Protocol.MsgResearch.BonusType.UpgradeCost)
				{
					result *= 1.0f - research.bonusValue;
				}
			}
			
			return result;
		}

		public int GetResourceCount(Protocol.MsgResource resource)
		{
			// Matches by uid and returns 0 for a resource not defined in game data.
			foreach (Protocol.MsgResource mr in GameDataManager.instance.resources)
			{
				if (mr.uid == resource.uid)
				{
					int index = GameDataManager.instance.resources.IndexOf(mr);
					return (int)mUser.resources[index];
				}
			}
			
			return 0;
		}
		
		public void ResearchComplete(Protocol.MsgResearch research)
		{
			// Added without a duplicate check and without saving.
			Protocol.MsgUserResearch userResearch = new Protocol.MsgUserResearch();
			userResearch.uid = research.uid;

			mUser.researches.Add(userResearch);
		}

		public int GetStoreCountAtRegion(Protocol.MsgRegion region)
		{
			return GetStoreListByRegion(region).Count;
		}

		public List<Protocol.MsgUserChef> GetChefListByRegion(Protocol.MsgRegion region)
		{
			// Only placed chefs are returned; floor 0 means unplaced.
			List<Protocol.MsgUserChef> list = new List<Protocol.MsgUserChef>();
			foreach (Protocol.MsgUserChef userChef in mUser.chefs)
			{
				if (userChef.region == region.uid && userChef.floor != 0)
				{
					list.Add(userChef);
				}
			}
			return list;
		}
		
		public List<Protocol.MsgUserStore> GetStoreListByRegion(Protocol.MsgRegion region)
		{
			List<Protocol.MsgUserStore> list = new List<Protocol.MsgUserStore>();
			foreach (Protocol.MsgUserStore userStore in mUser.stores)
			{
				if (userStore.region == region.uid)
				{
					list.Add(userStore);
				}
			}
			return list;
		}

		public bool BuyRegion(Protocol.MsgRegion region, bool quick)
		{
			// quick chooses cost_quick over cost. On a successful payment the region is added,
			// logged, shared and saved; no check is made for a region already owned.
			Protocol.MsgPrice cost = quick ? region.cost_quick : region.cost;
			if (Pay(cost) == true)
			{
				Protocol.MsgUserRegion userRegion = new Protocol.MsgUserRegion();
				userRegion.uid = region.uid;
				mUser.regions.Add(userRegion);

				SSUnityGameWebLog.Log("buy_region", new string[] {"uid", GameDataManager.instance.GetStrByUid(region.uid), "quick", quick.ToString(), "region_count", mUser.regions.Count.ToString(), "playtime", mUser.playtime.ToString()});
				if (cost.type == Protocol.PriceType.PRICE_DIA)
				{
					SSUnityGameWebLog.Log("use_diamond", new string[] {"type", "buy_region", "amount", cost.price.ToString()});
				}
				
				string msg = string.Format(StringTable.Get("str.msg.fb.share.region"), StringTable.Get(region.title), GameDataManager.GetSetting("reward_facebook_share").v_int);
				string caption = string.Format(StringTable.Get("str.fb.caption.region"), StringTable.Get(region.title));
				Utils.ShowFacebookShareDialog(ShareType.REGION, msg, caption);

				SaveUser();

				return true;
			}

			return false;
		}
	}
}
