/*
 * Runs the program's send path against a local Device over the shared NetCilent connection and
 * checks that each reply lands in a second model. Each test object builds a Device from a seeded
 * random image, starts it, subscribes to onFrameReceived and connects, and Dispose undoes all
 * three. The receive callback routes each frame by its command number: DSP-code frames go to
 * XCoreData and all others to reader. It then queues the number, so a test can block in await
 * until the reply it expects has been applied. Tests send from sender and assert on reader, so
 * values match only after a round trip through the device.
 */
using CommLibrary;
using D500._4;
using DeviceStandIn;
using MatrixUpdate;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace D500.Tests
{
    /// <summary>
    /// The program's frames through NetCilent to the device stand-in, and its replies read back
    /// into a second model as MainWindow reads them (D500_4Data.iRead_frame, XCoreData for 0xf4).
    /// </summary>
    public class StandInTest : IDisposable
    {
        private readonly Device device;
        /// <summary>
        /// sender only builds frames, while reader is filled only by replies, so an assert on
        /// reader checks the whole round trip.
        /// </summary>
        private readonly D500_4Data sender = new D500_4Data();
        private readonly D500_4Data reader = new D500_4Data();
        /// <summary>
        /// Carries command numbers from the receive callback to the test: received adds them and
        /// await takes them.
        /// </summary>
        private readonly BlockingCollection<int> replies = new BlockingCollection<int>();
        /// <summary>
        /// The image is seeded with 7, so it is the same on every run, and the DSP test compares
        /// the bytes it reads back against it.
        /// </summary>
        private readonly byte[] image = new byte[322 * 256];

        public StandInTest()
        {
            new Random(7).NextBytes(image);
            device = new Device(image);
            // Start is given 0 and returns the port that the client connects to.
            int port = device.Start(0);
            NetCilent.netCilent.onFrameReceived += received;
            Assert.True(NetCilent.netCilent.connect("127.0.0.1", port));
        }

        private void received(Cilent c, byte[] frame)
        {
            // The command number is the big-endian pair at bytes 9 and 10. Because << binds
            // tighter than |, bytes 0x00 and 0x06 give 6, the EQ reply.
            int cmd = frame[9] << 8 | frame[10];
            if (cmd == FinalConst.CMD_Read_DSPCode)
                XCoreData.coreData.iRead_DSPCode(frame);
            else
                reader.iRead_frame(frame);
            // The number is queued only after the frame has been applied, so when await returns
            // the model already holds the values the test asserts.
            replies.Add(cmd);
        }

        /// <summary>
        /// Takes replies in order and drops any whose command differs, returning at the first
        /// match. Each take waits up to 5000 ms, so the test fails after five seconds with no reply
        /// at all, not after five seconds without the wanted one.
        /// </summary>
        private void await(int cmd)
        {
            int got;
            do
            {
                Assert.True(replies.TryTake(out got, 5000), "no reply " + cmd);
            } while (got != cmd);
        }

        public void Dispose()
        {
            // netCilent is one object shared by every test instance, so without unsubscribing, a
            // later test's frames would also reach this instance's reader and queue.
            NetCilent.netCilent.onFrameReceived -= received;
            NetCilent.netCilent.disconnect();
            device.Stop();
        }

        [Fact]
        public void SettingsComeBackIntoTheModel()
        {
            sender.CHOutPutGain[1] = 47;
            sender.isReady = true;
            sender.sendCMD_gain(1, InOutType.Out);
            // Each await names the command number of the reply: 2 for gain, then 3 for mute, 6 for
            // EQ, 4 for delay, 9 for the limiter and 1 for routing.
            await(2);
            Assert.Equal(47, reader.CHOutPutGain[1]);

            sender.isReady = true;
            sender.sendCMD_mute(2, true);
            await(3);
            Assert.Equal(1, reader.m_ChanelEdit[2].chMute);

            sender.m_ChanelEdit[3].m_eqEdit[6].eq_Filterindex = 1;
            sender.m_ChanelEdit[3].m_eqEdit[6].eq_freqindex = 201;
            sender.m_ChanelEdit[3].m_eqEdit[6].eq_gainindex = 60;
            sender.sendCMD_eq(3, 6);
            await(6);
            Assert.Equal(1, reader.m_ChanelEdit[3].m_eqEdit[6].eq_Filterindex);
            Assert.Equal(201, reader.m_ChanelEdit[3].m_eqEdit[6].eq_freqindex);
            Assert.Equal(60, reader.m_ChanelEdit[3].m_eqEdit[6].eq_gainindex);

            // 25599 is above 255, so it comes back whole only if the delay travels in more than
            // one byte.
            sender.m_ChanelEdit[0].delayTime = 25599;
            sender.sendCMD_delay(0);
            await(4);
            Assert.Equal(25599, reader.m_ChanelEdit[0].delayTime);

            sender.m_ChanelEdit[1].dynLimitData.limit_ratio = 4;
            sender.m_ChanelEdit[1].dynLimitData.limit_attack = 30;
            sender.sendCMD_limiter(1);
            await(9);
            Assert.Equal(4, reader.m_ChanelEdit[1].dynLimitData.limit_ratio);
            Assert.Equal(30, reader.m_ChanelEdit[1].dynLimitData.limit_attack);

            // Routing input 4 to output 5, as RoutingWindow sends a drawn line.
            sender.isReady = true;
            sender.sendCMD_InputSelect(5, 4, 59);
            await(1);
            // InPutIndex is indexed by input first, then output, the reverse of the argument order
            // of sendCMD_InputSelect.
            Assert.Equal(1, reader.InPutIndex[4, 5]);
        }

        [Fact]
        public void DeviceNameSetAndReadBack()
        {
            // The name is padded to ten characters and sent as ten bytes, and TrimEnd below
            // removes the padding again.
            sender.sendCMD_setDeviceName(UtilCover.stringToBytes(Final.set_str_lenth("Hall"), 10), 0);
            await(17);
            // The name is cleared before the read, so the asserted value can only come from the
            // get-name reply.
            reader.DeviceName = "";
            sender.sendCMD_getDeviceName(0);
            await(18);
            Assert.Equal("Hall", reader.DeviceName.TrimEnd());
        }

        [Fact]
        public void PresetSlotNamedAndNamesRead()
        {
            sender.setPresetName(2, Final.set_str_lenth("Show"));
            sender.sendCMD_submitPresetName(2);
            await(20);
            // The slot is cleared in reader first, so the asserted name must come from the names
            // reply.
            reader.setPresetName(2, "");
            sender.sendCMD_GetPresetName();
            await(21);
            // Slot 2 is shown as "03." because names are numbered from one.
            Assert.Equal("03. Show", Final.StringRemoveLine(reader.nameOfPresetIndex(2)).TrimEnd());
            Assert.Equal("04. Empty", Final.StringRemoveLine(reader.nameOfPresetIndex(3)));

            // Deleting sends the slot + 16.
            sender.sendCMD_submitPresetName(2 + 16);
            // Deleting a name replies with 20, the same as naming a slot.
            await(20);
            sender.sendCMD_GetPresetName();
            await(21);
            Assert.Equal("03. Empty", Final.StringRemoveLine(reader.nameOfPresetIndex(2)));

            // sendCMD_deletePreset empties the slot on the device and in the model.
            sender.setPresetName(4, Final.set_str_lenth("Night"));
            sender.sendCMD_submitPresetName(4);
            await(20);
            sender.isReady = true;
            sender.sendCMD_deletePreset(4, InOutType.In);
            // The sender's own model is asserted as well, because sendCMD_deletePreset also
            // empties the slot locally.
            await(20);
            sender.sendCMD_GetPresetName();
            await(21);
            Assert.Equal("05. Empty", Final.StringRemoveLine(reader.nameOfPresetIndex(4)));
            Assert.Equal("05. Empty", Final.StringRemoveLine(sender.nameOfPresetIndex(4)));
        }

        [Fact]
        public void SavedSlotIsRecalled()
        {
            sender.CHOutPutGain[0] = 33;
            sender.m_ChanelEdit[2].delayTime = 777;
            // load replies with 16, and the device holds these settings before slot 5 is named.
            sender.sendCMD_load();
            await(16);
            sender.setPresetName(5, "Day");
            // Naming slot 5 stores the device's current settings in that slot, which the recall
            // below depends on.
            sender.sendCMD_submitPresetName(5);
            await(20);
            // Different values are loaded here, so 33 and 777 in reader can only come from
            // recalling slot 5.
            sender.CHOutPutGain[0] = 70;
            sender.m_ChanelEdit[2].delayTime = 1;
            sender.sendCMD_load();
            await(16);

            sender.sendCMD_recall(3, 5);
            // The recall reply, command 15, carries the slot's settings into reader.
            await(15);
            Assert.Equal(33, reader.CHOutPutGain[0]);
            Assert.Equal(777, reader.m_ChanelEdit[2].delayTime);
        }

        [Fact]
        public void DspCodeIsReadWithProgress()
        {
            int reading = 0, finished = 0;
            // A window with the class name that DSP-read progress is sent to, whose handler counts
            // the Reading and ReadFinish messages.
            MessageReceiver progress = new MessageReceiver(FinalConst.DspReadFormClass, "test");
            progress.WndProc += (s, e) =>
            {
                COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                if (e.Message != FinalConst.USER_MSG_DSP_FirmwareRead) return;
                if (cds.preWph == FinalConst.MSG_DSP_Reading) reading++;
                if (cds.preWph == FinalConst.MSG_DSP_ReadFinish) finished++;
            };
            // accestype is static, so it is set to 0 only for this read and restored in finally
            // even when a wait fails, leaving other tests with the old value.
            int old = MatrixUpdate.CMDSender.accestype;
            MatrixUpdate.CMDSender.accestype = 0;
            try
            {
                XCoreData.shareData().cxhDSP_readData();
                MatrixUpdate.CMDSender.sendCMD_DSP_FirmwareRead(XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID);
                // One reply is awaited per package, and the package count comes from
                // MAX_DSP_Package.
                for (int i = 0; i < FinalConst.MAX_DSP_Package; i++) await(FinalConst.CMD_Read_DSPCode);
            }
            finally
            {
                MatrixUpdate.CMDSender.accestype = old;
            }
            // The bytes gathered in m_dspRead must equal the image the Device was built with.
            Assert.Equal(image, XCoreData.m_dspRead);
            Assert.Equal(322, reading);
            Assert.Equal(1, finished);
        }
    }
}
