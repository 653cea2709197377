/*
 * Feeds hand-built device replies from Frames.Reply to a new D500_4Data through iRead_frame and
 * checks which model field each command number fills. The traces pin the encodings the reader
 * undoes. Two-byte values are split as hundreds and remainder, and channel codes of 10 and up name
 * outputs. Filter codes are stored lower than they arrive, by the same amounts the senders in
 * FramesTest add. The last fact round-trips a whole preset body built by getPackageOfPreset.
 */
using CommLibrary;
using D500._4;
using Xunit;
using static D500.Tests.Frames;

namespace D500.Tests
{
    /// <summary>
    /// Each reply kind read by D500_4Data.iRead_frame into the model.
    /// </summary>
    public class DispatcherTest
    {
        [Fact]
        public void ChannelReplies()
        {
            D500_4Data d = new D500_4Data();
            // iRead_frame returns the command number of the reply it read. Here that is 3, and the
            // reply sets the mute byte of channel 1.
            Assert.Equal(3, d.iRead_frame(Reply(3, 21, 1, 1)));
            Assert.Equal(1, d.m_ChanelEdit[1].chMute);
            // Delay arrives as hundreds and remainder, so 12 * 100 + 34 gives 1234 for channel 2.
            d.iRead_frame(Reply(4, 22, 2, 12, 34));
            Assert.Equal(1234, d.m_ChanelEdit[2].delayTime);
            d.iRead_frame(Reply(5, 21, 3, 1));
            Assert.Equal(1, d.m_ChanelEdit[3].invert);
            // EQ reply for channel 0, band 4. Filter byte 3 is stored one lower, as 2. Frequency
            // bytes 1 and 50 give 1 * 100 + 50 = 150. Then come Q index 20, gain index 40 and
            // bypass 1.
            d.iRead_frame(Reply(6, 26, 0, 4, 3, 1, 50, 20, 40, 1));
            var eq = d.m_ChanelEdit[0].m_eqEdit[4];
            Assert.Equal(new[] { 2, 150, 20, 40, 1 }, new[] { eq.eq_Filterindex, eq.eq_freqindex, eq.eq_qfactorindex, eq.eq_gainindex, eq.eq_byPass });
            d.iRead_frame(Reply(7, 21, 0, 1));
            Assert.Equal(1, d.m_ChanelEdit[0].eqAll_bypas);
            // Crossover reply for channel 1. The 0 after the channel picks slot 9, since the
            // senders flag slot 8 with 1. Filter code 5 is stored 3 lower, as 2, and frequency
            // bytes 2 and 10 give 210.
            d.iRead_frame(Reply(8, 25, 1, 0, 5, 2, 10, 0));
            var lp = d.m_ChanelEdit[1].m_eqEdit[9];
            Assert.Equal(new[] { 2, 210, 0 }, new[] { lp.eq_Filterindex, lp.eq_freqindex, lp.eq_byPass });
            // Limiter bytes land unchanged on channel 2: threshold 60, ratio 3, attack 10, release
            // 20 and bypass 1.
            d.iRead_frame(Reply(9, 25, 2, 60, 3, 10, 20, 1));
            var lim = d.m_ChanelEdit[2].dynLimitData;
            Assert.Equal(new[] { 60, 3, 10, 20, 1 }, new[] { lim.limit_threshold, lim.limit_ratio, lim.limit_attack, lim.limit_release, lim.limit_bypas });
            // A channel beyond the four changes nothing.
            d.iRead_frame(Reply(3, 21, 7, 1));
        }

        [Fact]
        public void RoutingAndGainReplies()
        {
            D500_4Data d = new D500_4Data();
            // A nonzero routing value, 59 here, is stored as 1 at InPutIndex[4, 2], and a 0 clears
            // it, so a routing point is only on or off.
            d.iRead_frame(Reply(1, 17, 4, 2, 59));
            Assert.Equal(1, d.InPutIndex[4, 2]);
            d.iRead_frame(Reply(1, 17, 4, 2, 0));
            Assert.Equal(0, d.InPutIndex[4, 2]);
            // With the same command, the leading pairs 3, 6 and 6, 1 fill EFFInPutGain[3] and
            // EFFOutPutGain[1] instead, so the bytes ahead of the value decide the target.
            d.iRead_frame(Reply(1, 17, 3, 6, 70));
            Assert.Equal(70, d.EFFInPutGain[3]);
            d.iRead_frame(Reply(1, 17, 6, 1, 65));
            Assert.Equal(65, d.EFFOutPutGain[1]);
            // Channel gain code 5 is input 5. Code 13 is output 13 - 10 = 3, the same plus-10 rule
            // the gain sender uses.
            d.iRead_frame(Reply(2, 16, 5, 44));
            Assert.Equal(44, d.CHInPutGain[5]);
            d.iRead_frame(Reply(2, 16, 13, 33));
            Assert.Equal(33, d.CHOutPutGain[3]);
        }

        [Fact]
        public void SystemAndMeterReplies()
        {
            D500_4Data d = new D500_4Data();
            // Command 11 copies its four data bytes into meters as they are.
            d.iRead_frame(Reply(11, 23, 10, 20, 30, 40));
            Assert.Equal(new byte[] { 10, 20, 30, 40 }, d.meters);
            d.iRead_frame(Reply(13, 23, 55));
            Assert.Equal(55, d.PriorityGain);
            // Command 0x17 puts value 3 at priority[4], with the first data byte as the index.
            d.iRead_frame(Reply(0x17, 16, 4, 3));
            Assert.Equal(3, d.priority[4]);
            d.iRead_frame(Reply(22, 16, 0, 1));
            Assert.Equal(1, d.Siren);
            // The chime (type 1) has no place in the model.
            d.iRead_frame(Reply(22, 16, 1, 0));
            // Siren still holds 1 after the type-1 reply, so that reply was not written into
            // Siren.
            Assert.Equal(1, d.Siren);
            // Command 14 gets no field check; only its returned command number is checked.
            Assert.Equal(14, d.iRead_frame(Reply(14, 23, 1, 2)));
        }

        [Fact]
        public void NameAndPresetNameReplies()
        {
            D500_4Data d = new D500_4Data();
            // stringToBytes makes a 10-byte name field, and the test expects the trailing line
            // break to be gone from DeviceName.
            byte[] name = UtilCover.stringToBytes("Hall\r\n", 10);
            d.iRead_frame(Reply(18, 25, Join(new byte[] { 0 }, name)));
            Assert.Equal("Hall", d.DeviceName);
            // Command 17 with index 3 fills input_str_Name[2], one lower. Command 18 with index 12
            // fills output_str_Name[5], while index 0 of command 18 is the device name.
            d.iRead_frame(Reply(17, 25, Join(new byte[] { 3 }, UtilCover.stringToBytes("Mic", 10))));
            Assert.Equal("Mic", d.input_str_Name[2]);
            d.iRead_frame(Reply(18, 25, Join(new byte[] { 12 }, UtilCover.stringToBytes("Lobby", 10))));
            Assert.Equal("Lobby", d.output_str_Name[5]);

            // Slot 20 folds onto name slot 4.
            d.iRead_frame(Reply(20, 25, Join(new byte[] { 20 }, UtilCover.stringToBytes("Party", 10))));
            // nameOfPresetIndex numbers from one, so slot 4 reads as 05. The result passes through
            // StringRemoveLine before the comparison.
            Assert.Equal("05. Party", Final.StringRemoveLine(d.nameOfPresetIndex(4)));
            // Command 21 carries all 16 preset names in one body: 16 fields of 10 bytes, 160 bytes
            // in all.
            byte[] all = new byte[160];
            for (int i = 0; i < 16; i++) UtilCover.stringToBytes("P" + i, 10).CopyTo(all, i * 10);
            d.iRead_frame(Reply(21, 173, all));
            Assert.Equal("10. P9", Final.StringRemoveLine(d.nameOfPresetIndex(9)));
            Assert.Equal("16. P15", Final.StringRemoveLine(d.nameOfPresetIndex(15)));
        }

        [Fact]
        public void RecallReplyLoadsTheWholeBody()
        {
            D500_4Data source = new D500_4Data();
            source.CHOutPutGain[1] = 42;
            source.m_ChanelEdit[3].delayTime = 2599;
            source.m_ChanelEdit[2].m_eqEdit[8].eq_Filterindex = 3;
            source.PriorityGain = 9;
            D500_4Data d = new D500_4Data();
            // The source model's preset body, sent back as a command 15 reply of length 310, must
            // restore each of the four fields changed above in a new model, the crossover filter
            // code included.
            Assert.Equal(15, d.iRead_frame(Reply(15, 310, source.getPackageOfPreset())));
            Assert.Equal(42, d.CHOutPutGain[1]);
            Assert.Equal(2599, d.m_ChanelEdit[3].delayTime);
            Assert.Equal(3, d.m_ChanelEdit[2].m_eqEdit[8].eq_Filterindex);
            Assert.Equal(9, d.PriorityGain);
        }

        /// <summary>
        /// Concatenates two byte arrays; the tests use it to put an index byte in front of a name
        /// field.
        /// </summary>
        internal static byte[] Join(byte[] a, byte[] b)
        {
            byte[] r = new byte[a.Length + b.Length];
            a.CopyTo(r, 0);
            b.CopyTo(r, a.Length);
            return r;
        }
    }
}
