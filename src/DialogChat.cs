/*
 * Start finds the four child widgets and wires the buttons before it registers OnChatMessage with
 * HSChatManager, so chat events reach it only after the widget fields are set. OnChatMessage keeps
 * a rolling list of formatted lines and rebuilds the whole label from that list on each new line.
 * InputMsg serves two buttons: Send sends its text, and Ignore reads it as a user name.
 */
using UnityEngine;
using System.Collections.Generic;
using Clover;
using Melsanor;

/// <summary>
/// Chat dialog (UI Root/TopBar/Dialog_Chat, kept in the scene and shown or hidden by GameUI). It
/// lists the channel's lines, sends chat, moves to another channel and ignores or unignores the
/// user named in the input. Lines of ignored users are hidden unless they are the player's own.
/// </summary>
public class DialogChat : MonoBehaviour
{
	public enum ChatDlgMassageHandlerType
	{
		Enable,
		Disable,
		Clear,
		SetMessage
	}

	public delegate void DialogChatDelegate();
	public DialogChatDelegate OnDisMiss;

	/// <summary>
	/// Adding the 51st line drops the oldest one, so the label holds at most 50 lines.
	/// </summary>
	const int MaxLines = 50;
	private List<string> mLines = new List<string>();
	private UILabel mTxtChat;
	private UIInput mInputMsg;
	private UIInput mInputChannel;
	private UIButton mBtnSend;

	void Start()
	{
		mTxtChat = transform.Find("TxtChat").GetComponent<UILabel>();
		mInputMsg = transform.Find("InputMsg").GetComponent<UIInput>();
		mInputChannel = transform.Find("InputChannel").GetComponent<UIInput>();
		mBtnSend = transform.Find("BtnSend").GetComponent<UIButton>();

		this.SetBtnHandler("BtnSend", "OnBtnSend");
		this.SetBtnHandler("BtnChannel", "OnBtnChannel");
		this.SetBtnHandler("BtnIgnore", "OnBtnIgnore");
		this.SetBtnHandler("BtnClose", "OnClose");

		HSChatManager.Instance.ChatDlgHandler = OnChatMessage;
	}

	void OnChatMessage(ChatDlgMassageHandlerType handleType, ChatItem ci, bool isMyChat)
	{
		if(handleType == ChatDlgMassageHandlerType.Enable || handleType == ChatDlgMassageHandlerType.Disable)
		{
			mBtnSend.isEnabled = handleType == ChatDlgMassageHandlerType.Enable;
		}
		else if(handleType == ChatDlgMassageHandlerType.Clear)
		{
			mLines.Clear();
			mTxtChat.text = string.Empty;
		}
		else if(handleType == ChatDlgMassageHandlerType.SetMessage && ci != null)
		{
			// Lines that are not user chat keep grade 99 and the colour for that grade.
			int grade = 99;
			// StripSymbols removes NGUI markup from the text, so tags typed into a message cannot
			// change the label's formatting.
			string line = NGUIText.StripSymbols(ci.Msg);
			if(ci.Type == ChatItem.ChatItemType.UserChatItem)
			{
				UserChatItem uci = (UserChatItem)ci;
				// A line from an ignored user returns here before it is stored, but the player's
				// own line passes this check even when its name is on the list.
				if(UserDataManager.instance.IgnoreList.Contains(uci.UserName) && !isMyChat)
				{
					return;
				}
				grade = uci.UserGrade;
				line = string.Format("{0} : {1}", StringHelper.RemoveBracketFromString(uci.UserName), line);
			}
			// For grade 3, a bracket-free user name Bob and the message hi, this adds [c]Bob :
			// hi[-], where c is the value GetColoredChatByGrade(3) returns.
			mLines.Add(string.Format("[{0}]{1}[-]", HSChatManager.Instance.GetColoredChatByGrade(grade), line));
			if(mLines.Count > MaxLines)
			{
				mLines.RemoveAt(0);
			}
			mTxtChat.text = string.Join("\n", mLines.ToArray());
		}
	}

	void OnBtnSend()
	{
		HSChatManager.Instance.SendInstantMessage(mInputMsg.value);
		mInputMsg.value = string.Empty;
	}

	void OnBtnChannel()
	{
		int channel;
		if(int.TryParse(mInputChannel.value, out channel))
		{
			HSChatManager.Instance.MoveRoom(channel);
		}
	}

	void OnBtnIgnore()
	{
		string name = mInputMsg.value.Trim();
		if(name.Length == 0)
		{
			return;
		}
		// True when the name was not listed yet, so the button toggles the name on or off the
		// list; the flag tells ShowUserIgnoredMessage which way it went.
		bool ignored = !UserDataManager.instance.IgnoreList.Contains(name);
		if(ignored)
		{
			UserDataManager.instance.AddIgnoreList(name);
		}
		else
		{
			UserDataManager.instance.RemoveIgnoreList(name);
		}
		HSChatManager.Instance.ShowUserIgnoredMessage(name, ignored);
		mInputMsg.value = string.Empty;
	}

	public void OnClose()
	{
		if(OnDisMiss != null)
		{
			OnDisMiss();
		}
	}
}
