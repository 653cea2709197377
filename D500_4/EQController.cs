/*
 * A WPF user control for editing a bank of equalizer bands. It keeps one EQEdit record per band in
 * m_eqEdit and mirrors that record in child controls whose names end in the band number. User
 * input from spinners, bypass check boxes and filter-type combo boxes is wired up in
 * initializeParameter; each input writes into the matching record and raises
 * onEQControlChangedEvent with the band index. The flat and bypass-all buttons raise the event
 * with 10 and 11 instead. The model is copied to the screen only when a caller invokes
 * refreshControl, updateGUI_withEqindex or updateWholeBypassStatus.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Diagnostics;
using WPFLocalization;
using Lib.Controls;
using CS.MessageBox;
using System.Windows.Controls.Primitives;


namespace D500._4
{
    /// <summary>
    /// Interaction logic for EQController.xaml
    /// </summary>
    public partial class EQController : UserControl
    {
        /// <summary>
        /// eqindex is a band index for single-band edits, 10 after a flat reset and 11 after the
        /// bypass-all button, so handlers must tell these cases apart.
        /// </summary>
        public delegate void eqControlChanged(object sender, int eqindex);
        public event eqControlChanged onEQControlChangedEvent;

        /// <summary>
        /// The default equals InputII, the value under which WhenInputTypeChange leaves bands 5 to
        /// 7 visible.
        /// </summary>
        private const int DefaultInputType = 0;
        public const int InputI = 1;
        public const int InputII = 0;

        public static readonly DependencyProperty InputTypeProperty =
            DependencyProperty.Register("InputType", typeof(int), typeof(EQController),
            new FrameworkPropertyMetadata(DefaultInputType, FrameworkPropertyMetadataOptions.None,
            new PropertyChangedCallback(onInputTypeChange)));

        public int InputType
        {
            get { return (int)GetValue(InputTypeProperty); }
            set { SetValue(InputTypeProperty, value); }
        }

        /// <summary>
        /// WPF calls this when InputType actually changes, whether through the wrapper, a binding
        /// or a style, so the visibility of bands 5 to 7 follows the property without an explicit
        /// call.
        /// </summary>
        private static void onInputTypeChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            EQController eQController = obj as EQController;
            if (eQController == null) return;

            int i = (int)args.NewValue;
            eQController.InputType = i;

            eQController.WhenInputTypeChange();
        }

        /// <summary>
        /// Only InputI hides bands 5 to 7; any other value shows them. Other bands are never
        /// touched. Each control is found by name and skipped when absent, so a missing element
        /// does not stop the others from being updated.
        /// </summary>
        public void WhenInputTypeChange()
        {
            for (int i = 5; i < 8; i++)
            {
                SpinnerControl spn = (SpinnerControl)(this.FindName(String.Format("spinFreq_{0}", i)));
                if (spn != null && InputType == InputI) spn.Visibility = System.Windows.Visibility.Hidden;
                else if (spn != null) spn.Visibility = System.Windows.Visibility.Visible;

                spn = (SpinnerControl)(this.FindName(String.Format("spinQ_{0}", i)));
                if (spn != null && InputType == InputI) spn.Visibility = System.Windows.Visibility.Hidden;
                else if (spn != null) spn.Visibility = System.Windows.Visibility.Visible;

                spn = (SpinnerControl)(this.FindName(String.Format("spinGain_{0}", i)));
                if (spn != null && InputType == InputI) spn.Visibility = System.Windows.Visibility.Hidden;
                else if (spn != null) spn.Visibility = System.Windows.Visibility.Visible;

                TComboBox cbx = (TComboBox)(this.FindName(String.Format("cbxeqType{0}", i)));
                if (cbx != null && InputType == InputI) cbx.Visibility = System.Windows.Visibility.Hidden;
                else if (cbx != null) cbx.Visibility = System.Windows.Visibility.Visible;

                CheckBox chk = (CheckBox)(this.FindName(String.Format("ckbypas{0}", i)));
                if (chk != null && InputType == InputI) chk.Visibility = System.Windows.Visibility.Hidden;
                else if (chk != null) chk.Visibility = System.Windows.Visibility.Visible;

                Rectangle Rt = (Rectangle)(this.FindName(String.Format("cblk_{0}", i)));
                if (Rt != null && InputType == InputI) Rt.Visibility = System.Windows.Visibility.Hidden;
                else if (Rt != null) Rt.Visibility = System.Windows.Visibility.Visible;

                Label lbl = (Label)(this.FindName(String.Format("mark_{0}", i)));
                if (lbl != null && InputType == InputI) lbl.Visibility = System.Windows.Visibility.Hidden;
                else if (lbl != null) lbl.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// These are shown in place of a Q value when a band's filter index is 1 or 2.
        /// </summary>
        public static String StrLSF = "LSF";
        public static String StrHSF = "HSF";


        /// <summary>
        /// Slots are filled in initializeParameter, and a slot's index matches the numeric suffix
        /// of that band's control names.
        /// </summary>
        public EQEdit[] m_eqEdit = new EQEdit[FFTConstaint.CEQ_MAX];
        /// <summary>
        /// 0 means the whole EQ is active and nonzero means it is bypassed. refreshControl and
        /// updateWholeBypassStatus turn this into the enabled state of the controls.
        /// </summary>
        public byte mEntireByPass = 0;
        /// <summary>
        /// Instantiate EQController class
        /// </summary>
        public EQController()
        {
            // This must run first, because initializeParameter reaches named XAML elements such as
            // eqGrid and cbxeqType8.
            InitializeComponent();
            initializeParameter();
        }

        /// <summary>
        /// This only changes the model and raises no event; the caller must call refreshControl to
        /// show the values. Final.inital_freq_ary needs at least 10 entries.
        /// </summary>
        public void setEQFlat()
        {
            // The loop index also selects each band's starting frequency. The gain and Q values
            // are table indices, which updateGUI_withEqindex reads through EqGain and
            // strQFactorTable.
            for (Byte i = 0; i < FFTConstaint.CEQ_MAX; i++)
            {
                m_eqEdit[i].eq_byPass = 0;
                m_eqEdit[i].eq_Filterindex = 0;
                m_eqEdit[i].eq_freqindex = Final.inital_freq_ary[i];
                m_eqEdit[i].eq_gainindex = 36;
                m_eqEdit[i].eq_qfactorindex = 35;

            }
            mEntireByPass = 0;
        }

        /// <summary>
        /// Bands are drawn first, and then setEntireEnabledStatus sets the enabled state of every
        /// control. That last step keeps the Q lock on shelf bands that was applied in the per-band
        /// pass.
        /// </summary>
        public void refreshControl()
        {
            for (int eqindex = 0; eqindex < FFTConstaint.CEQ_MAX; eqindex++)
            {
                updateGUI_withEqindex(eqindex);

            }
            setEntireEnabledStatus(mEntireByPass == 0);
        }

        /// <summary>
        /// Any control that cannot be found is skipped. A missing frequency spinner ends the
        /// method, which is harmless only because it is the last step.
        /// </summary>
        public void updateGUI_withEqindex(int eindex)
        {
            CheckBox chk = (CheckBox)(this.FindName(String.Format("ckbypas{0}", eindex)));
            if (chk != null) chk.IsChecked = m_eqEdit[eindex].eq_byPass > 0;

            TComboBox cbx = (TComboBox)(this.FindName(String.Format("cbxeqType{0}", eindex)));
            if (cbx != null)
            {
                int fIndex = m_eqEdit[eindex].eq_Filterindex;
                cbx.setSelectindex(fIndex);
            }
            SpinnerControl spin = (SpinnerControl)(this.FindName(String.Format("spinQ_{0}", eindex)));
            if (spin != null)
            {
                byte qindex = m_eqEdit[eindex].eq_qfactorindex;
                spin.Value = qindex;

                // Filter indices 1 and 2 are shelves. For them the Q spinner still stores its
                // value but shows LSF or HSF and is disabled. For example, eq_Filterindex 2 shows
                // "HSF" and locks the spinner.
                switch (m_eqEdit[eindex].eq_Filterindex)
                {
                    case 1:
                        spin.valueTxt = StrLSF;
                        spin.IsEnabled = false;
                        break;
                    case 2:
                        spin.valueTxt = StrHSF;
                        spin.IsEnabled = false;
                        break;
                    default:
                        spin.valueTxt = StrValueTables.strQFactorTable[qindex];
                        spin.IsEnabled = true;
                        break;
                }
            }

            SpinnerControl spinGain = (SpinnerControl)(this.FindName(String.Format("spinGain_{0}", eindex)));
            if (spinGain != null)
            {
                spinGain.Value = m_eqEdit[eindex].eq_gainindex;
                // The gain index selects a value from EqGain, which is printed with one decimal
                // place. For example, a value of -12 is shown as "-12.0dB".
                spinGain.valueTxt = FFTConstaint.EqGain[m_eqEdit[eindex].eq_gainindex].ToString("0.0") + "dB";
            }
            SpinnerControl spinFreq = (SpinnerControl)(this.FindName(String.Format("spinFreq_{0}", eindex)));
            if (spinFreq == null) return;
            spinFreq.Value = m_eqEdit[eindex].eq_freqindex;
        }


        void initializeParameter()
        {
            if (m_eqEdit == null) m_eqEdit = new EQEdit[FFTConstaint.CEQ_MAX];
            // Every slot is filled here before setEQFlat writes its fields.
            for (int i = 0; i < FFTConstaint.CEQ_MAX; i++)
            {
                m_eqEdit[i] = new EQEdit();
            }
            setEQFlat();

            // Bands 8 and 9 get the high/low filter list and start at its first entry.
            cbxeqType8.ItemsSource = Final.strHL_FILTER;
            cbxeqType8.setSelectindex(0);
            cbxeqType9.ItemsSource = Final.strHL_FILTER;
            cbxeqType9.setSelectindex(0);

            var childControls = new TraverseChildrenControls();
            // The exact type comparison means subclasses of these controls are not wired here.
            foreach (var c in childControls.GetChildren(eqGrid, 1))
            {
                if (c.GetType() == typeof(SpinnerControl))
                {
                    ((SpinnerControl)c).onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSpinChangeHandle);
                }
                if (c.GetType() == typeof(CheckBox))
                {
                    ((CheckBox)c).Click += new RoutedEventHandler(checkBypas_Click);
                }
                if (c.GetType() == typeof(TComboBox))
                {
                    ((TComboBox)c).SelectionChanging += new SelectionChangingEventHandler(eqcombox_SelectionChanging);
                }
            }

            // These band 8 and 9 controls are wired by name, in addition to the grid walk above.
            spinFreq_8.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSpinChangeHandle);
            spinFreq_9.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSpinChangeHandle);

            cbxeqType8.SelectionChanging += new SelectionChangingEventHandler(eqcombox_SelectionChanging);
            cbxeqType9.SelectionChanging += new SelectionChangingEventHandler(eqcombox_SelectionChanging);
        }

        /// <summary>
        /// The band index comes from the combo box's iTg. Only eq_Filterindex changes here, so the
        /// Q spinner's LSF/HSF state is redrawn only when something calls updateGUI_withEqindex.
        /// </summary>
        void eqcombox_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            TComboBox ct = sender as TComboBox;
            int itag = ct.iTg;
            int selectindex = ct.SelectedIndex;

            m_eqEdit[itag].eq_Filterindex = (Byte)selectindex;
            if (onEQControlChangedEvent != null)
                onEQControlChangedEvent(this, itag);
        }

        void checkBypas_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ck = sender as CheckBox;
            // The band index is the last character of the check box name; for example, "ckbypas3"
            // gives 3.
            int itag = int.Parse(ck.Name.Substring(ck.Name.Length - 1, 1));


            // When the box is in the indeterminate state, the model is left unchanged and no event
            // is raised.
            if (!ck.IsChecked.HasValue) return;

            byte isSelected = (Byte)(ck.IsChecked.Value ? 1 : 0);

            m_eqEdit[itag].eq_byPass = isSelected;

            if (onEQControlChangedEvent != null)
                onEQControlChangedEvent(this, itag);
        }


        /// <summary>
        /// etpe chooses which field of band itg receives fvalue. OtherType maps to gain. Q and gain
        /// are narrowed to byte, while frequency stays an int.
        /// </summary>
        void onSpinChangeHandle(object sender, int fvalue, EQFragType etpe, int itg, EventArgs e)
        {
            Debug.WriteLine("current fvalue is :  {0}\t eqfratype :{1}\t iTag is {2}\t", fvalue, etpe, itg);
            switch (etpe)
            {
                case EQFragType.EQ_QV:
                    m_eqEdit[itg].eq_qfactorindex = (byte)fvalue;
                    break;
                case EQFragType.OtherType:
                    m_eqEdit[itg].eq_gainindex = (byte)fvalue;
                    break;
                case EQFragType.EQ_Freq:
                    m_eqEdit[itg].eq_freqindex = fvalue;
                    break;
                default:
                    break;
            }

            if (onEQControlChangedEvent != null)
                onEQControlChangedEvent(this, itg);
        }

        /// <summary>
        /// The dialog text is built from localized resources, and a "Yes" answer is recognised by
        /// the name of the returned result value.
        /// </summary>
        private void flatBtn_Click(object sender, RoutedEventArgs e)
        {
            String messageBoxText = LocalizationManager.ResourceManager.GetString("Allparameterswillbeinitialized") + " \n"
                + LocalizationManager.ResourceManager.GetString("Areyousure");
            String caption = "EQ Flat";

            String res = CustomMessageBox.ShowYesNo(messageBoxText, caption,
                LocalizationManager.ResourceManager.GetString("Yes"),
                LocalizationManager.ResourceManager.GetString("No"),
                MessageBoxImage.Warning).ToString();

            if (res == "Yes")
            {
                // Only the model is reset here. The event carries 10 as a whole-bank marker rather
                // than a band index.
                setEQFlat();
                if (onEQControlChangedEvent != null)
                    onEQControlChangedEvent(this, 10);
            }

        }

        /// <summary>
        /// A selected switcher means the EQ is active (0), and an unselected one means it is
        /// bypassed (1). Controls are not disabled here; that happens in setEntireEnabledStatus,
        /// which runs from refreshControl or updateWholeBypassStatus.
        /// </summary>
        private void bypasAllBtn_Click(object sender, RoutedEventArgs e)
        {
            CSwitcher btnev = sender as CSwitcher;
            mEntireByPass = (Byte)(btnev.IsSelected ? 0 : 1);

            if (onEQControlChangedEvent != null)
                onEQControlChangedEvent(this, 11);

        }
        public void updateWholeBypassStatus()
        {
            setEntireEnabledStatus(mEntireByPass == 0);
        }

        /// <summary>
        /// When sts is true, every editable control is enabled; when false, all are disabled. The
        /// one exception is the Q spinner of a shelf band, which stays disabled.
        /// </summary>
        private void setEntireEnabledStatus(bool sts)
        {
            var childControls = new TraverseChildrenControls();
            foreach (var c in childControls.GetChildren(eqGrid, 1))
            {
                if (c.GetType() == typeof(SpinnerControl))
                {
                    // The Q spinner of a shelf band (filter 1 or 2) stays locked, as
                    // updateGUI_withEqindex left it.
                    SpinnerControl spn = (SpinnerControl)c;
                    ((UIElement)c).IsEnabled = sts && !(spn.fragType == EQFragType.EQ_QV && (m_eqEdit[spn.iTag].eq_Filterindex == 1 || m_eqEdit[spn.iTag].eq_Filterindex == 2));
                }
                if (c.GetType() == typeof(CheckBox))
                {
                    ((UIElement)c).IsEnabled = sts;
                }
                if (c.GetType() == typeof(TComboBox))
                {
                    ((UIElement)c).IsEnabled = sts;
                }
            }

            // The band 8 and 9 controls are set by name, matching the way they were wired in
            // initializeParameter.
            spinFreq_8.IsEnabled = sts;
            spinFreq_9.IsEnabled = sts;
            cbxeqType8.IsEnabled = sts;
            cbxeqType9.IsEnabled = sts;

            // This keeps the switcher selected exactly when the controls are enabled, the same
            // mapping that bypasAllBtn_Click reads back into mEntireByPass.
            bypasAllBtn.IsSelected = !sts;
        }
    }

}
