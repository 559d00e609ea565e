// Stand-in for the game's battle server: one client link and the battle messages it carries.
// Frame: u16 totalLen (the 4 header bytes included) | u16 msgId | body, as the client's Packet
// and ServerProxy build and read it; bodies are the client's own protocol structs.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using DiceClient;

namespace DiceServer
{
    /// <summary>
    /// A battle message being built: the id, then the body fields in wire order.
    /// </summary>
    public class BattleMessage
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public eNetMessageID Id { get; private set; }

        public BattleMessage(eNetMessageID id)
        {
            Id = id;
            writer = new BinaryWriter(stream);
            writer.Write((ushort)0);
            writer.Write((ushort)id);
        }

        public BattleMessage I8(int v) { writer.Write((sbyte)v); return this; }
        public BattleMessage U8(int v) { writer.Write((byte)v); return this; }
        public BattleMessage Bool(bool v) { writer.Write((byte)(v ? 1 : 0)); return this; }
        public BattleMessage U16(int v) { writer.Write((ushort)v); return this; }
        public BattleMessage I32(int v) { writer.Write(v); return this; }
        public BattleMessage I64(long v) { writer.Write(v); return this; }
        public BattleMessage F32(float v) { writer.Write(v); return this; }

        public BattleMessage Raw(byte[] bytes)
        {
            writer.Write(bytes);
            return this;
        }

        /// <summary>
        /// A client protocol struct, marshalled the way the client's Helper reads it back.
        /// </summary>
        public BattleMessage Struct(object value)
        {
            return Raw(Helper.StructureToPtr(value));
        }

        public byte[] Bytes()
        {
            writer.Flush();
            byte[] data = stream.ToArray();
            data[0] = (byte)(data.Length & 0xff);
            data[1] = (byte)(data.Length >> 8);
            return data;
        }
    }

    /// <summary>
    /// One client connection to the battle server: a reading thread and a locked send.
    /// </summary>
    public class BattleLink
    {
        private readonly Socket socket;
        private readonly object sendLock = new object();
        private volatile bool closed;

        public BattleLink(Socket socket)
        {
            this.socket = socket;
            socket.NoDelay = true;
        }

        public bool Closed
        {
            get { return closed; }
        }

        /// <summary>
        /// Set after battle auth: the match and the seat this link plays.
        /// </summary>
        public BattleMatch Match;
        public int Uid;

        public void Send(BattleMessage message)
        {
            Send(message.Bytes());
        }

        public void Send(byte[] data)
        {
            lock (sendLock)
            {
                if (closed)
                {
                    return;
                }
                try
                {
                    socket.Send(data);
                }
                catch (Exception)
                {
                    // The reading thread notices the closed socket.
                }
            }
        }

        public void Close()
        {
            closed = true;
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            try
            {
                socket.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads frames until the link closes; each body goes to the handler as raw bytes.
        /// </summary>
        public void Run(Action<BattleLink, eNetMessageID, byte[]> handler, Action<BattleLink> onClosed)
        {
            try
            {
                byte[] header = new byte[4];
                while (ReadFully(header, 4))
                {
                    int length = BitConverter.ToUInt16(header, 0);
                    eNetMessageID id = (eNetMessageID)BitConverter.ToUInt16(header, 2);
                    if (length < 4)
                    {
                        break;
                    }
                    byte[] body = new byte[length - 4];
                    if (!ReadFully(body, body.Length))
                    {
                        break;
                    }
                    handler(this, id, body);
                }
            }
            catch (Exception e)
            {
                if (!(e is SocketException) && !(e is ObjectDisposedException) && !(e is ThreadInterruptedException))
                {
                    Console.Error.WriteLine("BattleServer: " + e);
                }
            }
            closed = true;
            try
            {
                socket.Close();
            }
            catch (Exception)
            {
            }
            onClosed(this);
        }

        private bool ReadFully(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = socket.Receive(buffer, read, count - read, SocketFlags.None);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }
    }
}
