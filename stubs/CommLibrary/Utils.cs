// Stand-in for the vendor's CommLibrary helpers: hex trace, fixed-length ASCII names, binary files.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace CommLibrary
{
    public class IPProces
    {
        public static void printAryByte(string title, byte[] data)
        {
            Debug.WriteLine(title + BitConverter.ToString(data));
        }
    }

    public class UtilCover
    {
        /// <summary>
        /// ASCII text of the first len bytes; NUL bytes stay in the text.
        /// </summary>
        public static string bytesToString(byte[] data, int len)
        {
            return Encoding.ASCII.GetString(data, 0, Math.Min(len, data.Length));
        }

        /// <summary>
        /// Exactly len bytes: the ASCII text cut to len, zero-filled after it.
        /// </summary>
        public static byte[] stringToBytes(string text, int len)
        {
            byte[] result = new byte[len];
            byte[] ascii = Encoding.ASCII.GetBytes(text ?? "");
            Array.Copy(ascii, result, Math.Min(len, ascii.Length));
            return result;
        }
    }

    public class IOBinaryOperation
    {
        public static bool writeBinaryToFile(string fileName, byte[] data)
        {
            try
            {
                File.WriteAllBytes(fileName, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static long fileLength(string fileName)
        {
            return new FileInfo(fileName).Length;
        }

        public static byte[] readBinaryFile(string fileName, int len)
        {
            byte[] data = new byte[len];
            using (FileStream fs = File.OpenRead(fileName))
            {
                int read = 0, n;
                while (read < len && (n = fs.Read(data, read, len - read)) > 0) read += n;
            }
            return data;
        }
    }

    /// <summary>
    /// What the device-info reply (0x13) says: [11..12] machine ID, [13..14] device ID, [15..19]
    /// serial, [20..35] name.
    /// </summary>
    public class CDeviceInfo
    {
        public int AppID;
        public int DeviceID;
        public byte[] SerialNo = new byte[5];
        public string Name;

        public CDeviceInfo(byte[] frame)
        {
            AppID = frame[11] << 8 | frame[12];
            DeviceID = frame[13] << 8 | frame[14];
            Array.Copy(frame, 15, SerialNo, 0, 5);
            Name = Encoding.ASCII.GetString(frame, 20, 16).TrimEnd('\0', ' ');
        }

        public string getDevInfo()
        {
            return string.Format("{0}  ID {1:X4}/{2:X4}  SN {3}", Name, AppID, DeviceID, BitConverter.ToString(SerialNo));
        }
    }
}
