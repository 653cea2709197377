/*
 * Holds the shared numbers and strings the update program relies on: packet lengths and command
 * codes used by CMDSender and LCommand, window class names and message ids for passing progress
 * between windows, and INI section and key names. Lengths such as LEN_GET_DEVICEINFO serve as
 * bases that CMDSender adds to for each command. A change here reaches both ends of any message
 * sent inside the program, but packet values must still match what the device expects.
 */
using System;

namespace MatrixUpdate
{
    public class FinalConst
    {

        /// <summary>
        /// 33 slices of Meory_Per_Packeg_len give 99627 bytes, the size XCoreData.m_meoryRead needs
        /// for sendCMD_ImportMemory to read every index from 0 to 32.
        /// </summary>
        public const int Memory_Max_Package = 33;
        public const int Meory_Per_Packeg_len = 3019;
        /// <summary>
        /// 5: mic128 (dlm808  dlm816) modules ,or 21: mic48 (DLM404,DLM408)
        /// , The file name also share this rule
        /// </summary>
        public const int AP_DLM808 = 0x05;
        public const int AP_DLM408 = 0x15;


        public const string DLM808_MCU_Fimware_Name = "DMMB20160905";  // default firmware
        public const string DLM808_DSP_Fimware_Name = "DMDB20160905";  // default firmware
        public const string DLM408_MCU_Firmware_Name = "EMMB20160905";
        public const string DLM408_DSP_Firmware_Name = "EMDB20160905";

        public const int Firmware_Max_len = 1024;
        /// <summary>
        /// Packet length of one MCU firmware packet, 17 more than the 1024 of Firmware_Max_len.
        /// </summary>
        public const int Firmware_MCU_TransLen = 1041;
        public const int Firmware_DSP_TransLen = 1039;// 1024+2+1+1+1+1+1+1+7

        // windws handle define .for control each message
        public const string FirmwareUpdateClass = "FirmwareUpdateWindow";
        /// <summary>
        /// Must equal the class name given to DSPReadForm's MessageReceiver, since sendMsgWithData
        /// finds its target window by this name.
        /// </summary>
        public const string DspReadFormClass = "DSPReadWindow";

        // main process ->       DSPReadForm(msgclass "DSPReadWindow")
        //                          FirmwareUpdateForm (msgClass:"FirmwareUpdateWindow") 


        public const int USER_MSG_MCU_FirmwareUpdate = 0x402; // 1026  transmit cmd to process 
        /// <summary>
        /// DSPReadForm handles only this message id and ignores the others.
        /// </summary>
        public const int USER_MSG_DSP_FirmwareRead = 0x403; // 1027 
        public const int USER_MSG_DSP_FirmwareUpdate = 0x404; // 1028 
        public const int USER_MSG_Memory_ReadWrite = 0x405; // 1029


        /// <summary>
        /// Sub codes carried in COPYDATASTRUCT.preWph of a USER_MSG_ message, which the receiver
        /// switches on, e.g. MSG_DSP_Reading with the packet index in preWpl.
        /// </summary>
        public const int MSG_MCU_setProgresMax = 0x300; // 768  sub cmd ,or msg
        public const int MSG_Note_ProgresUpdate = 0x301; // 769
        public const int MSG_MCU_FinishUpdate = 0x302; 
        public const int MSG_DSP_setProgresMax = 0x303; // 771  sub cmd ,or msg
        public const int MSG_DSP_ProgresUpdate = 0x304; // 772
        public const int MSG_DSP_FinishUpdate = 0x305; 
        public const int MSG_DSP_Reading = 0x306; // 774
        public const int MSG_DSP_ReadFinish = 0x307; // 775

        public const int MSG_Memory_Export = 0x308; 
        public const int MSG_Memory_Import = 0x309;

        public const string FILE_MEMORY_Filter = "Memory File|*.Memy";


        // Cmd  user packets.
        public const int MIN_LEN_PACK = 13;
        public const int FILE_Len_Max = 3000;
        public const int ID_MACHINE = 2;
        public const int ID_LOCAL = 0x1000;
        public const int UTRAL_H0 = 0x01;
        public const int UTRAL_H1 = 0x20;
        public const int UTRAL_H2 = 0x03;
        public const int UTRAL_End = 0x40;
        public const int CMD_CHECK_DEVICE = 0xaa;
        public const int CMD_MCU_IAP_Enter_IN_App = 0xee;
        public const int CMD_MCU_READY_PROGRAM = 0xef;
        public const int CMD_MCU_DO_PROGRAM = 0xf0;
        public const int CMD_MCU_FINISH_PROGRAM = 0xf1;
        public const int TYPE_GET_DEVICEINFO = 0x13;
        /// <summary>
        /// 14 bytes; CMDSender uses it as is for the device info request and adds 1 or 3 for the
        /// other commands.
        /// </summary>
        public const int LEN_GET_DEVICEINFO = 0x0e;

        public const int  CMD_DSP_EnterUpdateBegin= 0xf2 ;
        public const int  CMD_DSP_DO_PROGRAM = 0xf3 ;
        public const int  CMD_DSP_Finish_PROGRAM= 0xf5 ;
        public const int SCAN_ALL_APID = 0xffff ;
        public const int CMD_Read_DSPCode = 0xf4 ;
        /// <summary>
        /// Number of DSP read packets; it must match the progress bar Maximum in DSPReadForm.xaml.
        /// </summary>
        public const int MAX_DSP_Package = 322;
        public const int  CMD_READY_STOP = 0xe0 ; // stop mcu to recieve
        public const int CMD_GETADDRS_RECALL = 0x021;

        public const int CMD_MemoryExport = 0x66;
        public const int  CMD_MemoryExportAck = 0x6a ;
        public const int CMD_MemoryImport = 0x69;

        public const int MAX_DSP_Read_OneSeg = 0x100; // 256


        // other 
        public const int DSP_Header_index_begin = 13;
        public const int LEN_DeviceName = 16;
        //  define  INI  fiile format
        public const string INI_IP_Section = "IP-Config";
        /// <summary>
        /// Section and key strings must match those in existing INI files, or stored values are no
        /// longer found under them.
        /// </summary>
        public const string INI_KEY_IP = "DeviceIP";
        public const string INI_NAME_Section = "App-Name";
        public const string INI_NAME = "name";

        public const string INI_Firmware_Section = "Firmware-Config";
        public const string INI_KEY_MCUV = "DMCU_Ver";
        public const string INI_KEY_DSPV = "DDSP_Ver";

        public const string fINI_KEY_MCUV = "EMCU_Ver";
        public const string fINI_KEY_DSPV = "EDSP_Ver";


    }
}
