/*
 * Models chat members and chat messages as plain data holders. ChatData carries an optional
 * JSONObject payload that every other type inherits. ChatMember adds a name, grade and ID, which
 * only its SetData fills. ChatItem is the base of all messages and holds a type tag, sender ID,
 * sender name and text, each defaulting to an empty string. Each subclass adds the fields for its
 * kind: a nickname value for user and system lines, a member and room for joins, a channel number
 * for channel messages. The Type tag tells a reader which subclass fields are meaningful.
 */
using UnityEngine;
using System;

namespace Clover
{
    public class ChatData
    {
        /// <summary>
        /// The raw JSON payload; it stays null when the parameterless constructor is used and Data
        /// is never assigned.
        /// </summary>
        protected JSONObject data;

        public ChatData(JSONObject json)
        {
            data = json;
        }

        public ChatData()
        {

        }

        public JSONObject Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }

    public class ChatMember : ChatData
    {
        private string mName;
        private uint mGrade;
        private string mID;

        public ChatMember() 
        {

        }

        public ChatMember(JSONObject json)
        {
            data = json;
        }

        /// <summary>
        /// Takes over the payload of another ChatData; name, grade and ID stay at null or zero
        /// until SetData runs.
        /// </summary>
        public ChatMember(ChatData cd)
        {
            data = cd.Data;
        }

        public string Name
        {
            get
            {
                return mName;
            }
        }

        public uint Grade
        {
            get
            {
                return mGrade;
            }
        }

        public string ID
        {
            get
            {
                return mID;
            }
        }

        /// <summary>
        /// None of the constructors set name, grade or ID, so this is the only way to fill them.
        /// </summary>
        public void SetData(string name, uint grade, string id)
        {
            mName = name;
            mGrade = grade;
            mID = id;
        }
    }

    public class ChatItem : ChatData
    {
        /// <summary>
        /// Without an assignment this holds None, because None is the enum's first member with
        /// value 0; every parameterless constructor in this file leaves it that way.
        /// </summary>
        protected ChatItemType mType;
        public enum ChatItemType
        {
            None,
            UserChatItem,
            NoticeChatItem,
            SystemChatItem,
            JoinChatItem,
            ChannelChatItem
        }

        /// <summary>
        /// The empty-string defaults keep UserName, UserID and Msg from returning null on a fresh
        /// item, unless a constructor or SetData is passed null.
        /// </summary>
        protected string mUserName = string.Empty;
        protected string mUserID = string.Empty;
        protected string mMsg = string.Empty;

        public ChatItem()
        {

        }

        public ChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        public ChatItemType Type 
        {
            get 
            {
                return mType;
            }
            set 
            {
                mType = value; 
            }
        }

        public virtual string UserName
        {
            get
            {
                return mUserName;
            }
        }

        public string UserID
        {
            get
            {
                return mUserID;
            }
        }

        public string Msg
        {
            get
            {
                return mMsg;
            }
        }
    }

    public class UserChatItem : ChatItem
    {
        private int mUserGrade;

        protected uint nickname;

        public UserChatItem()
        {

        }

        public UserChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        /// <summary>
        /// Only this constructor tags the item as UserChatItem by itself and stores the nickname
        /// value; the other constructors leave nickname at 0.
        /// </summary>
        public UserChatItem(string id, string name, string msg, uint nick)
        {
            mUserID = id;
            mUserName = name;
            mMsg = msg;            
            mType = ChatItemType.UserChatItem;
            nickname = nick;
        }

        /// <summary>
        /// Replaces ID, name and text but leaves Type, Nickname and UserGrade unchanged.
        /// </summary>
        public void SetData(string id, string name, string msg)
        {
            mUserID = id;
            mUserName = name;
            mMsg = msg;
        }

        public int UserGrade
        {
            get
            {
                return mUserGrade;
            }

            set
            {
                mUserGrade = value;
            }
        }

        public uint Nickname
        {
            get
            {
                return nickname;
            }
        }
    }

    public class SystemChatItem : ChatItem
    {
        protected uint nickname;
        public SystemChatItem()
        {

        }

        public SystemChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        /// <summary>
        /// Tags the item as SystemChatItem and stores the nickname value; the other constructors
        /// leave Type to the caller and nickname at 0.
        /// </summary>
        public SystemChatItem(string msg, uint nick)
        {
            mMsg = msg;
            mType = ChatItemType.SystemChatItem;
            nickname = nick;
        }

        /// <summary>
        /// Changes only the text; Type and Nickname keep their earlier values.
        /// </summary>
        public void SetData(string msg)
        {
            mMsg = msg;
        }
        public uint Nickname
        {
            get
            {
                return nickname;
            }
        }
    }

    public class NoticeChatItem : ChatItem
    {
        public NoticeChatItem()
        {

        }

        public NoticeChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        /// <summary>
        /// Changes only the text, so a notice built with the parameterless constructor still
        /// reports None until Type is set.
        /// </summary>
        public void SetData(string msg)
        {
            mMsg = msg;
        }
    }

    public class JoinChatItem : ChatItem
    {
        private ChatMember mChatMember;
        private string mRoom;

        public JoinChatItem()
        {

        }

        public JoinChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        public ChatMember ChatMember
        {
            get
            {
                return mChatMember;
            }
        }

        public string Room
        {
            get
            {
                return mRoom;
            }
        }

        /// <summary>
        /// Only the sender ID is stored in the base fields, so the inherited UserName stays empty;
        /// the member's name is read through ChatMember.Name instead.
        /// </summary>
        public void SetData(string id, ChatMember cm, string msg, string room)
        {
            mUserID = id;
            mChatMember = cm;
            mMsg = msg;
            mRoom = room;
        }
    }

    public class ChannelChatItem : ChatItem
    {
        private int mChannel;

        public ChannelChatItem()
        {

        }

        public ChannelChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        public int Channel
        {
            get
            {
                return mChannel;
            }
        }

        /// <summary>
        /// Sets text and channel together but not Type, which must be assigned separately when the
        /// parameterless constructor was used.
        /// </summary>
        public void SetData(string msg, int channel)
        {
            mMsg = msg;
            mChannel = channel;
        }
    }
}
