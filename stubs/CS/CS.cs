// Stand-in for the vendor's CS control library: a vertical slider that tells user moves from code
// moves, and yes/no message boxes with caller-given button texts.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CS
{
    /// <summary>
    /// OnKaCs_SliderValueChanged is raised for a user's move only; setting ValueNum raises nothing.
    /// </summary>
    public class Cs_Slider : Slider
    {
        public delegate void Cs_SliderValueChanged(object sender, int newPos);
        public event Cs_SliderValueChanged OnKaCs_SliderValueChanged;
        private bool byCode;

        public Cs_Slider()
        {
            Orientation = Orientation.Vertical;
            Maximum = 100;
            IsSnapToTickEnabled = true;
            TickFrequency = 1;
        }

        public int ValueNum
        {
            get { return (int)Value; }
            set
            {
                byCode = true;
                Value = value;
                byCode = false;
            }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (!byCode && (int)oldValue != (int)newValue)
                OnKaCs_SliderValueChanged?.Invoke(this, (int)newValue);
        }
    }
}

namespace CS.MessageBox
{
    public class CustomMessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return System.Windows.MessageBox.Show(text);
        }

        /// <summary>
        /// A modal dialog with the two given button texts; Yes or No by the button pressed.
        /// </summary>
        public static MessageBoxResult ShowYesNo(string text, string caption, string yes, string no, MessageBoxImage image)
        {
            Window dlg = new Window { Title = caption, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            MessageBoxResult result = MessageBoxResult.No;
            Button yesBtn = new Button { Content = yes, MinWidth = 70, Margin = new Thickness(4), IsDefault = true };
            Button noBtn = new Button { Content = no, MinWidth = 70, Margin = new Thickness(4), IsCancel = true };
            yesBtn.Click += (s, e) => { result = MessageBoxResult.Yes; dlg.Close(); };
            noBtn.Click += (s, e) => dlg.Close();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(yesBtn);
            buttons.Children.Add(noBtn);
            StackPanel root = new StackPanel { Margin = new Thickness(10) };
            root.Children.Add(new TextBlock { Text = text, Margin = new Thickness(4), TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            root.Children.Add(buttons);
            dlg.Content = root;
            dlg.ShowDialog();
            return result;
        }
    }
}
