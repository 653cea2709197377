using System;

namespace MatrixUpdate
{
    /// <summary>
    /// The device's identity and the buffers of the DSP read and the memory import/export.
    /// </summary>
    public class XCoreData
    {
        public static XCoreData coreData = null;
        public static byte[] m_dspRead = new byte[FinalConst.MAX_DSP_Package * FinalConst.MAX_DSP_Read_OneSeg];
        public static byte[] m_meoryRead = new byte[FinalConst.Memory_Max_Package * FinalConst.Meory_Per_Packeg_len];

        public int APP_ID = FinalConst.ID_MACHINE;
        public int Device_ID = FinalConst.ID_LOCAL;

        public static XCoreData shareData()
        {
            if (coreData == null)
            {
                coreData = new XCoreData();
            }
            return coreData;
        }

        /// <summary>
        /// A fresh, empty buffer for the next DSP read.
        /// </summary>
        public void cxhDSP_readData()
        {
            m_dspRead = new byte[FinalConst.MAX_DSP_Package * FinalConst.MAX_DSP_Read_OneSeg];
        }

        /// <summary>
        /// Stores one DSP read packet (0xf4: [11..12] index, 256 bytes from [13]) at its index and
        /// tells the Read-DSP window; the last packet also ends the read.
        /// </summary>
        public void iRead_DSPCode(byte[] frame)
        {
            int index = frame[11] << 8 | frame[12];
            if (index >= FinalConst.MAX_DSP_Package)
                return;
            int count = Math.Min(FinalConst.MAX_DSP_Read_OneSeg, frame.Length - 2 - FinalConst.DSP_Header_index_begin);
            Array.Copy(frame, FinalConst.DSP_Header_index_begin, m_dspRead, index * FinalConst.MAX_DSP_Read_OneSeg, count);
            CMDSender.sendMsgWithoutData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_Reading, index);
            if (index == FinalConst.MAX_DSP_Package - 1)
            {
                CMDSender.sendMsgWithoutData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_ReadFinish, 0);
            }
        }
    }
}
