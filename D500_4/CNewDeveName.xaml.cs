using System.Windows;

namespace D500._4
{
    /// <summary>
    /// Asks for a name; OK closes it with DialogResult true.
    /// </summary>
    public partial class CNewDeveName : Window
    {
        public CNewDeveName()
        {
            InitializeComponent();
            edInput.Focus();
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
