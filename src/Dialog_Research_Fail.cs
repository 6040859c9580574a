using Protocol;
using Melsanor;

/// <summary>
/// Research failure popup (UI/Dialog_Research_Fail). BtnOK (retry) raises OnDissMiss(true),
/// BtnCancel and the back key OnDissMiss(false); then it closes, as Dialog does. A hidden research
/// keeps the unknown icon.
/// </summary>
public class Dialog_Research_Fail : Dialog
{
	public void SetData(MsgResearch research)
	{
		SetStrings(StringTable.Get("str.title.research.fail"), StringTable.Get("str.msg.research.fail"), StringTable.Get("str.btn.retry"), StringTable.Get("str.cancel"));
		transform.Find("Icon").GetComponent<UISprite>().spriteName = research.isHidden ? "ui_icn_unknown" : research.icon;
	}
}
