// The game's own protocol types that the first commit uses but does not define. Field names and
// types come from the code that fills and reads them (the server proxies and the UI); the wire
// order is the order in which the handlers read them (see the comments on each type).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DiceClient
{
    /// <summary>
    /// Strings of the Attach/Detach messages travel as a UInt16 byte count followed by UTF-8
    /// bytes, the same form the hand-built diamond purchase request and the broadcast use.
    /// </summary>
    internal static class ProtocolText
    {
        public static void Push(ref Packet packet, string text)
        {
            packet.Push(text, Encoding.UTF8);
        }

        public static string Read(BinaryReader br)
        {
            ushort length = br.ReadUInt16();
            if (length == 0)
                return string.Empty;
            return Encoding.UTF8.GetString(br.ReadBytes(length));
        }
    }

    #region Login server

    /// <summary>
    /// QQ blue VIP block: four flags of one byte each and the level. 6 bytes on the wire.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sBlueVipInfo
    {
        public sbyte isBlueVip;
        public sbyte isBlueSuperVip;
        public sbyte isBlueExpandVip;
        public sbyte isBlueYearVip;
        public short blueVipLevel;
    }

    /// <summary>
    /// MSG_LS_VERSION_VERIFY request: i16 platform, i32 channel, string version.
    /// </summary>
    public struct sReqLSVersionVerify
    {
        public short platform;
        public int channel;
        public string version;

        public void Attach(ref Packet packet)
        {
            packet.Push(platform);
            packet.Push(channel);
            ProtocolText.Push(ref packet, version);
        }

        public void Detach(BinaryReader br)
        {
            platform = br.ReadInt16();
            channel = br.ReadInt32();
            version = ProtocolText.Read(br);
        }
    }

    /// <summary>
    /// MSG_LS_VERSION_VERIFY reply: u16 errorCode, string url, string version. The url and the
    /// version are always sent; they matter only when errorCode is not 0 (update needed).
    /// </summary>
    public struct sResLSVersionVerify
    {
        public ushort errorCode;
        public string url;
        public string version;

        public void Attach(ref Packet packet)
        {
            packet.Push(errorCode);
            ProtocolText.Push(ref packet, url);
            ProtocolText.Push(ref packet, version);
        }

        public void Detach(BinaryReader br)
        {
            errorCode = br.ReadUInt16();
            url = ProtocolText.Read(br);
            version = ProtocolText.Read(br);
        }
    }

    /// <summary>
    /// The QuickSDK login block of the login request: token, channel type and product code.
    /// </summary>
    public struct sQuickLoginInfo
    {
        public string loginToken;
        public int channelType;
        public string productCode;
    }

    /// <summary>
    /// MSG_LS_AUTH request. Wire order: i8 protocolVer_major, i8 protocolVer_minor, string pID,
    /// i32 uID, i16 publisherType, i16 marketType, string qqPID, i16 platform, sBlueVipInfo
    /// (6 bytes), then quickInfo: string loginToken, i32 channelType, string productCode.
    /// </summary>
    public struct sReqLSAuth
    {
        public sbyte protocolVer_major;
        public sbyte protocolVer_minor;
        public string pID;
        public int uID;
        public short publisherType;
        public short marketType;
        public string qqPID;
        public short platform;
        public sBlueVipInfo bluevipInfo;
        public sQuickLoginInfo quickInfo;

        public void Attach(ref Packet packet)
        {
            packet.Push(protocolVer_major);
            packet.Push(protocolVer_minor);
            ProtocolText.Push(ref packet, pID);
            packet.Push(uID);
            packet.Push(publisherType);
            packet.Push(marketType);
            ProtocolText.Push(ref packet, qqPID);
            packet.Push(platform);
            packet.Push(bluevipInfo.isBlueVip);
            packet.Push(bluevipInfo.isBlueSuperVip);
            packet.Push(bluevipInfo.isBlueExpandVip);
            packet.Push(bluevipInfo.isBlueYearVip);
            packet.Push(bluevipInfo.blueVipLevel);
            ProtocolText.Push(ref packet, quickInfo.loginToken);
            packet.Push(quickInfo.channelType);
            ProtocolText.Push(ref packet, quickInfo.productCode);
        }

        public void Detach(BinaryReader br)
        {
            protocolVer_major = br.ReadSByte();
            protocolVer_minor = br.ReadSByte();
            pID = ProtocolText.Read(br);
            uID = br.ReadInt32();
            publisherType = br.ReadInt16();
            marketType = br.ReadInt16();
            qqPID = ProtocolText.Read(br);
            platform = br.ReadInt16();
            bluevipInfo.isBlueVip = br.ReadSByte();
            bluevipInfo.isBlueSuperVip = br.ReadSByte();
            bluevipInfo.isBlueExpandVip = br.ReadSByte();
            bluevipInfo.isBlueYearVip = br.ReadSByte();
            bluevipInfo.blueVipLevel = br.ReadInt16();
            quickInfo.loginToken = ProtocolText.Read(br);
            quickInfo.channelType = br.ReadInt32();
            quickInfo.productCode = ProtocolText.Read(br);
        }
    }

    /// <summary>
    /// MSG_LS_AUTH reply: u16 errorCode; when it is 0: i32 uID, sServerConnectInfo worldSCI
    /// (46 bytes), i32 serverDate, bool isCreateRole. LoginServerProxy.OnLSAuth reads it field
    /// by field; Attach writes the same bytes.
    /// </summary>
    public struct sResLSAuth
    {
        public ushort errorCode;
        public int uID;
        public sServerConnectInfo worldSCI;
        public int serverDate;
        public bool isCreateRole;

        public void Attach(ref Packet packet)
        {
            packet.Push(errorCode);
            if (errorCode != 0)
                return;

            packet.Push(uID);
            byte[] sci = Helper.StructureToPtr(worldSCI);
            packet.Push(sci, sci.Length);
            packet.Push(serverDate);
            packet.Push(isCreateRole);
        }
    }

    #endregion Login server

    #region World server: auth, character and dice

    /// <summary>
    /// MSG_WS_AUTH request, the same shape as sReqBSAuth (10 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sReqWSAuth
    {
        public sbyte protocolVer_major;
        public sbyte protocolVer_minor;
        public int uID;
        /// <summary>
        /// The key the login server handed out with the world server address.
        /// </summary>
        public int loginServerKey;
    }

    /// <summary>
    /// MSG_WS_AUTH reply: u16 errorCode; when it is 0: i32 serverDate, i8 bBS (1 = a battle is
    /// still running) and, only when bBS is 1, the battle server's sServerConnectInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sResWSAuth
    {
        public ushort errorCode;
        public int serverDate;
        [MarshalAs(UnmanagedType.I1)]
        public bool bBS;
        public sServerConnectInfo battleSCI;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ReqCharacterCreate
    {
        public int characterID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ResCharacterCreate
    {
        public ushort errorCode;

        public ReqCharacterCreate req;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ReqDiceCreate
    {
        public int diceID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ResDiceCreate
    {
        public ushort errorCode;

        public ReqDiceCreate req;
    }

    #endregion World server: auth, character and dice

    #region World server: other user, achievements, ranking

    /// <summary>
    /// Another player's profile (MSG_WS_USERINFO_OTHER). LobbyServerProxy.OnUserInfoOther reads
    /// it field by field: i32 uID, char[65] UTF-8 userName, u16 lv, i64 gold, i64 money,
    /// i64 moneyMax, i32 winCnt, 4 x {i32 ID, u16 level} characters, {i32 ID, u16 level} dice,
    /// i32 stand ID, sBlueVipInfo, i16 cardCnt. Attach writes the same bytes.
    /// </summary>
    public class sUserInfo_Other
    {
        public int uID;
        public string userName;
        public ushort lv;
        public long gold;
        public long money;
        public long moneyMax;
        public int winCnt;
        public UserInfo.sCharacterInfo[] CIs;
        public UserInfo.sDiceInfo DI;
        public UserInfo.sStandInfo SI;
        public sBlueVipInfo blueVip;
        public short cardCnt;

        public void Attach(ref Packet packet)
        {
            packet.Push(uID);
            byte[] name = new byte[65];
            byte[] text = Encoding.UTF8.GetBytes(userName ?? string.Empty);
            // The last byte stays 0 so the name always ends with a NUL.
            Buffer.BlockCopy(text, 0, name, 0, Math.Min(text.Length, 64));
            packet.Push(name, name.Length);
            packet.Push((short)lv);
            packet.Push(gold);
            packet.Push(money);
            packet.Push(moneyMax);
            packet.Push(winCnt);
            for (int i = 0; i < 4; ++i)
            {
                bool has = CIs != null && i < CIs.Length && CIs[i] != null;
                packet.Push(has ? CIs[i].ID : 0);
                packet.Push((short)(has ? CIs[i].level : 0));
            }
            packet.Push(DI != null ? DI.ID : 0);
            packet.Push((short)(DI != null ? DI.level : 0));
            packet.Push(SI != null ? SI.ID : 0);
            byte[] vip = Helper.StructureToPtr(blueVip);
            packet.Push(vip, vip.Length);
            packet.Push(cardCnt);
        }
    }

    /// <summary>
    /// One achievement group's progress (MSG_WS_ACHIEVEMENT_LIST, first list), read with
    /// Helper.ReadStruct: i16 agroup, i32 acount. 6 bytes. The client stores it and reads no
    /// field of it; the progress shown comes from the player's own data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class sAchievementInfo
    {
        public short agroup;
        public int acount;
    }

    /// <summary>
    /// The last step claimed in an achievement group (MSG_WS_ACHIEVEMENT_LIST, second list), read
    /// with Helper.ReadStruct: i16 agroup, i8 astep. 3 bytes. A class, so a group with no record
    /// is found as null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class sAchievementDoneInfo
    {
        public short agroup;
        public sbyte astep;
    }

    /// <summary>
    /// MSG_RS_RANKING_USERMONEY reply: u16 errorCode, echo of the request; when errorCode is 0:
    /// u8 bEnd, u16 ri_cnt, ri_cnt x UserInfo.sRankingUserInfo, i32 createDate.
    /// </summary>
    public class ResRankingUserMoney
    {
        public ushort errorCode;
        public ReqRankingUserMoney req;
        public bool bEnd;
        public ushort ri_cnt;
        public UserInfo.sRankingUserInfo[] RIs;
        public int createDate;
    }

    #endregion World server: other user, achievements, ranking

    #region World server: mail

    /// <summary>
    /// One attachment of a mail: i8 itemType (eMailItemType), i32 itemID, i32 itemCnt. 9 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sMailItem
    {
        public sbyte itemType;
        public int itemID;
        public int itemCnt;

        /// <summary>
        /// Empties the slot once its item has been taken.
        /// </summary>
        public void Reset()
        {
            itemType = (sbyte)eMailItemType.None;
            itemID = 0;
            itemCnt = 0;
        }

        public bool IsEmpty()
        {
            return itemType == (sbyte)eMailItemType.None || itemCnt <= 0;
        }
    }

    /// <summary>
    /// One mail of MSG_WS_MAIL_LIST. Wire order: i64 idx, string sendTitle, string sendMsg
    /// (each a UInt16 byte count and UTF-8 bytes), i32 recvDate, i32 validDate (seconds, as
    /// Helper.GetDateTime reads them), u8 state (eMailState bits: 1 read, 2 items taken, 4 lock),
    /// then MAX_ITEM x sMailItem (a slot with itemType None is empty).
    /// </summary>
    public class sMailInfo : IComparable
    {
        /// <summary>
        /// Attachment slots per mail; the mail row shows one gift item per slot.
        /// </summary>
        public const int MAX_ITEM = 5;

        public long idx;
        public string sendTitle;
        public string sendMsg;
        public int recvDate;
        public int validDate;
        public byte state;
        public sMailItem[] mailItems;

        public sMailInfo()
        {
            sendTitle = string.Empty;
            sendMsg = string.Empty;
            mailItems = new sMailItem[MAX_ITEM];
        }

        public sMailInfo(BinaryReader br)
        {
            idx = br.ReadInt64();
            sendTitle = ProtocolText.Read(br);
            sendMsg = ProtocolText.Read(br);
            recvDate = br.ReadInt32();
            validDate = br.ReadInt32();
            state = br.ReadByte();
            mailItems = new sMailItem[MAX_ITEM];
            for (int i = 0; i < mailItems.Length; i++)
            {
                mailItems[i].itemType = br.ReadSByte();
                mailItems[i].itemID = br.ReadInt32();
                mailItems[i].itemCnt = br.ReadInt32();
            }
        }

        public void Attach(ref Packet packet)
        {
            packet.Push(idx);
            ProtocolText.Push(ref packet, sendTitle);
            ProtocolText.Push(ref packet, sendMsg);
            packet.Push(recvDate);
            packet.Push(validDate);
            packet.Push(state);
            for (int i = 0; i < MAX_ITEM; i++)
            {
                sMailItem item = (mailItems != null && i < mailItems.Length) ? mailItems[i] : new sMailItem();
                packet.Push(item.itemType);
                packet.Push(item.itemID);
                packet.Push(item.itemCnt);
            }
        }

        /// <summary>
        /// Not read yet (state bit 1 clear).
        /// </summary>
        public bool IsReadable()
        {
            return (state & (byte)eMailState.Read) == 0;
        }

        /// <summary>
        /// Has at least one attachment left to take (items not taken, and a slot not empty).
        /// </summary>
        public bool isTakableItem()
        {
            if ((state & (byte)eMailState.ItemTake) != 0 || mailItems == null)
                return false;

            for (int i = 0; i < mailItems.Length; i++)
            {
                if (!mailItems[i].IsEmpty())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Newest first: by received date, then by index, both descending.
        /// </summary>
        public int CompareTo(object obj)
        {
            sMailInfo other = obj as sMailInfo;
            if (other == null)
                return -1;

            int result = other.recvDate.CompareTo(recvDate);
            if (result != 0)
                return result;
            return other.idx.CompareTo(idx);
        }
    }

    #endregion World server: mail
}
