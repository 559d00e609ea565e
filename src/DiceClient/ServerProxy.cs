/*
 * Serves as the base class for the per-server TCP proxies. Connect starts an asynchronous connect,
 * and its result is queued and handled at the start of the next Update. Update polls the socket
 * without blocking, adds the received bytes to a growing buffer, and cuts complete length-prefixed
 * frames into a list. Each call then sends relay and ping packets to OnRelayRecieve and gives at
 * most one other frame to the subclass's OnRecieve. A zero-byte read, an exception while
 * receiving, dispatching or sending, or a failed connect closes the socket and calls OnDisconnect,
 * whose popup leads to Reconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DiceClient
{
    /// <summary>
    /// 서버 통신 기본 클래스 입니다.
    /// 로그인 서버 / 로비 서버 / 게임 서버 클래스를 상속하여 처리합니다.
    /// </summary>
    public abstract class ServerProxy
    {
        #region Member

        /// <summary>
        /// This is null whenever there is no connection, because Close sets it to null.
        /// </summary>
        protected Socket socket = null;
        /// <summary>
        /// Holds the number of valid bytes at the start of packetBuffer, not the buffer's length.
        /// </summary>
        private int packetSize = 0;
        /// <summary>
        /// A single Receive reads at most (1024*16)+16 = 16400 bytes.
        /// </summary>
        private byte[] receiveBuffer = new byte[(1024 * 16) + 16];
        /// <summary>
        /// Starts empty and grows only in PushPacket, to exactly the size needed. It never shrinks.
        /// </summary>
        private byte[] packetBuffer = new byte[0];
        /// <summary>
        /// Holds complete frames, each with its header, in arrival order. UpdateQueue consumes
        /// them.
        /// </summary>
        private List<byte[]> listPacketData = new List<byte[]>();
        protected bool lockRecieve;     // 패킷 수신처리 잠시 연기 - 전투끝, 리워드 이펙트가 처리가 끝날때까지 패킷을 받지 않는다.
        protected eNetMessageID lockExceptProtocol; // lockRecieve에 예외 프로토콜 설정. 
        /// <summary>
        /// Connect_Completed fills this queue and UpdateSocketConnect empties it, so connect
        /// results are handled inside Update.
        /// </summary>
        private Queue<SocketAsyncCompleteData> queSokectCompleteData = new Queue<SocketAsyncCompleteData>();
        #endregion

        #region Constructor

        protected ServerProxy()
        {

        }

        #endregion

        #region Socket

        /// <summary>
        /// Holds the sender and the event args of a finished connect until Update processes them.
        /// </summary>
        private class SocketAsyncCompleteData
        {
            public object sender;
            public SocketAsyncEventArgs e;
            public SocketAsyncCompleteData(object sender, SocketAsyncEventArgs e)
            {
                this.sender = sender;
                this.e = e;
            }
        }

        /// <summary>
        /// Connect 함수로 연결된 서버에 Receive 처리하는 함수
        /// 등록된 서버의 Receive 함수(OnRecieve)를 호출한다.
        /// Update 함수를 통하여 호출된다.
        /// </summary>
        public void Update()
        {
            // Connect results are handled first, so a socket that has just connected passes the
            // Connected check below in the same Update.
            UpdateSocketConnect();

            if (this.socket == null || this.socket.Connected == false)
            {
                // Local replay queues its packets on a proxy that has no socket.
                if (MonoSingleton<AppMgr>.Instance.ReplayMode)
                {
                    UpdateQueue();
                }
                return;
            }

            try
            {
                // With a zero timeout, Poll returns at once. It reports readable both when data is
                // waiting and when the peer has closed, and a close makes Receive return 0, which
                // leads to the else branch.
                if (this.socket.Poll(0, SelectMode.SelectRead))
                {
                    int recv = this.socket.Receive(this.receiveBuffer);
                    if (recv > 0)
                    {
                        // One Receive can hold part of a frame or several frames. For example, a
                        // 10-byte frame that arrives as 6 bytes and then 4 bytes gives nothing on
                        // the first Update, because ParsePacket returns 0, and gives one frame on
                        // the next.
                        PushPacket(this.receiveBuffer, recv);

                        // 완성 된 패킷은 큐에 저장
                        while (true)
                        {
                            int size = ParsePacket();
                            if (size > 0)
                            {
                                byte[] data = new byte[size];
                                // The frame is copied out because PopPacket shifts the same buffer
                                // in place.
                                System.Buffer.BlockCopy(this.packetBuffer, 0, data, 0, size);

                                this.listPacketData.Add(data);

                                PopPacket(size);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // 서버와의 통신에 문제가 생겼다. 연결을 끊어버리쟈
                        Close();
                        OnDisconnect();
                    }
                }

                // Only one queued packet reaches OnRecieve per Update, even if several were
                // parsed.
                UpdateQueue();
            }
            catch (Exception)
            {
                // This also catches exceptions thrown by subclass OnRecieve handlers called
                // through UpdateQueue, and treats them as a lost connection.
                Close();
                OnDisconnect();
            }

            // The Shift-key shortcuts below are checked only while the socket is connected,
            // because of the early return above. Shift+D forces the same close-and-disconnect path
            // as a failed receive.
            if (Input.GetKeyDown(KeyCode.D) && Input.GetKey(KeyCode.LeftShift))
            {
                Close();
                OnDisconnect();
            }

            // When isTestResult is set, Shift+R fills endGameRewardData with fixed sample values,
            // clears the test flags and calls EndGame with that data.
            if (Input.GetKeyDown(KeyCode.R) && Input.GetKey(KeyCode.LeftShift))
            {
                if (MonoSingleton<GameMgr>.Instance.isTestResult == true)
                {
                    MonoSingleton<GameMgr>.Instance.isTestOutResult = false;
                    MonoSingleton<GameMgr>.Instance.isTestResult = false;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.win = false;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.winTeam = 0;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.changeMoneys = new long[3];
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.changeMoneys[0] = 20;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.changeMoneys[1] = -10;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.changeMoneys[2] = -10;
                    
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.gold = 50;
                    MonoSingleton<GameMgr>.Instance.endGameChangeMoney = 50;
                    MonoSingleton<GameMgr>.Instance.endGameChangeGold = 0;
                    
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.winTimeBoxIndex = 1;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.timeBoxSlot = -1;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemIndexs = new int[5];
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemIndexs[0] = 1001;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemIndexs[1] = 1002;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemIndexs[2] = 2001;

                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemQtys = new int[5];
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemQtys[0] = 1;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemQtys[1] = 1;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemQtys[2] = 1;

                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.missionGoalCnt = 3;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.goalCnt = 3;

                    MonoSingleton<BasePlayScene>.Instance.EndGame(MonoSingleton<GameMgr>.Instance.endGameRewardData);
                }
            }
            

            if (Input.GetKeyDown(KeyCode.L) && Input.GetKey(KeyCode.LeftShift))
            {
                // Shift+L opens the level-up window.
                UIUserLevelUpWindow pUICard = MonoSingleton<UIMgr>.Instance.PushUI<UIUserLevelUpWindow>("UIUserLevelUpWindow", "Prefab/UI/Scene/Lobby/UIUserLevelUpWindow.prefab");
                pUICard.SetShow();
            }

            if (Input.GetKeyDown(KeyCode.E) && Input.GetKey(KeyCode.LeftShift))
            {
                // Only when the lobby UI is current, Shift+E fills sample reward values, sets
                // isEndGameReward and re-initialises the lobby.
                if(MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>() != null)
                {
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.gold = 50;
                    MonoSingleton<GameMgr>.Instance.endGameChangeMoney = 50;
                    MonoSingleton<GameMgr>.Instance.endGameChangeGold = 0;

                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.winTimeBoxIndex = 1;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.timeBoxSlot = -1;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemIndexs = new int[5];
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemIndexs[0] = 1001;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemIndexs[1] = 1002;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemIndexs[2] = 2001;

                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemQtys = new int[5];
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemQtys[0] = 1;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemQtys[1] = 1;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.rewardItemQtys[2] = 1;

                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.missionGoalCnt = 3;
                    MonoSingleton<GameMgr>.Instance.endGameRewardData.battleReward.goalCnt = 3;

                    MonoSingleton<GameMgr>.Instance.endGameChangeGoal = 3;
                    MonoSingleton<GameMgr>.Instance.MyInfo.MissionGoalCount = 20;

                    MonoSingleton<GameMgr>.Instance.isEndGameReward = true;
                    MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>().OnInit();
                }
            }
        }

        public void Connect(string addr, int port)
        {
            IPEndPoint endPoint = null;

            IPAddress ipAddress = null;
            string strAddress = string.Empty;

            // A literal IP is used as given. Anything else goes through a blocking DNS lookup, and
            // the first address returned is used.
            if (IPAddress.TryParse(addr, out ipAddress))
            {
                endPoint = new IPEndPoint(ipAddress, port);
                strAddress = ipAddress.ToString();
            }
            else
            {
                IPHostEntry entry = Dns.GetHostEntry(addr);

                strAddress = entry.AddressList[0].ToString();

                endPoint = new IPEndPoint(entry.AddressList[0], port);
            }

            if (strAddress.Contains(":"))
            {
                socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
            }
            else
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }

            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.RemoteEndPoint = endPoint;
            args.Completed += new EventHandler<SocketAsyncEventArgs>(Connect_Completed);

            // The result is reported through Connect_Completed, which only enqueues it for the
            // main thread. A connect that completes at once raises no Completed event.
            if (!socket.ConnectAsync(args))
                Connect_Completed(socket, args);
        }

        private void UpdateSocketConnect()
        {
            // Handles at most one completed connect per Update.
            if (queSokectCompleteData.Count > 0)
            {
                SocketAsyncCompleteData item = queSokectCompleteData.Dequeue();
                DoSocketCompleted(item.sender, item.e);
            }
        }

        private void Connect_Completed(object sender, SocketAsyncEventArgs e)
        {
            // Runs from the Completed event, which can be raised on a thread-pool thread, so it
            // only queues the result for Update.
            queSokectCompleteData.Enqueue(new SocketAsyncCompleteData(sender, e));
        }

        private void DoSocketCompleted(object sender, SocketAsyncEventArgs e)
        {
            // Success is judged from socket.Connected rather than from e.SocketError. A socket
            // closed while the connect was pending counts as a failed connect.
            if (this.socket != null && this.socket.Connected)
            {
                Events.Invoke(EventEnum.OnSocketConnected);
            }
            else
            {
                // The fail event is raised before Close and OnDisconnect, so ServerProxyMgr's fail
                // callback runs first and the disconnect popup follows.
                Events.Invoke(EventEnum.OnSocketConnectFail);
                Close();
                OnDisconnect();
            }
        }

        /// <summary>
        /// Disconnect 및 등록된 서버 삭제
        /// </summary>
        public void Close()
        {
            // A second call returns here, because the first call set socket to null.
            if (this.socket == null)
            {
                return;
            }
            this.socket.Close();
            this.socket = null;
        }

        #endregion

        #region Packet

        /// <summary>
        /// 수신된 패킷 처리 OnRecieve 함수를 호출한다.
        /// </summary>
        private void UpdateQueue()
        {
            if (this.listPacketData.Count <= 0)
            {
                return;
            }

            // Relay 빼놨다가.. 게임 씬에서 수신하는 패킷을 새로 처리
            FilterRelayPacket();
            // Filtering can remove every packet in the list, so the count is checked again.
            if (this.listPacketData.Count <= 0)
            {
                return;
            }

            // Only the head is offered. If OnRecieve returns false, it stays at the head and every
            // packet behind it waits.
            byte[] data = listPacketData[0];
            if (data == null)
            {
                return;
            }

            if (OnRecieve(data))
            {
                listPacketData.RemoveAt(0);
            }
        }

        // 게임 씬에서는 Relay 패킷을 직접 수신하여 처리하도록 한다.
        private void FilterRelayPacket()
        {
            // Every relay packet in the list is handled immediately, even ones queued behind a
            // head packet that is waiting.
            for (int i = 0; i < listPacketData.Count; i++)
            {
                byte[] data = listPacketData[i];
                if (data == null)
                {
                    continue;
                }

                MemoryStream ms = new MemoryStream(data);
                BinaryReader br = new BinaryReader(ms);

                ushort packetSize = br.ReadUInt16();
                eNetMessageID protocol = (eNetMessageID)br.ReadUInt16();

                // Relay 패킷은 따로 처리하도록
                if ((ushort)protocol > 1800 && (ushort)protocol < 1999 || protocol == eNetMessageID.MSG_PING || protocol == eNetMessageID.MSG_PONG || protocol == eNetMessageID.MSG_BS_ON_GA_PLAYER_GAMEPOINT)
                {
                    OnRelayRecieve(data);
                    listPacketData.RemoveAt(i);
                    // Steps back so the element that moved into slot i after RemoveAt is still
                    // checked.
                    i--;
                }

                br.Close();
                ms.Close();
            }
        }

        /// <summary>
        /// Socket Send 함수 호출
        /// </summary>
        public virtual void Send(byte[] packet)
        {
            // Nothing is sent in replay mode, in standalone mode, or when there is no socket.
            if (MonoSingleton<AppMgr>.Instance.ReplayMode)
            {
                return;
            }

            if (MonoSingleton<AppMgr>.Instance.ConfigData.standAlone)
            {
                return;
            }

            if (this.socket == null)
            {
                return;
            }

            try
            {
                // The packet is sent only if the socket reports writable at this moment. Otherwise
                // the call returns without sending.
                if (this.socket.Poll(0, SelectMode.SelectWrite))
                {
                    this.socket.Send(packet);

                    if (MonoSingleton<LocalRePlay>.Instance.started)
                    {
                        // Reads the 16-bit message ID that follows the header, so the log entry is
                        // named after the message.
                        eNetMessageID protocol = (eNetMessageID)(ushort)BitConverter.ToInt16(packet, Packet.HEADER_SIZE);
                        MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, protocol.ToString(), packet);
                    }
                }
            }
            catch (Exception)
            {
                Close();
                OnDisconnect();
            }
        }

        /// <summary>
        /// 서버에 접속이 끊겼을때 처리하는 함수
        /// </summary>
        public virtual void OnDisconnect()
        {
            // Shows "reenter" text while in game and "relogin" text otherwise. The OK button leads
            // to Reconnect.
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            string descr = NJGLocalization.Get("ui_disconnect_relogin");
            if(MonoSingleton<UIMgr>.Instance.IsInGame())
            {
                descr = NJGLocalization.Get("ui_disconnect_reenter");
            }
            MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Error, descr, () =>
            {
                // 이곳에서 타이틀 화면으로 돌아가서 다시 접속하도록.
                Reconnect();
            });
        }

        /// <summary>
        /// Recovery depends on the publisher type. The first branch quits the application. The SDK
        /// branch loads the title scene and then calls the SDK's exit. The third branch records
        /// re-entry data if the player was in game, then loads the title scene. DEFAULT only loads
        /// the title scene. Any other type does nothing.
        /// </summary>
        private void Reconnect()
        {
            if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QQ_HALL)
            {
                Application.Quit();
                return;
            }
            else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
            {
                // 메인 띄우고 Api호출
                MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
                ServerProxyMgr.EnterTitleScene();

                quicksdk.QuickSDK.getInstance().exit();
            }
            else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.GOOGLE_APPLE)
            {
                if (MonoSingleton<UIMgr>.Instance.IsInGame())
                {
                    // Both values are set before leaving the game scene for the title scene.
                    MonoSingleton<GameMgr>.Instance.ReEnterInGame = true;
                    MonoSingleton<GameMgr>.Instance.ReEnterInPID = MonoSingleton<GameMgr>.Instance.MyInfo.PID;
                }

                // 메인 띄우고 Api호출
                MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
                ServerProxyMgr.EnterTitleScene();
            }
            else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.DEFAULT)
            {
                // 메인 띄우고 Api호출
                MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
                ServerProxyMgr.EnterTitleScene();
            }
        }

        /// <summary>
        /// 인게임 로그인 이벤트 핸들러 함수
        /// </summary>
        public void OnInGameLogin()
        {
            // The handler unsubscribes itself first, so each subscription triggers it once. It
            // then drops the login proxy and connects to the lobby, and sends the lobby auth
            // request once the connection succeeds.
            Events.Unsubscribe(EventEnum.OnLoginAuth, OnInGameLogin);

            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Login);

            // 로비에 연결
            MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(ServerProxyMgr.eType.Lobby, () =>
            {
                // 재접속을 할때 인증 처리
                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqWSAuth();
            }, null);
        }

        public void OnInGameLobby()
        {
            // 게임서버 접속
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqBSAuth();
        }

        /// <summary>
        /// By default relay packets are ignored, and subclasses override this to handle them.
        /// </summary>
        protected virtual void OnRelayRecieve(byte[] packet)
        {

        }

        /// <summary>
        /// 수신되는 패킷을 처리하는 함수
        /// </summary>
        /// <param name="packet"></param>
        public virtual bool OnRecieve(byte[] packet)
        {
            // By default every packet is reported as handled, so UpdateQueue drops it.
            return true;
        }

        /// <summary>
        /// PushPacket 함수를 통하여 쌓여진 담긴 패킷을 확인하여 처리하는 함수,
        /// 패킷의 수신이 완료되지 않았을 경우 0을 반환한다.
        /// </summary>
        protected int ParsePacket()
        {
            // Returns 0 until at least a full header has arrived.
            if (this.packetSize < Packet.HEADER_SIZE)
            {
                return 0;
            }

            // The first two bytes, read in machine byte order, give the size of the whole frame
            // including its header. For example, with 12 bytes held and a first frame of size 8,
            // this returns 8. With only 6 bytes held, it returns 0.
            ushort packetSize = BitConverter.ToUInt16(this.packetBuffer, 0);
            if (this.packetSize < packetSize)
            {
                return 0;
            }

            return packetSize;
        }

        /// <summary>
        /// 서버 패킷 쌓는 함수
        /// </summary>
        /// <param name="bytes">수신된 패킷</param> 
        /// <param name="len">수신된 패킷 길이</param>
        public void PushPacket(byte[] bytes, int len)
        {
            // When the buffer is too small, it is replaced by one exactly packetSize + len long
            // and the existing bytes are copied over first.
            int newPacketSize = (this.packetSize + len);

            if (newPacketSize > this.packetBuffer.Length)
            {
                byte[] tempPacketBuffer = new byte[newPacketSize];
                System.Buffer.BlockCopy(this.packetBuffer, 0, tempPacketBuffer, 0, this.packetSize);

                this.packetBuffer = tempPacketBuffer;
            }

            System.Buffer.BlockCopy(bytes, 0, this.packetBuffer, this.packetSize, len);
            this.packetSize = newPacketSize;
        }

        /// <summary>
        /// Packet 제거 함수, 완성된 채킷정보를 순차적으로 제거
        /// </summary>
        public void PopPacket(int len)
        {
            // The length is capped so that popping more than is held simply empties the buffer.
            len = Math.Min(len, this.packetSize);

            int tailSize = this.packetSize - len;

            // BlockCopy handles overlapping source and destination correctly. With 12 bytes held
            // and len 8, the last 4 bytes move to offset 0 and packetSize becomes 4.
            System.Buffer.BlockCopy(this.packetBuffer, len, this.packetBuffer, 0, tailSize);
            this.packetSize = tailSize;
        }

        public virtual void TestAddPacketData(byte[] bytes)
        {
            // Adds a frame directly to the dispatch list, skipping byte framing. In replay mode,
            // Update then dispatches it even without a socket.
            this.listPacketData.Add(bytes);
        }

        #endregion
    }
}
