/*
 * Runs the game's chat client on top of the SSChatCompo socket component. It registers per-event
 * receive handlers, joins and moves channels, and sends user and system messages. Incoming chat
 * and room events become ChatItem objects, which are stored and pushed to the mini chat bar and
 * the chat dialog through two delegates. Socket callbacks and public calls mostly set bits in one
 * status word, and Update consumes those bits frame by frame. Start must run before any send or
 * join, because it creates the socket component, the resend queue and the handler table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SocketIO;
using Clover;

namespace Melsanor
{
/// <summary>
/// Unity calls Awake, Start, Update, OnDestroy and the application callbacks below; the fields
/// created in Awake and Start stay null until those have run.
/// </summary>
public class HSChatManager : MonoBehaviourSingleton<HSChatManager> {
    public HSChatManager() {}

    /// <summary>
    /// Command channel to the mini chat bar; ci and isMyChat are only supplied with SetText, other
    /// commands use the defaults.
    /// </summary>
    public delegate void MiniChatDelegate(ChatMiniBar.MiniChatMassageHandlerType handleType, ChatItem ci = null, bool isMyChat = false);
    
    public delegate void ChatDlgDelegate(DialogChat.ChatDlgMassageHandlerType handleType, ChatItem ci = null, bool isMyChat = false);

    /// <summary>
    /// Both handlers may be null when no UI is attached, so every call site in this class checks
    /// for null before invoking.
    /// </summary>
    public MiniChatDelegate MiniChatHandler;
    public ChatDlgDelegate  ChatDlgHandler;

    /// <summary>
    /// Flags are OR-ed into _status, so several can be on at once. Values below 0x0100 track join
    /// and resend progress; the higher values ask Update for a UI action.
    /// </summary>
    public  const uint  STAT_NONE                   = 0;            // 기본 상태
    public  const uint  STAT_AUTOJOIN               = 1;            // 오토 조인 상태
    public  const uint  STAT_JOINING                = 2;            // 채널 조인 중
    public  const uint  STAT_REQ_REAUTOJOIN         = 4;            // 재연결 요청
    public  const uint  STAT_REAUTOJOIN             = 8;            // 재연결 중
    public  const uint  STAT_REQ_RESEND             = 16;           // 재전송 요청
    public  const uint  STAT_RETRY_SEND             = 32;           // 재전송 중
    public  const uint  STAT_CHAT_ENABLE            = 0x0100;       // 채팅 활성화
    public  const uint  STAT_CHAT_DISABLE           = 0x0200;       // 채팅 비활성화
    public  const uint  STAT_CHAT_CLEAR_MINICHAT    = 0x0400;       // 미니 채팅 클리어
    public  const uint  STAT_RECONNECT              = 0x1000;       // 재접속됨
    public  const uint  STAT_POP_INVALID            = 0x2000;       // 잘못된 채널 팝업
    public  const uint  STAT_POP_RANGEERR           = 0x4000;       // 수용범위 초과 팝업
    /// <summary>
    /// Covers the low 16 bits, the same range that ResetStat clears.
    /// </summary>
    public  const uint  STAT_ALL                    = 0xFFFF;       // 전부 다

    /// <summary>
    /// Number of socket "error" events counted before OnWSConn asks Update to blank the mini chat.
    /// </summary>
    const   int         _numRetry                   = 5;            // 채팅 재접속 시도
    /// <summary>
    /// Seconds Update waits after _reqStart for a "members" reply before it drops a pending join.
    /// </summary>
    const   int         _timeoutSec                 = 10;           // 채팅 처리 타임아웃 시간

    /// <summary>
    /// Role given to the ChatMember built for the local user's welcome entry.
    /// </summary>
    const   uint        _memberRoleUser             = 1;            // 채팅 멤버 기본 역할

    // 채팅 색상 슬롯
    enum ColorSlot {
        /// <summary>
        /// Indexes into _chatColor; NumColorSlot is the array length, not a real slot.
        /// </summary>
        Admin       = 0,
        SuperGM,
        GM,
        VIP1,
        VIP2,
        VIP3,
        VIP4,
        VIP5,
        VIP6,
        NumColorSlot
    }

    // 채팅 유저 등급
    enum ChatGrade {
        /// <summary>
        /// Matches the numeric userGrade carried in message metadata; the colour lookups map these
        /// onto ColorSlot, and any grade not listed falls to the GM slot.
        /// </summary>
        VIP1        = 1,
        VIP2        = 2,
        VIP3        = 3,
        VIP4        = 4,
        VIP5        = 5,
        VIP6        = 6,
        Admin       = 99
    }
    
    /// <summary>
    /// Channels numbered above this are rejected, both by JoinChannel and by the "join" event
    /// handler.
    /// </summary>
    int                 _cntChannels                = 9999;         // 채팅 채널의 개수
    /// <summary>
    /// A members list longer than this makes the join fail with the range-error popup.
    /// </summary>
    int                 _numMaxUser                 = 100;          // 채팅 채널의 최대 유저수
    /// <summary>
    /// Sent as appName, with _domainName as domain, in every join request.
    /// </summary>
    string              _appName                    = "melsanor";  // 앱 이름
    string              _domainName                 = "korea";      // 운영 도메인

    /// <summary>
    /// Separator for splitting outgoing text into words for the slang check.
    /// StringSplitOptions.None keeps empty entries, so runs of spaces survive when the words are
    /// rejoined.
    /// </summary>
    char[]              _delim                      = new[]{' '};   // 금칙어 필터 관련: 공백 문자열
    /// <summary>
    /// Counts error events since the last "open"; reset to 0 on each open.
    /// </summary>
    int                 _cntTryConn                 = 0;            // 재접속 시도횟수

    // 채팅 색상
    ColorRef[]          _chatColor                  = null;
    /// <summary>
    /// Returns the array itself, so callers that change an entry change the colours used here.
    /// </summary>
    public ColorRef[]   ChatColor               {
                            get { return _chatColor; }
                        }

    // 채팅 정보 출력
    bool                _isChatOn                   = true;

    // 응답 대기 중 타임아웃을 위한 타이머
    System.DateTime     _reqStart;          

    // 상태
    uint                _status                     = STAT_NONE;

    // 채팅 리스트
    List<ChatItem>      _chatList;
    /// <summary>
    /// The live list; this class only ever appends received and locally generated items to it.
    /// </summary>
    public List<ChatItem>   ChatList            {
                                get { return _chatList; }
                            }

    // 유저 정보
    UserInfo                _userInfo               = null;
    public  UserInfo        User                    {
                                get { return _userInfo; }
                            }

    // 금지어 정보
    SlangInfo           _slangList                  = null;
    public SlangInfo        Slang                   {
                                get { return _slangList; }
                            }
    // 채팅 On/Off
    public bool         IsChatOn                    {
                                get { return _isChatOn; }
                                set { _isChatOn = value; }
                            }

    public int          MaxChannel                  {
        get { return _cntChannels; }
        set { _cntChannels = value;}
    }

    public int MaxUser {
        get { return _numMaxUser; }
        set { _numMaxUser = value; }
    }

    public string       AppName                     {
                            get { return _appName; }
                            set { _appName =  value; }
                        }

    public string       DomainName                  {
                            get { return _domainName; }
                            set { _domainName =  value; }
                        }

    /// <summary>
    /// Created in Start; IsConnect, IsAlive and every send use it without a null check.
    /// </summary>
    SSChatCompo         _ssChatComp                 = null;
    public  SSChatCompo ChatCompo                   {
                            get { return _ssChatComp; }             
                        }


    /// <summary>
    /// Reusable buffer that SlangInfo.FindSlang fills with one index pair per slang match inside a
    /// word. The mask loop treats First as inclusive and Second as exclusive.
    /// </summary>
    List<Pair<int,int>> _posSlangs                  = null;

    
    /// <summary>
    /// Lock object for _msgQueue; Update, SendInstantMessage and OnWSChat take it around the queue
    /// changes they make.
    /// </summary>
    object              _msgQueueLock               = null;
    /// <summary>
    /// Holds the user message last sent and not yet echoed. SendInstantMessage empties it before
    /// adding, so it has at most one entry after a send.
    /// </summary>
    Queue<JSONObject>   _msgQueue                   = null;
    /// <summary>
    /// Source of the random msgId used to recognise the echo of one's own message.
    /// </summary>
    System.Random       _rand                       = null;

    /// <summary>
    /// Builds the list, slang store, match buffer, placeholder user and colour table, so these
    /// properties have values before Start runs.
    /// </summary>
    void Awake() {
        _chatList       = new List<ChatItem>();
        _slangList      = new SlangInfo();
        _posSlangs      = new List<Pair<int, int>>();
        
        _userInfo       = new UserInfo("User");

        // One ColorRef per slot. Admin and SuperGM get the same colour, and VIP4 to VIP6 share
        // one.
        _chatColor      = new ColorRef[(int)ColorSlot.NumColorSlot];
        for(int i = 0 ; i < (int)ColorSlot.NumColorSlot; ++ i) {
            _chatColor[i] = new ColorRef();
        }
        _chatColor[(int)ColorSlot.Admin].SetColor(255,200,31);
        _chatColor[(int)ColorSlot.SuperGM].SetColor(255,200,31);
        _chatColor[(int)ColorSlot.GM].SetColor(249,242,242);
        _chatColor[(int)ColorSlot.VIP1].SetColor(90,226,43);
        _chatColor[(int)ColorSlot.VIP2].SetColor(15,184,255);
        _chatColor[(int)ColorSlot.VIP3].SetColor(243,44,255);
        _chatColor[(int)ColorSlot.VIP4].SetColor(255,30,62);
        _chatColor[(int)ColorSlot.VIP5].SetColor(255,30,62);
        _chatColor[(int)ColorSlot.VIP6].SetColor(255,30,62);
    }

    void Start() {
        // 컴포넌트 초기화.
        _ssChatComp = new SSChatCompo();
        // The component must be initialised before the RegistRecvHandler calls below, because each
        // of them calls _ssChatComp.On.
        _ssChatComp.Init();

        // 보낸 메시지 대기열 초기화
        _msgQueueLock   = new object();
        _msgQueue       = new Queue<JSONObject>();

        // 랜덤 변수 초기화
        _rand           = new System.Random();

        // UI 핸들러 초기화
        _eventDelegates = new Dictionary<string, RecvHandlerDelegate>();
        _handlerOnConn  = new RecvHandlerDelegate(OnWSConn);
        _handlerOnChat  = new RecvHandlerDelegate(OnWSChat);
        _handlerOnRoom  = new RecvHandlerDelegate(OnWSRoom);

        // Connection events go to OnWSConn, chat events to OnWSChat and room events to OnWSRoom.
        // The lowercase event name is passed as the first argument, so one handler can tell its
        // events apart.
        RegistRecvHandler("open",       _handlerOnConn);
        RegistRecvHandler("close",      _handlerOnConn);
        RegistRecvHandler("error",      _handlerOnConn);

        RegistRecvHandler("echoRecv",   _handlerOnChat);
        RegistRecvHandler("chat",       _handlerOnChat);       
        
        RegistRecvHandler("join",       _handlerOnRoom);
        RegistRecvHandler("left",       _handlerOnRoom);
        RegistRecvHandler("members",    _handlerOnRoom);

        // Loads the local slang list that SendInstantMessage masks against.
        _slangList.LoadSlangs(StringTable.instance.ForbiddenStringTable);
    }

    void Update() {
        // Lets the socket component do its per-frame work before the status bits are examined.
        _ssChatComp.Update();

        // While a join is pending, only the timeout is checked; all the UI bits wait until
        // STAT_JOINING has been cleared.
        if (IsStatOn(STAT_JOINING)) {
            // 채널 조인 요청
            if (IsStatOn(STAT_AUTOJOIN)) {
                // 오토 조인 체크
                if ((System.DateTime.Now.Subtract(_reqStart)).TotalSeconds > _timeoutSec) {
                    // 타임 아웃이 발생하면 종료.
                    _ssChatComp.Close();    // 즉각 접속 종료
                    ResetChannel();         // 채널 초기화
                    AddStat(STAT_CHAT_DISABLE); 
                    RemoveStat(STAT_AUTOJOIN | STAT_JOINING);
                }   
            }
            else {
                // Manual join through MoveRoom or JoinChannel: the same timeout applies, and
                // STAT_AUTOJOIN is left untouched.
                if ((System.DateTime.Now.Subtract(_reqStart)).TotalSeconds > _timeoutSec) {
                    _ssChatComp.Close();    // 즉각 접속 종료
                    ResetChannel();         // 채널 초기화
                    AddStat(STAT_CHAT_DISABLE);
                    RemoveStat(STAT_JOINING);
                }
            }
        }
        else {
            // The else-if chain handles only one flag per frame. If STAT_CHAT_ENABLE and
            // STAT_POP_INVALID are both set, the enable runs now and the popup runs on the next
            // frame.
            if (IsStatOn(STAT_REAUTOJOIN)) {           
                _userInfo.currChannel = 0;
                // Starts a delayed reconnect. Because currChannel was just reset, the auto-join
                // triggered by the next "open" event asks for channel 0.
                StartCoroutine(ConnectSocketAfterDisconnect());
                RemoveStat(STAT_REAUTOJOIN);              
            }
            else if (IsStatOn(STAT_CHAT_ENABLE)) {
                EnableChatDlg(true);
                EnableMiniChat(true);
                RemoveStat(STAT_CHAT_ENABLE);
            }
            else if (IsStatOn(STAT_CHAT_DISABLE)) {
                EnableChatDlg(false);               
                EnableMiniChat(false);
                RemoveStat(STAT_CHAT_DISABLE);
            }
            else if (IsStatOn(STAT_CHAT_CLEAR_MINICHAT)) {
                if (MiniChatHandler != null) {
                    NoticeChatItem nci = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, string.Empty);
                    MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.SetText, nci);  
                }
                RemoveStat(STAT_CHAT_CLEAR_MINICHAT);
            }
            else if (IsStatOn(STAT_POP_INVALID)) {
                if (MiniChatHandler != null) {
                    MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.PopupInvalidChannel);                    
                }
                RemoveStat(STAT_POP_INVALID);
            }
            else if (IsStatOn(STAT_POP_RANGEERR)) {
                if (MiniChatHandler != null) {
                    MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.PopupFailedJoin);
                }
                RemoveStat(STAT_POP_RANGEERR);
            }
            else if (IsStatOn(STAT_RETRY_SEND)) {
                // Re-emits every queued message. The queue is not emptied here; an entry is only
                // removed when OnWSChat sees its echo or the next send replaces it.
                lock  (_msgQueueLock) {
                    foreach (JSONObject msg in _msgQueue) {
                        _ssChatComp.Emit("chat", msg);
                    }
                }
                RemoveStat(STAT_RETRY_SEND);
            }
        }
    }
    
    /// <summary>
    /// Returns whether a dialog handler was present; the callers in Update ignore the result.
    /// </summary>
    bool EnableChatDlg(bool bEnable) {
        if (ChatDlgHandler != null) {
            ChatDlgHandler((bEnable) ? DialogChat.ChatDlgMassageHandlerType.Enable : DialogChat.ChatDlgMassageHandlerType.Disable);
            return true;
        }
        return false;
    }
    
    bool EnableMiniChat(bool bEnable) {
        if (MiniChatHandler != null) {
            MiniChatHandler((bEnable) ? ChatMiniBar.MiniChatMassageHandlerType.Enable : ChatMiniBar.MiniChatMassageHandlerType.Disable);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Uses the same delegate instances that Start created, because UnRegistRecvHandler finds
    /// handlers by delegate equality.
    /// </summary>
    void OnDestroy() {
        UnRegistRecvHandler("open",     _handlerOnConn);
        UnRegistRecvHandler("close",    _handlerOnConn);
        UnRegistRecvHandler("error",    _handlerOnConn);

        UnRegistRecvHandler("echoRecv", _handlerOnChat);
        UnRegistRecvHandler("chat",     _handlerOnChat);
        
        UnRegistRecvHandler("join",     _handlerOnRoom);
        UnRegistRecvHandler("left",     _handlerOnRoom);
        UnRegistRecvHandler("members",  _handlerOnRoom);


        _ssChatComp.OnDestroy();
    }

    /// <summary>
    /// Closes the socket so the connection is not left open when the application exits.
    /// </summary>
    public void OnApplicationQuit() {
        _ssChatComp.Close();
    }

    /// <summary>
    /// Suspends the socket component's thread while the application is paused and resumes it when
    /// play continues.
    /// </summary>
    public void OnApplicationPause(bool paused) {
        if (paused) {
            _ssChatComp.SuspendThread();
        }
        else {
            _ssChatComp.ResumeThread();
        }
    }
    
    #region Userinfo Utillity
    /// <summary>
    /// Only renames the user and resets userId to 0. Nothing is sent, so the new name first goes
    /// out with the next join request.
    /// </summary>
    public void UpdateUserName(string userName)
    {
        if (_userInfo != null)
        {
            _userInfo.userName = userName;
            _userInfo.userId = 0;
        }
    }
    
    /// <summary>
    /// Renames the user, then closes the socket, clears the dialog and reconnects after a delay.
    /// The open event that follows auto-joins with the new name.
    /// </summary>
    public void ResetUserName(string userName) {
        if (_userInfo != null) {
            _userInfo.userName  = userName;
            _userInfo.userId    = 0;
        }
        
        if (_ssChatComp != null) {

            _ssChatComp.Close();

            if (ChatDlgHandler != null) {
                ChatDlgHandler(DialogChat.ChatDlgMassageHandlerType.Clear);
            }

            // StartCoroutine runs the body up to its first yield before returning. If IsAlive is
            // already false after Close, Connect is called before the next line resets
            // currChannel.
            StartCoroutine(ConnectSocketAfterDisconnect());

            _userInfo.currChannel = 0;
        }
    }

    /// <summary>
    /// Waits until the socket reports disconnected or 3 seconds have passed, whichever comes first,
    /// then connects. After 3 seconds it connects even if the old socket still looks alive.
    /// </summary>
    IEnumerator ConnectSocketAfterDisconnect() {
        System.DateTime elapsed = System.DateTime.Now;
        while(IsAlive && System.DateTime.Now.Subtract(elapsed).TotalSeconds < 3.0) {
            yield return null;
        }
        
        _ssChatComp.Connect();
    }
    #endregion

    #region Public Method
    /// <summary>
    /// Makes sure a usable connection exists before a send or room move.
    /// </summary>
    public void VerifyingConnection(int channel = 0) {

        // A live socket with no channel counts as unusable: it is closed and chat is disabled.
        if (IsAlive && _userInfo.currChannel == 0) {
            _ssChatComp.Close();
            AddStat(STAT_CHAT_DISABLE);
            return;
        }
        else if (!_ssChatComp.IsConnected && !_ssChatComp.socket.IsConnected) {           
            _ssChatComp.Connect();
            SetChannel(channel);
            return;
        }
        else {
            // Otherwise the connection check is left to the component.
            _ssChatComp.VerifyingConnection();
        }
    }

    /// <summary>
    /// The component's own connected flag; IsAlive below reads the underlying socket instead, and
    /// the two can differ.
    /// </summary>
    public bool IsConnect {
        get { return _ssChatComp.IsConnected; }
    }

    public bool IsAlive {
        get { return _ssChatComp.socket.IsConnected; }
    }

    /// <summary>
    /// Turns a pending STAT_REQ_REAUTOJOIN into STAT_REAUTOJOIN, which Update acts on once no join
    /// is pending. The request flag is always cleared, so calling this without a request has no
    /// other effect.
    /// </summary>
    public void ReserveReAutoJoin() {
        if (IsStatOn(STAT_REQ_REAUTOJOIN)) {
            if (!IsStatOn(STAT_REAUTOJOIN)) {
                AddStat(STAT_REAUTOJOIN);
            }
        }
        RemoveStat(STAT_REQ_REAUTOJOIN);
    }

    public void SendInstantMessage(string msg) {
        string msgFiltered = string.Empty;
        // Drops every character outside the whitelist; the bool result telling whether anything
        // was dropped is not used here.
        OnFilterByWhiteList(msg, out msgFiltered);
        
        // If filtering leaves nothing but whitespace, nothing is sent and the resend queue is left
        // as it was.
        if (msgFiltered.Length > 0 && !StringHelper.IsAllWhiteSpace(msgFiltered)) {
            //-- 로컬에서 금칙어 필터
            string modMsg = string.Empty;
            string[] msgSplited = msgFiltered.Split(_delim ,System.StringSplitOptions.None);
            if (_slangList != null && _posSlangs != null) {
                // Each word is appended with a leading space, whether it is masked or not.
                for(int i = 0 ; i < msgSplited.Length ; ++ i) {
                    int detectWord = 0;
                    // On a match, detectWord receives the number of matches and _posSlangs
                    // receives their ranges.
                    if(_slangList.FindSlang(msgSplited[i], ref _posSlangs, ref detectWord)) {
                        modMsg += ' ';

                        int posIdx = 0;
                        bool isMask = true;
                        // Walks the word and masks characters inside the current range, moving to
                        // the next range once j reaches the current end. Example: "abcdef" with
                        // ranges (1,3) and (4,5) and detectWord 2 gives "a**d*f"; at j=5 no range
                        // is left, so masking stops.
                        for(var j = 0 ; j < msgSplited[i].Length ; ++ j) {
                            if (isMask && j >= _posSlangs[posIdx].Second) {
                                if (posIdx + 1 < detectWord) {
                                    ++ posIdx;
                                }
                                else {
                                    isMask = false;
                                }
                            }
                            if (isMask && j >= _posSlangs[posIdx].First && j < _posSlangs[posIdx].Second) {
                                modMsg += '*';
                            }
                            else {
                                modMsg += msgSplited[i][j];
                            }
                        }

                    }
                    else {
                        modMsg += ' ' + msgSplited[i];
                    }
                }
                // Every word above comes after a space; the one before the first word is dropped.
                modMsg = modMsg.Substring(1);
            }
            else {
                // Without slang data, the whitelist-filtered text is sent unmasked.
                modMsg = msgFiltered;
            }

            // 보낼 메시지
            JSONObject data      = new JSONObject();

            // 메가데이타
            JSONObject metadata  = new JSONObject();

            // The upper bound of Next is exclusive, so int.MaxValue is never drawn. OnWSChat
            // compares the echoed msgId string with this value.
            int       msgId = _rand.Next(int.MinValue, int.MaxValue);
            metadata.AddField("userGrade",  _userInfo.userGrade.ToString());
            metadata.AddField("msgType",    "user");
            metadata.AddField("msgId",      msgId.ToString());

            // Nickname is sent as text; OnWSChat parses it back with uint.TryParse.
            metadata.AddField("nickname", UserDataManager.instance.user.selected_nickname.ToString());

            data.AddField("msg",            modMsg);
            data.AddField("metadata",       metadata);

            // Any earlier unechoed message is discarded, so only the newest send can be matched or
            // resent.
            if (_msgQueue.Count > 0) {
                lock (_msgQueueLock) {
                    while(_msgQueue.Count > 0)
                        _msgQueue.Dequeue();                
                }
            }

            // Emitted first, then queued until the echo with the same msgId arrives or a later
            // send replaces it.
            _ssChatComp.Emit("chat", data);          
            
            lock (_msgQueueLock) {
                _msgQueue.Enqueue(data);
            }
        }
    }

    /// <summary>
    /// Checks the connection first, then sends with msgType "system" and msgId "0". The message is
    /// not queued, so it is never resent or matched as one's own.
    /// </summary>
    public void SendSystemMessage(string msg) {
        VerifyingConnection();

        if (msg.Length > 0) {
            // 보낼 메시지
            JSONObject data      = new JSONObject();

            // 메가데이타
            JSONObject metadata  = new JSONObject();

            metadata.AddField("userGrade",  _userInfo.userGrade.ToString());
            metadata.AddField("msgType","system");
            metadata.AddField("msgId",  "0");

            data.AddField("msg",        msg);
            data.AddField("metadata",   metadata);

            metadata.AddField("nickname", UserDataManager.instance.user.selected_nickname.ToString());

            _ssChatComp.Emit("chat", data);
        }
    }

    /// <summary>
    /// Asks the server to switch rooms and starts the join timeout. Calls made while a join is
    /// already pending are ignored.
    /// </summary>
    public void MoveRoom(int channel) {
        VerifyingConnection(channel);

        if (!IsStatOn(STAT_JOINING)) {
            JSONObject msg  = new JSONObject();
            // Pads to four digits, so channel 7 is sent as "0007".
            string strChannel = string.Format("{0:D4}", channel);
            msg.AddField("room", strChannel);
            // The "join" event then records the new channel, and the "members" event completes the
            // move.
            _ssChatComp.Emit("moveRoom", msg);
            AddStat(STAT_JOINING);
            _reqStart = System.DateTime.Now;
        }
    }

    /// <summary>
    /// True when the input contains a character from the blocked compatibility jamo range; the
    /// filtered text is thrown away.
    /// </summary>
    public bool IsIncludedProhibitChar(string strInput)
    {
        string strOutput;
        return OnFilterByBlackList(strInput, out strOutput);
    }

    /// <summary>
    /// Returns the input with non-whitelisted characters removed.
    /// </summary>
    public void FilterProhibitChar(string strInput, out string strFiltered)
    {
        OnFilterByWhiteList(strInput, out strFiltered);
    }
    #endregion // Public Method
    
    #region WS Event Handler Method
    /// <summary>
    /// Receives the lowercase event name and the payload wrapped in ChatData.
    /// </summary>
    public delegate void RecvHandlerDelegate(string ev, ChatData data);
    /// <summary>
    /// Keyed by lowercase event name; each value is a multicast delegate.
    /// </summary>
    Dictionary<string,  RecvHandlerDelegate> _eventDelegates = null;
    RecvHandlerDelegate                      _handlerOnConn  = null;
    RecvHandlerDelegate                      _handlerOnChat  = null;
    RecvHandlerDelegate                      _handlerOnRoom  = null;

    /// <summary>
    /// Adds del to the multicast delegate for the event. On the socket side every event is routed
    /// to OnRecv, using the name as given. Lookup here is case-insensitive because the key is
    /// lowercased.
    /// </summary>
    public void RegistRecvHandler(string ev,  RecvHandlerDelegate del) {
        RecvHandlerDelegate    ev2all = null;
        string eventNameLower = ev.ToLower();
        if (_eventDelegates.ContainsKey(eventNameLower)) {
            ev2all = _eventDelegates[eventNameLower];
        }
        
        ev2all                              += del;
        _eventDelegates[eventNameLower]     = ev2all;
        _ssChatComp.On(ev, OnRecv);
    }

    /// <summary>
    /// Removes del from the event's handlers and detaches OnRecv from that socket event. An event
    /// that was never registered is ignored.
    /// </summary>
    public void UnRegistRecvHandler(string ev, RecvHandlerDelegate del) {
        string eventNameLower = ev.ToLower();
        if (!_eventDelegates.ContainsKey(eventNameLower)) {
            return;
        }
        
        System.Delegate[] arrInvocationList = _eventDelegates[eventNameLower].GetInvocationList();
        foreach(RecvHandlerDelegate invocation in arrInvocationList) {
            if (invocation == del) {
                _ssChatComp.Off(ev, OnRecv);
                _eventDelegates[eventNameLower] -= del;
            }
        }        
    }

    //-------------------------------------------------------------
    public void OnRecv(SocketIOEvent e) {
        // Wraps the raw payload and lowercases the name so it matches the table keys. Events with
        // no remaining handler are dropped.
        ChatData data = new ChatData(e.data);
        string eventName = e.name.ToLower();
        if (_eventDelegates.ContainsKey(eventName) && _eventDelegates[eventName] != null) {
            _eventDelegates[eventName](eventName, data);
        }
    }

    public void OnWSConn(string message, ChatData data) {
        if (message.Equals("open")) {
            // 자동 접속
            SetAutoJoin();
            _cntTryConn = 0;
        }
        else if (message.Equals("close")) {
            // Chat is turned off through Update on the next frame without a pending join.
            AddStat(STAT_CHAT_DISABLE);
        }
        else if (message.Equals("error")) {
            // With _numRetry 5, errors one to five raise the count to 5. Every further error,
            // until the next open, asks Update to blank the mini chat.
            if (_cntTryConn >= _numRetry) {
                AddStat(STAT_CHAT_CLEAR_MINICHAT);
            }
            else {
                ++ _cntTryConn;
            }
        }       
    }
    
    public void OnWSChat(string message, ChatData data) {
        string outMsg = string.Empty;
        // 수신된 메시지 가져오기
        OnFilterByWhiteList(data.Data.GetField("msg").str, out outMsg);

        if (outMsg.Length > 0 && !StringHelper.IsAllWhiteSpace(outMsg)) {
            string strType = data.Data.GetField("metadata").GetField("msgType").str;
            string strId = data.Data.GetField("metadata").GetField("msgId").str;

            ChatItem chatItem = null;
            
            // msgType picks the item kind. "system" and "notice" are always shown; any other type
            // is treated as a user message and only shown while IsChatOn is true.
            if (strType.Equals("system")) {
                uint nicknameKey = 0;
                JSONObject nicknameField = data.Data.GetField("metadata").GetField("nickname");
                if (nicknameField != null) {
                    // A missing or non-numeric nickname leaves the key at 0.
                    uint.TryParse(data.Data.GetField("metadata").GetField("nickname").str,      out nicknameKey);
                }
                
                SystemChatItem sci = new SystemChatItem(outMsg, nicknameKey);
                chatItem = sci;
            }
            else if (strType.Equals("notice")) {
                NoticeChatItem nci = new NoticeChatItem();
                nci.Type = ChatItem.ChatItemType.NoticeChatItem;
                nci.SetData(outMsg);
                chatItem = nci;
            }
            else if(IsChatOn) {
                int userGrade = 0;
                
                uint nicknameKey = 0;
                JSONObject nicknameField = data.Data.GetField("metadata").GetField("nickname");
                if (nicknameField != null) {
                    uint.TryParse(data.Data.GetField("metadata").GetField("nickname").str,      out nicknameKey);
                }

                UserChatItem uci = new UserChatItem(data.Data.GetField("identifier").str, data.Data.GetField("name").str, outMsg, nicknameKey);
                // If userGrade is not numeric, the item keeps its default grade.
                bool bRes = int.TryParse(data.Data.GetField("metadata").GetField("userGrade").str, out userGrade);
                if (bRes) {
                    uci.UserGrade = userGrade;
                }

                chatItem = uci;
            }

            // chatItem is null only for a user message received while chat display is off; such a
            // message is neither stored nor shown.
            if (chatItem != null) {             
                _chatList.Add(chatItem);
                bool isMyChat = false;

                // Only the head of the queue is compared. A match needs a user item, the local
                // user's name and the same msgId, and the matched entry is removed so Update will
                // not resend it.
                if (_msgQueue.Count > 0 && chatItem.Type == ChatItem.ChatItemType.UserChatItem && chatItem.UserName.Equals(_userInfo.userName)) {
                    JSONObject msg = _msgQueue.Peek();
                    string sentMsgId = msg.GetField("metadata").GetField("msgId").str;
                    if (strId.Equals(sentMsgId)) {
                        isMyChat = true;
                        lock (_msgQueueLock) {
                            _msgQueue.Dequeue();
                        }
                    }
                }

                // Both UI targets get the same item and the same own-message flag.
                if (MiniChatHandler != null) {
                    MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.SetText, chatItem, isMyChat);
                }

                if (ChatDlgHandler != null) {
                    ChatDlgHandler(DialogChat.ChatDlgMassageHandlerType.SetMessage, chatItem, isMyChat);
                }
            }
        }
    }

    public void OnWSRoom(string message, ChatData data) {
        if (message.Equals("members")) {
            List<JSONObject> members = data.Data.GetField("members").list;
            // A members list that arrives while no join is pending is ignored.
            if (IsStatOn(STAT_JOINING)) {
                if (IsStatOn(STAT_AUTOJOIN)) {
                    _reqStart = System.DateTime.Now;
                    // With _numMaxUser 100, a list of 101 members fails the join. During a
                    // reconnect this also queues a re-auto-join request, which ReserveReAutoJoin
                    // must promote before Update acts on it.
                    if (members.Count > _numMaxUser) {
                        if (IsStatOn(STAT_RECONNECT)) {
                            AddStat(STAT_REQ_REAUTOJOIN);
                        }
                        RemoveStat(STAT_RECONNECT | STAT_JOINING | STAT_AUTOJOIN);

                        _ssChatComp.Close();    // 즉각 접속 종료
                        ResetChannel();         // 채널 초기화
                        AddStat(STAT_POP_RANGEERR);
                        AddStat(STAT_CHAT_DISABLE);
                        
                    }
                    else {
                        // SetWelcomeMessage tests STAT_RECONNECT, so that flag must still be set
                        // here. It is cleared only in the next line.
                        if (IsStatOn(STAT_JOINING)) {
                            SetWelcomeMessage();
                        }                       
                        AddStat(STAT_CHAT_ENABLE);
                        RemoveStat(STAT_RECONNECT | STAT_JOINING | STAT_AUTOJOIN);
                    }
                }
                else { // Join
                    // Manual join: the same capacity rule applies, but a full channel always
                    // queues a re-auto-join request.
                    _reqStart = System.DateTime.Now;
                    if (members.Count > _numMaxUser) {
                        RemoveStat(STAT_RECONNECT | STAT_JOINING);

                        _ssChatComp.Close();    // 즉각 접속 종료
                        ResetChannel();         // 채널 초기화
                        AddStat(STAT_POP_RANGEERR);
                        AddStat(STAT_CHAT_DISABLE);
                        AddStat(STAT_REQ_REAUTOJOIN);
                    }
                    else {
                        if (IsStatOn(STAT_JOINING)) {
                            SetWelcomeMessage();
                        }                       
                        AddStat(STAT_CHAT_ENABLE);
                        RemoveStat(STAT_RECONNECT | STAT_JOINING);
                    }
                }

                // Whether the join succeeded or failed, a pending resend request set by
                // SetAutoJoin becomes STAT_RETRY_SEND, and Update then re-emits the queued
                // message.
                if (IsStatOn(STAT_REQ_RESEND)) {
                    RemoveStat(STAT_REQ_RESEND);
                    AddStat(STAT_RETRY_SEND);
                }
            }
        }
        else if (message.Equals("join")) {
            // The channel number is the last "::"-separated part of the room name, so "x::0042"
            // gives 42. int.Parse throws if that part is not a number.
            string[] strChannel = data.Data.GetField("room").str.Split(new []{"::"}, System.StringSplitOptions.None);
            int chLength        = strChannel.Length;
            string channelText  = strChannel[chLength-1];
            int newJoinChannel  = int.Parse(channelText);

            // A channel above MaxChannel disconnects the client and shows the invalid-channel
            // popup.
            if (newJoinChannel > _cntChannels) {
                _ssChatComp.Close();
                ResetChannel();
                AddStat(STAT_CHAT_DISABLE);
                AddStat(STAT_POP_INVALID);
            }
            else if (IsStatOn(STAT_JOINING)) {
                SetChannel(newJoinChannel);
            }
        }
        else if (message.Equals("left")) {
            // 다른 사용자의 접속 종료
        }
    }

    #endregion // WS Event Handler Method
    
    #region Chat Utillity Method
    /// <summary>
    /// Returns the hex string of the grade's colour. Grades not listed, including 0, use the GM
    /// slot, and the SuperGM slot is never chosen. "FFFFFF" is only returned if the colour table
    /// was never built.
    /// </summary>
    public string GetColoredChatByGrade(int grade) {
        string hexCode = "FFFFFF";
        
        if (_chatColor != null) {
            switch (grade) {
            case (int)ChatGrade.VIP1:
                hexCode = _chatColor[(int)ColorSlot.VIP1].ToHexString();
                break;
            case (int)ChatGrade.VIP2:
                hexCode = _chatColor[(int)ColorSlot.VIP2].ToHexString();
                break;
            case (int)ChatGrade.VIP3:
                hexCode = _chatColor[(int)ColorSlot.VIP3].ToHexString();
                break;
            case (int)ChatGrade.VIP4:
                hexCode = _chatColor[(int)ColorSlot.VIP4].ToHexString();
                break;
            case (int)ChatGrade.VIP5:
                hexCode = _chatColor[(int)ColorSlot.VIP5].ToHexString();
                break;
            case (int)ChatGrade.VIP6:
                hexCode = _chatColor[(int)ColorSlot.VIP6].ToHexString();
                break;
            case (int)ChatGrade.Admin:
                hexCode = _chatColor[(int)ColorSlot.Admin].ToHexString();
                break;
            default:
                hexCode = _chatColor[(int)ColorSlot.GM].ToHexString();
                break;
            }           
        }

        return hexCode;
    }

    /// <summary>
    /// Same grade-to-slot mapping as GetColoredChatByGrade, returning a Unity Color; white is only
    /// returned if the table is missing.
    /// </summary>
    public Color GetRGBColoredChatByGrade(int grade) {
        Color rgbColor = new Color(1.0f, 1.0f, 1.0f);
        
        if (_chatColor != null) {
            switch (grade) {
            case (int)ChatGrade.VIP1:
                rgbColor = _chatColor[(int)ColorSlot.VIP1].ToRGBColor();
                break;
            case (int)ChatGrade.VIP2:
                rgbColor = _chatColor[(int)ColorSlot.VIP2].ToRGBColor();
                break;
            case (int)ChatGrade.VIP3:
                rgbColor = _chatColor[(int)ColorSlot.VIP3].ToRGBColor();
                break;
            case (int)ChatGrade.VIP4:
                rgbColor = _chatColor[(int)ColorSlot.VIP4].ToRGBColor();
                break;
            case (int)ChatGrade.VIP5:
                rgbColor = _chatColor[(int)ColorSlot.VIP5].ToRGBColor();
                break;
            case (int)ChatGrade.VIP6:
                rgbColor = _chatColor[(int)ColorSlot.VIP6].ToRGBColor();
                break;
            case (int)ChatGrade.Admin:
                rgbColor = _chatColor[(int)ColorSlot.Admin].ToRGBColor();
                break;
            default:
                rgbColor = _chatColor[(int)ColorSlot.GM].ToRGBColor();
                break;
            }
        }
        
        return rgbColor;
    }
    #endregion Chat Utillity Method 

    #region Private Method  
    // 허용되지 않은 문자가 포함되있다면 true
    bool OnFilterByWhiteList(string input, out string filtered) {
        // 화이트 리스트

        // U+3000 미만의 문자는 모두 허용
        // U+3000 이상은 다음 범위만 허용한다.
        
        // U+3000 ~ U+D7AF
        // U+F900 ~ U+FFEF
        
        int length = input.Length;
        // Builds the output one character at a time and returns true when any character was
        // dropped. UTF-16 surrogate halves (U+D800 to U+DFFF) fall outside both allowed ranges, so
        // characters beyond the BMP, such as emoji, are always removed.
        filtered = string.Empty;
        for(int i = 0 ; i < length ; ++ i) {
            char c = input[i];
            if (c > 0x2FFF) {
                if (c > 0x2FFF && c <= 0xD7AF) {
                    filtered += c;
                }
                else if (c >= 0xf900 && c <= 0xFFEF) {
                    filtered += c;
                }
            }
            else {
                filtered += c;
            }
        }
        
        // 최종 문자열 길이가 다르다면 하나 이상의 문자가 걸렸음.
        if (filtered.Length != input.Length) {
            return true;
        }
        return false;
    }  
    
    // 차단할 문자가 포함되있다면 true
    bool OnFilterByBlackList(string input, out string filtered) {
        // 블랙 리스트

        // 다음 문자는 차단해준다.
        
        // 호환 한글 자모: U+3130 ~ U+318F
        
        int length = input.Length;
        // Removes only U+3130 to U+318F and returns true if anything was removed. For example, a
        // string mixing letters with one compatibility jamo returns true.
        filtered = string.Empty;
        for(int i = 0 ; i < length ; ++ i) {
            char c = input[i];
            if (c > 0x2FFF) {
                if (c >= 0x3130 && c <= 0x318F) {
                    continue;
                }
                else {
                    filtered += c;
                }                
            }
            else {
                filtered += c;
            }
        }
        
        // 최종 문자열 길이가 다르다면 하나 이상의 문자가 걸렸음.
        if (filtered.Length != input.Length) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Parses the text as a channel number; text that is not a number throws before any request is
    /// sent.
    /// </summary>
    void JoinChannel(string joinChannel) {
        int channel = int.Parse(joinChannel);
        JoinChannel(channel);
    }

    /// <summary>
    /// Rejects channels above MaxChannel with the invalid popup. Channel 0 sends no room field, so
    /// the server picks the room; other channels are padded to four digits. This sets STAT_JOINING
    /// but not _reqStart, which the caller must set.
    /// </summary>
    void JoinChannel(int joinChannel) {
        if (joinChannel > _cntChannels) {
            AddStat(STAT_POP_INVALID);
            return;
        }
        
        string userId = _userInfo.userId.ToString();
        string userName = _userInfo.userName;

        // json 객체 생성
        JSONObject joinData = new JSONObject();
        if (joinChannel == 0) {            
            joinData.AddField("appName",     AppName);
            joinData.AddField("domain",      DomainName);
            joinData.AddField("identifier",  userId);
            joinData.AddField("name",        userName);
        }
        else {
            string strChannel = string.Format("{0:D4}", joinChannel);
            joinData.AddField("appName",     AppName);
            joinData.AddField("domain",      DomainName);
            joinData.AddField("room",        strChannel);
            joinData.AddField("identifier",  userId);
            joinData.AddField("name",        userName);
        }

        _ssChatComp.Emit("join", joinData);
        AddStat(STAT_JOINING);        
    }

    /// <summary>
    /// Runs only when the component is connected and no auto-join is under way, so repeated open
    /// events do not stack joins. It also requests a resend of the queued message, which happens
    /// once the members reply arrives.
    /// </summary>
    void SetAutoJoin() {
        if (_ssChatComp.IsConnected && !IsStatOn(STAT_AUTOJOIN)) {
            AddStat(STAT_REQ_RESEND | STAT_AUTOJOIN);

            // A remembered channel marks this as a reconnect, which suppresses the welcome line.
            if (_userInfo.currChannel != 0) {
                AddStat(STAT_RECONNECT);
            }
            JoinChannel(_userInfo.currChannel);
            _reqStart = System.DateTime.Now;
        }
    }
    
    void SetChannel(int channel) {
        _userInfo.currChannel = channel;
    }

    /// <summary>
    /// Forgets the channel and blanks the mini chat bar.
    /// </summary>
    void ResetChannel() {
        _userInfo.currChannel = 0;
        ClearMiniChat();
    }
    
    /// <summary>
    /// Blanks the bar by sending an empty notice as SetText; returns false when no bar is attached.
    /// </summary>
    bool ClearMiniChat() {
        if (MiniChatHandler != null) {
            NoticeChatItem nci = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, string.Empty);
            MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.SetText, nci);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds a join item to the list and dialog, except after a reconnect. The channel is padded to
    /// four digits, and an English fallback such as "Connected to channel 0042" is used when the
    /// lookup returns its own key.
    /// </summary>
    void SetWelcomeMessage() {
        if (!IsStatOn(STAT_RECONNECT)) {
            JoinChatItem ji = new JoinChatItem();
            ji.Type = ChatItem.ChatItemType.JoinChatItem;
            string channelText = string.Format("{0:D4}", _userInfo.currChannel);

            ChatMember me = new ChatMember();
            me.SetData(_userInfo.userName, _memberRoleUser, _userInfo.userId.ToString());
            string welMsg = StringTable.Get("str.chat.msg.channel.welcome.2").Equals("str.chat.msg.channel.welcome.2") ? string.Format("Connected to channel {0}", channelText ) : string.Format(StringTable.Get("str.chat.msg.channel.welcome.2"), channelText);
            ji.SetData(_userInfo.userId.ToString(), me, welMsg, channelText);
            _chatList.Add(ji);
            if (ChatDlgHandler != null) {
                ChatDlgHandler(DialogChat.ChatDlgMassageHandlerType.SetMessage, ji);
            }
        }
    }
    
    /// <summary>
    /// Adds a local notice only; nothing is sent to the server. A table result equal to the key is
    /// treated as missing, and the English text is used instead.
    /// </summary>
    public void ShowUserIgnoredMessage(string name, bool ignored) {

        string msg = string.Empty;
        if (ignored) {
            msg = StringTable.Get("str.msg.ignored").Equals("str.msg.ignored") ? string.Format("Ignored [{0}]", name) : string.Format(StringTable.Get("str.msg.ignored"), name);
        }
        else {
            msg = StringTable.Get("str.msg.unignored").Equals("str.msg.unignored") ? string.Format("Unignored [{0}]", name) : string.Format(StringTable.Get("str.msg.unignored"), name);
        }
        NoticeChatItem ni = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, msg);
        _chatList.Add(ni);
        
        if (ChatDlgHandler != null) {
            ChatDlgHandler(DialogChat.ChatDlgMassageHandlerType.SetMessage, ni);
        }
    }
    
    /// <summary>
    /// Adds a local notice to the list and dialog only; nothing is sent.
    /// </summary>
    public void ShowBlockChatBySameMessage() {
        string msg = StringTable.Get("str.msg.chat.block.1").Equals("str.msg.chat.block.1") ? "You sent same messages more than 3 times. Chat room is now blocked for 30 sec." : StringTable.Get("str.msg.chat.block.1");
        
        NoticeChatItem ni = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, msg);
        _chatList.Add(ni);
        
        if (ChatDlgHandler != null) {
            ChatDlgHandler(DialogChat.ChatDlgMassageHandlerType.SetMessage, ni);
        }
    }
    
    /// <summary>
    /// Local notice only; the localized text is used as it stands, without formatting.
    /// </summary>
    public void ShowBlockChatByFrequentMessage() {
        string msg = StringTable.Get("str.msg.chat.block.2").Equals("str.msg.chat.block.2")? "You can't send too much message in short time. Chat room is available in {0}." : StringTable.Get("str.msg.chat.block.2");
        
        NoticeChatItem ni = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, msg);
        _chatList.Add(ni);
        
        if (ChatDlgHandler != null) {
            ChatDlgHandler(DialogChat.ChatDlgMassageHandlerType.SetMessage, ni);
        }
    }
    
    /// <summary>
    /// Inserts remainingSec into the localized or fallback text; for example, 12 gives "Chat room
    /// is available in 12".
    /// </summary>
    public void ShowChatBlockedMessage(int remainingSec) {
        string msg = string.Empty;
        msg = StringTable.Get("str.msg.blocked").Equals("str.msg.blocked") ? string.Format("Chat room is available in {0}", remainingSec ) : string.Format(StringTable.Get("str.msg.blocked"), remainingSec);
        
        NoticeChatItem ni = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, msg);
        _chatList.Add(ni);
        if (ChatDlgHandler != null) {
            ChatDlgHandler(DialogChat.ChatDlgMassageHandlerType.SetMessage, ni);
        }
    }
    #endregion  // Private Method
    
    #region Status Check 
    /// <summary>
    /// Clears the low 16 bits, which hold every flag defined above, and keeps the upper bits. For
    /// example, 0x00011104 becomes 0x00010000.
    /// </summary>
    public void ResetStat()  {
        _status &= 0xFFFF0000;
    }
    
    /// <summary>
    /// Sets the given bits; several flags can be OR-ed into one call.
    /// </summary>
    public void AddStat(uint add) {
        _status |= add;
    }
    
    /// <summary>
    /// Clears only the given bits and leaves all others unchanged.
    /// </summary>
    public void RemoveStat(uint del) {
        _status &= ~del;
    }

    /// <summary>
    /// True if any of the given bits is set, so IsStatOn(STAT_AUTOJOIN | STAT_JOINING) is true when
    /// either one is on.
    /// </summary>
    public bool IsStatOn(uint checkStat) {
        return ((_status & checkStat) != 0) ?  true: false;
    }
    #endregion
}
}
