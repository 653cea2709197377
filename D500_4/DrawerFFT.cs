/*
 * Pushes the equalizer settings held in the shared d500_4Data store into an FFTDrawer control for
 * display. For each band it chooses active or flat parameters from the band and channel bypass
 * flags and hands them to one XChannelFFTDataGenerator. Afterwards it rebuilds the control's
 * adapter and asks it to redraw. In multi-line mode drawEQ() lays channels 1 and 2 side by side in
 * one slot range, while the other paths leave parameter loading out.
 */
using Lib.Controls;
using CS;
using static D500._4.D500_4Data;
using FFT;
using System;
using System.Linq;

namespace D500._4
{
    public class DrawerFFT
    {
        private FFTDrawer fftControl;

        /// <summary>
        /// Kept for the life of the object, so band parameters set by one call stay in place for
        /// later adapter rebuilds.
        /// </summary>
        private XChannelFFTDataGenerator chanlDataGenerator;

        private int EQMax;

        /// <summary>
        /// The generator is sized with FFTConstaint.CEQ_MAX bands. The band loops below use that
        /// same constant, not the control's CEQNumber.
        /// </summary>
        public DrawerFFT(int dEqNum, FFTDrawer fft)
        {
            if (fft == null)
            {
                System.Diagnostics.Debug.WriteLine("FFTDrawer is null @@@@@@@@@");
                System.Windows.MessageBox.Show("fftDrawer cannot be null");
            }
            this.fftControl = fft;
            EQMax = fftControl.CEQNumber;
            chanlDataGenerator = new XChannelFFTDataGenerator(FFTConstaint.CEQ_MAX, Final.FreqTable, Final.EqGain, 100);
        }

        /// <summary>
        /// Refreshes a single band (eindex) of channel chindex and marks the control so only that
        /// band is highlighted.
        /// </summary>
        public void drawOneEQ(int chindex, int eindex)
        {
            // In multi-line mode no parameters are loaded here, so the band shows whatever values
            // the generator already holds.
            if (!fftControl.isSupportMutiLine)
            {
                byte bypass = d500_4Data.m_ChanelEdit[chindex].m_eqEdit[eindex].eq_byPass;
                // A whole-channel bypass draws the band flat, as drawEQ(chindex) does.
                if (d500_4Data.m_ChanelEdit[chindex].eqAll_bypas != 0)
                    chanlDataGenerator.setEQParam(d500_4Data.paramOfFlatEQ_bypass(eindex, chindex), eindex, fftControl);
                else if (bypass == 0)
                    chanlDataGenerator.setEQParam(d500_4Data.paramOfEQ(eindex, chindex), eindex, fftControl);
                else
                    chanlDataGenerator.setEQParam(d500_4Data.paramOfFlatEQ(eindex, chindex), eindex, fftControl);
            }

            chanlDataGenerator.setOneFFTAdapter(fftControl, eindex);
            fftControl.drawone = true;
            // Caps the highlighted index at 7, so for example eindex 9 gives moveIndex 7.
            fftControl.moveIndex = Math.Min(7, eindex);
            fftControl.Redraw();
        }
        
        /// <summary>
        /// Reloads every band of one channel. A whole-channel bypass (eqAll_bypas nonzero)
        /// overrides each band's own bypass flag.
        /// </summary>
        public void drawEQ(int chindex)
        {
            if (!fftControl.isSupportMutiLine)
            {
                for (int i = 0; i < FFTConstaint.CEQ_MAX; i++)
                {
                    if (d500_4Data.m_ChanelEdit[chindex].eqAll_bypas == 0)
                    {
                        byte bypass = d500_4Data.m_ChanelEdit[chindex].m_eqEdit[i].eq_byPass;
                        if (bypass == 0)
                            chanlDataGenerator.setEQParam(d500_4Data.paramOfEQ(i, chindex), i, fftControl);
                        else
                            chanlDataGenerator.setEQParam(d500_4Data.paramOfFlatEQ(i, chindex), i, fftControl);
                    }
                    else
                    {
                        chanlDataGenerator.setEQParam(d500_4Data.paramOfFlatEQ_bypass(i, chindex), i, fftControl);
                    }
                }
            }
            // Runs after all bands are set, so the adapter is built from the complete parameter
            // set.
            chanlDataGenerator.setFFTAdapter(fftControl);
            fftControl.Redraw();

        }

        /// <summary>
        /// Uses fixed channels: channel 0 in single-line mode, or channels 1 and 2 in multi-line
        /// mode. This path does not check the whole-channel bypass.
        /// </summary>
        public void drawEQ()
        {
            if (!fftControl.isSupportMutiLine)
            {
                for (int i = 0; i < FFTConstaint.CEQ_MAX; i++)
                {
                    byte bypass = d500_4Data.m_ChanelEdit[0].m_eqEdit[i].eq_byPass;
                    if (bypass == 0)
                        chanlDataGenerator.setEQParam(d500_4Data.paramOfEQ(i, 0), i, fftControl);
                    else
                        chanlDataGenerator.setEQParam(d500_4Data.paramOfFlatEQ(i, 0), i, fftControl);
                }
            }
            else
            {
                for (int i = 0; i < FFTConstaint.CEQ_MAX; i++)
                {
                    byte bypass = d500_4Data.m_ChanelEdit[1].m_eqEdit[i].eq_byPass;
                    if (bypass == 0)
                        chanlDataGenerator.setEQParam(d500_4Data.paramOfEQ(i, 1), i, fftControl);
                    else
                        chanlDataGenerator.setEQParam(d500_4Data.paramOfFlatEQ(i, 1), i, fftControl);
                }

                // Channel 2 fills the second block of slots: band i goes to slot i + CEQ_MAX,
                // after channel 1's slots 0 to CEQ_MAX-1.
                for (int i = 0; i < FFTConstaint.CEQ_MAX; i++)
                {
                    byte bypass = d500_4Data.m_ChanelEdit[2].m_eqEdit[i].eq_byPass;
                    if (bypass == 0)
                        chanlDataGenerator.setEQParam(d500_4Data.paramOfEQ(i, 2), i + FFTConstaint.CEQ_MAX, fftControl);
                    else
                        chanlDataGenerator.setEQParam(d500_4Data.paramOfFlatEQ(i, 2), i + FFTConstaint.CEQ_MAX, fftControl);
                }
            }
            chanlDataGenerator.setFFTAdapter(fftControl);
            fftControl.Redraw();

        }
    }
}
