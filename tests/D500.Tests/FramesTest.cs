/*
 * Checks the byte layout of the frames the senders build. A Capture client records frames from the
 * static D500._4.CMDSender methods directly. The model's sendCMD_ methods and the MatrixUpdate
 * commands go instead through the shared NetCilent connection that a FrameSink listens on. The
 * checks name byte positions: identifiers at 5 to 8, the command at 10, data from 11, and the XOR
 * checksum and 0x40 end marker last, verified by Frames.AssertChecksum. One fact also pins the
 * isReady throttle of the model's sends.
 */
using CommLibrary;
using D500._4;
using MatrixUpdate;
using Xunit;

namespace D500.Tests
{
    /// <summary>
    /// The frames the senders build, as the device takes them.
    /// </summary>
    public class FramesTest
    {
        /// <summary>
        /// Stands in for the connection. It reports itself connected and keeps only the last frame
        /// passed to sendByte, so each check must read sent before the next send.
        /// </summary>
        private class Capture : Cilent
        {
            public byte[] sent;
            public override bool isConnected() { return true; }
            public override void sendByte(byte[] data) { sent = data; }
        }

        private static DeviceProvision Device()
        {
            // IDs 0x0102 and 0x0304 show up high byte first, as 1, 2, 3, 4 at bytes 5 to 8. The
            // five serial bytes show up at 14 to 18.
            return new DeviceProvision { pMachineID = 0x0102, pDeviceID = 0x0304, pDevSNONumber = new byte[] { 9, 8, 7, 6, 5 } };
        }

        [Fact]
        public void SerialSitsBeforeTheChecksumAndTheChecksumCoversIt()
        {
            Capture c = new Capture();
            D500._4.CMDSender.sendCMD_MUTE(new byte[] { 2, 1 }, c, Device());
            byte[] f = c.sent;
            // The 21 bytes are the 11 header bytes, the two data bytes at 11 and 12, byte 13, the
            // five serial bytes, the checksum at 19 and the end marker at 20.
            Assert.Equal(21, f.Length);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, new[] { f[5], f[6], f[7], f[8] });
            Assert.Equal(3, f[10]);
            Assert.Equal(new byte[] { 2, 1 }, new[] { f[11], f[12] });
            Assert.Equal(new byte[] { 9, 8, 7, 6, 5 }, new[] { f[14], f[15], f[16], f[17], f[18] });
            // The XOR runs over every byte but the checksum, so passing here shows the serial is
            // covered by it.
            Frames.AssertChecksum(f);

            // The gain frame carries no serial.
            D500._4.CMDSender.sendCMD_GAIN(new byte[] { 12, 40 }, c, Device());
            // 16 = 21 - 5, the mute frame less the serial; byte 13 stays 0.
            Assert.Equal(16, c.sent.Length);
            Assert.Equal(0, c.sent[9 + 2 + 2]);
            Frames.AssertChecksum(c.sent);
        }

        [Fact]
        public void ModelFramesCarryTheirEncodings()
        {
            D500_4Data data = D500_4Data.shareData();
            using (FrameSink sink = new FrameSink())
            {
                // Gain: inputs go as the channel, outputs with 10 added.
                data.CHInPutGain[3] = 50;
                // isReady is set to true before each throttled send; the last block shows that a
                // send made while it is false is dropped.
                data.isReady = true;
                data.sendCMD_gain(3, InOutType.In);
                byte[] f = sink.Next();
                Assert.Equal(new byte[] { 3, 50 }, new[] { f[11], f[12] });
                data.CHOutPutGain[2] = 60;
                data.isReady = true;
                // Output 2 goes as 12 while input 3 went as 3; each gain frame carries the channel
                // code and then the gain.
                data.sendCMD_gain(2, InOutType.Out);
                f = sink.Next();
                Assert.Equal(new byte[] { 12, 60 }, new[] { f[11], f[12] });
                Frames.AssertChecksum(f);

                // Delay: hundreds and remainder.
                data.m_ChanelEdit[1].delayTime = 1234;
                // After the channel byte, 1234 splits as 1234 / 100 = 12 and 1234 % 100 = 34.
                data.sendCMD_delay(1);
                f = sink.Next();
                Assert.Equal(new byte[] { 1, 12, 34 }, new[] { f[11], f[12], f[13] });
                Frames.AssertChecksum(f);

                // EQ: the filter goes one higher, the frequency as hundreds and remainder.
                EQEditSet(data, 0, 5, 2, 187);
                // Band 5 of channel 0, with filter index 2 and frequency index 187, goes as 0, 5,
                // 2 + 1 = 3, 187 / 100 = 1 and 187 % 100 = 87.
                data.sendCMD_eq(0, 5);
                f = sink.Next();
                Assert.Equal(new byte[] { 0, 5, 3, 1, 87 }, new[] { f[11], f[12], f[13], f[14], f[15] });
                Frames.AssertChecksum(f);

                // Crossover: a filter goes 3 higher, off stays 0; slot 8 is flagged 1.
                EQEditSet(data, 0, 8, 2, 5);
                data.isReady = true;
                // Slot 8 goes as channel 0, flag 1 and filter 2 + 3 = 5; its frequency bytes are
                // not checked.
                data.sendCMD_hlp(0, 8);
                f = sink.Next();
                Assert.Equal(new byte[] { 0, 1, 5 }, new[] { f[11], f[12], f[13] });
                EQEditSet(data, 0, 9, 0, 239);
                data.isReady = true;
                // Slot 9 with filter 0 goes as channel 0, flag 0 and filter 0, since off is not
                // raised. Frequency 239 then goes as 2 and 39.
                data.sendCMD_hlp(0, 9);
                f = sink.Next();
                Assert.Equal(new byte[] { 0, 0, 0, 2, 39 }, new[] { f[11], f[12], f[13], f[14], f[15] });

                // Throttle: a throttled send while not ready is dropped, and it clears isReady.
                data.isReady = true;
                data.sendCMD_mute(0, true);
                // Next takes the first mute frame off the queue, so Nothing looks only for a
                // second one.
                sink.Next();
                // This mute is sent right after the first, without isReady set again. It is
                // expected to leave isReady false and no frame within Nothing's 300 ms wait.
                data.sendCMD_mute(0, false);
                Assert.False(data.isReady);
                Assert.True(sink.Nothing());
            }
        }

        /// <summary>
        /// Sets only the filter and frequency indexes of one band; Q, gain and bypass keep whatever
        /// the model already held.
        /// </summary>
        private static void EQEditSet(D500_4Data data, int ch, int band, int filter, int freq)
        {
            data.m_ChanelEdit[ch].m_eqEdit[band].eq_Filterindex = (byte)filter;
            data.m_ChanelEdit[ch].m_eqEdit[band].eq_freqindex = freq;
        }

        [Fact]
        public void UpdateFramesOfTheReadDspWindow()
        {
            // accestype is static, so the old value is saved here and put back in finally. With 0
            // set, the update frames arrive at the FrameSink.
            int old = MatrixUpdate.CMDSender.accestype;
            MatrixUpdate.CMDSender.accestype = 0;
            try
            {
                using (FrameSink sink = new FrameSink())
                {
                    MatrixUpdate.CMDSender.sendCMD_DSP_FirmwareRead(2, 0x1000);
                    byte[] f = sink.Next();
                    Assert.Equal(15, f.Length);
                    // The arguments 2 and 0x1000 appear high byte first, as 0, 2 and 0x10, 0 at
                    // bytes 5 to 8.
                    Assert.Equal(new byte[] { 0, 2, 0x10, 0, 0, 0xf4, 3, 0x16 }, new[] { f[5], f[6], f[7], f[8], f[9], f[10], f[11], f[12] });
                    Frames.AssertChecksum(f);

                    MatrixUpdate.CMDSender.sendCMD_DeviceInfo();
                    f = sink.Next();
                    // The device-info frame is checked only against its length and type constants
                    // and its checksum.
                    Assert.Equal(FinalConst.LEN_GET_DEVICEINFO, f.Length);
                    Assert.Equal(FinalConst.TYPE_GET_DEVICEINFO, f[10]);
                    Frames.AssertChecksum(f);

                    MatrixUpdate.CMDSender.sendCMD_MCU_EnterReady(2, 0x1000, 1000);
                    f = sink.Next();
                    Assert.Equal(17, f.Length);
                    Assert.Equal(FinalConst.CMD_MCU_READY_PROGRAM, f[10]);
                    // 1000 goes high byte first as 0x03, 0xe8, since 3 * 256 + 232 = 1000.
                    Assert.Equal(new byte[] { 0x03, 0xe8, 1, 1 }, new[] { f[11], f[12], f[13], f[14] });
                    Frames.AssertChecksum(f);
                }
            }
            finally
            {
                MatrixUpdate.CMDSender.accestype = old;
            }
        }
    }
}
