/*
 * Shows the newest chat line in a one-line mini bar, with an optional profile icon, and resizes
 * the bar around a chat button. Start finds the widgets by scene path and installs a handler on
 * HSChatManager.Instance, and the chat manager drives the bar through it. Messages go to SetText,
 * enable and disable go to ActiveChatBtn, and join or connection changes go to UpdateMiniBar. A
 * system message sets _bDispNotice through SetNotice, which keeps other messages from replacing
 * it. ReleaseNotice clears the flag after SystemMessageDuration seconds and redraws the newest
 * list entry.
 */
using UnityEngine;
using System;
using Clover;
using Melsanor;
using Protocol;

public class ChatMiniBar : MonoBehaviour
{
	public enum MiniChatMassageHandlerType
	{
		PopupFailedAutoJoin,
		PopupFailedJoin,
		PopupInvalidChannel,
		DisableOpenChat,
		SetJoin,
		SetText,
		Enable,
		Disable
	}

	#region variables
	private UILabel _miniChatTxt;
	private UIWidget _wdgMiniChat;
	private UIWidget _wdgMiniChatBar;
	private UIWidget _wdgChatBarBg;
	private UIWidget _wdgChatBarTxt;
	private UIWidget _wdgChatBtn;
	private UIWidget _wdgChatIcon;
	private UISprite _miniChatIcon;
	private GameObject _popupAlert;
	private UIButton _chatBtn;
	
	/// <summary>
	/// True while a system message holds the bar; while set, SetText only replaces the text with
	/// another system message.
	/// </summary>
	private bool _bDispNotice = false;
	/// <summary>
	/// Seconds a system message is held; SetNotice reads it when it schedules, so a change applies
	/// from the next notice on.
	/// </summary>
	private float _forceDispSysMsgDuration = 5;
	#endregion
	
	#region properties
	public float SystemMessageDuration
	{
		get{ return _forceDispSysMsgDuration; }
		set{ _forceDispSysMsgDuration = value; }
	}
	#endregion
	
	#region unity events
	/// <summary>
	/// Every path must exist when Start runs, since GetComponent is called on the Find result
	/// without a check. The icon sprite also serves as _wdgChatIcon because it is the widget that
	/// ActiveChatBtn shifts.
	/// </summary>
	void Start()
	{
		_miniChatTxt = GameObject.Find("DlgChatControl/MiniChatBar/Txt").GetComponent<UILabel>();

		_wdgMiniChat = GameObject.Find("DlgChatControl").GetComponent<UIWidget>();
		_wdgMiniChatBar = GameObject.Find("DlgChatControl/MiniChatBar").GetComponent<UIWidget>();
		_wdgChatBarBg = GameObject.Find("DlgChatControl/MiniChatBar/Bg").GetComponent<UIWidget>();
		_wdgChatBarTxt = GameObject.Find("DlgChatControl/MiniChatBar/Txt").GetComponent<UIWidget>();
		_wdgChatBtn = GameObject.Find("DlgChatControl/BtnChat").GetComponent<UIWidget>();
		_chatBtn = GameObject.Find("DlgChatControl/BtnChat").GetComponent<UIButton>();
		
		_miniChatIcon = GameObject.Find("DlgChatControl/MiniChatBar/IconProfile").GetComponent<UISprite>();
		_wdgChatIcon = _miniChatIcon;
		
		SetDelegate();
		ShowChatIcon(false);
	}
	#endregion

	#region functions
	void SetDelegate()
	{
		// The SetText branch drops a user message whose sender is in IgnoreList unless isMyChat is
		// set. It enables the chat button even when the item is null or dropped.
		HSChatManager.Instance.MiniChatHandler = delegate(MiniChatMassageHandlerType handleType, ChatItem ci, bool isMyChat)
		{
			if(handleType == MiniChatMassageHandlerType.SetText)
			{
				if(ci != null)
				{
					bool printThisMsg = true;
					if( ci.Type == ChatItem.ChatItemType.UserChatItem )
					{
						UserChatItem uci = (UserChatItem)ci;
						if(
							UserDataManager.instance.IgnoreList.Contains( uci.UserName )
							&& !isMyChat
						)
						{
							printThisMsg = false;
						}
					}
					if(printThisMsg) SetText(ci);
				}
				EnableChatBtn();
			}
			else if(handleType == MiniChatMassageHandlerType.Enable || handleType == MiniChatMassageHandlerType.Disable)
			{
				EnableChat(handleType == MiniChatMassageHandlerType.Enable);
			}
			else if(handleType == MiniChatMassageHandlerType.DisableOpenChat)
			{
				UpdateMiniBar();
			}
			else if(handleType == MiniChatMassageHandlerType.SetJoin)
			{
				// SetJoin clears the text and icon first, so UpdateMiniBar starts from an empty
				// bar when it draws either the connection notice or the last chat.
				if(_miniChatTxt != null)
				{
					_miniChatTxt.text = string.Empty;
				}
				ShowChatIcon(false);
				UpdateMiniBar();
			}
			else if(handleType == MiniChatMassageHandlerType.PopupFailedJoin)
			{
				// Destroying the previous alert before reassigning _popupAlert keeps one chat
				// alert open at a time.
				if(_popupAlert) Destroy(_popupAlert);
				// Each string table key falls back to built-in English text; MaxChannel is
				// formatted into the sub text, e.g. 20 gives "(Available to connect : 1~20)".
				string mainText = StringTable.ExistString("str.chat.msg.channel.failed.bound.main") ? StringTable.Get("str.chat.msg.channel.failed.bound.main") : "Channel is full or\nunavailable to connect";
				string subText = StringTable.ExistString("str.chat.msg.channel.failed.bound.sub") ? string.Format(StringTable.Get("str.chat.msg.channel.failed.bound.sub"), HSChatManager.Instance.MaxChannel) : string.Format("(Available to connect : 1~{0})", HSChatManager.Instance.MaxChannel);
				_popupAlert = Utils.ShowChatPopupAlert( mainText, subText );
				// Dismissing this alert reserves a new auto join; the invalid-channel alert below
				// installs an empty dismiss handler instead.
				_popupAlert.GetComponent<DialogPopupAlert>().OnDisMiss = delegate()
				{
					HSChatManager.Instance.ReserveReAutoJoin();
				};
			}
			else if(handleType == MiniChatMassageHandlerType.PopupInvalidChannel)
			{
				if(_popupAlert) Destroy(_popupAlert);
				string mainText = StringTable.ExistString("str.chat.msg.channel.failed.bound.main") ? StringTable.Get("str.chat.msg.channel.failed.bound.main") : "Channel is full or\nunavailable to connect";
				string subText = StringTable.ExistString("str.chat.msg.channel.failed.bound.sub") ? string.Format(StringTable.Get("str.chat.msg.channel.failed.bound.sub"), HSChatManager.Instance.MaxChannel) : string.Format("(Available to connect : 1~{0})", HSChatManager.Instance.MaxChannel);
				_popupAlert = Utils.ShowChatPopupAlert( mainText, subText );
				_popupAlert.GetComponent<DialogPopupAlert>().OnDisMiss = delegate()
				{
					
				};
			}
		};
	}
	
	/// <summary>
	/// Builds the display string and colour from the item type, fits the string to the label, and
	/// places the icon. bRetreive is true when the item is redrawn from ChatList, so a redrawn
	/// system message is shown without restarting the notice timer.
	/// </summary>
	void SetText(ChatItem ci, bool bRetreive = false)
	{
		string orgStr = string.Empty;
		bool bIsSystemMsg = false;
		bool bForceDisplayNotic = false;
		uint nickNameKey = 0;
		
		switch(ci.Type)
		{
		case ChatItem.ChatItemType.UserChatItem:
			UserChatItem uci = (UserChatItem)ci;
			orgStr = string.Format("{0} : {1}",
			                       StringHelper.RemoveBracketFromString( uci.UserName ),
			                       NGUIText.StripSymbols( uci.Msg )
			);
			_miniChatTxt.color = HSChatManager.Instance.GetRGBColoredChatByGrade(uci.UserGrade);
			nickNameKey = uci.Nickname;
			break;
		case ChatItem.ChatItemType.SystemChatItem:
			SystemChatItem sci = (SystemChatItem)ci;
			orgStr = NGUIText.StripSymbols( sci.Msg );
			// System and notice items both take the colour of grade 99.
			_miniChatTxt.color = HSChatManager.Instance.GetRGBColoredChatByGrade(99);
			nickNameKey = sci.Nickname;
			
			bIsSystemMsg = true;
			break;
		// Notice items carry no nickname, so nickNameKey stays 0 and the icon is hidden.
		case ChatItem.ChatItemType.NoticeChatItem:
			NoticeChatItem nci = (NoticeChatItem)ci;
			orgStr = NGUIText.StripSymbols( nci.Msg );
			_miniChatTxt.color = HSChatManager.Instance.GetRGBColoredChatByGrade(99);
			break;
		}
		// A system message always shows; other items show only when no notice is held. With a 5 s
		// duration, a user message arriving 2 s after a system message is skipped, and
		// ReleaseNotice at 5 s shows whatever is newest in ChatList.
		if(bIsSystemMsg || !_bDispNotice)
		{
			bForceDisplayNotic = true;
		}

		// Empty text clears the bar.
		if(bForceDisplayNotic && orgStr.Length == 0 && _miniChatTxt != null) { _miniChatTxt.text = string.Empty; ShowChatIcon(false); }
		if(bForceDisplayNotic && orgStr.Length > 0 && _wdgMiniChatBar != null && _miniChatTxt != null)
		{
			int limitWidth = _wdgMiniChatBar.width;
			
			string truncatedMsg = this.TruncateStringByLocaleLabel(orgStr, limitWidth);
			_miniChatTxt.text = truncatedMsg;
			
			if(bIsSystemMsg && !bRetreive) SetNotice();
			
			bool bIconIncluded = false;
			
			// The icon shows only when the key is nonzero, GameDataManager returns an entry, and
			// that sprite exists in the icon's atlas; otherwise it is hidden.
			if(nickNameKey != 0)
			{
				MsgNickName nickInfo = GameDataManager.instance.GetNickname(nickNameKey);
				if(nickInfo != null)
				{
					string iconName = nickInfo.spriteName;
					if(_miniChatIcon.atlas.GetSprite(iconName) != null)
					{
						_miniChatIcon.spriteName = iconName;
						bIconIncluded = true;
					}
				}
			}
			ShowChatIcon(bIconIncluded);
			// With an icon, the label moves 36 units right and narrows by 40 (530 instead of 570)
			// to make room; the height stays 55.
			_miniChatTxt.transform.localPosition = new Vector3(bIconIncluded ? -244 : -280, 0, 0);
			_miniChatTxt.GetComponent<UIWidget>().SetDimensions(bIconIncluded ? 530 : 570, 55);
		}
	}
	
	/// <summary>
	/// Toggles only when the state differs, and does nothing before the sprite is found.
	/// </summary>
	void ShowChatIcon(bool bShow)
	{
		if(_miniChatIcon != null && _miniChatIcon.gameObject.activeSelf != bShow)
		{
			_miniChatIcon.gameObject.SetActive(bShow);	
		}
	}
	
	/// <summary>
	/// Measures by assigning text to the label and reading printedSize, so the label is left
	/// holding the last measured substring until the caller sets it. The bound is the label's
	/// localSize.x; limitWidth is not read. If the text fits within that bound less two font sizes,
	/// it is returned whole.
	/// </summary>
	string TruncateStringByLocaleLabel(string orgStr, int limitWidth)
	{
		string _dispStr = string.Copy( orgStr );
		if(orgStr.Length > 0 && _miniChatTxt != null)
		{
			_miniChatTxt.text = orgStr;

			float txtWidth;

				float _charSize = _miniChatTxt.fontSize;
				
				if(_miniChatTxt.printedSize.x + _charSize*2 > _miniChatTxt.localSize.x)
				{
					// Starting guess is one character per font size of width, e.g. a width of 570
					// with font size 24 gives 23 characters.
					int _truncCharIndex = (int)(_miniChatTxt.localSize.x / _charSize);
					bool bTruncated = false;
					// Steps one character at a time until the printed width plus one font size
					// falls below the bound and plus two does not, or equals it exactly. The
					// resulting one-to-two character gap holds the "...". E.g. 23 characters
					// printing 500 grows to 24, and 24 printing 525 stops because 549 < 570 ≤ 573.
					do{
						_dispStr = orgStr.Substring(0, _truncCharIndex);
						_miniChatTxt.text = _dispStr;
						txtWidth = _miniChatTxt.printedSize.x;
						if(txtWidth + _charSize < _miniChatTxt.localSize.x)
						{
							if(txtWidth + _charSize*2 < _miniChatTxt.localSize.x)
							{
								++ _truncCharIndex;
							}
							else
							{
								bTruncated = true;
							}
						}
						else if(txtWidth + _charSize > _miniChatTxt.localSize.x)
						{
							-- _truncCharIndex;
						}
						else
						{
							bTruncated = true;
						}
					} while( !bTruncated );
					_dispStr = orgStr.Substring(0, _truncCharIndex) + "...";

				}
		}
		return _dispStr;
	}
	
	public void EnableChat(bool bEnable)
	{
		ActiveChatBtn(bEnable);
	}
	
	/// <summary>
	/// Changes only whether the button reacts to input; ActiveChatBtn shows or hides the whole
	/// button object.
	/// </summary>
	void EnableChatBtn(bool bEnable = true)
	{
		if(_chatBtn != null && _chatBtn.isEnabled != bEnable)
		{
			_chatBtn.isEnabled = bEnable;
		}
	}
	
	/// <summary>
	/// With the button, the bar width is the parent width minus the button width plus 1; without
	/// it, the full parent width. The bar moves by half the change, and its icon and text children
	/// move back by the same amount, so they stay in place. E.g. parent 700 and button 100 give
	/// 601, the bar moves -49 and the children +49.
	/// </summary>
	void ActiveChatBtn(bool bActive)
	{
		if(_wdgMiniChat != null && _wdgMiniChatBar != null && _wdgChatBtn != null && _wdgChatBarBg != null && _wdgChatBarTxt != null && _wdgChatIcon != null)
		{
			int _newBgWidth;
			
			int _maxBgWidth = _wdgMiniChat.width;
			Vector3 _localPos;
			float _invScaleX = 1/_wdgChatBarTxt.transform.localScale.x;
			
			if(bActive)
			{
				_newBgWidth = _maxBgWidth - _wdgChatBtn.width + 1;
			}
			else
			{
				_newBgWidth = _maxBgWidth;
			}
			
			_localPos = _wdgMiniChatBar.transform.localPosition;
			_wdgMiniChatBar.transform.localPosition = new Vector3(_localPos.x + (int)((_newBgWidth - _wdgMiniChatBar.width)/2.0f ), _localPos.y, _localPos.z);
			
			_localPos = _wdgChatIcon.transform.localPosition;
			_wdgChatIcon.transform.localPosition = new Vector3(_localPos.x + (int)((_wdgMiniChatBar.width - _newBgWidth)/2.0f ), _localPos.y, _localPos.z);
			
			_localPos = _wdgChatBarTxt.transform.localPosition;
			_wdgChatBarTxt.transform.localPosition = new Vector3(_localPos.x + (int)((_wdgMiniChatBar.width - _newBgWidth)/2.0f ), _localPos.y, _localPos.z);


			// Widths are assigned only after the offsets, which read the old bar width.
			_wdgMiniChatBar.width = _newBgWidth;
			_wdgChatBarBg.width = _newBgWidth;
			// Dividing by the text's x scale keeps its scaled width equal to the bar's; +0.5
			// rounds, e.g. 601 at scale 0.5 gives 1202.
			_wdgChatBarTxt.width = (int)( _newBgWidth*_invScaleX + 0.5f );
			
			_wdgChatBtn.gameObject.SetActive(bActive);

			// Redraws the last chat because truncation depends on the new label size.
			RetreiveLastChat();
		}
	}
	
	void SetNotice()
	{
		// Cancelling the pending release makes each new system message restart the full duration.
		CancelInvoke("ReleaseNotice");
		Invoke("ReleaseNotice", _forceDispSysMsgDuration);
		_bDispNotice = true;
	}
	
	/// <summary>
	/// Called through Invoke by method name, so renaming it silently stops notices from being
	/// released.
	/// </summary>
	void ReleaseNotice()
	{
		_bDispNotice = false;
		RetreiveLastChat();
	}
	
	/// <summary>
	/// Shows the newest ChatList entry with bRetreive set; an empty list leaves the bar unchanged.
	/// </summary>
	void RetreiveLastChat()
	{
		int _maxCount = HSChatManager.Instance.ChatList.Count;
		int index = _maxCount - 1;
		if(index > -1)
		{
			ChatItem ci = HSChatManager.Instance.ChatList[index];
			this.SetText(ci, true);
		}
	}
	
	void UpdateMiniBar()
	{
		if(_miniChatTxt != null)
		{
			// When the chat connection is down, channel 0 gives the no-connection notice and any
			// other channel the connecting notice. It goes through SetText as a non-system item,
			// so it shows only when no notice is held.
			if(!HSChatManager.Instance.IsAlive)
			{
				string noticeStr;
				if(HSChatManager.Instance.User.currChannel == 0)
				{
					noticeStr = StringTable.ExistString("str.chat.msg.channel.noconnection") ? StringTable.Get("str.chat.msg.channel.noconnection") : "No Connection";
				}
				else
				{
					noticeStr = StringTable.ExistString("str.chat.msg.channel.connect") ? StringTable.Get("str.chat.msg.channel.connect") : "connecting to channel......";
				}
				
				NoticeChatItem nci = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, noticeStr);
				this.SetText(nci);
			}
			else
			{
				RetreiveLastChat();
			}
		}
	}
	#endregion
}
