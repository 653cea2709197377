/*
 * A WPF user control that reads the direction of each of its six connector rectangles from their
 * XAML Tag values and exposes a caption and a number as text. The constructor must call
 * InitializeComponent before the lookup, because the rectangles come from the XAML.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using LineLib;

namespace D500._4.Module
{
    /// <summary>
    /// InPutModule.xaml 的交互逻辑
    /// </summary>
    public partial class InPutModule : UserControl
    {
        /// <summary>
        /// Indexed like the rectangles com00 to com05; an entry whose Tag matches none of W, E, N
        /// or S keeps the enum's default zero value.
        /// </summary>
        public LineLib.ComType[] comType = new LineLib.ComType[MaxCom];
        public const int MaxCom = 6;
        public InPutModule()
        {
            InitializeComponent();

            //Loads the array information from the xaml designer
            for (int i = 0; i < MaxCom; i++)
            {
                // For i = 3 the name looked up is com03; each of com00 to com05 must exist as a
                // Rectangle, since a null result fails at the Tag read below.
                Rectangle temp = grid.FindName("com" + i.ToString("00")) as Rectangle;

                if (Convert.ToString(temp.Tag) == "W")
                    comType[i] = LineLib.ComType.West;
                else if (Convert.ToString(temp.Tag) == "E")
                    comType[i] = LineLib.ComType.East;
                else if (Convert.ToString(temp.Tag) == "N")
                    comType[i] = LineLib.ComType.North;
                else if (Convert.ToString(temp.Tag) == "S")
                    comType[i] = LineLib.ComType.South;
            }
        }

        public string Text
        {
            // Content must be non-null for ToString to succeed.
            get { return label.Content.ToString(); }
            set { label.Content = value; }
        }
        public string Num
        {
            get { return labelNum.Content.ToString(); }
            set {labelNum.Content = value; }
        }
    }
}
