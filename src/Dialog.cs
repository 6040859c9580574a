/*
 * Runs a modal dialog: on Start it can hide other menus, takes its panel depth from the GameUI
 * under "UI Root" (or from a static counter if none is found), and wires the OK button and an
 * optional Cancel button. While it is open it can hold time at zero, and Escape acts as Cancel, or
 * as OK when there is no Cancel button, but only for the topmost dialog. Either button plays a
 * sound, locks the buttons, restores time if the dialog paused it, refreshes badges, reports the
 * choice through OnDissMiss and destroys the dialog.
 */
using UnityEngine;
using System.Collections;

public class Dialog : MonoBehaviour
{
	public delegate void DialogDelegate(bool confirmed);
	
	public DialogDelegate OnDissMiss;
	
	public bool HideAllMenu = true;
	public bool PauseOnShow = false;
	public bool BlockTouchOnShow = false;

	private bool mIsAllButtonDiasbled = false;
	private GameUI mGameUI;
	
	public bool AllowBackBtnOnTutorial = false;
	
	void Awake()
	{
	}
	
	/// <summary>
	/// Shared by every Dialog and used only when no GameUI exists, so each such dialog sits one
	/// step above the last, starting at 11.
	/// </summary>
	static int mIncDepth = 10;
	void Start()
	{
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
		
		if(mGameUI != null)
		{
			// Make sure everything is properly hidden
		
			if(HideAllMenu)
			{
				mGameUI.HideAllMenu();
			}
			
			gameObject.GetComponent<UIPanel>().depth = mGameUI.GetDialogDepth(transform);
		}
		else
		{
			gameObject.GetComponent<UIPanel>().depth = ++mIncDepth;
		}
		
		this.SetBtnHandler("BtnOK", "OnClick");
		
		if(transform.Find("BtnCancel") != null)
			this.SetBtnHandler("BtnCancel", "OnCancel");
		
		// Only dialogs that do not pause get the one-second lock against early taps.
		if(!PauseOnShow && BlockTouchOnShow)
		{
			DisableButtonForTime(1);
		}
	}
	
	void CloseDialog()
	{
		Destroy(gameObject);
	}
	
	void DisableButtonForTime(float time)
	{
		StartCoroutine(DisableButtons(time));
	}
	
	/// <summary>
	/// The flag is set before the buttons are disabled, so Update stops forcing the pause and
	/// ignores Escape until the wait ends. WaitForSeconds counts scaled time.
	/// </summary>
	IEnumerator DisableButtons(float duration)
    {
		mIsAllButtonDiasbled = true;
		
		foreach(UIButton button in transform.GetComponentsInChildren<UIButton>())
		{
			button.GetComponent<UIButton>().enabled = false;
		}
		
        yield return new WaitForSeconds(duration);
		
		foreach(UIButton button in transform.GetComponentsInChildren<UIButton>())
		{
			button.GetComponent<UIButton>().enabled = true;
		}
		
		mIsAllButtonDiasbled = false;
    }

	void Update()
	{
		// The buttons lock when one is tapped; from then on time is left running, as the dialog
		// is closing.
		if(PauseOnShow && !mIsAllButtonDiasbled)
		{
			if(Time.timeScale > 0) {
				Time.timeScale = 0;
			}
		}
		
		// Escape reaches only the dialog whose depth equals the highest dialog depth, so stacked
		// dialogs close from the top down.
		if(!mIsAllButtonDiasbled && Input.GetKeyDown(KeyCode.Escape) && mGameUI != null && gameObject.GetComponent<UIPanel>().depth == mGameUI.GetMaxDialogDepth())
		{
			if(!AllowBackBtnOnTutorial && mGameUI.isTutorialShowing())
			{
				return;
			}
			
			if(transform.Find("BtnCancel") != null) 
				OnCancel();
			else
				OnClick();
		}
	}
	
	public void SetStrings(string title, string msg, string okTitle=null, string cancelTitle=null)
	{
		(transform.Find("Title").GetComponent<UILabel>()).text = title;
			
		if(transform.Find("Msg") != null) {
			(transform.Find("Msg").GetComponent<UILabel>()).text = msg;
			}

		if (okTitle != null && transform.Find("BtnOK/Txt") != null) {
			(transform.Find("BtnOK/Txt")).GetComponent<UILabel>().text = okTitle;
		}
		
		if (cancelTitle != null && transform.Find("BtnCancel/Txt") != null) {
			(transform.Find("BtnCancel/Txt")).GetComponent<UILabel>().text = cancelTitle;
		}
	}

	public void OnCancel()
	{
		SoundManager.instance.PlayFx(Melsanor.FX.Button, false);
		// Destroy takes effect at the end of the frame, so locking the buttons keeps a second tap
		// from firing before then.
		DisableButtonForTime(1);
		if(PauseOnShow)
			Time.timeScale = 1;
		
		if(mGameUI != null) {
			mGameUI.CheckAllBadegeToShow();
		}
		
		if(OnDissMiss != null) {
			OnDissMiss(false);
		}
		
		Destroy(gameObject);
	}
	
	public void OnClick()
	{

		SoundManager.instance.PlayFx(Melsanor.FX.Button, false);
		DisableButtonForTime(1);
		if(PauseOnShow)
			Time.timeScale = 1;
		
		if(mGameUI != null) {
			mGameUI.CheckAllBadegeToShow();
		}
		
		if(OnDissMiss != null) {
			OnDissMiss(true);
		}
		
		Destroy(gameObject);
	}
	
	void OnDestroy()
	{
		StopAllCoroutines();
	}
}
