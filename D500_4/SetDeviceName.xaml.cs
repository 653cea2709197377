/*
 * Dialog that collects a new device name and hands it to MainWindow when it closes. A one-shot 300
 * ms timer, firing on a worker thread, moves keyboard focus to the text box through the
 * Dispatcher. OK keeps the typed text; Cancel clears it first so no name is applied.
 */
using D500._4.Commom;
using WPFLocalization;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace D500._4
{
    /// <summary>
    /// SetDeviceName.xaml 的交互逻辑
    /// </summary>
    public partial class SetDeviceName : Window
    {
        public static string devName;
        private MainWindow win;
        private System.Timers.Timer timer;
        public SetDeviceName(MainWindow win)
        {
            InitializeComponent();
            this.win = win;
            timer = new System.Timers.Timer(300);
            timer.Enabled = true;
            timer.Elapsed += autoFocus;
            timer.AutoReset = false;
        }
        void autoFocus(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate ()
            {
                inputTB.Focus();
            });
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            inputTB.Text = string.Empty;
            Close();
        }

        /// <summary>
        /// Any close applies only non-empty text and always re-enables the main window's name
        /// controls.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (inputTB.Text != string.Empty)
                win.setDevicName(inputTB.Text);
            win.devLabel.IsEnabled = true;
            win.device_name.IsEnabled = true;
        }
    }
}
