/*
 * Shows the effect send and return gains and the effect preset picker. Input1–Input4, Out1–Out4
 * and AUX_MP3 all share one change handler, which sends the new value to the device when the
 * client is connected and otherwise stores it in the d500_4Data gain arrays. updateGain copies
 * those arrays back into the sliders. Closing only hides the window, so the same instance can be
 * shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using static D500._4.D500_4Data;
using CS;

namespace D500._4
{
    /// <summary>
    /// EffectWindow.xaml 的互動邏輯
    /// </summary>
    public partial class EffectWindow : Window
    {
        private CommLibrary.MessageReceiver m_MsgRecver;
    
        public EffectWindow()
        {
            InitializeComponent();
            for (int i = 1; i < 5; i++)
            {
                // A name that does not resolve to a Cs_Slider is skipped, so absent sliders are
                // tolerated.
                Cs_Slider item = FindName(string.Format("Input{0}", i)) as Cs_Slider;
                if (item != null)
                    item.OnKaCs_SliderValueChanged += mySliderMouseMove;
                Cs_Slider item1 = FindName(string.Format("Out{0}", i)) as Cs_Slider;
                if (item1 != null)
                    item1.OnKaCs_SliderValueChanged += mySliderMouseMove;
            }
            AUX_MP3.OnKaCs_SliderValueChanged += mySliderMouseMove;
            // Fifty items are added in order, so SelectedIndex equals family times ten plus
            // variant; for example, "PLATE 3" is index 23.
            for (int i = 0; i < 5 ; i++)
            {
                string str1 = "";
                switch (i)
                {
                    case 0: str1 = "MONO + DELAY"; break;
                    case 1: str1 = "REVERB + DELAY"; break;
                    case 2: str1 = "PLATE"; break;
                    case 3: str1 = "LARGE + ROOM"; break;
                    case 4: str1 = "LARGE + HALL"; break;
                }
                for (int j = 0; j < 10; j++)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = str1 + " " + j;
                    Effect.Items.Add(item);
                }
            }            
        }

        public void updateGain()
        {
            for (int i = 1; i < 5; i++)
            {
                Cs_Slider item = FindName(string.Format("Input{0}", i)) as Cs_Slider;
                if (item != null)
                    item.ValueNum = d500_4Data.EFFInPutGain[i - 1];
                Cs_Slider item1 = FindName(string.Format("Out{0}", i)) as Cs_Slider;
                if (item1 != null)
                    item1.ValueNum = d500_4Data.EFFOutPutGain[i - 1];
            }
            // AUX_MP3 uses the fifth input slot, after the four channel inputs.
            AUX_MP3.ValueNum = d500_4Data.EFFInPutGain[4];
        }

        //判斷是 output 還是 input 的SLIDE 然後再也送出去
        private void mySliderMouseMove(object sender, int newPos)
        {
            Cs_Slider ctcSldr = (Cs_Slider)sender;
            
            // The Tag is read as a number: its tens digit picks the direction (0 is input,
            // anything else is output) and its units digit is the array index. For example, Tag 12
            // writes EFFOutPutGain[2].
            if (Convert.ToInt16(ctcSldr.Tag) / 10 == 0)
            {
                if (MainWindow.gCilent().isConnected() == true)
                {
                    // For an input the effect is passed as 6 in the second argument; for an output
                    // it moves to the first argument. When connected, neither the local array nor
                    // the slider is written here.
                    d500_4Data.sendCMD_InputSelect(6, Convert.ToInt16(ctcSldr.Tag) % 10, newPos);
                }
                else
                {
                    d500_4Data.EFFInPutGain[Convert.ToInt16(ctcSldr.Tag) % 10] = newPos;
                    ctcSldr.ValueNum = newPos;
                }
            }
            else
            {
                if (MainWindow.gCilent().isConnected() == true)
                {
                    d500_4Data.sendCMD_InputSelect(Convert.ToInt16(ctcSldr.Tag) % 10, 6, newPos);
                }
                else
                {
                    d500_4Data.EFFOutPutGain[Convert.ToInt16(ctcSldr.Tag) % 10] = newPos;
                    ctcSldr.ValueNum = newPos;
                }
            }            
        }

        /// <summary>
        /// 這個Windows關閉事件多載，上面程式碼用來覆寫原本Windows的關閉事件
        /// </summary>  
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            //要讓視窗被關閉後仍能再次開啟，必須執行這個動作      
            this.Hide();
            // Cancelling the close keeps the window object alive after Hide.
            e.Cancel = true;
        }

        private void Effect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int temp = Effect.SelectedIndex;
            // Indices 0–19 pass through unchanged. 20–29 map to 30–39, 30–39 to 70–79 and 40–49 to
            // 90–99, so 25 becomes 35 and 42 becomes 92.
            if(temp > 19) //兩個軟體中間隔了20個位置 
            {
                if (temp < 30) //FX3 10
                {
                    temp = temp + 10;
                }
                else if (temp < 40)
                {
                    temp = temp + 40;
                }
                else if (temp < 50)
                {
                    temp = temp + 50;
                }
            }
            // A cleared selection gives -1, which becomes 255 under the default unchecked cast.
            d500_4Data.effetMode = (byte)temp;
            if (MainWindow.gCilent().isConnected() == true)
            {
                d500_4Data.sendCMD_EffectMode(d500_4Data.effetMode);
               
            }
            System.Diagnostics.Debug.WriteLine(temp);
        }
    }
}
