/*
 * Keeps the client-side model of a four-channel audio processor and converts it to and from the
 * device's command frames. Outgoing edits go through the sendCMD_* methods, which either pass a
 * small payload to CMDSender or fill one of the prebuilt frames at byte 11, and go out on
 * whichever of ComCilent or NetCilent is connected. Replies come back through iRead_frame, which
 * reads the command code at bytes 9–10 and hands the frame to an iRead_* method that writes into
 * the same fields. A 40 ms dispatcher timer sets isReady, and the sends that check it clear it
 * after sending, so they go out at most once per tick. getPackageOfPreset and iRead_Preset write
 * and read the full state in one shared 297-byte order.
 */
using CommLibrary;
using FFT;
using Lib.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;
using System.Windows.Threading;

namespace D500._4
{
    public class D500_4Data
    {
        /// <summary>
        /// Held as plain state here; no method in this class reads it.
        /// </summary>
        public string CDeviceIP { get; set; }

        /// <summary>
        /// Recall type byte of sendCMD_recall: 1 default setting, 2 factory setting (3 is a user
        /// slot).
        /// </summary>
        public enum presetFlag
        {
            DefaultSetting = 1,
            FactorySetting = 2
        }
        /// <summary>
        /// Full preset frame length; getPackageOfPreset allocates presetLength - 13 = 297 payload
        /// bytes, and its fields fill exactly that many.
        /// </summary>
        public int presetLength = 310;
        /// <summary>
        /// Number of processed channels; it sizes m_ChanelEdit and meters and bounds every
        /// per-channel loop in the preset package.
        /// </summary>
        const int CHANELNUM = 4;
        /// <summary>
        /// Per-channel settings (EQ bands, limiter, delay, mute, invert). The iRead_* handlers drop
        /// replies whose channel byte is CHANELNUM or more.
        /// </summary>
        public CHEdit[] m_ChanelEdit = new CHEdit[CHANELNUM];

        /// <summary>
        /// Raw gain byte sent as the last byte of a preset package and read back from command 13
        /// replies.
        /// </summary>
        public byte PriorityGain = 0;

        /// <summary>
        /// Lookup table built in the constructor, stepping 5 for indexes 1–9, then 1 for 10–19,
        /// then 0.5 for 20–79. Index 1 is -70, 9 is -30, 10 is -29, 19 is -20, 20 is -19.5 and 79
        /// is 10; index 0 is 0.
        /// </summary>
        public double[] gain = new double[80];
        public byte effetMode = default(byte);

        //first string is outputname,second is inputName,thi
        public int[,] InPutIndex = new int[6, 6];
        public int[,] OutPutIndex = new int[6, 6];
        /// <summary>
        /// Input and output gain bytes per channel. The preset package sends six input gains but
        /// only four output gains.
        /// </summary>
        public int[] CHInPutGain = new int[6];
        public int[] CHOutPutGain = new int[6];
        /// <summary>
        /// Effect-path gains set by input-select replies that use endpoint 6. Five input and four
        /// output entries go into a preset package.
        /// </summary>
        public int[] EFFInPutGain = new int[6];
        public int[] EFFOutPutGain = new int[6];

        /// <summary>
        /// Set only from a command 22 reply whose type byte is 0.
        /// </summary>
        public int Siren = 0;
        public byte[] DeviceSerialNo = new byte[5];

        /// <summary>
        /// Ten-byte buffers made in the constructor; no method in this class writes them after
        /// that.
        /// </summary>
        public byte[][] inputName = new byte[6][];
        public byte[][] outputName = new byte[6][];

        /// <summary>
        /// Factory names that flagName copies back into input_str_Name, output_str_Name and
        /// DeviceName.
        /// </summary>
        public string[] init_input_str_Name = { "Input1", "Input2", "Input3", "Input4", "AUX/MP3", "Tel Input" };
        public string[] init_output_str_Name = { "Output1", "Output2", "Output3", "Output4", "AUX", "Tel Output" };
        public string init_DeviceName = "DA-241T";

        public string DeviceName = "DA-241T";
        /// <summary>
        /// Display names replaced by name replies: type 1–6 writes input slot type-1 and type 7–12
        /// writes output slot type-7.
        /// </summary>
        public string[] input_str_Name = { "Input1", "Input2", "Input3", "Input4", "AUX/MP3", "Tel Input" };
        public string[] output_str_Name = { "Output1", "Output2", "Output3", "Output4", "AUX", "Tel Output" };

        /// <summary>
        /// Per-channel priority bytes, set from command 0x17 replies and carried in the preset
        /// package right after the routing bytes.
        /// </summary>
        public int[] priority = new int[6];

        /// <summary>
        /// Passed to every CMDSender call. The constructor builds the five reusable frames with the
        /// object present at that moment.
        /// </summary>
        public DeviceProvision devProvision = new DeviceProvision();

        /// <summary>
        /// Tick period in milliseconds of the send throttle.
        /// </summary>
        const int MilliCycle = 40;

        /// <summary>
        /// Elapses every 120 ms on a thread-pool thread and only sets isLinkReady.
        /// </summary>
        System.Timers.Timer LinkTimer;

        /// <summary>
        /// Band index of the last EQ or HLP reply that was read.
        /// </summary>
        public int eq_index = default(int);
        public byte[] inputChanel = new byte[4];

        /// <summary>
        /// Throttle flag: set by each scanIDtimer tick and cleared by every guarded send, so a
        /// guarded send made before the next tick is dropped without notice.
        /// </summary>
        public bool isReady = false;
        private bool isLinkReady = false;

        /// <summary>
        /// Level bytes for the four channels, overwritten by each command 11 reply.
        /// </summary>
        public byte[] meters = new byte[4];

        /// <summary>
        /// Sixteen preset slots, each holding a 10-byte name buffer; sendCMD_submitPresetName and
        /// iRead_preset map slot numbers 16–31 onto the same sixteen buffers.
        /// </summary>
        public byte[][] m_presetName = new byte[16][];

        /// <summary>
        /// Static, so one timer is shared across instances, and each constructor call adds one more
        /// Tick handler to it.
        /// </summary>
        static DispatcherTimer scanIDtimer = new DispatcherTimer();
        bool tag = false;
        /// <summary>
        /// Reusable outgoing frames. Each sendCMD_delay, sendCMD_eq or sendCMD_limiter call writes
        /// its payload into the same array from byte 11 and then runs checkByte, so the previous
        /// contents are always overwritten.
        /// </summary>
        byte[] ackByte;
        byte[] meterByte;
        byte[] eqByte;
        byte[] delaybyte;
        byte[] m_limiterData;

        /// <summary>
        /// Starts both timers, allocates the name, preset and channel buffers, routes input 0 to
        /// output 0 and 1 to 1 in the matrix, fills the gain table, resets the channels to
        /// defaults, and then builds the fixed frames.
        /// </summary>
        public D500_4Data()
        {
            // The handler goes onto the shared static timer and is never removed.
            scanIDtimer.Tick += scanIDtimer_Tick;
            scanIDtimer.Interval = new TimeSpan(0, 0, 0, 0, MilliCycle);
            scanIDtimer.Start();

            LinkTimer = new System.Timers.Timer(120);
            LinkTimer.Enabled = true;
            LinkTimer.Elapsed += new ElapsedEventHandler(LinkTimer_Tick);

            //设置是重复计时器，
            LinkTimer.AutoReset = true;

            //设置输入输出以及相交之间的关系
            for (int i = 0; i < 6; i++)
            {
                // Each name buffer is 10 bytes, the fixed name width the device uses.
                inputName[i] = new byte[10];
                outputName[i] = new byte[10];
                for (int j = 0; j < 6; j++)
                {
                    InPutIndex[i, j] = 0;
                }
            }
            // Default routing: only the two diagonal cells [0,0] and [1,1] start as 1.
            for (int i = 0; i < 2; i++)
            {
                InPutIndex[i, i] = 1;
            }
            if (devProvision == null)
            { devProvision = new DeviceProvision(); }
            for (int i = 0; i < 16; i++)
            {
                m_presetName[i] = new byte[10];
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                m_ChanelEdit[i] = new CHEdit(FFTConstaint.CEQ_MAX);
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                meters[i] = 0;
            }
            effetMode = 0;
            foreach (var item in inputChanel)
            {
                inputChanel[item] = 0;
            }
            for (int i = 0; i < 80; i++)
            {
                if (i == 0)
                {
                    gain[i] = 0;
                }
                else if (i < 10)
                {
                    gain[i] = 5 * i - 75;
                }
                else if (i < 20)
                {
                    gain[i] = 1 * i - 39;
                }
                else if (i < 80)
                {
                    gain[i] = 0.5 * i - 29.5;
                }
            }
            // resetData needs m_ChanelEdit and m_presetName already allocated, so it must stay
            // after the loops above.
            resetData();

            // The first argument matches the command codes that iRead_frame dispatches on: 14 ack,
            // 11 meter, 6 EQ, 4 delay, 9 limiter.
            ackByte = CMDSender.getCMD_byteArray(14, 23, devProvision);
            meterByte = CMDSender.getCMD_byteArray(11, 23, devProvision);
            eqByte = CMDSender.getCMD_byteArray(6, 26, devProvision);
            delaybyte = CMDSender.getCMD_byteArray(4, 22, devProvision);
            m_limiterData = CMDSender.getCMD_byteArray(9, 25, devProvision);
        }

        /// <summary>
        /// Puts back the default device, input and output names. Array.Copy writes into the
        /// existing arrays, so any other holder of those array references sees the change.
        /// </summary>
        public void flagName()
        {
            DeviceName = init_DeviceName;

            Array.Copy(init_input_str_Name, input_str_Name, init_input_str_Name.Length);
            Array.Copy(init_output_str_Name, output_str_Name, init_output_str_Name.Length);
        }

        /// <summary>
        /// Builds a 1-based, two-digit label: slot 0 named "Vocal" gives "01. Vocal", and slot 9
        /// gives "10. ...". Valid slots are 0–15.
        /// </summary>
        public string nameOfPresetIndex(int pindex)
        {
            string str = UtilCover.bytesToString(m_presetName[pindex], 10);
            string r = "";

            if (pindex < 9)
                r = String.Format("0{0}. {1}", pindex + 1, str);
            else
                r = String.Format("{0}. {1}", pindex + 1, str);
            return r;
        }

        /// <summary>
        /// Runs on a thread-pool thread, unlike the dispatcher-thread scanIDtimer handler.
        /// </summary>
        private void LinkTimer_Tick(object sender, ElapsedEventArgs e)
        {
            isLinkReady = true;
        }

        /// <summary>
        /// Flattens every channel's EQ and sets the limiter threshold to 0x44 with attack and
        /// release 0; limiter ratio and bypass keep their values. Then it sets all sixteen preset
        /// names to the empty-preset text.
        /// </summary>
        public void resetData()
        {
            for (int ch = 0; ch < CHANELNUM; ch++)
            {
                setUser_EQFlat(ch);
                m_ChanelEdit[ch].dynLimitData.limit_threshold = 0x44;
                m_ChanelEdit[ch].dynLimitData.limit_attack = 0;
                m_ChanelEdit[ch].dynLimitData.limit_release = 0;
            }
            initAllPresetName();
        }

        private void initAllPresetName()
        {
            for (int i = 0; i < 16; i++)
            {
                setPresetName(i, Final.Empty_Presets);
            }
        }

        /// <summary>
        /// Clears the 10-byte slot first, so a shorter new name leaves no trailing bytes from the
        /// old one.
        /// </summary>
        public void setPresetName(int pindex, string strname)
        {
            byte[] aryName = UtilCover.stringToBytes(strname, 10);
            Array.Clear(m_presetName[pindex], 0, 10);
            Array.Copy(aryName, m_presetName[pindex], aryName.Length);
        }


        /// <summary>
        /// Re-arms the send throttle every 40 ms.
        /// </summary>
        private void scanIDtimer_Tick(object sender, EventArgs e)
        {
            isReady = true;
        }

        /// <summary>
        /// Picks the transport on each call: ComCilent if it is connected, otherwise NetCilent,
        /// otherwise null. The frame-building sends check for null before sending.
        /// </summary>
        private Cilent cilent()
        {
            if (ComCilent.comCilent.isConnected())
            {
                return ComCilent.comCilent;
            }
            else if (NetCilent.netCilent.isConnected())
            {
                return NetCilent.netCilent;
            }
            else
            {
                return null;
            }
        }

        public static D500_4Data d500_4Data = null;

        /// <summary>
        /// Lazily creates one shared instance on first call; later calls return the same object.
        /// </summary>
        public static D500_4Data shareData()
        {
            if (d500_4Data == null)
            {
                d500_4Data = new D500_4Data();
            }

            return d500_4Data;
        }

        /// <summary>
        /// Resets every band of one channel to bypass 0, filter 0, its default frequency from
        /// Final.inital_freq_ary, gain index 36 and Q index 35. Only local state changes; nothing
        /// is sent.
        /// </summary>
        public void setUser_EQFlat(int chindex)
        {
            for (byte i = 0; i < FFTConstaint.CEQ_MAX; i++)
            {
                m_ChanelEdit[chindex].m_eqEdit[i].eq_byPass = 0;
                m_ChanelEdit[chindex].m_eqEdit[i].eq_Filterindex = 0;
                m_ChanelEdit[chindex].m_eqEdit[i].eq_freqindex = Final.inital_freq_ary[i];
                m_ChanelEdit[chindex].m_eqEdit[i].eq_gainindex = 36;
                m_ChanelEdit[chindex].m_eqEdit[i].eq_qfactorindex = 35;
            }
        }

        /// <summary>
        /// Same mapping as paramOfEQ except that gain is always index 36, so a band keeps its shape
        /// but is drawn flat.
        /// </summary>
        public EQParam paramOfFlatEQ(int eindex, int chindex)
        {
            EQParam param = new EQParam();
            int freq = m_ChanelEdit[chindex].m_eqEdit[eindex].eq_freqindex;
            Debug.WriteLine("*******************");
            Debug.WriteLine("eqindex = " + eindex); Debug.WriteLine("freqindex = " + freq);
            Debug.WriteLine("*******************");
            int gain = 36;                          //0.0
            int qvalue = m_ChanelEdit[chindex].m_eqEdit[eindex].eq_qfactorindex;
            int filter = m_ChanelEdit[chindex].m_eqEdit[eindex].eq_Filterindex;
            byte bypase = m_ChanelEdit[chindex].m_eqEdit[eindex].eq_byPass;
            param.Freq = FFTConstaint.FreqTable[freq];
            param.Gain = FFTConstaint.EqGain[gain];
            // The last two bands are the crossover filters; they get a fixed Q of 0.05 instead of
            // a table value.
            if (eindex < FFTConstaint.CEQ_MAX - 2)
                param.QValue = StrValueTables.QVFactorTable[qvalue];
            else
                param.QValue = 0.05;
            // Ordinary EQ bands shift the filter index by one; crossover bands go through
            // XoverType and getFilterWithType.
            if (eindex >= 0 && eindex < FFTConstaint.CEQ_MAX - 2)
                param.TypeFilter = filter + 1;          //eq从1开始，0跳过
            else
            {
                FFTConstaint.XoverType xt = (FFTConstaint.XoverType)filter;
                filter = FFTConstaint.getFilterWithType(xt);
                param.TypeFilter = filter;
            }
            param.ByPass = bypase;
            return param;
        }

        /// <summary>
        /// Produces a bypassed, zero-gain version of a band. Bands 8 and 9 get filter type 0 and Q
        /// 0.05, and every other band uses the table Q and filter+1.
        /// </summary>
        public EQParam paramOfFlatEQ_bypass(int eindex, int chindex)
        {
            EQParam param = new EQParam();
            int freq = m_ChanelEdit[chindex].m_eqEdit[eindex].eq_freqindex;
            int gain = 36;                          //0.0 dB gain为0
            param.Freq = FFTConstaint.FreqTable[freq];
            param.Gain = FFTConstaint.EqGain[gain];
            param.ByPass = 1;

            int qvalue = m_ChanelEdit[chindex].m_eqEdit[eindex].eq_qfactorindex;
            int filter = m_ChanelEdit[chindex].m_eqEdit[eindex].eq_Filterindex;
            switch (eindex)
            {
                case 8:
                case 9:
                    param.QValue = 0.05;
                    param.TypeFilter = 0;
                    break;
                default:
                    param.QValue = StrValueTables.QVFactorTable[qvalue];
                    param.TypeFilter = filter + 1;
                    break;
            }
            return param;
        }
        /// <summary>
        /// Turns one band's stored table indexes into real values: frequency from FreqTable, gain
        /// from EqGain, Q from QVFactorTable, and the filter type from the rules below.
        /// </summary>
        public EQParam paramOfEQ(int eqindex, int chindex)
        {
            EQParam param = new EQParam();
            int freq = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_freqindex;
            int gain = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_gainindex;
            int qvalue = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_qfactorindex;
            int filter = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_Filterindex;
            byte bypase = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_byPass;
            param.Freq = FFTConstaint.FreqTable[freq];
            param.Gain = FFTConstaint.EqGain[gain];
            if (eqindex < FFTConstaint.CEQ_MAX - 2)
                param.QValue = StrValueTables.QVFactorTable[qvalue];
            else
                param.QValue = 0.05;
            if (eqindex >= 0 && eqindex < FFTConstaint.CEQ_MAX - 2)
                param.TypeFilter = filter + 1;        //eq从1开始，0默认bypass
            else
            {
                FFTConstaint.XoverType xt = (FFTConstaint.XoverType)filter;
                filter = FFTConstaint.getFilterWithType(xt);
                param.TypeFilter = filter;
            }
            param.ByPass = bypase;
            return param;
        }

        /// <summary>
        /// Sends the gain already stored in CHInPutGain or CHOutPutGain, so set the array entry
        /// before calling. The channel byte is the channel for inputs and channel+10 for outputs;
        /// output 2 is sent as 12.
        /// </summary>
        public void sendCMD_gain(int chindex, InOutType io)
        {
            if (isReady)
            {
                //发送0x17 输入增益
                byte[] chindexs = new byte[2];
                if (io == InOutType.In)
                {
                    chindexs[0] = (byte)chindex;
                    chindexs[1] = (byte)CHInPutGain[chindex];
                }
                else
                {
                    chindexs[0] = (byte)(chindex + 10);
                    chindexs[1] = (byte)CHOutPutGain[chindex];
                }

                CMDSender.sendCMD_GAIN(chindexs, cilent(), devProvision);
                isReady = false;
                // Integer division by 10 recovers the direction, 0 for input and 1 for output.
                Debug.WriteLine("type:" + chindexs[0] / 10);
            }
        }


        /// <summary>
        /// Empties preset slot pindex: the name is blanked here and the device is sent the slot
        /// offset by 16, as SaveLoadWindow's delete does.
        /// </summary>
        public void sendCMD_deletePreset(int pindex, InOutType io)
        {
            // The name is cleared locally first, so sendCMD_submitPresetName reads the empty name
            // from slot pindex after mapping pindex+16 back down.
            if (isReady)
            {
                setPresetName(pindex, Final.Empty_Presets);
                sendCMD_submitPresetName(pindex + 16);
                isReady = false;
            }
        }

        /// <summary>
        /// Reverses the channel+10 encoding of sendCMD_gain: byte 12 gives type 1, chindex 2 and
        /// sets CHOutPutGain[2]. Any value of 10 or more counts as output, and out-of-range
        /// channels are ignored.
        /// </summary>
        public void iRead_gain(List<byte> data, int location, out int type, out int chindex)
        {
            chindex = data[location] % 10;
            type = data[location] / 10;
            if (type == 0)
            {
                if (chindex < CHInPutGain.Length)
                    CHInPutGain[chindex] = data[location + 1];
            }
            else
            {
                if (chindex < CHOutPutGain.Length)
                    CHOutPutGain[chindex] = data[location + 1];
            }
        }

        /// <summary>
        /// Sends the mute argument, not the stored chMute; m_ChanelEdit changes only when the
        /// device's reply passes through iRead_mute.
        /// </summary>
        public void sendCMD_mute(int chindex, bool mute)
        {
            if (isReady)
            {
                //发送0x19
                byte[] chindexs = new byte[2];
                chindexs[0] = (byte)chindex;
                chindexs[1] = (byte)(mute ? 1 : 0);
                Debug.WriteLine("@@@ mute= {0}", m_ChanelEdit[chindex].chMute);
                CMDSender.sendCMD_MUTE(chindexs, cilent(), devProvision);
                isReady = false;
            }
        }

        public void iRead_mute(List<byte> data, int location)
        {
            int chindex = data[location];
            if (chindex >= m_ChanelEdit.Length)
                return;
            int chMute = data[location + 1];
            m_ChanelEdit[chindex].chMute = (byte)chMute;
        }

        /// <summary>
        /// Not throttled by isReady. The delay goes as hundreds and remainder bytes, so 1234
        /// becomes 12 and 34; values up to 25599 fit both bytes.
        /// </summary>
        public void sendCMD_delay(int chindex)
        {
            int index = 11;
            delaybyte[index++] = (byte)chindex;
            delaybyte[index++] = (byte)(m_ChanelEdit[chindex].delayTime / 100);
            delaybyte[index++] = (byte)(m_ChanelEdit[chindex].delayTime % 100);
            // Must run after the payload bytes are written, so that whatever it derives matches
            // this frame.
            CMDSender.checkByte(ref delaybyte);
            if (cilent() != null)
                cilent().sendByte(delaybyte);
        }

        public void iRead_delay(List<byte> data, int location)
        {
            int chindex = data[location];
            if (chindex >= m_ChanelEdit.Length)
                return;
            // Rebuilds the split delay: 12 and 34 give 1234.
            m_ChanelEdit[chindex].delayTime = data[location + 1] * 100 + data[location + 2];
        }

        /// <summary>
        /// Sends the stored invert byte for the channel and then clears the throttle flag.
        /// </summary>
        public void sendCMD_invert(int chindex)
        {
            if (isReady)
            {
                byte[] chindexs = new byte[2];
                chindexs[0] = (byte)chindex;
                chindexs[1] = m_ChanelEdit[chindex].invert;
                Debug.WriteLine("invert = {0}", chindexs[0]);
                CMDSender.sendCMD_INVERT(chindexs, cilent(), devProvision);
                isReady = false;
            }
        }

        public void iRead_invert(List<byte> data, int location)
        {
            int chindex = data[location];
            if (chindex >= m_ChanelEdit.Length)
                return;
            int invertInfo = data[location + 1];
            m_ChanelEdit[chindex].invert = (byte)invertInfo;
        }

        /// <summary>
        /// Not throttled by isReady. The filter goes as index+1, and the frequency index as
        /// hundreds and remainder bytes, e.g. 156 becomes 1 and 56.
        /// </summary>
        public void sendCMD_eq(int chindex, int eqindex)
        {
            //发0xxxxx 均衡器参数
            eqByte[11] = (byte)chindex;
            eqByte[12] = (byte)eqindex;
            eqByte[13] = (byte)(m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_Filterindex + 1);
            eqByte[14] = (byte)(m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_freqindex / 100);
            eqByte[15] = (byte)(m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_freqindex % 100);
            eqByte[16] = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_qfactorindex;
            eqByte[17] = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_gainindex;
            eqByte[18] = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_byPass;
            CMDSender.checkByte(ref eqByte);
            if (cilent() != null)
                cilent().sendByte(eqByte);
        }
        /// <summary>
        /// Payload order: channel, band, filter+1, frequency hundreds, frequency remainder, Q
        /// index, gain index, bypass, matching sendCMD_eq. Channel or band out of range drops the
        /// reply.
        /// </summary>
        public void iRead_eq(List<byte> data, int location)
        {
            int chindex = data[location++];
            int eqindex = data[location++];
            if (chindex >= m_ChanelEdit.Length || eqindex >= FFTConstaint.CEQ_MAX)
                return;
            eq_index = eqindex;
            m_ChanelEdit[chindex].m_eqEdit[eq_index].eq_Filterindex = (byte)(data[location++] - 1);
            m_ChanelEdit[chindex].m_eqEdit[eq_index].eq_freqindex = data[location++] * 100 + data[location++];
            m_ChanelEdit[chindex].m_eqEdit[eq_index].eq_qfactorindex = data[location++];
            m_ChanelEdit[chindex].m_eqEdit[eq_index].eq_gainindex = data[location++];
            m_ChanelEdit[chindex].m_eqEdit[eq_index].eq_byPass = data[location];
        }
        /// <summary>
        /// Reads output, input and gain bytes; index 6 marks the effect path. Out-of-range indexes
        /// or both equal to 6 change nothing. Two matrix indexes set one routing cell, 1 only when
        /// gain is 59. Otherwise the gain goes to EFFInPutGain[output] when input is 6, or to
        /// EFFOutPutGain[input] when output is 6; (2,6,40) sets EFFInPutGain[2]=40 and type 1.
        /// </summary>
        public void iRead_input_select(List<byte> data, int location, out int type)
        {
            int outindex = data[location++];
            int inputIndex = data[location++];
            int gain = data[location++];
            if (outindex > 6 || inputIndex > 6 || (outindex == 6 && inputIndex == 6))
            {
                type = 0;
                return;
            }
            if (outindex != 6 && inputIndex != 6)
            {
                if (gain == 59) //表示选了
                    InPutIndex[outindex, inputIndex] = 1;
                else
                    InPutIndex[outindex, inputIndex] = 0;
                type = 0;
            }
            else
            {
                if (inputIndex == 6)   //效果输入端
                    EFFInPutGain[outindex] = gain;
                else EFFOutPutGain[inputIndex] = gain;
                type = 1;
            }
        }
        /// <summary>
        /// Slot numbers 16–31 are folded onto 0–15, so 18 writes slot 2; the next 10 bytes become
        /// the name.
        /// </summary>
        public void iRead_preset(List<byte> data, int location)
        {
            int index = data[location++];
            index = index > 15 ? index - 16 : index;
            if (index >= m_presetName.Length)
                return;
            for (int i = 0; i < m_presetName[index].Length; i++)
            {
                m_presetName[index][i] = data[location++];
            }
        }

        /// <summary>
        /// Expects 160 bytes from location: sixteen names of 10 bytes, in slot order.
        /// </summary>
        public void iRead_Allpreset(List<byte> data, int location)
        {
            for (int j = 0; j < 16; j++)
            {
                for (int i = 0; i < 10; i++)
                {
                    m_presetName[j][i] = data[location++];
                }
            }

        }

        public void iRead_Chine_OR_Siren(List<byte> data, int location)
        {
            int type = data[location++];
            if (type == 0)
            {
                Siren = data[location++];
            }
        }
        /// <summary>
        /// Sets one channel's priority from a channel and value pair; channels of 6 or more are
        /// ignored.
        /// </summary>
        public void iRead_Priority(List<byte> data, int location)
        {
            int chindex = data[location++];
            if (chindex >= priority.Length)
                return;
            priority[chindex] = data[location++];
        }
        /// <summary>
        /// Sends the channel's whole-EQ bypass byte, which must already be set in m_ChanelEdit.
        /// </summary>
        public void sendCMD_eqBypass(int chindex)
        {
            if (isReady)
            {
                byte[] byteData = new byte[2];
                byteData[0] = (byte)chindex;
                byteData[1] = m_ChanelEdit[chindex].eqAll_bypas;
                CMDSender.sendCMD_EQ_BYPASS(byteData, cilent(), devProvision);
                isReady = false;
            }
        }
        public void iRead_eqBypass(List<byte> data, int location)
        {
            int chindex = data[location];
            if (chindex >= m_ChanelEdit.Length)
                return;
            m_ChanelEdit[chindex].eqAll_bypas = data[location + 1];
        }

        /// <summary>
        /// The gain is cast to a byte, so only values 0–255 go through unchanged.
        /// </summary>
        public void sendCMD_PriorityGain(int gain)
        {
            if (isReady)
            {
                byte[] byteData = new byte[1];
                byteData[0] = (byte)gain;
                CMDSender.sendCMD_PRIORITYGAIN(byteData, cilent(), devProvision);
                isReady = false;
            }

        }
        public void iRead_PriorityGain(List<byte> data, int location)
        {
            PriorityGain = data[location];
        }
        /// <summary>
        /// Needs four bytes from location, one per channel in channel order.
        /// </summary>
        public void iRead_meter(List<byte> data, int location)
        {
            meters[0] = data[location];
            meters[1] = data[location + 1];
            meters[2] = data[location + 2];
            meters[3] = data[location + 3];
        }

        /// <summary>
        /// Sends the channel with a constant 1; the eqindex argument is not used, and the local
        /// bands are not reset here.
        /// </summary>
        public void sendCMD_eqFlat(int chindex, int eqindex)
        {
            if (isReady)
            {
                byte[] byteData = new byte[2];
                byteData[0] = (byte)chindex;
                byteData[1] = 1;
                CMDSender.sendCMD_EQ_FLAT(byteData, cilent(), devProvision);
                isReady = false;
            }
        }

        /// <summary>
        /// Payload order is input, output, gain. Gain is either a level or the value 59 that
        /// iRead_input_select reads as a selected routing cell.
        /// </summary>
        public void sendCMD_InputSelect(int outputIndex, int inputIndex, int gain)
        {
            if (isReady)
            {
                byte[] byIndex = new byte[3];
                byIndex[0] = (byte)inputIndex;
                byIndex[1] = (byte)outputIndex;
                byIndex[2] = (byte)gain; //选择输入状态 或者音量增益
                CMDSender.sendCMD_INPUT_SELECT(byIndex, cilent(), devProvision);
                isReady = false;
            }
        }

        /// <summary>
        /// Not throttled by isReady and does not change effetMode.
        /// </summary>
        public void sendCMD_EffectMode(int type)
        {
            byte[] byIndex = new byte[1];
            byIndex[0] = (byte)type;
            CMDSender.sendCMD_EFFRCT_MODE(byIndex, cilent(), devProvision);
        }

        /// <summary>
        /// Not throttled. Payload order is threshold, ratio, attack, release, bypass; attack and
        /// release are cut to one byte each.
        /// </summary>
        public void sendCMD_limiter(int chindex)
        {
            m_limiterData[11] = (byte)chindex;
            m_limiterData[12] = m_ChanelEdit[chindex].dynLimitData.limit_threshold;
            m_limiterData[13] = m_ChanelEdit[chindex].dynLimitData.limit_ratio;
            m_limiterData[14] = (byte)m_ChanelEdit[chindex].dynLimitData.limit_attack;
            m_limiterData[15] = (byte)m_ChanelEdit[chindex].dynLimitData.limit_release;
            m_limiterData[16] = m_ChanelEdit[chindex].dynLimitData.limit_bypas;
            CMDSender.checkByte(ref m_limiterData);
            if (cilent() != null)
                cilent().sendByte(m_limiterData);

        }

        public void iRead_limiter(List<byte> data, int location)
        {
            int chindex = data[location];
            if (chindex >= m_ChanelEdit.Length)
                return;
            m_ChanelEdit[chindex].dynLimitData.limit_threshold = data[location + 1];
            m_ChanelEdit[chindex].dynLimitData.limit_ratio = data[location + 2];
            m_ChanelEdit[chindex].dynLimitData.limit_attack = data[location + 3];
            m_ChanelEdit[chindex].dynLimitData.limit_release = data[location + 4];
            m_ChanelEdit[chindex].dynLimitData.limit_bypas = data[location + 5];
        }

        /// <summary>
        /// HLP bands: band 8 goes as 1 and any other band as 0. A filter index of 0 goes as 0, and
        /// any other index goes as index+3, so 2 goes as 5.
        /// </summary>
        public void sendCMD_hlp(int chindex, int eqindex)
        {
            if (isReady)
            {
                byte[] byteData = new byte[6];
                byteData[0] = (byte)chindex;
                byteData[1] = (byte)(eqindex == 8 ? 1 : 0);
                byteData[2] = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_Filterindex == 0 ? (byte)0 : (byte)(m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_Filterindex + 3);
                Debug.WriteLine("****************************The FilterType of HLP is  " + byteData[2]);

                byteData[3] = (byte)(m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_freqindex / 100);
                byteData[4] = (byte)(m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_freqindex % 100);
                byteData[5] = m_ChanelEdit[chindex].m_eqEdit[eqindex].eq_byPass;
                CMDSender.sendCMD_HLP(byteData, cilent(), devProvision);
                isReady = false;
            }
        }

        /// <summary>
        /// Reverses the sendCMD_hlp encoding: flag 1 selects band 8 and any other value band 9, and
        /// wire filter 5 becomes index 2.
        /// </summary>
        public void iRead_hlp(List<byte> data, int location)
        {
            int chindex = data[location];
            if (chindex >= m_ChanelEdit.Length)
                return;
            eq_index = data[location + 1] == 1 ? 8 : 9;
            m_ChanelEdit[chindex].m_eqEdit[eq_index].eq_Filterindex = (byte)(data[location + 2] == 0 ? 0 : data[location + 2] - 3);
            m_ChanelEdit[chindex].m_eqEdit[eq_index].eq_freqindex = data[location + 3] * 100 + data[location + 4];
            m_ChanelEdit[chindex].m_eqEdit[eq_index].eq_byPass = data[location + 5];
        }

        /// <summary>
        /// index is the recall type (see presetFlag) and presetNum the slot; neither is checked
        /// here.
        /// </summary>
        public void sendCMD_recall(int index, int presetNum = 0)
        {
            byte[] data = new byte[2] { (byte)index, (byte)presetNum };
            CMDSender.sendCMD_RECALL(data, cilent(), devProvision);
        }

        /// <summary>
        /// Reads a full preset from a whole frame, so the fixed 11-byte offset applies; isLoad is
        /// not used.
        /// </summary>
        public void iRead_recall(byte[] data, bool isLoad)
        {
            iRead_Preset(data, false);
        }

        /// <summary>
        /// Resends the prebuilt ack frame unchanged; it is never refilled.
        /// </summary>
        public void sendCMD_ack()
        {
            if (cilent() != null)
            {
                cilent().sendByte(ackByte);
            }
        }

        /// <summary>
        /// Resends the prebuilt meter request frame; the reply fills meters through iRead_frame
        /// command 11.
        /// </summary>
        public void sendCMD_meter()
        {
            if (cilent() != null)
            {
                cilent().sendByte(meterByte);
            }
        }

        public void iRead_ack(List<byte> data)
        {
            int count = data[11] * 100 + data[12];
        }


        // -----------------------增加预案读取

        public void sendCMD_load()
        {
            byte[] data = getPackageOfPreset();
            CMDSender.sendCMD_LOAD(data, cilent(), devProvision);
        }

        /// <summary>
        /// Packs the whole model in a fixed order that iRead_Preset reads back the same way:
        /// routing, priority, gains, mute, delay, invert, eight EQ bands, EQ bypass, crossover
        /// bands 9 then 8, limiter, effect mode, priority gain. The sections total
        /// 31+4+8+4+192+4+32+20+2 = 297 bytes.
        /// </summary>
        public byte[] getPackageOfPreset()
        {
            byte[] data = new byte[presetLength - 13];
            int index = 0;
            //-------------------------
            for (int i = 0; i < 6; i++)
            {
                // Byte i gathers column i of the routing matrix, one bit per row j, masked to six
                // bits. Cells [0,i] and [2,i] set give 0b000101 = 5.
                int mark = 0x3f;
                int value = 0;
                for (int j = 0; j < 6; j++)
                {
                    value += InPutIndex[j, i] << j;
                }
                data[index++] = (byte)(mark & value);
            }
            for (int i = 0; i < 6; i++)
            {
                data[index++] = (byte)priority[i];
            }
            for (int i = 0; i < 6; i++)
            {
                data[index++] = (byte)CHInPutGain[i];
                Debug.WriteLine(String.Format("CHInPutGain{0}:", i) + CHInPutGain[i]);
            }
            for (int i = 0; i < 4; i++)
            {
                data[index++] = (byte)CHOutPutGain[i];
            }
            for (int i = 0; i < 5; i++)
            {
                data[index++] = (byte)EFFInPutGain[i];
            }
            for (int i = 0; i < 4; i++)
            {
                data[index++] = (byte)EFFOutPutGain[i];
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                data[index++] = m_ChanelEdit[i].chMute;
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                data[index++] = (byte)(m_ChanelEdit[i].delayTime / 100);
                data[index++] = (byte)(m_ChanelEdit[i].delayTime % 100);
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                data[index++] = m_ChanelEdit[i].invert;
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    // The filter goes as index+1; iRead_Preset maps a 0 byte back to index 0.
                    data[index++] = (byte)(m_ChanelEdit[i].m_eqEdit[j].eq_Filterindex + 1);
                    data[index++] = (byte)(m_ChanelEdit[i].m_eqEdit[j].eq_freqindex / 100);
                    data[index++] = (byte)(m_ChanelEdit[i].m_eqEdit[j].eq_freqindex % 100);
                    data[index++] = m_ChanelEdit[i].m_eqEdit[j].eq_qfactorindex;
                    data[index++] = m_ChanelEdit[i].m_eqEdit[j].eq_gainindex;
                    data[index++] = m_ChanelEdit[i].m_eqEdit[j].eq_byPass;
                }
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                data[index++] = m_ChanelEdit[i].eqAll_bypas;
                Debug.WriteLine("===####%%%$$$%%%====" + "m_ChanelEdit[ch].eqAll_bypas" + m_ChanelEdit[i].eqAll_bypas);
            }
            for (int i = 0; i < CHANELNUM; i++)//通道
            {
                // Crossover bands use the same 0 or index+3 filter encoding as sendCMD_hlp, and
                // band 9 comes before band 8.
                data[index++] = m_ChanelEdit[i].m_eqEdit[9].eq_Filterindex == 0 ? (byte)0 : (byte)(m_ChanelEdit[i].m_eqEdit[9].eq_Filterindex + 3);
                data[index++] = (byte)(m_ChanelEdit[i].m_eqEdit[9].eq_freqindex / 100);
                data[index++] = (byte)(m_ChanelEdit[i].m_eqEdit[9].eq_freqindex % 100);
                data[index++] = m_ChanelEdit[i].m_eqEdit[9].eq_byPass;
                data[index++] = m_ChanelEdit[i].m_eqEdit[8].eq_Filterindex == 0 ? (byte)0 : (byte)(m_ChanelEdit[i].m_eqEdit[8].eq_Filterindex + 3);
                data[index++] = (byte)(m_ChanelEdit[i].m_eqEdit[8].eq_freqindex / 100);
                data[index++] = (byte)(m_ChanelEdit[i].m_eqEdit[8].eq_freqindex % 100);
                data[index++] = m_ChanelEdit[i].m_eqEdit[8].eq_byPass;
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                data[index++] = m_ChanelEdit[i].dynLimitData.limit_threshold;
                data[index++] = m_ChanelEdit[i].dynLimitData.limit_ratio;
                data[index++] = (byte)m_ChanelEdit[i].dynLimitData.limit_attack;
                data[index++] = (byte)m_ChanelEdit[i].dynLimitData.limit_release;
                data[index++] = m_ChanelEdit[i].dynLimitData.limit_bypas;
            }
            data[index++] = effetMode;
            data[index++] = PriorityGain;
            return data;
        }

        /// <summary>
        /// With isLoad false, data is a whole frame and reading starts at byte 11; with isLoad
        /// true, data is a bare payload from getPackageOfPreset. The caller must supply at least
        /// 297 bytes past the start.
        /// </summary>
        public void iRead_Preset(byte[] data, bool isLoad)
        {
            int len = data.Length;
            int index = 0;
            if (!isLoad)
            {
                index = 11;                //+indexOfSumByte+dataBegin  8+1+2
            }


            for (int i = 0; i < 6; i++)
            {
                int outputBits = data[index++];
                for (int j = 0; j < 6; j++)
                {
                    // Bit j of byte i goes back into cell [j,i]: 5 sets rows 0 and 2 of column i.
                    InPutIndex[j, i] = (outputBits & (1 << j)) >> j;
                    Debug.WriteLine(String.Format("InPutIndex[{0}, {1}]:{2}", i, j, InPutIndex[i, j]));
                }
            }
            // Columns 2 and 3 of the routing matrix are zeroed after decoding, so routing bits the
            // device sends for them are dropped.
            for (int i = 2; i < 4; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    InPutIndex[j, i] = 0;
                }
            }
            for (int i = 0; i < 6; i++)
            {
                priority[i] = data[index++];
            }
            for (int i = 0; i < 6; i++)
            {
                CHInPutGain[i] = data[index++];

            }
            for (int i = 0; i < 4; i++)
            {
                CHOutPutGain[i] = data[index++];
            }
            for (int i = 0; i < 5; i++)
            {
                EFFInPutGain[i] = data[index++];
            }
            for (int i = 0; i < 4; i++)
            {
                EFFOutPutGain[i] = data[index++];
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                m_ChanelEdit[i].chMute = data[index++];
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                Debug.WriteLine("===data[" + index + "]===" + data[index]);
                int Temp = index + 1;
                Debug.WriteLine("===data[" + Temp + "]===" + data[Temp]);
                // Reads left to right, so the first byte is the hundreds and the second the
                // remainder.
                m_ChanelEdit[i].delayTime = data[index++] * 100 + data[index++];
                Debug.WriteLine("=======delayTime = " + m_ChanelEdit[i].delayTime);
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                m_ChanelEdit[i].invert = data[index++];
            }
            for (int i = 0; i < CHANELNUM; i++)
            {

                for (int j = 0; j < 8; j++)//一个通道 8个均衡器
                {
                    // Wire 0 stays filter 0, and any other value is reduced by one.
                    m_ChanelEdit[i].m_eqEdit[j].eq_Filterindex = data[index++] == 0 ? (byte)0 : (byte)(data[index - 1] - 1);
                    m_ChanelEdit[i].m_eqEdit[j].eq_freqindex = data[index++] * 100 + data[index++];
                    m_ChanelEdit[i].m_eqEdit[j].eq_qfactorindex = data[index++];
                    if (i == 0)
                        Debug.WriteLine(String.Format("eq_qfactorindex[{0},{1}]:{2}", i, j, m_ChanelEdit[i].m_eqEdit[j].eq_qfactorindex));
                    m_ChanelEdit[i].m_eqEdit[j].eq_gainindex = data[index++];
                    m_ChanelEdit[i].m_eqEdit[j].eq_byPass = data[index++];
                }
            }

            for (int i = 0; i < CHANELNUM; i++)
            {
                m_ChanelEdit[i].eqAll_bypas = data[index++];
                Debug.WriteLine("+++###$$$$$****** " + "m_ChanelEdit[i].eqAll_bypas" + m_ChanelEdit[i].eqAll_bypas);
            }

            for (int i = 0; i < CHANELNUM; i++)//通道
            {
                // Crossover filters decode as 0, or wire value minus 3; band 9 is read before band
                // 8, matching the packing order.
                m_ChanelEdit[i].m_eqEdit[9].eq_Filterindex = data[index++] == 0 ? (byte)0 : (byte)(data[index - 1] - 3);
                m_ChanelEdit[i].m_eqEdit[9].eq_freqindex = data[index++] * 100 + data[index++];
                m_ChanelEdit[i].m_eqEdit[9].eq_byPass = data[index++];
                m_ChanelEdit[i].m_eqEdit[8].eq_Filterindex = data[index++] == 0 ? (byte)0 : (byte)(data[index - 1] - 3);
                m_ChanelEdit[i].m_eqEdit[8].eq_freqindex = data[index++] * 100 + data[index++];
                m_ChanelEdit[i].m_eqEdit[8].eq_byPass = data[index++];
            }
            for (int i = 0; i < CHANELNUM; i++)
            {
                m_ChanelEdit[i].dynLimitData.limit_threshold = data[index++];
                m_ChanelEdit[i].dynLimitData.limit_ratio = data[index++];
                m_ChanelEdit[i].dynLimitData.limit_attack = data[index++];
                m_ChanelEdit[i].dynLimitData.limit_release = data[index++];
                m_ChanelEdit[i].dynLimitData.limit_bypas = data[index++];
            }
            effetMode = data[index++];
            PriorityGain = data[index++];
        }

        /// <summary>
        /// Type 0 is the device name, 1–6 an input name and 7–12 an output name; higher types
        /// change nothing. The text goes through Final.StringRemoveLine before it is stored.
        /// </summary>
        public void iRead_getDVName(List<byte> data, int location, out int type)
        {
            type = data[location++];
            byte[] nameByte = new byte[10];
            for (int i = 0; i < 10; i++)
            {
                nameByte[i] = data[location + i];
            }
            string name = UtilCover.bytesToString(nameByte, 10);
            name = Final.StringRemoveLine(name);
            if (type == 0)
            {
                DeviceName = name;
            }
            else if (type < 7)
            {
                input_str_Name[type - 1] = name;
            }
            else if (type - 7 < output_str_Name.Length)
                output_str_Name[type - 7] = name;
        }

        /// <summary>
        /// Same type mapping as iRead_getDVName but stores the decoded 10-byte text without
        /// StringRemoveLine.
        /// </summary>
        public void iRead_DeviceName(List<byte> data, int location, out int type)
        {
            type = data[location++];
            byte[] nameByte = new byte[10];
            for (int i = 0; i < 10; i++)
            {
                nameByte[i] = data[location + i];
            }
            if (type == 0)
            {
                DeviceName = UtilCover.bytesToString(nameByte, 10);
            }
            else if (type < 7)
            {
                input_str_Name[type - 1] = UtilCover.bytesToString(nameByte, 10);
            }
            else if (type - 7 < output_str_Name.Length)
            {
                output_str_Name[type - 7] = UtilCover.bytesToString(nameByte, 10);
            }
        }
        public void sendCMD_getDeviceName(int type)
        {
            byte[] data = new byte[1] { (byte)type };
            CMDSender.sendCMD_GETDEVICENAME(data, cilent(), devProvision);
        }

        /// <summary>
        /// Payload is the type byte followed by the raw name bytes; the name length is not checked
        /// here.
        /// </summary>
        public void sendCMD_setDeviceName(byte[] name, int type)
        {
            byte[] data = new byte[name.Length + 1];
            Array.Copy(name, 0, data, 1, name.Length);
            data[0] = (byte)type;
            CMDSender.sendCMD_SET_DEVICENAME(data, cilent(), devProvision);
        }

        public void sendCMD_priority(int chNum, int priority)
        {
            byte[] data = new byte[2] { (byte)chNum, (byte)priority };
            CMDSender.SendCMD_withData(data, 0x17, 0x10, cilent(), devProvision);
        }

        /// <summary>
        /// preindex may be 0–15 or that slot plus 16, and both read the name from the same buffer.
        /// The sent byte keeps the caller's number, so deletion sends slot+16.
        /// </summary>
        public void sendCMD_submitPresetName(int preindex)
        {
            byte[] data = new byte[11];
            data[0] = (byte)preindex;

            int index = preindex > 15 ? preindex - 16 : preindex;

            Array.Copy(m_presetName[index], 0, data, 1, 10);
            CMDSender.sendCMD_SavePresetWithName(data, cilent(), devProvision);

        }
        /// <summary>
        /// Builds a new frame for each call, using command 22, the code iRead_frame maps to
        /// iRead_Chine_OR_Siren.
        /// </summary>
        public void sendCMD_Chine_OR_Siren(int type, int isOpen = 0)
        {
            byte[] tempB = CMDSender.getCMD_byteArray(22, 16, devProvision);
            tempB[11] = (byte)type;
            tempB[12] = (byte)isOpen;//是否开启为CHINE或者SRIEN
            CMDSender.checkByte(ref tempB);
            if (cilent() != null)
            {
                CommLibrary.IPProces.printAryByte("sendCMD_Chine_OR_Siren command cmd byte:-- ", tempB);
                cilent().sendByte(tempB);
            }
        }

        public void sendCMD_GetPresetName()
        {
            CMDSender.sendCMD_GetPresetWithName(cilent(), devProvision);
        }

        /// <summary>
        /// Reads one whole reply frame into the model through the iRead_* of its command (data at
        /// byte 11) and returns the command; other commands change nothing.
        /// </summary>
        public int iRead_frame(byte[] frame)
        {
            // The command code is big-endian over bytes 9 and 10: 0x00 and 0x17 give 23, which
            // reaches iRead_Priority.
            int cmd = frame[9] << 8 | frame[10];
            // The iRead_* handlers take a List, so the whole frame is copied and each payload is
            // read from index 11.
            List<byte> data = new List<byte>(frame);
            const int location = 11;
            int type, chindex;
            switch (cmd)
            {
                case 1: iRead_input_select(data, location, out type); break;
                case 2: iRead_gain(data, location, out type, out chindex); break;
                case 3: iRead_mute(data, location); break;
                case 4: iRead_delay(data, location); break;
                case 5: iRead_invert(data, location); break;
                case 6: iRead_eq(data, location); break;
                case 7: iRead_eqBypass(data, location); break;
                case 8: iRead_hlp(data, location); break;
                case 9: iRead_limiter(data, location); break;
                case 11: iRead_meter(data, location); break;
                case 13: iRead_PriorityGain(data, location); break;
                case 14: iRead_ack(data); break;
                // The recall reply is passed as the raw array so that iRead_Preset can apply its
                // own 11-byte offset.
                case 15: iRead_recall(frame, false); break;
                case 17:
                case 18: iRead_getDVName(data, location, out type); break;
                case 20: iRead_preset(data, location); break;
                case 21: iRead_Allpreset(data, location); break;
                case 22: iRead_Chine_OR_Siren(data, location); break;
                case 0x17: iRead_Priority(data, location); break;
            }
            return cmd;
        }



    }

}
