/*
 * Checks how a preset model is stored and copied. A D500_4Data with values set across its routing,
 * gains, channel flags, EQ bands, limiter and effect mode is written as a preset package to a temp
 * file, then read back into a fresh model and compared field by field. Final.CopyPreset is checked
 * to copy a channel by value. The name helpers are checked to fit names to ten characters and to
 * format slot names.
 */
using CommLibrary;
using D500._4;
using Lib.Controls;
using System.IO;
using Xunit;

namespace D500.Tests
{
    public class PresetTest
    {
        /// <summary>
        /// Save to a .MCSP file (saveBtn_Click) and load it back (loadBtn_Click: 297 bytes only).
        /// </summary>
        [Fact]
        public void PresetFileRoundTrip()
        {
            // One entry is set in each part of the model, so a member that the package drops or
            // misplaces fails its own assert below.
            D500_4Data saved = new D500_4Data();
            saved.InPutIndex[0, 4] = 1;
            saved.priority[5] = 2;
            saved.CHInPutGain[4] = 61;
            saved.EFFOutPutGain[3] = 17;
            saved.m_ChanelEdit[0].chMute = 1;
            saved.m_ChanelEdit[1].invert = 1;
            saved.m_ChanelEdit[3].m_eqEdit[7].eq_Filterindex = 2;
            saved.m_ChanelEdit[3].m_eqEdit[7].eq_gainindex = 50;
            saved.m_ChanelEdit[1].m_eqEdit[9].eq_freqindex = 150;
            saved.m_ChanelEdit[2].dynLimitData.limit_release = 77;
            saved.effetMode = 35;
            string file = Path.Combine(Path.GetTempPath(), "d500-test.MCSP");
            // writeBinaryToFile returns whether the write succeeded, so a failed write stops the
            // test here instead of at the length check.
            Assert.True(IOBinaryOperation.writeBinaryToFile(file, saved.getPackageOfPreset()));
            int len = (int)IOBinaryOperation.fileLength(file);
            // The loader reads exactly len bytes, so any change to the package layout shows up
            // here as a length other than 297.
            Assert.Equal(297, len);

            // A fresh model is used, so each asserted value can only have come from the file.
            D500_4Data loaded = new D500_4Data();
            loaded.iRead_Preset(IOBinaryOperation.readBinaryFile(file, len), true);
            Assert.Equal(1, loaded.InPutIndex[0, 4]);
            Assert.Equal(2, loaded.priority[5]);
            Assert.Equal(61, loaded.CHInPutGain[4]);
            Assert.Equal(17, loaded.EFFOutPutGain[3]);
            Assert.Equal(1, loaded.m_ChanelEdit[0].chMute);
            Assert.Equal(1, loaded.m_ChanelEdit[1].invert);
            Assert.Equal(2, loaded.m_ChanelEdit[3].m_eqEdit[7].eq_Filterindex);
            Assert.Equal(50, loaded.m_ChanelEdit[3].m_eqEdit[7].eq_gainindex);
            Assert.Equal(150, loaded.m_ChanelEdit[1].m_eqEdit[9].eq_freqindex);
            Assert.Equal(77, loaded.m_ChanelEdit[2].dynLimitData.limit_release);
            Assert.Equal(35, loaded.effetMode);
            File.Delete(file);
        }

        /// <summary>
        /// SaveLoadWindow's copy: every value of the open channel, no array shared afterwards.
        /// </summary>
        [Fact]
        public void CopyChannelOntoAnother()
        {
            CHEdit src = new CHEdit(10), dst = new CHEdit(10);
            src.chMute = 1;
            src.delayTime = 300;
            src.invert = 1;
            src.eqAll_bypas = 1;
            src.m_eqEdit[3].eq_gainindex = 44;
            src.m_eqEdit[8].eq_Filterindex = 2;
            src.dynLimitData.limit_threshold = 12;
            src.dynLimitData.limit_attack = 99;
            // The destination comes first and the source second.
            Final.CopyPreset(dst, src);
            Assert.Equal(new[] { 1, 300, 1, 1, 44, 2, 12, 99 }, new[] { dst.chMute, dst.delayTime, dst.invert, dst.eqAll_bypas,
                dst.m_eqEdit[3].eq_gainindex, dst.m_eqEdit[8].eq_Filterindex, dst.dynLimitData.limit_threshold, dst.dynLimitData.limit_attack });
            // Changing the source after the copy proves that the EQ bands and the limiter data
            // were copied, not shared by reference with the destination.
            src.m_eqEdit[3].eq_gainindex = 1;
            src.dynLimitData.limit_threshold = 1;
            Assert.Equal(44, dst.m_eqEdit[3].eq_gainindex);
            Assert.Equal(12, dst.dynLimitData.limit_threshold);
        }

        [Fact]
        public void NamesAreTenBytes()
        {
            // set_str_lenth pads short names with spaces to ten characters ("Stage" plus five
            // spaces) and cuts longer ones at ten ("Conference Room" becomes "Conference").
            Assert.Equal("Stage     ", Final.set_str_lenth("Stage"));
            Assert.Equal("Conference", Final.set_str_lenth("Conference Room"));
            D500_4Data d = new D500_4Data();
            // Setting a long name and then a short one checks that the short name fully replaces
            // the earlier one, with no characters of "LongPresetName" left behind.
            d.setPresetName(0, "LongPresetName");
            d.setPresetName(0, "Short");
            // Slot 0 is shown numbered from one as "01.", and a slot that was never named reads as
            // "Empty".
            Assert.Equal("01. Short", Final.StringRemoveLine(d.nameOfPresetIndex(0)));
            Assert.Equal("01. Empty", Final.StringRemoveLine(new D500_4Data().nameOfPresetIndex(0)));
        }
    }
}
