/*
 * Manages the device's 16 preset slots, preset files, and copying channel settings. The radio
 * button tagged 0 selects device-slot mode, where Save renames the selected slot and Delete and
 * Recall are shown. The other radio button shows Load, and Save then writes the current preset
 * package to an .MCSP file. Every action first updates the shared `D500_4Data.d500_4Data` and,
 * only when the client is connected, sends the matching command. Closing the window only hides it.
 */
using WPFLocalization;
using D500._4.Commom;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using CommLibrary;

namespace D500._4
{
    /// <summary>
    /// SaveLoadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SaveLoadWindow : Window
    {
        /// <summary>
        /// Overlay message box; Window_Loaded adds it to the grid spanning two rows, z-index 99
        /// keeps it above the other controls, and it stays hidden until a recall shows it.
        /// </summary>
        public CsMessageBox saveloadMessagebox = new CsMessageBox();
        /// <summary>
        /// Static, so every instance shares one save dialog and one open dialog; InitialDirectory
        /// is reset to the application folder before each use.
        /// </summary>
        private static Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog();
        private static Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();

        public SaveLoadWindow()
        {
            InitializeComponent();
            // The list is filled before SelectedIndex is set to 0, so that index exists.
            refreshPresetListBox();
            itemRadio_0.Checked += ItemRadio_Checked;
            itemRadio_1.Checked += ItemRadio_Checked;
            pLstBox.SelectedIndex = 0;
            Panel.SetZIndex(saveloadMessagebox, 99);
            saveloadMessagebox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Tag 0 shows Delete and Recall and hides Load; any other Tag does the reverse.
        /// </summary>
        private void ItemRadio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            if (Convert.ToInt16(rdBtn.Tag) == 0)
            {
                loadBtn.Visibility = Visibility.Hidden;
                deleteBtn.Visibility = Visibility.Visible;
                recallBtn.Visibility = Visibility.Visible;
            }
            else
            {
                loadBtn.Visibility = Visibility.Visible;
                deleteBtn.Visibility = Visibility.Hidden;
                recallBtn.Visibility = Visibility.Hidden;
            }
        }

        private void pLstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lstbox = sender as ListBox;
            int presetID = lstbox.SelectedIndex;
            // Shows the 1-based position, e.g. index 0 shows "1.".
            edCpyPreStatus.Text = LocalizationManager.ResourceManager.GetString("Youhaveselectedpositionindex") + string.Format("{0}.", presetID + 1);
        }

        /// <summary>
        /// Same status text as the selection handler, for callers without a selection event, such
        /// as Window_Activated.
        /// </summary>
        public void UpdateSelectionChanged()
        {
            int presetID = pLstBox.SelectedIndex;
            System.Diagnostics.Debug.WriteLine("listbox select index is : {0}", presetID);
            edCpyPreStatus.Text = LocalizationManager.ResourceManager.GetString("Youhaveselectedpositionindex") + string.Format("{0}.", presetID + 1);
        }
        /// <summary>
        /// 刷新列表并设置选定的项
        /// </summary>
        public void refreshPresetListBox()
        {
            // Keeps the current selection, or 0 when nothing is selected (-1), rebuilds the 16
            // slot names, then restores that index.
            int slIndex = pLstBox.SelectedIndex < 0 ? 0 : pLstBox.SelectedIndex;
            pLstBox.Items.Clear();
            string presetName = "";
            for (int i = 0; i < 16; i++)
            {
                presetName = Final.StringRemoveLine(D500_4Data.d500_4Data.nameOfPresetIndex(i));
                pLstBox.Items.Add(presetName);
            }
            pLstBox.SelectedIndex = slIndex;
        }

        public static CommLibrary.Cilent gCilent()
        {
            if (MainWindow.acilentType == CommLibrary.Device_AccesType.Device_Com)
            {
                return CommLibrary.ComCilent.comCilent;
            }
            else
            {
                return CommLibrary.NetCilent.netCilent;
            }
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {

            // In device mode the typed name is stored for the selected slot and, if connected,
            // submitted along with a name-change notice; a cancelled dialog changes nothing.
            if (itemRadio_0.IsChecked == true)
            {
                CNewDeveName cNewName = new CNewDeveName();
                Nullable<bool> DialogResult = cNewName.ShowDialog();
                if (DialogResult.HasValue && DialogResult.Value)
                {
                    string input = Final.set_str_lenth(cNewName.edInput.Text);
                    int id = pLstBox.SelectedIndex;
                    D500_4Data.d500_4Data.setPresetName(id, input);
                    if (MainWindow.gCilent().isConnected())
                    {
                        D500_4Data.d500_4Data.sendCMD_submitPresetName(id);
                        CMDSender.sendMSG_note_ChangeDevName(12, 1);
                    }


                }
            }
            else
            {
                saveDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
                saveDlg.Filter = "MatrixPresets File|*.MCSP";
                saveDlg.OverwritePrompt = true;
                Nullable<bool> DialogResult = saveDlg.ShowDialog();
                if (DialogResult == true)
                {
                    string filename = saveDlg.FileName;
                    byte[] data = D500_4Data.d500_4Data.getPackageOfPreset();
                    // writeBinaryToFile reports success as a bool, which picks the localized
                    // "Sucessful" or "Fail" status.
                    if (CommLibrary.IOBinaryOperation.writeBinaryToFile(filename, data))
                    {
                        edCpyPreStatus.Text = WPFLocalization.LocalizationManager.ResourceManager.GetString("Sucessful");
                    }
                    else
                    {
                        edCpyPreStatus.Text = WPFLocalization.LocalizationManager.ResourceManager.GetString("Fail");
                    }
                }
            }
        }

        private void loadBtn_Click(object sender, RoutedEventArgs e)
        {
            openDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            openDlg.CheckFileExists = true;
            Nullable<bool> DialogResult = openDlg.ShowDialog();
            if (DialogResult == true)
            {
                string filename = openDlg.FileName;
                int len = (int)CommLibrary.IOBinaryOperation.fileLength(filename);
                // Only a file of exactly 297 bytes is accepted; any other length shows the
                // localized "damaged" message and nothing is loaded.
                if (len == 297)
                {
                    // Load is disabled for 3 s: a background task sleeps, then re-enables it
                    // through the Dispatcher because the button belongs to the UI thread. Reading
                    // and parsing run on the UI thread straight away.
                    loadBtn.IsEnabled = false;
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(3000);
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        loadBtn.IsEnabled = true;
                            });
                        });
                    byte[] data = CommLibrary.IOBinaryOperation.readBinaryFile(filename, len);
                    // The data model is updated first; when connected, sendCMD_load then pushes it
                    // to the device, and offline nothing more is sent.
                    D500_4Data.d500_4Data.iRead_Preset(data, true);
                    if (gCilent().isConnected())
                    {
                        D500_4Data.d500_4Data.sendCMD_load();
                    }
                    else
                    {
                    }
                }
                else
                {
                    CS.MessageBox.CustomMessageBox.Show(WPFLocalization.LocalizationManager.ResourceManager.GetString("damaged"));
                }
            }
        }
        private void deleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog result is compared by its string form "Yes".
            if (CS.MessageBox.CustomMessageBox.ShowYesNo(WPFLocalization.LocalizationManager.ResourceManager.GetString("Presetwillbedeleted") + " \n" + WPFLocalization.LocalizationManager.ResourceManager.GetString("Areyousure"),
                WPFLocalization.LocalizationManager.ResourceManager.GetString("Preset"), WPFLocalization.LocalizationManager.ResourceManager.GetString("Yes"),
                WPFLocalization.LocalizationManager.ResourceManager.GetString("No"), MessageBoxImage.Exclamation).ToString() == "Yes")
            {
                // The name is reset locally at the selected index, while the command uses that
                // index plus 16, e.g. selection 2 resets slot 2 locally and submits id 18.
                int id = pLstBox.SelectedIndex + 16;
                D500_4Data.d500_4Data.setPresetName(pLstBox.SelectedIndex, Final.Empty_Presets);
                if (MainWindow.gCilent().isConnected())
                {
                    D500_4Data.d500_4Data.sendCMD_submitPresetName(id);
                }
            }
        }
        /// <summary>
        /// Toggles the switcher and sets all four channel checkboxes to its new state.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            Lib.Controls.CSwitcher swt = sender as Lib.Controls.CSwitcher;
            if (swt.IsSelected)
            {
                selectAllCH(false);
                swt.IsSelected = false;
            }
            else
            {
                selectAllCH(true);
                swt.IsSelected = true;
            }
        }

        private void selectAllCH(bool isSelect)
        {
            CH01.IsChecked = isSelect;
            CH02.IsChecked = isSelect;
            CH03.IsChecked = isSelect;
            CH04.IsChecked = isSelect;
        }

        /// <summary>
        /// After confirmation, each checked CH0x passes channel i and the current channel to
        /// Final.CopyPreset and copies the current channel's output gain into channel i. If the
        /// current channel is checked it is copied onto itself. Only one load command is sent,
        /// after all the copies.
        /// </summary>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            if (CS.MessageBox.CustomMessageBox.ShowYesNo(WPFLocalization.LocalizationManager.ResourceManager.GetString("Areyousuretocopy"),
                WPFLocalization.LocalizationManager.ResourceManager.GetString("Warning"), WPFLocalization.LocalizationManager.ResourceManager.GetString("Yes"),
                WPFLocalization.LocalizationManager.ResourceManager.GetString("No"), MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Relies on XAML names CH01 to CH04 existing.
                    CheckBox ch = FindName($"CH0{i + 1}") as CheckBox;
                    if (ch.IsChecked == true)
                    {
                        Final.CopyPreset(D500_4Data.d500_4Data.m_ChanelEdit[i], D500_4Data.d500_4Data.m_ChanelEdit[MainWindow.currentchindex]);
                        D500_4Data.d500_4Data.CHOutPutGain[i] = D500_4Data.d500_4Data.CHOutPutGain[MainWindow.currentchindex];
                    }
                }
                if (gCilent().isConnected())
                {
                    D500_4Data.d500_4Data.sendCMD_load();
                }
            }
        }

        /// <summary>
        /// Cancelling the close keeps this instance for the next time it is shown.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Shows the current channel 1-based with two digits, e.g. index 0 shows "OutPut 01".
            edCopfrom.Text = $"OutPut {(MainWindow.currentchindex + 1).ToString("00")}";
            UpdateSelectionChanged();
        }

        private void recallBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CS.MessageBox.CustomMessageBox.ShowYesNo(WPFLocalization.LocalizationManager.ResourceManager.GetString("Presetwillberecall") + " \n" + WPFLocalization.LocalizationManager.ResourceManager.GetString("Areyousure"),
                WPFLocalization.LocalizationManager.ResourceManager.GetString("Preset"), WPFLocalization.LocalizationManager.ResourceManager.GetString("Yes"),
                WPFLocalization.LocalizationManager.ResourceManager.GetString("No"), MessageBoxImage.Exclamation).ToString() == "Yes")
            {
                // The flag is set on confirmation even when no client is connected; the recall
                // command and the message are only sent when it is.
                Final.isRecallClicked = true;
                int PresetId = pLstBox.SelectedIndex;
                if (MainWindow.gCilent().isConnected())
                {
                    D500_4Data.d500_4Data.sendCMD_recall(3, PresetId);
                    saveloadMessagebox.ShowMessageWithTime(LocalizationManager.ResourceManager.GetString("Recall"), 3);
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Grid.SetRowSpan(saveloadMessagebox, 2);
            saveloadMessagebox.addToParent(saveLoadGrid.Children);
        }
    }
}
