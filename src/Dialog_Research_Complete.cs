using Protocol;
using Melsanor;

/// <summary>
/// Research success popup (UI/Dialog_Research_Complete): the research's icon and title. BtnOK raises
/// OnDissMiss(true) and closes it, as Dialog does.
/// </summary>
public class Dialog_Research_Complete : Dialog
{
	public void SetData(MsgResearch research)
	{
		SetStrings(StringTable.Get("str.title.research.complete"), string.Format(StringTable.Get("str.msg.research.complete"), StringTable.Get(research.title)));
		transform.Find("Icon").GetComponent<UISprite>().spriteName = research.icon;
	}
}
