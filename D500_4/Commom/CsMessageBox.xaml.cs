/*
 * Shows a temporary overlay message for a set number of seconds and then hides itself. ShowMessage
 * shows fixed text, and ShowMessageWithTime shows a type label with a countdown. Each makes the
 * control visible and starts a background task. That task posts label updates to the UI thread
 * through the Dispatcher about once per second. At the end of the countdown, recallsuccess decides
 * whether the final message or a failure text is shown; nothing here sets it to true.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace D500._4.Commom
{
    public partial class CsMessageBox : UserControl
    {
        public CsMessageBox()
        {
            InitializeComponent();
        }
        private string content = "";
        public string messageContent { get { return content; } set { content = value; } }
        /// <summary>
        /// Prefix shown before the countdown number and in the failure text.
        /// </summary>
        public string typeContent = "";

        /// <summary>
        /// Reset to false on each show; typeCountdown reads it only after the loop ends.
        /// </summary>
        public bool recallsuccess = false;
        /// <summary>
        /// Because this is async void, the caller regains control at the first await and cannot
        /// tell when the box hides. Clearing messageContent leaves only the type countdown on the
        /// label.
        /// </summary>
        public async void ShowMessageWithTime(string typestring, double times)
        {
            typeContent = typestring;
            recallsuccess = false;
            messageContent = "";
            this.Visibility = Visibility.Visible;
            await typeCountdown(times);
        }
        public async void ShowMessage(string message, double times)
        {
            recallsuccess = false;
            this.messageContent = message;
            this.Visibility = Visibility.Visible;
            await messageCountdown(times);
        }
        public void addToParent(System.Windows.Controls.UIElementCollection ui)
        {
            ui.Add(this);
        }
        Task typeCountdown(double time)
        {
            return Task.Run(() =>
            {
                // Runs time + 1 passes of about one second each. With time 3, i goes from 0
                // through 3, so the countdown lasts about four seconds.
                for (double i = 0; i < time + 1; i++)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        message.Content = messageContent + string.Format("{0}:{1}...", typeContent, time - i);
                    }));
                    System.Threading.Thread.Sleep(1000);
                    // Set on MainWindow after every one-second wait while the box is shown.
                    MainWindow.check = true;
                }
                
                // On failure, the failure text stays for one extra second before the hide below.
                if(!recallsuccess)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        message.Content = typeContent + " false";
                    }));
                    System.Threading.Thread.Sleep(1000);

                }
                else
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        message.Content = messageContent;
                    }));
                }

                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                {
                    this.Visibility = System.Windows.Visibility.Hidden;
                }));

            });
        }
        Task messageCountdown(double time)
        {
            return Task.Run(() =>
            {
                // Re-posts the same text each pass, so the message stays up for time + 1 seconds.
                for (double i = 0; i < time + 1; i++)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        message.Content = messageContent;
                    }));
                    System.Threading.Thread.Sleep(1000);
                    MainWindow.check = true;
                }

                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                {
                    this.Visibility = System.Windows.Visibility.Hidden;
                }));

            });
        }
    }
}
