/*
 * Keeps one singleton that owns at most one proxy per server kind: login, lobby and game.
 * ConnectServer replaces the proxy for a kind and starts its connection. The connection outcome
 * comes back as the OnSocketConnected or OnSocketConnectFail event, and the handlers forward it to
 * the success or fail callback stored by the last ConnectServer call. Update pumps each live proxy
 * every frame. In standalone or replay mode, every proxy is discarded, a fresh one is made for the
 * requested kind without a socket, and the connected event is raised at once.
 */
using UnityEngine;
using System.Net.Sockets;
using System;

namespace DiceClient
{
    /// <summary>
    /// 서버 정보 관리 클래스 입니다.
    /// 서버연결 / 재연결 정보 저장 / 채널연결 / 로그인정보서버 / 위치정보서버 / 게임서버 정보 저장
    /// </summary>
    public class ServerProxyMgr : MonoSingleton<ServerProxyMgr>
    {
        /// <summary>
        /// Login = 0, Lobby = 1, Game = 2. The value is passed to GetPort to choose the port.
        /// </summary>
        public enum eType
        {
            Login = 0,
            Lobby,
            Game
        }

        public LoginServerProxy LoginServerProxy { get; private set; }
        public LobbyServerProxy LobbyServerProxy { get; private set; }
        public GameServerProxy GameServerProxy { get; private set; }

        // 싱글톤 Awake
        private void Awake()
        {
            // Subscribing once here means that a connect result from any proxy triggers whichever
            // callbacks were stored last.
            DontDestroyOnLoad();

            Events.Subscribe(EventEnum.OnSocketConnected, ConnectedSocket);
            Events.Subscribe(EventEnum.OnSocketConnectFail, ConnectFailSocket);
        }

        /// <summary>
        /// Each ConnectServer call overwrites these, so only the most recent connect's callbacks
        /// can fire.
        /// </summary>
        private CallBack mSuccess = null;
        private CallBack mFail = null;
        
        public void ConnectServer(eType type, CallBack success, CallBack fail = null)
        {
            // ConnectedSocket or ConnectFailSocket hides this indicator when the outcome arrives.
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            mSuccess = success;
            mFail = fail;

            // standAlone 모드 같은 경우 서버에 붙지 않고 각 서버 프록시 생성
            if (MonoSingleton<AppMgr>.Instance.ConfigData.standAlone || MonoSingleton<AppMgr>.Instance.ReplayMode)
            {
                if (this.LoginServerProxy != null)
                {
                    this.LoginServerProxy.Close();
                    this.LoginServerProxy = null;
                }

                if (this.LobbyServerProxy != null)
                {
                    this.LobbyServerProxy.Close();
                    this.LobbyServerProxy = null;
                }

                if (this.GameServerProxy != null)
                {
                    this.GameServerProxy.Close();
                    this.GameServerProxy = null;
                }

                switch (type)
                {
                    case eType.Login:
                        if (this.LoginServerProxy == null)
                        {
                            this.LoginServerProxy = new LoginServerProxy();
                        }
                        break;
                    case eType.Lobby:
                        if (this.LobbyServerProxy == null)
                        {
                            this.LobbyServerProxy = new LobbyServerProxy();
                        }
                        break;
                    case eType.Game:
                        if (this.GameServerProxy == null)
                        {
                            this.GameServerProxy = new GameServerProxy();
                        }
                        break;
                    default:
                        break;
                }

                // This is raised synchronously, so the success callback runs before ConnectServer
                // returns.
                Events.Invoke(EventEnum.OnSocketConnected);

                return;
            }

            switch (type)
            {
                case eType.Login:
                    {
                        // 로그인 서버 연결
                        if (this.LoginServerProxy != null)
                        {
                            // The old login proxy is closed and then replaced below.
                            this.LoginServerProxy.Close();
                        }
                        this.LoginServerProxy = new LoginServerProxy();
                        this.LoginServerProxy.Connect(MonoSingleton<AppMgr>.Instance.GetLoginServerAddr(), MonoSingleton<AppMgr>.Instance.GetPort(type));
                    }
                    break;
                case eType.Lobby:
                    {
                        // 로그인 프록시 서버 강제 끊어버리기, 불필요한 패킷이 돌수 있으므로
                        DisconnectServer(eType.Login);

                        DisconnectServer(eType.Lobby);
                        this.LobbyServerProxy = new LobbyServerProxy();
                        this.LobbyServerProxy.Connect(MonoSingleton<AppMgr>.Instance.GetLobbyServerAddr(), MonoSingleton<AppMgr>.Instance.GetPort(type));
                    }
                    break;
                case eType.Game:
                    {
                        // 로그인 프록시 서버 강제 끊어버리기, 불필요한 패킷이 돌수 있으므로
                        DisconnectServer(eType.Login);

                        DisconnectServer(eType.Game);
                        this.GameServerProxy = new GameServerProxy();
                        this.GameServerProxy.Connect(MonoSingleton<AppMgr>.Instance.GetPlayServerAddr(), MonoSingleton<AppMgr>.Instance.GetPort(type));
                    }
                    break;
            }
        }

        private void ConnectedSocket()
        {
            // Both outcome handlers hide the progress indicator first.
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            if (mSuccess != null)
                mSuccess();
        }

        private void ConnectFailSocket()
        {
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            // mFail is null when ConnectServer was called without one, and then only the progress
            // indicator is hidden.
            if (mFail != null)
                mFail();
        }

        /// <summary>
        /// 서버 종료 처리
        /// </summary>
        public void DisconnectServer(eType type)
        {
            // Setting the property to null removes the proxy from Update's pumping. If the
            // requested proxy does not exist, the method returns without doing anything.
            switch (type)
            {
                case eType.Login:
                    {
                        if (this.LoginServerProxy == null)
                        {
                            return;
                        }
                        this.LoginServerProxy.Close();
                        this.LoginServerProxy = null;
                    }
                    break;
                case eType.Lobby:
                    {
                        if (this.LobbyServerProxy == null)
                        {
                            return;
                        }
                        this.LobbyServerProxy.Close();
                        this.LobbyServerProxy = null;
                    }
                    break;
                case eType.Game:
                    {
                        if (this.GameServerProxy == null)
                        {
                            return;
                        }
                        this.GameServerProxy.Close();
                        this.GameServerProxy = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// 게임서버 프록시 락 걸기 (전투끝, 리워드 UI 진입, 해당처리가 끝나기 전까지 패킷 대기)
        /// </summary>
        public void GameServerLock()
        {
            // Does nothing when no game proxy exists. Otherwise it forwards to the proxy's Lock.
            if (this.GameServerProxy == null)
            {
                return;
            }
            this.GameServerProxy.Lock();
        }

        /// <summary>
        /// 게임 서버 프록시 일부 패킷 예외 lock
        /// </summary>
        /// <param name="protocol">패킷</param>
        public void GameServerLockExcept(eNetMessageID protocol)
        {
            if (this.GameServerProxy == null)
            {
                return;
            }
            this.GameServerProxy.LockExcept(protocol);
        }

        /// <summary>
        /// 게임서버 프록시 락 풀기
        /// </summary>
        public void GameServerUnlock()
        {
            if (this.GameServerProxy == null)
            {
                return;
            }
            this.GameServerProxy.Unlock();
        }

        /// <summary>
        /// ServerProxyMgr.Update
        /// </summary>
        public void Update()
        {
            // Each frame pumps the login, lobby and game proxies in that order, and each one
            // dispatches at most one queued packet.
            if (this.LoginServerProxy != null)
            {
                this.LoginServerProxy.Update();
            }
            if (this.LobbyServerProxy != null)
            {
                this.LobbyServerProxy.Update();
            }
            if (this.GameServerProxy != null)
            {
                this.GameServerProxy.Update();
            }
        }

        /// <summary>
        /// ServerProxyMgr에서 패킷 전달 (Send)
        /// 패킷은 보지 않고, 각 LoginServerProxy/LobbyServerProxy/GameServerProxy에 전달한다.
        /// </summary>       
        public void Send(byte[] packet)
        {
            if (this.LoginServerProxy != null)
            {
                // The bytes go straight to OnRecieve, skipping each proxy's queue and relay
                // filter. Return values are ignored, so a packet that a proxy refuses is not
                // retried.
                this.LoginServerProxy.OnRecieve(packet);
            }
            if (this.LobbyServerProxy != null)
            {
                this.LobbyServerProxy.OnRecieve(packet);
            }
            if (this.GameServerProxy != null)
            {
                this.GameServerProxy.OnRecieve(packet);
            }
        }

        /// <summary>
        /// 타이틀로 강제이동 처리 (로그인 서버로 이동)
        /// </summary>
        public static void EnterTitleScene()
        {
            MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
            if(MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
            {
                // Closes the current dialog, if any, before changing scenes.
                MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnDisableUI();
            }

            if (MonoSingleton<AppMgr>.Instance.IsCurrentScene("Lobby"))
            {
                if (MonoSingleton<LobbyScene>.Instance.Map == null)
                {
                    return;
                }
                if(MonoSingleton<LobbyScene>.Instance.lPawn == null)
                {
                    return;
                }
                MonoSingleton<LobbyScene>.Instance.Map.SetActive(false);
                // Hides every lobby pawn that exists, skipping null entries.
                for (int i = 0; i < MonoSingleton<LobbyScene>.Instance.lPawn.Length; ++i)
                {
                    if (MonoSingleton<LobbyScene>.Instance.lPawn[i] == null)
                    {
                        continue;
                    }
                    MonoSingleton<LobbyScene>.Instance.lPawn[i].Active(false, true);
                }
            }

            MonoSingleton<UIMgr>.Instance.SetBGType(UIMgr.eBGType.Flat);
            // The background is set to flat before the change to the Title scene.
            MonoSingleton<UIMgr>.Instance.ChangeScene("Title", "Title", string.Empty);
        }
    }
}
