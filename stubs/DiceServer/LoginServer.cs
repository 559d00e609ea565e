// Stand-in for the game's servers: the login server. It checks the client's version, finds or
// makes the account of the login ID, and hands out the world server's address with a key.
using System;
using System.IO;
using DiceClient;

namespace DiceServer
{
    public class LoginServer
    {
        private readonly AccountStore store;
        private readonly Func<int> worldPort;
        private readonly Random random = new Random();
        private Listener listener;

        public int Port
        {
            get { return listener.Port; }
        }

        public LoginServer(AccountStore store, Func<int> worldPort)
        {
            this.store = store;
            this.worldPort = worldPort;
        }

        public void Start(int port)
        {
            listener = new Listener(port, c => c.Run(Handle, null));
        }

        public void Stop()
        {
            listener?.Stop();
        }

        private void Handle(Connection c, eNetMessageID id, BinaryReader br)
        {
            switch (id)
            {
                case eNetMessageID.MSG_LS_VERSION_VERIFY:
                    OnVersionVerify(c, br);
                    break;
                case eNetMessageID.MSG_LS_AUTH:
                    OnAuth(c, br);
                    break;
                case eNetMessageID.MSG_PING:
                    c.Send(new Reply(eNetMessageID.MSG_PONG));
                    break;
            }
        }

        /// <summary>
        /// Any version but the shipped Config's asks for an update (ERR_PROTOCOL_VER).
        /// </summary>
        private void OnVersionVerify(Connection c, BinaryReader br)
        {
            sReqLSVersionVerify req = new sReqLSVersionVerify();
            req.Detach(br);
            string version = store.Tables.ClientVersion;
            sResLSVersionVerify res = new sResLSVersionVerify();
            res.errorCode = (version == null || version == req.version) ? ErrorCode.OK : ErrorCode.PROTOCOL_VER;
            res.url = string.Empty;
            res.version = version ?? req.version;
            Reply reply = new Reply(eNetMessageID.MSG_LS_VERSION_VERIFY);
            Packet packet = reply.Packet;
            res.Attach(ref packet);
            c.Send(reply);
        }

        private void OnAuth(Connection c, BinaryReader br)
        {
            sReqLSAuth req = new sReqLSAuth();
            req.Detach(br);
            sResLSAuth res = new sResLSAuth();
            string pid = (req.pID ?? string.Empty).Trim();
            if (req.protocolVer_major != Constants.PROTOCOL_VER_MAJOR)
            {
                res.errorCode = ErrorCode.PROTOCOL_VER;
            }
            else if (pid.Length == 0)
            {
                res.errorCode = ErrorCode.LS_PID;
            }
            else
            {
                lock (store.Sync)
                {
                    Account a = store.FindByPid(pid);
                    res.isCreateRole = a == null;
                    if (a == null)
                    {
                        a = store.Create(pid, false);
                    }
                    a.QQPID = req.qqPID ?? string.Empty;
                    a.Platform = req.platform;
                    a.BlueVip = req.bluevipInfo;
                    a.WorldKey = random.Next(1, int.MaxValue);
                    res.uID = a.UID;
                    res.worldSCI = new sServerConnectInfo { severIP = "127.0.0.1", serverPort = (ushort)worldPort(), serverKey = a.WorldKey };
                }
                res.serverDate = AccountStore.Now;
            }
            Reply reply = new Reply(eNetMessageID.MSG_LS_AUTH);
            Packet packet = reply.Packet;
            res.Attach(ref packet);
            c.Send(reply);
        }
    }
}
