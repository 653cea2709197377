/*
 * Window that requests the DSP code from the device, follows the read through window messages and
 * offers to save the result as a .bin file. The read button checks the socket connection, calls
 * XCoreData.coreData.cxhDSP_readData, sends the read command through CMDSender and then disables
 * itself. Progress arrives as USER_MSG_DSP_FirmwareRead messages whose COPYDATASTRUCT carries a
 * sub code and an index. The finish code fills the bar and opens the save prompt, and that prompt
 * re-enables the button.
 */
using CommLibrary;

using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace MatrixUpdate
{

    public partial class DSPReadForm : Window
    {
        /// <summary>
        /// Static, so every instance of this form shares one receiver; each form adds its handler
        /// when built and removes it when closing.
        /// </summary>
        private static MessageReceiver m_MsgRecver = new MessageReceiver(FinalConst.DspReadFormClass, "ReadDsp from Device Form");
        /// <summary>
        /// Kept as a field, so the last chosen file name carries over between saves from the same
        /// form.
        /// </summary>
        private Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog();
        public DSPReadForm()
        {
            InitializeComponent();
            XCoreData.shareData();
           
            // Removed again in Window_Closing, so only the open form handles the messages.
            m_MsgRecver.WndProc += new System.EventHandler<CommLibrary.MessageEventArgs>(WindowMsg_recevierWndProc);
        }
        void WindowMsg_recevierWndProc(object sender, CommLibrary.MessageEventArgs e)
        {
            // Messages with other ids, and sub codes other than the two below, are ignored.
            if (e.Message == FinalConst.USER_MSG_DSP_FirmwareRead)
            {
                // lParam points at the structure filled by CMDSender.sendMsgWithData or
                // sendMsgWithoutData.
                COPYDATASTRUCT my_cds = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                switch (my_cds.preWph)
                {

                    case FinalConst.MSG_DSP_Reading:
                        int ind = my_cds.preWpl;
                        pbar.Value = ind;
                        updatePrecent(ind);
                        break;
                    case FinalConst.MSG_DSP_ReadFinish:
                        // Sets the bar to MAX_DSP_Package directly, so the bar only shows full
                        // when that value equals the XAML Maximum.
                        pbar.Value = FinalConst.MAX_DSP_Package;
                        rdspLb.Content = "100%";
                        popupDialogForChoose();
                        break;

                }

            }


        }


        public void popupDialogForChoose()
        {
            MessageBoxResult result = MessageBox.Show("Do you want to save to file ?", "Confirmation", MessageBoxButton.YesNo);
        if (result == MessageBoxResult.Yes)
        {
            Debug.WriteLine("you choose yes item to save");
            saveDlg.InitialDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            saveDlg.Filter = "Bin File|*.bin";
            saveDlg.OverwritePrompt = true;
            if (saveDlg.ShowDialog() == true)
            {
                string fileName = saveDlg.FileName;
                // Writes whatever XCoreData.m_dspRead holds at this moment; the manual export
                // button also reaches this point, so it may run before any read has finished.
                IOBinaryOperation.writeBinaryToFile(fileName, XCoreData.m_dspRead);
            }
        }
            // The read button is enabled again whatever the answer, so another read can start.
            readDSPBtn.IsEnabled = true;
        }

    public void updateDeviceInfo(CommLibrary.CDeviceInfo dev)
    {
        devinfoLb.Content = dev.getDevInfo();
    }


    public void updatePrecent(int index)
    {
        int MaxIndex = (int)pbar.Maximum;
        // index is zero-based, so one is added: with Maximum 322, index 160 gives 161/322, shown
        // as 50%, and index 321 gives 100%.
        double per = (double)(index + 1) / MaxIndex;
        int percent = (int)(per * 100);

        rdspLb.Content = string.Format("{0}%", percent);
    }



    private void readDSPBtn_Click(object sender, RoutedEventArgs e)
    {
            Button btn = (Button)sender;
            // Only the socket client is checked, before the read is set up and the command is
            // sent.
            if (CommLibrary.IoSocketProces.ioProc.isReady())
        {
                XCoreData.coreData.cxhDSP_readData();
				CMDSender.sendCMD_DSP_FirmwareRead(XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID);           
                // The button stays disabled until popupDialogForChoose runs, either on ReadFinish
                // or on manual export.
                btn.IsEnabled = false ;
        }
        else
        {
            MessageBox.Show("No net work connected ,please recheck ");
                btn.IsEnabled = true;
        }
    }


    public void updateLed(bool sts)
    {
        // true shows the connection LED green, and false returns it to the default look.
        if (sts)
        {
            XCover.setLedStatus(XCover.LED_Status.led_green, conLed);
        }
        else
        {
            XCover.setLedStatus(XCover.LED_Status.led_default, conLed);
        }
    }


    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
            
        }
  

    private void manualExportBtn_Click(object sender, RoutedEventArgs e)
    {
        // Opens the save prompt without waiting for a read, and so also re-enables the read
        // button.
        popupDialogForChoose();
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        m_MsgRecver.WndProc -= WindowMsg_recevierWndProc;
        // Setting DialogResult is only allowed when the window was opened with ShowDialog, and it
        // ends that modal call with true.
        DialogResult = true;
    }
   

   


    }
}
