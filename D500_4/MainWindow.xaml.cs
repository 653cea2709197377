/*
 * Channel edits follow one pattern: the handler writes the open channel's values into d500_4Data,
 * and then either sends the command to the device when gCilent() is connected, or redraws the
 * panel at once from the model when it is not. When connected, the handler does not redraw; the
 * redraw happens in readFrame once a frame comes back. currentchindex is the shared state that
 * ties the panel, the handlers and the redraw to one channel. The constructor makes the models
 * before the child windows, the message receivers and the link events, so an incoming frame always
 * finds them. The child windows are made once and only shown or hidden later; dspReadForm exists
 * only while its dialog is open.
 */
using CommLibrary;
using D500._4.RegistData;
using Lib.Controls;
using MatrixUpdate;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WPFLocalization;
using static D500._4.D500_4Data;

namespace D500._4
{
    /// <summary>
    /// The start: the link to the device, the channel panel, and the buttons that open every other window.
    /// Frames from the device reach this window through a MessageReceiver (UI thread), go through
    /// D500_4Data.iRead_frame and redraw the views of their command.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Message that carries one whole device frame to this window.
        /// </summary>
        public const int MSG_Frame = 1280;
        /// <summary>
        /// In WindowMsg_WndProc, preWph picks the redraw: 1 redraws the channel panel, 15 redraws
        /// all windows, 17 redraws the names, and any other value does nothing.
        /// </summary>
        public const int MSG_Update = 1281;
        /// <summary>
        /// This message arrives on the second receiver, under the preset-name class, and only
        /// refreshes the preset list.
        /// </summary>
        public const int MSG_PresetName = 1282;

        public static bool check = false;
        /// <summary>
        /// Set on every connect attempt, even one that fails; updateLink uses it to show COM or IP.
        /// </summary>
        public static Device_AccesType acilentType = Device_AccesType.Device_Com;
        /// <summary>
        /// Taken from the Tag of the checked channel radio button; every channel handler edits and
        /// sends for this index, and readFrame compares frame[11] with it.
        /// </summary>
        public static int currentchindex = 0;

        private MessageReceiver m_MsgRecver;
        /// <summary>
        /// Listens under Final.CGNewDevNameGUIClass, so preset-name messages are kept apart from
        /// the frames sent to the main class.
        /// </summary>
        private MessageReceiver m_NameRecver;
        private DrawerFFT drawer;
        private DispatcherTimer meterTimer = new DispatcherTimer();
        /// <summary>
        /// Counts only the ticks that run while connected, so the ack goes out on the 5th, 10th,
        /// 15th and later ticks. At 200 ms per tick, that is once a second.
        /// </summary>
        private int meterTicks = 0;

        /// <summary>
        /// Made once in the constructor and reused by Show/Activate, so readFrame can update them
        /// even while they are hidden.
        /// </summary>
        private SystemWindow systemWindow;
        private RoutingWindow routingWindow;
        private EffectWindow effectWindow;
        private SaveLoadWindow saveLoadWindow;
        /// <summary>
        /// Non-null only while its modal dialog is open (see readDspBtn_Click), which is why
        /// updateLink and readFrame check it.
        /// </summary>
        private DSPReadForm dspReadForm;

        public MainWindow()
        {
            InitializeComponent();
            LocalizationManager.ResourceManager = Properties.Resources.ResourceManager;
            string lang = null;
            // If the registry read throws or finds nothing, lang stays null and the current UI
            // culture is kept.
            try
            {
                lang = new RegistDataTool().GetRegistData("language");
            }
            catch (Exception) { }
            if (lang != null)
                LocalizationManager.UICulture = new CultureInfo(lang);

            // The singletons are made before the receivers and link events are hooked, because
            // readFrame uses d500_4Data and XCoreData.coreData.
            D500_4Data.shareData();
            XCoreData.shareData();
            systemWindow = new SystemWindow();
            // Index 1 is used only for "zh-TW"; any other language, including null, selects 0.
            systemWindow.languageCombobox.SelectedIndex = lang == "zh-TW" ? 1 : 0;
            routingWindow = new RoutingWindow();
            effectWindow = new EffectWindow();
            saveLoadWindow = new SaveLoadWindow();

            m_MsgRecver = new MessageReceiver(Final.D500_4GUIClass, "D500_4 Main Window");
            m_MsgRecver.WndProc += WindowMsg_WndProc;
            m_NameRecver = new MessageReceiver(Final.CGNewDevNameGUIClass, "D500_4 Preset Names");
            m_NameRecver.WndProc += NameMsg_WndProc;
            // Both links share one handler; connectBtn_Click closes both before opening one.
            ComCilent.comCilent.onFrameReceived += cilent_onFrameReceived;
            NetCilent.netCilent.onFrameReceived += cilent_onFrameReceived;

            drawer = new DrawerFFT(FFTConstaint.CEQ_MAX, fftDrawer);
            eqCtl.onEQControlChangedEvent += eqCtl_onEQControlChangedEvent;
            delayCtl.edmS.MaxValue = delayCtl.DelayMax;
            delayCtl.onDelayControlValueChangedEvent += delayCtl_onDelayControlValueChangedEvent;
            outGainSp.onSpinValueClickChangeEvent += outGainSp_onSpinValueClickChangeEvent;
            // The four limiter spinners share one handler, which tells them apart by the itg
            // argument (0 threshold, 1 ratio, 2 attack, 3 release).
            thresholdSp.onSpinValueClickChangeEvent += limiter_onSpinValueClickChangeEvent;
            ratioSp.onSpinValueClickChangeEvent += limiter_onSpinValueClickChangeEvent;
            attackSp.onSpinValueClickChangeEvent += limiter_onSpinValueClickChangeEvent;
            releaseSp.onSpinValueClickChangeEvent += limiter_onSpinValueClickChangeEvent;

            // While connected: meters five times a second, the ack once a second.
            meterTimer.Interval = TimeSpan.FromMilliseconds(200);
            meterTimer.Tick += meterTimer_Tick;
            meterTimer.Start();
            // The first redraw waits for Loaded, and the other refreshChannel callers check
            // IsLoaded. A channel radio button checked from XAML can raise channel_Checked during
            // InitializeComponent, before drawer and the models exist.
            Loaded += (s, e) => refreshChannel();
        }

        /// <summary>
        /// isConnected() on this link decides, in every handler, between sending to the device and
        /// editing the model offline.
        /// </summary>
        public static Cilent gCilent()
        {
            return SaveLoadWindow.gCilent();
        }

        #region 連線
        private void connectBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both links are closed first, so at most one is open. updateLink runs even on
            // failure, so the label then shows Offline.
            disconnect();
            bool ok;
            if (comRadio.IsChecked == true)
            {
                acilentType = Device_AccesType.Device_Com;
                MatrixUpdate.CMDSender.accestype = 1;
                ok = ComCilent.comCilent.open(comPortTB.Text.Trim());
            }
            else
            {
                acilentType = Device_AccesType.Device_Net;
                MatrixUpdate.CMDSender.accestype = 0;
                // The IP is stored in the model before the port is parsed, so it is kept even if
                // the connect fails.
                d500_4Data.CDeviceIP = ipTB.Text.Trim();
                int port;
                // If the port text is not an integer, no connection is tried and ok is false.
                ok = int.TryParse(portTB.Text.Trim(), out port) && NetCilent.netCilent.connect(d500_4Data.CDeviceIP, port);
            }
            updateLink();
            if (!ok)
            {
                mainMessagebox.ShowMessage(LocalizationManager.ResourceManager.GetString("Socketfailure"), 2);
                return;
            }
            // Names, preset names and the device's identity are asked once the link is up.
            for (int i = 0; i < 13; i++)
            {
                d500_4Data.sendCMD_getDeviceName(i);
            }
            d500_4Data.sendCMD_GetPresetName();
            MatrixUpdate.CMDSender.sendCMD_DeviceInfo();
        }

        private void disconnectBtn_Click(object sender, RoutedEventArgs e)
        {
            disconnect();
            updateLink();
        }

        private void disconnect()
        {
            ComCilent.comCilent.close();
            NetCilent.netCilent.disconnect();
        }

        private void updateLink()
        {
            bool connected = gCilent().isConnected();
            linkLb.Content = connected ? (acilentType == Device_AccesType.Device_Com ? "COM" : "IP") : "Offline";
            // The Read-DSP form's LED follows the link only while that form is open.
            if (dspReadForm != null)
                dspReadForm.updateLed(connected);
        }

        private void meterTimer_Tick(object sender, EventArgs e)
        {
            // The timer keeps ticking while offline but sends nothing and does not advance
            // meterTicks.
            if (!gCilent().isConnected())
                return;
            d500_4Data.sendCMD_meter();
            if (++meterTicks % 5 == 0)
                d500_4Data.sendCMD_ack();
        }
        #endregion

        #region 接收
        /// <summary>
        /// Reading thread of the link: the frame goes on to the UI thread by window message.
        /// </summary>
        private void cilent_onFrameReceived(Cilent sender, byte[] frame)
        {
            // This runs on the link's reading thread, so it touches no controls. The frame is
            // copied to the main window's class by message, with the big-endian command from bytes
            // 9-10 as the extra value (for example, 0x00 0x0B gives 11).
            CMDSender.sendMsgWithData(Final.D500_4GUIClass, MSG_Frame, frame, frame[9] << 8 | frame[10]);
        }

        private void WindowMsg_WndProc(object sender, MessageEventArgs e)
        {
            // Both messages carry a COPYDATASTRUCT in lParam. For a frame, hData is an unmanaged
            // pointer, so its dLength bytes are copied into a managed array before parsing.
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
            if (e.Message == MSG_Frame)
            {
                byte[] frame = new byte[cds.dLength];
                Marshal.Copy(cds.hData, frame, 0, cds.dLength);
                readFrame(frame);
            }
            else if (e.Message == MSG_Update)
            {
                switch (cds.preWph)
                {
                    case 1:
                        refreshChannel();
                        break;
                    case 15:
                        refreshAll();
                        break;
                    case 17:
                        refreshNames();
                        break;
                }
            }
        }

        private void NameMsg_WndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == MSG_PresetName)
                saveLoadWindow.refreshPresetListBox();
        }

        private void readFrame(byte[] frame)
        {
            int cmd = frame[9] << 8 | frame[10];
            // DSP-code and device-info frames are handled on their own and return early, so they
            // never reach d500_4Data.iRead_frame or the redraw switch.
            if (cmd == FinalConst.CMD_Read_DSPCode)
            {
                XCoreData.coreData.iRead_DSPCode(frame);
                return;
            }
            if (cmd == FinalConst.TYPE_GET_DEVICEINFO)
            {
                CDeviceInfo info = new CDeviceInfo(frame);
                XCoreData.coreData.APP_ID = info.AppID;
                XCoreData.coreData.Device_ID = info.DeviceID;
                if (dspReadForm != null)
                    dspReadForm.updateDeviceInfo(info);
                return;
            }
            // The model is updated before the switch, so each redraw below reads the values this
            // frame just brought.
            d500_4Data.iRead_frame(frame);
            switch (cmd)
            {
                case 1:
                    routingWindow.updateLine();
                    effectWindow.updateGain();
                    break;
                case 2:
                    // Values 0-9 in frame[11] redraw only that routing gain (3 gives
                    // updateGain(3)); 10 or more (12 gives 12/10 = 1) redraw the whole channel
                    // panel instead.
                    if (frame[11] / 10 == 0)
                        routingWindow.updateGain(frame[11] % 10);
                    else
                        refreshChannel();
                    break;
                case 6:
                case 8:
                    refreshChannel();
                    // eq_index is left on the band the reply changed.
                    if (frame[11] == currentchindex)
                        drawer.drawOneEQ(currentchindex, d500_4Data.eq_index);
                    break;
                case 3:
                case 4:
                case 5:
                case 7:
                case 9:
                case 22:
                    refreshChannel();
                    break;
                case 11:
                    refreshMeters();
                    break;
                case 13:
                    systemWindow.updatePriorityGain();
                    break;
                case 15:
                    refreshAll();
                    // The flag is cleared after marking success, so a later command-15 frame does
                    // not report a recall again.
                    if (Final.isRecallClicked)
                    {
                        saveLoadWindow.saveloadMessagebox.recallsuccess = true;
                        Final.isRecallClicked = false;
                    }
                    break;
                case 17:
                case 18:
                    // frame[11] selects which name entry is redrawn; the device label is rebuilt
                    // with NUL, CR and LF removed and trailing spaces trimmed.
                    systemWindow.updateOneName(frame[11]);
                    devLabel.Content = Final.StringRemoveLine(d500_4Data.DeviceName).TrimEnd();
                    break;
                case 20:
                case 21:
                    saveLoadWindow.refreshPresetListBox();
                    break;
                // 0x17 is 23, which is distinct from the decimal cases above.
                case 0x17:
                    systemWindow.updatePriority();
                    break;
            }
        }
        #endregion

        #region 畫面
        private void refreshAll()
        {
            refreshChannel();
            routingWindow.updateLine();
            // Routing gains 0 to 5 are redrawn, as in routingBtn_Click.
            for (int i = 0; i < 6; i++)
                routingWindow.updateGain(i);
            effectWindow.updateGain();
            systemWindow.updatePriority();
            systemWindow.updatePriorityGain();
            saveLoadWindow.refreshPresetListBox();
        }

        private void refreshNames()
        {
            systemWindow.updateName();
            devLabel.Content = Final.StringRemoveLine(d500_4Data.DeviceName).TrimEnd();
        }

        private void refreshMeters()
        {
            meter0.Value = d500_4Data.meters[0];
            meter1.Value = d500_4Data.meters[1];
            meter2.Value = d500_4Data.meters[2];
            meter3.Value = d500_4Data.meters[3];
        }

        /// <summary>
        /// Shows the open channel's values from the model.
        /// </summary>
        public void refreshChannel()
        {
            // This reads only from the model and writes only to controls; it sends nothing, so any
            // handler can call it after an offline edit.
            int ch = currentchindex;
            CHEdit edit = d500_4Data.m_ChanelEdit[ch];
            muteCk.IsChecked = edit.chMute != 0;
            invertCk.IsChecked = edit.invert != 0;
            outGainSp.Value = d500_4Data.CHOutPutGain[ch];
            // An output gain of 0 shows the localized "Mute" text. Any other value is used as an
            // index into d500_4Data.gain and shown with one decimal and "dB".
            outGainSp.valueTxt = d500_4Data.CHOutPutGain[ch] == 0 ? LocalizationManager.ResourceManager.GetString("Mute")
                : d500_4Data.gain[d500_4Data.CHOutPutGain[ch]].ToString("0.0") + "dB";

            // The EQ panel receives the channel's own array, not a copy, which is why
            // eqCtl_onEQControlChangedEvent finds the model already changed.
            eqCtl.m_eqEdit = edit.m_eqEdit;
            eqCtl.mEntireByPass = edit.eqAll_bypas;
            eqCtl.refreshControl();
            drawer.drawEQ(ch);

            delayCtl.delayPosvalue = edit.delayTime;
            delayCtl.edmS.Value = edit.delayTime;
            delayCtl.updateDelayPosValue();

            setSpinner(thresholdSp, edit.dynLimitData.limit_threshold);
            setSpinner(ratioSp, edit.dynLimitData.limit_ratio);
            setSpinner(attackSp, edit.dynLimitData.limit_attack);
            setSpinner(releaseSp, edit.dynLimitData.limit_release);
            limitBypassCk.IsChecked = edit.dynLimitData.limit_bypas != 0;
            sirenCk.IsChecked = d500_4Data.Siren != 0;
        }

        private static void setSpinner(SpinnerControl sp, int value)
        {
            sp.Value = value;
            // The text is the raw number, with no unit.
            sp.valueTxt = value.ToString();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            if (IsLoaded)
                refreshChannel();
        }
        #endregion

        #region 通道
        private void channel_Checked(object sender, RoutedEventArgs e)
        {
            // Tag is converted to an int, so each channel button's Tag must hold a number.
            currentchindex = Convert.ToInt32(((RadioButton)sender).Tag);
            if (IsLoaded)
                refreshChannel();
        }

        private void muteCk_Click(object sender, RoutedEventArgs e)
        {
            bool mute = muteCk.IsChecked == true;
            // Unlike invert, a connected mute does not touch the model here; the bool goes to
            // sendCMD_mute, and chMute is written only when offline.
            if (gCilent().isConnected())
                d500_4Data.sendCMD_mute(currentchindex, mute);
            else
            {
                d500_4Data.m_ChanelEdit[currentchindex].chMute = (byte)(mute ? 1 : 0);
                refreshChannel();
            }
        }

        private void invertCk_Click(object sender, RoutedEventArgs e)
        {
            // The model is written first in both cases, so the send below and the offline redraw
            // both read the new value.
            d500_4Data.m_ChanelEdit[currentchindex].invert = (byte)(invertCk.IsChecked == true ? 1 : 0);
            if (gCilent().isConnected())
                d500_4Data.sendCMD_invert(currentchindex);
            else
                refreshChannel();
        }

        private void outGainSp_onSpinValueClickChangeEvent(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            d500_4Data.CHOutPutGain[currentchindex] = cvalue;
            if (gCilent().isConnected())
                d500_4Data.sendCMD_gain(currentchindex, InOutType.Out);
            else
                refreshChannel();
        }

        /// <summary>
        /// 0-7 an EQ band, 8/9 a crossover, 10 flat, 11 bypass-all. The EQ panel edits the
        /// channel's own array, so the model already holds the change.
        /// </summary>
        private void eqCtl_onEQControlChangedEvent(object sender, int eqindex)
        {
            int ch = currentchindex;
            bool connected = gCilent().isConnected();
            // For example, eqindex 3 goes to sendCMD_eq, 9 goes to sendCMD_hlp, 10 clears the
            // bypass-all flag and sends flat, and 11 copies the panel's bypass-all flag.
            if (eqindex < 8)
            {
                if (connected)
                    d500_4Data.sendCMD_eq(ch, eqindex);
            }
            else if (eqindex < 10)
            {
                if (connected)
                    d500_4Data.sendCMD_hlp(ch, eqindex);
            }
            else if (eqindex == 10)
            {
                d500_4Data.m_ChanelEdit[ch].eqAll_bypas = 0;
                if (connected)
                    d500_4Data.sendCMD_eqFlat(ch, 0);
            }
            else
            {
                d500_4Data.m_ChanelEdit[ch].eqAll_bypas = eqCtl.mEntireByPass;
                if (connected)
                    d500_4Data.sendCMD_eqBypass(ch);
            }
            // Index 10 always redraws, even when connected, because flat clears eqAll_bypas here;
            // offline, any index redraws.
            if (!connected || eqindex == 10)
                refreshChannel();
            // Offline band and crossover changes also redraw their own curve; indices 10 and 11
            // rely on drawEQ inside refreshChannel.
            if (!connected && eqindex < 10)
                drawer.drawOneEQ(ch, eqindex);
        }

        private void delayCtl_onDelayControlValueChangedEvent(object sender)
        {
            d500_4Data.m_ChanelEdit[currentchindex].delayTime = delayCtl.delayPosvalue;
            if (gCilent().isConnected())
                d500_4Data.sendCMD_delay(currentchindex);
            else
                refreshChannel();
        }

        private void limiter_onSpinValueClickChangeEvent(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            DynLimitData limit = d500_4Data.m_ChanelEdit[currentchindex].dynLimitData;
            // Threshold and ratio are cast to byte, so in the default unchecked context a value
            // over 255 wraps (300 gives 44). An itg outside 0-3 changes nothing but still sends or
            // redraws.
            switch (itg)
            {
                case 0: limit.limit_threshold = (byte)cvalue; break;
                case 1: limit.limit_ratio = (byte)cvalue; break;
                case 2: limit.limit_attack = cvalue; break;
                case 3: limit.limit_release = cvalue; break;
            }
            sendLimiter();
        }

        private void limitBypassCk_Click(object sender, RoutedEventArgs e)
        {
            d500_4Data.m_ChanelEdit[currentchindex].dynLimitData.limit_bypas = (byte)(limitBypassCk.IsChecked == true ? 1 : 0);
            sendLimiter();
        }

        private void sendLimiter()
        {
            if (gCilent().isConnected())
                d500_4Data.sendCMD_limiter(currentchindex);
            else
                refreshChannel();
        }

        /// <summary>
        /// Chime is type 1 and siren type 0; only the siren has a place in the model.
        /// </summary>
        private void chimeSiren_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ck = sender as CheckBox;
            int type = Convert.ToInt32(ck.Tag);
            // Tag must hold the type as a number; when offline, the chime changes nothing and the
            // panel is not redrawn.
            int isOpen = ck.IsChecked == true ? 1 : 0;
            if (gCilent().isConnected())
                d500_4Data.sendCMD_Chine_OR_Siren(type, isOpen);
            else if (type == 0)
            {
                d500_4Data.Siren = isOpen;
                refreshChannel();
            }
        }
        #endregion

        #region 名稱
        private void device_name_Click(object sender, RoutedEventArgs e)
        {
            devLabel.IsEnabled = false;
            device_name.IsEnabled = false;
            // The dialog is modal, so this handler returns only after it closes.
            new SetDeviceName(this) { Owner = this }.ShowDialog();
        }

        public void setDevicName(string name)
        {
            if (gCilent().isConnected())
            {
                // The name is padded or cut to 10 characters ("Lobby" becomes "Lobby" plus five
                // spaces) and sent as 10 bytes for index 0. The model's DeviceName is changed only
                // on the offline path.
                d500_4Data.sendCMD_setDeviceName(UtilCover.stringToBytes(Final.set_str_lenth(name), 10), 0);
            }
            else
            {
                d500_4Data.DeviceName = name;
                refreshNames();
            }
        }
        #endregion

        #region 視窗
        private void routingBtn_Click(object sender, RoutedEventArgs e)
        {
            // Every routing gain is redrawn from the model before the window is shown.
            for (int i = 0; i < 6; i++)
                routingWindow.updateGain(i);
            routingWindow.Show();
            routingWindow.Activate();
        }

        private void effectBtn_Click(object sender, RoutedEventArgs e)
        {
            effectWindow.updateGain();
            effectWindow.Show();
            effectWindow.Activate();
        }

        private void saveLoadBtn_Click(object sender, RoutedEventArgs e)
        {
            saveLoadWindow.refreshPresetListBox();
            saveLoadWindow.Show();
            saveLoadWindow.Activate();
        }

        private void systemBtn_Click(object sender, RoutedEventArgs e)
        {
            systemWindow.updatePriority();
            systemWindow.updatePriorityGain();
            systemWindow.Show();
            systemWindow.Activate();
            systemWindow.updateName();
        }

        private void readDspBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new form is made each time so updateLink can light its LED. The device info is
            // asked before ShowDialog blocks, and the field is set back to null afterwards, so
            // later frames no longer touch a closed form.
            dspReadForm = new DSPReadForm { Owner = this };
            updateLink();
            if (gCilent().isConnected())
                MatrixUpdate.CMDSender.sendCMD_DeviceInfo();
            dspReadForm.ShowDialog();
            dspReadForm = null;
        }

        private void presetsBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new non-modal presets window is made on each click.
            new _500._4.presetsWindow { Owner = this }.Show();
        }

        private void debugBtn_Click(object sender, RoutedEventArgs e)
        {
            new DebugWindow1xaml { Owner = this }.Show();
        }

        private void aboutBtn_Click(object sender, RoutedEventArgs e)
        {
            new AboutWindow { Owner = this }.ShowDialog();
        }

        private void exitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The timer stops first so no meter or ack command is sent while the links close.
            // Shutdown then ends the application, even though the hidden child windows made in the
            // constructor still exist.
            meterTimer.Stop();
            disconnect();
            Application.Current.Shutdown();
        }
        #endregion
    }
}
