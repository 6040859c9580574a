using UnityEngine;

/// <summary>
/// Chat nickname popup (UI/Dialog_Popup_Nick, filled by Utils.ShowChatPopupNick). OK passes the
/// typed name to OnDissMiss and closes it; an empty name, or one with square brackets, which
/// GameUI refuses for chat, keeps it open.
/// </summary>
public class DialogPopupNick : MonoBehaviour
{
	public delegate void DialogPopupNickDelegate(string name);
	public DialogPopupNickDelegate OnDissMiss;

	void Start()
	{
		this.SetBtnHandler("wndTranslation/BtnOK", "OnClick");
	}

	public void OnClick()
	{
		string name = transform.Find("wndTranslation/InputName").GetComponent<UIInput>().value.Trim();
		if(name.Length == 0 || name.Contains("[") || name.Contains("]"))
		{
			return;
		}
		if(OnDissMiss != null)
		{
			OnDissMiss(name);
		}
		Destroy(gameObject);
	}
}
