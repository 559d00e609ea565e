using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

namespace DiceClient
{
    public class Packet
    {
        public static int HEADER_SIZE = sizeof(UInt16);
        // The entire Data in the packet
        public byte[] Data { get; private set; }
        // Pointer to where the next data should be added
        public int Size { get; private set; }

        /// <summary>
        /// Start with an empty header of HEADER_SIZE bytes
        /// </summary>
        public Packet()
        {
            // Clear comes first so the header placeholder lands at offset 0 and Size starts at
            // HEADER_SIZE.
            Clear();

            // Push empty header
            byte[] EmptyHeader = new byte[HEADER_SIZE];
            // Reserves space that UpdateHeader fills in later. Everything pushed afterwards
            // follows it.
            Push(EmptyHeader, HEADER_SIZE);
        }

        /// <summary>
        /// Reset this packet to an empty buffer
        /// </summary>
        public void Clear()
        {
            Data = new byte[0];
            Size = 0;
        }

        /// <summary>
        /// Push additional bytes onto the end of the data
        /// </summary>
        public void Push(byte[] newData, int length)
        {
            int requireSize = Size + length;
            // The buffer grows to exactly the required size, with no spare room. After a Pop,
            // Data.Length can exceed Size and nothing is reallocated.
            if (requireSize > Data.Length)
            {
                var newByteData = new byte[requireSize];
                Buffer.BlockCopy(Data, 0, newByteData, 0, Size);
                Data = newByteData;
            }
            Buffer.BlockCopy(newData, 0, Data, Size, length);
            Size = requireSize;
        }

        /// <summary>
        /// Remove bytes from the front of the Data
        /// </summary>
        public void Pop(int length)
        {
            // Asking for more than Size empties the packet instead of throwing. The count starts
            // at the true front, so it includes the header bytes.
            length = Math.Min(length, Size);
            int newLength = Size - length;
            // BlockCopy handles overlapping source and target within one array. Data.Length is not
            // reduced, so bytes past Size are left over.
            Buffer.BlockCopy(Data, length, Data, 0, newLength);
            Size = newLength;
        }

        #region Push Helpers
        /// <summary>
        /// Push a boolean onto the end of the Data
        /// </summary>
        public void Push(bool data)
        {
            // BinaryWriter writes a bool as a single byte. Numbers are written little-endian,
            // matching the header.
            int size = sizeof(bool);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }

        /// <summary>
        /// Push a byte onto the end of the Data
        /// </summary>
        public void Push(byte data)
        {
            int size = sizeof(byte);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }


        /// <summary>
        /// Push a signed byte onto the end of the Data
        /// </summary>
        public void Push(sbyte data)
        {
            int size = sizeof(sbyte);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }

        /// <summary>
        /// Push a short onto the end of the Data
        /// </summary>
        public void Push(Int16 data)
        {
            int size = sizeof(Int16);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }

        /// <summary>
        /// Push an int onto the end of the Data
        /// </summary>
        public void Push(Int32 data)
        {
            int size = sizeof(Int32);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }

        /// <summary>
        /// Push a long onto the end of the Data
        /// </summary>
        public void Push(Int64 data)
        {
            int size = sizeof(Int64);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }

        /// <summary>
        /// Push an unsigned short onto the end of the Data
        /// </summary>
        public void Push(UInt16 data)
        {
            int size = sizeof(UInt16);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }

        /// <summary>
        /// Push an unsigned int onto the end of the Data
        /// </summary>
        public void Push(UInt32 data)
        {
            int size = sizeof(UInt32);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }

        /// <summary>
        /// Push an unsigned long onto the end of the Data
        /// </summary>
        public void Push(UInt64 data)
        {
            int size = sizeof(UInt64);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }

        /// <summary>
        /// Push a float onto the end of the Data
        /// </summary>
        public void Push(float data)
        {
            int size = sizeof(float);
            var tempData = new byte[size];
            var stream = new MemoryStream(tempData);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(data);

            bw.Close();
            stream.Close();

            Push(tempData, size);
        }

        /// <summary>
        /// Push a string onto the end of the Data
        /// </summary>
        public void Push(string data)
        {
            // Null and empty strings both become a zero length, so a reader cannot tell them
            // apart.
            if (string.IsNullOrEmpty(data))
            {
                Push((UInt16)0);
                return;
            }
            // UTF-16 little-endian. The prefix counts bytes, not characters, so "ab" gives a
            // prefix of 4 and then 4 bytes.
            byte[] encodedData = Encoding.Unicode.GetBytes(data);
            Push((UInt16)encodedData.Length);
            Push(encodedData, encodedData.Length);
        }

        /// <summary>
        /// Push a string onto the end of the Data
        /// </summary>
        public void Push(string data, string encode)
        {
            if (string.IsNullOrEmpty(data))
            {
                Push((UInt16)0);
                return;
            }
            // GetEncoding throws when the name is unknown.
            byte[] encodedData = Encoding.GetEncoding(encode).GetBytes(data);
            Push((UInt16)encodedData.Length);
            Push(encodedData, encodedData.Length);
        }

        public void Push(string data, Encoding encoding)
        {
            if (string.IsNullOrEmpty(data))
            {
                Push((UInt16)0);
                return;
            }
            byte[] encodedData = encoding.GetBytes(data);
            Push((UInt16)encodedData.Length);
            Push(encodedData, encodedData.Length);
        }

        /// <summary>
        /// Push another packet onto the end of the Data
        /// </summary>
        public void Push(Packet other)
        {
            if (other != null && other.Size > HEADER_SIZE)
            {
                // Skips the other packet's header so only its body is appended. A null packet
                // appends nothing.
                byte[] copyOtherData = new byte[other.Size - HEADER_SIZE];
                Array.Copy(other.Data, HEADER_SIZE, copyOtherData, 0, copyOtherData.Length);
                Push(copyOtherData, copyOtherData.Length);
            }
        }
        #endregion

        /// <summary>
        /// Writes the current Size into the first two bytes, so the count includes the header
        /// itself. A header plus one Int32 gives Size 6, written as bytes 06 00. Call it after the
        /// last Push, because later pushes leave the header stale.
        /// </summary>
        public void UpdateHeader()
        {
            // A MemoryStream over the existing array writes from offset 0 and cannot grow, which
            // means only the two header bytes are overwritten.
            var headerData = new MemoryStream(Data);
            BinaryWriter bw = new BinaryWriter(headerData);
            // The cast keeps only the low 16 bits, so a Size above 65535 wraps.
            bw.Write((UInt16)Size);
            bw.Close();
            headerData.Close();
        }

        /// <summary>
        /// The result is separate from Data and carries no header. BinaryFormatter requires the
        /// object's type to be marked Serializable, and its output can only be read by .NET.
        /// </summary>
        public void ClassToBytes(object data, out byte[] bytes, out int length)
        {
            bytes = null;
            length = 0;
            BinaryFormatter formatter = new BinaryFormatter();

            MemoryStream bufferStream = new MemoryStream();

            //직렬화
            formatter.Serialize(bufferStream, data);

            bytes = bufferStream.ToArray();
            length = bytes.Length;

            bufferStream.Close();
        }
    }
}
