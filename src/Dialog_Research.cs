/*
 * Runs a research dialog in which the player fills a fixed row of slots with resources chosen from
 * a scrollable grid, then spends gems to attempt the research. SetData must run before any
 * selection, because it creates the slot list that AddResource, RemoveResource, RefreshSlot and
 * UpdateCount all read. Grid cells call AddResource and slot buttons call OnRemove, and each
 * change updates the counts shown on the cells and re-enables or disables the confirm button.
 * After the player confirms, the dialog hides behind an effect, and three seconds later ShowResult
 * consumes the selected resources. It then compares the selection with the recipe, saves the user
 * and logs the attempt.
 */
using UnityEngine;
using System.Collections;
using Protocol;
using Melsanor;

public class Dialog_Research : MonoBehaviour
{
	public delegate void DialogResearchDelegate();
	/// <summary>
	/// Invoked by OnBtnBack just before the dialog destroys its own GameObject.
	/// </summary>
	public DialogResearchDelegate OnBack;
	
	MsgResearch mResearch;
	
	GameUI mGameUI;
	
	Transform mRootGrid;
	Transform mRootSlot;
	Transform mRootSlotBG;
	Transform mScrollView;
	
	/// <summary>
	/// Holds one entry per required resource, in slot order, where 0 marks an empty slot and any
	/// other value is a resource uid.
	/// </summary>
	System.Collections.Generic.List<uint> mSelectedList;
	
	UIButton mConfirmBtn;
	
	GameObject mFx;
	
	void Awake()
	{
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		
		mRootSlot = transform.Find("RootSlot");
		mRootSlotBG = transform.Find("RootSlotBG");
		mRootGrid = transform.Find("ScrollView/RootGrid");
		mScrollView = transform.Find("ScrollView");
		
		
		if( mGameUI != null )
		{
			// The scroll view panel sits one depth above the dialog panel so that its grid draws
			// over the dialog.
			int depth = mGameUI.GetDialogDepth(transform);
			gameObject.GetComponent<UIPanel>().depth = depth;
			mScrollView.GetComponent<UIPanel>().depth = depth + 1;
		}
		
		for( int i = 0 ; i < mRootSlot.childCount ; i ++ )
		{
			Transform slot = mRootSlot.GetChild(i);

			// Every slot is wired to OnRemove, which finds the slot's index by comparing
			// GameObjects.
			this.SetBtnHandler(slot, "OnRemove");
		}
		
		mConfirmBtn = transform.Find("BtnOK").GetComponent<UIButton>();
		this.SetBtnHandler("BtnOK", "OnConfirm");
		this.SetBtnHandler("BtnCancel", "OnReset");
		this.SetBtnHandler("BtnBack", "OnBtnBack");
		
	}
	
	// Use this for initialization
	void Start()
	{
		
		Utils.SetLabelText(transform, "BtnOK/Txt", "str.btn.confirm.research");
		Utils.SetLabelText(transform, "BtnCancel/Txt", "str.btn.reset");
		Utils.SetLabelText(transform, "ScrollTitle", "str.title.resource.list");
		
		transform.Find("BtnOK/Cost").GetComponent<UILabel>().text = string.Format("{0}", GameDataManager.GetSetting("cost_research").v_int);

		StartCoroutine(InitScrollView());
	}
	
	IEnumerator InitScrollView()
	{
		
		// Runs after the first frame ends, before the scroll panel's width and height are read for
		// the layout below.
		yield return new WaitForEndOfFrame();
		
		mRootGrid.GetComponent<UIGrid>().cellWidth = 105;
		mRootGrid.GetComponent<UIGrid>().cellHeight = 105;
		
		GameObject prefab = Resources.Load("UI/ListItem_Resource") as GameObject;
		
		float cellWidth = 98;
		float cellHeight = 98;

		float xGap = 7;
		float yGap = 7;
		
		// Cells step 105 units (98 plus a gap of 7), six to a row. For a 640-wide panel, xPos = 5
		// - 320 + 49 = -266, so item 7 (column 1, row 1) lands at x = -161 and y = yPos - 105.
		float xPos = 5 - mScrollView.GetComponent<UIPanel>().width/2 + cellWidth/2;
		float yPos = mScrollView.GetComponent<UIPanel>().height/2 - cellHeight/2;
			
		foreach( MsgResource resource in GameDataManager.instance.resources )
		{
			GameObject item = Object.Instantiate(prefab) as GameObject;
			
			int idx = GameDataManager.instance.resources.IndexOf(resource);
			
			item.transform.parent = mRootGrid;
			item.transform.localPosition = new Vector3(xPos + (idx%6)*(cellWidth+xGap), yPos - (idx/6)*(cellHeight+yGap), 0 );
			item.transform.localScale = new Vector3(1,1,1);
			
			// Tapping a cell passes its resource to AddResource.
			item.GetComponent<MenuCell_Resource>().SetData(resource, 
			delegate(MsgResource r)
			{
				AddResource(r);
			});
			
			item.GetComponent<UIDragScrollView>().scrollView = mScrollView.GetComponent<UIScrollView>();
			
		}
		
		mScrollView.GetComponent<UIScrollView>().ResetPosition();
		
		yield break;
	}
	
	/// <summary>
	/// Shows the owned count minus the number of slots holding this uid: owning 3 with two slots
	/// filled shows 1. Cells are matched to the resource by reference.
	/// </summary>
	void UpdateCount(MsgResource resource)
	{
		int userCount = UserDataManager.instance.GetResourceCount(resource);
		int selectedCount = 0;
		
		foreach( uint selected in mSelectedList )
		{
			if( selected == resource.uid )
			{
				selectedCount ++;
			}
		}
		
		for( int i = 0 ; i < mRootGrid.childCount ; i ++ )
		{
			Transform child = mRootGrid.GetChild(i);
			MenuCell_Resource cell = child.GetComponent<MenuCell_Resource>();
			
			if( cell != null )
			{
				if( cell.Resource == resource )
				{
					cell.UpdateCount( userCount - selectedCount );
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			// Escape acts only when this dialog is topmost. Its depth must equal the max dialog
			// depth minus its panel count plus one, so with its two panels it must sit at max - 1.
			// Nothing happens while a tutorial is showing.
			if( mGameUI != null && gameObject.GetComponent<UIPanel>().depth == mGameUI.GetMaxDialogDepth() - GetComponentsInChildren<UIPanel>().Length + 1 )
			{
				if( !mGameUI.isTutorialShowing() )
				{
					
					OnBtnBack();
				}
			}
		}
		
	}
	
	public void SetData(MsgResearch research)
	{
		// Each call starts with a fresh list, so any earlier selection is dropped.
		mSelectedList = new System.Collections.Generic.List<uint>();
		
		mResearch = research;
		
		transform.Find("Title").GetComponent<UILabel>().text = StringTable.Get(research.title);
		
		string bgSprite = string.Empty;
		
		// An unlisted bonus type leaves the stroke sprite name empty.
		switch( research.bonusType )
		{
			case MsgResearch.BonusType.Price:
				bgSprite = "ui_label_price";
				break;
			case MsgResearch.BonusType.Critical:
				bgSprite = "ui_label_critical";
				break;
			case MsgResearch.BonusType.BuildCost:
				bgSprite = "ui_label_build";
				break;
			case MsgResearch.BonusType.UpgradeCost:
				bgSprite = "ui_label_upgrade";
				break;
			default:
				break;
		}
		
		transform.Find("Icon").GetComponent<UISprite>().spriteName = research.icon;
		transform.Find("Stroke").GetComponent<UISprite>().spriteName = bgSprite;
		
		for( int i = 0 ; i < mResearch.required_resources.Count ; i ++ )
		{
			mSelectedList.Add(0);
		}
		
		// Slots beyond the recipe length are hidden and their backgrounds show a closed icon.
		// RefreshSlot only walks the first required_resources.Count slots, so these stay as they
		// are.
		for( int i = 0 ; i < mRootSlot.childCount ; i ++ )
		{
			if( i >= mResearch.required_resources.Count )
			{
				Transform slot = mRootSlot.GetChild(i);
				slot.gameObject.SetActive(false);
			}
		}
		
		for( int i = 0 ; i < mRootSlotBG.childCount ; i ++ )
		{
			if( i >= mResearch.required_resources.Count )
			{
				Transform slotBG = mRootSlotBG.GetChild(i);
				slotBG.Find("Border").gameObject.SetActive(false);
				slotBG.Find("Img").GetComponent<UISprite>().spriteName = "ui_icn_closed";
			}
		}
		
		RefreshSlot();
		
	}
	
	/// <summary>
	/// For visible research, the resource first goes into the earliest empty slot whose required
	/// uid matches it. Otherwise, and always for hidden research, it goes into the first empty
	/// slot. If no slot is empty nothing changes. For example, with required [A,B,A] and selected
	/// [A,0,0], adding A fills slot 2 and adding B fills slot 1.
	/// </summary>
	void AddResource(MsgResource resource)
	{
		
		bool bAdded = false;
		
		int resultIdx = -1;
		
		if( !mResearch.isHidden )
		{
			int idx = 0;
			
			foreach( uint uid in mResearch.required_resources )
			{
				if( uid == resource.uid && mSelectedList[idx] == 0 )
				{
					resultIdx = idx;
					break;
				}
				
				idx ++;
			}
		}
		
		if( resultIdx > -1 )
		{
			mSelectedList[resultIdx] = resource.uid;
			
			bAdded = true;
		}
		else
		{
		
			foreach(uint selected in mSelectedList )
			{
				if( selected == 0 )
				{
					// IndexOf(0) returns the first zero, which is the same entry the loop stopped
					// on.
					int slotIdx = mSelectedList.IndexOf(selected);
					mSelectedList[slotIdx] = resource.uid;
					
					bAdded = true;
					
					break;
				}
			}
		}
		
		if( bAdded )
		{
			UpdateCount(resource);
			RefreshSlot();
		}
	
	}
	
	void RemoveResource(int idx)
	{
		if( mSelectedList.Count > 0 )
		{
			// The resource is looked up before the slot is cleared so that its count can still be
			// refreshed.
			MsgResource resource = GameDataManager.instance.GetResource(mSelectedList[idx]);
			mSelectedList[idx] = 0;
			UpdateCount(resource);
			RefreshSlot();
		}
	}
	
	
	/// <summary>
	/// A filled slot shows the chosen icon on its button. An empty slot shows the required icon at
	/// 0.4 alpha as a hint, or the unknown icon at full alpha for hidden research.
	/// </summary>
	void RefreshSlot()
	{
		int count = 0;
		
		for( int i = 0 ; i < mSelectedList.Count ; i ++ )
		{
			Transform slot = mRootSlot.GetChild(i);
			UIButton btn = slot.GetComponent<UIButton>();
			
			MsgResource resource = GameDataManager.instance.GetResource(mSelectedList[i]);
			
			if( resource != null )
			{
				btn.normalSprite = resource.icon;
				btn.hoverSprite = resource.icon;
				btn.pressedSprite = resource.icon;
				btn.disabledSprite = resource.icon;
				btn.gameObject.SetActive(true);
				// Counts only slots whose uid resolves through GetResource.
				count ++;
			}
			else
			{
				btn.gameObject.SetActive(false);
			}
			
			Transform slotBG = mRootSlotBG.GetChild(i);
			UISprite img = slotBG.Find("Img").GetComponent<UISprite>();
			Transform slotBorder = slotBG.Find("Border");
			
			if( mSelectedList[i] > 0 )
			{
				img.gameObject.SetActive(false);
				slotBorder.gameObject.SetActive(true);
			}
			else
			{
				img.gameObject.SetActive(true);
				slotBorder.gameObject.SetActive(false);
				
				MsgResource req = GameDataManager.instance.GetResource(mResearch.required_resources[i]);
				img.spriteName = mResearch.isHidden ? "ui_icn_unknown" : req.icon;
				
				img.alpha = mResearch.isHidden ? 1.0f : 0.4f;
			}
		}

		// Confirm is enabled only when every slot resolves to a resource and the gem balance
		// covers the cost_research setting.
		mConfirmBtn.isEnabled = count == mResearch.required_resources.Count && UserDataManager.instance.userEnc.Gem >= (ulong)GameDataManager.GetSetting("cost_research").v_int;
	
	}
	
	void OnRemove(GameObject go)
	{
		for( int i = 0 ; i < mRootSlot.childCount ; i ++ )
		{
			Transform slot = mRootSlot.GetChild(i);
			
			if( slot.gameObject == go )
			{
				RemoveResource(i);
				
				break;
			}
		}
	}
	
	void OnConfirm()
	{
		ulong cost = (ulong)GameDataManager.GetSetting("cost_research").v_int;
			
		string msg = string.Format(StringTable.Get("str.msg.confirm.research")
			, cost
			, StringTable.Get(mResearch.title));
		
		GameObject dialog = Utils.ShowDialog( "UI/Dialog", StringTable.Get("str.notice"), msg, string.Empty, string.Empty, false, false );
		
		// On confirmation the dialog hides behind the effect, and ShowResult is scheduled three
		// seconds later by name.
		dialog.GetComponent<Dialog>().OnDissMiss =
		delegate(bool confirmed)
		{
			if( confirmed )
			{
				StartResearch();
				Invoke("ShowResult", 3.0f);
			}
		};
	}
	
	void StartResearch()
	{
		// The dialog is only deactivated, not destroyed, so the failure retry path can show it
		// again.
		gameObject.SetActive(false);
		
		GameObject prefab = Resources.Load("UI/Dialog_Fx_Research") as GameObject;
		mFx = Object.Instantiate(prefab) as GameObject;
		mFx.transform.parent = GameObject.Find("UI Root/RootDialog").transform;
		mFx.transform.localPosition = new Vector3(0,0,0);
		mFx.transform.localScale = new Vector3(1,1,1);
		
		Utils.SetLabelText(mFx.transform, "Txt", "str.msg.researching");
	}
	
	void ShowResult()
	{
		ulong cost = (ulong)GameDataManager.GetSetting("cost_research").v_int;
		
		// The match is decided before the loop below consumes the selected resources, and they are
		// consumed whether or not the research matched.
		bool bMatched = IsMatched();
			
		foreach( uint id in mSelectedList )
		{
			UserDataManager.instance.UseResource(id);
		}
		
		Destroy(mFx);
		
		GameObject dialog = Utils.ShowResearchCompleteDialog(mResearch, bMatched);
		
		if( bMatched )
		{
			if( mResearch.isHidden )
			{
				// 히든 리서치 성공
				
				string msg = string.Format(StringTable.Get("str.system.msg.hidden.research")
											, HSChatManager.Instance.User.userName
											, StringTable.Get(mResearch.title) );
				HSChatManager.Instance.SendSystemMessage(msg);
			}
		
			// Gems are subtracted only on a match; a failed attempt costs only the resources.
			UserDataManager.instance.userEnc.Gem -= cost;
			
			UserDataManager.instance.ResearchComplete(mResearch);
			
			mGameUI.UpdateDiaLabel();
			
			GameObject.Find("MainGameObject").GetComponent<GameScene>().CalculateRevenuePerSecond();
			
			dialog.GetComponent<Dialog_Research_Complete>().OnDissMiss =
			delegate(bool confirmed)
			{
				// After success, closing the result dialog also closes this one.
				OnBtnBack();
			};
			
			SSUnityGameLib.SSUnityGameWebLog.Log("use_diamond", new string[] {
					"type", "research",
					"amount", cost.ToString()				
				});
			
		}
		// 리서치 실패
		else
		{
			dialog.GetComponent<Dialog_Research_Fail>().OnDissMiss =
			delegate(bool retry)
			{
				// Retry reopens the dialog and empties the slots, whose resources have already
				// been consumed.
				if( retry )
				{
					gameObject.SetActive(true);
					OnReset();
				}
				else
				{
					OnBtnBack();
				}
			};
		}
		
		Melsanor.UserDataManager.instance.SaveUser();
		
		string bonusType = string.Empty;
		
		switch( mResearch.bonusType )
		{
			case MsgResearch.BonusType.Price:
				bonusType = "price";
				break;
			case MsgResearch.BonusType.Critical:
				bonusType = "critical";
				break;
			case MsgResearch.BonusType.BuildCost:
				bonusType = "build_cost";
				break;
			case MsgResearch.BonusType.UpgradeCost:
				// UpgradeCost is logged under the label chef_exp.
				bonusType = "chef_exp";
				break;
			default:
				break;
		}
		
		string selected = string.Empty;
		
		// Builds a comma-joined list of the selected uids' strings, with no trailing comma.
		for( int i = 0 ; i < mSelectedList.Count ; i ++ )
		{
			selected += GameDataManager.instance.GetStrByUid(mSelectedList[i]);
			
			if( i < mSelectedList.Count - 1 )
			{
				selected += ",";
			}
		}
		

			SSUnityGameLib.SSUnityGameWebLog.Log("try_research", new string[] {
					"uid", GameDataManager.instance.GetStrByUid(mResearch.uid),
					"success", bMatched.ToString(),
					"bonusType", bonusType,
					"selected", selected,
					"success_count", Melsanor.UserDataManager.instance.user.researches.Count.ToString()
				});
			
	}
	
	/// <summary>
	/// RemoveResource only zeroes an entry and never shifts the list, so a forward index loop
	/// visits every slot.
	/// </summary>
	void OnReset()
	{
		for( int i = 0 ; i < mSelectedList.Count ; i ++ )
		{
			MsgResource resource = GameDataManager.instance.GetResource(mSelectedList[i]);
			
			if( resource != null )
			{
				RemoveResource(i);
			}
		}
	}
	
	void OnBtnBack()
	{	
		if( OnBack != null )
		{
			OnBack();
		}
		
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Compares the selection with the recipe as a multiset, ignoring order. Required uids are
	/// counted up and selected uids counted down. A selected uid that is not in the recipe, or any
	/// leftover nonzero count, fails the match. Required [A,A,B] with selected [B,A,A] matches,
	/// while selected [A,B,B] leaves A:1 and B:-1 and fails.
	/// </summary>
	bool IsMatched()
	{
		System.Collections.Generic.Dictionary<uint, int> dic = 
			new System.Collections.Generic.Dictionary<uint, int>();
		
		foreach( uint uid in mResearch.required_resources )
		{
			if( dic.ContainsKey(uid) )
			{
				dic[uid] ++;
			}
			else
			{
				dic.Add(uid, 1);
			}
		}
		
		foreach( uint uid in mSelectedList )
		{
			if( dic.ContainsKey(uid) )
			{
				dic[uid] --;
			}
			else
			{
				return false;
			}
		}
		
		
		foreach( System.Collections.Generic.KeyValuePair<uint, int> pair in dic )
		{
			if( pair.Value != 0 )
			{
				return false;
			}
		}
		
		return true;
	}
}
