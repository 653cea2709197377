// Stand-in for the vendor's frame builder and device identity (CommLibrary). Frame layout:
// [0..2] 01 20 03, [3..4] length, [5..6] machine ID, [7..8] device ID, [9..10] command, data from
// [11], [len-2] XOR of every other byte, [len-1] 0x40.
using System;

namespace CommLibrary
{
    public class DeviceProvision
    {
        public int pMachineID = 0;
        public int pDeviceID = 0;
        public byte[] pDevSNONumber = new byte[5];
    }

    public class LCommand
    {
        private const int DataBegin = 11;
        private const int ChunkLength = 1024;
        public int ID_Machine;
        public int Device_ID;
        private readonly int length;
        private readonly int command;

        public LCommand(int length, int command)
        {
            this.length = length;
            this.command = command;
        }

        public byte[] getPackage_withoutDataArray()
        {
            return stamp(new byte[length]);
        }

        /// <summary>
        /// The data is copied from byte 11; what does not fit before the checksum is cut.
        /// </summary>
        public byte[] getPackage_withDataArray(byte[] data)
        {
            byte[] frame = new byte[length];
            Array.Copy(data, 0, frame, DataBegin, Math.Min(data.Length, length - DataBegin - 2));
            return stamp(frame);
        }

        /// <summary>
        /// Bytes 11-12 carry the chunk index (high, low), then that 1024-byte chunk of the file,
        /// zero-filled past its end.
        /// </summary>
        public byte[] getPackage_withDataArray(byte[] fileData, int index)
        {
            byte[] frame = new byte[length];
            frame[DataBegin] = (byte)(index >> 8);
            frame[DataBegin + 1] = (byte)index;
            int from = index * ChunkLength;
            int count = Math.Min(ChunkLength, Math.Min(fileData.Length - from, length - DataBegin - 4));
            if (count > 0) Array.Copy(fileData, from, frame, DataBegin + 2, count);
            return stamp(frame);
        }

        /// <summary>
        /// A stored frame sent again under this command, these IDs and a new checksum.
        /// </summary>
        public byte[] getPackage_withDataMemory(byte[] storedFrame)
        {
            byte[] frame = new byte[length];
            Array.Copy(storedFrame, frame, Math.Min(storedFrame.Length, length));
            return stamp(frame);
        }

        private byte[] stamp(byte[] frame)
        {
            frame[0] = 0x01;
            frame[1] = 0x20;
            frame[2] = 0x03;
            frame[3] = (byte)(length >> 8);
            frame[4] = (byte)length;
            frame[5] = (byte)(ID_Machine >> 8);
            frame[6] = (byte)ID_Machine;
            frame[7] = (byte)(Device_ID >> 8);
            frame[8] = (byte)Device_ID;
            frame[9] = (byte)(command >> 8);
            frame[10] = (byte)command;
            frame[length - 1] = 0x40;
            frame[length - 2] = checksum(frame);
            return frame;
        }

        private static byte checksum(byte[] frame)
        {
            byte c = 0;
            for (int i = 0; i < frame.Length; i++)
            {
                if (i != frame.Length - 2) c ^= frame[i];
            }
            return c;
        }
    }
}
