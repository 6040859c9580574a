using UnityEngine;

/// <summary>
/// Chat alert popup (UI/Dialog_Popup_Alert, filled by Utils.ShowChatPopupAlert). Its OK button
/// raises OnDisMiss and closes it.
/// </summary>
public class DialogPopupAlert : MonoBehaviour
{
	public delegate void DialogPopupAlertDelegate();
	public DialogPopupAlertDelegate OnDisMiss;

	void Start()
	{
		this.SetBtnHandler("wndTranslation/BtnOK", "OnClick");
	}

	public void OnClick()
	{
		if(OnDisMiss != null)
		{
			OnDisMiss();
		}
		Destroy(gameObject);
	}
}
