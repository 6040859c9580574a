using UnityEngine;
using Melsanor;

/// <summary>
/// Dialog with two choices and a cancel (UI/Dialog_Select3, from Utils.ShowDialogThreeButton).
/// Btn1 and Btn2 raise OnDissMiss(true, 0 or 1); BtnCancel, OnCancel and the back key raise
/// OnDissMiss(false, 2); then it closes. As in Dialog, PauseOnShow holds time at 0 while it is open,
/// closing sets it back to 1, and the back key acts only on the topmost dialog and not in the
/// tutorial.
/// </summary>
public class DialogThreeButton : MonoBehaviour
{
	public delegate void DialogThreeButtonDelegate(bool confirmed, int buttonIdx);
	public DialogThreeButtonDelegate OnDissMiss;

	public bool PauseOnShow = false;

	private GameUI mGameUI;

	void Start()
	{
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		gameObject.GetComponent<UIPanel>().depth = mGameUI.GetDialogDepth(transform);

		this.SetBtnHandler("Btn1", "OnBtn1");
		this.SetBtnHandler("Btn2", "OnBtn2");
		this.SetBtnHandler("BtnCancel", "OnCancel");
	}

	void Update()
	{
		if (PauseOnShow && Time.timeScale > 0)
		{
			Time.timeScale = 0;
		}

		if (Input.GetKeyDown(KeyCode.Escape) && !mGameUI.isTutorialShowing() && gameObject.GetComponent<UIPanel>().depth == mGameUI.GetMaxDialogDepth())
		{
			OnCancel();
		}
	}

	public void SetStrings(string title, string msg, string btn1Title, string btn2Title, string cancelTitle)
	{
		transform.Find("Title").GetComponent<UILabel>().text = title;
		transform.Find("Msg").GetComponent<UILabel>().text = msg;
		transform.Find("Btn1/Txt").GetComponent<UILabel>().text = btn1Title;
		transform.Find("Btn2/Txt").GetComponent<UILabel>().text = btn2Title;
		transform.Find("BtnCancel/Txt").GetComponent<UILabel>().text = cancelTitle;
	}

	void OnBtn1()
	{
		Close(true, 0);
	}

	void OnBtn2()
	{
		Close(true, 1);
	}

	public void OnCancel()
	{
		Close(false, 2);
	}

	void Close(bool confirmed, int buttonIdx)
	{
		SoundManager.instance.PlayFx(FX.Button);
		// Time resumes at scale 1, and this dialog stops holding it while it closes.
		if (PauseOnShow)
			Time.timeScale = 1;
		PauseOnShow = false;

		if (OnDissMiss != null)
		{
			OnDissMiss(confirmed, buttonIdx);
		}
		Destroy(gameObject);
	}
}
