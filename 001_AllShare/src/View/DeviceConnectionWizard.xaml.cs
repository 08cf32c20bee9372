/*
 * Code-behind for a five-step device connection wizard. The CurrentStepKind dependency property
 * holds the active step, and the Previous, Next, Connect and OK handlers move it one step at a
 * time while switching which buttons are enabled and visible. The constructor splits three view
 * models across the step panels and buttons. Network availability is checked once at start and
 * then every half second, and the wizard popup closes after an information dialog once the network
 * is gone. On step 4 two device lists share one selection, and Connect runs the step-4 view
 * model's command before handing the chosen device to the step-5 view model. StepConverter yields
 * Visible only when a bound step equals its converter parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using AllShare.ViewModel.DeviceConnectionWizard;
using Common.Util;
using Common.Resources;
using UI.ViewUtil;
using UI.Dialogs;
using AllShareCore.Models;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using AllShareCore.Models.Setting;
using System.Text.RegularExpressions;

namespace AllShare.View
{
    public partial class DeviceConnectionWizard : UserControl
    {
        /// <summary>
        /// Registered without metadata, so it starts at the default value of StepKinds. The Move
        /// methods change it with ++ and --, so the members from Step1 to Step5 must have
        /// consecutive values.
        /// </summary>
        public static readonly DependencyProperty CurrentStepKindProperty = DependencyProperty.Register("CurrentStepKind", typeof(StepKinds), typeof(DeviceConnectionWizard));

        public StepKinds CurrentStepKind
        {
            get
            {
                return (StepKinds)GetValue(CurrentStepKindProperty);
            }
            set
            {
                SetValue(CurrentStepKindProperty, value);
            }
        }
        
        /// <summary>
        /// Both device lists get the same three handlers. Each handler tells the lists apart either
        /// by sender or by checking both lists.
        /// </summary>
        public DeviceConnectionWizard()
        {
            InitializeComponent();

            this.ui_lbSearchDevice.MouseDown += new MouseButtonEventHandler(ListBox_MouseDown);
            this.ui_lbSearchDevice.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);
            this.ui_lbSearchDevice.MouseDoubleClick += new MouseButtonEventHandler(ListBox_MouseDoubleClick);

            this.ui_lbSettingDevice.MouseDown += new MouseButtonEventHandler(ListBox_MouseDown);
            this.ui_lbSettingDevice.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);
            this.ui_lbSettingDevice.MouseDoubleClick += new MouseButtonEventHandler(ListBox_MouseDoubleClick);
        }

        /// <summary>
        /// The second context must be a Step4_SelectDeviceViewModel and the third a
        /// Step5_CompleteViewModel, because ui_btnConn_Click casts the Connect button's and
        /// ui_dpStep5's DataContext to those types.
        /// </summary>
        public DeviceConnectionWizard(object dataContext1, object dataContext2,object dataContext3) : this()
        {
            this.ui_dpStep1.DataContext = dataContext1;
            this.ui_btnNext.DataContext = dataContext1;

            this.ui_dpStep4.DataContext = dataContext2;
            this.ui_btnConn.DataContext = dataContext2;

            this.ui_dpStep5.DataContext = dataContext3;

            // Init 
            this.ui_btnPrevious.IsEnabled = false;
            this.ui_btnConn.IsEnabled = false;
            this.ui_btnConn.Visibility = Visibility.Collapsed;
            this.ui_chkAutoRun.IsChecked = RegistryManager.IsExecuteWizardAutomatically;
            this.ui_chkAutoConn.IsChecked = RegistryManager.IsDefalutAccessAllow;

            // Runs after InitializeComponent so that ui_tblk1 already holds its text when its
            // inlines are rebuilt.
            HighlightText(ui_tblk1);

            bool isNetworkConnected = NetworkInterface.GetIsNetworkAvailable();

            if (!isNetworkConnected)
            {
                // Queued at ContextIdle, so the dialog appears only after the dispatcher's
                // higher-priority work such as loading and layout.
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(delegate
                {
                    DefaultPopupContent popupContent = new DefaultPopupContent();
                    popupContent.UseDefaultCheckBox = false;
                    popupContent.Width = 400;

                    ModalWindowFrame popup = new ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEFAULT_POPUP, Res.ASH_Common_Information, Res.ASH_Popup_DeviceNotConnectedNetwork, UI.ViewUtil.POPUPOPTION.OK, popupContent);

                    // The wizard popup is closed by its key string whenever ShowDialog returns a
                    // value.
                    if (popup.ShowDialog().HasValue)
                    {                        
                        PopupHelper.Close("AllShare.View.DeviceConnectionWizard");
                    }
                }));
            }
            else
            {
                // The timer starts here as well as on Loaded, and Unloaded stops it, so polling
                // pauses while the control is out of the visual tree.
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(0.5);
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
                this.Loaded += delegate { timer.Start(); };
                this.Unloaded += delegate { timer.Stop(); };
            }            
        }

        /// <summary>
        /// On the first offline tick the handler detaches itself before showing the dialog. After
        /// that, a restart from the Loaded delegate ticks with no handler, so the dialog is shown
        /// at most once.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            bool isNetworkConnected = NetworkInterface.GetIsNetworkAvailable();

            if (!isNetworkConnected)
            {
                DispatcherTimer timer = sender as DispatcherTimer;

                if (timer != null)
                {
                    timer.Tick -= timer_Tick;
                    timer.Stop();
                }

                DefaultPopupContent popupContent = new DefaultPopupContent();
                popupContent.UseDefaultCheckBox = false;
                popupContent.Width = 400;

                ModalWindowFrame popup = new ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEFAULT_POPUP, Res.ASH_Common_Information, Res.ASH_Popup_DeviceNotConnectedNetwork, UI.ViewUtil.POPUPOPTION.OK, popupContent);

                if (popup.ShowDialog().HasValue)
                {                    
                    PopupHelper.Close("AllShare.View.DeviceConnectionWizard");
                }
            }
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Raising Click reuses ui_btnConn_Click, which returns early when neither list has a
            // selection.
            this.ui_btnConn.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Connect is enabled while either list has a selected item, because ListBox_MouseDown
            // keeps at most one of the lists selected.
            if (this.ui_lbSearchDevice.SelectedItem != null || this.ui_lbSettingDevice.SelectedItem != null)
            {
                this.ui_btnConn.IsEnabled = true;
            }
            else
            {
                this.ui_btnConn.IsEnabled = false;
            }
        }

        private void ListBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBox targetListBox = sender as ListBox;

            if (targetListBox == null)
            {
                return;
            }

            // Clicking one list clears the other one's selection. This keeps ui_btnConn_Click and
            // ListBox_SelectionChanged working against a single chosen device.
            if (targetListBox.Equals(this.ui_lbSearchDevice))
            {
                this.ui_lbSettingDevice.SelectedItem = null;
            }
            else if (targetListBox.Equals(this.ui_lbSettingDevice))
            {
                this.ui_lbSearchDevice.SelectedItem = null;
            }
        }

        private void ui_btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            MovePreviousStep();
        }

        private void ui_btnNext_Click(object sender, RoutedEventArgs e)
        {
            MoveNextStep();
        }

        /// <summary>
        /// Order matters here: the connect command runs first, then the wizard moves to step 5, and
        /// only then does the step-5 view model get the device. When both lists have a selection,
        /// the search list wins, in the same way at both places.
        /// </summary>
        private void ui_btnConn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            if (btn == null)
            {
                return;
            }

            // The DataContext comes from the three-argument constructor's second argument.
            Step4_SelectDeviceViewModel step4viewModel = btn.DataContext as Step4_SelectDeviceViewModel;

            // Provider Setting
            if (this.ui_lbSearchDevice.SelectedItem != null)
            {
                step4viewModel.CMD_Connect.Execute(this.ui_lbSearchDevice.SelectedItem);
            }
            else if (this.ui_lbSettingDevice.SelectedItem != null)
            {
                step4viewModel.CMD_Connect.Execute(this.ui_lbSettingDevice.SelectedItem);
            }
            else
            {
                return;
            }

            // The move from Step4 to Step5 does not clear either list's selection, so the selected
            // item read below is still the one that was connected.
            MoveNextStep();

            // 연결된 디바이스 정보 셋팅.
            Step5_CompleteViewModel viewModel = this.ui_dpStep5.DataContext as Step5_CompleteViewModel;

            if (step4viewModel != null)
            {
                ConnectedDeviceViewModel target = null;

                if (this.ui_lbSearchDevice.SelectedItem != null)
                {
                    target = this.ui_lbSearchDevice.SelectedItem as ConnectedDeviceViewModel;
                }
                else if (this.ui_lbSettingDevice.SelectedItem != null)
                {
                    target = this.ui_lbSettingDevice.SelectedItem as ConnectedDeviceViewModel;
                }

                if (target != null)
                {
                    viewModel.SetConnectedDeviceViewModel(target);
                }
            }
        }

        /// <summary>
        /// Shows a confirmation whose checkbox starts from the auto-run setting. The owner window
        /// is disabled while the dialog is open and is re-enabled only when the user does not
        /// confirm. When the user confirms, the wizard closes, so the window stays disabled.
        /// </summary>
        private void ui_btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DefaultPopupContent popupContent = new DefaultPopupContent();
            popupContent.UseDefaultCheckBox = true;
            popupContent.IsChecked = RegistryManager.IsExecuteWizardAutomatically;
            popupContent.Width = 300;

            string msg = Res.ASH_Popup_AutoRunWizardAllShare;

            string description = Res.ASH_Popup_CloseWizard;

            ModalWindowFrame popup = new ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_CloseTitle, description, UI.ViewUtil.POPUPOPTION.OKCANCEL, true, msg, popupContent);

            Window parentWindow = UI.ViewUtil.Helper.FindByParentType(this, typeof(Window)) as Window;

            if (parentWindow != null)
            {
                popup.Owner = parentWindow;

                parentWindow.IsEnabled = false;
            }

            if (popup.ShowDialog().HasValue)
            {
                if (popup.ReturnPopupResult == MessageBoxResult.OK)
                {
                    // Comparing with == true turns an unset (null) checkbox into false.
                    RegistryManager.IsExecuteWizardAutomatically = popupContent.IsChecked == true;

                    // Closes with Cancel so the caller can tell an abandoned wizard from one
                    // finished with OK.
                    PopupHelper.Close(this, MessageBoxResult.Cancel);
                }
                else
                {
                    if (parentWindow != null)
                    {
                        parentWindow.IsEnabled = true;
                    }
                }
            }
        }

        private void ui_btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Saves both final-step checkboxes. A null IsChecked is saved as false.
            RegistryManager.IsDefalutAccessAllow = ui_chkAutoConn.IsChecked == true;
            RegistryManager.IsExecuteWizardAutomatically = ui_chkAutoRun.IsChecked == true;

            PopupHelper.Close(this, MessageBoxResult.OK);
        }

        private void MovePreviousStep()
        {
            // Step1 is the lower bound. The button states below are worked out again from the new
            // step rather than flipped.
            if (CurrentStepKind == StepKinds.Step1)
            {
                return;
            }

            CurrentStepKind--;

            this.ui_btnPrevious.IsEnabled = CurrentStepKind > StepKinds.Step1;
            this.ui_btnNext.IsEnabled = CurrentStepKind < StepKinds.Step5;

            if (CurrentStepKind == StepKinds.Step4)
            {
                this.ui_btnNext.Visibility = Visibility.Collapsed;
                this.ui_btnConn.Visibility = Visibility.Visible;
            }
            else
            {
                this.ui_btnNext.Visibility = Visibility.Visible;
                this.ui_btnConn.Visibility = Visibility.Collapsed;
            }

            if (CurrentStepKind == StepKinds.Step5)
            {
                this.ui_btnPanel1.Visibility = Visibility.Collapsed;
                this.ui_btnOK.Visibility = Visibility.Visible;
            }
            else
            {
                this.ui_btnPanel1.Visibility = Visibility.Visible;
                this.ui_btnOK.Visibility = Visibility.Collapsed;
            }
        }

        private void MoveNextStep()
        {
            // Step5 is the upper bound, so a second Connect or Next on the last step does nothing.
            if (CurrentStepKind == StepKinds.Step5)
            {
                return;
            }

            CurrentStepKind++;

            this.ui_btnPrevious.IsEnabled = CurrentStepKind > StepKinds.Step1;
            this.ui_btnNext.IsEnabled = CurrentStepKind < StepKinds.Step5;

            // Entering step 2 refreshes the remote device list and removes denied devices from the
            // access list. This happens only when moving forward. Because this branch comes first,
            // the Next/Connect visibility is left as it was, which is Next visible when coming
            // from Step1.
            if (CurrentStepKind == StepKinds.Step2)
            {
                PlayerMainModel.Instance.SettingInfo.Remote.RefreshRemoteDeviceList();
                PlayerMainModel.Instance.SettingInfo.RemoveDeniedDeviceFromAccessList();
            }
            else if (CurrentStepKind == StepKinds.Step4)
            {
                this.ui_btnNext.Visibility = Visibility.Collapsed;
                this.ui_btnConn.Visibility = Visibility.Visible;
            }
            else
            {
                this.ui_btnNext.Visibility = Visibility.Visible;
                this.ui_btnConn.Visibility = Visibility.Collapsed;
            }

            if (CurrentStepKind == StepKinds.Step5)
            {
                // On the last step the main button panel is replaced by the OK button, whose
                // handler saves the settings.
                this.ui_btnPanel1.Visibility = Visibility.Collapsed;
                this.ui_btnOK.Visibility = Visibility.Visible;
            }
            else
            {
                this.ui_btnPanel1.Visibility = Visibility.Visible;
                this.ui_btnOK.Visibility = Visibility.Collapsed;
            }
        }

        private void HighlightText(TextBlock textBlock)
        {
            if (textBlock == null)
            {
                return;
            }

            string key = "방화벽 설정";

            // The capturing group makes Regex.Split keep each match as its own element. For
            // example, text "A key B" splits into "A ", the key, and " B". Empty strings can
            // appear when the key sits at either end.
            Regex regex = new Regex("(" + key + ")", RegexOptions.IgnoreCase);

            String[] arr = regex.Split(textBlock.Text);

            textBlock.Inlines.Clear();

            foreach (String s in arr)
            {
                // Each piece that matches the key becomes an orange Run. Other pieces are added as
                // plain text in their original order.
                if (regex.Match(s).Success)
                {
                    Run r = new Run(s);
                    r.Foreground = new SolidColorBrush(Color.FromRgb(240, 155, 87));
                    textBlock.Inlines.Add(r);
                }
                else
                {
                    textBlock.Inlines.Add(s);
                }
            }
        }

        private void ui_btnFireWallHelp_Click(object sender, RoutedEventArgs e)
        {
            Helper.ViewHelpPopup(HELPPOPUPTYPE.FIREWALL_PC);
        }
    }

    /// <summary>
    /// 리소스에 참조하는 목적으로 사용함.
    /// </summary>
    class StepConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Returns Visible only when value equals parameter. Both must be boxed StepKinds; a null,
        /// a string parameter or any other type fails the cast, and the catch turns that into
        /// Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility retValue = Visibility.Collapsed;

            try
            {
                StepKinds current = (StepKinds)value;
                StepKinds expected = (StepKinds)parameter;

                // Current 에 따라서 결과 값을 제어합니다.
                if (current == expected)
                {
                    retValue = Visibility.Visible;
                }
            }
            catch
            { }

            return retValue;
        }

        /// <summary>
        /// Works one way only; binding back to the source throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
