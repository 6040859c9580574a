using UnityEngine;
using Protocol;
using Melsanor;

/// <summary>
/// Asks which save to keep (UI/Dialog_SelectData) when the cloud save earns more per second than the
/// device's. Each side shows its revenue per second; BtnDevice and BtnCloud raise
/// OnSelectData(useLocalData, cloud data). GameUI hides it while it asks for confirmation, shows it
/// again on cancel and destroys it at the end, so it does not close itself.
/// </summary>
public class Dialog_SelectData : MonoBehaviour
{
	public delegate void DialogSelectDataDelegate(bool useLocalData, MsgUser cloudData);
	public DialogSelectDataDelegate OnSelectData;

	MsgUser mCloudData;

	void Start()
	{
		gameObject.GetComponent<UIPanel>().depth = GameObject.Find("UI Root").GetComponent<GameUI>().GetDialogDepth(transform);

		Utils.SetLabelText(transform, "Title", "str.notice");
		Utils.SetLabelText(transform, "BtnDevice/Txt", "str.button.use.device.data");
		Utils.SetLabelText(transform, "BtnCloud/Txt", "str.button.use.cloud.data");
		SetRevenue("DeviceRevenue", UserDataManager.instance.user);

		this.SetBtnHandler("BtnDevice", "OnBtnDevice");
		this.SetBtnHandler("BtnCloud", "OnBtnCloud");
	}

	public void SetCloudData(MsgUser cloudData)
	{
		mCloudData = cloudData;
		SetRevenue("CloudRevenue", cloudData);
	}

	void SetRevenue(string labelName, MsgUser user)
	{
		transform.Find(labelName).GetComponent<UILabel>().text = Utils.ConvertToStringWithComma(Utils.CalcualteRevenuePerSec(user), 4, false);
	}

	void OnBtnDevice()
	{
		Select(true);
	}

	void OnBtnCloud()
	{
		Select(false);
	}

	void Select(bool useLocalData)
	{
		SoundManager.instance.PlayFx(FX.Button);
		if (OnSelectData != null)
		{
			OnSelectData(useLocalData, mCloudData);
		}
	}
}
