using Lib.Controls;
using System;

namespace D500._4
{
    /// <summary>
    /// Constants and helpers shared by the windows and the model.
    /// </summary>
    public static class Final
    {
        /// <summary>
        /// Class names of the message receivers: the main window and the preset-name listener.
        /// </summary>
        public const string D500_4GUIClass = "D500_4GUIClass";
        public const string CGNewDevNameGUIClass = "CGNewDevNameGUIClass";

        public const string Empty_Presets = "Empty";

        /// <summary>
        /// Default frequency indices: octave centres 63 Hz to 8 kHz for bands 0-7, the lowest for the
        /// high-pass slot 8 and the highest for the low-pass slot 9.
        /// </summary>
        public static readonly int[] inital_freq_ary = { 40, 64, 88, 112, 136, 160, 184, 208, 0, FFTConstaint.FreqTable.Length - 1 };

        public static readonly double[] FreqTable = FFTConstaint.FreqTable;
        public static readonly double[] EqGain = FFTConstaint.EqGain;

        /// <summary>
        /// Crossover names of slots 8 and 9, in XoverType order.
        /// </summary>
        public static readonly string[] strHL_FILTER = { "OFF", "BW 6dB", "BW 12dB", "BW 18dB", "BW 24dB", "LR 12dB", "LR 24dB" };

        public static bool routingwindow_close = false;
        public static bool isRecallClicked = false;

        public static string StringRemoveLine(string s)
        {
            return s.Replace("\0", "").Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// Pads with spaces or cuts to the 10-byte name field.
        /// </summary>
        public static string set_str_lenth(string s)
        {
            return s.Length > 10 ? s.Substring(0, 10) : s.PadRight(10);
        }

        /// <summary>
        /// Copies every value of src into dst; dst keeps its own arrays.
        /// </summary>
        public static void CopyPreset(CHEdit dst, CHEdit src)
        {
            dst.chMute = src.chMute;
            dst.delayTime = src.delayTime;
            dst.invert = src.invert;
            dst.eqAll_bypas = src.eqAll_bypas;
            for (int i = 0; i < dst.m_eqEdit.Length && i < src.m_eqEdit.Length; i++)
            {
                dst.m_eqEdit[i].eq_byPass = src.m_eqEdit[i].eq_byPass;
                dst.m_eqEdit[i].eq_Filterindex = src.m_eqEdit[i].eq_Filterindex;
                dst.m_eqEdit[i].eq_freqindex = src.m_eqEdit[i].eq_freqindex;
                dst.m_eqEdit[i].eq_gainindex = src.m_eqEdit[i].eq_gainindex;
                dst.m_eqEdit[i].eq_qfactorindex = src.m_eqEdit[i].eq_qfactorindex;
            }
            dst.dynLimitData.limit_threshold = src.dynLimitData.limit_threshold;
            dst.dynLimitData.limit_ratio = src.dynLimitData.limit_ratio;
            dst.dynLimitData.limit_attack = src.dynLimitData.limit_attack;
            dst.dynLimitData.limit_release = src.dynLimitData.limit_release;
            dst.dynLimitData.limit_bypas = src.dynLimitData.limit_bypas;
        }

        /// <summary>
        /// Back to the default settings.
        /// </summary>
        public static void FlagPreset()
        {
            D500_4Data.d500_4Data.resetData();
        }
    }
}
