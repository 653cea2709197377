// Stand-in for the vendor's control library (Lib.Controls): the channel model and the value
// tables the EQ panel and the model share.
using System;

namespace Lib.Controls
{
    public enum EQFragType
    {
        OtherType = 0,
        EQ_Freq = 1,
        EQ_QV = 2
    }

    public class EQEdit
    {
        public byte eq_byPass;
        public byte eq_Filterindex;
        public int eq_freqindex;
        public byte eq_gainindex;
        public byte eq_qfactorindex;
    }

    public class DynLimitData
    {
        public byte limit_threshold;
        public byte limit_ratio;
        public int limit_attack;
        public int limit_release;
        public byte limit_bypas;
    }

    /// <summary>
    /// The settings of one output channel.
    /// </summary>
    public class CHEdit
    {
        public EQEdit[] m_eqEdit;
        public byte chMute;
        public int delayTime;
        public byte invert;
        public byte eqAll_bypas;
        public DynLimitData dynLimitData = new DynLimitData();

        public CHEdit(int eqCount)
        {
            m_eqEdit = new EQEdit[eqCount];
            for (int i = 0; i < eqCount; i++) m_eqEdit[i] = new EQEdit();
        }
    }

    public class StrValueTables
    {
        /// <summary>
        /// Q factors in 1/8-octave steps around 1.0 at index 35 (0.05 to 22.6).
        /// </summary>
        public static readonly double[] QVFactorTable = new double[72];
        public static readonly string[] strQFactorTable = new string[72];

        static StrValueTables()
        {
            for (int i = 0; i < QVFactorTable.Length; i++)
            {
                QVFactorTable[i] = Math.Round(Math.Pow(2, (i - 35) / 8.0), 3);
                strQFactorTable[i] = QVFactorTable[i].ToString("0.00");
            }
        }
    }

    public class FFTConstaint
    {
        public const int CEQ_MAX = 10;

        /// <summary>
        /// 1/24-octave steps from 20 Hz up to 20 kHz (240 entries).
        /// </summary>
        public static readonly double[] FreqTable = new double[240];

        /// <summary>
        /// -18 dB to +18 dB in 0.5 dB steps; index 36 is 0.0.
        /// </summary>
        public static readonly double[] EqGain = new double[73];

        /// <summary>
        /// Crossover kinds of the high- and low-pass slots; OFF passes everything.
        /// </summary>
        public enum XoverType
        {
            OFF = 0,
            BW_6 = 1,
            BW_12 = 2,
            BW_18 = 3,
            BW_24 = 4,
            LR_12 = 5,
            LR_24 = 6
        }

        static FFTConstaint()
        {
            for (int i = 0; i < FreqTable.Length; i++) FreqTable[i] = 20 * Math.Pow(2, i / 24.0);
            for (int i = 0; i < EqGain.Length; i++) EqGain[i] = -18 + 0.5 * i;
        }

        /// <summary>
        /// Filter code of a crossover: 0 when off, else the type + 3 (1-3 are PEQ, LSF, HSF).
        /// </summary>
        public static int getFilterWithType(XoverType type)
        {
            return type == XoverType.OFF ? 0 : (int)type + 3;
        }
    }
}
