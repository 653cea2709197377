/*
 * Runs the system settings window, where the device name, the six input and six output names, the
 * priority values and the priority gain are edited, and where default or factory resets are
 * started. Each edit takes one of two paths: while MainWindow.gCilent() reports a connection, the
 * change goes to the device through a d500_4Data.sendCMD_ call; otherwise it is written into
 * d500_4Data and the controls are redrawn or an update message is posted. The update methods copy
 * values from the shared d500_4Data object back into the controls. A connected factory reset
 * re-requests every name on a background task and counts down on the reset button before
 * re-enabling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.Threading;
using Lib.Controls;
using static D500._4.D500_4Data;
using System.Net.Sockets;
using CommLibrary;
using System.Threading.Tasks;
using System.Globalization;
using WPFLocalization;
namespace D500._4
{
    /// <summary>
    /// SystemWindow.xaml 的互動邏輯
    /// </summary>
    public partial class SystemWindow : Window
    {
        /// <summary>
        /// Set while a connected factory reset runs; resetFactoryWait clears it about three seconds
        /// after the recall is sent.
        /// </summary>
        public static bool isResetFactory = false;

        public SystemWindow()
        {
            InitializeComponent();

            #region ----輸入名稱 & 增益----

            // Handlers are attached by walking the layout rather than one by one: each GroupBox
            // holds a Grid whose children are taken as StackPanels. Every TextBox in them gets the
            // name handlers, and every SpinnerControl gets the priority handler.
            foreach (var item in grid.Children)
            {
                //處理groupbox
                if (item.GetType() == typeof(System.Windows.Controls.GroupBox))
                {
                    GroupBox gb = item as GroupBox;

                    foreach (var content in ((Grid)gb.Content).Children)
                    {
                        StackPanel sp = content as StackPanel;

                        foreach (var childitem in sp.Children)
                        {
                            if (childitem.GetType() == typeof(TextBox))
                            {
                                TextBox tb = (childitem as TextBox);

                                tb.KeyDown += textBox_KeyDown;

                                tb.TextChanged += textBox_TextChanged;
                            }
                            else if (childitem.GetType() == typeof(SpinnerControl))
                            {
                                SpinnerControl spin = childitem as SpinnerControl;
                                spin.onSpinValueClickChangeEvent += sc_onSpinValueClickChangeEvent;
                            }
                        }
                    }
                }
            }

            #endregion
            // priority_Gain is wired separately because it has its own handler that stores a byte
            // gain index.
            priority_Gain.onSpinValueClickChangeEvent += priority_Gain_onSpinValueClickChangeEvent;
        }

        void priority_Gain_onSpinValueClickChangeEvent(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            // Offline, the value is stored as a byte and the display is rebuilt from it, so the dB
            // text always comes from the gain table.
            if (MainWindow.gCilent().isConnected())
            {
                d500_4Data.sendCMD_PriorityGain(cvalue);//通用gain
            }
            else
            {
                d500_4Data.PriorityGain = (byte)cvalue;
                updatePriorityGain();
            }
        }
        void sc_onSpinValueClickChangeEvent(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            SpinnerControl sc = sender as SpinnerControl;
            // The spinner's iTag picks the entry in d500_4Data.priority, both for the command and
            // for the offline store.
            if (MainWindow.gCilent().isConnected())
            {
                d500_4Data.sendCMD_priority(Convert.ToInt16(sc.iTag), cvalue);
            }
            else
            {
                d500_4Data.priority[Convert.ToInt16(sc.iTag)] = cvalue;
                // Offline, only the text is refreshed here; the spinner has already changed its
                // own value.
                sc.valueTxt = "" + cvalue;
            }
        }


        /// <summary>
        /// 更新priority數值
        /// </summary>
        public void updatePriority()
        {
            // Sp0 to Sp5 map to priority indexes 0 to 5; both Value and the shown text are set so
            // they stay in step.
            Sp0.Value = d500_4Data.priority[0];
            Sp1.Value = d500_4Data.priority[1];
            Sp2.Value = d500_4Data.priority[2];
            Sp3.Value = d500_4Data.priority[3];
            Sp4.Value = d500_4Data.priority[4];
            Sp5.Value = d500_4Data.priority[5];

            Sp0.valueTxt = "" + d500_4Data.priority[0];
            Sp1.valueTxt = "" + d500_4Data.priority[1];
            Sp2.valueTxt = "" + d500_4Data.priority[2];
            Sp3.valueTxt = "" + d500_4Data.priority[3];
            Sp4.valueTxt = "" + d500_4Data.priority[4];
            Sp5.valueTxt = "" + d500_4Data.priority[5];
        }
        public void updatePriorityGain()
        {
            priority_Gain.Value = d500_4Data.PriorityGain;
            // A gain index of 0 means mute and shows the localized "Mute" text. Any other index is
            // looked up in d500_4Data.gain and shown with one decimal place, so a table entry of
            // -6 reads "-6.0dB".
            if (d500_4Data.PriorityGain != 0)
            {
                priority_Gain.valueTxt = d500_4Data.gain[d500_4Data.PriorityGain].ToString("0.0") + "dB";
            }
            else
            {
                priority_Gain.valueTxt =WPFLocalization.LocalizationManager.ResourceManager.GetString("Mute");
            }
        }

    
        /// <summary>
        /// check input characters
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tbx = sender as TextBox;

            // Only the first change in the event is examined; its offset and added length locate
            // the typed text.
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);
            char[] splitChars = tbx.Text.ToArray();
            Debug.WriteLine("change:" + change[0].ToString());

            int offset = change[0].Offset;



            // Deletions are never checked; only added text triggers the scan.
            if (change[0].AddedLength > 0)
            {
                if (splitChars.Length > 0)
                {
                    for (int i = 0; i < splitChars.Length; i++)
                    {
                        // A character is rejected when it lies outside 32 to 126, the printable
                        // ASCII range including space. Digits 48 to 57 fall inside that range as
                        // well.
                        if ((splitChars[i] < 48 || splitChars[i] > 57) && (splitChars[i] < 33 || splitChars[i] > 126) && (splitChars[i] != 32))
                        {
                            // With a single character in the box, the added text is removed and
                            // the caret is put back at the change offset. With longer text, all
                            // boxes are reloaded from d500_4Data, which discards the edit.
                            if (tbx.Text.Length == 1)
                            {
                                tbx.Text = tbx.Text.Remove(offset, change[0].AddedLength);
                                tbx.Select(offset, 0);
                            }
                            else
                            {
                                updateName();
                            }
                            // Only the first rejected character is handled, since either branch
                            // replaces the text.
                            break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 按下enter確定更改名字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            TextBox tbx = sender as TextBox;
            string name = tbx.Text;

            // Only Return commits a name, and only after the user confirms in the Yes/No dialog.
            if (e.Key == Key.Return)
            {

                var result = CS.MessageBox.CustomMessageBox.ShowYesNo(WPFLocalization.LocalizationManager.ResourceManager.GetString("Doyouwanttosavethisname"),
                    "DA-241T", WPFLocalization.LocalizationManager.ResourceManager.GetString("Yes"), WPFLocalization.LocalizationManager.ResourceManager.GetString("No"), MessageBoxImage.Exclamation);

                if (result.ToString() == "Yes")
                {
                    {
                        // The Tag picks the target: 0 is the device name, 1 to 6 are inputs and 7
                        // to 12 are outputs, the same 13 indexes that resetFactoryWait requests.
                        int iTag = Convert.ToInt16(tbx.Tag);
                        if (MainWindow.gCilent().isConnected())
                        {
                            // Connected, the name goes through Final.set_str_lenth and is
                            // converted to a 10-byte field sent with the tag.
                            d500_4Data.sendCMD_setDeviceName(UtilCover.stringToBytes(Final.set_str_lenth(name), 10), iTag);
                        }
                        else
                        {
                            if (iTag == 0)
                            {
                                d500_4Data.DeviceName = name;
                            }
                          
                            //輸入
                            else if (iTag < 7)
                            {
                                d500_4Data.input_str_Name[iTag-1] = name;
                            }
                            //輸出
                            else
                            {
                                d500_4Data.output_str_Name[iTag -7] = name;
                            }
                            // Message 17 is also posted after a factory reset that clears the
                            // names, so it appears to tell the main GUI to refresh names.
                            CMDSender.sendMsgWithoutData(Final.D500_4GUIClass, MainWindow.MSG_Update, 17);

                        }
                    }
                }
            }

        }

        public void updateName()
        {
            // Each stored name passes through Final.StringRemoveLine and then loses trailing
            // spaces before it is shown.
            In1.Text = Final.StringRemoveLine(d500_4Data.input_str_Name[0]).TrimEnd();
            In2.Text = Final.StringRemoveLine(d500_4Data.input_str_Name[1]).TrimEnd();
            In3.Text = Final.StringRemoveLine(d500_4Data.input_str_Name[2]).TrimEnd();
            In4.Text = Final.StringRemoveLine(d500_4Data.input_str_Name[3]).TrimEnd();
            In5.Text = Final.StringRemoveLine(d500_4Data.input_str_Name[4]).TrimEnd();
            In6.Text = Final.StringRemoveLine(d500_4Data.input_str_Name[5]).TrimEnd();

            Out1.Text = Final.StringRemoveLine(d500_4Data.output_str_Name[0]).TrimEnd();
            Out2.Text = Final.StringRemoveLine(d500_4Data.output_str_Name[1]).TrimEnd();
            Out3.Text = Final.StringRemoveLine(d500_4Data.output_str_Name[2]).TrimEnd();
            Out4.Text = Final.StringRemoveLine(d500_4Data.output_str_Name[3]).TrimEnd();
            Out5.Text = Final.StringRemoveLine(d500_4Data.output_str_Name[4]).TrimEnd();
            Out6.Text = Final.StringRemoveLine(d500_4Data.output_str_Name[5]).TrimEnd();

            device_name.Text = Final.StringRemoveLine(d500_4Data.DeviceName).TrimEnd();

        }

        public void updateOneName(int type)
        {
            // The Tag mapping of textBox_KeyDown: below 1 is the device, 1–6 are In1–In6, and 7–12
            // are Out1–Out6.
            if (type < 1)
            {
                // FindName builds the control name from the tag, so type 9 gives "Out3" and reads
                // output_str_Name[2].
                device_name.Text = Final.StringRemoveLine(d500_4Data.DeviceName).TrimEnd();
            }
            else if (type < 7)
            {
                (FindName("In" + type) as TextBox).Text = Final.StringRemoveLine(d500_4Data.input_str_Name[type-1]).TrimEnd();
            }
            else
            {
                (FindName("Out" + (type-6)) as TextBox).Text = Final.StringRemoveLine(d500_4Data.output_str_Name[type - 7]).TrimEnd();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled and the window only hidden, so the same instance can be shown
            // again with its state and handlers kept.
            this.Hide();
            e.Cancel = true;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            Debug.WriteLine("Window_Activated");
            // Activated can fire before loading finishes; names are reloaded only once the named
            // controls exist.
            if (this.IsLoaded)
            {
                updateName();
            }
        }


        private void ResetDefault_Click(object sender, RoutedEventArgs e)
        {
            var result = CS.MessageBox.CustomMessageBox.ShowYesNo(WPFLocalization.LocalizationManager.ResourceManager.GetString("Devicewillberestoredtodefaultsetting") + " \n"
                +WPFLocalization.LocalizationManager.ResourceManager.GetString("Areyousure"),
                WPFLocalization.LocalizationManager.ResourceManager.GetString("DefaultSetting"), WPFLocalization.LocalizationManager.ResourceManager.GetString("Yes"), WPFLocalization.LocalizationManager.ResourceManager.GetString("No"), MessageBoxImage.Exclamation);

            if (result.ToString() == "Yes")
            {
                // Connected, a recall of the DefaultSetting preset with argument 0 is sent.
                // Offline, Final.FlagPreset resets the local data and message 15 asks the GUI to
                // redraw.
                if (MainWindow.gCilent().isConnected())
                {
                    d500_4Data.sendCMD_recall((int)D500_4Data.presetFlag.DefaultSetting, 0);
                }
                else
                {
                    Final.FlagPreset();
                    CMDSender.sendMsgWithoutData(Final.D500_4GUIClass, MainWindow.MSG_Update, 15);
                }
            }
        }
        /// <summary>
        /// resetFactoryWait is not awaited: the click returns at once, the work runs on a pool thread.
        /// </summary>
        async void startResetFactoryWait()
        {

            resetFactoryWait();

        }
        /// <summary>
        /// wait
        /// </summary>
        /// <returns></returns>
        Task resetFactoryWait()
        {
            return Task.Run(() =>
            {
                // The short delay gives the device time to act on the recall before the name
                // requests start.
                Thread.Sleep(100);


                // Names 0 to 12 are requested one by one, 5 ms apart, with MainWindow.check set
                // before each.
                for (int i = 0; i < 13; i++)
                {
                    MainWindow.check = true;
                    d500_4Data.sendCMD_getDeviceName(i);
                    Thread.Sleep(5);
                }

                // Preset names are requested after the 13 device and channel names.
                d500_4Data.sendCMD_GetPresetName();

                double countdownFrom = 2;
                // Three passes of one second each; every pass shows countdownFrom minus the loop
                // counter on the button.
                for (double i = 0; i < 3; i++)
                {
                    // The button belongs to the UI thread while this code runs on a pool thread,
                    // so every change goes through the Dispatcher.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        ResetFactory.Content = WPFLocalization.LocalizationManager.ResourceManager.GetString("ResetToFactorySetting") + string.Format(":{0}...", countdownFrom - i);
                    });
                    Thread.Sleep(1000);
                    MainWindow.check = true;
                }

                // The flag is cleared only after the countdown, so about three seconds pass
                // between the recall and its release.
                isResetFactory = false;

                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                {
                    ResetFactory.Content = WPFLocalization.LocalizationManager.ResourceManager.GetString("ResetToFactorySetting");
                    // Re-enabling the button here ends the lockout that ResetFactory_Click began.
                    ResetFactory.IsEnabled = true;
                });
            });

        }

        private void ResetFactory_Click(object sender, RoutedEventArgs e)
        {
            var result = CS.MessageBox.CustomMessageBox.ShowYesNo(WPFLocalization.LocalizationManager.ResourceManager.GetString("Devicewillberestoredtofactorysetting") + " \n" 
                + WPFLocalization.LocalizationManager.ResourceManager.GetString("Areyousure"),
                WPFLocalization.LocalizationManager.ResourceManager.GetString("FactorySetting"), WPFLocalization.LocalizationManager.ResourceManager.GetString("Yes"), WPFLocalization.LocalizationManager.ResourceManager.GetString("No"), MessageBoxImage.Exclamation);

            if (result.ToString() == "Yes")
            {
                if (MainWindow.gCilent().isConnected())
                {
                    // The button stays disabled and the flag set until resetFactoryWait finishes the
                    // countdown.
                    ResetFactory.IsEnabled = false;
                    isResetFactory = true;
                    d500_4Data.sendCMD_recall((int)D500_4Data.presetFlag.FactorySetting, 0);
                     
                    // The call returns at once, and the click handler ends while the wait goes on.
                    startResetFactoryWait();
                }
                else
                {
                    // Offline, a factory reset also clears the names with flagName, so both the
                    // preset redraw (15) and the name redraw (17) are posted.
                    Final.FlagPreset();

                    d500_4Data.flagName();
                    CMDSender.sendMsgWithoutData(Final.D500_4GUIClass, MainWindow.MSG_Update, 15);
                    CMDSender.sendMsgWithoutData(Final.D500_4GUIClass, MainWindow.MSG_Update, 17);
                }

            }
        }

        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The IsLoaded check skips selection events raised while the window is still being
            // built.
            if (languageCombobox.IsLoaded)
            {
                // Each ComboBoxItem's Tag holds a culture name, which becomes the new UI culture.
                string chosedLang = ((ComboBoxItem)languageCombobox.Items[languageCombobox.SelectedIndex]).Tag.ToString();
                LocalizationManager.UICulture = new CultureInfo(chosedLang);
                // MainWindow restores the saved language at the next start.
                try
                {
                    // A failed registry write is ignored; the language still changes for this
                    // session.
                    new RegistData.RegistDataTool().WTRegedit("language", chosedLang);
                }
                catch (Exception) { }
                // The priority gain text is set from code, including the localized "Mute", so it
                // must be rebuilt after the culture changes.
                updatePriorityGain();
            }
        }
    }
}
