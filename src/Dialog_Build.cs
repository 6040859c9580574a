using UnityEngine;
using System.Collections.Generic;
using Protocol;
using Melsanor;

/// <summary>
/// Store picker (UI/Dialog_Build), opened by the build button of the current region. Its table view
/// "Panel/List" holds one Dialog_Build_ListItem per cuisine that has a store in the game data, in
/// FoodType order. Building raises OnStoreBuild with that cuisine's store; building or closing
/// destroys the dialog and lets the region scroll again.
/// </summary>
public class Dialog_Build : MonoBehaviour
{
	public delegate void DialogBuildDelegate(MsgStore store);
	public DialogBuildDelegate OnStoreBuild;

	GameUI mGameUI;
	GameScene mGameScene;
	UIInfiniteTableView mTableView;

	void Awake()
	{
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		mGameScene = GameObject.Find("MainGameObject").GetComponent<GameScene>();
		mTableView = transform.Find("Panel/List").GetComponent<UIInfiniteTableView>();

		this.SetBtnHandler("BtnClose", "OnBtnClose");
	}

	void Start()
	{
		int depth = mGameUI.GetDialogDepth(transform);
		gameObject.GetComponent<UIPanel>().depth = depth;
		mTableView.GetComponent<UIPanel>().depth = depth + 1;

		List<FoodType> types = new List<FoodType>();
		foreach (FoodType type in System.Enum.GetValues(typeof(FoodType)))
		{
			if (GameDataManager.instance.GetStoreByType(type) != null)
				types.Add(type);
		}

		// The new store goes on the floor above the region's highest one.
		int maxFloor = UserDataManager.instance.GetStoreCountAtRegion(mGameScene.CurrentRegion);
		mTableView.Init(types.Count, (item, index) =>
		{
			item.Target.GetComponent<Dialog_Build_ListItem>().SetData(types[index], maxFloor, OnBuildTouch);
		});
		mTableView.ResetPosition();

		if (mGameUI.isTutorialShowing() && mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_BUILD_CONFIRM)
		{
			mGameUI.SetTutorialArrowPos(mTableView.List[0].Target.transform.Find("Btn").position);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && gameObject.GetComponent<UIPanel>().depth == mGameUI.GetMaxDialogDepth())
		{
			OnBtnClose();
		}
	}

	void OnBuildTouch(FoodType type)
	{
		SoundManager.instance.PlayFx(FX.Button);
		if (OnStoreBuild != null)
		{
			OnStoreBuild(GameDataManager.instance.GetStoreByType(type));
		}

		// In the tutorial this build is the confirm step; the skill swap button comes next.
		if (mGameUI.isTutorialShowing() && mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_BUILD_CONFIRM)
		{
			mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_SKILL_SWAP_BTN);
		}
		Close();
	}

	void OnBtnClose()
	{
		// The tutorial's build step goes on only by building.
		if (mGameUI.isTutorialShowing())
			return;

		SoundManager.instance.PlayFx(FX.Button);
		Close();
	}

	void Close()
	{
		mGameScene.EnableScroll(true);
		Destroy(gameObject);
	}
}
