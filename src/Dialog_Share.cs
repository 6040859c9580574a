using Melsanor;

/// <summary>
/// Offer to share an achievement on Facebook (UI/Dialog_Share): a build, a three-star chef, a fully
/// upgraded skill or a new region. It shows the message and closes on either button, as Dialog does.
/// Posting to Facebook is not rebuilt (FacebookManager has no share call), so nothing is posted and
/// the share reward is never given.
/// </summary>
public class Dialog_Share : Dialog
{
	public void SetData(ShareType type, string msg, string desc)
	{
		SetStrings(StringTable.Get("str.notice"), msg);
	}
}
