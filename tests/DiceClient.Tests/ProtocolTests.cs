using System;
using System.Collections.Generic;
using System.IO;
using DiceClient;
using UnityEngine;
using Xunit;

namespace DiceClient.Tests
{
    /// <summary>A lobby proxy whose socket is this list: what the client's Req methods send.</summary>
    public class CapturingLobbyProxy : LobbyServerProxy
    {
        public readonly List<byte[]> Sent = new List<byte[]>();

        public override void Send(byte[] packet)
        {
            Sent.Add(packet);
        }
    }

    [Collection("Engine")]
    public class ProtocolTests
    {
        [Fact]
        public void NameSetRequestIsFramedAndItsEchoSetsTheName()
        {
            CapturingLobbyProxy proxy = new CapturingLobbyProxy();
            proxy.ReqUserNameSet("alice");

            byte[] sent = proxy.Sent[0];
            Assert.Equal(sent.Length, BitConverter.ToUInt16(sent, 0));
            Assert.Equal((ushort)eNetMessageID.MSG_WS_USER_NAME_SET, BitConverter.ToUInt16(sent, Packet.HEADER_SIZE));

            // The world server answers with an error code and the request echoed back.
            MemoryStream reply = new MemoryStream();
            reply.Write(BitConverter.GetBytes((ushort)0), 0, 2);
            reply.Write(sent, 4, sent.Length - 4);
            MonoSingleton<GameMgr>.Instance.SetMyInfo(new UserInfo());
            proxy.OnUserNameSet(new BinaryReader(new MemoryStream(reply.ToArray())));

            Assert.Equal("alice", MonoSingleton<GameMgr>.Instance.MyInfo.Name);
        }
    }
}
