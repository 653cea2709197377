// Stand-in for the vendor's EQ-curve code (FFT): the summed magnitude response of the EQ bands and
// a control that draws it on log-frequency and dB axes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Lib.Controls;

namespace FFT
{
    public class EQParam
    {
        public double Freq;
        public double Gain;
        public double QValue;
        /// <summary>
        /// 0 off, 1 peaking, 2 low shelf, 3 high shelf, 4 and up a crossover of type code - 3.
        /// </summary>
        public int TypeFilter;
        public byte ByPass;
    }

    /// <summary>
    /// Keeps each band's EQParam and computes, in dB at `points` log-spaced frequencies from 20 Hz
    /// to 20 kHz, each band's response and their sum. Bands CEQ_MAX..2*CEQ_MAX-1 form a second
    /// line. Within a line, slot 8 is the high-pass and slot 9 the low-pass crossover.
    /// </summary>
    public class XChannelFFTDataGenerator
    {
        public const double SampleRate = 48000;
        private readonly int eqCount;
        private readonly EQParam[] bands;
        private readonly double[] Frequencies;

        public XChannelFFTDataGenerator(int eqCount, double[] freqTable, double[] gainTable, int points)
        {
            this.eqCount = eqCount;
            bands = new EQParam[eqCount * 2];
            Frequencies = new double[points];
            for (int k = 0; k < points; k++)
                Frequencies[k] = 20 * Math.Pow(1000, k / (double)(points - 1));
        }

        public void setEQParam(EQParam param, int index, FFTDrawer drawer)
        {
            bands[index] = param;
        }

        /// <summary>
        /// Hands the drawer the whole curve (and the second line when it draws two).
        /// </summary>
        public void setFFTAdapter(FFTDrawer drawer)
        {
            drawer.drawone = false;
            hand(drawer);
        }

        /// <summary>
        /// Hands the drawer the curves after a change of one band.
        /// </summary>
        public void setOneFFTAdapter(FFTDrawer drawer, int index)
        {
            hand(drawer);
        }

        private void hand(FFTDrawer drawer)
        {
            int lines = drawer.isSupportMutiLine ? 2 : 1;
            double[][] sums = new double[lines][];
            double[][] each = new double[eqCount][];
            double[] freqs = new double[eqCount];
            for (int line = 0; line < lines; line++)
            {
                sums[line] = new double[Frequencies.Length];
                for (int b = 0; b < eqCount; b++)
                {
                    double[] r = bandResponse(bands[line * eqCount + b], b);
                    for (int k = 0; k < r.Length; k++) sums[line][k] += r[k];
                    if (line == 0)
                    {
                        each[b] = r;
                        freqs[b] = bands[b] == null ? 0 : bands[b].Freq;
                    }
                }
            }
            drawer.setCurves(Frequencies, sums, each, freqs);
        }

        private double[] bandResponse(EQParam p, int slot)
        {
            double[] r = new double[Frequencies.Length];
            if (p == null || p.ByPass != 0 || p.TypeFilter == 0) return r;
            for (int k = 0; k < r.Length; k++) r[k] = magnitudeDb(p, slot, Frequencies[k]);
            return r;
        }

        private double magnitudeDb(EQParam p, int slot, double f)
        {
            if (p.TypeFilter >= 4)
            {
                int type = p.TypeFilter - 3;
                bool lr = type >= (int)FFTConstaint.XoverType.LR_12;
                int order = lr ? (type == (int)FFTConstaint.XoverType.LR_12 ? 1 : 2) : type;
                double x = slot == 8 ? p.Freq / f : f / p.Freq;
                double db = -10 * Math.Log10(1 + Math.Pow(x, 2 * order));
                return lr ? 2 * db : db;
            }
            double A = Math.Pow(10, p.Gain / 40);
            double w0 = 2 * Math.PI * p.Freq / SampleRate;
            double cs = Math.Cos(w0), alpha = Math.Sin(w0) / (2 * p.QValue), sa = 2 * Math.Sqrt(A) * alpha;
            double b0, b1, b2, a0, a1, a2;
            switch (p.TypeFilter)
            {
                case 2:
                    b0 = A * ((A + 1) - (A - 1) * cs + sa); b1 = 2 * A * ((A - 1) - (A + 1) * cs); b2 = A * ((A + 1) - (A - 1) * cs - sa);
                    a0 = (A + 1) + (A - 1) * cs + sa; a1 = -2 * ((A - 1) + (A + 1) * cs); a2 = (A + 1) + (A - 1) * cs - sa;
                    break;
                case 3:
                    b0 = A * ((A + 1) + (A - 1) * cs + sa); b1 = -2 * A * ((A - 1) + (A + 1) * cs); b2 = A * ((A + 1) + (A - 1) * cs - sa);
                    a0 = (A + 1) - (A - 1) * cs + sa; a1 = 2 * ((A - 1) - (A + 1) * cs); a2 = (A + 1) - (A - 1) * cs - sa;
                    break;
                default:
                    b0 = 1 + alpha * A; b1 = -2 * cs; b2 = 1 - alpha * A;
                    a0 = 1 + alpha / A; a1 = -2 * cs; a2 = 1 - alpha / A;
                    break;
            }
            double w = 2 * Math.PI * f / SampleRate;
            double c1 = Math.Cos(w), s1 = Math.Sin(w), c2 = Math.Cos(2 * w), s2 = Math.Sin(2 * w);
            double nr = b0 + b1 * c1 + b2 * c2, ni = -(b1 * s1 + b2 * s2);
            double dr = a0 + a1 * c1 + a2 * c2, di = -(a1 * s1 + a2 * s2);
            return 10 * Math.Log10((nr * nr + ni * ni) / (dr * dr + di * di));
        }
    }

    /// <summary>
    /// Draws the curve(s) as polylines, 20 Hz - 20 kHz across and -24..+24 dB up; with drawone it
    /// marks band moveIndex (its own curve dashed and a dot at its frequency).
    /// </summary>
    public class FFTDrawer : UserControl
    {
        public const double RangeDb = 24;
        public int CEQNumber { get; set; } = FFTConstaint.CEQ_MAX;
        public bool isSupportMutiLine { get; set; }
        public bool drawone { get; set; }
        public int moveIndex { get; set; }

        private readonly Canvas canvas = new Canvas { Background = Brushes.Black, ClipToBounds = true };
        private double[] freqs = new double[0];
        private double[][] sums = new double[0][];
        private double[][] each = new double[0][];
        private double[] bandFreqs = new double[0];
        private static readonly Brush[] lineBrushes = { Brushes.Yellow, Brushes.Cyan };

        public FFTDrawer()
        {
            Content = canvas;
            SizeChanged += (s, e) => Redraw();
        }

        internal void setCurves(double[] f, double[][] lines, double[][] bands, double[] bandFreq)
        {
            freqs = f;
            sums = lines;
            each = bands;
            bandFreqs = bandFreq;
        }

        private double x(double f)
        {
            return Math.Log10(f / 20) / 3 * canvas.ActualWidth;
        }

        private double y(double db)
        {
            return canvas.ActualHeight / 2 - db / (2 * RangeDb) * canvas.ActualHeight;
        }

        public void Redraw()
        {
            canvas.Children.Clear();
            foreach (double f in new double[] { 100, 1000, 10000 })
                canvas.Children.Add(new Line { X1 = x(f), X2 = x(f), Y1 = 0, Y2 = canvas.ActualHeight, Stroke = Brushes.DimGray });
            canvas.Children.Add(new Line { X1 = 0, X2 = canvas.ActualWidth, Y1 = y(0), Y2 = y(0), Stroke = Brushes.DimGray });
            for (int line = 0; line < sums.Length; line++)
                canvas.Children.Add(polyline(sums[line], lineBrushes[line % lineBrushes.Length], null));
            if (drawone && moveIndex >= 0 && moveIndex < each.Length && each[moveIndex] != null)
            {
                canvas.Children.Add(polyline(each[moveIndex], Brushes.Orange, new DoubleCollection { 3, 3 }));
                Ellipse dot = new Ellipse { Width = 8, Height = 8, Fill = Brushes.Orange };
                Canvas.SetLeft(dot, x(Math.Max(20, bandFreqs[moveIndex])) - 4);
                Canvas.SetTop(dot, y(0) - 4);
                canvas.Children.Add(dot);
            }
        }

        private Polyline polyline(double[] db, Brush brush, DoubleCollection dash)
        {
            Polyline p = new Polyline { Stroke = brush, StrokeThickness = 1.5, StrokeDashArray = dash };
            for (int k = 0; k < freqs.Length && k < db.Length; k++)
                p.Points.Add(new Point(x(freqs[k]), y(Math.Max(-RangeDb, Math.Min(RangeDb, db[k])))));
            return p;
        }
    }
}
