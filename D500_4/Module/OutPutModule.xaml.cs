/*
 * Output module control with six connection points and two text labels. The constructor reads the
 * side of each point from the Tag of named rectangles in the XAML grid, so comType follows the
 * markup. Text and Num pass values through to the label contents.
 */
using LineLib;
using System;
using System.Windows;
using System.Windows.Controls;

namespace D500._4.Module
{
    /// <summary>
    /// OutPutModule.xaml 的交互逻辑
    /// </summary>
    public partial class OutPutModule : UserControl
    {
        /// <summary>
        /// 模块接口数量
        /// </summary>
        public const int MaxCom = 6;
        public ComType[] comType = new ComType[MaxCom];

        public OutPutModule()
        {
            InitializeComponent();
            for (int i = 0; i < MaxCom; i++)
            {
                // Names use two digits, so i = 5 looks up com05.
                System.Windows.Shapes.Rectangle com = grid.FindName("com" + i.ToString("00")) as System.Windows.Shapes.Rectangle;
                // A Tag other than W, E, N or S leaves that entry at the ComType default value.
                if (Convert.ToString(com.Tag) == "W")
                {
                    comType[i] = LineLib.ComType.West;
                }
                else if (Convert.ToString(com.Tag) == "E")
                {
                    comType[i] = LineLib.ComType.East;
                }
                else if (Convert.ToString(com.Tag) == "N")
                {
                    comType[i] = LineLib.ComType.North;
                }
                else if (Convert.ToString(com.Tag) == "S")
                {
                    comType[i] = LineLib.ComType.South;
                }
            }

        }
        public string Text
        {
            set
            {
                label.Content = value;
            }
            get
            {
                return label.Content.ToString();
            }
        }

        public string Num
        {
            set
            {
                labelNum.Content = value;
            }
            get
            {
                return labelNum.Content.ToString();
            }
        }

    }
}
