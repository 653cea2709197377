/*
 * Shows an about dialog that appends a fixed version string to its version label and opens clicked
 * hyperlinks.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace D500._4
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            lbVersion.Content += "1.0.6";
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var link = sender as System.Windows.Documents.Hyperlink;
            // The sender must be a Hyperlink with NavigateUri set; its absolute URI is handed to
            // the shell to open.
            Process.Start(new ProcessStartInfo(link.NavigateUri.AbsoluteUri));
        }
    }
}
