/*
 * Handles the client's side of the login-server exchange: it builds version-check and
 * authentication requests as framed packets, and it parses the replies that the base class passes
 * to OnRecieve. Each reply's 4-byte header (size, then message ID) is read first, and the message
 * ID picks a handler. A successful auth reply saves the world-server address, port and key and the
 * user identity in the app and game singletons, then raises the login event. A failed auth reply
 * shows an error popup. While Wait is true, every incoming packet is refused, so it stays at the
 * head of the base queue.
 */
using System.IO;
using UnityEngine;

namespace DiceClient
{
    /// <summary>
    /// 로그인 서버 통신 관련 처리 클래스 입니다.
    /// </summary>
    public class LoginServerProxy : ServerProxy
    {
        /// <summary>
        /// While true, OnRecieve returns false without reading anything, so the base UpdateQueue
        /// keeps the head packet and offers it again on every Update. In this class only NetError
        /// sets it to true.
        /// </summary>
        public bool Wait { get; set; }

        private ushort packetSize;
        private eNetMessageID protocol;

        public LoginServerProxy()
        {
            this.Wait = false;
        }

        public delegate void CallAfterError(int errorCode, string error);
        private CallAfterResponse callbackResponse = null;
        private CallAfterResponse callbackError = null;

        public delegate void CallAfterResponse(object obj);

        /// <summary>
        /// Returning true tells the base UpdateQueue to drop the packet, and false keeps it queued.
        /// Message IDs not listed in the switch are still returned as handled, so they are removed
        /// without any action.
        /// </summary>
        public override bool OnRecieve(byte[] packet)
        {
            if (this.Wait)
            {
                return false;
            }

            bool needPop = true;

            MemoryStream ms = new MemoryStream(packet);
            BinaryReader br = new BinaryReader(ms);

            // These two reads move the reader four bytes forward, so each handler starts reading
            // at the body.
            packetSize = br.ReadUInt16();
            protocol = (eNetMessageID)br.ReadUInt16();

            switch (protocol)
            {
                case eNetMessageID.MSG_LS_AUTH:
                    OnLSAuth(br);
                    break;
                case eNetMessageID.MSG_LS_VERSION_VERIFY:
                    OnLSVersionVerify(br);
                    break;
                default:
                    break;
            }

            br.Close();
            ms.Close();
            return needPop;
        }

        private void OnLSVersionVerify(BinaryReader br)
        {
            sResLSVersionVerify data = new sResLSVersionVerify();
            // Detach reads the body fields in the order the struct defines, starting right after
            // the header.
            data.Detach(br);

            Debug.Log(string.Format("OnLSVersionVerify().  errorCode: {0}, url: {1}, version: {2}", data.errorCode, data.url, data.version));

            // The parsed struct goes to the OnVersionVerify listeners, and this proxy takes no
            // further action on it.
            Events.Invoke<sResLSVersionVerify>(EventEnum.OnVersionVerify, data);
        }

        private void OnLSAuth(BinaryReader br)
        {
            // Hides the progress indicator that ReqLSAuth showed, whether the auth succeeded or
            // failed.
            MonoSingleton<UIMgr>.Instance.ShowProgess(false);

            sResLSAuth data = new sResLSAuth();
            // Only the error code is always present. The other fields are read only when it is 0,
            // in this order: uID (int32), connect info, server date (int32), create-role flag
            // (bool). That order has to match the sender's layout.
            data.errorCode = Helper.ReadUShort(br);
            if (data.errorCode == 0)
            {
                data.uID = br.ReadInt32();
                data.worldSCI = Helper.ReadStruct<sServerConnectInfo>(br);
                data.serverDate = br.ReadInt32();
                MonoSingleton<AppMgr>.Instance.bIsCreateRole = br.ReadBoolean();

                // The world server's address, port and key are kept on AppMgr so a later
                // connection can use them.
                MonoSingleton<AppMgr>.Instance.worldAddr = data.worldSCI.severIP;
                MonoSingleton<AppMgr>.Instance.worldPort = data.worldSCI.serverPort;
                MonoSingleton<AppMgr>.Instance.worldKey = data.worldSCI.serverKey;

                UserInfo userInfo = new UserInfo();
                // The PID was stored by the ReqLSAuth overload that sent the request.
                userInfo.SetLoginServerInfo(data.uID, MonoSingleton<GameMgr>.Instance.PID, data.serverDate, -1);

                // This UID is what later ReqLSAuth calls put into req.uID.
                MonoSingleton<GameMgr>.Instance.SetUID(data.uID);
                MonoSingleton<GameMgr>.Instance.SetMyInfo(userInfo);

                EChannel pChannel = MonoSingleton<GameMgr>.Instance.Platform;

                // The profile id is the channel enum's text, an underscore, then the PID, for
                // example a PID "abc" on a channel named X gives "X_abc".
                var user = $"{pChannel}_{MonoSingleton<GameMgr>.Instance.PID}";
                Umeng.GA.ProfileSignIn(user, pChannel.ToString());
                // The event is raised only after all state has been stored, so subscribers such as
                // ServerProxy.OnInGameLogin can read the new UID and user info.
                Events.Invoke(EventEnum.OnLoginAuth);
            }
            else
            {
                // When the user confirms the popup, the current dialog is re-initialised if one is
                // showing.
                MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(data.errorCode, () =>
                {
                    if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>() != null)
                    {
                        MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>().OnInit();
                    }
                });
            }
        }


        public void ReqLSVersionVerify(RuntimePlatform platform, int channel, string version)
        {
            sReqLSVersionVerify req = new sReqLSVersionVerify();
            req.platform = (short)platform;
            req.channel = channel;
            req.version = version;

            Packet packet = new Packet();
            // Send's replay log reads the message ID at offset Packet.HEADER_SIZE, so the ID
            // pushed first lands right after the header. UpdateHeader is called only after Attach
            // has written the body.
            packet.Push((ushort)eNetMessageID.MSG_LS_VERSION_VERIFY);
            req.Attach(ref packet);
            packet.UpdateHeader();

            Send(packet.Data);
        }

        /// <summary>
        /// This is the token-based auth overload. PID and platform are stored before sending
        /// because OnLSAuth reads GameMgr.PID and Platform back when the reply arrives. All VIP
        /// fields are sent as 0, and the channel value fills both quickInfo.channelType and
        /// platform.
        /// </summary>
        public void ReqLSAuth(string pID, string token, EChannel mChannelID, string productCode)
        {
            MonoSingleton<GameMgr>.Instance.SetPID(pID);
            MonoSingleton<GameMgr>.Instance.SetPlatform(mChannelID);

            MonoSingleton<UIMgr>.Instance.ShowProgess(true);

            sReqLSAuth req = new sReqLSAuth();
            req.protocolVer_major = Constants.PROTOCOL_VER_MAJOR;
            req.protocolVer_minor = Constants.PROTOCOL_VER_MINOR;
            req.pID = pID;
            req.uID = MonoSingleton<GameMgr>.Instance.UID;
            req.publisherType = (short)MonoSingleton<AppMgr>.Instance.GetPublisherType();
            req.marketType = (short)-1;
            req.bluevipInfo.isBlueVip = (sbyte)0;
            req.bluevipInfo.isBlueSuperVip = (sbyte)0;
            req.bluevipInfo.isBlueExpandVip = (sbyte)0;
            req.bluevipInfo.isBlueYearVip = (sbyte)0;
            req.bluevipInfo.blueVipLevel = (short)0;
            req.quickInfo.loginToken = token;
            req.quickInfo.channelType = (int)mChannelID;
            req.quickInfo.productCode = productCode;
            req.platform = (short)mChannelID;

            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_LS_AUTH);
            req.Attach(ref packet);
            packet.UpdateHeader();

            Send(packet.Data);
        }

        /// <summary>
        /// This overload sends a second PID and the VIP status, and it leaves the quickInfo token
        /// fields unset. As in the other overload, PID and platform are stored first for OnLSAuth
        /// to read.
        /// </summary>
        public void ReqLSAuth(string pID, string qqPID, EChannel platform , bool isBlueVip, bool isBlueSuperVip, bool isBlueExpandVip, bool isBlueYearVip, short blueVipLevel)
        {
            MonoSingleton<GameMgr>.Instance.SetPID(pID);
            MonoSingleton<UIMgr>.Instance.ShowProgess(true);
            MonoSingleton<GameMgr>.Instance.SetPlatform(platform);

            sReqLSAuth req = new sReqLSAuth();
            req.protocolVer_major = Constants.PROTOCOL_VER_MAJOR;
            req.protocolVer_minor = Constants.PROTOCOL_VER_MINOR;
            req.pID = pID;
            req.uID = MonoSingleton<GameMgr>.Instance.UID;
            req.publisherType = (short)MonoSingleton<AppMgr>.Instance.GetPublisherType();
            req.marketType = (short)-1;
            req.qqPID = qqPID;
            req.platform = (short)platform;
            // Each flag is sent as a signed byte: 1 for true, 0 for false.
            req.bluevipInfo.isBlueVip = (sbyte)((isBlueVip == true) ? 1 : 0);
            req.bluevipInfo.isBlueSuperVip = (sbyte)((isBlueSuperVip == true) ? 1 : 0);
            req.bluevipInfo.isBlueExpandVip = (sbyte)((isBlueExpandVip == true) ? 1 : 0);
            req.bluevipInfo.isBlueYearVip = (sbyte)((isBlueYearVip == true) ? 1 : 0);
            req.bluevipInfo.blueVipLevel = (short)blueVipLevel;

            Packet packet = new Packet();
            packet.Push((ushort)eNetMessageID.MSG_LS_AUTH);
            req.Attach(ref packet);
            packet.UpdateHeader();

            Send(packet.Data);
        }

        /// <summary>
        /// Reads a one-byte error code. Codes 0 and 73 return false with no popup. Any other code
        /// shows the error popup, sets Wait so OnRecieve refuses all further packets, and returns
        /// true.
        /// </summary>
        private bool NetError(BinaryReader br)
        {
            byte errorCode = br.ReadByte();
            if (errorCode == 0)
            {
                return false;
            }

            if (errorCode == 73)
            {
                return false;
            }

            MonoSingleton<UIMgr>.Instance.ShowNetErrorPopup(errorCode, null);

            this.Wait = true;
            return true;
        }
    }
}
