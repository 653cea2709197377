using System;
using CommLibrary;
using System.Runtime.InteropServices;
using Lib.Controls;
using System.Diagnostics;
using System.Timers;

namespace D500._4
{
    /// <summary>
    /// Static helpers that turn settings into fixed-length command frames and send them through a
    /// Cilent, plus helpers that pass data to another window found by its class name. Every sender
    /// follows the same steps. It builds an LCommand from a total frame length and a command code,
    /// then stamps the machine and device IDs from the DeviceProvision and takes the byte package.
    /// Many senders then write five serial-number bytes. Finally each fills the checksum slot, logs
    /// the bytes and sends them. The checksum slot is the second-to-last byte and holds the XOR of
    /// every other byte in the frame.
    /// </summary>
    class CMDSender
    {
        #region "Can Use"
        /// <summary>
        /// Gain frame: command code 2, 16 bytes, no serial number. A null devp throws before
        /// anything is built, while a null cilent still builds and logs the frame but sends
        /// nothing.
        /// </summary>
        public static void sendCMD_GAIN(byte[] mData, Cilent cilent, DeviceProvision devp)
        {
            int m_cmdLength = 16;
            LCommand mCMD = new LCommand(m_cmdLength, 2);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            // The checksum steps below index this array up to m_cmdLength - 1, so the package
            // returned for this payload must be at least 16 bytes long.
            Byte[] ary_gain = mCMD.getPackage_withDataArray(mData);
            byte check_byte = ary_gain[0];
            // The XOR covers indices 0 to 13, skips the checksum slot at 14, and then folds in the
            // last byte at 15 on the next line. The result therefore does not depend on what the
            // slot held before. Example with a four-byte frame 01 02 ?? 04: 01^02 = 03, then ^04 =
            // 07, and 07 is stored in the slot.
            for (int i = 1; i < m_cmdLength - 2; i++)
            {
                check_byte = (byte)(check_byte ^ ary_gain[i]);
            }
            check_byte = (byte)(check_byte ^ ary_gain[m_cmdLength - 1]);//last byte
            ary_gain[m_cmdLength - 2] = check_byte;
            // Logging happens before the null check on cilent, so frames are printed even when
            // they are never sent.
            IPProces.printAryByte("command cmd byte 4:-- ", ary_gain);
            if (cilent != null)
            {
                cilent.sendByte(ary_gain);
            }
        }

        /// <summary>
        /// Mute frame: code 3, 21 bytes. The serial bytes land at indices 14 to 18, counted from
        /// Length - 7, which leaves the checksum slot at 19 and the last byte at 20 free.
        /// </summary>
        public static void sendCMD_MUTE(byte[] mData, Cilent cilent, DeviceProvision devp)
        {
            int m_cmdLength = 21;
            LCommand mCMD = new LCommand(m_cmdLength, 3);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] bMute = mCMD.getPackage_withDataArray(mData);
            // The serial copy must come before the checksum so those five bytes are covered by it.
            // A pDevSNONumber shorter than five bytes makes Array.Copy throw, and nothing is sent.
            Array.Copy(devp.pDevSNONumber, 0, bMute, bMute.Length - 7, 5);
            byte check_byte = bMute[0];
            // This loop shape visits every index from 1 to 20 and skips only 19, the checksum
            // slot. It yields the same XOR as the two-step form used in sendCMD_GAIN.
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ bMute[i]);
            }
            bMute[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", bMute);
            if (cilent != null)
            {
                cilent.sendByte(bMute);
            }
        }

        /// <summary>
        /// Save-preset frame: code 20, 25 bytes, no serial number. prestDatas is the payload, and
        /// the checksum lands at index 23.
        /// </summary>
        public static void sendCMD_SavePresetWithName(byte[] prestDatas, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 25; //Preset CMD  with Name lengh 25
            LCommand mCMD = new LCommand(m_cmdLength, 20);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(prestDatas);


            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("sendCMD_SavePresetWithName command cmd byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        ///  len = 14
        /// </summary>
        /// <param name="mcilent"></param>
        /// <param name="devp"></param>
        public static void sendCMD_GetPresetWithName(Cilent mcilent, DeviceProvision devp)
        {
            // Request frame: code 21, 14 bytes, built without a payload. Only the fields LCommand
            // fills plus the two IDs and the checksum at index 12 make up its content.
            int m_cmdLength = 14; //Preset CMD  with Name lengh 14
            LCommand mCMD = new LCommand(m_cmdLength, 21);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] mGetCMD = mCMD.getPackage_withoutDataArray();
            byte check_byte = mGetCMD[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ mGetCMD[i]);
            }
            mGetCMD[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", mGetCMD);
            if (mcilent != null)
            {
                mcilent.sendByte(mGetCMD);
            }
        }

        /// <summary>
        /// Delay frame: code 4, 22 bytes. The serial bytes sit at 15 to 19, the checksum at 20 and
        /// the last byte at 21.
        /// </summary>
        public static void sendCMD_DELAY(byte[] mData, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 22; //delay command length is 22
            LCommand mCMD = new LCommand(m_cmdLength, 4);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(mData);
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength - 2; i++)
            {
                check_byte = (byte)(check_byte ^ data[i]);
            }
            check_byte = (byte)(check_byte ^ data[m_cmdLength - 1]);//last byte
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        /// Invert frame: code 5, 21 bytes, with the same layout as mute: serial bytes at 14 to 18
        /// and the checksum at 19.
        /// </summary>
        public static void sendCMD_INVERT(byte[] mData, Cilent cilent, DeviceProvision devp)
        {
            int m_cmdLength = 21; //invert length is 21
            LCommand mCMD = new LCommand(m_cmdLength, 5);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;

            Byte[] data = mCMD.getPackage_withDataArray(mData);
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2)
                {
                    continue;
                }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", data);
            if (cilent != null)
            {
                cilent.sendByte(data);
            }
        }

        /// <summary>
        /// EQ frame: code 6, 26 bytes. The serial bytes sit at 19 to 23, the checksum at 24, and
        /// the last byte at 25 is folded into the XOR after the loop.
        /// </summary>
        public static void sendCMD_EQ(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 26; //eq command length is 26
            LCommand mCMD = new LCommand(m_cmdLength, 6);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength - 2; i++)
            {
                check_byte = (byte)(check_byte ^ data[i]);
            }
            check_byte = (byte)(check_byte ^ data[m_cmdLength - 1]);//last byte
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        /// Bypass frame: code 7, 21 bytes, laid out like mute and invert, so only the code and the
        /// payload tell these three apart.
        /// </summary>
        public static void sendCMD_EQ_BYPASS(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 21; //DS_SUB_COMM_BYPASS Command Length is 21
            LCommand mCMD = new LCommand(m_cmdLength, 7);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        /// HLP frame: code 8, 25 bytes, with serial bytes at 18 to 22 and the checksum at 23.
        /// </summary>
        public static void sendCMD_HLP(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 25; //HLP Command Length is 25
            LCommand mCMD = new LCommand(m_cmdLength, 8);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength - 2; i++)
            {
                check_byte = (byte)(check_byte ^ data[i]);
            }
            check_byte = (byte)(check_byte ^ data[m_cmdLength - 1]);//last byte
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        /// limiter command 25
        /// </summary>
        /// <param name="meqData"></param>
        /// <param name="mcilent"></param>
        public static void sendCMD_LIMITER(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            // Same 25-byte layout as sendCMD_HLP, with serial bytes at 18 to 22 and the checksum
            // at 23, but sent under code 9.
            int m_cmdLength = 25; //limiter Command Length is 25
            LCommand mCMD = new LCommand(m_cmdLength, 9);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        /// Flat frame: code 10, 20 bytes. The serial bytes sit at 13 to 17 and the checksum at 18,
        /// and meqData still goes in as payload.
        /// </summary>
        public static void sendCMD_EQ_FLAT(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 20; //flat 20
            LCommand mCMD = new LCommand(m_cmdLength, 10);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        /// Code 12, 18 bytes, no serial number. Its construction matches sendCMD_Effect step for
        /// step, so both produce identical bytes for the same input and device.
        /// </summary>
        public static void sendCMD_EFFRCT_MODE(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 18; //LVL Command length is 18
            LCommand mCMD = new LCommand(m_cmdLength, 12);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte 4:-- ", data);
            if (mcilent != null)
            {

                mcilent.sendByte(data);
            }
        }
        /// <summary>
        /// normal 17
        /// </summary>
        /// <param name="meqData"></param>
        /// <param name="mcilent"></param>
        /// <param name="devp"></param>
        public static void sendCMD_INPUT_SELECT(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            // Input-select frame: code 1, 17 bytes, no serial number, with the checksum at index
            // 15.
            int m_cmdLength = 17; //Input select Command length is 17
            LCommand mCMD = new LCommand(m_cmdLength, 1);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] inSelData = mCMD.getPackage_withDataArray(meqData);
            byte check_byte = inSelData[0];
            for (int i = 1; i < m_cmdLength - 2; i++)
            {
                check_byte = (byte)(check_byte ^ inSelData[i]);
            }
            check_byte = (byte)(check_byte ^ inSelData[m_cmdLength - 1]);//last byte
            inSelData[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("sendCMD_INPUT_SELECT:-- ", inSelData);
            if (mcilent != null)
            {
                mcilent.sendByte(inSelData);
            }
        }

        /// <summary>
        /// Shares code 12 and the 18-byte length with sendCMD_EFFRCT_MODE, so any difference
        /// between the two requests has to come from meqData.
        /// </summary>
        public static void sendCMD_Effect(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 18; //LVL_CMD length is 18
            LCommand mCMD = new LCommand(m_cmdLength, 12);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte 4:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }
        /// <summary>
        /// len 23
        /// </summary>
        /// <param name="m_data"></param>
        /// <param name="mcilent"></param>
        /// <param name="devp"></param>
        public static void sendCMD_ChangeWorkMode(byte[] m_data, Cilent mcilent, DeviceProvision devp)
        {
            // Also uses code 12, but builds a 23-byte frame that carries serial bytes at 16 to 20
            // and the checksum at 21. It differs from the two 18-byte code-12 senders in length
            // and in carrying the serial number.
            int m_cmdLenth = 23; // cmd is 12
            LCommand mCMD = new LCommand(m_cmdLenth, 12);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            byte[] mcmd = mCMD.getPackage_withDataArray(m_data);
            Array.Copy(devp.pDevSNONumber, 0, mcmd, mcmd.Length - 7, 5);
            byte check_byte = mcmd[0];
            for (int i = 1; i < m_cmdLenth; i++)
            {
                if (i == m_cmdLenth - 2) { continue; }
                check_byte = (byte)(check_byte ^ mcmd[i]);
            }
            mcmd[m_cmdLenth - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", mcmd);
            if (mcilent != null)
            {
                mcilent.sendByte(mcmd);
            }
        }


        /// <summary>
        /// Priority-gain frame: code 13, 23 bytes, with serial bytes at 16 to 20 and the checksum
        /// at 21.
        /// </summary>
        public static void sendCMD_PRIORITYGAIN(byte[] mData, Cilent cilent, DeviceProvision devp)
        {
            int m_cmdLength = 23; //length is 23
            LCommand mCMD = new LCommand(m_cmdLength, 13);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(mData);
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", data);
            if (cilent != null)
            {
                cilent.sendByte(data);
            }
        }

        /// <summary>
        /// ACK frame: code 14, 23 bytes. It is the only payload-free sender here that still writes
        /// the serial bytes, at 16 to 20, before the checksum at 21.
        /// </summary>
        public static void sendCMD_ACK(Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLenth = 23; //CMD_Ack is len(23) and no data
            LCommand mCMD = new LCommand(m_cmdLenth, 14);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withoutDataArray();
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLenth - 2; i++)
            {
                check_byte = (byte)(check_byte ^ data[i]);
            }
            check_byte = (byte)(check_byte ^ data[m_cmdLenth - 1]);//last byte
            data[m_cmdLenth - 2] = check_byte;
            IPProces.printAryByte("Send ACK cmd byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        /// Load frame: code 16, 310 bytes. The serial bytes sit at 303 to 307 and the checksum at
        /// 308, so the loop folds in 309 bytes: everything except the slot.
        /// </summary>
        public static void sendCMD_LOAD(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 310; //Load Command length is 310
            LCommand mCMD = new LCommand(m_cmdLength, 16);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            Array.Copy(devp.pDevSNONumber, 0, data, data.Length - 7, 5);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        /// 该命令可以通用化，只要有命令和长度即可;要获取SN 这样没有办法进来。
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="len"></param>
        /// <param name="devp"></param>
        public static byte[] getCMD_byteArray(int cmd, int len, DeviceProvision devp)
        {
            // Builds a payload-free frame for any code and length and returns it without logging
            // or sending. It writes no serial bytes. len must be at least 2; a smaller value makes
            // the checksum index negative and throws.
            int m_cmdLength = len;
            LCommand mCMD = new LCommand(m_cmdLength, cmd);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withoutDataArray();
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength - 2; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            check_byte = (byte)(check_byte ^ data[m_cmdLength - 1]);//last byte
            data[m_cmdLength - 2] = check_byte;
            return data;
        }

        /// <summary>
        /// Generic sender with a payload for any code and length, using the same checksum and no
        /// serial bytes. The loop and the slot are indexed by len, not by the array length, so len
        /// has to equal the length of the package LCommand builds, or the checksum lands in the
        /// wrong byte.
        /// </summary>
        public static void SendCMD_withData(byte[] data, int cmd, int len, Cilent mcilent, DeviceProvision devp)
        {

            int m_cmdLength = len;
            LCommand mCMD = new LCommand(m_cmdLength, cmd);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] meqData = mCMD.getPackage_withDataArray(data);
            byte check_byte = meqData[0];
            for (int i = 1; i < m_cmdLength - 2; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ meqData[i]);
            }
            check_byte = (byte)(check_byte ^ meqData[m_cmdLength - 1]);//last byte
            meqData[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("command cmd byte:-- ", meqData);
            if (mcilent != null)
            {
                mcilent.sendByte(meqData);
            }
        }
        #region "Other"
        /// <summary>
        /// XOR of all bytes except the second to last, stored in the second to last byte
        /// </summary>
        /// <param name="bytearray"></param>
        public static void checkByte(ref byte[] bytearray)
        {
            // Uses the array's own length, so it can rebuild the checksum after a caller edits a
            // finished frame. Example 05 0A ?? 03: 05^0A = 0F, then ^03 = 0C, and 0C goes into the
            // slot. A one-byte array throws on the negative slot index.
            int m_len = bytearray.Length;
            byte check_byte = bytearray[0];
            for (int i = 1; i < m_len - 2; i++)
            {
                check_byte = (byte)(check_byte ^ bytearray[i]);
            }
            check_byte = (byte)(check_byte ^ bytearray[m_len - 1]);//last byte
            bytearray[m_len - 2] = check_byte;
        }
        #endregion
        #endregion

        #region "可能会增加的命令、目前不需要处理"
        /// <summary>
        /// Set-name frame: code 17, 25 bytes, no serial number, with the checksum at index 23.
        /// </summary>
        public static void sendCMD_SET_DEVICENAME(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {

            int m_cmdLength = 25; //length is 25
            LCommand mCMD = new LCommand(m_cmdLength, 17);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ data[i]);
            }
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("sendCMD_SET_DEVICENAME  byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }

        /// <summary>
        /// Code 18, 25 bytes, carrying a payload and no serial number. It logs under the same label
        /// as sendCMD_SET_DEVICENAME, so log lines from the two look alike.
        /// </summary>
        public static void sendCMD_GETDEVICENAME(byte[] meqData, Cilent mcilent, DeviceProvision devp)
        {
            int m_cmdLength = 25; //length is 25
            LCommand mCMD = new LCommand(m_cmdLength, 18);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] data = mCMD.getPackage_withDataArray(meqData);
            byte check_byte = data[0];
            for (int i = 1; i < m_cmdLength - 2; i++)
            {
                check_byte = (byte)(check_byte ^ data[i]);
            }
            check_byte = (byte)(check_byte ^ data[m_cmdLength - 1]);//last byte
            data[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("sendCMD_SET_DEVICENAME  byte:-- ", data);
            if (mcilent != null)
            {
                mcilent.sendByte(data);
            }
        }
        /// <summary>
        /// len 16
        /// </summary>
        /// <param name="data"></param>
        /// <param name="mcilent"></param>
        /// <param name="devp"></param>
        public static void sendCMD_RECALL(byte[] data, Cilent mcilent, DeviceProvision devp)
        {
            // Recall frame: code 15, 16 bytes, with a payload and the checksum at index 14.
            int m_cmdLength = 16; //length is 16
            LCommand mCMD = new LCommand(m_cmdLength, 15);
            mCMD.ID_Machine = (int)devp.pMachineID;
            mCMD.Device_ID = (int)devp.pDeviceID;
            Byte[] mGetCMD = mCMD.getPackage_withDataArray(data);
            byte check_byte = mGetCMD[0];
            for (int i = 1; i < m_cmdLength; i++)
            {
                if (i == m_cmdLength - 2) { continue; }
                check_byte = (byte)(check_byte ^ mGetCMD[i]);
            }
            mGetCMD[m_cmdLength - 2] = check_byte;
            IPProces.printAryByte("sendCMD_RECALL  byte:-- ", mGetCMD);
            if (mcilent != null)
            {
                mcilent.sendByte(mGetCMD);
            }
        }
        #endregion

        #region "Good way"
        /// <param name="strClass"></param>
        /// <param name="MSG"></param>
        /// <param name="tdata"></param>
        /// <param name="hCMD"></param>
        /// <param name="lCMD"></param>
        public static void sendMsgWithData(string strClass, int MSG, Byte[] tdata, int hCMD, int lCMD = 0)
        {
            // A null array stops early with only a debug line, before any window lookup or
            // allocation.
            if (tdata == null)
            {
                Debug.WriteLine("data is null array ,so return");
                return;
            }
            // The target window is looked up by class name alone, with no title. When none is
            // found, the message is dropped with only a debug line.
            IntPtr winPtr = MessageHelper.FindWindow(strClass, null);
            if (winPtr == IntPtr.Zero)
            {
                Debug.WriteLine("No find the window,or the handle is null");
                return;
            }
            // The struct carries the two command words in preWph and preWpl and the byte count in
            // dLength. hData holds a raw pointer, so the bytes are first copied into an unmanaged
            // block.
            COPYDATASTRUCT cds;
            cds = new COPYDATASTRUCT();
            cds.dLength = tdata.Length;
            cds.preWph = hCMD;
            cds.preWpl = lCMD;
            //分配非托管堆，来存储数据 ,并将消息发送出去
            IntPtr ptrCopyData = Marshal.AllocHGlobal(tdata.Length);
            cds.hData = ptrCopyData;
            Marshal.Copy(tdata, 0, cds.hData, tdata.Length);
            // The block is freed as soon as SendMessage returns. The receiving window therefore
            // has to read hData while it handles the message and must not keep the pointer.
            MessageHelper.SendMessage(winPtr, MSG, IntPtr.Zero, ref cds);
            Marshal.FreeHGlobal(ptrCopyData);
        }


        /// <summary>
        /// 不带数据的消息发送
        /// </summary>
        /// <param name="strClass"></param>
        /// <param name="MSG"></param>
        /// <param name="hCMD"></param>
        /// <param name="lCMD"></param>
        public static void sendMsgWithoutData(string strClass, int MSG, int hCMD, int lCMD = 0)
        {
            // Same lookup and struct as sendMsgWithData, but hData is zero and dLength stays 0, so
            // only hCMD and lCMD reach the receiver.
            IntPtr winPtr = MessageHelper.FindWindow(strClass, null);
            if (winPtr == IntPtr.Zero)
            {
                Debug.WriteLine(" ;(T_T); No find the window,or the handle is null");
                return;
            }
            COPYDATASTRUCT cds;
            cds = new COPYDATASTRUCT();
            cds.preWph = hCMD;
            cds.preWpl =  lCMD;
            cds.hData = IntPtr.Zero;
            MessageHelper.SendMessage(winPtr, MSG, IntPtr.Zero, ref cds);
        }

        /// <param name="hcmd"></param>
        /// <param name="lcmd"></param>
        public static void sendMSG_note_ChangeDevName(int hcmd,int lcmd)
        {
            // Notifies the window of class Final.CGNewDevNameGUIClass with message
            // MainWindow.MSG_PresetName, passing only the two command words and no data.
            sendMsgWithoutData(Final.CGNewDevNameGUIClass, MainWindow.MSG_PresetName, hcmd, lcmd);
        }
        #endregion
    }
}
