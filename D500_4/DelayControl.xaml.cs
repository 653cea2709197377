/*
 * Edits one delay setting and shows it as milliseconds, metres and feet. Slider drags and spinner
 * clicks both end in mySliderValueChanged, which stores the raw position in delayPosvalue and
 * raises onDelayControlValueChangedEvent. The bypass switch sets delayByPas and raises the same
 * event. The text readouts change only when refreshControl or updateDelayPosValue runs, which
 * pushes delayPosvalue back into the slider and formats it through caculateDelayStr and show. A
 * property-changed callback forwards DelayMax to the slider's Maximum.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using D500._4;
using CS;
using Lib.Controls;
namespace D500._4
{
    /// <summary>
    /// DelayControl.xaml 的交互逻辑
    /// </summary>
    public partial class DelayControl : UserControl
    {
        /// <summary>
        /// Milliseconds per delay step: a raw position is multiplied by this, so 1000 steps is
        /// about 20.8 ms.
        /// </summary>
        public const double DELAY_CONST_MS = 0.0208;
        public const int MAX_DELAY = 65342;
        private const byte defalutBypas = 0x00;
        /// <summary>
        /// Air temperature in degrees Celsius for the speed-of-sound formula; caculateDelayStr
        /// resets it to 20 on every call.
        /// </summary>
        private double temperature = 0;
        public DelayControl()
        {
            InitializeComponent();

            dslider.OnKaCs_SliderValueChanged += new Cs_Slider.Cs_SliderValueChanged(mySliderValueChanged);
            edmS.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange(spinnerChanged);

            D500_4Data.shareData();
        }
        /// <summary>
        /// The spinner delivers its new value in cvalue, which goes through the slider handler so
        /// the stored position and the change event follow the same path as a drag.
        /// </summary>
        private void spinnerChanged(object sender , int cvalue , EQFragType etype , int itg,EventArgs e )
        {
            edmS.Value = cvalue;
            mySliderValueChanged(dslider, cvalue);
        }

        //===============================创建可供设计器直接访问的属性====================================================================
        #region
        public static readonly DependencyProperty DelayMaxProperty =
       DependencyProperty.Register("DelayMax", typeof(int), typeof(DelayControl), new FrameworkPropertyMetadata(MAX_DELAY, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(onDelayMaxChange)));

        public static readonly DependencyProperty delayByPasProperty =
               DependencyProperty.Register("delayByPas", typeof(byte), typeof(DelayControl),
                                           new PropertyMetadata(defalutBypas));




        public static readonly DependencyProperty delayPosProperty =
               DependencyProperty.Register("delayPosvalue", typeof(int), typeof(DelayControl),
                                           new PropertyMetadata(0));
        public int DelayMax
        {
            get { return (int)GetValue(DelayMaxProperty); }
            set { SetValue(DelayMaxProperty, value); }
        }
        /// <summary>
        /// Keeps the slider's Maximum in step with DelayMax whenever the property changes,
        /// including when it is set from XAML.
        /// </summary>
        private static void onDelayMaxChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DelayControl delaycontrolObj = obj as DelayControl;
            if (delaycontrolObj != null)
            {
                delaycontrolObj.DelayMax = (int)args.NewValue;

                delaycontrolObj.dslider.Maximum = (int)args.NewValue;
            }
        }
        public byte delayByPas
        {
            get { return (byte)GetValue(delayByPasProperty); }
            set { SetValue(delayByPasProperty, value); }
        }
        public int delayPosvalue
        {
            get { return (int)GetValue(delayPosProperty); }
            set { SetValue(delayPosProperty, value); }
        }
        #endregion
        //=============================== end====================================================================

        //===============================滚动条改变值，同步delay数值框===============================
        #region
        public event delayControlValueChanged onDelayControlValueChangedEvent;
        public delegate void delayControlValueChanged(Object sender);
        /// <summary>
        /// Stores the new raw position and notifies listeners, but leaves the ms, m and ft text
        /// unchanged until updateDelayPosValue runs.
        /// </summary>
        private void mySliderValueChanged(Object sender, int newPos)
        {
            edmS.Value = newPos;

            delayPosvalue = newPos;

            if (null != onDelayControlValueChangedEvent)
            {
                onDelayControlValueChangedEvent(this);
            }
        #endregion

        }
        #region
        public void refreshControl()
        {
            updateDelayPosValue();
        }

        /// <summary>
        /// Pushes the stored position into the slider and rewrites all three readouts from the same
        /// raw value, each with a different caculateDelayStr flag.
        /// </summary>
        public void updateDelayPosValue()
        {
            int value = delayPosvalue;
            dslider.ValueNum = value;
            edmS.valueTxt = caculateDelayStr(value, 0) + "ms";
            edM.Text = caculateDelayStr(value, 1) + "m";
            edFt.Text = caculateDelayStr(value, 2) + "ft";
        }

        //容许显示三位小数
        private string show(double value)
        {
            // Formats to four significant digits, and a sets how many come before the dot. For
            // 3.4567, value*1000 is 3456.7, giving digits 3,4,5,6 and "3.456". For 456.7, a is 3
            // and the result is "456.7". Values outside the three ranges, such as 0, leave the
            // array zeroed and give "0.000".
            int[] array = new int[4];
            int a = 1;
            if (value > 0 && value < 10)
            {
                a = 1;
                array[0] = (int)((value * 1000) / 1000);
                array[1] = (int)(((value * 1000) % 1000) / 100);
                array[2] = (int)(((value * 1000) % 1000 % 100) / 10);
                array[3] = (int)(((value * 1000) % 1000 % 100) % 10);
            }
            else if (value > 10 && value < 100)
            {
                a = 2;
                array[0] = (int)((value * 100) / 1000);
                array[1] = (int)(((value * 100) % 1000) / 100);
                array[2] = (int)(((value * 100) % 1000 % 100) / 10);
                array[3] = (int)(((value * 100) % 1000 % 100) % 10);
            }
            else if (value > 100 && value < 1000)
            {
                a = 3;
                array[0] = (int)((value * 10) / 1000);
                array[1] = (int)(((value * 10) % 1000) / 100);
                array[2] = (int)(((value * 10) % 1000 % 100) / 10);
                array[3] = (int)(((value * 10) % 1000 % 100) % 10);
            }
            string str = null;
            for (int i = 0; i < array.Length; ++i)
            {
                if (i == a)
                    str += ".";
                str += array[i];
            }
            return str;
        }

        public string caculateDelayStr(int xdelay, byte flag)
        {
            temperature = 20;



            double tmpValue = DELAY_CONST_MS * xdelay;


            // Flag 0 keeps milliseconds. Flag 1 gives metres: seconds times the speed of sound
            // 331.3 + 0.606·T m/s, which is 343.42 at 20 °C. Flag 2 then multiplies by 3.2808 feet
            // per metre. For xdelay 1000 that is about 20.8 ms, 7.14 m and 23.4 ft.
            if (flag == 0)
            {
            }
            else if (flag == 1)
            {
                tmpValue = tmpValue / 1000 * (331.3 + 0.606 * temperature);
            }
            else if (flag == 2)
            {
                tmpValue = tmpValue / 1000 * (331.3 + 0.606 * temperature);
                tmpValue *= 3.2808;
            }


            return show(tmpValue);
        }
        #endregion
        /// <summary>
        /// A selected switch sets delayByPas to 0 and an unselected one sets it to 1. Listeners are
        /// then notified through the same event as a position change.
        /// </summary>
        private void delayPowerBtn_Click(object sender, RoutedEventArgs e)
        {
            Lib.Controls.CSwitcher tmpBtn = sender as Lib.Controls.CSwitcher;
            if (tmpBtn.IsSelected)
            {
                delayByPas = 0;
            }
            else
            {
                delayByPas = 1;
            }

            if (null != onDelayControlValueChangedEvent)
            {
                onDelayControlValueChangedEvent(this);
            }
        }
    }
}
