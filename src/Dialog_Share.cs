using Melsanor;
using UnityEngine;

/// <summary>
/// Offer to share an achievement on Facebook (UI/Dialog_Share): a build, a three-star chef, a fully
/// upgraded skill or a new region. It shows the message and closes on either button, as Dialog does;
/// OK shares the caption through FacebookManager, and only a shared answer gives the
/// reward_facebook_share gems.
/// </summary>
public class Dialog_Share : Dialog
{
	public void SetData(ShareType type, string msg, string desc)
	{
		SetStrings(StringTable.Get("str.notice"), msg);
		OnDissMiss = delegate(bool confirmed) {
			if (!confirmed)
				return;
			FacebookManager.instance.OnShareResult = delegate(bool shared) {
				if (shared)
					GameObject.Find("UI Root").GetComponent<GameUI>().GainDia((ulong)GameDataManager.GetSetting("reward_facebook_share").v_int);
			};
			FacebookManager.instance.Share(desc);
		};
	}
}
