// Stand-in for the vendor's WPF controls (Lib.Controls): a spinner, a switch button, a combo box
// that tells user changes from code changes, and a child walker. Plain controls built in code.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Lib.Controls
{
    /// <summary>
    /// A value with - and + buttons. A click moves Value one step within MinValue..MaxValue and
    /// raises onSpinValueClickChangeEvent; the shown text is set by the owner (valueTxt), except
    /// that an EQ_Freq spinner shows its frequency itself.
    /// </summary>
    public class SpinnerControl : UserControl
    {
        public delegate void spinValueClickChange(object sender, int cvalue, EQFragType etype, int itg, EventArgs e);
        public event spinValueClickChange onSpinValueClickChangeEvent;

        public int iTag { get; set; }
        public EQFragType fragType { get; set; } = EQFragType.OtherType;
        public int MinValue { get; set; } = 0;
        public int MaxValue { get; set; } = 100;

        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
        private int value;

        public SpinnerControl()
        {
            RepeatButton down = new RepeatButton { Content = "-", Width = 18 };
            RepeatButton up = new RepeatButton { Content = "+", Width = 18 };
            down.Click += (s, e) => step(-1);
            up.Click += (s, e) => step(1);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(down, Dock.Left);
            DockPanel.SetDock(up, Dock.Right);
            panel.Children.Add(down);
            panel.Children.Add(up);
            panel.Children.Add(text);
            Content = panel;
        }

        public int Value
        {
            get { return value; }
            set
            {
                this.value = value;
                if (fragType == EQFragType.EQ_Freq && value >= 0 && value < FFTConstaint.FreqTable.Length)
                {
                    double f = FFTConstaint.FreqTable[value];
                    text.Text = f < 1000 ? f.ToString("0") + "Hz" : (f / 1000).ToString("0.00") + "kHz";
                }
            }
        }

        public string valueTxt
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        private void step(int delta)
        {
            int next = Math.Max(MinValue, Math.Min(MaxValue, value + delta));
            if (next == value) return;
            Value = next;
            onSpinValueClickChangeEvent?.Invoke(this, next, fragType, iTag, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A button with an on/off state. Click is raised with the state unchanged; its owner sets
    /// IsSelected, which the button shows.
    /// </summary>
    public class CSwitcher : Button
    {
        private bool selected;

        public CSwitcher()
        {
            MinWidth = 40;
            Background = Brushes.LightGray;
        }

        public bool IsSelected
        {
            get { return selected; }
            set
            {
                selected = value;
                Background = value ? Brushes.LightGreen : Brushes.LightGray;
            }
        }
    }

    public class SelectionChangingEventArgs : EventArgs
    {
    }

    public delegate void SelectionChangingEventHandler(object sender, SelectionChangingEventArgs e);

    /// <summary>
    /// A combo box that raises SelectionChanging only for a user's change; setSelectindex selects
    /// without raising it.
    /// </summary>
    public class TComboBox : ComboBox
    {
        public int iTg { get; set; }
        public event SelectionChangingEventHandler SelectionChanging;
        private bool byCode;

        public void setSelectindex(int index)
        {
            byCode = true;
            SelectedIndex = index;
            byCode = false;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!byCode && IsLoaded)
                SelectionChanging?.Invoke(this, new SelectionChangingEventArgs());
        }
    }

    public class TraverseChildrenControls
    {
        /// <summary>
        /// The logical children of parent, down to depth levels (1 = direct children only).
        /// </summary>
        public IEnumerable<object> GetChildren(DependencyObject parent, int depth)
        {
            List<object> result = new List<object>();
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                result.Add(child);
                if (depth > 1 && child is DependencyObject)
                    result.AddRange(GetChildren((DependencyObject)child, depth - 1));
            }
            return result;
        }
    }
}
