/*
 * Preset window that wires sixteen rows of save, load and delete buttons to three shared handlers.
 * Each handler reads the clicked button's Tag and shows a message naming the preset number and the
 * action. The window keeps no other state.
 */
using System.Windows;
using System.Windows.Controls;

namespace _500._4
{
    /// <summary>
    /// presetsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class presetsWindow : Window
    {
        public presetsWindow()
        {
            InitializeComponent();


            // Buttons are looked up by the names presets1_save through presets16_save, and
            // likewise for _load and _delete. Each name must exist in the XAML as a Button, or the
            // cast or the Click hookup throws.
            for (int i = 1; i <= 16;++i )
            {
                string presetsI_save = "presets" + i + "_save";
                Button btn = (Button)this.FindName(presetsI_save);
                btn.Click += new RoutedEventHandler(saveBtn_Click);
            }

            for (int i = 1; i <= 16; ++i)
            {
                string presetsI_load = "presets" + i + "_load";
                Button btn = (Button)this.FindName(presetsI_load);
                btn.Click += new RoutedEventHandler(loadBtn_Click);
            }
            for (int i = 1; i <= 16; ++i)
            {
                string presetsI_delete = "presets" + i + "_delete";
                Button btn = (Button)this.FindName(presetsI_delete);
                btn.Click += new RoutedEventHandler(deleteBtn_Click);
            }
        }

        private void deleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Every preset button needs its Tag set, because the Tag supplies the preset number
            // shown in the message.
            Button btn = sender  as Button ;
            MessageBox.Show(("presets" + btn.Tag.ToString() + "_delete"));
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            MessageBox.Show(("presets" + btn.Tag.ToString() + "_save"));
        }

        private void loadBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            MessageBox.Show(("presets" + btn.Tag.ToString() + "_load"));
        }
        }
}
