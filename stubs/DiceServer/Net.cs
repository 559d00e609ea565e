// Stand-in for the game's servers: the TCP part shared by the login and world servers. A frame is
// u16 totalLen (the 4 header bytes included) | u16 msgId | body, as the client's Packet and
// ServerProxy build and read it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DiceClient;

namespace DiceServer
{
    /// <summary>
    /// A reply being built: the message id first, then the body; Bytes fills in the length.
    /// </summary>
    public class Reply
    {
        private readonly Packet packet = new Packet();

        public Reply(eNetMessageID id)
        {
            packet.Push((ushort)id);
        }

        public Reply U8(byte v) { packet.Push(v); return this; }
        public Reply I8(sbyte v) { packet.Push(v); return this; }
        public Reply U16(ushort v) { packet.Push(v); return this; }
        public Reply I16(short v) { packet.Push(v); return this; }
        public Reply I32(int v) { packet.Push(v); return this; }
        public Reply U32(uint v) { packet.Push(v); return this; }
        public Reply I64(long v) { packet.Push(v); return this; }

        public Reply Raw(byte[] bytes)
        {
            packet.Push(bytes, bytes.Length);
            return this;
        }

        /// <summary>
        /// A marshalled client struct, byte for byte as the client's Helper.ReadStruct reads it.
        /// </summary>
        public Reply Struct(object value)
        {
            return Raw(Helper.StructureToPtr(value));
        }

        /// <summary>
        /// The packet under construction, for the client types that write themselves (Attach).
        /// </summary>
        public Packet Packet
        {
            get { return packet; }
        }

        public byte[] Bytes()
        {
            packet.UpdateHeader();
            byte[] data = new byte[packet.Size];
            Buffer.BlockCopy(packet.Data, 0, data, 0, packet.Size);
            return data;
        }
    }

    /// <summary>
    /// One client link: reads whole frames on its own thread and sends from any thread.
    /// </summary>
    public class Connection
    {
        private readonly Socket socket;
        private readonly object sendLock = new object();

        public Connection(Socket socket)
        {
            this.socket = socket;
            socket.NoDelay = true;
        }

        /// <summary>
        /// The world server's account of this link once WS_AUTH succeeded.
        /// </summary>
        public Account Account;

        public void Send(Reply reply)
        {
            byte[] data = reply.Bytes();
            lock (sendLock)
            {
                try
                {
                    socket.Send(data);
                }
                catch (Exception)
                {
                    // A closed link: the reading thread notices and cleans up.
                }
            }
        }

        public void Close()
        {
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            socket.Close();
        }

        /// <summary>
        /// Reads frames until the link closes; handler gets the id and a reader over the body.
        /// </summary>
        public void Run(Action<Connection, eNetMessageID, BinaryReader> handler, Action<Connection> closed)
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
                    using (BinaryReader br = new BinaryReader(new MemoryStream(body)))
                    {
                        try
                        {
                            handler(this, id, br);
                        }
                        catch (EndOfStreamException)
                        {
                            Console.Error.WriteLine("DiceServer: short body for message " + id);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (!(e is SocketException) && !(e is ObjectDisposedException))
                {
                    Console.Error.WriteLine("DiceServer: " + e);
                }
            }
            finally
            {
                Close();
                closed?.Invoke(this);
            }
        }

        private bool ReadFully(byte[] buffer, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = socket.Receive(buffer, got, count - got, SocketFlags.None);
                if (n <= 0)
                {
                    return false;
                }
                got += n;
            }
            return true;
        }
    }

    /// <summary>
    /// Listens on 127.0.0.1 and starts one thread per accepted link.
    /// </summary>
    public class Listener
    {
        private readonly TcpListener listener;
        private readonly Action<Connection> onConnect;
        private volatile bool stopped;

        public int Port { get; private set; }

        public Listener(int port, Action<Connection> onConnect)
        {
            this.onConnect = onConnect;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Name = "DiceServer accept " + Port;
            thread.Start();
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    break;
                }
                Connection connection = new Connection(socket);
                Thread thread = new Thread(() => onConnect(connection));
                thread.IsBackground = true;
                thread.Name = "DiceServer link " + Port;
                thread.Start();
            }
        }

        public void Stop()
        {
            stopped = true;
            listener.Stop();
        }
    }
}
