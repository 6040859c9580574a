/*
 * Shows the food menu panel: a vertical strip of food-type buttons beside an infinite table of the
 * foods of the selected type, where clicking a cell upgrades that food. Start runs the LoadFoodBtn
 * coroutine, which waits for the end of a frame, builds the type buttons and selects KOREAN.
 * OnBtnCategory then marks the buttons and passes the type to LoadItems. While a tutorial is
 * showing, only KOREAN can be picked and only certain foods respond. An upgrade that reaches a set
 * level moves the tutorial to its next step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melsanor;
using Protocol;

public class MenuPanel_Food : MonoBehaviour
{
	

	// Awake
	private Transform mList;
	private GameUI mGameUI;
	private GameScene mGameScene;
	private UIInfiniteTableView mTableView;
	

	void Awake ()
	{
		
		mList = this.transform.Find("Panel/List");
		mTableView = mList.GetComponent<UIInfiniteTableView>();
	
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		mGameScene = GameObject.Find("MainGameObject").GetComponent<GameScene>();

		this.transform.Find ("Title").GetComponent<UILabel> ().text = StringTable.Get("str.title.food");
		this.SetBtnHandler ("BtnClose", "OnBtnClose");

		this.SetBtnHandler ("BtnUp", "OnBtnUp");
		this.SetBtnHandler ("BtnDown", "OnBtnDown");

	}
	
	// Use this for initialization
	void Start ()
	{
		this.useGUILayout = false;

		StartCoroutine(LoadFoodBtn());
	}

	void OnEnable()
	{
		// During TAP_FOOD_UPGRADE2 the tutorial arrow is placed on the first cell's button. This
		// needs the table to have built its cells already.
		if (mGameUI.isTutorialShowing() && mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_FOOD_UPGRADE2) {
			mGameUI.SetTutorialArrowPos (mTableView.List [0].Target.transform.Find ("RootInfo/Btn").position);
		}
	}

	private IEnumerator LoadFoodBtn()
	{
		// for srcollview recalc
		yield return new WaitForEndOfFrame();

		var scrollView = transform.Find ("TypeScrollView").GetComponent<UIScrollView>();
		var rootGrid = transform.Find("TypeScrollView/UIGrid");

		var prefab = Resources.Load("UI/ListItem_FoodTypeBtn") as GameObject;

		float cellWidth = 96;
		float cellHeight = 83;
		float xGap = 0 , yGap = 0;
		
		float xPos = 0f;
		// The first button sits at half the panel height minus half of cellWidth. Each button is
		// placed by its enum value, not by loop order: button idx goes at yPos - idx * 83, so idx
		// 2 sits 166 below the first.
		float yPos = scrollView.GetComponent<UIPanel> ().height / 2f - cellWidth/2;

		foreach (var type in GameDataManager.instance.GetFoodTypeList())
		{
			var item = Instantiate(prefab) as GameObject;
			int idx = (int)type;

			item.transform.parent = rootGrid;
			item.transform.localPosition = new Vector3(xPos, yPos - idx * (cellHeight + yGap), 0);
			item.transform.localScale = new Vector3(1f, 1f, 1f);

			// 드래깅 되게
			item.GetComponent<UIDragScrollView>().scrollView = scrollView;

			// type에  따라서 Depth 설정
			var typeCount = GameDataManager.instance.GetFoodTypeList().Count;
			// Earlier types get higher depth. With 5 types, idx 0 gets 10 and idx 4 gets 2, so
			// upper buttons draw over lower ones.
			int depth = (typeCount - idx) * 2;
			
			var c = item.GetComponent<MenuCell_FoodTypeBtn>();
			c.SetData(type, depth, (t) => {
				// Refresh
				OnBtnCategory(t);
			});
		}

		// Selecting KOREAN here loads the first list of foods.
		OnBtnCategory (FoodType.KOREAN);	

	}

	/// <summary>
	/// Springs the strip up by 120, capped at y = 66. OnBtnDown does the same downward, with a
	/// floor of y = -195.
	/// </summary>
	private void OnBtnUp()
	{
		var scrollView = this.transform.Find ("TypeScrollView");

		var pos = scrollView.transform.localPosition;

		var dest = new Vector3 (pos.x, Mathf.Min (66, pos.y + 120), pos.z);
		SpringPanel.Begin (scrollView.gameObject, dest, 10);
	}

	private void OnBtnDown()
	{
		var scrollView = this.transform.Find("TypeScrollView");
		
		var pos = scrollView.transform.localPosition;

		var dest = new Vector3 (pos.x, Mathf.Max (-195, pos.y - 120), pos.z);
		SpringPanel.Begin (scrollView.gameObject, dest, 10);
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		// Escape closes the panel only when no dialog and no tutorial is showing.
		if (Input.GetKeyDown(KeyCode.Escape) && mGameUI != null)
		{
			if (!mGameUI.IsDialogShowing() && !mGameUI.isTutorialShowing())
				this.OnBtnClose ();
		}
	} 

	private void OnBtnClose()
	{
		if (mGameUI.isTutorialShowing())
			return;
		
		SoundManager.instance.PlayFx(FX.Button);
		this.gameObject.SetActive(false);
		mGameScene.EnableScroll(true);
		mGameUI.CheckAllBadegeToShow();
	}

	public void LoadItems(bool resetPosition, FoodType type)
	{
		// Info 기반으로 Grid에 정보채우기

		if (mList == null)
		{
			mList = this.transform.Find("Panel/List");
		}

		if (mTableView == null)
		{
			mTableView = mList.GetComponent<UIInfiniteTableView>();
		}


		List<Protocol.MsgFood> list = GameDataManager.instance.GetFoodListByType (type);

		mTableView.Init(list.Count, (item ,index) => 
		                {
			var target = item.Target;
			var cell = target.GetComponent<MenuCell_Food>();
			// During the upgrade tutorial steps only food.korean.1 responds, and during
			// TAP_FOOD_LEARN only food.korean.2. Outside those steps, any food can be clicked.
			cell.SetData(list[index], index,food => {
					               // Click Cb
					               if (mGameUI.isTutorialShowing())
					               {
						               // 튜토리얼 일때는 upgrade기능만 있어도됨
						               if (mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_FOOD_UPGRADE || mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_FOOD_UPGRADE2)
						               {
							               if (GameDataManager.instance.GetStrByUid(food.uid) != "food.korean.1")
								               return;
						               }
						               else if (mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_FOOD_LEARN)
						               {
							               if ( GameDataManager.instance.GetStrByUid(food.uid) != "food.korean.2" )
								               return;
						               }
					               }
					
					               // The redraw, revenue, gold and diamond labels and the save all
					               // run only when UpgradeFood reports success.
					               if (UserDataManager.instance.UpgradeFood(food))
					               {
						               SoundManager.instance.PlayFx(FX.Button);

						               mTableView.RefreshAllCells();
						               mGameScene.CalculateRevenuePerSecond();
 
						               mGameUI.UpdateGoldLabel();
						               mGameUI.UpdateDiaLabel();
						               UserDataManager.instance.SaveUser();

						               // 튜토리얼 진행
						               if (mGameUI.isTutorialShowing())
						               {
							               var userFood = UserDataManager.instance.GetUserFoodByUid( food.uid );

							               // TAP_FOOD_UPGRADE ends when the food reaches level 5:
							               // it moves to TAP_STORE_MENU and closes the panel.
							               // TAP_FOOD_UPGRADE2 ends at level 10: it moves to
							               // TAP_FOOD_LEARN and points the arrow at the second
							               // cell. In TAP_FOOD_LEARN, any successful upgrade moves
							               // to TAP_CHEF_MENU and closes the panel.
							               if (mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_FOOD_UPGRADE)
							               {
								               if (userFood != null && userFood.lev == 5)
								               {
									               mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_STORE_MENU);
									               
									               this.gameObject.SetActive(false);
								               }
							               }
							               else if (mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_FOOD_UPGRADE2 )
							               {
								               if (userFood != null && userFood.lev == 10)
								               {
									               mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_FOOD_LEARN);
									               mGameUI.SetTutorialArrowPos( mTableView.List[1].Target.transform.Find("RootInfo/Btn").position );
								               }	
							               }
							               else if (mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_FOOD_LEARN)
							               {
								               mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_CHEF_MENU);
								               
								               this.gameObject.SetActive(false);
							               }
						               }
					               }
				               });
		}, null);

		// The arrow is placed after Init so that the first cell exists.
		if (mGameUI.isTutorialShowing() && (mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_FOOD_UPGRADE || mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_FOOD_UPGRADE2)) {
			var pos = mTableView.List [0].Target.transform.Find ("RootInfo/Btn").position;
			mGameUI.SetTutorialArrowPos(pos);
		}


		if (resetPosition)
		{
			mTableView.ResetPosition();
		}
	}

	public void Refresh()
	{
		mTableView.RefreshAllCells();
	}

	public void RefreshCell(int index)
	{
		mTableView.RefreshCell (index);
	}

	/// <summary>
	/// Any category other than KOREAN is ignored during a tutorial. Each type button gets the
	/// selected type to mark itself, and the list reloads without resetting the scroll position.
	/// </summary>
	private void OnBtnCategory(FoodType type)
	{
		if (mGameUI.isTutorialShowing() && type != FoodType.KOREAN)
			return;

		SoundManager.instance.PlayFx(FX.Button);

		var rootGrid = transform.Find("TypeScrollView/UIGrid");

		for (int i = 0; i < rootGrid.childCount; i++ )
		{
			var btn = rootGrid.GetChild(i);

			var c = btn.GetComponent<MenuCell_FoodTypeBtn>();
			if (c != null)
			{
				c.SetSelected(type);
				
			}
		}

		LoadItems(false, type);
	}
}
