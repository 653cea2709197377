/*
 * Builds a routing editor on the drag canvas `mainw`. Six source modules sit on the left
 * (OutPutModule, labelled Input1 to Tel Input) and six destination modules on the right
 * (InPutModule, of which four are shown). The lines between them mirror the shared matrix
 * `D500_4Data.d500_4Data.InPutIndex[source, destination]`. Drawing or removing a line either sends
 * a command when the client is connected, or edits the matrix locally and redraws every line. Six
 * spinners beside the sources edit `CHInPutGain` and move with their modules. Activating the
 * window reloads lines and names from the data model, and closing it only hides it.
 */
using D500._4.Module;
using Drag2;
using LineLib;
using Lib.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace D500._4
{
    /// <summary>
    /// RoutingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RoutingWindow : Window
    {
        /// <summary>
        /// Holds the twelve modules in creation order: the six OutPutModule sources first, then the
        /// six InPutModule destinations.
        /// </summary>
        private List<Control> list_control = new List<Control>();
        /// <summary>
        /// Indexed by source position 0-5 in the order Input1, Input2, Input3, Input4, AUX_MP3,
        /// Tel_Input; the same index is used by getheight, CHInPutGain and mainw_ControlMove.
        /// </summary>
        private SpinnerControl[]  spc = new SpinnerControl[6];
        public RoutingWindow()
        {
            InitializeComponent();
            spc[0] = Input1;
            spc[1] = Input2;
            spc[2] = Input3;
            spc[3] = Input4;
            spc[4] = AUX_MP3;
            spc[5] = Tel_Input;
            // Key presses in this window are routed to the canvas's own key handler.
            KeyDown += mainw.UserControl_PreviewKeyDown_1;
            mainw.canvasx.Background = FindResource("backgroungColor") as System.Windows.Media.SolidColorBrush;
            #region Drag线控
            // Factory the canvas calls to build a control from a type code: 0 gives an
            // OutPutModule, 1 gives an InPutModule, and any other code gives a plain Control.
            mainw.fdo += (out  Control control, int type) =>
            {
                switch (type)
                {
                    default:
                        control = new Control();
                        break;
                    case 0:
                        control = new OutPutModule();
                        break;
                    case 1:
                        control = new InPutModule();
                        break;
                }
              

            };

            // Describes a control to the canvas: its type name, six connection points, ControlType
            // 0 for OutPutModule or 1 for InPutModule, its comType array, and an Id unboxed from
            // Tag, so Tag must hold an int; any other type is handled as an OutPutModule.
            mainw.setEvent2((System.Windows.Controls.Control ctl, out string TypeControl, out int MaxCom,
                        out int ControlType, out ComType[] comType, out int Id) =>
                        {
                            // The last segment of the full runtime type name selects the case,
                            // e.g. "D500._4.Module.InPutModule" gives "InPutModule".
                            string[] eventArgs = ctl.GetType().ToString().Split('.');
                            switch (eventArgs[eventArgs.Length - 1])
                            {
                                case "InPutModule":
                                    TypeControl = "InPutModule";
                                    MaxCom = 6;
                                    var inModule = ctl as InPutModule;
                                    ControlType = 1;
                                    comType = inModule.comType;
                                    Id = (int)inModule.Tag;
                                    break;
                                case "OutPutModule":
                                    TypeControl = "OutPutModule";
                                    MaxCom = 6;
                                    var outModule = ctl as OutPutModule;
                                    ControlType = 0;
                                    comType = outModule.comType;
                                    Id = (int)outModule.Tag;

                                    break;
                                default:
                                    TypeControl = "OutPutModule";
                                    MaxCom = 6;
                                    var otherModule = ctl as OutPutModule;
                                    ControlType = 0;
                                    comType = otherModule.comType;
                                    Id = (int)otherModule.Tag;
                                    break;

                            }
                        });
            #endregion

            #region 第一次初始化
            //加载6次
            for (int k = 0; k < 6; k++)
            {
                OutPutModule pm = new OutPutModule();
                // Layout is updated before Height is read so the spacing uses the module's
                // measured height; each source is placed at top 10 + k * (Height + 59), so k = 2
                // sits two slots below the first.
                pm.UpdateLayout();
                mainw.addControl(pm, 10, 10 + k * (pm.Height + 62 - 3));

                if (k < 4) pm.Text = "Input" + (k + 1);
                else if (k == 4) pm.Text = "AUX/MP3";
                else if (k == 5) pm.Text = "Tel Input";
                // Num stores the source index as text, "0" to "5".
                pm.Num = k + "";

                list_control.Add(pm);

            }

            for (int k = 0; k < 6; k++)
            {
                InPutModule pm = new InPutModule();
                pm.UpdateLayout();
                // Destinations sit at x = 615, at top 52 + slot * (Height + 39) - 1; k = 4 and 5
                // use k - 2 and so take slots 2 and 3.
                if (k < 4) mainw.addControl(pm, 10 + 600 + 5, 52 + k * (pm.Height + 42 - 3) - 1, true);
                else mainw.addControl(pm, 10 + 600 + 5, 52 + (k - 2) * (pm.Height + 42 - 3) - 1, true);
                pm.Num = k + "";

                // Only OUT1 and OUT2 (k = 0, 1) keep their own index as Num; AUX (k = 4) and Tel
                // Out (k = 5) get Num "2" and "3" and replace the hidden modules k = 2 and 3 in
                // the same slots.
                if (k < 2) pm.Text = "OUT" + (k + 1);
                else if (k == 4)
                {
                    pm.Text = "AUX";
                    pm.Num = "2";
                }
                else if (k == 5)
                {
                    pm.Text = "Tel Out";
                    pm.Num = "3";
                }
                else pm.Visibility = System.Windows.Visibility.Hidden;

                list_control.Add(pm);

            }
            #endregion

            #region 第一次刷新界面
            //设置显示名称

            Input1.Margin = new Thickness(10, getheight(0), 0, 0);
            Input2.Margin = new Thickness(10, getheight(1), 0, 0);
            Input3.Margin = new Thickness(10, getheight(2), 0, 0);
            Input4.Margin = new Thickness(10, getheight(3), 0, 0);
            AUX_MP3.Margin = new Thickness(10, getheight(4), 0, 0);
            Tel_Input.Margin = new Thickness(10, getheight(5), 0, 0);

            Input1.Width = 80;
            Input2.Width = 80;
            Input3.Width = 80;
            Input4.Width = 80;
            AUX_MP3.Width = 80;
            Tel_Input.Width = 80;
            #endregion

            // All six spinners share one handler, which receives the channel index as itg.
            Input1.onSpinValueClickChangeEvent += gainSpinnerChanged;
            Input2.onSpinValueClickChangeEvent += gainSpinnerChanged;
            Input3.onSpinValueClickChangeEvent += gainSpinnerChanged;
            Input4.onSpinValueClickChangeEvent += gainSpinnerChanged;
            AUX_MP3.onSpinValueClickChangeEvent += gainSpinnerChanged;
            Tel_Input.onSpinValueClickChangeEvent += gainSpinnerChanged;
        }
        /// <summary>
        /// Top margin for the spinner of source index: 16 + index * 101, e.g. index 5 gives 521.
        /// </summary>
        public double getheight(int index)
        {
            return 10 + index * (75 + 26) + 6;
        }
        /// <summary>
        /// Stores the new step value in CHInPutGain[itg]; when connected the device is sent the
        /// gain, otherwise only the spinner text is refreshed locally.
        /// </summary>
        private void gainSpinnerChanged(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            D500_4Data.d500_4Data.CHInPutGain[itg] = cvalue;
            if (MainWindow.gCilent().isConnected())
                D500_4Data.d500_4Data.sendCMD_gain(itg, InOutType.In);
            else
                updateGain(itg);
            Debug.WriteLine($"CHInPutGain{itg}:{cvalue}");
        }
        /// <summary>
        /// Maps index 0-3 to Input1..Input4, 4 to AUX_MP3 and 5 to Tel_Input, and ignores any other
        /// index. CHInPutGain holds an index into the gain table: 0 shows "Mute", and any other
        /// value shows the table entry, e.g. "-3.0dB".
        /// </summary>
        public void updateGain(int index)
        {
            SpinnerControl spc;
            if (index < 4)
                spc = FindName($"Input{index + 1}") as SpinnerControl;
            else if (index == 4)
                spc = FindName("AUX_MP3") as SpinnerControl;
            else if (index == 5)
                spc = FindName("Tel_Input") as SpinnerControl;
            else return;
            spc.Value = D500_4Data.d500_4Data.CHInPutGain[index];
            Debug.WriteLine(spc.Value);
            if (D500_4Data.d500_4Data.CHInPutGain[index] != 0)
                spc.valueTxt = D500_4Data.d500_4Data.gain[D500_4Data.d500_4Data.CHInPutGain[index]].ToString("0.0") + "dB";
            else
                spc.valueTxt = "Mute";
        }

        /// <summary>
        /// Handles a completed connection from source StartId to destination EndId. When connected
        /// it sends sendCMD_InputSelect with 59 as the last argument; offline it sets the matrix
        /// cell to 1, tells the main GUI to update if EndId is the channel being edited, and
        /// redraws.
        /// </summary>
        private void mainw_MyButtonUp(object sender, Drag2.MainWindow.MyRoutedEventArge e, int StartType, int StartId, int StartCom, int EndType, int EndId, int EndCom)
        {
            if (MainWindow.gCilent().isConnected())
            {
                D500_4Data.d500_4Data.sendCMD_InputSelect(EndId, StartId, 59);
            }
            else
            {
                D500_4Data.d500_4Data.InPutIndex[StartId, EndId] = 1;
                if (EndId == MainWindow.currentchindex)
                    CMDSender.sendMsgWithoutData(Final.D500_4GUIClass, MainWindow.MSG_Update, 1, 0);
                updateLine();
            }
            Debug.WriteLine("Connect1:" + StartId + " " + StartCom + " " + EndId + " " + EndCom);
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // The flag is set before hiding so other code can see the window was dismissed.
            Final.routingwindow_close = true;
            Hide();
            e.Cancel = true; // Tells the window to not do anything when called by the operating system or
                             // user to close this window. Lets the class manage this window for us.
        }

        /// <summary>
        /// Removal counterpart of mainw_MyButtonUp: it sends 0 as the last argument when connected,
        /// or clears the matrix cell offline.
        /// </summary>
        private void mainw_MyKeyDown(object sender, KeyEventArgs e, int StartType, int StartId, int StartCom, int EndType, int EndId, int EndCom)
        {
           
            if (MainWindow.gCilent().isConnected())
            {
                D500_4Data.d500_4Data.sendCMD_InputSelect(EndId, StartId, 0);
            }
            else
            {
                D500_4Data.d500_4Data.InPutIndex[StartId, EndId] = 0;
                if (EndId == MainWindow.currentchindex)
                    CMDSender.sendMsgWithoutData(Final.D500_4GUIClass, MainWindow.MSG_Update, 1, 0);
                updateLine();
            }

            Debug.WriteLine("Connect:" + StartId + " " + StartCom + " " + EndId + " " + EndCom);
        }
        private void Window_Activated(object sender, EventArgs e)
        {
            updateLine();
            update_Name();
        }
        /// <summary>
        /// Clears all canvas lines and draws one for every cell equal to 1. Destination k is
        /// addressed as canvas item k + 6 because the six sources were added first.
        /// </summary>
        public void updateLine()
        {
            mainw.clearLine();
            for (int k = 0; k < 6; k++)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (D500_4Data.d500_4Data.InPutIndex[i, k] == 1)
                    {
                        mainw.LineCom(k + 6, i, i, k);
                        Debug.WriteLine("K:" + k + ";i:" + i);
                    }
                }
            }
        }

        #region Line
        /// <summary>
        /// Canvas items 0-5 take the input names and items 6-11 take the output names, with
        /// trailing spaces trimmed.
        /// </summary>
        private void update_Name()
        {
            for (int k = 0; k < 6; k++)
            {
                mainw.setName(k, D500_4Data.d500_4Data.input_str_Name[k].TrimEnd());
                mainw.setName(k + 6, D500_4Data.d500_4Data.output_str_Name[k].TrimEnd());
            }
        }
        #endregion

        /// <summary>
        /// Keeps the spinner for source Id 0-5 aligned 6 px below its module's top; moves of
        /// destinations are ignored.
        /// </summary>
        private void mainw_ControlMove(double left, double top, int Id)
        {
            if (Id < 6) {
                spc[Id].Margin = new Thickness(left, top + 6, 0, 0);
            }
        }

    }

}
