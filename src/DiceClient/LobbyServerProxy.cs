/*
 * Speaks the lobby server's binary protocol for the client. Each public Req method packs a UInt16
 * message ID and, where there is one, a marshalled request struct into a Packet and sends it.
 * OnRecieve reads the 4-byte header of each incoming packet and dispatches on the message ID to
 * the matching On handler, which reads the rest of the body from the same BinaryReader. A typical
 * handler turns ShowProgess off, checks the error code, applies the result to GameMgr's MyInfo and
 * raises an Events notification, or else shows a network error popup. Replies that need follow-up
 * requests run as coroutines on AppMgr and poll flag fields that other handlers set:
 * mIsResMailList, mIsEndMailList, mIsResDeleteMailList, mResDeckCharaSetCount and bReqCharaDice.
 * Log-in runs ReqWSAuth, then ReqUserInfo, whose coroutine loads every mail page, deletes expired
 * mail, fills empty deck slots and auto-creates characters and dice before it picks the next
 * scene.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using System.IO;
using System.Linq;
using System.Text;

using static DiceTable;


namespace DiceClient
{
    /// <summary>
    /// Send, Close and lockRecieve come from ServerProxy; every request below builds its packet the
    /// same way and hands the bytes to Send.
    /// </summary>
    public class LobbyServerProxy : ServerProxy
    {
        /// <summary>
        /// When true, OnRecieve returns false at once and reads nothing, so every later lobby
        /// packet is dropped. NetError sets it after an error popup, and no code in this class sets
        /// it back to false after the constructor.
        /// </summary>
        public bool Wait { get; set; }

        // Protocol Variable
        private CallAfterResponse callBackReturn;
        private CallAfterResponse callBackRespones;
        private CallAfterResponse callBackError;
        /// <summary>
        /// Queues of character and dice indexes still to be created from owned pieces, shared by
        /// log-in and every reward handler. Each user clears both before refilling them
        /// (IEOnUserInfo scans the materials, the others pass them to AddMaterialInfo), and
        /// ReqUnregCharaDice drains them from the front.
        /// </summary>
        private List<int> lReqCreateChara = new List<int>();
        private List<int> lReqCreateDice = new List<int>();
        /// <summary>
        /// Body length and message ID from the header of the packet being handled. OnRelayRecieve
        /// takes the 4 header bytes off packetSize, OnRecieve stores it as read, and
        /// IEOnUserTutorialStep reads that many bytes as its response.
        /// </summary>
        private ushort packetSize;
        private eNetMessageID protocol;
        /// <summary>
        /// True while a log-in found the player still in a battle. OnWSAuth sets it and calls
        /// ReqUserInfo(false) so it survives, and IEOnUserInfo then reconnects to the battle server
        /// instead of opening a scene. ReqWSAuth and ReqUserInfo(true) clear it.
        /// </summary>
        private bool mIsReEnterBS;
        /// <summary>
        /// Number of ReqDeckSetCharacter calls made by the log-in deck check whose replies have not
        /// arrived yet; IEOnUserInfo waits for it to return to 0.
        /// </summary>
        private int mResDeckCharaSetCount;

        public LobbyServerProxy()
        {
            Wait = false;
        }

        /// <summary>
        /// Handles packets that arrive on the relay path. Only MSG_PONG is acted on; any other
        /// message ID is read from the header and then ignored.
        /// </summary>
        protected override void OnRelayRecieve(byte[] packet)
        {
            MemoryStream ms = new MemoryStream(packet);
            BinaryReader br = new BinaryReader(ms);

            // The header is two UInt16 values, read by BinaryReader as little-endian: the packet
            // size first, then the message ID.
            packetSize = br.ReadUInt16();           // size
            protocol = (eNetMessageID)br.ReadUInt16();

            // Taking off the 4 bytes of the two header fields leaves the length of what follows
            // the header; for example a size of 12 leaves 8 bytes of body.
            packetSize -= 4;
            switch (protocol)
            {
                case eNetMessageID.MSG_PONG:
                    ResPong();
                    break;
            }

            // The reader is closed before the stream it wraps. ResPong reads nothing from the
            // reader, so both can be closed right after the switch.
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Entry point for lobby server packets. It returns false only when Wait is set, leaving
        /// the packet unread; otherwise it returns true, whether or not the message ID has a case
        /// below.
        /// </summary>
        public override bool OnRecieve(byte[] packet)
        {
            if (Wait) return false;

            bool result = true;

            MemoryStream ms = new MemoryStream(packet);
            BinaryReader br = new BinaryReader(ms);

            // packetSize is stored here as read, without taking off the 4 header bytes as
            // OnRelayRecieve does.
            packetSize = br.ReadUInt16();           // size
            protocol = (eNetMessageID)br.ReadUInt16();

            // Each case hands the reader, now positioned just after the header, to one handler,
            // which must read the body fields in the order the server wrote them. A message ID
            // with no case is skipped without reading its body.
            switch (protocol)
            {
                #region INGAME
                case eNetMessageID.MSG_WS_BATTLE_ENTER:
                    OnWSBattleEnter(br);
                    break;
                case eNetMessageID.MSG_WS_ON_BATTLE_START:
                    OnWSBattleStart(br);
                    break;
                case eNetMessageID.MSG_WS_BATTLE_EXIT:
                    OnWSBattleExit(br);
                    break;
                #endregion INGAME

                #region USER
                case eNetMessageID.MSG_WS_USERINFO:
                    OnUserInfo(br);
                    break;
                case eNetMessageID.MSG_WS_CHARACTER_LVUP:
                    OnCharacterLvUp(br);
                    break;
                case eNetMessageID.MSG_WS_CHARACTER_CREATE:
                    OnCharacterCreate(br);
                    break;
                case eNetMessageID.MSG_WS_DICE_LVUP:
                    OnDiceLvUp(br);
                    break;
                case eNetMessageID.MSG_WS_DICE_CREATE:
                    OnDiceCreate(br);
                    break;
                #endregion USER

                #region SHOP
                case eNetMessageID.MSG_WS_SHOP_ITEM_LIST:
                    OnShopItemList(br);
                    break;
                
                case eNetMessageID.MSG_WS_SHOP_ITEM_REFRESH:
                    OnShopItemRefresh(br);
                    break;
                
                case eNetMessageID.MSG_WS_SHOP_ITEM_BUY:
                    OnShopItemBuy(br);
                    break;
                
                case eNetMessageID.MSG_WS_SHOP_BOX_BUY:
                    OnShopBoxBuy(br);
                    break;

                case eNetMessageID.MSG_WS_SHOP_DIA_BUY:
                    OnShopDiaBuy(br);
                    break;

                case eNetMessageID.MSG_WS_SHOP_GOLD_BUY:
                    OnShopGoldBuy(br);
                    break;
                #endregion SHOP

                #region MAIL
                case eNetMessageID.MSG_WS_MAIL_LIST:
                    OnMailList(br);
                    break;
                case eNetMessageID.MSG_WS_MAIL_READ:
                    OnMailRead(br);
                    break;
                case eNetMessageID.MSG_WS_MAIL_ITEMTAKE:
                    OnMailItemTake(br);
                    break;
                case eNetMessageID.MSG_WS_MAIL_DELETE:
                    OnMailDelete(br);
                    break;
                case eNetMessageID.MSG_WS_ON_MAIL_NEW:
                    OnMailNew(br);
                    break;
                #endregion MAIL
                
                case eNetMessageID.MSG_WS_USER_LVUP:
                    OnUserLvUp(br);
                    break;
                case eNetMessageID.MSG_WS_USER_NAME_SET:
                    OnUserNameSet(br);
                    break;
                case eNetMessageID.MSG_WS_USINGDECK_SET:
                    OnUsingDeckSet(br);
                    break;
                case eNetMessageID.MSG_WS_USERINFO_OTHER:
                    OnUserInfoOther(br);
                    break;

                case eNetMessageID.MSG_WS_BLUE_VIP_UPDATE:
                    OnBlueVipUpdate(br);
                    break;
                case eNetMessageID.MSG_WS_BLUE_VIP_REDEEM_REWARD:
                    OnBlueVipRewardRedeem(br);
                    break;

                case eNetMessageID.MSG_WS_QQHALL_REDEEM_NEW:
                    OnQQHallRedeemNew(br);
                    break;
                case eNetMessageID.MSG_WS_QQHALL_REDEEM_LEVEL:
                    OnQQHallRedeemLevel(br);
                    break;
                case eNetMessageID.MSG_WS_QQHALL_REDEEM_DAILY:
                    OnQQHallRedeemDaily(br);
                    break;

                case eNetMessageID.MSG_WS_USER_TUTORIAL_STEP:
                    OnUserTutorialStep(br);
                    break;

                case eNetMessageID.MSG_WS_USER_NAME_RECOMMNAD:
                    OnUserNameRecommand(br);
                    break;
                case eNetMessageID.MSG_WS_USER_CHANNEL_NOTICE:
                    OnUserChannelNotice(br);
                    break;

                #region TIMEBOX
                case eNetMessageID.MSG_WS_TIMEBOX_UNLOCK:
                    OnTimeBoxUnlock(br);
                    break;
                case eNetMessageID.MSG_WS_TIMEBOX_OPEN:
                    OnTimeBoxOpen(br);
                    break;
                case eNetMessageID.MSG_WS_FREEBOX_OPEN:
                    OnFreeBoxOpen(br);
                    break;
                case eNetMessageID.MSG_WS_MISSIONBOX_OPEN:
                    OnMissionBoxOpen(br);
                    break;
                #endregion TIMEBOX
                case eNetMessageID.MSG_WS_DECK_SET_CHARACTER:
                    OnDeckSetCharacter(br);
                    break;
                case eNetMessageID.MSG_WS_DECK_SET_DICE:
                    OnDeckSetDice(br);
                    break;
                case eNetMessageID.MSG_WS_DECK_SET_STAND:
                    OnDeckSetStand(br);
                    break;
                #region ACHIEVEMENT
                case eNetMessageID.MSG_WS_ACHIEVEMENT_LIST:
                    OnAchievementList(br);
                    break;
                case eNetMessageID.MSG_WS_ACHIEVEMENT_DO:
                    OnAchievementDo(br);
                    break;
                #endregion ACHIEVEMENT

                #region MESSAGE
                case eNetMessageID.MSG_WS_ON_BROADCAST:
                    OnBroadcast(br);
                    break;
                #endregion MESSAGE

                case eNetMessageID.MSG_WS_ON_GOLD_BATTLE_TIMES:
                    OnGoldBattleTimes(br);
                    break;
                case eNetMessageID.MSG_WS_AUTH:
                    OnWSAuth(br);
                    break;
                case eNetMessageID.MSG_DUPLICATE_UID:           // 중복 로긴.
                    OnDuplicateUser(br);
                    break;
                case eNetMessageID.MSG_WS_STAND_BUY:
                    OnStandBuy(br);
                    break;
                case eNetMessageID.MSG_WS_BUY_SUCCESS:
                    OnDiaBuySuccess(br);
                    break;

                case eNetMessageID.MSG_RS_RANKING_USERMONEY:
                    OnRankingUserMoney(br);
                    break;
            }
            // The reader and stream are closed as soon as the handler returns. Handlers that start
            // a coroutine still parse in time, because Unity's StartCoroutine runs the body
            // straight away up to its first yield; any read placed after a yield would meet a
            // closed reader.
            br.Close();
            ms.Close();

            return result;
        }

        #region PACKET_SEND_AND_RECEIVE
        //
        // Keep connect method
        public void ReqPing()
        {
            // A ping is just the message ID with no body. MSG_PONG is handled only in
            // OnRelayRecieve, not in OnRecieve.
            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_PING);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void ResPong()
        {
            // The pong is only passed on to the app info display; nothing else is tracked here.
            MonoSingleton<UIMgr>.Instance.AppInfoDisplay.ResWSPong();
        }

        #region DUPLICATE_USER
        // 중복 로긴.
        public void OnDuplicateUser(BinaryReader br)
        {
            // 접속 끊기.
            if (MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy != null)
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.Close();
            if (MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy != null)
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.Close();

            // Both connections have been closed above, each only when ServerProxyMgr holds one, so
            // no further packets are handled while the popup is up. The localized message is shown
            // with ShowProgess off and EnableRootDisable(false), and OK runs
            // ServerProxyMgr.EnterTitleScene. Nothing is read from the packet body.
            string msg = NJGLocalization.Get("ui_disconnect_relogin");
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);
            MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
            MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Error, msg, ServerProxyMgr.EnterTitleScene, null);
        }
        #endregion DUPLICATE_USER

        #region WS_AUTH
        /// <summary>
        /// First lobby request after connecting. It clears mIsReEnterBS so only this reply can set
        /// it, and sends the protocol version from Constants, the UID from MyInfo and AppMgr's
        /// worldKey; OnWSAuth continues the log-in.
        /// </summary>
        public void ReqWSAuth()
        {
            mIsReEnterBS = false;

            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            sReqWSAuth v = new sReqWSAuth();

            v.protocolVer_major = Constants.PROTOCOL_VER_MAJOR;
            v.protocolVer_minor = Constants.PROTOCOL_VER_MINOR;

            v.uID = MonoSingleton<GameMgr>.Instance.MyInfo.UID;
            v.loginServerKey = MonoSingleton<AppMgr>.Instance.worldKey; 

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_AUTH);
            // Helper.StructureToPtr turns the request struct into the body bytes that follow the
            // message ID; the other requests in this class build their packets the same way.
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            this.Send(sPacket.Data);
        }

        /// <summary>
        /// Reply to ReqWSAuth. On success it reads the server date and a one-byte battle flag,
        /// where only the value 1 counts as true. A true flag means the player still has a battle:
        /// its server connect info is read and copied into AppMgr, and ReqUserInfo(false) keeps
        /// mIsReEnterBS set so IEOnUserInfo reconnects to it. Otherwise ReqUserInfo(true) starts a
        /// normal log-in.
        /// </summary>
        public void OnWSAuth(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            sResWSAuth resWSAuth = new sResWSAuth();
            resWSAuth.errorCode = Helper.ReadUShort(br);

            if (resWSAuth.errorCode == 0)
            {
                resWSAuth.serverDate = br.ReadInt32();
                resWSAuth.bBS = (br.ReadSByte() == 1) ? true : false;
                if (resWSAuth.bBS == true)
                {
                    mIsReEnterBS = true;
                    resWSAuth.battleSCI = Helper.ReadStruct<sServerConnectInfo>(br);
                    lockRecieve = true;
                    MonoSingleton<AppMgr>.Instance.battleAddr = resWSAuth.battleSCI.severIP;
                    MonoSingleton<AppMgr>.Instance.battlePort = resWSAuth.battleSCI.serverPort;
                    MonoSingleton<AppMgr>.Instance.battleKey = resWSAuth.battleSCI.serverKey;

                    ReqUserInfo(false);

                    return;
                }

                ReqUserInfo(true);
            }
            else
            {
                // Concatenating the enum gives its member name, or the plain number when
                // eNetErrorCode has no member for the code; OK on the popup returns to the title
                // scene.
                string msg = string.Empty + (eNetErrorCode)resWSAuth.errorCode;
                MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
                MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Error, msg, ServerProxyMgr.EnterTitleScene, null);
            }
        }
        #endregion WS_AUTH

        #region WS_BATTLE_ENTER

        /// <summary>
        /// Asks ServerProxyMgr to connect the Game proxy and, in the completion callback, sends
        /// ReqBSAuth over that connection. IEOnUserInfo calls it when log-in found an unfinished
        /// battle.
        /// </summary>
        private void EnterBattleServer()
        {
            // Connect BS.
            MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(ServerProxyMgr.eType.Game, delegate () {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqBSAuth();
            });
        }

        /// <summary>
        /// Sends the battle mode, player count and gold channel chosen by the caller. The reply
        /// carries no server address; OnWSBattleStart is the handler that stores one.
        /// </summary>
        public void ReqWSBattleEnter(sbyte mode, sbyte playerNum, sbyte channelGold)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            sReqWSBattleEnter v = new sReqWSBattleEnter();
            v.mode = mode;
            v.playerNum = playerNum;
            v.channelGold = channelGold;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_BATTLE_ENTER);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            this.Send(sPacket.Data);
        }

        public void OnWSBattleEnter(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            sResWSBattleEnter v = new sResWSBattleEnter();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<sReqWSBattleEnter>(br);

            // Success only raises the OnWSBattleEnter event. An error shows the network error
            // popup and returns to the title scene on OK, as log-in errors do.
            if (v.errorCode == 0)
            {
                Events.Invoke(EventEnum.OnWSBattleEnter);
                return;
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, ServerProxyMgr.EnterTitleScene);
            }
        }
        #endregion WS_BATTLE_ENTER

        #region WS_BATTLE_EXIT
        /// <summary>
        /// Body-less request; OnWSBattleExit handles the reply.
        /// </summary>
        public void ReqWSBattleExit()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_BATTLE_EXIT);
            sPacket.UpdateHeader();

            this.Send(sPacket.Data);
        }

        public void OnWSBattleExit(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            sResWSBattleExit v = new sResWSBattleExit();
            v.errorCode = Helper.ReadUShort(br);

            // Success raises OnWSBattleExit. Error code 801 matches neither branch, so it ends
            // quietly with no event and no popup; any other code shows the popup and returns to
            // the title scene on OK.
            if (v.errorCode == 0)
            {
                Events.Invoke(EventEnum.OnWSBattleExit);
            }
            else if (v.errorCode != 801)
            {
                MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, ServerProxyMgr.EnterTitleScene);
            }
        }
        #endregion WS_BATTLE_EXIT

        #region MSG_WS_ON_BATTLE_START
        /// <summary>
        /// No request in this class sends this message ID; the handler copies the battle server's
        /// address, port and key from the body into AppMgr and raises OnWSBattleStart. There is no
        /// error code to check.
        /// </summary>
        public void OnWSBattleStart(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);
            
            sOnWSBattleStart v = new sOnWSBattleStart();
            v.battleSCI = Helper.ReadStruct<sServerConnectInfo>(br);

            MonoSingleton<AppMgr>.Instance.battleAddr = v.battleSCI.severIP;
            MonoSingleton<AppMgr>.Instance.battlePort = v.battleSCI.serverPort;
            MonoSingleton<AppMgr>.Instance.battleKey = v.battleSCI.serverKey;

            Events.Invoke(EventEnum.OnWSBattleStart);
        }
        #endregion MSG_WS_ON_BATTLE_START

        #region WS_USERINFO
        /// <summary>
        /// Requests the full user record for MyInfo's UID. bReseteEnterBS is true for ordinary
        /// refreshes and clears mIsReEnterBS; OnWSAuth passes false so a pending battle reconnect
        /// is kept. bReqCharaDice is cleared so create replies count as outside an auto-create
        /// chain until IEOnUserInfo starts a new one.
        /// </summary>
        public void ReqUserInfo(bool bReseteEnterBS = true) 
        {
            if (bReseteEnterBS) mIsReEnterBS = false;
            bReqCharaDice = false;

            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet sPacket = new Packet();

            sPacket.Push((UInt16)eNetMessageID.MSG_WS_USERINFO);
            sPacket.Push(MonoSingleton<GameMgr>.Instance.MyInfo.UID);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// The reply is handled in a coroutine because log-in continues with further requests whose
        /// replies it has to wait for.
        /// </summary>
        public void OnUserInfo(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnUserInfo(br));
        }

        /// <summary>
        /// Parses the whole user record before its first yield, replaces MyInfo, then runs the
        /// log-in steps in order: achievement request, paged mail download, expired mail deletion
        /// in batches, deck slot filling, and last the scene choice with auto-create. Each step
        /// waits for its replies by polling fields once a frame, so OnRecieve has to keep
        /// dispatching the mail list, mail delete, deck set and create replies while it runs.
        /// </summary>
        private IEnumerator IEOnUserInfo(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);
            
            ResUserInfo resUserInfo = new ResUserInfo();
            // The error code is read as Int16 and cast. Any non-zero value shows its enum name and
            // returns to the title scene on OK, leaving MyInfo as it was.
            resUserInfo.errorCode = (ushort)br.ReadInt16();
            resUserInfo.content = new ResUserInfo_content();
            if (resUserInfo.errorCode != 0)
            {
                #region Error
                string str = ((eNetErrorCode)resUserInfo.errorCode).ToString();
                MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
                MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Error, str, ServerProxyMgr.EnterTitleScene);
                yield break;   
                #endregion Error
            }

            // sUserInfo arrives as a blob prefixed with its own byte length, so the reader moves
            // past exactly that many bytes before the arrays that follow.
            resUserInfo.content.stUserInfo_size = (ushort)br.ReadInt16();
            {
                #region UserInfo
                byte[] bytes = br.ReadBytes(resUserInfo.content.stUserInfo_size);
                resUserInfo.content.userInfo = Helper.PtrToStructure<sUserInfo>(bytes);

                // Six arrays follow, each a 2-byte count and then that many fixed-size records:
                // characters, dice, stands, inventory, decks and time boxes. Each record is read
                // with the marshalled size of its struct, so a change to a struct's layout shifts
                // every later field. A count of 0 gives an empty array.
                resUserInfo.content.CI_cnt = (ushort)br.ReadInt16();
                resUserInfo.content.CIs = new UserInfo.sCharacterInfo[resUserInfo.content.CI_cnt];
                for (int i = 0; i < resUserInfo.content.CIs.Length; i++)
                {
                    bytes = br.ReadBytes(Marshal.SizeOf(typeof(UserInfo.sCharacterInfo)));
                    resUserInfo.content.CIs[i] = Helper.PtrToStructure<UserInfo.sCharacterInfo>(bytes);
                }

                resUserInfo.content.DI_cnt = (ushort)br.ReadInt16();
                resUserInfo.content.DIs = new UserInfo.sDiceInfo[resUserInfo.content.DI_cnt];
                for (int i = 0; i < resUserInfo.content.DIs.Length; i++)
                {
                    bytes = br.ReadBytes(Marshal.SizeOf(typeof(UserInfo.sDiceInfo)));
                    resUserInfo.content.DIs[i] = Helper.PtrToStructure<UserInfo.sDiceInfo>(bytes);
                }

                resUserInfo.content.SI_cnt = (ushort)br.ReadInt16();
                resUserInfo.content.SIs = new UserInfo.sStandInfo[resUserInfo.content.SI_cnt];
                for (int i = 0; i < resUserInfo.content.SIs.Length; i++)
                {
                    bytes = br.ReadBytes(Marshal.SizeOf(typeof(UserInfo.sStandInfo)));
                    resUserInfo.content.SIs[i] = Helper.PtrToStructure<UserInfo.sStandInfo>(bytes);
                }

                resUserInfo.content.II_cnt = (ushort)br.ReadInt16();
                resUserInfo.content.IIs = new UserInfo.sInvenInfo[resUserInfo.content.II_cnt];
                for (int i = 0; i < resUserInfo.content.IIs.Length; i++)
                {
                    bytes = br.ReadBytes(Marshal.SizeOf(typeof(UserInfo.sInvenInfo)));
                    resUserInfo.content.IIs[i] = Helper.PtrToStructure<UserInfo.sInvenInfo>(bytes);
                }

                resUserInfo.content.DeI_cnt = (ushort)br.ReadInt16();
                resUserInfo.content.DelIs = new UserInfo.sDeckInfo[resUserInfo.content.DeI_cnt];
                for (int i = 0; i < resUserInfo.content.DelIs.Length; i++)
                {
                    bytes = br.ReadBytes(Marshal.SizeOf(typeof(UserInfo.sDeckInfo)));
                    resUserInfo.content.DelIs[i] = Helper.PtrToStructure<UserInfo.sDeckInfo>(bytes);
                }

                resUserInfo.content.TI_cnt = (ushort)br.ReadInt16();
                resUserInfo.content.TIs = new UserInfo.sTimeBoxInfo[resUserInfo.content.TI_cnt];
                for (int i = 0; i < resUserInfo.content.TIs.Length; i++)
                {
                    bytes = br.ReadBytes(Marshal.SizeOf(typeof(UserInfo.sTimeBoxInfo)));
                    resUserInfo.content.TIs[i] = Helper.PtrToStructure<UserInfo.sTimeBoxInfo>(bytes);
                }

                // The zone ID is the last field of the reply.
                resUserInfo.content.zoneID = (Int16)br.ReadInt16();
                #endregion UserInfo

                // Step1 : New User
                UserInfo mv = new UserInfo();
                // A fresh UserInfo takes the UID, PID, server date and standard time from the
                // current MyInfo and the world server content from this reply; SetMyInfo then puts
                // it in place of the old MyInfo.
                mv.SetLoginServerInfo(MonoSingleton<GameMgr>.Instance.MyInfo.UID,
                    MonoSingleton<GameMgr>.Instance.MyInfo.PID,
                    MonoSingleton<GameMgr>.Instance.MyInfo.ServerDate,
                    MonoSingleton<GameMgr>.Instance.MyInfo.standardTime);

                mv.SetWorldServerInfo(resUserInfo.content);
                MonoSingleton<GameMgr>.Instance.SetMyInfo(mv);

                #region QuickSDK
                // Only for the QUICKSDK publisher: the role is reported to that SDK with
                // createRole when AppMgr.bIsCreateRole is set and enterGame otherwise. Fields with
                // no game value are sent as "0" or empty strings.
                if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
                {
                    quicksdk.GameRoleInfo gameRoleInfo = new quicksdk.GameRoleInfo();
                    gameRoleInfo.gameRoleBalance = "0";
                    gameRoleInfo.gameRoleID = mv.PID;
                    gameRoleInfo.gameRoleLevel = mv.Level.ToString();
                    gameRoleInfo.gameRoleName = mv.Name.ToString();
                    gameRoleInfo.partyName = string.Empty;
                    gameRoleInfo.serverID = "0";
                    gameRoleInfo.serverName = "0";
                    gameRoleInfo.vipLevel = "0";
                    gameRoleInfo.roleCreateTime = Helper.GetDateTime(mv.ServerDate).ToString();

                    gameRoleInfo.gameRoleGender = string.Empty;
                    gameRoleInfo.gameRolePower = string.Empty;
                    gameRoleInfo.partyId = string.Empty;
                    gameRoleInfo.professionId = string.Empty;
                    gameRoleInfo.profession = string.Empty;
                    gameRoleInfo.partyRoleId = string.Empty;
                    gameRoleInfo.partyRoleName = string.Empty;
                    gameRoleInfo.friendlist = string.Empty;

                    if (MonoSingleton<AppMgr>.Instance.bIsCreateRole)
                    {
                        quicksdk.QuickSDK.getInstance().createRole(gameRoleInfo);
                    }
                    else
                    {
                        quicksdk.QuickSDK.getInstance().enterGame(gameRoleInfo);
                    }
                }
                #endregion QuickSDK

                // Auto Create
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();
                // Auto-create scan: every material with a positive count whose card type is
                // Character or Dice queues the index of the character or dice that piece belongs
                // to, when the player does not own it yet. Other card types are passed over. For
                // example, a held piece of a dice the player lacks puts that dice's index into
                // lReqCreateDice.
                for (int i = 0; i < mv.listMaterialInfo.Count; ++i)
                {
                    UserInfo.sInvenInfo info = MonoSingleton<GameMgr>.Instance.MyInfo.listMaterialInfo[i];
                    if (info.cnt <= 0) continue;

                    switch(MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(info.ID))
                    {
                        case GoodsType.Character:
                            CharacterTable.Base.Param charInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(info.ID);
                            if (MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter(charInfo.Index) == false)
                                lReqCreateChara.Add(charInfo.Index);
                            break;
                        case GoodsType.Dice:
                            DiceTable.Base.Param diceInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(info.ID);
                            if (MonoSingleton<GameMgr>.Instance.MyInfo.ContainDice(diceInfo.Index) == false)
                                lReqCreateDice.Add(diceInfo.Index);
                            break;
                    }
                }
                // The achievement list is requested without waiting; OnAchievementList fills
                // MyInfo whenever its reply comes back.
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqAchievementList();

                // Step2 : Mail List
                mReqAllMail = true;
                // With mReqAllMail on, OnMailList also collects expired mail into lDeleteMail,
                // which is emptied here so only mail from this download gets deleted.
                lDeleteMail.Clear();
                // The first page is requested with both bounds 0; each later page passes
                // mMinMailIdx, the lowest index of the page just received, as the upper bound.
                // Example: a full page holding indexes 437 to 500 leads to ReqMailList(0, 437).
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailList((long)0, (long)0);
                while (true)
                {
                    // Waits a frame at a time until OnMailList sets mIsResMailList, which it also
                    // does on errors, and clears the flag before the next request. mIsEndMailList,
                    // set by a short page or an error, ends the loop and is cleared for the next
                    // user of the same flags.
                    while (mIsResMailList == false)
                    {
                        yield return null;
                    }
                    mIsResMailList = false;

                    if (mIsEndMailList == true)
                    {
                        mIsEndMailList = false;
                        break;
                    }

                    MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailList((long)0, mMinMailIdx);
                }
                // Turned off so that mail lists requested later, such as by IEMailNew, do not
                // queue expired mail for deletion.
                mReqAllMail = false;
                {
                    #region Delete
                    // Expired mail is deleted in requests of 10 indexes. Example: 23 expired mails
                    // give three requests holding 10, 10 and 3 indexes, the last padded with seven
                    // -1 entries. Each request waits for OnMailDelete to set mIsResDeleteMailList
                    // before the next one is sent.
                    int maxSendMailCnt = 10;
                    long[] lDeleteMailArray = new long[maxSendMailCnt];
                    while (lDeleteMail.Count != 0)
                    {
                        for (int i = 0; i < lDeleteMailArray.Length; i++)
                        {
                            // Every slot is reset to -1 before refilling, so a shorter last batch
                            // does not resend indexes left over from the batch before it.
                            lDeleteMailArray[i] = -1;
                        }

                        for (int i = 0; i < maxSendMailCnt; i++)
                        {
                            if (lDeleteMail.Count == 0) break;

                            // Indexes are taken from the front of lDeleteMail, so they go out in
                            // the order OnMailList collected them.
                            lDeleteMailArray[i] = lDeleteMail[0];
                            lDeleteMail.RemoveAt(0);
                        }

                        MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailDelete(lDeleteMailArray);
                        while (mIsResDeleteMailList == false)
                        {
                            yield return null;
                        }
                        mIsResDeleteMailList = false;
                    }
                    #endregion Delete

                    // Step3 : Deck Check
                    int noEquipChara_1 = -1;
                    int noEquipChara_2 = -1;
                    // Finds characters the player owns that MyInfo.UseCharacter reports as unused.
                    // The first becomes noEquipChara_1, and each later one overwrites
                    // noEquipChara_2, so it ends as the last one found. Example: unused IDs 5, 8
                    // and 9 give 5 and 9.
                    for (int i = 0; i < MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Count; ++i)
                    {
                        UserInfo.sCharacterInfo charInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo[i];
                        if (MonoSingleton<GameMgr>.Instance.MyInfo.UseCharacter(charInfo.ID) == false)
                        {
                            if (noEquipChara_1 == -1) noEquipChara_1 = charInfo.ID;
                            else noEquipChara_2 = charInfo.ID;
                        }
                    }

                    // Slots 1 and 2 of the deck in use are filled when empty and a free character
                    // is there, and each request adds one to the counter. OnDeckSetCharacter
                    // subtracts one on each response, and this coroutine waits until the counter
                    // reaches 0.
                    mResDeckCharaSetCount = 0;
                    // Only slots 1 and 2 of the deck that GetDeck returns are checked, and a slot
                    // counts as empty when its ID is 0 or below. Slot 0 is never filled here.
                    UserInfo.sDeckInfo deck = MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck();
                    if (deck.characterIDs[1] <= 0 && noEquipChara_1 != -1)
                    {
                        mResDeckCharaSetCount++;
                        MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqDeckSetCharacter(deck.slot, 1, noEquipChara_1);
                    }
                    if (deck.characterIDs[2] <= 0 && noEquipChara_2 != -1)
                    {
                        mResDeckCharaSetCount++;
                        MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqDeckSetCharacter(deck.slot, 2, noEquipChara_2);
                    }
                    while (mResDeckCharaSetCount != 0)
                    {
                        yield return null;
                    }
                }

                // From here one destination is chosen: the battle server if OnWSAuth found a
                // running battle, the in-game lobby if the UI is in game, the Play scene for the
                // in-game tutorial, or else the lobby.
                MonoSingleton<GameMgr>.Instance.ReEnterInGame = false;

                if (mIsReEnterBS)
                {
                    EnterBattleServer();
                }
                else if (MonoSingleton<UIMgr>.Instance.IsInGame())
                {
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.OnInGameLobby();
                }
                else if (MonoSingleton<GameMgr>.Instance.IsInGameTutorial())
                {
                    MonoSingleton<UIMgr>.Instance.ChangeScene("Play", "Play", "Prefab/UI/Scene/Play/UIPlay.prefab");
                }
                else
                {
                    // Queued auto-creates are sent only on the lobby path; on the other three
                    // paths the queues are left as the scan filled them.
                    if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                    {
                        bReqCharaDice = true;
                        ReqUnregCharaDice();
                        // bReqCharaDice is cleared by ReqUnregCharaDice once both queues are
                        // empty. That happens only after each create response has come back.
                        while (bReqCharaDice)
                        {
                            yield return null;
                        }
                    }

                    // The lobby scene is loaded only when no UILobby is current, so a user refresh
                    // from inside the lobby leaves the scene as it is.
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>() == null)
                    {
                        MonoSingleton<UIMgr>.Instance.ChangeScene("Lobby", "Lobby", "Prefab/UI/Scene/Lobby/UILobby.prefab");
                    }
                }
            }
        }
        #endregion WS_USERINFO

        #region UNREG_CHAR_DICE
        /// <summary>
        /// True while an auto-create chain runs. Coroutines set it before calling ReqUnregCharaDice
        /// and poll it until it clears; while it is set, the create requests and replies leave
        /// ShowProgess alone.
        /// </summary>
        private bool bReqCharaDice;
        /// <summary>
        /// Sends one queued create at a time, characters before dice. The matching On*Create
        /// handler calls this again after each response, so the queue drains one request and one
        /// response at a time. With nothing left, it clears bReqCharaDice.
        /// </summary>
        private void ReqUnregCharaDice()
        {
            if (lReqCreateChara.Count > 0)
            {
                this.ReqCharacterCreate(lReqCreateChara[0]);
                lReqCreateChara.RemoveAt(0);
            }
            else if (lReqCreateDice.Count > 0)
            {
                this.ReqDiceCreate(lReqCreateDice[0]);
                lReqCreateDice.RemoveAt(0);
            }
            else
            {
                bReqCharaDice = false;
            }
        }
        #endregion UNREG_CHAR_DICE

        #region WS_CHARACTER_LVUP
        /// <summary>
        /// 케릭터 레벨업 요청
        /// </summary>
        /// <param name="charaID"></param>
        /// <param name="charaCurLevel"></param>
        public void ReqCharacterLvUp(int charaID, ushort charaCurLevel)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            // cur_lv is the level before the upgrade; the server echoes it in the reply, and
            // OnCharacterLvUp charges the cost of level cur_lv + 1.
            ReqCharacterLvUp v = new ReqCharacterLvUp();
            v.characterID = charaID;
            v.cur_lv = charaCurLevel;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_CHARACTER_LVUP);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// On success the level-up is applied locally instead of reloading the user: the
        /// character's level is raised, then pieces and gold are subtracted and experience added,
        /// each looked up by the character's grade in the requirement for the next level. Amounts
        /// of 0 are skipped.
        /// </summary>
        public void OnCharacterLvUp(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResCharacterLvUp v = new ResCharacterLvUp();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqCharacterLvUp>(br);

            if (v.errorCode == 0)
            {
                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                int charID = v.req.characterID;
                // Example: a reply echoing cur_lv 3 charges the costs of level 4, reading
                // lPieceQty, lGold and lExp at index charTable.Grade.
                int charNextLv = v.req.cur_lv + 1;
                int subPieceType = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindBase(charID).CharacterPiece;
                GameData.RequiredMaterial curMaterial = UserInfo.GetRequiredNextGradeNLevel(charNextLv);
                CharacterTable.Base.Param charTable = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(charID);
                mv.LevelUpChar(charID);
                if (curMaterial.lPieceQty[charTable.Grade] > 0)
                {
                    int matID = subPieceType;
                    // The pieces taken are the character's own CharacterPiece material from the
                    // base table.
                    mv.SubMaterialInfo(matID, curMaterial.lPieceQty[charTable.Grade]);
                }

                if (curMaterial.lGold[charTable.Grade] > 0)
                {
                    mv.SubGold(curMaterial.lGold[charTable.Grade]);
                }

                if (curMaterial.lExp[charTable.Grade] > 0)
                {
                    mv.AddExp(curMaterial.lExp[charTable.Grade]);
                }

                Events.Invoke(EventEnum.OnCharacterLvUp);
            }
            else
            {
                // A failure only shows the popup; its callback calls OnInit on the current
                // UIDialog when one is open. The same callback is used by most error branches
                // below.
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate() {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_CHARACTER_LVUP

        #region WS_CHARACTER_CREATE
        /// <summary>
        /// 캐릭터 제작
        /// </summary>
        /// <param name="charaID"></param>
        public void ReqCharacterCreate(int charaID)
        {
            // Outside an auto-create chain this turns ShowProgess on for a single request. Inside
            // a chain it leaves ShowProgess alone and sets mReqCharacterCreateWhile, so the reply
            // does not turn it off between requests; the coroutine that started the chain turns it
            // off at the end.
            if (!bReqCharaDice) MonoSingleton<UIMgr>.Instance.ShowProgess(true);
            else mReqCharacterCreateWhile = true;

            ReqCharacterCreate v = new ReqCharacterCreate();
            v.characterID = charaID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_CHARACTER_CREATE);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }
        /// <summary>
        /// Marks that the pending character create came from the chain; OnCharacterCreate clears it
        /// when the reply arrives.
        /// </summary>
        private bool mReqCharacterCreateWhile;

        public void OnCharacterCreate(BinaryReader br)
        {
            // A chain reply only clears the flag, and a single create turns ShowProgess off. A
            // reply that finds the flag clear while bReqCharaDice is set does neither.
            if (mReqCharacterCreateWhile) { mReqCharacterCreateWhile = false; }
            else if (!bReqCharaDice) MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResCharacterCreate v = new ResCharacterCreate();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqCharacterCreate>(br);

            if (v.errorCode == 0)
            {
                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;

                // The character is added and one of its pieces removed; the piece is not removed
                // when the character has no table row.
                mv.AddCharInfo(v.req.characterID);

                CharacterTable.Base.Param charData = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(v.req.characterID);
                if(charData != null)
                {
                    mv.SubMaterialInfo(charData.CharacterPiece, 1);
                }
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate() {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }

            // Every response, a refusal too, moves the chain on, so its waiting coroutine ends.
            if (bReqCharaDice) ReqUnregCharaDice();
        }
        #endregion WS_CHARACTER_CREATE

        #region WS_DICE_LVUP
        /// <summary>
        /// 주사위 레벨업
        /// </summary>
        /// <param name="diceID"></param>
        public void ReqDiceLvUp(int diceID, ushort curLevel)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            // As with characters, cur_lv is the level before the upgrade and the reply echoes it.
            ReqDiceLvUp v = new ReqDiceLvUp();
            v.diceID = diceID;
            v.cur_lv = curLevel;

            var sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_DICE_LVUP);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// Same flow as OnCharacterLvUp, but costs come from the dice level-up table row for cur_lv
        /// + 1 with no grade index: for cur_lv 2 the row for level 3 gives PieceQty, Gold and EXP,
        /// each applied only when above 0.
        /// </summary>
        public void OnDiceLvUp(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResDiceLvUp v = new ResDiceLvUp();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqDiceLvUp>(br);

            if (v.errorCode == 0)
            {
                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                int diceID = v.req.diceID;
                int diceNextLv = v.req.cur_lv + 1;
                int subPieceType = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindBase(diceID).DicePiece;
                DiceTable.LevelUp.Param lvData = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindLevelUp(diceNextLv);

                mv.LevelUpDice(diceID);
                if (lvData.PieceQty > 0)
                {
                    mv.SubMaterialInfo(subPieceType, lvData.PieceQty);
                }

                if (lvData.Gold > 0)
                {
                    mv.SubGold(lvData.Gold);
                }

                if(lvData.EXP > 0)
                {
                    mv.AddExp(lvData.EXP);
                }
                
                Events.Invoke(EventEnum.OnDiceLvUp);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate() {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                } );
            }
        } 
        #endregion WS_DICE_LVUP

        #region WS_DICE_CREATE
        /// <summary>
        /// 주사위 제작
        /// </summary>
        /// <param name="diceID"></param>
        public void ReqDiceCreate(int diceID)
        {
            // Same chain handling as ReqCharacterCreate, using mReqDiceCreateWhile.
            if (!bReqCharaDice) MonoSingleton<UIMgr>.Instance.ShowProgess(true);
            else mReqDiceCreateWhile = true;

            ReqDiceCreate v = new ReqDiceCreate();
            v.diceID = diceID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_DICE_CREATE);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }
        private bool mReqDiceCreateWhile;

        public void OnDiceCreate(BinaryReader br)
        {
            if (mReqDiceCreateWhile) { mReqDiceCreateWhile = false; }
            else if (!bReqCharaDice) MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResDiceCreate v = new ResDiceCreate();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqDiceCreate>(br);

            if (v.errorCode == 0)
            {
                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;

                // The dice is added and one DicePiece removed; the piece is not removed when the
                // dice has no table row.
                mv.AddDiceInfo(v.req.diceID);

                DiceTable.Base.Param diceData = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(v.req.diceID);
                if(diceData != null)
                {
                    mv.SubMaterialInfo(diceData.DicePiece, 1);
                }
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate() {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }

            // Every response, a refusal too, moves the chain on, so its waiting coroutine ends.
            if (bReqCharaDice) ReqUnregCharaDice();
        }
        #endregion WS_DICE_CREATE

        #region WS_STAND_BUY
        /// <summary>
        /// 발판 제작
        /// </summary>
        /// <param name="standID"></param>
        public void ReqStandBuy(int standID)
        {
            // The body carries only the stand ID; the cost is not sent.
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqStandBuy v = new ReqStandBuy();
            v.standID = standID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_STAND_BUY);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnStandBuy(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResStandBuy v = new ResStandBuy();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqStandBuy>(br);

            if (v.errorCode == 0)
            {
                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                int standID = v.req.standID;
                // Costs are taken from the client's stand table, not from the reply: OpenQty
                // pieces of StandPiece, OpenGold gold, plus the stand's EXP added as experience.
                StandTable.Base.Param makeStandStateStandParam = MonoSingleton<GameMgr>.Instance.GameTableData.GetFoothold(standID);
                int subPieceType = makeStandStateStandParam.StandPiece;
                int subPieceCnt = makeStandStateStandParam.OpenQty;
                long subGoldCnt = makeStandStateStandParam.OpenGold;

                mv.AddStandInfo(standID);
                mv.SubMaterialInfo(subPieceType, subPieceCnt);
                mv.SubGold(subGoldCnt);
                mv.AddExp(makeStandStateStandParam.EXP);
         
                Events.Invoke(EventEnum.OnStandBuy);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate() {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_STAND_BUY

        #region WS_DECK_SET_CHARACTER
        /// <summary>
        /// deckSlot picks the deck and charaSlot the character position in it. IEOnUserInfo calls
        /// this with positions 1 and 2 during log-in and counts each call in mResDeckCharaSetCount.
        /// </summary>
        public void ReqDeckSetCharacter(sbyte deckSlot, sbyte charaSlot, int charaID)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqDeckSetCharacter v = new ReqDeckSetCharacter();
            v.deckSlot = deckSlot;
            v.characterSlot = charaSlot;
            v.characterID = charaID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_DECK_SET_CHARACTER);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// The reply echoes the request; the deck is changed only when the server accepted it.
        /// </summary>
        public void OnDeckSetCharacter(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResDeckSetCharacter v = new ResDeckSetCharacter();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqDeckSetCharacter>(br);

            // Every response, a refusal too, counts off one request of the log-in's deck check.
            mResDeckCharaSetCount--;
            if (v.errorCode == 0)
            {
                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                UserInfo.sDeckInfo temp = mv.GetDeck();
                // When GetDeck returns null the handler returns without raising the event.
                if (temp == null)
                    return;

                // The echoed character ID is written at the echoed position of the deck GetDeck
                // returns.
                temp.characterIDs[v.req.characterSlot] = v.req.characterID;

                Events.Invoke(EventEnum.OnDeckSetCharacter);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate() {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_DECK_SET_CHARACTER

        #region WS_DECK_SET_DICE
        /// <summary>
        /// Sets the dice of a deck; only the deck slot and dice ID are sent.
        /// </summary>
        public void ReqDeckSetDice(sbyte deckSlot, int diceID)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqDeckSetDice v = new ReqDeckSetDice();
            v.deckSlot = deckSlot;
            v.diceID = diceID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_DECK_SET_DICE);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnDeckSetDice(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResDeckSetDice v = new ResDeckSetDice();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqDeckSetDice>(br);

            if (v.errorCode == 0)
            {
                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                UserInfo.sDeckInfo temp = mv.GetDeck();
                if (temp == null)
                    return;

                // Only the dice ID of the deck is replaced; its characters and stand stay as they
                // were.
                temp.diceID = v.req.diceID;

                Events.Invoke(EventEnum.OnDeckSetDice);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate() {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_DECK_SET_DICE

        #region WS_DECK_SET_STAND
        /// <summary>
        /// Sets the stand of a deck; only the deck slot and stand ID are sent.
        /// </summary>
        public void ReqDeckSetStand(sbyte deckSlot, int standID)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqDeckSetStand v = new ReqDeckSetStand();
            v.deckSlot = deckSlot;
            v.standID = standID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_DECK_SET_STAND);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnDeckSetStand(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResDeckSetStand v = new ResDeckSetStand();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqDeckSetStand>(br);

            if (v.errorCode == 0)
            {
                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                UserInfo.sDeckInfo temp = mv.GetDeck();
                if (temp == null)
                    return;

                // Only the stand ID of the deck is replaced.
                temp.standID = v.req.standID;

                Events.Invoke(EventEnum.OnDeckSetStand);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_DECK_SET_STAND

        /// <summary>
        /// 타임 박스 해제 요청
        /// </summary>
        #region WS_TIMEBOX_UNLOCK
        public void ReqTimeBoxUnlock(sbyte boxSlot, int boxID)
        {
            // boxSlot names the time box slot and boxID the box in it; OnTimeBoxUnlock sets the
            // box's open date once the server accepts.
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqTimeBoxUnlock v = new ReqTimeBoxUnlock();
            v.boxSlot = boxSlot;
            v.boxID = boxID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_TIMEBOX_UNLOCK);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// The reply echoes the request, and the slot in it is used to find the box to unlock.
        /// </summary>
        public void OnTimeBoxUnlock(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResTimeBoxUnlock v = new ResTimeBoxUnlock();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqTimeBoxUnlock>(br);

            if (v.errorCode == 0)
            {
                // The box is found by the echoed slot and its table row by the box's own ID.
                // openDate becomes now plus the table's OpenTime minutes, stored through
                // GetSecondTime. Example: OpenTime 180 at 10:00 gives an open date of 13:00.
                UserInfo.sTimeBoxInfo boxInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetBoxBySlotNum(v.req.boxSlot);
                RewardBoxTable.Base.Param boxTable = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(boxInfo.boxID);

                boxInfo.bLock = false;
                boxInfo.openDate = Helper.GetSecondTime(MonoSingleton<GameMgr>.Instance.MyInfo.Now.AddMinutes(boxTable.OpenTime));

                // Listeners receive the whole reply, echoed request included.
                Events.Invoke(EventEnum.OnTimeBoxUnlock, v);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_TIMEBOX_UNLOCK

        #region WS_TIMEBOX_OPEN
        /// <summary>
        /// useCash is sent as given; a positive value is subtracted from diamonds once the reply
        /// succeeds.
        /// </summary>
        public void ReqTimeBoxOpen(sbyte boxSlot, int boxID, int useCash)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqTimeBoxOpen v = new ReqTimeBoxOpen();
            v.boxSlot = boxSlot;
            v.boxID = boxID;
            v.useCash = useCash;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_TIMEBOX_OPEN);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// The reply is handled in a coroutine because the dropped items may start an auto-create
        /// chain that has to be waited for.
        /// </summary>
        public void OnTimeBoxOpen(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnTimeBoxOpen(br));
        }

        /// <summary>
        /// Applies an opened time box before its first yield: reads the dropped items, subtracts
        /// useCash diamonds if positive, adds each item through AddMaterialInfo, which queues
        /// auto-creates, and removes the box from its slot. After any chain it turns ShowProgess
        /// off and raises OnTimeBoxOpen with the box ID and items.
        /// </summary>
        private IEnumerator IEOnTimeBoxOpen(BinaryReader br)
        {
            ResTimeBoxOpen v = new ResTimeBoxOpen();
            v.errorCode = (ushort)br.ReadInt16();
            v.req = Helper.ReadStruct<ReqTimeBoxOpen>(br);

            if (v.errorCode == 0)
            {
                #region OpenBox
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();

                byte[] bytes = null;
                // Items are a 2-byte count and then fixed-size sInvenInfo records; a count of 0
                // gives an empty item list.
                v.II_cnt = (ushort)br.ReadInt16();
                v.SIs = new UserInfo.sInvenInfo[v.II_cnt];
                for (int i = 0; i < v.II_cnt; i++)
                {
                    bytes = br.ReadBytes(Marshal.SizeOf(typeof(UserInfo.sInvenInfo)));
                    v.SIs[i] = Helper.PtrToStructure<UserInfo.sInvenInfo>(bytes);
                }

                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                if (v.req.useCash > 0)
                {
                    mv.SubDia((ulong)v.req.useCash);
                }

                for (int i = 0; i < v.SIs.Length; ++i)
                {
                    mv.AddMaterialInfo(v.SIs[i].ID, v.SIs[i].cnt, lReqCreateChara, lReqCreateDice);
                }
                mv.RemoveBoxBySlotNum(v.req.boxSlot);

                string strLog = "★상자 오픈 ID : " + v.req.boxID;

                // Auto Create
                if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                {
                    bReqCharaDice = true;
                    ReqUnregCharaDice();
                    while (bReqCharaDice)
                    {
                        yield return null;
                    }
                }

                // ShowProgess, turned on by the request, stays on through the chain and is turned
                // off only here, after the last create reply.
                MonoSingleton<UIMgr>.Instance.ShowProgess(false);
                Events.Invoke(EventEnum.OnTimeBoxOpen, v.req.boxID, v.SIs);
                #endregion OpenBox
            }
            else
            {
                // On failure ShowProgess is turned off here, since this path has no chain to wait
                // for.
                MonoSingleton<UIMgr>.Instance.ShowProgess(false);

                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_TIMEBOX_OPEN

        #region WS_FREEBOX_OPEN
        public void ReqFreeBoxOpen()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_FREEBOX_OPEN);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// Handled in a coroutine for the same reason as time boxes: the items may start an
        /// auto-create chain.
        /// </summary>
        public void OnFreeBoxOpen(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnFreeBoxOpen(br));
        }

        /// <summary>
        /// Applies an opened free box. The body has no echoed request, only the error code and the
        /// item list.
        /// </summary>
        private IEnumerator IEOnFreeBoxOpen(BinaryReader br)
        {
            ResFreeBoxOpen v = new ResFreeBoxOpen();
            v.errorCode = (ushort)br.ReadInt16();

            if (v.errorCode == 0)
            {
                #region OpenBox
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();

                byte[] bytes = null;
                v.II_cnt = (ushort)br.ReadInt16();
                v.SIs = new UserInfo.sInvenInfo[v.II_cnt];
                for (int i = 0; i < v.II_cnt; i++)
                {
                    bytes = br.ReadBytes(Marshal.SizeOf(typeof(UserInfo.sInvenInfo)));
                    v.SIs[i] = Helper.PtrToStructure<UserInfo.sInvenInfo>(bytes);
                }

                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                // The next free box time slides forward: it is first raised to no earlier than 8
                // hours ago, then moved 4 hours on. Example: at 12:00 a stored 01:00 is raised to
                // 04:00 and becomes 08:00, while a stored 10:00 becomes 14:00.
                DateTime freeBoxMinTime = mv.Now.AddHours(-8);   // 최대 8시간까지
                DateTime serverFreeBoxDate = Helper.GetDateTime(mv.FreeBoxDate);
                if (serverFreeBoxDate < freeBoxMinTime)
                {
                    mv.FreeBoxDate = Helper.GetSecondTime(freeBoxMinTime);
                }
                DateTime freeBoxDate = Helper.GetDateTime(mv.FreeBoxDate);
                mv.FreeBoxDate = Helper.GetSecondTime(freeBoxDate.AddHours(4));     // 4시간 단위

                for (int i = 0; i < v.SIs.Length; ++i)
                {
                    mv.AddMaterialInfo(v.SIs[i].ID, v.SIs[i].cnt, lReqCreateChara, lReqCreateDice);
                }

                // Auto Create
                if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                {
                    bReqCharaDice = true;
                    ReqUnregCharaDice();
                    while (bReqCharaDice)
                    {
                        yield return null;
                    }
                }

                MonoSingleton<UIMgr>.Instance.ShowProgess(false);
                // The fixed value 1001 is passed as the box ID, since this reply carries none.
                Events.Invoke(EventEnum.OnTimeBoxOpen, 1001, v.SIs);
                #endregion OpenBox
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowProgess(false);

                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_FREEBOX_OPEN

        #region WS_MISSIONBOX_OPEN
        public void ReqMissionBoxOpen()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_MISSIONBOX_OPEN);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// Handled in a coroutine like the other box openings.
        /// </summary>
        public void OnMissionBoxOpen(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnMissionBoxOpen(br));
        }

        private IEnumerator IEOnMissionBoxOpen(BinaryReader br)
        {
            ResMissionBoxOpen v = new ResMissionBoxOpen();
            v.errorCode = (ushort)br.ReadInt16();

            if (v.errorCode == 0)
            {
                #region OpenBox
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();

                byte[] bytes = null;
                v.II_cnt = (ushort)br.ReadInt16();
                v.SIs = new UserInfo.sInvenInfo[v.II_cnt];
                for (int i = 0; i < v.II_cnt; i++)
                {
                    bytes = br.ReadBytes(Marshal.SizeOf(typeof(UserInfo.sInvenInfo)));
                    v.SIs[i] = Helper.PtrToStructure<UserInfo.sInvenInfo>(bytes);
                }

                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                // Same sliding scheme as the free box with a 24-hour floor and a 12-hour step.
                // Example: at 12:00 on day 2, a stored 06:00 on day 1 is raised to 12:00 on day 1
                // and becomes 00:00 on day 2.
                DateTime missionBoxMinTime = mv.Now.AddHours(-24);   // 최대 24시간까지
                DateTime servermissionBoxDate = Helper.GetDateTime(mv.MissionBoxDate);
                if (servermissionBoxDate < missionBoxMinTime)
                {
                    mv.MissionBoxDate = Helper.GetSecondTime(missionBoxMinTime);
                }
                DateTime missionBoxDate = Helper.GetDateTime(mv.MissionBoxDate);
                mv.MissionBoxDate = Helper.GetSecondTime(missionBoxDate.AddHours(12));  // 12시간 단위

                for (int i = 0; i < v.SIs.Length; ++i)
                {
                    mv.AddMaterialInfo(v.SIs[i].ID, v.SIs[i].cnt, lReqCreateChara, lReqCreateDice);
                }

                // Each opened mission box takes 20 off MissionGoalCount.
                mv.MissionGoalCount -= 20;

                // Auto Create
                if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                {
                    bReqCharaDice = true;
                    ReqUnregCharaDice();
                    while (bReqCharaDice)
                    {
                        yield return null;
                    }
                }

                MonoSingleton<UIMgr>.Instance.ShowProgess(false);
                // The box ID passed to listeners comes from Constants.ScoreBoxID indexed by the
                // player's channel (1-based), because this response has no box ID.
                Events.Invoke(EventEnum.OnTimeBoxOpen, Constants.ScoreBoxID[MonoSingleton<GameMgr>.Instance.MyInfo.Channel - 1], v.SIs);
                #endregion OpenBox
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowProgess(false);

                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_MISSIONBOX_OPEN

        #region WS_SHOP_ITEM_LIST
        /// <summary>
        /// 상점 아이템 리스트 (소모품)
        /// </summary>
        public void ReqShopItemList()
        {
            // Requests the current item shop slots; the body is empty.
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_SHOP_ITEM_LIST);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        /// <summary>
        /// Reply carrying the item shop state.
        /// </summary>
        public void OnShopItemList(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResShopItemList v = new ResShopItemList();
            v.errorCode = Helper.ReadUShort(br);

            if (v.errorCode == 0)
            {
                // The whole shop state is one fixed-size struct, read only on success, that
                // replaces MyInfo.regularChangeItemInfo.
                v.shopItems = Helper.ReadStruct<UserInfo.sShopItemInfo>(br);
                MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo = v.shopItems;

                Events.Invoke(EventEnum.OnShopItemList);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_SHOP_ITEM_LIST

        #region WS_SHOP_ITEM_REFRESH
        /// <summary>
        /// 상점 아이템 리프레시
        /// </summary>
        public void ReqShopItemRefresh(int cur_endDate)
        {
            // 사용자 캐시 체크 (실수 클라 다이아 consume 제거)
            if (!MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice(1,
                MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindShop("NormalShopRefreshPrice").Value, true)) return;

            // Reaching here means IsEnoughPrice accepted price type 1 at the configured
            // NormalShopRefreshPrice; otherwise the method returned before ShowProgess or sending
            // anything.
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqShopItemRefresh v = new ReqShopItemRefresh();
            v.cur_endDate = cur_endDate;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_SHOP_ITEM_REFRESH);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        /// <summary>
        /// 상점 아이템 리프레시 후 받음
        /// </summary>
        /// <param name="br"></param>
        public void OnShopItemRefresh(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResShopItemRefresh v = new ResShopItemRefresh();
            v.errorCode = (ushort)br.ReadInt16();
            v.req = Helper.ReadStruct<ReqShopItemRefresh>(br);

            if (v.errorCode == 0)
            {
                // On success the new shop state follows the echoed request. The refresh price
                // subtracted as diamonds comes from the client's own config, not from the reply.
                v.shopItems = Helper.ReadStruct<UserInfo.sShopItemInfo>(br);
                MonoSingleton<GameMgr>.Instance.MyInfo.SubDia((ulong)MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindShop("NormalShopRefreshPrice").Value);
                MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo = v.shopItems;

                Events.Invoke(EventEnum.OnShopItemRefresh);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_SHOP_ITEM_REFRESH

        #region WS_SHOP_ITEM_BUY
        /// <summary>
        /// 상점 아이템 구매 서버 전송
        /// </summary>
        /// <param name="shopSlot"></param>
        /// <param name="shopIndex"></param>
        /// <param name="buyCnt"></param>
        public void ReqShopItemBuy(sbyte shopSlot, int shopIndex, int buyCnt, int priceType, int price)
        {
            // 사용자 캐시 체크 (실수 클라 다이아 consume 제거)
            if (!MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice(priceType, price, true)) return;

            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            // The price checked above is kept for the reply, because IEOnShopItemBuy subtracts
            // this stored amount rather than one sent by the server. Only the slot, shop index and
            // count go to the server.
            mReqShopItemPrice = price;

            ReqShopItemBuy v = new ReqShopItemBuy();
            v.shopSlot = shopSlot;
            v.shopIndex = shopIndex;
            v.buyCnt = buyCnt;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_SHOP_ITEM_BUY);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }
        private int mReqShopItemPrice;

        /// <summary>
        /// 요청
        /// </summary>
        public void OnShopItemBuy(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnShopItemBuy(br));
        }

        /// <summary>
        /// Applies a shop purchase before its first yield: reports the buy to analytics, subtracts
        /// the stored price, adds buyCnt of the item through AddMaterialInfo and raises boughtCnt
        /// for the shop slot. After any chain it turns ShowProgess off and raises OnShopItemBuy
        /// with the echoed request.
        /// </summary>
        private IEnumerator IEOnShopItemBuy(BinaryReader br)
        {
            ResShopItemBuy resShopItemBuy = new ResShopItemBuy();
            resShopItemBuy.errorCode = Helper.ReadUShort(br);
            resShopItemBuy.req = Helper.ReadStruct<ReqShopItemBuy>(br);

            if (resShopItemBuy.errorCode == 0)
            {
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();

                // Send -- Youmeng SDK ( Buy )
                {
                    // itemListData is the shop table row whose ShopIndex matches the echoed
                    // request.
                    ShopTable.ItemList.Param itemListData = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.ItemLists.Find(x => x.ShopIndex == resShopItemBuy.req.shopIndex);
                    double total_money = 0;
                    double average_money = 0;

                    int tCount = 0;
                    int maxCount = 0;

                    // Looks for the refreshed shop slot showing this ShopIndex to get how many
                    // were already bought (tCount) and the row's MaxQty. If no slot matches, both
                    // stay 0.
                    UserInfo.sShopItemInfo refreshTimeInfo = MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo;
                    for (int i = 0; i < refreshTimeInfo.shopIndex.Length; i++)
                    {
                        if (refreshTimeInfo.shopIndex[i] == itemListData.ShopIndex)
                        {
                            tCount = MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo.boughtCnt[i];
                            maxCount = itemListData.MaxQty;
                        }
                    }
                    // The price reported to analytics rises with each copy bought, copy n costing
                    // Price * n. One copy reports Price * (tCount + 1); for several, every
                    // remaining copy up to MaxQty is summed and divided by buyCnt. Example: Price
                    // 10, tCount 1, MaxQty 3 and buyCnt 2 sum 20 + 30 = 50 and report 25.
                    if (resShopItemBuy.req.buyCnt == 1)
                    {
                        average_money = itemListData.Price * (tCount + 1) * resShopItemBuy.req.buyCnt;  // 리프레시 때문에 개수로 나누면 안됨, 
                    }
                    else
                    {
                        for (int i = tCount; i < maxCount; ++i)
                        {
                            total_money = total_money + (itemListData.Price * (i + 1));
                        }
                        average_money = total_money / resShopItemBuy.req.buyCnt;
                    }

                    // The first Buy argument is 0 here, 1 for box purchases and 2 for gold
                    // purchases.
                    MonoSingleton<SDKStableLogic>.Instance.GetYouMengSDK().Buy(0, itemListData.ItemIndex, resShopItemBuy.req.buyCnt, average_money);

                    MonoSingleton<GameMgr>.Instance.MyInfo.SubPrice(itemListData.PriceType, mReqShopItemPrice);
                    MonoSingleton<GameMgr>.Instance.MyInfo.AddMaterialInfo(itemListData.ItemIndex, resShopItemBuy.req.buyCnt, lReqCreateChara, lReqCreateDice);

                    // boughtCnt is indexed by the echoed shopSlot, not by the slot matched above.
                    MonoSingleton<GameMgr>.Instance.MyInfo.regularChangeItemInfo.boughtCnt[resShopItemBuy.req.shopSlot] += resShopItemBuy.req.buyCnt;

                    // Auto Create
                    if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                    {
                        bReqCharaDice = true;
                        ReqUnregCharaDice();
                        while (bReqCharaDice)
                        {
                            yield return null;
                        }
                    }

                    MonoSingleton<UIMgr>.Instance.ShowProgess(false);

                    Events.Invoke(EventEnum.OnShopItemBuy, resShopItemBuy.req);
                }
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowProgess(false);

                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(resShopItemBuy.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_SHOP_ITEM_BUY

        #region WS_SHOP_BOX_BUY
        /// <summary>
        /// 상점 아이템 구매 서버 전송
        /// </summary>
        /// <param name="shopSlot"></param>
        /// <param name="boxID"></param>
        public void ReqShopBoxBuy(sbyte shopSlot, int boxID)
        {
            // 아이템 가격
            ShopTable.BoxList.Param itemData = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.BoxLists.Find(x => x.Channel == MonoSingleton<GameMgr>.Instance.MyInfo.Channel);
            // The price is picked by shopSlot from the BoxLists row for the player's channel,
            // slots 0 to 3 mapping to Box1 to Box4. Any other slot leaves type and price at 0 for
            // the IsEnoughPrice check.
            int priceType = 0;
            int price = 0;
            switch (shopSlot)
            {
                case 0:
                    priceType = itemData.Box1PriceType;
                    price = itemData.Box1Price;
                    break;
                case 1:
                    priceType = itemData.Box2PriceType;
                    price = itemData.Box2Price;
                    break;
                case 2:
                    priceType = itemData.Box3PriceType;
                    price = itemData.Box3Price;
                    break;
                case 3:
                    priceType = itemData.Box4PriceType;
                    price = itemData.Box4Price;
                    break;
            }

            // 사용자 캐시 체크 (실수 클라 다이아 consume 제거)
            if (!MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice(priceType, price, true)) return;

            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqShopBoxBuy v = new ReqShopBoxBuy();
            // Only boxID is sent; shopSlot serves just the local price check above.
            v.boxID = boxID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_SHOP_BOX_BUY);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        /// <summary>
        /// 요청
        /// </summary>
        public void OnShopBoxBuy(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnShopBoxBuy(br));
        }

        /// <summary>
        /// Applies a box purchase before its first yield. The items are read with ReadStruct, while
        /// the time box handlers use ReadBytes and PtrToStructure for the same records.
        /// </summary>
        private IEnumerator IEOnShopBoxBuy(BinaryReader br)
        {
            ResShopBoxBuy v = new ResShopBoxBuy();
            v.errorCode = (ushort)br.ReadInt16();
            v.req = Helper.ReadStruct<ReqShopBoxBuy>(br);

            if (v.errorCode == 0)
            {
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();

                v.II_cnt = (ushort)br.ReadInt16();
                v.SIs = new UserInfo.sInvenInfo[v.II_cnt];
                for (int i = 0; i < v.II_cnt; i++)
                {
                    v.SIs[i] = Helper.ReadStruct<UserInfo.sInvenInfo>(br);
                }

                string strLog = "★상자 구매 ID : " + v.req.boxID;

                // Send -- Youmeng SDK ( Buy )
                {
                    ShopTable.BoxList.Param itemData = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.BoxLists.Find(x => x.Channel == MonoSingleton<GameMgr>.Instance.MyInfo.Channel);
                    int priceType = 0;
                    int price = 0;
                    // The price is found again by matching the echoed boxID against Box1 to Box4
                    // of the channel's row; when none matches, SubPrice is called with type 0 and
                    // price 0.
                    if (itemData.Box1 == v.req.boxID)
                    {
                        priceType = itemData.Box1PriceType;
                        price = itemData.Box1Price;
                    }
                    else if (itemData.Box2 == v.req.boxID)
                    {
                        priceType = itemData.Box2PriceType;
                        price = itemData.Box2Price;
                    }
                    else if (itemData.Box3 == v.req.boxID)
                    {
                        priceType = itemData.Box3PriceType;
                        price = itemData.Box3Price;
                    }
                    else if (itemData.Box4 == v.req.boxID)
                    {
                        priceType = itemData.Box4PriceType;
                        price = itemData.Box4Price;
                    }
                    // Reported to analytics as one box at price 0.
                    MonoSingleton<SDKStableLogic>.Instance.GetYouMengSDK().Buy(1, v.req.boxID, 1, 0);

                    UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                    mv.SubPrice(priceType, price);

                    for (int i = 0; i < v.SIs.Length; ++i)
                    {
                        mv.AddMaterialInfo(v.SIs[i].ID, v.SIs[i].cnt, lReqCreateChara, lReqCreateDice);
                    }

                    // Auto Create
                    if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                    {
                        bReqCharaDice = true;
                        ReqUnregCharaDice();
                        while (bReqCharaDice)
                        {
                            yield return null;
                        }
                    }

                    MonoSingleton<UIMgr>.Instance.ShowProgess(false);

                    // Bought boxes reuse the OnTimeBoxOpen event with the box ID and items, the
                    // same event opened time boxes raise.
                    Events.Invoke(EventEnum.OnTimeBoxOpen, v.req.boxID, v.SIs);
                }
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowProgess(false);

                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_SHOP_BOX_BUY

        #region WS_SHOP_DIA_BUY
        /// <summary>
        /// 다이아 구매.
        /// QQ claim additional protocol. 
        /// </summary>
        /// <param name="shopIndex"></param>
        /// <param name="marketType"></param>
        /// <param name="cashId"></param>
        /// <param name="orderKey"></param>
        /// <param name="signedData"></param>
        /// <param name="signature"></param>
        /// <param name="result"></param>
        public void ReqShopDiaBuy(int shopIndex,
            short marketType,
            string cashId,   // length 30 // QQ order token - 카드 사용한 QQ 서버시간
            string orderKey,   // length 65 // extra token 
            string signedData,  // length 200. // transaction
            string signature,  // length 128 // transaction
            sbyte result)
        {
            // Confirms a store purchase with the server. The four strings travel as UTF-8 between
            // the fixed fields, each prefixed with its byte length; the lengths in the parameter
            // comments are not checked here.
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqShopDiaBuy v = new ReqShopDiaBuy();

            v.shopIndex = shopIndex;
            v.marketType = marketType;
            v.result = result;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_SHOP_DIA_BUY);

            byte[] arrCashId = System.Text.Encoding.UTF8.GetBytes(cashId);
            byte[] arrOrderKey = System.Text.Encoding.UTF8.GetBytes(orderKey);
            byte[] arrSignedData = System.Text.Encoding.UTF8.GetBytes(signedData);
            byte[] arrSignature = System.Text.Encoding.UTF8.GetBytes(signature);

            // The buffer is sized from the marshalled ReqShopDiaBuy plus each string's 2-byte
            // length and bytes; any byte past the last written field stays zero.
            byte[] b = new byte[Marshal.SizeOf(typeof(ReqShopDiaBuy)) + 2 + arrCashId.Length + 2 + arrOrderKey.Length + 2 + arrSignedData.Length + 2 + arrSignature.Length];

            int idx = 0;
            // Fields are written by hand in this order: shopIndex, marketType, the four
            // length-prefixed strings, then result. idx advances by each field's marshalled size
            // or byte count.
            Helper.BytesCopy(v.shopIndex, b, idx);
            idx += Marshal.SizeOf(v.shopIndex);
            Helper.BytesCopy(v.marketType, b, idx);
            idx += Marshal.SizeOf(v.marketType);

            // Example: a cashId of "ab12" writes the length 4 as a ushort, then its 4 bytes, so
            // idx moves on by 6. Lengths are UTF-8 byte counts, so a non-ASCII character counts
            // more than once.
            Helper.BytesCopy((ushort)arrCashId.Length, b, idx);
            idx += 2;
            Buffer.BlockCopy(arrCashId, 0, b, idx, arrCashId.Length);
            idx += arrCashId.Length;
            
            Helper.BytesCopy((ushort)arrOrderKey.Length, b, idx);
            idx += 2;
            Buffer.BlockCopy(arrOrderKey, 0, b, idx, arrOrderKey.Length);
            idx += arrOrderKey.Length;

            Helper.BytesCopy((ushort)arrSignedData.Length, b, idx);
            idx += 2;
            Buffer.BlockCopy(arrSignedData, 0, b, idx, arrSignedData.Length);
            idx += arrSignedData.Length;

            Helper.BytesCopy((ushort)arrSignature.Length, b, idx);
            idx += 2;
            Buffer.BlockCopy(arrSignature, 0, b, idx, arrSignature.Length);
            idx += arrSignature.Length;
            
            Helper.BytesCopy(v.result, b, idx);
            idx += Marshal.SizeOf(v.result);

            sPacket.Push(b, b.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        /// <summary>
        /// Shorter form with marketType 0 and no tokens, sent as the plain marshalled struct.
        /// </summary>
        public void ReqShopDiaBuy(int shopIndex)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqShopDiaBuy v = new ReqShopDiaBuy();

            v.shopIndex = shopIndex;
            v.marketType = 0;
            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_SHOP_DIA_BUY);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        /// <summary>
        /// On success it reads shopIndex, result and the cash and free diamond totals in that
        /// order, reports the payment to analytics and raises ConfirmPendingPurchase_Dia for the
        /// GooglePlayStore and AppleGamecenter publisher types and OnShopDiaBuy for any other.
        /// MyInfo's diamonds are not changed here.
        /// </summary>
        public void OnShopDiaBuy(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResShopDiaBuy resShopDiaBuy = new ResShopDiaBuy();
            resShopDiaBuy.errorCode = Helper.ReadUShort(br);

            if (resShopDiaBuy.errorCode == 0)
            {
                resShopDiaBuy.shopIndex = br.ReadInt32();
                resShopDiaBuy.result = br.ReadSByte();

                resShopDiaBuy.cashDia = br.ReadInt32();
                resShopDiaBuy.freeDia = br.ReadInt32();

                MonoSingleton<SDKStableLogic>.Instance.GetYouMengSDK().Pay(resShopDiaBuy.shopIndex);

                switch (MonoSingleton<AppMgr>.Instance.GetPublisherType())
                {
                    case ePublisher.GooglePlayStore:
                        Events.Invoke(EventEnum.ConfirmPendingPurchase_Dia, resShopDiaBuy);
                        break;
                    case ePublisher.AppleGamecenter:
                        Events.Invoke(EventEnum.ConfirmPendingPurchase_Dia, resShopDiaBuy);
                        break;
                    default:
                        Events.Invoke(EventEnum.OnShopDiaBuy, resShopDiaBuy);
                        break;
                }
            }
            else
            {
                // Open popups are closed at once before the error popup appears.
                MonoSingleton<UIMgr>.Instance.ClosePopupImmediate();
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(resShopDiaBuy.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }

        /// <summary>
        /// 다이아 구매 성공.
        /// </summary>
        /// <param name="br"></param>
        public void OnDiaBuySuccess(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            // Field order differs from OnShopDiaBuy: the two diamond amounts come before shopIndex
            // and are read even on error.
            ResShopDiaBuy resShopDiaBuy = new ResShopDiaBuy();
            resShopDiaBuy.errorCode = Helper.ReadUShort(br);
            resShopDiaBuy.cashDia = br.ReadInt32();
            resShopDiaBuy.freeDia = br.ReadInt32();
            resShopDiaBuy.shopIndex = br.ReadInt32();
            if (resShopDiaBuy.errorCode == 0)
            {
                // Same publisher routing as OnShopDiaBuy; the result byte is not part of this
                // message, so it keeps its default value.
                MonoSingleton<SDKStableLogic>.Instance.GetYouMengSDK().Pay(resShopDiaBuy.shopIndex);

                switch(MonoSingleton<AppMgr>.Instance.GetPublisherType())
                {
                    case ePublisher.GooglePlayStore:
                        Events.Invoke(EventEnum.ConfirmPendingPurchase_Dia, resShopDiaBuy);
                        break;
                    case ePublisher.AppleGamecenter:
                        Events.Invoke(EventEnum.ConfirmPendingPurchase_Dia, resShopDiaBuy);
                        break;
                    default:
                        Events.Invoke(EventEnum.OnShopDiaBuy, resShopDiaBuy);
                        break;
                }
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(resShopDiaBuy.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_SHOP_DIA_BUY

        #region WS_SHOP_GOLD_BUY
        /// <summary>
        /// 골드 구매 서버 전송
        /// </summary>
        /// <param name="shopIndex"></param>
        public void ReqShopGoldBuy(int shopIndex)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqShopGoldBuy v = new ReqShopGoldBuy();
            v.shopIndex = shopIndex;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_SHOP_GOLD_BUY);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        public void OnShopGoldBuy(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResShopGoldBuy resShopGoldBuy = new ResShopGoldBuy();
            resShopGoldBuy.errorCode = Helper.ReadUShort(br);
            resShopGoldBuy.req = Helper.ReadStruct<ReqShopGoldBuy>(br);

            if (resShopGoldBuy.errorCode == 0)
            {
                // The gold shop row is looked up only for analytics. No gold or price is applied
                // here; OnShopGoldBuy listeners receive the whole reply.
                ShopTable.GoldList.Param goldData = MonoSingleton<GameMgr>.Instance.GameTableData.ShopData.GoldLists.Find(x => x.Index == resShopGoldBuy.req.shopIndex);
                MonoSingleton<SDKStableLogic>.Instance.GetYouMengSDK().Buy(2, goldData.Index, 1, 0);
                Events.Invoke(EventEnum.OnShopGoldBuy, resShopGoldBuy);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(resShopGoldBuy.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_SHOP_GOLD_BUY

        #region WS_ACHIEVEMNET_LIST
        /// <summary>
        /// Body-less request sent during log-in; its reply replaces the achievement lists in
        /// MyInfo.
        /// </summary>
        public void ReqAchievementList()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_ACHIEVEMENT_LIST);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        public void OnAchievementList(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResAchievementList v = new ResAchievementList();
            v.errorCode = Helper.ReadUShort(br);

            if (v.errorCode == 0)
            {
                // Two lists follow, each with a UInt16 count: achievements, then completed groups.
                // The three MyInfo lists are cleared and refilled, the group list from the
                // client's tables rather than the reply, and no event is raised.
                v.AI_cnt = br.ReadUInt16();
                v.AIs = new sAchievementInfo[v.AI_cnt];
                for (int i = 0; i < v.AIs.Length; i++)
                {
                    v.AIs[i] = Helper.ReadStruct<sAchievementInfo>(br);
                }

                v.ADI_cnt = br.ReadUInt16();
                v.ADIs = new sAchievementDoneInfo[v.ADI_cnt];
                for (int i = 0; i < v.ADIs.Length; i++)
                {
                    v.ADIs[i] = Helper.ReadStruct<sAchievementDoneInfo>(br);
                }

                MonoSingleton<GameMgr>.Instance.MyInfo.listAchievementInfo.Clear();
                MonoSingleton<GameMgr>.Instance.MyInfo.listAchievementInfo.AddRange(v.AIs);
                MonoSingleton<GameMgr>.Instance.MyInfo.listAchievementDoneInfo.Clear();
                MonoSingleton<GameMgr>.Instance.MyInfo.listAchievementDoneInfo.AddRange(v.ADIs);
                MonoSingleton<GameMgr>.Instance.MyInfo.listAchiveGroup.Clear();
                MonoSingleton<GameMgr>.Instance.MyInfo.listAchiveGroup.AddRange(MonoSingleton<GameMgr>.Instance.GameTableData.GetAchievementGroups());
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_ACHIEVEMNET_LIST

        #region WS_ACHIEVEMENT_DO
        /// <summary>
        /// Claims one achievement by ID; the reply echoes the ID.
        /// </summary>
        public void ReqAchievementDo(int achievemnetID)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqAchievementDo v = new ReqAchievementDo();
            v.achievemnetID = achievemnetID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_ACHIEVEMENT_DO);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        public void OnAchievementDo(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResAchievementDo v = new ResAchievementDo();
            v.errorCode = Helper.ReadUShort(br);

            if (v.errorCode == 0)
            {
                // The echoed request is read only on success.
                v.res = Helper.ReadStruct<ReqAchievementDo>(br);

                AchievementsTable.Base.Param achieveData = MonoSingleton<GameMgr>.Instance.GameTableData.AchievementsData.FindBase(v.res.achievemnetID);

                // Completion is stored per achievement group: a new entry is added with the
                // table's step, or the existing entry's astep is moved to that step. The null
                // check means Find returns the stored object, so the change lands in the list.
                sAchievementDoneInfo doneInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listAchievementDoneInfo.Find(x => x.agroup == achieveData.Group);
                if (doneInfo == null)
                {
                    doneInfo = new sAchievementDoneInfo();
                    doneInfo.agroup = (short)achieveData.Group;
                    doneInfo.astep = (sbyte)achieveData.Step;

                    MonoSingleton<GameMgr>.Instance.MyInfo.listAchievementDoneInfo.Add(doneInfo);
                }
                else
                {
                    doneInfo.astep = (sbyte)achieveData.Step;
                }
                // Rewards come from the achievement table: RewardExp as experience and RewardDia
                // as free diamonds.
                MonoSingleton<GameMgr>.Instance.MyInfo.AddExp(achieveData.RewardExp);
                MonoSingleton<GameMgr>.Instance.MyInfo.AddFreeDia((ulong)achieveData.RewardDia);

                Events.Invoke<AchievementsTable.Base.Param>(EventEnum.OnAchievementDo, achieveData);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_ACHIEVEMENT_DO

        #region WS_MAIL_LIST
        /// <summary>
        /// Lowest and highest mail indexes of the latest page, reset to the opposite extremes by
        /// each ReqMailList so the first mail read sets both. mMinMailIdx is the upper bound of the
        /// next page request.
        /// </summary>
        private long mMaxMailIdx = long.MinValue;
        private long mMinMailIdx = long.MaxValue;
        /// <summary>
        /// min and max bound the mail indexes requested; the log-in download passes 0 for both on
        /// its first page.
        /// </summary>
        public void ReqMailList(long min, long max)
        {
            mMaxMailIdx = long.MinValue;
            mMinMailIdx = long.MaxValue;

            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqMailList v = new ReqMailList();
            v.idxMin = min;
            v.idxMax = max;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_MAIL_LIST);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        /// <summary>
        /// Adds one page of mail to MyInfo.listMailInfo and reports through mIsEndMailList whether
        /// more pages follow.
        /// </summary>
        public void OnMailList(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResMailList v = new ResMailList();
            v.errorCode = Helper.ReadUShort(br);

            // mIsResMailList is set before the error check, so a waiting coroutine wakes on errors
            // too; the error branch also sets mIsEndMailList to end its loop.
            mIsResMailList = true;
            if (v.errorCode == 0)
            {
                #region 수신 & 삭제할 메일 나누기
                v.cnt = Helper.ReadUShort(br);
                v.Als = new sMailInfo[v.cnt];
                for (int i = 0; i < v.Als.Length; i++)
                {
                    // Each sMailInfo reads its own fields from the reader. The page's lowest and
                    // highest indexes are tracked as the mails are read.
                    sMailInfo mail = new sMailInfo(br);
                    v.Als[i] = mail;

                    // Max, Min 인덱스 계산
                    if(mail.idx > mMaxMailIdx)
                    {
                         mMaxMailIdx = mail.idx;
                    }

                    if(mMinMailIdx > mail.idx)
                    {
                        mMinMailIdx = mail.idx;
                    }

                    // 만료 날짜 지난 메일들은 ID 수집
                    if (mReqAllMail && Helper.GetDateTime(mail.validDate) < DateTime.UtcNow)
                    {
                        // Only during the log-in download, a mail whose validDate is already
                        // before UtcNow is queued for deletion and kept out of listMailInfo.
                        lDeleteMail.Add(mail.idx);
                    }
                }
                #endregion 수신 & 삭제할 메일 나누기

                // A page of 64 or more mails counts as full, so another page is requested; fewer
                // than 64 ends the download. Example: a page of 64 followed by a page of 10 takes
                // two requests.
                if (v.cnt >= 64)
                {
                    mIsEndMailList = false;
                }
                else
                {
                    mIsEndMailList = true;
                }

                // 수신된 메일에서 삭제할 메일들 제외
                for (int i = v.Als.Length - 1; i >= 0; --i)
                {
                    // Mail is appended from the last read to the first, skipping any queued for
                    // deletion. The sort that follows leaves listMailInfo in ascending idx order,
                    // which IEMailNew relies on to find the newest index.
                    if (lDeleteMail.Contains(v.Als[i].idx) == false)
                        MonoSingleton<GameMgr>.Instance.MyInfo.listMailInfo.Add(v.Als[i]);
                }

                // 소트
                MonoSingleton<GameMgr>.Instance.MyInfo.listMailInfo.Sort((lv, rv) => { return lv.idx.CompareTo(rv.idx); });

                Events.Invoke(EventEnum.OnMailList);
            }
            else
            {
                mIsEndMailList = true;

                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_MAIL_LIST

        #region WS_MAIL_READ
        /// <summary>
        /// Marks mail as read; OnMailRead skips echoed entries of 0 or below.
        /// </summary>
        public void ReqMailRead(long[] lMailID)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqMailRead v = new ReqMailRead();
            v.mailidxs = lMailID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_MAIL_READ);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        public void OnMailRead(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResMailRead v = new ResMailRead();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqMailRead>(br);

            if (v.errorCode == 0)
            {
                for (int i = 0; i < v.req.mailidxs.Length; i++)
                {
                    if (v.req.mailidxs[i] <= 0) 
                        continue;
                    
                    sMailInfo mailInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetMail(v.req.mailidxs[i]);
                    // The value 1 is OR-ed into state, leaving the other bits as they were;
                    // OnMailItemTake ORs in 2.
                    mailInfo.state |= 1;
                }

                Events.Invoke<long[]>(EventEnum.OnMailRead, v.req.mailidxs);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_MAIL_READ

        #region WS_MAIL_ITEMTAKE
        /// <summary>
        /// Takes the items from the given mails; the reply lists what was received.
        /// </summary>
        public void ReqMailItemTake(long[] lMailID)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqMailItemTake v = new ReqMailItemTake();
            v.mailidxs = lMailID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_MAIL_ITEMTAKE);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        /// <summary>
        /// On success the received items are applied to MyInfo and the mails are marked as taken.
        /// </summary>
        public void OnMailItemTake(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResMailItemTake v = new ResMailItemTake();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqMailItemTake>(br);

            if (v.errorCode == 0)
            {
                // On success ten per-mail error codes follow, whatever the number of mails sent;
                // they are kept on v but not checked here.
                v.errorCode_take = new ushort[10];
                for (int i = 0; i < v.errorCode_take.Length; i++)
                {
                    v.errorCode_take[i] = Helper.ReadUShort(br);
                }

                v.II_cnt = Helper.ReadUShort(br);
                v.SIs = new UserInfo.sInvenInfo[v.II_cnt];
                for (int i = 0; i < v.SIs.Length; i++)
                {
                    v.SIs[i] = Helper.ReadStruct<UserInfo.sInvenInfo>(br);
                }

                for (int i = 0; i < v.SIs.Length; i++)
                {
                    // Each received item is applied by kind: pieces for which Helper.IsMaterial
                    // holds go to the material list, and IDs 13, 14, 12 and 11 go to AddGold,
                    // AddMoney, AddCashDia and AddFreeDia in that order. Any other ID is not
                    // applied locally.
                    if (Helper.IsMaterial(v.SIs[i].ID))
                    {
                        MonoSingleton<GameMgr>.Instance.MyInfo.AddMaterialInfo(v.SIs[i]);  
                    }
                    else if (v.SIs[i].ID == 13)
                    {
                        MonoSingleton<GameMgr>.Instance.MyInfo.AddGold(v.SIs[i].cnt);
                    }
                    else if (v.SIs[i].ID == 14)
                    {
                        MonoSingleton<GameMgr>.Instance.MyInfo.AddMoney(v.SIs[i].cnt);
                    }
                    else if (v.SIs[i].ID == 12)
                    {
                        MonoSingleton<GameMgr>.Instance.MyInfo.AddCashDia((ulong)v.SIs[i].cnt);
                    }
                    else if (v.SIs[i].ID == 11)
                    {
                        MonoSingleton<GameMgr>.Instance.MyInfo.AddFreeDia((ulong)v.SIs[i].cnt);
                    }
                }
                
                for (int i = 0; i < v.req.mailidxs.Length; i++)
                {
                    if (v.req.mailidxs[i] <= 0) continue;

                    sMailInfo mailInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetMail(v.req.mailidxs[i]);
                    mailInfo.state |= 2; // 우편물에 있는아이템을 서버에 이미 전달하였음.
                    for (int j = 0; j < mailInfo.mailItems.Length; j++)
                    {
                        // Each item slot of the mail is reset after taking, so the mail no longer
                        // carries its items.
                        mailInfo.mailItems[j].Reset();
                    }
                }

                Events.Invoke(EventEnum.OnMailItemTake, v.req.mailidxs, v.SIs);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_MAIL_ITEMTAKE

        #region WS_MAIL_DELETE
        // Delete
        public void ReqMailDelete(long[] lMailID)
        {
            // IEOnUserInfo passes batches of 10 indexes padded with -1.
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqMailDelete v = new ReqMailDelete();
            v.mailidxs = lMailID;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_MAIL_DELETE);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();
            Send(sPacket.Data);
        }

        /// <summary>
        /// Removes the echoed mails from MyInfo once the server accepts.
        /// </summary>
        public void OnMailDelete(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResMailDelete v = new ResMailDelete();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqMailDelete>(br);

            // Set before the error check, so the log-in delete loop moves on even when a batch
            // fails. On success every echoed index, -1 padding included, is passed to DeleteMail.
            mIsResDeleteMailList = true;
            if (v.errorCode == 0)
            {
                for (int i = 0; i < v.req.mailidxs.Length; i++)
                {
                    bool bSuccess = MonoSingleton<GameMgr>.Instance.MyInfo.DeleteMail(v.req.mailidxs[i]);
                }

                Events.Invoke(EventEnum.OnMailDelete);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_MAIL_DELETE

        #region MSG_WS_ON_MAIL_NEW
        /// <summary>
        /// Starts a coroutine that fetches mail newer than what MyInfo already holds; the body is
        /// not read.
        /// </summary>
        public void OnMailNew(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEMailNew(br));
        }

        /// <summary>
        /// Guards IEMailNew so a second notice that arrives while a fetch runs is dropped.
        /// </summary>
        private bool mIsMailNewResponse = false;
        private long mNewMailStartIdx;
        // Mail Read
        private bool mIsResMailList = false;
        /// <summary>
        /// Handshake flags between OnMailList or OnMailDelete and the waiting coroutines; each
        /// waiter clears the flag it used.
        /// </summary>
        private bool mIsEndMailList = false;
        private bool mReqAllMail = false;
        // Mail Delete
        private List<long> lDeleteMail = new List<long>();
        private bool mIsResDeleteMailList = false;

        /// <summary>
        /// Waits until IsProgress is false, so no other request is showing ShowProgess, then pages
        /// in mail from the newest index held. It uses the same list flags as the log-in download.
        /// </summary>
        private IEnumerator IEMailNew(BinaryReader br)
        {
            if (mIsMailNewResponse) yield break;
            while (MonoSingleton<UIMgr>.Instance.IsProgress)
                yield return null;

            mIsMailNewResponse = true;
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);
            // 현재 가지고 있는 메일 시작idx로 새로운 메일 요청
            if (MonoSingleton<GameMgr>.Instance.MyInfo.listMailInfo.Count == 0)
                mNewMailStartIdx = 0;
            else mNewMailStartIdx = MonoSingleton<GameMgr>.Instance.MyInfo.listMailInfo[MonoSingleton<GameMgr>.Instance.MyInfo.listMailInfo.Count - 1].idx;

            // Because listMailInfo is sorted ascending by idx, its last entry holds the highest
            // index, and 0 is used when the list is empty. Later pages pass that start as the
            // lower bound and mMinMailIdx as the upper.
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailList(mNewMailStartIdx, (long)0);
            while (true)
            {
                while (mIsResMailList == false)
                {
                    yield return null;
                }
                mIsResMailList = false;

                if (mIsEndMailList == true)
                {
                    mIsEndMailList = false;
                    break;
                }

                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMailList(mNewMailStartIdx, mMinMailIdx);
            }

            // After the last page, listeners and any open UIDialog are refreshed before the guard
            // and ShowProgess are released.
            Events.Invoke(EventEnum.OnMailNew);

            if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();

            mIsMailNewResponse = false;
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);
        }
        #endregion MSG_WS_ON_MAIL_NEW

        #region WS_BATTLESERVER_BROADCAST
        /// <summary>
        /// The body is a type byte, a 2-byte length and that many UTF-8 bytes of text, which is
        /// shown as a popup message. The type is read but does not change the display.
        /// </summary>
        public void OnBroadcast(BinaryReader br)
        {
            byte[] bytes = null;
            OnBroadcast v = new OnBroadcast();
            v.bcType = br.ReadByte();
            v.bcStrLength = Helper.ReadUShort(br);
            bytes = br.ReadBytes(v.bcStrLength);
            v.bcStr = System.Text.Encoding.UTF8.GetString(bytes);

            MonoSingleton<UIMgr>.Instance.ShowPopupMessage(v.bcStr);
        }
        #endregion WS_BATTLESERVER_BROADCAST

        #region WS_USER_LVUP
        /// <summary>
        /// curLv is the level before the upgrade; the reply echoes it and adds the rewards.
        /// </summary>
        public void ReqUserLvUp(ushort curLv)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqUserLvUp v = new ReqUserLvUp();
            v.curLv = curLv;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_USER_LVUP);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnUserLvUp(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResUserLvUp v = new ResUserLvUp();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqUserLvUp>(br);
            if (v.errorCode == 0)
            {
                // Rewards follow the echoed request only on success: an 8-byte gold amount and a
                // 4-byte free diamond amount, both added before LevelUp raises the level.
                v.rewardGold = (ulong)br.ReadInt64();
                v.rewardFreeDia = br.ReadInt32();

                int curLevel = MonoSingleton<GameMgr>.Instance.MyInfo.Level;

                MonoSingleton<GameMgr>.Instance.MyInfo.AddGold((long)v.rewardGold);
                MonoSingleton<GameMgr>.Instance.MyInfo.AddFreeDia((ulong)v.rewardFreeDia);
                MonoSingleton<GameMgr>.Instance.MyInfo.LevelUp();

                #region QuickSDK
                // Under the QUICKSDK publisher the new level is reported with updateRole; PID is
                // turned into a string by concatenation.
                if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
                {
                    quicksdk.GameRoleInfo gameRoleInfo = new quicksdk.GameRoleInfo();
                    gameRoleInfo.gameRoleBalance = "0";
                    gameRoleInfo.gameRoleID = MonoSingleton<GameMgr>.Instance.MyInfo.PID + "";
                    gameRoleInfo.gameRoleLevel = MonoSingleton<GameMgr>.Instance.MyInfo.Level.ToString();
                    gameRoleInfo.gameRoleName = MonoSingleton<GameMgr>.Instance.MyInfo.Name;
                    gameRoleInfo.partyName = string.Empty;
                    gameRoleInfo.serverID = "0";
                    gameRoleInfo.serverName = "0";
                    gameRoleInfo.vipLevel = "0";
                    gameRoleInfo.roleCreateTime = Helper.GetDateTime(MonoSingleton<GameMgr>.Instance.MyInfo.ServerDate).ToString();

                    gameRoleInfo.gameRoleGender = string.Empty;
                    gameRoleInfo.gameRolePower = string.Empty;
                    gameRoleInfo.partyId = string.Empty;
                    gameRoleInfo.professionId = string.Empty;
                    gameRoleInfo.profession = string.Empty;
                    gameRoleInfo.partyRoleId = string.Empty;
                    gameRoleInfo.partyRoleName = string.Empty;
                    gameRoleInfo.friendlist = string.Empty;

                    quicksdk.QuickSDK.getInstance().updateRole(gameRoleInfo);
                }
                #endregion QuickSDK

                // The analytics user level is set after LevelUp, so it receives the new value.
                Umeng.GA.SetUserLevel(MonoSingleton<GameMgr>.Instance.MyInfo.Level);

                Events.Invoke(EventEnum.OnUserLvUp);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_USER_LVUP

        #region WS_USER_NAME_SET
        public void ReqUserNameSet(string userName)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqUserNameSet v = new ReqUserNameSet();
            v.userName = userName;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_USER_NAME_SET);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// The echoed name is applied to MyInfo only when the error code is 0.
        /// </summary>
        public void OnUserNameSet(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResUserNameSet v = new ResUserNameSet();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqUserNameSet>(br);
           
            if (v.errorCode == 0)
            {
                MonoSingleton<GameMgr>.Instance.MyInfo.SetUserName(v.req.userName);
            }

            // The event is raised with the error code whether or not it is 0, and no popup is
            // shown; listeners handle both outcomes.
            Events.Invoke(EventEnum.OnUserNameSet, v.errorCode);
        }
        #endregion WS_USER_NAME_SET

        #region WS_USINGDECK_SET
        public void ReqUsingDeckSet(sbyte deckSlot)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqUsingDeckSet v = new ReqUsingDeckSet();
            v.deckSlot = deckSlot;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_USINGDECK_SET);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnUsingDeckSet(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResUsingDeckSet v = new ResUsingDeckSet();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqUsingDeckSet>(br);

            if (v.errorCode == 0)
            {
                // Only MyInfo's deck slot changes; no event is raised on success.
                MonoSingleton<GameMgr>.Instance.MyInfo.SetUsingDeckSlot(v.req.deckSlot);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_USINGDECK_SET

        #region WS_USERINFO_OTHER
        /// <summary>
        /// Asks for another player's profile by that player's UID.
        /// </summary>
        public void ReqUserInfoOther(int uID_other)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqUserInfoOther v = new ReqUserInfoOther();
            v.uID_other = uID_other;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_USERINFO_OTHER);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnUserInfoOther(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResUserInfoOther v = new ResUserInfoOther();
            v.errorCode = Helper.ReadUShort(br);
            v.req = Helper.ReadStruct<ReqUserInfoOther>(br);

            if (v.errorCode == 0)
            {
                // The other player's profile has a fixed layout read field by field: ID, a 65-byte
                // name, level, gold, money, moneyMax, win count, four characters, one dice, one
                // stand, the blue VIP struct and a card count.
                v.userInfo_other = new sUserInfo_Other();
                v.userInfo_other.uID = br.ReadInt32();
                byte[] bytes = br.ReadBytes(65);
                // The name is 65 bytes of UTF-8 padded with NULs, and the text before the first
                // NUL is kept. Example: the bytes of "abc" followed by 62 zeros give "abc".
                v.userInfo_other.userName = (Encoding.UTF8.GetString(bytes));
                v.userInfo_other.userName = v.userInfo_other.userName.Split('\0')[0];  // [2016.03.10] '\0' 타입해서 비교 추가
                v.userInfo_other.lv = (ushort)br.ReadInt16();
                v.userInfo_other.gold = (long)br.ReadInt64();
                v.userInfo_other.money = (long)br.ReadInt64();
                v.userInfo_other.moneyMax = (long)br.ReadInt64();
                v.userInfo_other.winCnt = br.ReadInt32();
                v.userInfo_other.CIs = new UserInfo.sCharacterInfo[4];
                for (int i = 0; i < 4; ++i )
                {
                    v.userInfo_other.CIs[i] = new UserInfo.sCharacterInfo();
                    v.userInfo_other.CIs[i].ID = br.ReadInt32();
                    v.userInfo_other.CIs[i].level = (ushort)br.ReadInt16();
                }
                v.userInfo_other.DI = new UserInfo.sDiceInfo();
                v.userInfo_other.DI.ID = br.ReadInt32();
                v.userInfo_other.DI.level = (ushort)br.ReadInt16();
                v.userInfo_other.SI = new UserInfo.sStandInfo();
                v.userInfo_other.SI.ID = br.ReadInt32();

                //QQ特权.
                v.userInfo_other.blueVip = Helper.ReadStruct<sBlueVipInfo>(br);
                v.userInfo_other.cardCnt = (Int16)br.ReadInt16();   // 보유 카드 개수

                // On success the profile opens in a pushed UILobbyUserInfo window; no event is
                // raised.
                var ui = MonoSingleton<UIMgr>.Instance.PushUI<UILobbyUserInfo>("UILobbyUserInfo", "Prefab/UI/Scene/Lobby/UILobbyUserInfo.prefab");
                ui.SetShow(v.userInfo_other);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_USERINFO_OTHER

        #region MSG_RS_RANKING_USERMONEY_GET
        /// <summary>
        /// lastRank is sent as given, and the reply echoes it back.
        /// </summary>
        public void ReqRankingUserMoney(int lastRank)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqRankingUserMoney v = new ReqRankingUserMoney();
            v.lastRank = lastRank;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_RS_RANKING_USERMONEY);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnRankingUserMoney(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResRankingUserMoney v = new ResRankingUserMoney();
            v.errorCode = (ushort)br.ReadInt16();
            v.req = Helper.ReadStruct<ReqRankingUserMoney>(br);

            if (v.errorCode == 0)
            {
                // bEnd is true for any non-zero byte. The ranking rows and the createDate after
                // them go whole to OnRankingUserMoney listeners; MyInfo is not changed.
                v.bEnd = (br.ReadByte() == 0) ? false : true;
                v.ri_cnt = (ushort)br.ReadInt16();
                v.RIs = new UserInfo.sRankingUserInfo[v.ri_cnt];
                for (int i = 0; i < v.ri_cnt; ++i)
                {
                    v.RIs[i] = Helper.ReadStruct<UserInfo.sRankingUserInfo>(br);
                }
                v.createDate = br.ReadInt32();
                
                Events.Invoke<ResRankingUserMoney>(EventEnum.OnRankingUserMoney, v);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion MSG_RS_RANKING_USERMONEY_GET

        #region QQ
        // QQ 특권 정보 갱신.
        public void OnBlueVipUpdate(BinaryReader br)
        {

            // A message-only popup is shown first; then, only while QQ reports a login, fresh blue
            // VIP data is requested through its API. The body is not read.
            MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyMsg, "blue vip", "Recv from master : blue vip update");

            if (QQ.Instance.IsLoggedIn())
            {
                QQ.Instance.GetAPI().RequestBlueVipInfo();
            }
        }

        // QQ 특권 레벨업 보상 받기.
        public void ReqBlueVipRewardRedeem()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqBlueVipRewardRedeem v = new ReqBlueVipRewardRedeem();
            v.vipLevel = 0; // sent but not use for now.

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_BLUE_VIP_REDEEM_REWARD);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }
        public void OnBlueVipRewardRedeem(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnBlueVipRewardRedeem(br));
        }

        /// <summary>
        /// The four redeem handlers share one scheme: read the item list, add every item whose card
        /// type is not Free_Dia, Cash_Dia, Gold or Money through AddMaterialInfo, which queues
        /// auto-creates, run the chain, then record the redeem in MyInfo and raise an event with
        /// every item, currencies included. Currencies are not added to MyInfo here, and
        /// ShowProgess is turned off before the chain rather than after it.
        /// </summary>
        private IEnumerator IEOnBlueVipRewardRedeem(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResBlueVipRewardRedeem resRedeem = new ResBlueVipRewardRedeem();
            resRedeem.errorCode = Helper.ReadUShort(br);
            resRedeem.req = Helper.ReadStruct<ReqBlueVipRewardRedeem>(br);

            if (resRedeem.errorCode == 0)
            {
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();

                // The count is read as Int16 and cast, and each item is read and sorted in the
                // same pass.
                ushort count = (ushort)br.ReadInt16();
                UserInfo.sInvenInfo[] invens = new UserInfo.sInvenInfo[count];

                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                
                for (int i = 0; i < count; i++)
                {
                    invens[i] = Helper.ReadStruct<UserInfo.sInvenInfo>(br);

                    switch (MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(invens[i].ID))
                    {
                        case GoodsType.Free_Dia:
                        case GoodsType.Cash_Dia:
                        case GoodsType.Gold:
                        case GoodsType.Money:
                            continue;
                        default:
                            mv.AddMaterialInfo(invens[i].ID, invens[i].cnt, lReqCreateChara, lReqCreateDice);
                            break;
                    }
                }

                // Auto Create
                if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                {
                    bReqCharaDice = true;
                    ReqUnregCharaDice();
                    while (bReqCharaDice) yield return null;
                }

                // The redeem is recorded in MyInfo only after the chain ends, so listeners see it
                // together with the created characters and dice.
                MonoSingleton<GameMgr>.Instance.MyInfo.RedeemBlueVipReward();
                Events.Invoke<UserInfo.sInvenInfo[]>(EventEnum.BlueVipRedeemReward, invens);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(resRedeem.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }

        // QQメ谋 奖历 橇府.
        public void ReqQQHallRedeemNew()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_QQHALL_REDEEM_NEW);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnQQHallRedeemNew(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnQQHallRedeemNew(br));
        }
        /// <summary>
        /// Same scheme as IEOnBlueVipRewardRedeem, but no echoed request sits between the error
        /// code and the items.
        /// </summary>
        private IEnumerator IEOnQQHallRedeemNew(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResQQHallRdeemNew resRedeem = new ResQQHallRdeemNew();
            resRedeem.errorCode = Helper.ReadUShort(br);

            if (resRedeem.errorCode == 0)
            {
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();

                ushort count = (ushort)br.ReadInt16();
                UserInfo.sInvenInfo[] invens = new UserInfo.sInvenInfo[count];
                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;

                for (int i = 0; i < count; i++)
                {
                    invens[i] = Helper.ReadStruct<UserInfo.sInvenInfo>(br);

                    switch (MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(invens[i].ID))
                    {
                        case GoodsType.Free_Dia:
                        case GoodsType.Cash_Dia:
                        case GoodsType.Gold:
                        case GoodsType.Money:
                            continue;
                        default:
                            mv.AddMaterialInfo(invens[i].ID, invens[i].cnt, lReqCreateChara, lReqCreateDice);
                            break;
                    }
                }

                // Auto Create
                if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                {
                    bReqCharaDice = true;
                    ReqUnregCharaDice();
                    while (bReqCharaDice) yield return null;
                }

                MonoSingleton<GameMgr>.Instance.MyInfo.QQHallRedeemNew();
                Events.Invoke<UserInfo.sInvenInfo[]>(EventEnum.QQHallRedeemNew, invens);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(resRedeem.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }

        // QQメ谋 榜骇 奖历 橇府.
        public void ReqQQHallRedeemLevel()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet sPacket = new Packet();

            sPacket.Push((UInt16)eNetMessageID.MSG_WS_QQHALL_REDEEM_LEVEL);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnQQHallRedeemLevel(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnQQHallRedeemLevel(br));
        }
        
        private IEnumerator IEOnQQHallRedeemLevel(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResQQHallRdeemLv resRedeem = new ResQQHallRdeemLv(); ;
            resRedeem.errorCode = Helper.ReadUShort(br);
            // The level is read right after the error code, even on failure, and on success passed
            // to QQHallRedeemLevel and to listeners with the items.
            resRedeem.lv = Helper.ReadUShort(br);

            if (resRedeem.errorCode == 0)
            {
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();

                ushort count = (ushort)br.ReadInt16();
                UserInfo.sInvenInfo[] invens = new UserInfo.sInvenInfo[count];

                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
               
                for (int i = 0; i < count; i++)
                {
                    invens[i] = Helper.ReadStruct<UserInfo.sInvenInfo>(br);

                    switch (MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(invens[i].ID))
                    {
                        case GoodsType.Free_Dia:
                        case GoodsType.Cash_Dia:
                        case GoodsType.Gold:
                        case GoodsType.Money:
                            continue;
                        default:
                            mv.AddMaterialInfo(invens[i].ID, invens[i].cnt, lReqCreateChara, lReqCreateDice);
                            break;
                    }
                }

                // Auto Create
                if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                {
                    bReqCharaDice = true;
                    ReqUnregCharaDice();
                    while (bReqCharaDice) yield return null;
                }

                MonoSingleton<GameMgr>.Instance.MyInfo.QQHallRedeemLevel(resRedeem.lv);
                Events.Invoke<ushort, UserInfo.sInvenInfo[]>(EventEnum.QQHallRedeemLevel, resRedeem.lv, invens);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(resRedeem.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }

        // QQ 대기실 데일리 보상 받기 [2015.09.21] 
        public void ReqQQHallRedeemDaily()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_QQHALL_REDEEM_DAILY);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnQQHallRedeemDaily(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnQQHallRedeemDaily(br));
        }

        private IEnumerator IEOnQQHallRedeemDaily(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResQQHallRedeemDaily resRedeem = new ResQQHallRedeemDaily();
            resRedeem.errorCode = Helper.ReadUShort(br);
            // A 4-byte time follows the error code in every reply and is stored through
            // QQHallRedeemDaily on success.
            resRedeem.time = br.ReadUInt32();

            if (resRedeem.errorCode == 0)
            {
                lReqCreateChara.Clear();
                lReqCreateDice.Clear();

                ushort count = (ushort)br.ReadInt16();
                UserInfo.sInvenInfo[] invens = new UserInfo.sInvenInfo[count];

                UserInfo mv = MonoSingleton<GameMgr>.Instance.MyInfo;
                
                for (int i = 0; i < count; i++)
                {
                    invens[i] = Helper.ReadStruct<UserInfo.sInvenInfo>(br);

                    switch (MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(invens[i].ID))
                    {
                        case GoodsType.Free_Dia:
                        case GoodsType.Cash_Dia:
                        case GoodsType.Gold:
                        case GoodsType.Money:
                            continue;
                        default:
                            mv.AddMaterialInfo(invens[i].ID, invens[i].cnt, lReqCreateChara, lReqCreateDice);
                            break;
                    }
                }

                // Auto Create
                if (lReqCreateChara.Count > 0 || lReqCreateDice.Count > 0)
                {
                    bReqCharaDice = true;
                    ReqUnregCharaDice();
                    while (bReqCharaDice) yield return null;
                }

                MonoSingleton<GameMgr>.Instance.MyInfo.QQHallRedeemDaily(resRedeem.time);
                Events.Invoke<UserInfo.sInvenInfo[]>(EventEnum.QQHallRedeemDaily, invens);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(resRedeem.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }

        #endregion

        #region WS_USER_TUTORIAL_STEP
        /// <summary>
        /// Reports tutorial progress with time_cost in seconds; steps at or below
        /// GameMgr.MainTutorial are not sent. The first report uses MyInfo.PassTime and later ones
        /// the time since the previous send. Example: a last send at second 1000 and now 1090 gives
        /// 90.
        /// </summary>
        public void ReqUserTutorialStep(sbyte tutorial)
        {
            if ((sbyte)MonoSingleton<GameMgr>.Instance.MainTutorial >= tutorial) return;

            int timeGap = 0;
            if (MonoSingleton<GameMgr>.Instance.lastTutorialSendTime == 0)
            {
                timeGap = MonoSingleton<GameMgr>.Instance.MyInfo.PassTime;
            }
            else
            {
                timeGap = Helper.GetSecondTime(System.DateTime.Now) - MonoSingleton<GameMgr>.Instance.lastTutorialSendTime;
            }
            // The send time is recorded before the request goes out, so the next gap is counted
            // from this send.
            MonoSingleton<GameMgr>.Instance.lastTutorialSendTime = Helper.GetSecondTime(System.DateTime.Now);

            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqUserTutorialStep v = new ReqUserTutorialStep();
            v.tutorial = tutorial;
            v.time_cost = timeGap;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_USER_TUTORIAL_STEP);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnUserTutorialStep(BinaryReader br)
        {
            MonoSingleton<AppMgr>.Instance.StartCoroutine(IEOnUserTutorialStep(br));
        }

        /// <summary>
        /// Reads packetSize bytes, the value OnRecieve stored from the header, and maps them onto
        /// ResUserTutorialStep in one block instead of field by field.
        /// </summary>
        private IEnumerator IEOnUserTutorialStep(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            byte[] bytes = br.ReadBytes(packetSize);
            ResUserTutorialStep v = Helper.PtrToStructure<ResUserTutorialStep>(bytes);

            if (v.errorCode == 0)
            {
                // During an in-game tutorial only MyInfo.Tutorial is set, and BasePlayScene is
                // told the step ended when MainTutorial is one of the five _End values. Outside it
                // the step is set and OnUserTutorialStep is raised with it.
                if(MonoSingleton<GameMgr>.Instance.IsInGameTutorial())
                {
                    // 게임내부 튜토리얼 : 여기에선 응답에 대한 별도 조작 없슴 ( 다음 진입시 정보 서버 전송용 )
                    MonoSingleton<GameMgr>.Instance.MyInfo.Tutorial = v.tutorial;

                    if (MonoSingleton<GameMgr>.Instance.MainTutorial == GameMgr.eMainTutorial.FirstPlayTutorial_End ||
                        MonoSingleton<GameMgr>.Instance.MainTutorial == GameMgr.eMainTutorial.CombineBackPlayTutorial_End ||
                        MonoSingleton<GameMgr>.Instance.MainTutorial == GameMgr.eMainTutorial.CrossRoadPlayTutorial_End ||
                        MonoSingleton<GameMgr>.Instance.MainTutorial == GameMgr.eMainTutorial.ItemAttackPlayTutorial_End ||
                        MonoSingleton<GameMgr>.Instance.MainTutorial == GameMgr.eMainTutorial.UseSkillPlayTutorial_End )
                    {
                        MonoSingleton<BasePlayScene>.Instance.OnEndTutorialStep(v);
                    }
                }
                else
                {
                    // 메인 튜토리얼
                    MonoSingleton<GameMgr>.Instance.MyInfo.Tutorial = v.tutorial;
                    Events.Invoke<sbyte>(EventEnum.OnUserTutorialStep, v.tutorial);
                }  
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
            yield break;
        }
        #endregion WS_USER_TUTORIAL_STEP

        #region WS_USER_NAME_RECOMMNAD
        public void ReqUserNameRecommand(sbyte languageType)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            ReqUserNameRecommand v = new ReqUserNameRecommand();
            v.languageType = languageType;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_USER_NAME_RECOMMNAD);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        public void OnUserNameRecommand(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            ResUserNameRecommand v = new ResUserNameRecommand();
            v.errorCode = (ushort)br.ReadInt16();

            if (v.errorCode == 0)
            {
                // A 1-byte count is followed by that many 65-byte UTF-8 names, each cut at its
                // first NUL; the array goes to OnUserNameRecommand listeners.
                v.cnt = (sbyte)br.ReadByte();
                v.userNames = new string[v.cnt];
                for (int i = 0; i < v.cnt; ++i)
                {
                    byte[] bytes = br.ReadBytes(65);
                    v.userNames[i] = Encoding.UTF8.GetString(bytes);
                    v.userNames[i] = v.userNames[i].Split('\0')[0]; // [2016.03.10] '\0' 타입해서 비교 추가
                }

                Events.Invoke<string[]>(EventEnum.OnUserNameRecommand, v.userNames);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_USER_NAME_RECOMMNAD

        #region WS_ON_GOLD_BATTLE_TIMES
        /// <summary>
        /// The body is a 2-byte count, then that many entries of a channel byte and two 2-byte
        /// times, open then close. Only a count above 0 replaces MyInfo.resGoldBattleTimes and
        /// raises the event; 0 or a negative count leaves the stored times as they were.
        /// </summary>
        public void OnGoldBattleTimes(BinaryReader br)
        {
            ResGoldBattleTimes v = new ResGoldBattleTimes();
            v.count = (short)br.ReadInt16();

            if(v.count > 0)
            {
                v.channel = new byte[v.count];
                v.openTime = new short[v.count];
                v.closeTime = new short[v.count];

                for (int i = 0; i < v.count; i++)
                {
                    v.channel[i] = (byte)br.ReadByte();
                    v.openTime[i] = (short)br.ReadInt16();
                    v.closeTime[i] = (short)br.ReadInt16();
                }

                MonoSingleton<GameMgr>.Instance.MyInfo.resGoldBattleTimes = v;
                Events.Invoke<ResGoldBattleTimes>(EventEnum.OnGoldBattleTimes, v);
            }
        }
        #endregion WS_ON_GOLD_BATTLE_TIMES

        #region WS_USER_CHANNEL_NOTICE
        /// <summary>
        /// Sends the channel notice setting; the reply echoes it.
        /// </summary>
        public void ReqUserChannelNotice(sbyte channelNotice)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            sReqUserChannelNotice v = new sReqUserChannelNotice();
            v.channelNotice = channelNotice;

            Packet sPacket = new Packet();
            sPacket.Push((UInt16)eNetMessageID.MSG_WS_USER_CHANNEL_NOTICE);
            byte[] content = Helper.StructureToPtr(v);
            sPacket.Push(content, content.Length);
            sPacket.UpdateHeader();

            Send(sPacket.Data);
        }

        /// <summary>
        /// The setting reaches MyInfo only from the echoed request in a successful reply.
        /// </summary>
        public void OnUserChannelNotice(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            sResUserChannelNotice v = new sResUserChannelNotice();
            v.errorCode = (ushort)br.ReadInt16();

            if (v.errorCode == 0)
            {
                // The echoed setting is read only on success and copied into MyInfo.ChannelNotice.
                v.req = Helper.ReadStruct<sReqUserChannelNotice>(br);

                MonoSingleton<GameMgr>.Instance.MyInfo.ChannelNotice = v.req.channelNotice;

                Events.Invoke(EventEnum.OnUserChannelNotice);
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(v.errorCode, delegate () {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                });
            }
        }
        #endregion WS_USER_CHANNEL_NOTICE

        #endregion PACKET_SEND_AND_RECEIVE

        #region INTERNAL
        private bool NetError(BinaryReader br)
        {
            // Reads a 1-byte error code. Codes 0 and 73 return false with no popup; any other code
            // shows its popup, sets Wait so OnRecieve drops every later packet, and returns true.
            byte errorCode = br.ReadByte();
            if (errorCode == 0)
            {
                return false;
            }
            else if (errorCode == 73)
            {
                return false;
            }
            MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(errorCode);
            Wait = true;
            return true;
        }
        #endregion INTERNAL

        #region CALLBACK
        /// <summary>
        /// Callback delegate types; CallAfterResponse is the type of the three callBack fields at
        /// the top of the class.
        /// </summary>
        public delegate void CallAfterResponse(object obj);
        public delegate void CallAfterError(int errorCode, string error);
        public delegate void CallAfterFinish();
        #endregion CALLBACK
    }
}
