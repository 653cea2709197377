/*
 * Builds device command packets, sends them out through one shared send path, and passes progress
 * codes to other windows of the program through Win32 window messages. Most command methods create
 * an LCommand with a fixed packet length and command code, set ID_Machine and Device_ID, let it
 * pack an optional data array, log the bytes through IPProces.printAryByte and hand the buffer to
 * Sendbyte. Sendbyte picks the serial client or the socket client from the static accestype, so
 * that field must be set before any command goes out. The two message helpers find a receiver
 * window by class name and carry two command words, and optionally a byte block, in a
 * COPYDATASTRUCT.
 */
using CommLibrary;
using MatrixUpdate;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace MatrixUpdate
{
    /// <summary>
    /// this class is hardware  i/o operation layer .the major methods:
    ///  1. packet protocol data and send data out by com or ip protocol. 
    /// </summary>
    class CMDSender
    {
        /// <summary>
        /// Selects the transport for every command: 1 sends through
        /// CommLibrary.ComCilent.comCilent, and any other value sends through
        /// IoSocketProces.ioProc. Being static, one change switches all later sends from every
        /// caller.
        /// </summary>
        public static int accestype = 1;
        public static void sendCMD_getDevicesID()
        {
            // Packet written out byte for byte rather than built by LCommand, so it carries no
            // appID or deviceID from the caller.
            byte[] data = { 0x01, 0x20, 0x03, 0x00, 0x0d,
                                0xff, 0xff, 0xff, 0xff, 0x00, 0x03, 0x00, 0x40 };
            IPProces.printAryByte("send cmd getDevice ID with byte:-- ", data);
            Sendbyte(data);
        }

        /// <summary>
        /// Every command method in this class ends here, and the buffer is passed on unchanged.
        /// </summary>
        public static void Sendbyte(byte[] data)
        {
            if (accestype == 1)
            {
                CommLibrary.ComCilent.comCilent.sendByte(data);
            }
            else
            {
                IoSocketProces.ioProc.sendByte(data);
            }
        }

        // send enter ready cmd
        public static void sendCMD_MCU_EnterReady(
                                              int appID,
                                               int deviceID,
                                               int totalSegmentData)
        {

            // 17 bytes: LEN_GET_DEVICEINFO (14) plus 3.
            const int arrayLength = FinalConst.LEN_GET_DEVICEINFO + 3;
            LCommand cmdObj = new LCommand(arrayLength, FinalConst.CMD_MCU_READY_PROGRAM);
            cmdObj.ID_Machine = appID;
            cmdObj.Device_ID = deviceID;
            byte[] data = new byte[4];
            // Splits the segment count into a high and a low byte, e.g. 300 gives 1 and 44; counts
            // above 65535 lose their upper bits in the byte cast.
            data[0] = (byte)(totalSegmentData / 256);
            data[1] = (byte)(totalSegmentData % 256);
            data[2] = 0x01;
            data[3] = 0x01;

            byte[] buffer = cmdObj.getPackage_withDataArray(data);
            IPProces.printAryByte("command cmd byte:-- ", buffer);
            Sendbyte(buffer);
        }

        // devce info

        public static void sendCMD_DeviceInfo()
        {
            // 14 bytes, packed with no data array and both IDs zero; the check byte is then
            // computed here rather than inside LCommand.
            const int arrayLength = FinalConst.LEN_GET_DEVICEINFO ;
            LCommand cmdObj = new LCommand(arrayLength, 
                                                    FinalConst.TYPE_GET_DEVICEINFO);
            cmdObj.ID_Machine = 0;
            cmdObj.Device_ID = 0;
            byte[] buffer = cmdObj.getPackage_withoutDataArray();
            // XORs bytes 0 through arrayLength-3 and the last byte, skipping the check slot
            // itself, and stores the result at arrayLength-2; with arrayLength 14 that means bytes
            // 0..11 and 13 are folded into byte 12.
            byte cc =buffer[0] ;
            for (int i = 1; i < arrayLength-2; i++)
            {
                cc ^= buffer[i];
            }
            cc ^= buffer[arrayLength-1];
            buffer[arrayLength - 2] = cc;
           
    
            IPProces.printAryByte("sendCMD_DeviceInfo  byte:-- ", buffer);
            Sendbyte(buffer);        

        }


        public static void sendCMD_MCU_GotoRest(int appID, int deviceID)
        {
            // 15 bytes, the same length as sendCMD_DSP_FirmwareRead, but with the enter-app
            // command code and no data.
            const int arrayLength = FinalConst.LEN_GET_DEVICEINFO + 1;
            LCommand cmdObj = new LCommand(arrayLength, FinalConst.CMD_MCU_IAP_Enter_IN_App);
            cmdObj.ID_Machine = appID;
            cmdObj.Device_ID = deviceID;
            byte[] buffer = cmdObj.getPackage_withoutDataArray();
            IPProces.printAryByte("command cmd byte:-- ", buffer);
            Debug.WriteLine("sendCMD_MCU_GotoRestED");
            Sendbyte(buffer);
        }


        public static void sendCMD_DSP_GotoRest(int appID, int deviceID, int totalSeg)
        {
            const int arrayLength = FinalConst.LEN_GET_DEVICEINFO + 1 ;
            LCommand cmdObj = new LCommand(arrayLength, FinalConst.CMD_DSP_EnterUpdateBegin);
            cmdObj.ID_Machine = appID;
            cmdObj.Device_ID = deviceID;
            byte[] data = new byte[2];
            // Splits by 100 rather than 256, unlike sendCMD_MCU_EnterReady: 322 gives 3 and 22.
            // Counts of 25600 or more wrap in the byte cast.
            data[0] = (byte)(totalSeg / 100);
            data[1] = (byte)(totalSeg % 100);
         
            byte[] buffer = cmdObj.getPackage_withDataArray(data);
            IPProces.printAryByte("send cmd dsp goto reset command cmd byte:-- ", buffer);
            Sendbyte(buffer);
        }

        // send firmware  DSP  bytearray data 
        public static void sendCMD_DSP_FirmwareUpdate(
                                                      int index,
                                                        byte[] fileData,
                                                        int appID,
                                                        int deviceID
            )
        {
            // Fixed packet length of 1039; LCommand is handed the whole file together with index
            // rather than a pre-cut slice. Unlike the MCU variant, nothing is logged before
            // sending.
            int sendLen = FinalConst.Firmware_DSP_TransLen;
            LCommand cmdObj = new LCommand(sendLen, FinalConst.CMD_DSP_DO_PROGRAM);
            cmdObj.ID_Machine = appID;
            cmdObj.Device_ID = deviceID;

            byte[] sendData = cmdObj.getPackage_withDataArray(fileData, index);

            Sendbyte(sendData);

        }


        // send ary firmware  mcu   file data 
        public static void sendCMD_MCU_FirmwareUpdate(
                                                          int index,
                                                        byte[] fileData,
                                                        int appID,
                                                        int deviceID)
        {
            // 1041 bytes per packet, two more than the DSP variant; as with DSP, the full file and
            // the index go to LCommand together.
            int sendLen = FinalConst.Firmware_MCU_TransLen;
            LCommand cmdObj = new LCommand(sendLen, FinalConst.CMD_MCU_DO_PROGRAM);
            cmdObj.ID_Machine = appID;
            cmdObj.Device_ID = deviceID;
            byte[] sendData = cmdObj.getPackage_withDataArray(fileData, index);
            IPProces.printAryByte("command cmd byte send firmwareUpdate-- ", sendData);
            Sendbyte(sendData);

        }

        // read DSP code from device
        public static void sendCMD_DSP_FirmwareRead(int appID, int deviceID)
        {
            const int arrayLength = FinalConst.LEN_GET_DEVICEINFO + 1;
            LCommand cmdObj = new LCommand(arrayLength, FinalConst.CMD_Read_DSPCode);
            cmdObj.ID_Machine = appID;
            cmdObj.Device_ID = deviceID;

            byte[] data = new byte[2];
            data[0] = 0x03;
            data[1] = 0x16;

            byte[] buffer = cmdObj.getPackage_withDataArray(data);
            IPProces.printAryByte("command cmd byte:-- ", buffer);
            Sendbyte(buffer);
        }

        // request export of all memory 
        public static void readExportAllMemory_toFile(int appID, int deviceID)
        {
            // 13 bytes, the smallest packet length, since the export request carries no data.
            const int arrayLength = FinalConst.MIN_LEN_PACK ;
            LCommand cmdObj = new LCommand(arrayLength, FinalConst.CMD_MemoryExport);
            cmdObj.ID_Machine = appID;
            cmdObj.Device_ID = deviceID;

            byte[] buffer = cmdObj.getPackage_withoutDataArray();

            IPProces.printAryByte("memory export to file command cmd byte:-- ", buffer);
            Sendbyte(buffer);
        }


        public static void sendCMD_ImportAllMemory(
                                                    byte[] rData,
                                                    int appID,
                                                    int deviceID)
        {
            // 3019 bytes per import packet; rData is expected to be one slice of that size, as cut
            // by sendCMD_ImportMemory.
            int len = FinalConst.Meory_Per_Packeg_len;
            LCommand cmdObj = new LCommand(len, FinalConst.CMD_MemoryImport);
            cmdObj.ID_Machine = appID;
            cmdObj.Device_ID = deviceID;
            byte[] buffer = cmdObj.getPackage_withDataMemory(rData);
            Sendbyte(buffer);
        }

        public static void sendCMD_ImportMemory(int index)
        {
           
            // Copies slice number index of XCoreData.m_meoryRead, e.g. index 2 starts at 6038.
            // Array.Copy throws if the source has fewer than (index+1)*3019 bytes, and index 32 is
            // the last of the Memory_Max_Package slices.
            byte[] ddata = new byte[FinalConst.Meory_Per_Packeg_len];
            Array.Copy(XCoreData.m_meoryRead,
                                index * FinalConst.Meory_Per_Packeg_len,
                                ddata, 0, FinalConst.Meory_Per_Packeg_len);
            // Uses the IDs held in XCoreData.coreData, not caller arguments.
            sendCMD_ImportAllMemory(ddata, XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID);
        }





        /// <summary>
        /// Hands a byte block and two command words to the window registered under class strClass.
        /// It returns silently when the data is null or when no such window exists.
        /// </summary>
        public static void sendMsgWithData(string strClass, int MSG,
                    byte[] tdata,
                    int hCMD,
                    int lCMD)
        {
            if (tdata == null)
            {
                Debug.WriteLine("data is null array ,so return");
                return;
            }
            IntPtr winptr =MessageHelper.FindWindow(strClass, null);

            if (winptr == IntPtr.Zero)
            {
                Debug.WriteLine("No find the window,or the handle is null");
                return;
            }
           
            COPYDATASTRUCT my_cds = new COPYDATASTRUCT();
            my_cds.dLength = tdata.Length;
            // The receiver reads preWph as the sub message code and preWpl as its argument, as
            // DSPReadForm does with MSG_DSP_Reading and its index.
            my_cds.preWph = hCMD;
            my_cds.preWpl = lCMD;
            // The bytes are copied into unmanaged memory so a plain pointer can travel in the
            // structure. That memory is freed as soon as SendMessage returns, so the receiver must
            // copy the data while it handles the message.
            IntPtr intptr = Marshal.AllocHGlobal(tdata.Length);
            my_cds.hData = intptr;
            Marshal.Copy(tdata, 0, my_cds.hData, tdata.Length);
            MessageHelper.SendMessage(winptr, MSG, IntPtr.Zero, ref my_cds);
            Marshal.FreeHGlobal(intptr);
        }


        public static void sendMsgWithoutData(string strClass, int MSG,
                   int  hCMD,
                   int lCMD)
        {
            IntPtr winptr =MessageHelper.FindWindow(strClass, null);

            if (winptr == IntPtr.Zero)
            {
                Debug.WriteLine("No find the window,or the handle is null");
                return;
            }

            // dLength stays 0 and hData is zero, so only the two command words reach the receiver,
            // e.g. MSG_DSP_ReadFinish with no argument.
            COPYDATASTRUCT my_cds = new COPYDATASTRUCT();
            my_cds.preWph = hCMD;
            my_cds.preWpl = lCMD;
            my_cds.hData = IntPtr.Zero;
           
            MessageHelper.SendMessage(winptr, MSG, IntPtr.Zero, ref my_cds);
           
        }

    }
}
