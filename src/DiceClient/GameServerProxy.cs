/*
 * Turns binary packets from the battle server into calls on the play scene and game manager, and
 * builds and sends the client's own battle requests. Two entry points parse the same 4-byte
 * header: OnRecieve handles packets from the battle server and OnRelayRecieve handles relayed chat
 * and skill notices. Both leave the body length in packetSize, and each handler then reads exactly
 * that many bytes and maps them onto a struct. Most handlers run after Lock, which makes OnRecieve
 * refuse later packets until a request method such as ReqMovePawn or ReqUseKeepCard calls Unlock.
 * A re-entry reply rebuilds the board into the public properties and switches to the play scene,
 * and the ReEnter flag then mutes some messages until a later protocol arrives.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;


namespace DiceClient
{
    /// <summary>
    /// Keeps per-connection battle state across packets: the current header, the receive lock
    /// inherited from ServerProxy, the re-entry snapshot and the pending-request flag.
    /// </summary>
    public class GameServerProxy : ServerProxy
    {
        /// <summary>
        /// Body length of the packet being handled, i.e. the header's size field minus the 4 header
        /// bytes. OnRecieve and OnRelayRecieve both overwrite it, and handlers rely on it still
        /// holding the value for their own packet.
        /// </summary>
        private ushort  packetSize;
        /// <summary>
        /// Message id of the packet being handled; OnRecieve copies it into BeforeProtocol once its
        /// handler has run.
        /// </summary>
        private eNetMessageID protocol;
        /// <summary>
        /// Set by MSG_BS_ON_END_GAME. From then on OnRecieve returns true at once without reading
        /// anything, and nothing in this class sets it back to false.
        /// </summary>
        private bool    isGameEnd = false;
        private long    battleId;
        #region ReEnter
        /// <summary>
        /// Starts with the receive lock open, no skill or item request pending, not re-entering and
        /// no previous protocol.
        /// </summary>
        public GameServerProxy()
        {
            lockRecieve = false;
            RequestingUseSkill = false;
            ReEnter = false;
            ReEnterFirstAddMana = false;
            BeforeProtocol = eNetMessageID.MSG_NULL;
        }
        /// <summary>
        /// Protocol of the last packet OnRecieve dispatched. Packets dropped by the lock or ignored
        /// after game end do not update it, and the relay path never touches it.
        /// </summary>
        public eNetMessageID BeforeProtocol { get; private set; }
        /// <summary>
        /// True from ReqUseSkill, ReqUseItemCard or ReqDiscardItemCard until OnUseSkill,
        /// OnUseItemCard or OnDiscardItemCard clears it. It is one flag for skills and item cards
        /// alike, so a pending skill also makes ReqUseItemCard return without sending.
        /// </summary>
        public bool RequestingUseSkill { get; private set; }
        /// <summary>
        /// True from a re-entry reply until OnRecieve sees a protocol id above 1513; while true,
        /// relay messages are dropped and OnEndLoading skips the intro.
        /// </summary>
        public bool ReEnter { get; private set; }
        /// <summary>
        /// The properties from here to PlayerInfos are filled only by ResReEnterRoom and hold the
        /// server's snapshot of a match being rejoined.
        /// </summary>
        public sBattleInfo BattleInfo { get; private set; }
        public sCarriageInfo[] CarriageInfos { get; private set; }
        public sVisionInfo[] VisionInfos { get; private set; }
        public sbyte[] MineOnNodeIds { get; private set; }
        public sbyte[] SpringOnNodeIds { get; private set; }
        /// <summary>
        /// Parallel to ChanceCardIds: entry i of this array is the board node and entry i of
        /// ChanceCardIds is the card placed there.
        /// </summary>
        public sbyte[] ChanceCardNodeIds { get; private set; }
        public sFlypaperInfo[] FlypaperInfos { get; private set; }
        public int[] ChanceCardIds { get; private set; }
        /// <summary>
        /// Each entry's itemCardIds stays null when the server reported zero or a negative count of
        /// item cards for that player.
        /// </summary>
        public sReEnterPlayerInfo[] PlayerInfos { get; private set; }
        /// <summary>
        /// Set true by ResReEnterRoom; the setter is public so the scene can clear it once the
        /// first mana update after rejoining is handled.
        /// </summary>
        public bool ReEnterFirstAddMana { get; set; }
        
        #endregion

        //릴레이 서버에서 받은 메시지 처리(BS서버 인증 후)
        protected override void OnRelayRecieve(byte[] packet)
        {
            // The header is 2-byte size then 2-byte id, read little-endian by BinaryReader. A size
            // field of 10 leaves packetSize 6 for the handler to read.
            MemoryStream ms = new MemoryStream(packet);
            BinaryReader br = new BinaryReader(ms);

            // 프로토콜 받기
            packetSize = br.ReadUInt16();
            protocol = (eNetMessageID)br.ReadUInt16();
            packetSize -= 4;

            // The replay log stamps every relay packet, including those the ReEnter check then
            // drops.
            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.Server, protocol.ToString(), packet);

            // Relay packets ignore both the receive lock and isGameEnd; only a pending re-entry
            // stops them. Ids outside these four cases are logged and skipped without any error
            // handling.
            if (ReEnter == false)
            {
                switch (protocol)
                {
                    case eNetMessageID.MSG_PONG:
                        ResPong();
                        break;
                    case eNetMessageID.MSG_BS_SPEECH:
                        ResSpeech(br);
                        break;
                    case eNetMessageID.MSG_BS_USING_SKILL:
                        ResUsingSkill(br);
                        break;
                    case eNetMessageID.MSG_BS_ON_GA_PLAYER_GAMEPOINT:
                        OnGAUpdateScore(br);
                        break;
                }
            }

            // Closing the reader and then the stream releases the buffer; handlers must not keep
            // the reader beyond this call.
            br.Close();
            ms.Close();
        }

        //BS서버에서 받은 메시지 처리
        public override bool OnRecieve(byte[] packet)
        {
            // Returns true here, not false, so after the game ends every packet counts as handled
            // while nothing is parsed or logged.
            if (isGameEnd)
            {
                return true;
            }

            bool success = true;
            MemoryStream ms = new MemoryStream(packet);
            BinaryReader br = new BinaryReader(ms);

            // 프로토콜 받기
            packetSize = br.ReadUInt16();
            protocol = (eNetMessageID)br.ReadUInt16();
            packetSize -= 4;

            // With the lock held, the only packet let through is the one named by LockExcept; with
            // no exception set (MSG_NULL) every packet is refused. A refused packet is neither
            // logged nor dispatched, and OnRecieve returns false for it.
            if (lockRecieve)
            {
                if(lockExceptProtocol == eNetMessageID.MSG_NULL || lockExceptProtocol != protocol)
                {                    
                    br.Close();
                    ms.Close();
                    return false;
                }
            }

            // Only packets that got past the lock reach the replay log.
            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.Server, protocol.ToString(), packet);
                        
            // The id test runs before dispatch, so the first packet with an id above 1513 is
            // already handled with ReEnter false. Loading-end, 1512 per the case comment below,
            // keeps the flag set and so reaches OnEndLoading while ReEnter is still true.
            if (ReEnter && (ushort)protocol > 1513)
            {
                ReEnter = false;
            }


            // Most cases call Lock before the handler, so the handler, or scene code it calls
            // right away, can call Unlock to reopen the lock for the same packet. Cases without
            // Lock leave the lock as they found it.
            switch (protocol)
            {
                // (MSG_BS_ON_START_GAME : 모든 유저가 맵, 캐릭터 교환 후 시작)
                case eNetMessageID.MSG_BS_ON_START_GAME:
                    OnStartGame(br);
                    break;                

                // 1512 (MSG_BS_ON_LOADING_END : 모든 유저가 로딩 종료)
                case eNetMessageID.MSG_BS_ON_LOADING_END:
                    OnEndLoading(br);
                    break;   

                // (MSG_BS_ON_SELECT_ORDERING_CARD : 한 유저가 카드 선택)
                case eNetMessageID.MSG_BS_ON_SELECT_ORDERING_CARD:
                    OnSelectOrderingCard(br);
                    break;

                // (MSG_BS_ON_BEGIN_TURN : 턴의 시작)
                case eNetMessageID.MSG_BS_ON_BEGIN_TURN:  
                    Lock();
                    OnBeginTurn(br);
                break;

                // (MSG_BS_ON_GA_PLAYER_MANA : 마나 갱신)
                case eNetMessageID.MSG_BS_ON_GA_PLAYER_MANA:
                    OnGAPlayerMana(br);
                    break;

                // (MSG_BS_ON_END_TURN : 턴의 종료)
                case eNetMessageID.MSG_BS_ON_END_TURN:
                    Lock();
                    OnEndTurn(br);
                    break;

                // 1541 (MSG_BS_ASK_DICE_NUMBER : 주사위 번호 요청)
                case eNetMessageID.MSG_BS_ASK_DICE_NUMBER:
                    // 주사위 버튼 보여주기
                    AskDiceNumber(br);
                    break;
                // (MSG_BS_ON_DICE_NUMBER : 주사위 번호 응답)
                case eNetMessageID.MSG_BS_ON_DICE_NUMBER:
                    Lock();
                    // 주사위 보내주기
                    OnDiceNumber(br);
                    break;

                // 1561 (MSG_BS_ASK_MOVE_CHARACTER : 이동가능한 말 보여주기)  
                case eNetMessageID.MSG_BS_ASK_MOVE_CHARACTER:
                    Lock();
                    AskMovePawn(br);
                    break;

                case eNetMessageID.MSG_BS_ON_MOVE_CHARACTER:
                    OnMovePawn(br);
                    break;


                // (MSG_BS_ON_GA_CARRIAGE_MOVE_DICE_START : 마차생성)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_DICE_START:
                    Lock();
                    OnGAMoveDiceStart(br);
                    break;
                // (MSG_BS_ON_GA_CARRIAGE_MOVE_DICE : 마차이동)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_DICE:
                    Lock();
                    OnGAMoveDice(br);
                    break;
                // (MSG_BS_ON_GA_CARRIAGE_MOVE_SKILL : 스킬사용- 마차이동)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_SKILL:
                    Lock();
                    OnGAMoveSkill(br);
                    break;

                //(MSG_BS_ON_GA_CARRIAGE_MOVE_SPRING : 스프링위에 있을 때 시작, 도착지점에 스프링이 설치되었을 때 도착 시)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_SPRING:
                    // Here Lock runs after the handler, so any Unlock that OnMoveSpring makes
                    // before returning is undone and the lock ends up held.
                    OnGAMoveSpring(br);
                    Lock();
                    break;

                //(MSG_BS_ON_GA_CARRIAGE_MOVE_SEPARATE : 비사치기, 어위불통: 말이 마차에서 분리)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_SEPARATE:
                    OnGAMoveSeparate(br);
                    break;

                // (MSG_BS_ON_GA_CARRIAGE_ADD_CHARACTER : 마차에 말 추가)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_ADD_CHARACTER:
                    Lock();
                    OnGAAddPawn(br);
                    break;

                // (MSG_BS_ON_GA_CARRIAGE_COMBINE : 마차 합체)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_COMBINE:
                    Lock();
                    OnGACombine(br);
                    break;

                // (MSG_BS_ON_GA_CARRIAGE_GOAL : 마차 골)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_GOAL:
                    Lock();
                    OnGAComplete(br);
                    break;


                // 1581 (MSG_BS_ASK_DICE_END : 주사위 굴리기 완료 요청)
                case eNetMessageID.MSG_BS_ASK_DICE_END:
                    Lock();
                    AskDiceEnd(br);
                    break;
                // (MSG_BS_ON_DICE_END : 주사위 굴리기 완료 응답)
                case eNetMessageID.MSG_BS_ON_DICE_END:
                    Lock();
                    OnDiceEnd(br);
                    break;

                // 1551 (MSG_BS_ASK_USE_B_CHANCE_CARD : 찬스카드 사용요청)
                case eNetMessageID.MSG_BS_ASK_USE_B_CHANCE_CARD:
                    Lock();
                    AskBeforeChanceCard(br);
                    break;
                // (MSG_BS_ON_USE_B_CHANCE_CARD : 찬스카드 사용응답)
                case eNetMessageID.MSG_BS_ON_USE_B_CHANCE_CARD:
                    OnUseBeforeChanceCard(br);
                    break;
                // 1571 (MSG_BS_ASK_USE_A_CHANCE_CARD : 찬스카드 사용요청)
                case eNetMessageID.MSG_BS_ASK_USE_A_CHANCE_CARD:
                    Lock();
                    AskAfterChanceCard(br);
                    break;
                // (MSG_BS_ON_USE_A_CHANCE_CARD : 찬스카드 사용응답)
                case eNetMessageID.MSG_BS_ON_USE_A_CHANCE_CARD:
                    OnUseAfterChanceCard(br);
                    break;

                // (MSG_BS_ON_GA_CARRIAGE_SETBUF : 버프 받기)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_SETBUF:
                    Lock();
                    OnGASetPawnBuf(br);
                    break;
                // (MSG_BS_ON_GA_CARRIAGE_POSITION_CHANGE : 힘이 센 말과 짐말과의 위치 바꿈)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_POSITION_CHANGE:
                    Lock();
                    OnGAPositionChange(br);
                    break;

                // (MSG_BS_ASK_USE_KEEPBUFSLOT : 킵카드 요청)
                case eNetMessageID.MSG_BS_ASK_USE_KEEPBUFSLOT:
                    Lock();
                    AskUseKeepBuf(br);
                    break;

                // (MSG_BS_ON_USE_KEEPBUFSLOT : 킵카드 응답)
                case eNetMessageID.MSG_BS_ON_USE_KEEPBUFSLOT:
                    OnUseKeepCard(br);
                    break;

                // 마차 -> 말로
                // (MSG_BS_ON_GA_CARRIAGE_DEATH_MOVEAT : 마차 Death -> 이동시)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_MOVEAT:
                    Lock();
                    OnGADeathMoveAt(br);
                    break;
                // (MSG_BS_ON_GA_CARRIAGE_DEATH_MINE : 마차 Death -> 이동시)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_MINE:
                    Lock();
                    OnGADeathMine(br);
                    break;
                // (MSG_BS_ON_GA_CARRIAGE_DEATH_SKILL : 마차 Death -> 스킬사용)
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_SKILL:
                    Lock();
                    OnGADeathSkill(br);
                    break;

                case eNetMessageID.MSG_BS_ON_GA_EXTRADICE_ATTACK:
                    OnGAExtraDiceOnAttack(br);
                    break;

                //(MSG_BS_ON_USE_SKILL : 스킬 사용)
                case eNetMessageID.MSG_BS_ON_USE_SKILL:                    
                    Lock();
                    OnUseSkill(br);
                    break;

                // 추가된 스킬
                case eNetMessageID.MSG_BS_ON_GA_PLAYER_SET_VISION:
                    Lock();
                    OnGAPlayerVision(br);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_MINE_INSTALL:
                    Lock();
                    OnGAMineInstall(br);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_SPRING_INSTALL:
                    Lock();
                    OnGASpringInstall(br);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_PLAYER_INIT_SKILL_COOL_TIME:
                    Lock();
                    OnGAResetSkillCoolTime(br);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_PLAYER_SET_BIGWIN:
                    Lock();
                    OnGASetBigWin(br);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_PLAYER_SET_KEEPBUF:
                    Lock();
                    OnGASetKeepBuf(br);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_PLAYER_SET_BUF:
                    OnGASetPlayerBuf(br);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_CHANCECARD_INSTALL:
                    Lock();
                    OnGAChanceCardInstall(br);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_GLUE_INSTALL:
                    Lock();
                    OnGAGlueInstall(br);
                    break;

                // These three ids are accepted and do nothing; listing them keeps them away from
                // the default case, which would read their body as an error code.
                case eNetMessageID.MSG_BS_ON_GA_EXTRADICE_CHANCECARD:
                    break;
                case eNetMessageID.MSG_BS_ON_GA_EXTRADICE_DOUBLE:
                    break;
                case eNetMessageID.MSG_BS_ON_GA_EXTRADICE_SKILL:
                    break;    

                case eNetMessageID.MSG_BS_ON_USE_ITEMCARD:
                    OnUseItemCard(br);
                    break;
                case eNetMessageID.MSG_BS_ON_DISCARD_ITEMCARD:
                    OnDiscardItemCard(br);
                    break;

                case eNetMessageID.MSG_BS_ON_GA_PLAYER_ADD_ITEMCARD:
                    Lock();
                    OnGAAddItemCard(br);
                    break;

                // The auth reply runs without Lock, so a re-entry request sent from it leaves the
                // lock open until its own reply arrives and takes it.
                case eNetMessageID.MSG_BS_AUTH:
                    ResBSAuth(br);
                    break;

                case eNetMessageID.MSG_BS_RE_ENTER_ROOM:
                    Lock();
                    ResReEnterRoom(br);
                    break;


                // --------------------------------------------- //

                // (MSG_BS_ON_GA_PLAYER_BONUS_MONEY : 보너스 머니)
                case eNetMessageID.MSG_BS_ON_GA_PLAYER_BONUS_MONEY:
                    Lock();
                    OnGAPlayerBonusMoney(br);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_PLAYER_REPAIR_MONEY: 
                    Lock();
                    OnGAPlayerRepairMoney(br);
                    break;
                
                case eNetMessageID.MSG_BS_ON_END_GAME:
                    // The flag is set before the handler so that every packet after this one is
                    // ignored, even if EndGame starts new work.
                    isGameEnd = true;
                    Lock();
                    OnEndGame(br);
                    break;
                
                default:
                    // Any id without a case is treated as an error reply: its first two body bytes
                    // are taken as an error code, and a real error makes OnRecieve return false.
                    success = !NetError(br);
                    break;
            }

            br.Close();
            ms.Close();

            // Recorded after the handler, so code called from a handler still sees the previous
            // protocol in BeforeProtocol.
            BeforeProtocol = protocol;

            return success;
        }

        /// <summary>
        /// Returns true only for an error that needs the user's attention. Code 0 and the two
        /// listed codes return false, so the packet counts as handled. Any other code shows the
        /// network error popup, whose callback goes to the title scene, and locks reception.
        /// </summary>
        private bool NetError(BinaryReader br)
        {
            ushort errorCode = br.ReadUInt16();
            if (errorCode == 0)
            {
                return false;
            }

            if( errorCode == (ushort)eNetErrorCode.ERR_BC_CHANGE_PLAY_TURN )
            {
                // A turn-change error is not fatal; the client drops its pending ordering-card
                // choice and carries on.
                MonoSingleton<BasePlayScene>.Instance.CancelSelectOrderingCard();
                return false;
            }
            else if (errorCode == (ushort)eNetErrorCode.ERR_BATTLE_SET_BIGWIN_DELAY)
            {
                return false;
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(errorCode, ServerProxyMgr.EnterTitleScene);
                // Locking here keeps game packets from running while the error popup is open.
                Lock();
                return true;
            }
        }

        /// <summary>
        /// Builds a ushort from the first two bytes of a block using BitConverter, so byte order
        /// follows the platform. It needs at least two bytes and is used only by ResReEnterRoom.
        /// </summary>
        private ushort GetError(byte[] bytes)
        {
            byte[] data = new byte[2];
            data[0] = bytes[0];
            data[1] = bytes[1];
            return System.BitConverter.ToUInt16(data, 0);
        }
        
        #region UI

        /// <summary>
        /// Only sets the flag; any LockExcept exception already set stays in force. Each call is
        /// stamped in the replay log.
        /// </summary>
        public void Lock()
        {
            lockRecieve = true;
            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Lock");
        }
        /// <summary>
        /// Names the single protocol that OnRecieve still accepts while locked. It does not lock by
        /// itself, and Unlock resets it to MSG_NULL.
        /// </summary>
        public void LockExcept(eNetMessageID protocol)
        {
            lockExceptProtocol = protocol;
        }
        /// <summary>
        /// Clears the exception first and then the lock, so an exception never carries over into
        /// the next Lock.
        /// </summary>
        public void Unlock()
        {
            lockExceptProtocol = eNetMessageID.MSG_NULL;
            lockRecieve = false;
            MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "Unlock");
        }
        #endregion

        #region PING
        /// <summary>
        /// Ping has no body: only the message id is pushed before UpdateHeader, the same order
        /// every request in this class follows.
        /// </summary>
        public void ReqPing()
        {
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_PING);
            packet.UpdateHeader();
            Send(packet.Data);
        }

        /// <summary>
        /// Pong comes through the relay path and only updates the on-screen app info.
        /// </summary>
        public void ResPong()
        {
            MonoSingleton<UIMgr>.Instance.AppInfoDisplay.ResBSPong();
        }
        #endregion

        #region RELAY : BS_AUTH
        // 1500
        public void ReqBSAuth()
        {
            // The progress indicator stays up until ResBSAuth hides it on any reply.
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);
            sReqBSAuth sReqBSAuth = new sReqBSAuth();
            sReqBSAuth.protocolVer_major = Constants.PROTOCOL_VER_MAJOR;
            sReqBSAuth.protocolVer_minor = Constants.PROTOCOL_VER_MINOR;

            // The request carries the protocol version constants, the battle key held by AppMgr
            // and the local user's UID, serialized as one struct after the message id.
            sReqBSAuth.serverKey = MonoSingleton<AppMgr>.Instance.battleKey;
            sReqBSAuth.uID = MonoSingleton<GameMgr>.Instance.MyInfo.UID;

            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_AUTH);

            byte[] buffer = Helper.StructureToPtr(sReqBSAuth);
            packet.Push(buffer, buffer.Length);
            packet.UpdateHeader();

            Send(packet.Data);
        }

        /// <summary>
        /// On success reads a 4-byte server date after the error code and starts the replay log. A
        /// code asking for re-entry starts the rejoin request, one error sends the user to the
        /// lobby after an OK popup, and any other code shows the network error popup.
        /// </summary>
        public void ResBSAuth(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            sResBSAuth sResBSAuth = new sResBSAuth();
            sResBSAuth.errorCode = Helper.ReadUShort(br);

            if (sResBSAuth.errorCode == 0)
            {
                 // The server date is read only on success because the reply body stops at the
                 // error code otherwise.
                 sResBSAuth.serverDate = br.ReadInt32();
                 // Local replay: the match is recorded from here on.
                 MonoSingleton<LocalRePlay>.Instance.CreateLog();
            }
            else
            {
                switch ((eNetErrorCode)sResBSAuth.errorCode)
                {
                    case eNetErrorCode.ERR_BS_NEED_RE_ENTER_ROOM:
                        ReqReEnterRoom();
                        break;

                    case eNetErrorCode.ERR_WS_USER_WB_AUTO_R:
                        MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Notice, 
                            NJGLocalization.Get("ui_reenter_error_endgame"), () => 
                        {
                            MonoSingleton<UIMgr>.Instance.ChangeScene("Lobby", "Lobby", "Prefab/UI/Scene/Lobby/UILobby.prefab");
                        });
                        break;

                    default:
                        MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
                        MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(sResBSAuth.errorCode, 
                            ServerProxyMgr.EnterTitleScene);
                        break;
                }             
            }
        }
        #endregion

        #region RELAY : 1501 재접속        
        /// <summary>
        /// Sends the local UID right after the message id with no struct; the reply is handled by
        /// ResReEnterRoom, after OnRecieve has already taken the lock.
        /// </summary>
        public void ReqReEnterRoom()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_RE_ENTER_ROOM);
            packet.Push(MonoSingleton<GameMgr>.Instance.MyInfo.UID);
            packet.UpdateHeader();
            Send(packet.Data);
        }

        /// <summary>
        /// Reads the rejoin snapshot in a fixed order with no tags: reply header, battle info,
        /// carriages, vision, mines, players, springs, chance cards and flypapers. Every count
        /// comes from the stream, so a change on the server side must be mirrored here in the same
        /// order. On success the lock taken on dispatch stays held and the play scene is loaded.
        /// </summary>
        private void ResReEnterRoom(BinaryReader br)
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            // Both flags are set before the error check, so they stay true even when the rejoin
            // fails.
            ReEnter = true;
            ReEnterFirstAddMana = true;

            int size;
            byte[] data;

            // Reads the whole fixed-size reply header, although only its first two bytes are used
            // for the error code.
            size = Marshal.SizeOf(typeof(sOnReEnterRoom));
            data = br.ReadBytes(size);
            // The reply starts with a 2-byte error code. On failure the client goes back to the
            // lobby on the lobby link it rejoined through, and unlocks.
            ushort errorCode = GetError(data);
            if (errorCode != 0)
            {
                MonoSingleton<UIMgr>.Instance.ChangeScene("Lobby", "Lobby", "Prefab/UI/Scene/Lobby/UILobby.prefab");
                Unlock();
                return;
            }

            size = Marshal.SizeOf(typeof(sBattleInfo));
            data = br.ReadBytes(size);
            BattleInfo = Helper.PtrToStructure<sBattleInfo>(data);
        

            // Ante and map come from the battle info before the variable-length sections.
            MonoSingleton<GameMgr>.Instance.SetAnte(BattleInfo.ante);
            MonoSingleton<GameMgr>.Instance.MapId = BattleInfo.roomInfoHeader.mapId;

            // Each carriage record is a 2-byte size, three signed bytes, a pawn count, that many
            // fixed-size pawn structs and exactly 4 buff bytes. A carriage with 3 pawns uses 3
            // struct reads and then 4 single-byte reads.
            byte carriageCount = br.ReadByte();
            CarriageInfos = new sCarriageInfo[carriageCount];
            for (int i = 0; i < carriageCount; ++i)
            {
                // The record size is read only so that the next field starts at the right place;
                // the fields are then parsed one by one.
                ushort carriageInfoSize = br.ReadUInt16();
                CarriageInfos[i].index = br.ReadSByte();
                CarriageInfos[i].team = br.ReadSByte();
                CarriageInfos[i].nodeId = br.ReadSByte();

                CarriageInfos[i].pawnInfoCount = br.ReadByte();
                CarriageInfos[i].pawnInfos = new sCarriagePawnInfo[CarriageInfos[i].pawnInfoCount];
                for (int j = 0; j < CarriageInfos[i].pawnInfoCount; ++j)
                {
                    size = Marshal.SizeOf(typeof(sCarriagePawnInfo));
                    data = br.ReadBytes(size);
                    CarriageInfos[i].pawnInfos[j] = Helper.PtrToStructure<sCarriagePawnInfo>(data);
                }

                CarriageInfos[i].bufs = new sbyte[4];
                for (int j = 0; j < 4; ++j)
                {
                    CarriageInfos[i].bufs[j] = br.ReadSByte();
                }
            }


            // Each vision entry is a team byte, a count and that many carriage indexes; a count of
            // 0 gives an empty array, not null.
            byte visionInfoCount = br.ReadByte();
            VisionInfos = new sVisionInfo[visionInfoCount];
            for (int i = 0; i < visionInfoCount; ++i)
            {
                VisionInfos[i].visionTeam = br.ReadSByte();
                VisionInfos[i].visionTeamCarriageIndexCount = br.ReadByte();
                VisionInfos[i].visionTeamCarriageIdxs = new sbyte[VisionInfos[i].visionTeamCarriageIndexCount];
                for (int j = 0; j < VisionInfos[i].visionTeamCarriageIndexCount; ++j)
                {
                    VisionInfos[i].visionTeamCarriageIdxs[j] = br.ReadSByte();
                }
            }


            byte mineOnNodeIdCount = br.ReadByte();
            MineOnNodeIds = new sbyte[mineOnNodeIdCount];
            for (int i = 0; i < mineOnNodeIdCount; ++i)
            {
                MineOnNodeIds[i] = br.ReadSByte();
            }

            
            // Each player record is a 2-byte size, a fixed RoomPlayer struct, then score, mana,
            // change coins, 3 keep-card bytes, big-win value, 6 buff bytes, loading flag,
            // ordering-card slot, 4 completed-pawn bytes, 4 cooldowns and an item list.
            byte playerInfoCount = br.ReadByte();
            PlayerInfos = new sReEnterPlayerInfo[playerInfoCount];
            for (int i = 0; i < playerInfoCount; ++i)
            {
                ushort playerInfoSize = br.ReadUInt16();
                
                size = Marshal.SizeOf(typeof(RoomPlayer));
                data = br.ReadBytes(size);
                PlayerInfos[i].roomPlayer = Helper.PtrToStructure<RoomPlayer>(data);

                PlayerInfos[i].battlePlayer.score = br.ReadInt32();
                PlayerInfos[i].battlePlayer.mana = br.ReadSingle();
                PlayerInfos[i].battlePlayer.changeCoin = br.ReadInt64();
                PlayerInfos[i].battlePlayer.keepCard = new bool[3];
                for (int j = 0; j < 3; ++j)
                {
                    // Any non-zero byte counts as true, so both 1 and 255 mark a keep card as
                    // held.
                    byte isKeep = br.ReadByte();
                    PlayerInfos[i].battlePlayer.keepCard[j] = (isKeep == 0 ? false : true);
                }
                PlayerInfos[i].battlePlayer.bigWin = br.ReadSingle();
                PlayerInfos[i].battlePlayer.bufs = new sbyte[6];
                for (int j = 0; j < 6; ++j)
                {
                    PlayerInfos[i].battlePlayer.bufs[j] = br.ReadSByte();
                }

                byte loadingEnd = br.ReadByte();
                PlayerInfos[i].loadingEnd = loadingEnd == 0 ? false : true;
                PlayerInfos[i].selectOrderingCardPos = br.ReadSByte();
                PlayerInfos[i].completePawn = new byte[4];
                for (int j = 0; j < 4; ++j)
                {
                    PlayerInfos[i].completePawn[j] = br.ReadByte();
                }
                PlayerInfos[i].skillCoolTime = new sbyte[4];
                for (int j = 0; j < 4; ++j)
                {
                    PlayerInfos[i].skillCoolTime[j] = br.ReadSByte();
                }

                // The item count is signed, and when it is 0 or below no ints are read and
                // itemCardIds stays null.
                sbyte itemCount = br.ReadSByte();
                if(itemCount > 0)
                {
                    PlayerInfos[i].itemCardIds = new int[itemCount];
                    for (int j = 0; j < itemCount; ++j)
                    {
                        PlayerInfos[i].itemCardIds[j] = br.ReadInt32();
                    }
                }
            }

            byte springOnNodeIdCount = br.ReadByte();
            SpringOnNodeIds = new sbyte[springOnNodeIdCount];
            for (int i = 0; i < springOnNodeIdCount; ++i)
            {
                SpringOnNodeIds[i] = br.ReadSByte();
            }


            // One count serves both arrays: each entry is a signed node byte followed by a 4-byte
            // card id, so 2 entries take 10 bytes.
            byte chanceCardNodeIdCount = br.ReadByte();
            ChanceCardNodeIds = new sbyte[chanceCardNodeIdCount];
            ChanceCardIds = new int[chanceCardNodeIdCount];
            for (int i = 0; i < chanceCardNodeIdCount; ++i)
            {
                ChanceCardNodeIds[i] = br.ReadSByte();
                ChanceCardIds[i] = br.ReadInt32();
            }

            // Each flypaper entry is the owning player's slot, a count and that many node ids.
            byte flypaperInfoCount = br.ReadByte();
            FlypaperInfos = new sFlypaperInfo[flypaperInfoCount];
            for (int i = 0; i < flypaperInfoCount; ++i)
            {
                FlypaperInfos[i].playerSlot = br.ReadSByte();
                byte nodeCount = br.ReadByte();
                FlypaperInfos[i].flypaperOnNodeIds = new sbyte[nodeCount];
                for (int j = 0; j < nodeCount; ++j)
                {
                    FlypaperInfos[i].flypaperOnNodeIds[j] = br.ReadSByte();
                }
            }

            // The player list is rebuilt from the snapshot in the same way OnStartGame builds it,
            // and the local slot is set where the UID matches the local user.
            MonoSingleton<GameMgr>.Instance.SkipCheckTutorial = true;
            MonoSingleton<GameMgr>.Instance.ClearPlayerList();
            for (int i = 0; i < playerInfoCount; ++i)
            {
                if (PlayerInfos[i].roomPlayer.uID == MonoSingleton<GameMgr>.Instance.MyInfo.UID)
                {
                    MonoSingleton<GameMgr>.Instance.SetMySlot(PlayerInfos[i].roomPlayer.slot);
                }
                MonoSingleton<GameMgr>.Instance.AddPlayer(PlayerInfos[i].roomPlayer);
            }
            MonoSingleton<GameMgr>.Instance.SortPlayerList();

            // The scene change comes last, so the play scene starts with every re-entry property
            // already filled.
            MonoSingleton<UIMgr>.Instance.ChangeScene("Play", "Play", "Prefab/UI/Scene/Play/UIPlay.prefab");
        }
        #endregion

        #region RELAY : 게임시작
        /// <summary>
        /// The body is a 4-byte map id, a player count and one record size that is applied to every
        /// player. Ante is set to 0 before AddAnte runs with each player's betting money, so
        /// nothing from an earlier match carries over. The OnStartGame event fires only once the
        /// list is sorted.
        /// </summary>
        private void OnStartGame(BinaryReader br)
        {
            MonoSingleton<GameMgr>.Instance.MapId = br.ReadInt32();

            byte playerCount = br.ReadByte();
            ushort playerSize = br.ReadUInt16();
            MonoSingleton<GameMgr>.Instance.Ante = 0;
            MonoSingleton<GameMgr>.Instance.ClearPlayerList();
            for (int i = 0; i < playerCount; ++i)
            {
                byte[] data = br.ReadBytes(playerSize);
                RoomPlayer roomPlayer = Helper.PtrToStructure<RoomPlayer>(data);
                if (roomPlayer.uID == MonoSingleton<GameMgr>.Instance.MyInfo.UID)
                {
                    MonoSingleton<GameMgr>.Instance.SetMySlot(roomPlayer.slot);
                }
                MonoSingleton<GameMgr>.Instance.AddAnte(roomPlayer.bettingMoney);
                MonoSingleton<GameMgr>.Instance.AddPlayer(roomPlayer);
            }
            MonoSingleton<GameMgr>.Instance.SortPlayerList();
            Events.Invoke(EventEnum.OnStartGame);
        }
        #endregion

        #region RELAY : INTRO 대기
        // 1512
        public void ReqEndLoading()
        {
            // Reports that local loading is done; it sends the same id that the server uses for
            // its all-loaded notice.
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_ON_LOADING_END);
            packet.UpdateHeader();
            Send(packet.Data);
        }

        /// <summary>
        /// While rejoining, the all-loaded notice does not replay the intro.
        /// </summary>
        private void OnEndLoading(BinaryReader br)
        {
            if (ReEnter)
            {
                return;
            }

            MonoSingleton<BasePlayScene>.Instance.StartIntro();
        }
        #endregion

        #region RELAY : 카드 순서 선택
        // 1514
        public void ReqSelectOrderingCard(sbyte slot)
        {
            // Sends the chosen card slot as a one-field struct; the choices of all players come
            // back through OnSelectOrderingCard.
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_SELECT_ORDERING_CARD);

            sReqSelectOrderingCard sReqSelectOrderingCard = new sReqSelectOrderingCard();
            sReqSelectOrderingCard.cardSlot = slot;

            byte[] buffer = Helper.StructureToPtr(sReqSelectOrderingCard);
            packet.Push(buffer, buffer.Length);

            packet.UpdateHeader();
            Send(packet.Data);
        }

        private void OnSelectOrderingCard(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnSelectOrderingCard sOnSelectOrderingCard = Helper.PtrToStructure<sOnSelectOrderingCard>(data);
            MonoSingleton<BasePlayScene>.Instance.OnSelectOrderingCard(sOnSelectOrderingCard);
        }
        #endregion

        #region RELAY : 턴 시작, 종료
        /// <summary>
        /// Begin-turn, end-turn, ask-dice and ask-move all carry only a player slot and use the
        /// same struct.
        /// </summary>
        private void OnBeginTurn(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnSimplePlayerSlot sOnSimplePlayerSlot = Helper.PtrToStructure<sOnSimplePlayerSlot>(data);
            MonoSingleton<BasePlayScene>.Instance.BeginTurn(sOnSimplePlayerSlot);
        }

        private void OnGAPlayerMana(BinaryReader br)
        {
            // Reads slot and mana as raw fields instead of a struct: one signed byte then a 4-byte
            // float, 5 bytes in all.
            sbyte slot = br.ReadSByte();
            float mana = br.ReadSingle();        
            
            MonoSingleton<BasePlayScene>.Instance.PlayerMana(slot, mana);
        }

        private void OnEndTurn(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnSimplePlayerSlot sOnSimplePlayerSlot = Helper.PtrToStructure<sOnSimplePlayerSlot>(data);
            MonoSingleton<BasePlayScene>.Instance.EndTurn(sOnSimplePlayerSlot);
        }
        #endregion

        #region RELAY : 물주 카드 번호 알고리즘
        // 1541
        public void AskDiceNumber(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnSimplePlayerSlot sOnSimplePlayerSlot = Helper.PtrToStructure<sOnSimplePlayerSlot>(data);
            // The dice button is shown by the scene; the value comes back through ReqDiceNumber.
            MonoSingleton<BasePlayScene>.Instance.ShowUIRollTheDice(sOnSimplePlayerSlot);
        }

        // 1541
        public void ReqDiceNumber(int diceValue)
        {
            // The reply reuses the ask id MSG_BS_ASK_DICE_NUMBER; the server's answer then arrives
            // as MSG_BS_ON_DICE_NUMBER.
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_ASK_DICE_NUMBER);

            sReqDiceNumber sReqDiceNumber = new sReqDiceNumber();
            // The cast to sbyte wraps values above 127, so 200 would be sent as -56; callers must
            // stay within -128 to 127.
            sReqDiceNumber.luckyNumber = (sbyte)diceValue;

            byte[] buffer = Helper.StructureToPtr(sReqDiceNumber);
            packet.Push(buffer, buffer.Length);

            packet.UpdateHeader();
            Send(packet.Data);
        }

        private void OnDiceNumber(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnDiceNumber sOnDiceNumber = Helper.PtrToStructure<sOnDiceNumber>(data);
            // The dice display runs as a coroutine on the scene, so this handler returns before
            // the animation ends and the lock taken on dispatch stays held in the meantime.
            MonoSingleton<BasePlayScene>.Instance.StartCoroutine(MonoSingleton<BasePlayScene>.Instance.ShowDices(sOnDiceNumber));
        }

        // MSG_BS_ASK_MOVE_CHARACTER = 1561
        private void AskMovePawn(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnSimplePlayerSlot playerSlot = Helper.PtrToStructure<sOnSimplePlayerSlot>(data);
            MonoSingleton<BasePlayScene>.Instance.ShowMovableNode(playerSlot);
        }        

        // (MSG_BS_ON_GA_CARRIAGE_MOVE_DICE_START : 마차생성)
        private void OnGAMoveDiceStart(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAMoveDiceStart sData = Helper.PtrToStructure<sOnGAMoveDiceStart>(data);
            // The false argument is passed to the scene's carriage creation; OnGAComplete passes
            // false to CompleteCarriage in the same way.
            MonoSingleton<BasePlayScene>.Instance.CreateCarriage(sData, false);
        }

        // (MSG_BS_ON_GA_CARRIAGE_MOVE_DICE : 마차이동)
        private void OnGAMoveDice(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAMoveDice sData = Helper.PtrToStructure<sOnGAMoveDice>(data);
            MonoSingleton<BasePlayScene>.Instance.StartMove(sData);
        }

        // (MSG_BS_ON_GA_CARRIAGE_COMBINE : 마차 합체)
        private void OnGACombine(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGACombine sData = Helper.PtrToStructure<sOnGACombine>(data);

            MonoSingleton<BasePlayScene>.Instance.CombineCarriage(sData);
        }

        // (MSG_BS_ON_GA_CARRIAGE_GOAL : 마차 골)
        private void OnGAComplete(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAComplete sData = Helper.PtrToStructure<sOnGAComplete>(data);            
            MonoSingleton<BasePlayScene>.Instance.CompleteCarriage(sData, false);
        }

        // (MSG_BS_ON_GA_CARRIAGE_DEATH_MOVEAT : 마차 Death -> 이동시)
        private void OnGADeathMoveAt(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGADeathMoveAt sData = Helper.PtrToStructure<sOnGADeathMoveAt>(data);
            MonoSingleton<BasePlayScene>.Instance.AttackCarriage(sData);
        }

        // (MSG_BS_ON_GA_CARRIAGE_DEATH_MINE : 마차 Death -> 이동시)
        private void OnGADeathMine(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGADeathMine sData = Helper.PtrToStructure<sOnGADeathMine>(data);
            MonoSingleton<BasePlayScene>.Instance.StepOnMine(sData);
        }
        
        // (MSG_BS_ON_GA_CARRIAGE_DEATH_SKILL : 마차 Death -> 스킬사용)
        private void OnGADeathSkill(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGADeathSkill sData = Helper.PtrToStructure<sOnGADeathSkill>(data);
            MonoSingleton<BasePlayScene>.Instance.AttackBySkill(sData);
        }

        private void OnGAExtraDiceOnAttack(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnSimplePlayerSlot sData = Helper.PtrToStructure<sOnSimplePlayerSlot>(data);
            MonoSingleton<BasePlayScene>.Instance.ExtraDiceOnAttack(sData);
        }

        /// <summary>
        /// Reached only through the relay path, and only while not rejoining.
        /// </summary>
        private void OnGAUpdateScore(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAUpdateScore sData = Helper.PtrToStructure<sOnGAUpdateScore>(data);
            MonoSingleton<BasePlayScene>.Instance.KeepAddScore(sData);
        }

        // MSG_BS_ASK_MOVE_CHARACTER = 1561
        public void ReqMovePawn(int pawnSlot, int diceNumber, int targetNodeId)
        {
            // The three ints are each cast to a signed byte, with the same wrap above 127 as
            // ReqDiceNumber. Sending the move also unlocks, which releases the lock taken when
            // MSG_BS_ASK_MOVE_CHARACTER arrived.
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_ASK_MOVE_CHARACTER);

            sReqMovePawn sReqMovePawn = new sReqMovePawn();
            sReqMovePawn.pawnSlot = (sbyte)pawnSlot;
            sReqMovePawn.diceNumber = (sbyte)diceNumber;
            sReqMovePawn.targetNodeId = (sbyte)targetNodeId;

            byte[] buffer = Helper.StructureToPtr(sReqMovePawn);
            packet.Push(buffer, buffer.Length);

            packet.UpdateHeader();
            Send(packet.Data);

            Unlock();
        }

        private void OnMovePawn(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnMovePawn sOnMovePawn = Helper.PtrToStructure<sOnMovePawn>(data);
        }
        #endregion

        #region RELAY : 주사위 한 묶음 끝
        // 1581
        private void AskDiceEnd(BinaryReader br)
        {
            // Only the player whose slot matches the local player answers with ReqDiceEnd, but
            // every client unlocks. If no player has that slot, the method returns before Unlock
            // and the lock from dispatch stays held.
            byte[] data = br.ReadBytes(packetSize);
            sOnSimplePlayerSlot sOnSimplePlayerSlot = Helper.PtrToStructure<sOnSimplePlayerSlot>(data);
            Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(sOnSimplePlayerSlot.playerSlot);

            if (player == null)
            {
                return;
            }          

            if(player.IsMine == true)
            {
                ReqDiceEnd();
            }
            Unlock();
        }

        // 1581
        private void ReqDiceEnd()
        {
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_ASK_DICE_END);
            packet.UpdateHeader();
            Send(packet.Data);
        }

        private void OnDiceEnd(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnDiceEnd sOnDiceEnd = Helper.PtrToStructure<sOnDiceEnd>(data);
            MonoSingleton<BasePlayScene>.Instance.OnDiceEnd(sOnDiceEnd);
        }
        #endregion

        #region RELAY : 게임 종료
        private void OnEndGame(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnEndGame sOnEndGame = Helper.PtrToStructure<sOnEndGame>(data);
            MonoSingleton<BasePlayScene>.Instance.EndGame(sOnEndGame);
        }
        #endregion

        #region RELAY : 찬스카드
        // 1551
        private void AskBeforeChanceCard(BinaryReader br)
        {
            // The before-move and after-move asks share the sAskUseChanceCard layout but go to
            // different scene methods.
            byte[] data = br.ReadBytes(packetSize);
            sAskUseChanceCard sAskUseChanceCard = Helper.PtrToStructure<sAskUseChanceCard>(data);
            MonoSingleton<BasePlayScene>.Instance.AskUseBeforeChanceCard(sAskUseChanceCard);
        }

        private void OnUseBeforeChanceCard(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnUseChanceCard sOnUseChanceCard = Helper.PtrToStructure<sOnUseChanceCard>(data);
            MonoSingleton<BasePlayScene>.Instance.HideChanceCard(sOnUseChanceCard.playerSlot);
        }
        
        // 1571
        private void AskAfterChanceCard(BinaryReader br)
        {
            // The after-move ask goes to ActionAfterMoveChanceCard, not to AskUseBeforeChanceCard.
            byte[] data = br.ReadBytes(packetSize);
            sAskUseChanceCard sAskUseChanceCard = Helper.PtrToStructure<sAskUseChanceCard>(data);
            MonoSingleton<BasePlayScene>.Instance.ActionAfterMoveChanceCard(sAskUseChanceCard);
        }

        private void OnUseAfterChanceCard(BinaryReader br)
        {
            // A target carriage index of -1 or below means no carriage target, so no lookup is
            // made.
            byte[] data = br.ReadBytes(packetSize);
            sOnUseChanceCard sOnUseChanceCard = Helper.PtrToStructure<sOnUseChanceCard>(data);
            Carriage targetCarriage = null;
            if (sOnUseChanceCard.reqUseChanceCard.targetCarriageIndex > -1)
            {
                targetCarriage = MonoSingleton<BasePlayScene>.Instance.GetCarriage(sOnUseChanceCard.reqUseChanceCard.targetCarriageIndex);
            }
            MonoSingleton<BasePlayScene>.Instance.HideChanceCard(sOnUseChanceCard.playerSlot);
        }      

        // 1551
        // 1571
        public void ReqUseChanceCard(bool before, int chanceCardId, sbyte targetPlayerSlot, sbyte targetCarriageIndex, sbyte targetNodeId, sbyte myCarriageIndex, bool unlock = true)
        {
            // One method serves both phases: before picks MSG_BS_ASK_USE_B_CHANCE_CARD and
            // otherwise MSG_BS_ASK_USE_A_CHANCE_CARD, with the same body either way. With unlock
            // left at true it also releases the receive lock after sending; passing false keeps
            // the lock for a caller that has more to do.
            Packet packet = new Packet();
            if(before)
            {
                packet.Push((ushort)eNetMessageID.MSG_BS_ASK_USE_B_CHANCE_CARD);
            }
            else
            {
                packet.Push((ushort)eNetMessageID.MSG_BS_ASK_USE_A_CHANCE_CARD);
            }
            
            sReqUseChanceCard sReqUseChanceCard = new sReqUseChanceCard();
            sReqUseChanceCard.chanceCardId = chanceCardId;
            sReqUseChanceCard.targetPlayerSlot = targetPlayerSlot;
            sReqUseChanceCard.targetCarriageIndex = targetCarriageIndex;
            sReqUseChanceCard.targetNodeId = targetNodeId;
            sReqUseChanceCard.myCarriageIndex = myCarriageIndex;

            byte[] buffer = Helper.StructureToPtr(sReqUseChanceCard);
            packet.Push(buffer, buffer.Length);

            packet.UpdateHeader();
            Send(packet.Data);
            if(unlock == true)
            {
                Unlock();
            }
        }
        #endregion

        #region RELAY : 말풍선
        // MSG_BS_SPEECH = 1801
        public void ReqShowSpeech(string msg)
        {
            // Speech and skill notices share sReqClientRelay: a speech carries the text with pawn
            // index 0, and ReqUsingSkill carries an empty text with the pawn index. Both come back
            // on the relay path, to ResSpeech and ResUsingSkill.
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_SPEECH);
            sReqClientRelay sReqClientRelay;
            sReqClientRelay.msg = msg;
            sReqClientRelay.pawnIndex = 0;

            byte[] buffer = Helper.StructureToPtr(sReqClientRelay);
            packet.Push(buffer, buffer.Length);
            
            packet.UpdateHeader();
            Send(packet.Data);
        }

        // MSG_BS_USING_SKILL = 1802
        public void ReqUsingSkill(Pawn pawn)
        {
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_USING_SKILL);
            sReqClientRelay sReqClientRelay;
            sReqClientRelay.msg = string.Empty;
            // The pawn index is cast to a signed byte, so it must fit in -128 to 127.
            sReqClientRelay.pawnIndex = (sbyte)pawn.Index;

            byte[] buffer = Helper.StructureToPtr(sReqClientRelay);
            packet.Push(buffer, buffer.Length);
            
            packet.UpdateHeader();
            Send(packet.Data);
        }
        #endregion

        #region RELAY : 보너스 코인 / Repair 코인
        private void OnGAPlayerBonusMoney(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGABonusCoin sData = Helper.PtrToStructure<sOnGABonusCoin>(data);

            // Bonus and repair pass the amount with opposite signs: a bonus of 50 calls
            // UpdateCoin(slot, 50, -50), and a repair of 50 calls UpdateCoin(slot, -50, 50).
            MonoSingleton<BasePlayScene>.Instance.UpdateCoin(sData.playerSlot, sData.bonusCoin, -sData.bonusCoin);
        }

        private void OnGAPlayerRepairMoney(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGARepairMoney sData = Helper.PtrToStructure<sOnGARepairMoney>(data);
            
            // 얻은거 표시
            MonoSingleton<BasePlayScene>.Instance.UpdateCoin(sData.playerSlot, -sData.repairMoney, sData.repairMoney);
        }

        private void OnGAPlayerVision(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAPlayerVision sData = Helper.PtrToStructure<sOnGAPlayerVision>(data);
            // Only the team field of the vision message is passed on.
            MonoSingleton<BasePlayScene>.Instance.Vision(sData.team);
        }

        private void OnGAMineInstall(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAMineInstall sData = Helper.PtrToStructure<sOnGAMineInstall>(data);
            MonoSingleton<BasePlayScene>.Instance.InstallMine(sData);
        }

        private void OnGASpringInstall(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGASpringInstall sData = Helper.PtrToStructure<sOnGASpringInstall>(data);
            MonoSingleton<BasePlayScene>.Instance.InstallSpring(sData);
        }

        private void OnGAGlueInstall(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            // The glue message is parsed as a flypaper struct and shown through InstallFlypaper.
            sOnGAFlypaperInstall sData = Helper.PtrToStructure<sOnGAFlypaperInstall>(data);
            MonoSingleton<BasePlayScene>.Instance.InstallFlypaper(sData); 
        }

        private void OnGAResetSkillCoolTime(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAPlayerResetSkillCoolTime sData = Helper.PtrToStructure<sOnGAPlayerResetSkillCoolTime>(data);
            MonoSingleton<BasePlayScene>.Instance.ResetSkillCoolTime(sData);
        }

        // MSG_BS_ON_GA_PLAYER_SET_BUF
        private void OnGASetPlayerBuf(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGASetPlayerBuf sData = Helper.PtrToStructure<sOnGASetPlayerBuf>(data);
            MonoSingleton<BasePlayScene>.Instance.SetPlayerBuf(sData);
        }

        // MSG_BS_ON_GA_CARRIAGE_SETBUF
        private void OnGASetPawnBuf(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGASetPawnBuf sData = Helper.PtrToStructure<sOnGASetPawnBuf>(data);
            MonoSingleton<BasePlayScene>.Instance.SetPawnBuf(sData);
        }
               
        // MSG_BS_ON_GA_PLAYER_SET_BIGWIN
        private void OnGASetBigWin(BinaryReader br)
        {
            // Big-win is read as raw fields like mana: a signed slot byte then a 4-byte float.
            sbyte slot = br.ReadSByte();
            float bigWin = br.ReadSingle();
            MonoSingleton<BasePlayScene>.Instance.SetBigWin(slot, bigWin);
        }

        // GC MSG_BS_ON_GA_CARRIAGE_POSITION_CHANGE
        private void OnGAPositionChange(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAPositionChange sData = Helper.PtrToStructure<sOnGAPositionChange>(data);
            MonoSingleton<BasePlayScene>.Instance.PositionChange(sData);
        }

        // GC MSG_BS_ON_GA_PLAYER_SET_KEEPBUF
        private void OnGASetKeepBuf(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAPlayerSetKeepBuf sData = Helper.PtrToStructure<sOnGAPlayerSetKeepBuf>(data);
            MonoSingleton<BasePlayScene>.Instance.SetKeepBuf(sData);
        }
        #endregion

        #region KEEPCARD : 킵카드 REQ / ON

        // GC MSG_BS_ASK_USE_KEEPBUFSLOT
        private void AskUseKeepBuf(BinaryReader br)
        {
            // The body is a fixed sAskUseKeepBufSlot, a 2-byte id of a nested action message and
            // that action's bytes. dataSize works out to size itself, so a 30-byte body with an
            // 8-byte struct gives 8 struct bytes, 2 id bytes and 20 action bytes.
            int size = Marshal.SizeOf(typeof(sAskUseKeepBufSlot));
            int dataSize = packetSize - (packetSize - size);

            
            byte[] sKeepBufSlot = br.ReadBytes(dataSize);

            ushort action_MsgId = br.ReadUInt16();
            byte[] action = br.ReadBytes(packetSize - dataSize - 2);
            // The action is parsed before the scene is asked, so askUseKeepBufCarriage already
            // names the carriage when the keep-card prompt appears.
            ParseAction(action_MsgId, action);

            sAskUseKeepBufSlot slot = Helper.PtrToStructure<sAskUseKeepBufSlot>(sKeepBufSlot);
            MonoSingleton<BasePlayScene>.Instance.AskUseKeepBuf(slot);
        }

        /// <summary>
        /// Carriage that the pending keep-card question is about; set by ParseAction and consumed
        /// and cleared by OnUseKeepCard.
        /// </summary>
        private Carriage askUseKeepBufCarriage;
        private void ParseAction(ushort msgId, byte[] action)
        {   
            // Only the two death actions set the carriage; any other nested id leaves the field
            // with whatever value it held before.
            switch ((eNetMessageID)msgId)
            {

                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_MOVEAT:
                    sOnGADeathMoveAt sData1 = Helper.PtrToStructure<sOnGADeathMoveAt>(action);
                    askUseKeepBufCarriage = MonoSingleton<BasePlayScene>.Instance.GetCarriage(sData1.carriageIndex);
                    break;
                case eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_MINE:
                    sOnGADeathMine sData2 = Helper.PtrToStructure<sOnGADeathMine>(action);
                    askUseKeepBufCarriage = MonoSingleton<BasePlayScene>.Instance.GetCarriage(sData2.carriageIndex);
                    break;
            }
        }

        // GS MSG_BS_USE_KEEPBUFSLOT = 1591
        public void ReqUseKeepCard(sbyte keepCardSlot, int askUseBufIndex)
        {
            // Sends the chosen keep slot and the index of the question being answered, then
            // unlocks the lock taken when the question arrived.
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_USE_KEEPBUFSLOT);
            sReqUseKeepBufSlot sData;
            sData.keepBufSlot = keepCardSlot;
            sData.askUseKeepBufIndex = askUseBufIndex;

            byte[] buffer = Helper.StructureToPtr(sData);
            packet.Push(buffer, buffer.Length);

            packet.UpdateHeader();
            Send(packet.Data);

            Unlock();
        }

        // GC MSG_BS_ON_USE_KEEPBUFSLOT
        private void OnUseKeepCard(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
           
            sOnUseKeepBufSlot sData = Helper.PtrToStructure<sOnUseKeepBufSlot>(data);
            // The timer stops on every reply. The scene is told about the keep buff only when a
            // carriage was recorded, and the field is cleared after that so a later reply cannot
            // reuse it.
            MonoSingleton<BasePlayScene>.Instance.StopUIPlayTimer();
            if (askUseKeepBufCarriage != null)
            {
                MonoSingleton<BasePlayScene>.Instance.OnUseKeepBuf(sData.reqUseKeepBufSlot.keepBufSlot, askUseKeepBufCarriage);
                askUseKeepBufCarriage = null;
            }
        }

        #endregion

        #region SKILL : REQ/UP
        // GS MSG_BS_USE_SKILL = 1530
        public void ReqUseSkill(int skillIndex, sbyte pawnSlot, sbyte targetPlayerSlot, sbyte targetPawnSlot, sbyte targetNodeId)
        {
            // The flag goes up before sending and comes down in OnUseSkill; this method sends even
            // when a request is already pending.
            RequestingUseSkill = true;
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_USE_SKILL);

            sReqUseSkill sReqUseSkill = new sReqUseSkill();
            sReqUseSkill.skillIndex = skillIndex;
            sReqUseSkill.pawnSlot = pawnSlot;
            sReqUseSkill.targetPlayerSlot = targetPlayerSlot;
            sReqUseSkill.targetPawnSlot = targetPawnSlot;
            sReqUseSkill.targetNodeId = targetNodeId;

           
            byte[] buffer = Helper.StructureToPtr(sReqUseSkill);
            packet.Push(buffer, buffer.Length);

            packet.UpdateHeader();
            Send(packet.Data);
        }

        // GC MSG_BS_ON_GA_CARRIAGE_MOVE_SKILL
        private void OnGAMoveSkill(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAMoveSkill sData = Helper.PtrToStructure<sOnGAMoveSkill>(data);
            MonoSingleton<BasePlayScene>.Instance.OnUseMoveSkill(sData);
        }

        private void OnGAMoveSpring(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAMoveSpring sData = Helper.PtrToStructure<sOnGAMoveSpring>(data);
            MonoSingleton<BasePlayScene>.Instance.OnMoveSpring(sData);
        }

        private void OnGAMoveSeparate(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAMoveSeparate sData = Helper.PtrToStructure<sOnGAMoveSeparate>(data);
            MonoSingleton<BasePlayScene>.Instance.OnMoveSeparate(sData);
        }

        private void OnGAAddPawn(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAAddPawn sData = Helper.PtrToStructure<sOnGAAddPawn>(data);            
            MonoSingleton<BasePlayScene>.Instance.OnUseAddPawn(sData);
        }

        // GC MSG_BS_ON_USE_SKILL
        private void OnUseSkill(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnUseSkill sData = Helper.PtrToStructure<sOnUseSkill>(data);
            // The pending flag is cleared before the effect plays, so an item card can be
            // requested while the effect is still running.
            RequestingUseSkill = false;
            MonoSingleton<BasePlayScene>.Instance.PlayUseSkillEffect(sData);
        }

        // MSG_BS_SPEECH = 1801
        private void ResSpeech(BinaryReader br)
        {
            // Relay handlers also read packetSize bytes; OnRelayRecieve set it from the relay
            // header just before.
            byte[] data = br.ReadBytes(packetSize);
            sOnClientRelay sOnClientRelay = Helper.PtrToStructure<sOnClientRelay>(data);
            MonoSingleton<BasePlayScene>.Instance.ShowSpeech(sOnClientRelay);

        }
        // MSG_BS_USING_SKILL = 1802
        private void ResUsingSkill(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnClientRelay sOnClientRelay = Helper.PtrToStructure<sOnClientRelay>(data);
            MonoSingleton<BasePlayScene>.Instance.UsingSkill(sOnClientRelay);
        }

        #endregion

        #region CHANCECARD
        private void OnGAChanceCardInstall(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAChanceCardInstall sData = Helper.PtrToStructure<sOnGAChanceCardInstall>(data);
            // The same message both places and removes a box: bInstall true shows the card at its
            // node, false ends the chance card using the whole struct.
            if(sData.bInstall)
            {
                MonoSingleton<BasePlayScene>.Instance.ShowChanceCardBox(sData.boardNodeID, sData.chanceCardID);
            }
            else
            {
                MonoSingleton<BasePlayScene>.Instance.EndChanceCard(sData);
            }

        }

        #endregion

        #region ITEMCARD
        private void OnGAAddItemCard(BinaryReader br)
        {
            byte[] data = br.ReadBytes(packetSize);
            sOnGAPlayerAddItemCard sData = Helper.PtrToStructure<sOnGAPlayerAddItemCard>(data);
            MonoSingleton<BasePlayScene>.Instance.AddItemCard(sData);
        }

        // 1536
        public void ReqDiscardItemCard(int itemCardId)
        {
            // Discarding sets the pending flag but, unlike ReqUseItemCard, does not check it, and
            // it unlocks right after sending; OnDiscardItemCard lowers the flag again.
            RequestingUseSkill = true;
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_DISCARD_ITEMCARD);
            sReqDiscardItemCard sData;
            sData.itemCardId = itemCardId;

            byte[] buffer = Helper.StructureToPtr(sData);
            packet.Push(buffer, buffer.Length);

            packet.UpdateHeader();
            Send(packet.Data);

            Unlock();
        }

        private void OnDiscardItemCard(BinaryReader br)
        { 
            RequestingUseSkill = false;
            byte[] data = br.ReadBytes(packetSize);
            sOnDiscardItemCard sData = Helper.PtrToStructure<sOnDiscardItemCard>(data);
            MonoSingleton<BasePlayScene>.Instance.DiscardItemCard(sData);
        }

        // 1534
        public void ReqUseItemCard(int itemCardId, sbyte target = -1)
        {
            // A second use request while any skill, item or discard request is pending returns
            // silently without sending anything.
            if (RequestingUseSkill)
            {
                return;
            }

            RequestingUseSkill = true;
            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_BS_USE_ITEMCARD);
            sReqUseItemCard sData;
            sData.itemCardId = itemCardId;
            // A target of -1, the default, is sent unchanged when the card needs no target.
            sData.target = target;

            byte[] buffer = Helper.StructureToPtr(sData);
            packet.Push(buffer, buffer.Length);

            packet.UpdateHeader();
            Send(packet.Data);
        }

        public void OnUseItemCard(BinaryReader br)
        {
            // The flag is cleared before the body is read, so it comes down even if the scene call
            // that follows fails.
            RequestingUseSkill = false;
            byte[] data = br.ReadBytes(packetSize);
            sOnUseItemCard sData = Helper.PtrToStructure<sOnUseItemCard>(data);
            MonoSingleton<BasePlayScene>.Instance.OnUseItemCard(sData);
        }
        #endregion

        /// <summary>
        /// Flypaper placements for one player, as read from the re-entry snapshot: the owning slot
        /// and the node ids that player has covered.
        /// </summary>
        public struct sFlypaperInfo
        {
            public sbyte playerSlot;
            public sbyte[] flypaperOnNodeIds;
        }
    }
}
