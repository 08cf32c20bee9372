/*
 * Runs the main window of a media-sharing program. On load it starts a power-event watcher, sets
 * up the models, database, remote server and helper agent, starts the local DMS service and then
 * the DMR player, closes the splash window, and prunes shared folders that are missing or
 * unreadable. The splash window lives on its own STA thread, which OnInitialized starts and
 * MainFrame_Loaded closes, so that order must hold. Worker threads check network adapters,
 * power-saving mode and updates, and a WMI watcher refreshes the DMS list after resume. Menu
 * handlers enable items by Tag for whichever of three views is visible, and OnClosing saves
 * settings, play lists and pins, then disposes players, models and the database agent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using AllShare.CommandHandler; 
using AllShare.DLNADmrStack;
using AllSharePlayer.DMR;
using Common.Resources;
using Common.Util;
using UI.Dialogs;
using UI.ViewUtil;
using Helper = UI.ViewUtil.Helper;
using AllShare.View;
using Microsoft.Win32;
using AllSharePlayer.View;
using AllShareCore.Commands;
using AllShareContents.View;
using UI.Controls;
using AllShareCore.Util.DBAccess;
using System.Net.NetworkInformation;
using AllShareCore.Models;
using AllShareCore.Models.Setting;
using AllShareSetting.View;
using System.Windows.Input;
using System.Diagnostics;
using System.Management;
using AllShareCore.Util.XMLDataConverter;
using AllShareCore.Util;
using AllShareSetting.SettingViewModels;
using System.ComponentModel;
using System.Globalization;
using AllShare.ViewModel;
using AllShare.ViewModel.DeviceConnectionWizard;
using AllShareSetting;
using System.Windows.Markup;
using AllShare.Remote;
using AllShareRemote.Remote;
using AllShareContents.ViewModel.Popup;

namespace AllShare
{
    /// <summary>
    /// MainFrame window.
    /// </summary> 
    public partial class MainFrame : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        #region Variables

        #region <-- Splash Window -->
        /// <summary>
        /// Created on splashWindowPopupThread, not on the UI thread, so it may only be touched
        /// through its own Dispatcher. MainFrame_Loaded closes it that way and then clears this
        /// field.
        /// </summary>
        private SplashWindow _splashWindow;
        /// <summary>
        /// Separate STA thread that owns the splash window and runs that window's dispatcher loop
        /// until the window closes.
        /// </summary>
        private Thread splashWindowPopupThread;
        #endregion

        /// <summary>
        /// Set true only while MainFrame_Loaded does the first switch to the contents page.
        /// ui_RadioButtonContentsManager_Checked reads it and does not restore the media list
        /// scroll and selection while it is set.
        /// </summary>
        private bool _isFirstButtonCheck = false;

        /// <summary>
        /// Keeps a second disconnect popup from opening on top of the first. showNetworkStatusProc
        /// sets it when it opens one, and HasNoEnabledAdaptorMsgBox_Closed clears it.
        /// NetworkChange_NetworkAvailabilityChanged checks it before calling showNetworkStatusProc.
        /// </summary>
        private bool isOpenNetworkCheckPopup = false;
        /// <summary>
        /// Native window handle captured in OnApplyTemplate. SetWindowState uses it to hook
        /// WindowProc around a maximize or restore, so it must be set before the first state
        /// change.
        /// </summary>
        private IntPtr handle;
        /// <summary>
        /// Records whether this code last put the window into Maximized. SetWindowState and
        /// SetWindowState_Modified pick the next state from this flag, not from WindowState, and
        /// flip it each time.
        /// </summary>
        private bool _isMaximize = false;

        private EContentsListType _currentEContentListType;
        public EContentsListType CurrentEContentListType
        {
            get { return _currentEContentListType; }
            set { _currentEContentListType = value; }
        }

        public SizePosition AddContentPopupSize { get; set; }
        public SizePosition LocalPlayerPopupSize { get; set; }

        public static AllShareCore.Remote.RemoteClient client = null;

        /// <summary>
        /// Taken from the contents view on the first mouse press while that view is visible. It
        /// stays null until a lookup succeeds, and after that it is reused.
        /// </summary>
        private AllShareContents.View.PlayListLibrary playListLibrary = null;

        /// <summary>
        /// Loads the managed DMS list during InitializeAllShare and writes it back in OnClosing.
        /// </summary>
        private MainLibraryDMSListXMLConverter mainLibraryDMSListXMLConverter = new MainLibraryDMSListXMLConverter();

        /// <summary>
        /// WindowProc sets this when the window gains or loses focus. Because it is a dependency
        /// property, XAML can bind to it.
        /// </summary>
        public static DependencyProperty IsWindowFocusProperty = DependencyProperty.Register("IsWindowFocus", typeof(bool), typeof(MainFrame));
        public bool IsWindowFocus
        {
            get { return (bool)GetValue(IsWindowFocusProperty); }
            set { SetValue(IsWindowFocusProperty, value); }
        }

        /// <summary>
        /// Device-pixel scale factors read from the composition target in MainFrame_Loaded; both
        /// stay 1.0 until then. Window_SizeChanged multiplies WPF units by them. For example, at
        /// 150% scaling a width of 800 units becomes 1200 device pixels.
        /// </summary>
        private double _ratioWidth = 1.0;
        private double _ratioHeight = 1.0;

        /// <summary>
        /// Play-list ListView found by name inside the player main view. It is looked up only while
        /// that view is visible, when a menu opens or Select All runs, and is then kept.
        /// </summary>
        private ListView _playList;
        /// <summary>
        /// WMI watcher for power-management events. InitEventWatcher starts it and OnClosing stops
        /// it.
        /// </summary>
        private ManagementEventWatcher _watcher;
        /// <summary>
        /// Last enabled state the Edit menu worked out for its Delete item. The IsEnabledDelete
        /// setter restores this value on true, so re-enabling cannot turn Delete on when the menu
        /// found nothing deletable.
        /// </summary>
        private bool _isEnabledDeleteMenu = true;

        public static readonly DependencyProperty IsEnabledDeleteProperty = DependencyProperty.Register("IsEnabledDelete", typeof(bool), typeof(MainFrame), null);
        /// <summary>
        /// The setter updates ui_menuItemDelete before storing the value. False disables the item
        /// outright. True enables it only if the Edit menu last found something to delete. A
        /// binding that writes the property through SetValue skips this wrapper and leaves the menu
        /// item unchanged.
        /// </summary>
        public bool IsEnabledDelete
        {
            get { return (bool)GetValue(IsEnabledDeleteProperty); }
            set
            {
                if (!value)
                {
                    ui_menuItemDelete.IsEnabled = value;
                }
                else
                {
                    ui_menuItemDelete.IsEnabled = _isEnabledDeleteMenu;
                }
                SetValue(IsEnabledDeleteProperty, value);
            }
        }
        #endregion

        private AllShareCommandHandler commandHandler = new AllShareCommandHandler();

        #region <-- DMS/DMR --> 
        /// <summary>
        /// Read from the registry in the constructor before InitializeComponent, so XAML sees the
        /// saved value from the start. The View menu uses it to decide whether the player separator
        /// and player item are shown.
        /// </summary>
        public static DependencyProperty IsMiniPlayerModeProperty = DependencyProperty.Register("IsMiniPlayerMode", typeof(bool), typeof(MainFrame));
        public bool IsMiniPlayerMode
        {
            get { return (bool)GetValue(IsMiniPlayerModeProperty); }
            set { SetValue(IsMiniPlayerModeProperty, value); }
        }
        /// <summary>
        /// Created in StartRemoteServer. It stays null only if the server constructor itself
        /// throws; a failure inside Initialize leaves the object assigned.
        /// </summary>
        public AllShareRemoteServer rServer;
        /// <summary>
        /// Wraps the local DMR stack. It is created in InitializeDMRApi, so OnClosing checks it for
        /// null before disposing. A rename arriving while it is null is caught by
        /// Share_ServerNameChanged.
        /// </summary>
        public DmrAPIWrapper DmrPlayAgent;
        #endregion

        /// <summary>
        /// Re-entry guard for Window_SizeChanged. It is set while that handler resizes the window
        /// through SetWindowPos, so any SizeChanged raised during that call returns at once. It is
        /// cleared afterwards.
        /// </summary>
        private bool _isChangedSize = false;

        /// <summary>
        /// Initializes a new instance of the MainFrame class.
        /// </summary> 
        public MainFrame()
        {
            AllShareLogger.OutputDebugString(@"[Initialization] MainFrame() Constructor");
            // Right-to-left layout comes from the saved language culture. The name is upper-cased
            // so that, for example, "ar-AE" matches "AR-AE". For the three listed cultures the
            // main window gets IsRTLMode, and the shared ui_fdrFlow resource becomes RightToLeft,
            // but only if that resource already holds a FlowDirection.
            string current = new CultureInfo(RegistryManager.LanguageCulture).ToString().ToUpper();
            if (current.Equals("AR-AE") || current.Equals("HE-IL") || current.Equals("FA-IR"))
            {
                System.Windows.Application.Current.MainWindow.SetValue(DependencyProperties.IsRTLModeProperty, true);
                object resource = System.Windows.Application.Current.Resources["ui_fdrFlow"];
                if (resource is FlowDirection)
                {
                    System.Windows.Application.Current.Resources["ui_fdrFlow"] = FlowDirection.RightToLeft;
                }
            }

            var x = AllShareCore.Models.PlayerMainModel.Instance; //for Resource Reload
            var y = AllShareCore.Models.ContentsMainModel.Instance;//for Resource Reload

            IsMiniPlayerMode = RegistryManager.IsMiniPlayerMode;

            this.InitializeComponent();

            // Loaded runs the heavy start-up work and then unhooks itself. Unloaded closes the
            // other application windows.
            this.Loaded += new RoutedEventHandler(MainFrame_Loaded);
            this.Unloaded += new RoutedEventHandler(MainFrame_Unloaded);

            // Minimize and maximize react on the preview mouse press, not on Click. The maximize
            // handler toggles the button's IsChecked itself and marks the press handled, so the
            // toggle button does not flip a second time.
            ui_buttonMinimize.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ui_buttonMinimize_PreviewMouseLeftButtonDown);
            ui_buttonMaximize.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ui_buttonMaximize_PreviewMouseLeftButtonDown);
            ui_buttonClose.Click += new RoutedEventHandler(ui_buttonClose_Click);
            ui_panelMenu.MouseLeftButtonDown += new MouseButtonEventHandler(ui_panelMenu_MouseLeftButtonDown);

            // These three command bindings sit on the window, so the commands work from any
            // element inside it: library settings, play on this computer, and open the local
            // player.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_OpenLibrarySettingPopup);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayContentsOnMyComputers);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_OpenLocalPlayer);
        }

        private void MainFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // Start-up order: power watcher, then models, database and remote server in
            // InitializeAllShare, then the DMS service, then the DMR. The DMR is set up with the
            // DMS device ID, so the DMS must come first. The splash window is closed only after
            // all of this.
            InitEventWatcher();
            bool isSuccess = InitializeAllShare();
            AllShareLogger.OutputDebugString(@"[Initialization] MainFrame_Loaded() ");
            // Loaded can be raised again when the window is loaded a second time. Unhooking here
            // makes the start-up sequence run once.
            this.Loaded -= new RoutedEventHandler(MainFrame_Loaded);

            uc_player.ChageFullScreenEvent += new Player.ChageFullScreenDele(uc_player_ChageFullScreenEvent);
            this.SetValue(DragDropManager.DropTargetShellStyleProperty, this);

            // TransformToDevice holds the DPI scale. M11 and M22 are 1.0 at 96 DPI and 1.25 at 120
            // DPI.
            var source = PresentationSource.FromVisual(this);
            _ratioWidth = source.CompositionTarget.TransformToDevice.M11;
            _ratioHeight = source.CompositionTarget.TransformToDevice.M22;

            // On first run the DMS service is started, the code waits one second, and then asks it
            // to update its UDN. On later runs it is started only if sharing is enabled, with no
            // wait. If neither holds, the service is not started here. The 10000 argument is
            // passed through as is.
            if (RegistryManager.IsFirstAllShareExecution)
            {
                AllShareCore.Util.MyDMSServiceHelper.Instance.StartService(10000);
                Thread.Sleep(1000);
                AllShareCore.Util.MyDMSServiceHelper.Instance.UpdateUDN();
            }
            else if (RegistryManager.IsShareMyContents)
            {
                AllShareCore.Util.MyDMSServiceHelper.Instance.StartService(10000);
                AllShareCore.Util.MyDMSServiceHelper.Instance.UpdateUDN();
            }
            AllShareLogger.OutputDebugString(@"[Initialization] 0) Activate DMS Done ");

            

            // InitializeAllShare returns true on every path that does not throw, so in practice
            // the DMR is always set up here.
            if (isSuccess)
            {
                InitializeDMRApi(RegistryManager.ServerFriendlyName);
            }

            // DMS monitoring starts whether or not the DMR came up.
            AllShareCore.Models.AllShareMainModel.Instance.StartDmsMonitoringThread(false);

            // A later rename of the server in settings pushes the new name to the DMR and to both
            // controllers. OnClosing unsubscribes this handler.
            SettingShareModel.ServerNameChanged += new AllShareCore.Models.Event.OnServerNameChanged(Share_ServerNameChanged);

            // The splash window belongs to another thread, so it is closed through its own
            // Dispatcher. Invoke waits until the close has run, and only then is the field
            // cleared. The splash window's Closed handler shuts down that dispatcher, which ends
            // the splash thread.
            if (_splashWindow != null)
            {
                _splashWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => 
                { 
                    _splashWindow.Close(); 
                }));
                _splashWindow = null;
            }

            // IsContentsMode is what later menu handlers read to choose between the contents view
            // and the player view.
            AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode = true;

            // The flag surrounds only this one call, so clicks on the contents button after
            // start-up restore the scroll state as usual.
            _isFirstButtonCheck = true;
            Helper.ChangedVisibleControlFromMainView(PAGETYPE.CONTENTSMANAGER);
            _isFirstButtonCheck = false;

            // On first run the share settings are edited on a copy held by a settings view model
            // and then written back as a whole. On later runs the live settings are refreshed and
            // pruned in place. Both branches check up to three times, sleeping one second after
            // each failure, for a running DMS service with a connected remote client. If that
            // never happens, no folder is checked. This can hold the UI thread for about three
            // seconds.
            if (AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share.IsFirstAllShareExecution)
            {
                AllShareCore.Models.AllShareMainModel.Instance.IsFirstAllShareExecution = true;

                SettingMyPCShareViewModel settingMyPCShareViewModel = new SettingMyPCShareViewModel(AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share);

                settingMyPCShareViewModel.SettingShareTemp.IsChanged = true;

                // 복사한 리스트를 기준으로 존재하지 않는 폴더를 리스트를 추출한다. 
                int count = 3;

                do
                {
                    if (AllShareCore.Util.MyDMSServiceHelper.Instance.IsDMSServiceRunning()
                        && AllShareCore.Util.MyDMSServiceHelper.Instance.IsRemoteClientConnected())
                    {
                        ArrayList settingFolderList = settingMyPCShareViewModel.SettingShareTemp.ShareFolderList;
                        // The loop walks a copy, so removing folders from the settings inside the
                        // loop cannot invalidate this enumerator.
                        foreach (var shareFolder in new ArrayList(settingFolderList))
                        {
                            // Entries that are not strings, or are empty, are skipped, not
                            // removed.
                            string folderPath = shareFolder as string;
                            if (string.IsNullOrEmpty(folderPath))
                            {
                                continue;
                            }

                            // The flag stays true only when the folder exists and its
                            // access-control list can be read. A missing folder, or any exception
                            // from GetAccessControl, sets it to false and the folder is dropped.
                            // For example, a share folder that was deleted fails Directory.Exists
                            // and is removed.
                            bool IsAccessDeniedShareFolder = true;
                            if (Directory.Exists(folderPath))
                            {
                                try
                                {
                                    // Only whether this call succeeds matters; the returned
                                    // security object is not used.
                                    System.Security.AccessControl.DirectorySecurity ds = Directory.GetAccessControl(folderPath);
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    IsAccessDeniedShareFolder = false;
                                }
                                catch
                                {
                                    IsAccessDeniedShareFolder = false;
                                }
                            }
                            else
                            {
                                IsAccessDeniedShareFolder = false;
                            }

                            if (!IsAccessDeniedShareFolder)
                            {
                                settingMyPCShareViewModel.SettingShareTemp.RemoveSharedFolder(folderPath);
                            }
                        }
                            
                        // The pruned copy replaces the live share settings in one assignment.
                        AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share = settingMyPCShareViewModel.SettingShareTemp;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                    count--;
                } while (count > 0);

                // The first-run flag is cleared whether or not the DMS ever became ready. The next
                // start therefore takes the else branch, which prunes the live list instead.
                AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share.IsFirstAllShareExecution = false;

                // When the share folders changed, the contents list is asked to show its
                // folder-loading state.
                if (AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share.IsShareFolderChanged == true)
                {
                    ViewUpdateShareFolderLoading();
                }

                // Marks first execution on the main window and shows the usage guide in the
                // contents view. While the guide is visible, the Edit menu keeps Select All
                // disabled.
                System.Windows.Application.Current.MainWindow.SetValue(DependencyProperties.IsFirstAllShareExecutionProperty, true);
                uc_contentsMainView.IsUsedGuide = Visibility.Visible;
            }
            else
            {
                // Unreadable folders are only collected inside the loop, because the foreach walks
                // the live ShareFolderList. They are removed after the loop ends.
                ArrayList notAccessFolderList = new ArrayList();
                int count = 3;
                do
                {
                    if (AllShareCore.Util.MyDMSServiceHelper.Instance.IsDMSServiceRunning()
                        && AllShareCore.Util.MyDMSServiceHelper.Instance.IsRemoteClientConnected())
                    {
                        // Both device and folder lists are refreshed from the service first, so
                        // the check runs against current entries.
                        AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Remote.RefreshRemoteDeviceList();
                        AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share.RefreshSharedFolderList();

                        ArrayList settingFolderList = AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share.ShareFolderList;

                        foreach (string shareFolder in settingFolderList)
                        {
                            bool IsAccessDeniedShareFolder = true;
                            if (Directory.Exists(shareFolder))
                            {
                                try
                                {
                                    System.Security.AccessControl.DirectorySecurity ds = Directory.GetAccessControl(shareFolder);
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    IsAccessDeniedShareFolder = false;
                                }
                                catch
                                {
                                    IsAccessDeniedShareFolder = false;
                                }
                            }
                            else
                            {
                                IsAccessDeniedShareFolder = false;
                            }

                            if (!IsAccessDeniedShareFolder)
                            {
                                notAccessFolderList.Add(shareFolder);
                            }
                        }

                        break;
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }

                    count--;
                } while (count > 0);

                // Any removal leads to a shared-folder update and a full scan. Otherwise, if the
                // service runs and is not scanning already, only folder monitoring starts. When
                // the DMS never became ready, the list stays empty and the second path is taken.
                if (notAccessFolderList.Count > 0)
                {
                    foreach (string shareFolder in notAccessFolderList)
                    {
                        AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share.RemoveSharedFolder(shareFolder);
                    }
                    AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share.UpdateSharedFolder();
                    AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.StartScan();
                }
                else
                {
                    if (AllShareCore.Util.MyDMSServiceHelper.Instance.IsDMSServiceRunning() && !AllShareCore.Util.MyDMSServiceHelper.Instance.IsOnScanning())
                    {
                        AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.StartFolderMonitoringThread();
                    }
                }
            }

            // The adapter check runs off the UI thread, and any popup it raises is queued back
            // through a dispatcher. This thread ends after that single check.
            Thread networkCheckThread = new Thread(this.showNetworkStatusProc);
            networkCheckThread.Start();

            // The update check runs only when auto-update is enabled. The update agent does its
            // work in its constructor; the argument is false here and true from the Update menu.
            if (RegistryManager.IsAutoUpdateCheck)
            {
                Thread liveUpdate = new Thread(CheckLatestAllshareTreadProc);
                liveUpdate.IsBackground = true;
                liveUpdate.Start();
            }

            // The power-saving poller loops forever. Because it is a background thread, it does
            // not keep the process alive after the window closes.
            Thread powerSavingChecker = new Thread(PowerSavingModeSettingThreadProc);
            powerSavingChecker.IsBackground = true;
            powerSavingChecker.Start();
                         
            // Both the server list and the renderer list are refreshed once at start-up.
            AllShareCore.Models.ContentsMainModel.Instance.RefreshDmsList(true);
            AllShareCore.Models.PlayerMainModel.Instance.RefreshRendererList();

            // The wizard menu item is shown when the registry flag is on. showNetworkStatusProc
            // repeats this check and may also open the wizard.
            if (RegistryManager.IsConnectWizardOn)
            {
                ui_menuItemDeviceConnWizard.Visibility = Visibility.Visible;
            }

            // Display changes refit the window; see SystemEvents_DisplaySettingsChanged.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            #region Test Code
            // Optional minimum size read from the registry as "width,height". For example,
            // "900,600" grows the window to at least 900 by 600 and sets those minimums. A part
            // that fails to parse becomes 0, which leaves that dimension's size alone and sets its
            // minimum to 0. A string without exactly two parts is ignored.
            if (RegistryManager.IsUsedMinSizeTest && !string.IsNullOrEmpty(RegistryManager.MainMinSize))
            {
                string waveDir = RegistryManager.MainMinSize;
                string[] temp = waveDir.Split(',');
                if (temp.Length == 2)
                {
                    double x = 0;
                    double y = 0;
                    double.TryParse(temp[0], out x);
                    double.TryParse(temp[1], out y);
                    if (this.Height < y)
                    {
                        this.Height = y;
                    }
                    if (this.Width < x)
                    {
                        this.Width = x;
                    }
                    this.MinHeight = y;
                    this.MinWidth = x;
                }
            }
            #endregion Test Code
            #region Handling Network Change
            // Only the loss of network availability is handled; regaining it is ignored.
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
            
            #endregion
        }

        /// <summary>
        /// Raised on a thread-pool thread. showNetworkStatusProc does its UI work through
        /// dispatchers, which is why it is called directly here.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable == false)
            {
                if (isOpenNetworkCheckPopup == false)
                {
                    showNetworkStatusProc();
                }
            }
        }

        /// <summary>
        /// If the display changes while the window is maximized, a one-shot SizeChanged handler is
        /// attached, and SetWindowState_Modified flips the state based on _isMaximize. The size
        /// change that follows runs Helper.CheckWindowSize. In Normal state, CheckWindowSize is
        /// queued on the dispatcher behind a half-second wait. Other states do nothing.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            AllShareLogger.OutputDebugString("SystemEvents_DisplaySettingsChanged ");
            if (this.WindowState == WindowState.Maximized)
			{
                // Attached before the state change so that the size change it causes is caught.
                // The handler detaches itself after one call.
                this.SizeChanged += new SizeChangedEventHandler(MainFrame_SizeChanged);
                this.SetWindowState_Modified();

                AllShareLogger.OutputDebugString("SystemEvents_DisplaySettingsChanged 2");
                //프레임 크기 조정(트레이버튼 기기 PC 화면 버튼 ON 상태 일때 PC 해상도 변경 시)

                ui_buttonMaximize.IsChecked = !(ui_buttonMaximize.IsChecked == true);
			}
			else if (this.WindowState == WindowState.Normal)
			{
				AllShareLogger.OutputDebugString("WindowState.Normal ");

                //프레임 크기 조정(트레이버튼 기기 PC 화면 버튼 OFF 상태 일때 PC 해상도 변경 시)
				this.Dispatcher.BeginInvoke(DispatcherPriority.Render,new Action(() =>
				{
					// The wait happens inside the dispatcher callback, so the UI thread is held
					// for half a second before CheckWindowSize runs.
					AutoResetEvent waiter = new AutoResetEvent(false);
					waiter.WaitOne(TimeSpan.FromSeconds(0.5));
					waiter.Close();
					AllShareLogger.OutputDebugString("WindowState.Normal Done");
					Helper.CheckWindowSize(this);
				}));

			}
        }

        /// <summary>
        /// One-shot handler: it detaches itself first, so later size changes do not repeat the
        /// check. It then queues CheckWindowSize at Send, the highest dispatcher priority.
        /// </summary>
        private void MainFrame_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.SizeChanged -= new SizeChangedEventHandler(MainFrame_SizeChanged);

            AllShareLogger.OutputDebugString("WindowState.Maximized ");
            //윈도우 크기 조정(설정해상도가 변경 됨, 창위치 변경, 최대화 버튼 클릭에 따른 최대화 및 복구)
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                AllShareLogger.OutputDebugString("WindowState.Maximized Done");
                Helper.CheckWindowSize(this);
            }));
        }

        /// <summary>
        /// Polls every ten seconds for the life of the process, with no exit condition.
        /// PowerSavorManager decides what, if anything, to change.
        /// </summary>
        private void PowerSavingModeSettingThreadProc()
        {
            while (true)
            {
                System.Threading.Thread.Sleep(10000);
                PowerSavorManager.UpdatePowerSavingMode();
            }
        }

        /// <summary>
        /// The update agent does its work in its constructor; false here, against true from the
        /// Update menu, is passed through unchanged.
        /// </summary>
        private void CheckLatestAllshareTreadProc()
        {
            new AllShare.LiveUpdate.AllShareUpdateAgent(false);
        }

        /// <summary>
        /// Runs when the server name changes in settings and applies the new name in the same three
        /// places that InitializeDMRApi does. Any exception is swallowed, including the one raised
        /// when DmrPlayAgent is still null.
        /// </summary>
        private void Share_ServerNameChanged(object sender, string newName)
        {
            try
            {
                DmrPlayAgent.ChangeFriendlyName(newName);
                AllShareCore.Models.ContentsMainModel.Instance.SetServerControllerName(newName);
                AllShareCore.Models.PlayerMainModel.Instance.SetRendrerControllerName(newName);
            }
            catch { }
        }

        /// <summary>
        /// Runs before any mouse press reaches its target, but only while the contents view is
        /// visible. It passes the original press target to the play-list library's
        /// PlayListTextBoxLostFocus. If the library view is not found, the press is ignored and the
        /// lookup is tried again on the next press.
        /// </summary>
        private void Window_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (uc_contentsMainView.Visibility == Visibility.Visible)
            {
                if (playListLibrary == null)
                {
                    playListLibrary = uc_contentsMainView.GetPlayListLibrarayView();
                }
                if (playListLibrary == null)
                {
                    return;
                }
                playListLibrary.PlayListTextBoxLostFocus(e.OriginalSource);
            }
        }

        /// <summary>
        /// Closes every other open window when the main window unloads. Windows are matched by type
        /// name, so any window type whose name contains "MainFrame" stays open.
        /// </summary>
        private void MainFrame_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= new RoutedEventHandler(MainFrame_Unloaded);
            foreach (var window in System.Windows.Application.Current.Windows)
            {
                if (!window.GetType().ToString().Contains("MainFrame"))
                {
                    ((Window)window).Close();
                }
            }
        }

        /// <summary>
        /// Looks for at least one enabled network adapter. If there is none, it shows the
        /// disconnect popup modally on the application dispatcher. If there is one, it shows the
        /// wizard menu item and, when configured, opens the wizard. It is called from a worker
        /// thread at start-up and from the availability handler, so all UI work goes through a
        /// dispatcher.
        /// </summary>
        private void showNetworkStatusProc()
        {
            bool isExistAdaptor = false;
            ArrayList adaptors = NetworkManager.GetAdaptors();
            foreach (var adaptor in adaptors)
            {
                if (((NetworkManager.NetworkAdaptor)(adaptor)).NetEnabled == true)
                {
                    isExistAdaptor = true;
                    break;
                }
            }

            if (isExistAdaptor == false)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The adapter list is handed to the popup and cleared only after ShowDialog
                    // returns.
                    ModalWindowFrame myPopupWindow = new ModalWindowFrame(POPUPTYPE.NETWORK_DISCONNECT, adaptors, new NetworkCheckPopup());
                    myPopupWindow.Closed += new EventHandler(HasNoEnabledAdaptorMsgBox_Closed);
                    // The guard is set before ShowDialog, which blocks until the popup closes. The
                    // Closed handler clears it.
                    this.isOpenNetworkCheckPopup = true;
                    myPopupWindow.ShowDialog();
                    adaptors.Clear();
                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (RegistryManager.IsConnectWizardOn)
                    {
                        ui_menuItemDeviceConnWizard.Visibility = Visibility.Visible;
                        if (RegistryManager.IsExecuteWizardAutomatically)
                        {
                            ShowDeviceConnWizard();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Unhooks itself from the closed popup and allows the next disconnect to show a popup
        /// again.
        /// </summary>
        private void HasNoEnabledAdaptorMsgBox_Closed(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
                window.Closed -= new EventHandler(HasNoEnabledAdaptorMsgBox_Closed);
            this.isOpenNetworkCheckPopup = false;
        }

        /// <summary>
        /// Initialize Property of AllShare.
        /// </summary>
        private bool InitializeAllShare()
        {
            // Order matters here: temp path, view-model bindings, database, models, managed DMS
            // list, removal of unlibraried database rows, remote server, then the agent process.
            // Model initialization errors are logged and start-up continues. Exceptions from the
            // other steps propagate to MainFrame_Loaded. When it returns, it returns true.
            AllShareLogger.OutputDebugString(@"[Initialization] InitializeAllShare() ");
      
            AllShareConfigurationData.InitializeTempPath();

            AllShareLogger.OutputDebugString(@"[Initialization] 0) Binding ViewModels ");

            BindingViewModelsToControls();

            AllShareLogger.OutputDebugString(@"[Initialization] 1) AllShareDBAgent Init Start ");

            AllShareDBAgent.Instance.Init();

            try
            {
                // Init player models
                AllShareCore.Models.PlayerMainModel.Instance.Initialize();
                AllShareCore.Models.ContentsMainModel.Instance.Initialize();
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(@"[Initialization] Error " + e.ToString());
            }

            mainLibraryDMSListXMLConverter.LoadManagedDMSList();

            AllShareDBAgent.Instance.RemoveNotLibrariedDataFromDB(); 

            StartRemoteServer(); // remote

           

            // Start AllShareAgent
            CheckAllShareAgent();

            return true;
        }

        /// <summary>
        /// Starts the UI remote server, passing "41010" as the port argument. Initialize returns a
        /// port string; a non-empty result is written to RegistryManager.UIRemoteAgentPortNumber,
        /// and an empty result leaves the stored value alone. Any exception is logged and the
        /// server is left as far as it got.
        /// </summary>
        private void StartRemoteServer()
        {
            try
            {
                rServer = new AllShareRemote.Remote.AllShareRemoteServer();

                string portNumber = rServer.Initialize(typeof(AllShareUIEventMessage), "UIRemoteAgent", "AllShare.UIRemoteAgent", "41010");

                if (!string.IsNullOrEmpty(portNumber))
                {
                    RegistryManager.UIRemoteAgentPortNumber = portNumber;
                }
            }
            catch (Exception e) { AllShareLogger.OutputDebugString(e.ToString()); }
        }

        /// <summary>
        /// Gives the four main areas their view models from the shared MainFrameViewModel instance.
        /// InitializeAllShare calls this first, before anything loads data into those models.
        /// </summary>
        private void BindingViewModelsToControls()
        {
            var mainViewModel = AllShare.ViewModel.MainFrameViewModel.Instance;
            uc_playerMainView.DataContext = mainViewModel.PlayerMainVM;
            uc_contentsMainView.DataContext = mainViewModel.ContentsMainVM;
            uc_bottomInfoArea.DataContext = mainViewModel.BottomStatusBarVM;
            uc_slidingPopup.DataContext = mainViewModel.SlidePopupVM;
        }

        /// <summary>
        /// Starts the agent executable from the install path unless a process with that name is
        /// already running. Trailing backslashes are trimmed before one is added back, so C:\App\
        /// and C:\App both give C:\App\AllShareAgent.exe. Failures are logged and ignored.
        /// </summary>
        private void CheckAllShareAgent()
        {
            try
            {
                AllShareLogger.OutputDebugString(@"[AllShareAgent] 1) Check AllShareAgent ");
                Process[] processes = Process.GetProcessesByName("AllShareAgent");

                if (processes.Length > 0)
                {
                    return;
                }
                else
                {
                    string path = RegistryManager.IntallPath.TrimEnd(new char[] { '\\' });

                    Process process = new Process();
                    process.StartInfo.FileName = path + "\\AllShareAgent.exe";
                    process.StartInfo.Arguments = "";
                    process.StartInfo.UseShellExecute = true;
                    process.Start();
                    AllShareLogger.OutputDebugString(@"[AllShareAgent] 2) Start AllShareAgent ");
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(@"[AllShareAgent] Error " + e.ToString());
            }
        }

        /// <summary>
        /// Starts the splash thread as soon as the window is initialized, which is before Loaded.
        /// The thread must be STA because it creates and shows a WPF window. MainFrame_Loaded
        /// closes the splash window later.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            splashWindowPopupThread = new Thread(new ThreadStart(SplashWindowPopupThread));
            splashWindowPopupThread.SetApartmentState(ApartmentState.STA);
            splashWindowPopupThread.Name = "splashWindowPopupThread";
            splashWindowPopupThread.Start();

            base.OnInitialized(e);
        }

        /// <summary>
        /// Initialize Dmr API.
        /// </summary>
        /// <param name="dmrName">DMR Name</param>
        private void InitializeDMRApi(string dmrName)
        {
            // Reuses the DMR UDN saved in the registry, or creates and saves a new one when none
            // is stored. If Initialize fails with that UDN, a fresh UDN is created, saved and
            // tried once more. On success the DMR is started and its friendly name is applied. All
            // failures are only logged.
            string strDmrUuid = RegistryManager.DMR_UDN;

            DmrPlayAgent = new DmrAPIWrapper(new CallBackFunctions());

            if (string.IsNullOrEmpty(strDmrUuid))
            {
                strDmrUuid = DmrPlayAgent.CreateDeviceUDN();
                RegistryManager.DMR_UDN = strDmrUuid;
            }

            string dmsID = AllShareCore.Util.MyDMSServiceHelper.Instance.GetDeviceID();

            AllShareLogger.OutputDebugString(@"AllShare.MainFrame InitializeDMRApi MyDMSServiceHelper.Instance.GetDeviceID: " + dmsID);

            bool isSetSuccess = DmrPlayAgent.Initialize(dmrName, strDmrUuid, dmsID); 

            if (isSetSuccess == false)
            {
                strDmrUuid = DmrPlayAgent.CreateDeviceUDN();
                RegistryManager.DMR_UDN = strDmrUuid;

                isSetSuccess = DmrPlayAgent.Initialize(dmrName, strDmrUuid, dmsID);
            }
            if (isSetSuccess == true)
            {
                if (!string.IsNullOrEmpty(strDmrUuid))
                {
                    // The model id is the UDN prefixed with "uuid:", so UDN abc gives "uuid:abc".
                    // It is set before Start, so the local player model exists even if starting
                    // fails.
                    AllShareCore.Models.AllShareMainModel.Instance.MyPlayer = new AllShareCore.Models.PlayerElementModel(dmrName, @"uuid:" + strDmrUuid);
                }

                bool isSuccessMyPlayer = DmrPlayAgent.Start();

                if (isSuccessMyPlayer == true)
                {
                    DmrPlayAgent.ChangeFriendlyName(dmrName);
                    AllShareCore.Models.ContentsMainModel.Instance.SetServerControllerName(dmrName);
                    AllShareCore.Models.PlayerMainModel.Instance.SetRendrerControllerName(dmrName);
                    return;
                }
                else
                {
                    AllShareLogger.OutputDebugString(@"Fail to start My DMR");
                }
            }
            else
            {
                AllShareLogger.OutputDebugString(@"Fail to Initialize My DMR");
            }
        }

        /// <summary>
        /// The closing event handler.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Saves state first: contents mode, managed DMS list, local player settings, pins and
            // play lists. It then disposes players, the DMR, both models and the database, and
            // finally stops the power watcher. Everything is in one try block, so an exception
            // silently skips the remaining steps while the window still closes. This override
            // never sets Cancel.
            try
            {
                // Unsubscribed first, so a rename during shutdown does not reach the DMR after it
                // is disposed.
                SettingShareModel.ServerNameChanged -= new AllShareCore.Models.Event.OnServerNameChanged(Share_ServerNameChanged);
                
                RegistryManager.IsContentsMode = AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode;
                mainLibraryDMSListXMLConverter.SaveManagedDMSList();
               
                SaveLocalPlayerSettingInfo();

                PinDataLoader pinDataLoader = new PinDataLoader();
                pinDataLoader.SaveAllPinData();

                PlayListXMLConverter playListXMLConverter = new PlayListXMLConverter();
                playListXMLConverter.SavePlaylist();

                // Each player's control values are disposed before the player model that holds
                // them.
                foreach (PlayerElementModel model in AllShareCore.Models.PlayerMainModel.Instance.PlayerListM)
                {
                    model.PlayControlValues.Dispose();
                }

                if (DmrPlayAgent != null)
                {
                    DmrPlayAgent.Dispose();
                }

                AllShareCore.Models.PlayerMainModel.Instance.Dispose();
                AllShareCore.Models.ContentsMainModel.Instance.Dispose();

                AllShareDBAgent.Instance.Dispose();

                if (_watcher != null)
                {
                    _watcher.Stop();
                }
            }
            catch
            {
            }

            base.OnClosing(e);

        }

        /// <summary>
        /// Writes the mini player's shuffle index, repeat mode (as its int value) and volume to the
        /// registry. Nothing is saved when no mini player controller exists.
        /// </summary>
        private void SaveLocalPlayerSettingInfo()
        {
            if (AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM != null)
            {
                RegistryManager.PrevShufflePlayIndex = AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM.ShufflePlayIndex;
                RegistryManager.PrevRepeatMode = (int)AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM.RepeatMode;
                RegistryManager.PrevVolumeValue= AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM.VolumeValue;
            }
           
        }

        /// <summary>
        /// The Button_Click event handler.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ui_buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // Asks up to three questions in order: active transfer, active playback, library
            // building. Each one can refuse the exit. Answering Yes to the playback or building
            // question stops playback or aggregation even when an earlier answer already refused
            // the exit. If every question passes, the other windows are closed, then this one.
            bool isExit = true;
            string text = "";

            if (IsOnTransfer())
            {
                text = Res.ASH_Popup_CloseMessageForSending;
                ModalWindowFrame myPopupWindow = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_CloseTitle, text, POPUPOPTION.YESNO, true, Res.ASH_Popup_CloseAfterSend, new DefaultPopupContent());
                myPopupWindow.ShowDialog();

                // For the transfer question, Yes with the box ticked keeps the window open and
                // sets IsExitAfterTransfer. Yes without the tick allows the exit. Any other answer
                // keeps the window open.
                if (myPopupWindow.ReturnPopupResult == MessageBoxResult.Yes)
                {
                    if (myPopupWindow.ReturnCheckValue == true && myPopupWindow.ReturnCheckValue != null)
                    {
                        isExit = false;
                        AllShareCore.Models.ContentsMainModel.Instance.TransferList.IsExitAfterTransfer = true;
                    }
                    else
                    {
                        isExit = true;
                    }
                }
                else
                {
                    isExit = false;
                }
                
            }

            if (IsOnPlaying())
            {
                text = Res.ASH_Popup_CloseMessageForPlaying;
                ModalWindowFrame myPopupWindow = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_CloseTitle, text, POPUPOPTION.YESNO, new DefaultPopupContent());
                myPopupWindow.ShowDialog();
                if (myPopupWindow.ReturnPopupResult != MessageBoxResult.Yes)
                {
                    isExit = false;
                }
                else
                {
                    StopAll();
                }

            }

            if (IsOnBuilding())
            {
                text = Res.ASH_Content_CloseLibrary;
                ModalWindowFrame myPopupWindow = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_CloseTitle, text, POPUPOPTION.YESNO, new DefaultPopupContent());
                myPopupWindow.ShowDialog();
                if (myPopupWindow.ReturnPopupResult != MessageBoxResult.Yes)
                {
                    isExit = false;
                }
                else
                {
                    AllShareCore.Models.ContentsMainModel.Instance.ManagedDMSListM.StopContentsAggregation();
                }
            }

            if (isExit)
            {
                // Uses the same type-name filter as MainFrame_Unloaded.
                foreach (var window in System.Windows.Application.Current.Windows)
				{
                    if (!window.GetType().ToString().Contains("MainFrame"))
					{
                        ((Window)window).Close();
					}
				}
                this.Close();
            }
            // Runs on every click, including clicks where the exit was refused.
            PowerSavorManager.Prevent(Common.Util.PowerSaver.PreventType.KeepComputerAwake, ActionType.ByClose);
        }

        /// <summary>
        /// True if the mini player or any listed renderer is PLAYING. Paused or buffering players
        /// do not count here, unlike in IsPlayingDMRExist.
        /// </summary>
        private bool IsOnPlaying()
        {
            PlayerControllerModel playerM = AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM;
            if (playerM != null)
            {
                //play_state
                if (playerM.PlayState == Media.Player.PlayerState.PLAYING)
                {
                    return true;
                }
            }

            foreach(var render in AllShareCore.Models.PlayerMainModel.Instance.PlayerListM)
            {
                if (render.PlayControlValues.PlayState == Media.Player.PlayerState.PLAYING)
                {
                    return true;
                }
             }

            return false;
        }

        /// <summary>
        /// Stops only players that are PLAYING, which is the same set IsOnPlaying checks.
        /// </summary>
        private void StopAll()
        {
            PlayerControllerModel playerM = AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM;
            if (playerM != null)
            {
                //play_state
                if (playerM.PlayState == Media.Player.PlayerState.PLAYING)
                {
                    playerM.Stop();// play_state stop
                }
            }

            foreach (var render in AllShareCore.Models.PlayerMainModel.Instance.PlayerListM)
            {
                if (render.PlayControlValues.PlayState == Media.Player.PlayerState.PLAYING)
                {
                    render.PlayControlValues.Stop();
                }
            }
        }

        /// <summary>
        /// True if any transfer entry is in Transfering state; an empty list gives false.
        /// </summary>
        private bool IsOnTransfer()
        {
            foreach (var item in AllShareCore.Models.ContentsMainModel.Instance.TransferList)
            {
                if (item.TransferStatus == AllShareCore.Models.ETransferStatus.Transfering)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the managed DMS list's IsOnContentsCategorizing flag.
        /// </summary>
        private bool IsOnBuilding()
        {
            if (AllShareCore.Models.ContentsMainModel.Instance.ManagedDMSListM.IsOnContentsCategorizing)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        

        #region <Caption Event->
        /// <summary>
        /// The Caption's minimize button event handler
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ui_buttonMinimize_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled on the preview press, so the window minimizes on mouse-down rather than on
            // release.
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The Caption's maximize button event handler
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ui_buttonMaximize_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        { 
            // SetWindowState flips the window state. The button's IsChecked is toggled by hand and
            // the press is marked handled, so the toggle button does not flip it a second time.
            this.SetWindowState();
            ui_buttonMaximize.IsChecked = !(ui_buttonMaximize.IsChecked == true);
            e.Handled = true;
        }
		

        /// <summary>
        /// Same flip as SetWindowState, but without hooking WindowProc; the display-change handler
        /// uses this one. It does nothing while the main window is full screen. The resize grip is
        /// hidden while maximized, the tooltip names the opposite action, and the new state is
        /// stored in LastWindowStateMainFrame.
        /// </summary>
        private void SetWindowState_Modified()
        {
            if (!(bool)System.Windows.Application.Current.MainWindow.GetValue(DependencyProperties.IsFullScreenProperty))
            {
                if (!_isMaximize)
                {
                    _isMaximize = true;
                    cc_resizeCtrl.Visibility = Visibility.Collapsed;
                    ui_buttonMaximize.ToolTip = Res.ASH_Common_Restore;
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    _isMaximize = false;
                    cc_resizeCtrl.Visibility = Visibility.Visible;
                    ui_buttonMaximize.ToolTip = Res.ASH_Common_Maximize;
                    this.WindowState = WindowState.Normal;
                }

                System.Windows.Application.Current.MainWindow.SetValue(DependencyProperties.LastWindowStateMainFrameProperty, this.WindowState);
            }
        }

        /// <summary>
        /// Hooks WindowProc only for the length of the state change, so messages the window
        /// receives while the state changes reach it. The hook is removed afterwards. handle must
        /// already be set by OnApplyTemplate. Does nothing to the state while the main window is
        /// full screen.
        /// </summary>
        private void SetWindowState()
        {
            HwndSource.FromHwnd(handle).AddHook(WindowProc);
            if (!(bool)System.Windows.Application.Current.MainWindow.GetValue(DependencyProperties.IsFullScreenProperty))
            {
                if (!_isMaximize)
                {
                    _isMaximize = true;                   
                    cc_resizeCtrl.Visibility = Visibility.Collapsed;
                    ui_buttonMaximize.ToolTip = Res.ASH_Common_Restore;
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    _isMaximize = false;                    
                    cc_resizeCtrl.Visibility = Visibility.Visible;
                    ui_buttonMaximize.ToolTip = Res.ASH_Common_Maximize;
                    this.WindowState = WindowState.Normal;
                }

                System.Windows.Application.Current.MainWindow.SetValue(DependencyProperties.LastWindowStateMainFrameProperty, this.WindowState);
            }
            HwndSource.FromHwnd(handle).RemoveHook(WindowProc);
        }

        /// <summary>
        /// Hides the resize grip in full screen. When leaving full screen, the grip is shown only
        /// in Normal state, matching SetWindowState. Minimized leaves the grip as it is.
        /// </summary>
        private void uc_player_ChageFullScreenEvent(bool isfullScreen)
        {
            if (isfullScreen)
            {
                cc_resizeCtrl.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    cc_resizeCtrl.Visibility = Visibility.Collapsed;
                }
                else if (this.WindowState == WindowState.Normal)
                {
                    cc_resizeCtrl.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// A double-click on the menu panel toggles maximize, unless the device list is animating.
        /// A single press starts dragging the application's main window.
        /// </summary>
        private void ui_panelMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2)
            {
                if (!DeviceList.IsAnimationing)
                {
                    SetWindowState();
                    ui_buttonMaximize.IsChecked = !(ui_buttonMaximize.IsChecked == true);
                    e.Handled = true;
                }
            }
            else
            {
                Application.Current.MainWindow.DragMove();
            }            
        }

        /// <summary>
        /// Window가 화면 초기 Show 시, AllShare가 Show되는 Position정보를 가지고 가는 함수.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Getting SystemParameter
            double topSystemParameter = System.Windows.SystemParameters.FullPrimaryScreenHeight - this.Height;
            // Centers the window on the primary screen. For example, a screen 1040 high and a
            // window 700 high give Top 170. A window larger than the screen is pinned to 0 on that
            // axis.
            this.Top = topSystemParameter / 2;

            double leftSystemParameter = System.Windows.SystemParameters.FullPrimaryScreenWidth - this.Width;
            this.Left = leftSystemParameter / 2;

            try
            {
                double screenWidth = System.Windows.SystemParameters.FullPrimaryScreenWidth;
                double screenHeight = System.Windows.SystemParameters.FullPrimaryScreenHeight;

                if (this.Width > screenWidth)
                {
                    this.Left = 0;
                }
                if (this.Height > screenHeight)
                {                    
                    this.Top = 0;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message + e.StackTrace); 
            }

            // The handle is captured here for SetWindowState. WindowInteropHelper returns zero if
            // the native window does not exist yet.
            handle = new WindowInteropHelper(this).Handle;

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Static hook that is installed only inside SetWindowState. Two message ids set or clear
        /// IsWindowFocus on the main window. A third is passed with its lParam to
        /// SetMonitorPosition and marked handled, so default processing is skipped. It always
        /// returns zero and assumes the application's main window is a MainFrame.
        /// </summary>
        private static IntPtr WindowProc( IntPtr hwnd,  int msg,  IntPtr wParam,  IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0007:
                    ((MainFrame)System.Windows.Application.Current.MainWindow).IsWindowFocus = true;
                    break;
                case 0x0008:
                    ((MainFrame)System.Windows.Application.Current.MainWindow).IsWindowFocus = false;
                    break;
                case 0x0024:
                    Window window = System.Windows.Application.Current.MainWindow;
                    Helper.MonitorHandling.SetMonitorPosition(hwnd, lParam, window);
                    handled = true;
                    break;
            }
            return IntPtr.Zero;
        }
        #endregion <Caption Event->

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 윈도우 크기 최소 크기 제한 필요할 경우 사용
            try{
	            // Returns at once while this handler's own SetWindowPos call is in progress.
	            if( _isChangedSize )
	                return;
	
	            // Position and sizes are converted from WPF units to device pixels with the ratios
	            // taken in MainFrame_Loaded. For example, Left 100 at ratio 1.25 gives 125.
	            int startX = Convert.ToInt32(this.Left * _ratioWidth);
	            int startY = Convert.ToInt32(this.Top * _ratioHeight);
	            int width = Convert.ToInt32(e.NewSize.Width* _ratioWidth);
	            int height = Convert.ToInt32(e.NewSize.Height* _ratioHeight);
	
	            int minWidth = Convert.ToInt32(this.MinWidth * _ratioWidth);
	            int minHeight = Convert.ToInt32(this.MinHeight * _ratioHeight);
	            
	            // When the window is narrower than MinWidth, the width is raised to the minimum
	            // and the left edge is moved so the window stays inside its monitor's working
	            // area. For example, a window at x 1500 with a minimum of 600 on a working area
	            // 1920 wide moves to x 1320.
	            if(e.NewSize.Width < this.MinWidth)
	            {
	                width = Convert.ToInt32( minWidth);
                    IntPtr handle = new WindowInteropHelper(this).Handle;
                    System.Windows.Forms.Screen wndScreen = System.Windows.Forms.Screen.FromHandle(handle);

	                if(startX > 0)
	                { 
		                if(startX+minWidth > wndScreen.WorkingArea.Location.X+wndScreen.WorkingArea.Width)
		                {
			                startX = wndScreen.WorkingArea.Location.X + wndScreen.WorkingArea.Width - Convert.ToInt32(minWidth);
                        }
	                }
	                else if(startX < 0)
	                {
		                // For a window on a monitor at negative coordinates, e.g. a working area
		                // with X -1920 and Right 0, with minimum 600, the formula gives -600, so
		                // the window sits flush with that area's right edge.
		                if(startX != wndScreen.WorkingArea.Location.X)
		                {
			                startX = wndScreen.WorkingArea.Location.X - (wndScreen.WorkingArea.Location.X + Convert.ToInt32(minWidth) + Math.Abs(Convert.ToInt32(wndScreen.WorkingArea.Right)));
                        }
	                } 
	                _isChangedSize = true;
	            }
	
	            // Only the height is raised to the minimum; the vertical position is kept.
	            if(e.NewSize.Height < this.MinHeight)
	            {
	                height = Convert.ToInt32( minHeight );
	                _isChangedSize = true;
	            }
	            if(_isChangedSize)
	            {
	                // The ratios are cast to int before this multiply, so 1.25 or 1.5 become 1 and
	                // leave the values unchanged, while 2.0 doubles them.
	                startX = startX*(int)_ratioWidth;
	                startY = startY*(int)_ratioHeight;
	                width = width* (int)_ratioWidth;
	                height = height *(int)_ratioHeight;
	
	                // With HWND_TOP and flags 0, one call moves, sizes and raises the window. The
	                // guard is cleared afterwards.
	                UI.Dialogs.Win32Wrap.SetWindowPos( ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).Handle,
	                                                UI.Dialogs.Win32Wrap.HWND_TOP,
	                                                startX,
	                                                startY,
	                                                width,
	                                                height,
	                                                0
	                                                );
	                _isChangedSize = false;
	            }
			} catch(Exception ee)
			{
			}
        }
        
        /// <summary>
        /// Finds a ContentsList under the contents view and asks it to show the folder-loading
        /// state. Nothing happens when the contents view is hidden or no list is found.
        /// </summary>
        private void ViewUpdateShareFolderLoading()
        {
            if (uc_contentsMainView.Visibility == Visibility.Visible)
            {
                AllShareContents.View.ContentsList ucContent = Helper.FindChild(uc_contentsMainView, typeof(AllShareContents.View.ContentsList)) as AllShareContents.View.ContentsList;
                if (ucContent != null)
                {
                    ucContent.ViewUpdateShareFolderLoading();
                }
            }
        }

        /// <summary>
        /// Enables the item only if the media list inside the contents list allows the info dialog.
        /// When either control is missing, IsEnabled is left as it was, so callers disable the item
        /// first.
        /// </summary>
        private void SelectedCheckItemEnable(MenuItem subMenuItem)
        {            
            object mainFrame = uc_contentsMainView.FindName("ui_ucContentsList");
		    if(mainFrame!=null && mainFrame is System.Windows.Controls.UserControl)
		    {
		        mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
		        if(mainFrame!=null && mainFrame is AllShareContents.View.MediaList)
		        {
		            subMenuItem.IsEnabled = (mainFrame as AllShareContents.View.MediaList).CheckEnableInfoDialog();
		        }
		    }
        }

        /// <summary>
        /// Recomputes IsEnabled for the items of the File, Edit or View menu each time one opens,
        /// matching the menu and its items by Tag. The branch is picked by the first visible view,
        /// in this order: player main view, contents view, full player.
        /// </summary>
        private void ui_menuMainMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // The event bubbles, so OriginalSource, not sender, identifies which menu opened.
            MenuItem menuItem = e.OriginalSource as MenuItem;
            if (menuItem == null)
                return;

            // The play list is looked up once and then kept. It can only be found while the player
            // main view is visible.
            if (_playList == null)
            {
                if(uc_playerMainView.Visibility == Visibility.Visible)
                {
                    _playList = Helper.FindChild(uc_playerMainView, "ui_ListViewPlayList") as ListView;
                }
            }

            if (menuItem.Tag != null && menuItem.Tag.ToString().Contains("File"))
            {
                // In the player main view, Property needs a selected play-list row, AddFolder
                // needs the local DMS running, Close is always enabled, and every other item is
                // disabled.
                if (uc_playerMainView.Visibility == Visibility.Visible)
                {
                    foreach (var item in menuItem.Items)
                    {
                        if (!(item is Separator))
                        {
                            MenuItem subMenuItem = item as MenuItem;
                            subMenuItem.IsEnabled = true;
                            if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "Property")
                            {
                                if (_playList.SelectedItems.Count == 0)
                                {
                                    subMenuItem.IsEnabled = false;
                                }
                            }
                            else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "AddFolder")
                            {
                                if (!MainFrameViewModel.Instance.IsMyDMSRunnung)
                                {
                                    subMenuItem.IsEnabled = false;
                                }
                            }
                            else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "Close")
                            {
                                subMenuItem.IsEnabled = true;
                            }
                            else
                            {
                                subMenuItem.IsEnabled = false;
                            }
                        }
                    }
                }
                else if (uc_contentsMainView.Visibility == Visibility.Visible)
                {
                    // In the contents view each item starts enabled, and its Tag decides what
                    // follows. The rules below depend on the current list type.
                    foreach (var item in menuItem.Items)
                    {
                        if (!(item is Separator))
                        {
                            MenuItem subMenuItem = item as MenuItem;
                            subMenuItem.IsEnabled = true;

                            // Property stays disabled for transfer and backup lists; for other
                            // list types the media list decides.
                            if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "Property")
                            {
                                subMenuItem.IsEnabled = false;
                                if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.Transfer &&
                                    AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.Backup)
                                {
                                    SelectedCheckItemEnable(subMenuItem);
                                }
                            }
                            else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "AddFolder")
                            {
                                if (!MainFrameViewModel.Instance.IsMyDMSRunnung)
                                {
                                    subMenuItem.IsEnabled = false;
                                }
                            }
                            else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "AddShareFile")
                            {
                                // Adding a file works only inside a shared folder of this PC, and
                                // only while the DMS runs. This check reads the content list's
                                // list type, not the media list's.
                                if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                                {
                                    subMenuItem.IsEnabled = MainFrameViewModel.Instance.IsMyDMSRunnung ? true : false;
                                }
                                else
                                {
                                    subMenuItem.IsEnabled = false;
                                }
                            }
                            else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "ShareSave")
                            {
                                // Saving to a share is possible only from the PC share folder
                                // list; the media list then decides.
                                subMenuItem.IsEnabled = false;
                                if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                                {
                                    SelectedCheckItemEnable(subMenuItem);
                                }
                            }
                            else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "LocalSave")
                            {
                                // Saving locally is possible only from the device list; the media
                                // list then decides.
                                subMenuItem.IsEnabled = false;
                                if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InDeviceList)
                                {
                                    SelectedCheckItemEnable(subMenuItem);
                                }
                            }
                            else
                            {
                                // Play and PlayMyPC stay disabled for every list type except the
                                // six listed; for those six the media list decides.
                                if (subMenuItem != null && subMenuItem.Tag != null && (subMenuItem.Tag.ToString() == "Play" || subMenuItem.Tag.ToString() == "PlayMyPC"))
                                {
                                    subMenuItem.IsEnabled = false;
                                    if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.InDeviceList &&
                                        AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.InMyPCShareShareFolder &&
                                        AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.MainVideo &&
                                        AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.MainAudio &&
                                        AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.MainPhoto &&
                                        AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.InPlayList)
                                    {
                                        continue;
                                    }

                                    SelectedCheckItemEnable(subMenuItem);
                                }
                                else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "Explorer")
                                {
                                    // Opening the folder in Windows Explorer is possible only for
                                    // a PC share folder with a media list present.
                                    subMenuItem.IsEnabled = false;
                                    if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                                    {
                                        object mainFrame = uc_contentsMainView.FindName("ui_ucContentsList");
                                        if (mainFrame != null && mainFrame is System.Windows.Controls.UserControl)
                                        {
                                            mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
                                            if (mainFrame != null && mainFrame is AllShareContents.View.MediaList)
                                            {
                                                SelectedCheckItemEnable(subMenuItem);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (uc_player.Visibility == Visibility.Visible)
                {
                    foreach (var item in menuItem.Items)
                    {
                        if (!(item is Separator))
                        {
                            MenuItem subMenuItem = item as MenuItem;
                            // In the full player view only AddFolder (while the DMS runs),
                            // Property and Close can be enabled; all other items stay disabled.
                            subMenuItem.IsEnabled = false;

                            if ((subMenuItem != null && subMenuItem.Tag != null))
                            {
                                if (subMenuItem.Tag.ToString() == "AddFolder" && MainFrameViewModel.Instance.IsMyDMSRunnung)
                                {
                                    subMenuItem.IsEnabled = true;
                                }
                                else if (subMenuItem.Tag.ToString() == "Property" || subMenuItem.Tag.ToString() == "Close")
                                {
                                    subMenuItem.IsEnabled = true;
                                }
                            }
                        }
                    }
                }

                // After the view rules, the Play and ShareSave items get fresh device submenus.
                // Old children are cleared and rebuilt from a new popup view model's device list.
                // With no devices, Helper.SetMenuItemNoDevice fills the item with the no-device
                // styles instead.
                foreach (var item in menuItem.Items)
                {
                    if (!(item is Separator))
                    {
                        MenuItem subMenuItem = item as MenuItem;
                        if (subMenuItem != null && subMenuItem.Tag != null)
                        {
                            if (subMenuItem.Tag.ToString() == "Play" || subMenuItem.Tag.ToString() == "ShareSave")
                            {
                                string kindOfMenuItem = subMenuItem.Tag.ToString();
                                // Rebuilt on every open so the list matches the current devices.
                                // Each click handler unhooks itself after one use.
                                subMenuItem.Items.Clear();

    		                    SendToDevicePopupViewModel viewModel1 = null;
	                            SendContentsToPlayerPopupViewModel viewModel2 = null;
                                ObservableCollection<DeviceItem> deviceList = null;

                                if (kindOfMenuItem == "ShareSave")
                                {
	                                viewModel1 = new SendToDevicePopupViewModel();
                                    deviceList = viewModel1.DeviceList;
                                }
                                else if (kindOfMenuItem == "Play")
                                {
	                                viewModel2 = new SendContentsToPlayerPopupViewModel();
                                    deviceList = viewModel2.DeviceList;
                                }
	                            
	                            new ContextMenu();
                                // The continue skips the no-device setup once at least one device
                                // was added.
                                if (deviceList.Count != 0)
                                {
                                    int idx = 0;
                                    foreach (DeviceItem device in deviceList)
                                    {
                                        // idx counts from 1 and, together with the total count,
                                        // tells SetMenuItemDevice where each device sits; the
                                        // third of five devices gets idx 3.
                                        idx++;
                                        MenuItem menuItemDevice = new MenuItem();
                                        if (kindOfMenuItem == "ShareSave")
                                        {
                                            menuItemDevice.Click += new RoutedEventHandler(SendToDeviceMenuItem_Click);
                                        }
                                        else if (kindOfMenuItem == "Play")
                                        {
                                            menuItemDevice.Click += new RoutedEventHandler(SendContentsToPlayerMenuItem_Click);
                                        }

                                        Helper.SetMenuItemDevice(subMenuItem, menuItemDevice, deviceList.Count, idx, device, device.DeviceIcon, device.Name, FindResource("key_styleSubMenuItem"));
                                    }
                                    continue;
                                }
                                Helper.SetMenuItemNoDevice(subMenuItem, FindResource("key_styleButtonOrangeMenuItem"), FindResource("key_styleSubMenuItem_NoDevice"));
                            }
                        }
                    }
                }
            }
            else if (menuItem.Tag != null && menuItem.Tag.ToString().Contains("Edit"))
            {
                // In the player main view an empty play list disables every item. Otherwise
                // UnSelectAll needs a selection, SelectAll needs at least one unselected row, and
                // Delete needs a selection and IsEnabledDelete. When IsEnabledDelete is false and
                // rows are selected, Delete keeps its previous state.
                if (uc_playerMainView.Visibility == Visibility.Visible)
                {
                    foreach (var item in menuItem.Items)
                    {
                        MenuItem subMenuItem = item as MenuItem;
                        if (_playList.Items.Count == 0)
                        {
                            subMenuItem.IsEnabled = false;
                        }
                        else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "UnSelectAll")
                        {
                            if (_playList.SelectedItems.Count > 0)
                            {
                                subMenuItem.IsEnabled = true;
                            }
                            else
                            {
                                subMenuItem.IsEnabled = false;
                            }
                        }
                        else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "SelectAll")
                        {
                            if (_playList.SelectedItems.Count == _playList.Items.Count)
                            {
                                subMenuItem.IsEnabled = false;
                            }
                            else
                            {
                                subMenuItem.IsEnabled = true;
                            }
                        }
                        else if (subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "Delete")
                        {
                            if (_playList.SelectedItems.Count == 0)
                            {
                                subMenuItem.IsEnabled = false;
                                _isEnabledDeleteMenu = false;
                            }
                            else
                            {
							    if(IsEnabledDelete)
							    {
	                                subMenuItem.IsEnabled = true;
	                                _isEnabledDeleteMenu = true;
							    }
                            }
                        }
                    }
                }
                else if (uc_contentsMainView.Visibility == Visibility.Visible)
                {
		            // Four values are gathered from whichever list is showing: the transfer list
		            // for transfer and backup types, otherwise the media list. isEnable means the
		            // list has items, canSelect means deletable items exist, and isSelected means
		            // something is selected. IsAnyNotFolder is false when everything is already
		            // selected or only folders are shown. If no list is found, only Select All can
		            // end up enabled.
		            bool isEnable = false;
                    bool canSelect = false;
                    bool isSelected = false;
                    bool IsAnyNotFolder = true;

		            object mainFrame = uc_contentsMainView.FindName("ui_ucContentsList");
		            if(mainFrame!=null && mainFrame is System.Windows.Controls.UserControl)
		            {
		                if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.Transfer ||
	                        AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.Backup)
	                    {
			                mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucTransferList");
			                if(mainFrame!=null && mainFrame is AllShareContents.View.TransferList)
			                {
			                    AllShareContents.View.TransferList viewTransferList = mainFrame as AllShareContents.View.TransferList;
			                    isEnable = viewTransferList.HasItems();
			                    canSelect = isEnable? viewTransferList.CanDeleteItems() : false;
			                    isSelected = viewTransferList.IsSelectedItems();

								if(viewTransferList.ItemsCount() == viewTransferList.SelectedItemsCount())
								{
					                IsAnyNotFolder = false;
								}
			                }
			            }
		                else
		                {
			                mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
			                if(mainFrame!=null && mainFrame is AllShareContents.View.MediaList)
			                {
			                    AllShareContents.View.MediaList viewMediaList = mainFrame as AllShareContents.View.MediaList;
			                    isEnable = viewMediaList.HasItems();
			                    canSelect = isEnable? viewMediaList.CanDeleteItems() : false;
			                    isSelected = viewMediaList.IsSelectedItems();

								if(viewMediaList.ItemsCount() == viewMediaList.SelectedItemsCount())
								{
					                IsAnyNotFolder = false;
								}
								else
								{
					                IsAnyNotFolder = !(viewMediaList.HasOnlyFolderItem());
								}
			                }
		                }
		            }

                    foreach (var item in menuItem.Items)
                    {
                        MenuItem subMenuItem = item as MenuItem;
						if (subMenuItem != null)
						{
							// Delete follows canSelect, and that result is recorded for the
							// IsEnabledDelete setter. UnSelectAll follows isSelected. SelectAll
							// follows IsAnyNotFolder but is forced off while the usage guide is
							// shown. Every other item follows isEnable.
							if(subMenuItem.Tag != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "Delete")
							{
								subMenuItem.IsEnabled = canSelect;
								_isEnabledDeleteMenu = canSelect;
							}
							else if(subMenuItem != null && subMenuItem.Tag != null && subMenuItem.Tag.ToString() == "UnSelectAll")
							{
								subMenuItem.IsEnabled = isSelected;
							}
							else if(subMenuItem != null &&  subMenuItem.Header != null && subMenuItem.Tag.ToString() == "SelectAll")
							{
								if(uc_contentsMainView.IsUsedGuide == Visibility.Visible)
								{
									IsAnyNotFolder = false;
								}
								subMenuItem.IsEnabled = IsAnyNotFolder;
							}
							else
							{
                                subMenuItem.IsEnabled = isEnable;
							}
						}
                    }
                }
                else if (uc_player.Visibility == Visibility.Visible)
                {
                    // Every Edit item is disabled in the full player view.
                    foreach (var item in menuItem.Items)
                    {
                        MenuItem subMenuItem = item as MenuItem;
						if (subMenuItem != null)
						{
						    subMenuItem.IsEnabled = false;
						}
                    }
                }
            }
            else if (menuItem.Tag != null && menuItem.Tag.ToString().Contains("View"))
            {
                // The View menu shows the current state. The player separator and ViewPlayer item
                // appear unless mini player mode is on, and ViewPlayer is checked while the player
                // window runs. The text and thumbnail items mirror the display mode and copy the
                // enabled state of the matching radio button. The two screen items mirror
                // IsContentsMode.
                foreach (var item in menuItem.Items)
                {
                    if (item is Separator)
                    {
                        if (!IsMiniPlayerMode)
                        {
                            Separator separatorMenuItem = item as Separator;
                            if (separatorMenuItem != null && separatorMenuItem.Tag != null && separatorMenuItem.Tag.ToString() == "ViewPlayerSeparater")
                            {
                                separatorMenuItem.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    else
                    {
                        MenuItem subMenuItem = item as MenuItem;

                        // isTextView comes from the play list in player mode, or from the top tool
                        // area in contents mode. It stays true when that control is missing.
                        bool isTextView = true;
			            if(!AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode)
			            {
			                AllSharePlayer.View.PlayList ucPlayList = uc_playerMainView.FindName("uc_PlayList") as AllSharePlayer.View.PlayList;
			                if(ucPlayList!=null)
			                {
			                    isTextView = ucPlayList.IsCheckedTextMode();	
			                }
			            }
			            else
			            {
				            AllShareContents.View.TopToolArea ucTopToolArea = uc_contentsMainView.FindName("ui_ucTopTool") as AllShareContents.View.TopToolArea;
				            if(ucTopToolArea!=null)
				            {
				                isTextView = ucTopToolArea.IsCurrentModeText;
				            }
			            }

                        // Only ever made visible here; in mini player mode its visibility stays as
                        // the XAML set it.
                        if (subMenuItem != null && subMenuItem.Tag.ToString() == "ViewPlayer" && !IsMiniPlayerMode)
                        {
                            subMenuItem.Visibility = Visibility.Visible;
                            bool visibility = (bool)System.Windows.Application.Current.MainWindow.GetValue(DependencyProperties.IsRunPlayerWindowProperty);
                            subMenuItem.IsChecked = visibility; 
                        }

                        if (subMenuItem != null && subMenuItem.Tag.ToString() == "ListViewText")
                        {
                            subMenuItem.IsChecked = isTextView;

                            if (AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode)
                            {
                                object topToolArea = uc_contentsMainView.FindName("ui_ucTopTool");
                                if (topToolArea != null && topToolArea is AllShareContents.View.TopToolArea)
                                {
                                    topToolArea = (topToolArea as AllShareContents.View.TopToolArea).FindName("ui_radiobuttonText");
                                    if (topToolArea != null && topToolArea is RadioButton)
                                    {
                                        subMenuItem.IsEnabled = (topToolArea as RadioButton).IsEnabled;
                                    }
                                }
                            }
                            else
                            {
                                object topToolArea = uc_playerMainView.FindName("uc_PlayList");
                                if (topToolArea != null && topToolArea is AllSharePlayer.View.PlayList)
                                {
                                    topToolArea = (topToolArea as AllSharePlayer.View.PlayList).FindName("ui_RadioButtonTextMode");
                                    if (topToolArea != null && topToolArea is RadioButton)
                                    {
                                        subMenuItem.IsEnabled = (topToolArea as RadioButton).IsEnabled;
                                    }
                                }
                            }
                        }
                        else if (subMenuItem != null && subMenuItem.Tag.ToString() == "ListViewThumbnail")
                        {
                            subMenuItem.IsChecked = !isTextView;
                            if (AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode)
                            {
                                object topToolArea = uc_contentsMainView.FindName("ui_ucTopTool");
                                if (topToolArea != null && topToolArea is AllShareContents.View.TopToolArea)
                                {
                                    topToolArea = (topToolArea as AllShareContents.View.TopToolArea).FindName("ui_radiobuttonImage");
                                    if (topToolArea != null && topToolArea is RadioButton)
                                    {
                                        subMenuItem.IsEnabled = (topToolArea as RadioButton).IsEnabled;
                                    }
                                }
                            }
                            else
                            {
                                object topToolArea = uc_playerMainView.FindName("uc_PlayList");
                                if (topToolArea != null && topToolArea is AllSharePlayer.View.PlayList)
                                {
                                    topToolArea = (topToolArea as AllSharePlayer.View.PlayList).FindName("ui_RadioButtonImageMode");
                                    if (topToolArea != null && topToolArea is RadioButton)
                                    {
                                        subMenuItem.IsEnabled = (topToolArea as RadioButton).IsEnabled;
                                    }
                                }
                            }
                        }
                        else if (subMenuItem != null && subMenuItem.Tag.ToString() == "ViewPlayScreen")
                        {
                            subMenuItem.IsChecked = !AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode;
                        }
                        else if (subMenuItem != null && subMenuItem.Tag.ToString() == "ViewContentsScreen")
                        {
                            subMenuItem.IsChecked = AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the media list inside the contents list to add a file to the folder it shows. Does
        /// nothing if either control is missing.
        /// </summary>
        private void ui_menuItemShareFolderFileAdd(object sender, RoutedEventArgs e)
        {
		    object ucContentsMainView = uc_contentsMainView.FindName("ui_ucContentsList");
		    if(ucContentsMainView!=null)
		    {
		        ucContentsMainView = (ucContentsMainView as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
		        if(ucContentsMainView!=null)
		        {
			        AllShareContents.View.MediaList ucMediaList = ucContentsMainView as AllShareContents.View.MediaList;
			        if(ucMediaList!=null)
			        {
			            ucMediaList.AddFileToCurrentFolder();
			        }
		        }
		    }
        }

        /// <summary>
        /// Opens the sharing-folder setting of the PC share library. If the player main view was
        /// showing, it then switches to the contents page.
        /// </summary>
        private void ui_menuItemShareFolderAdd(object sender, RoutedEventArgs e)
        {
		    object ucLibrary = uc_contentsMainView.FindName("ui_Libary");
		    if(ucLibrary!=null && ucLibrary is System.Windows.Controls.UserControl)
		    {
		        ucLibrary = (ucLibrary as System.Windows.Controls.UserControl).FindName("uc_myPCShareFolderLibrary");
		        if(ucLibrary!=null && ucLibrary is AllShareContents.View.MyPCShareFolderLibrary)
		        {
		            (ucLibrary as AllShareContents.View.MyPCShareFolderLibrary).OnSharingFolderSetting();

					if (uc_playerMainView.Visibility == Visibility.Visible)
					{
					    AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode = true;
						Helper.ChangedVisibleControlFromMainView(PAGETYPE.CONTENTSMANAGER);
					}
				}
			}
        }

        /// <summary>
        /// The media list reorders its selected items before the play-on-this-computer command
        /// runs. The command runs even when the media list is not found.
        /// </summary>
        private void ui_menuItemLocalPlay(object sender, RoutedEventArgs e)
        {
		    object ucContentsMainView = uc_contentsMainView.FindName("ui_ucContentsList");
		    if(ucContentsMainView!=null && ucContentsMainView is System.Windows.Controls.UserControl)
		    {
		        ucContentsMainView = (ucContentsMainView as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
		        if(ucContentsMainView!=null && ucContentsMainView is AllShareContents.View.MediaList)
		        {
			        (ucContentsMainView as AllShareContents.View.MediaList).SetReorderSelectedItems();
			    }
			}

		    AllShareCommandBindings.Instance.cb_CMD_PlayContentsOnMyComputers.Command.Execute(null);
        }

        private void ui_menuItemLocalSave(object sender, RoutedEventArgs e)
        {
		    AllShareCommandBindings.Instance.cb_CMD_SaveToMyDevice.Command.Execute(null);
        }

        /// <summary>
        /// Opens the shown folder through the media list's OnWindowsView. Nothing happens if either
        /// control is missing.
        /// </summary>
        private void ui_menuItemFolderExplorer(object sender, RoutedEventArgs e)
        {
		    object ucContentsMainView = uc_contentsMainView.FindName("ui_ucContentsList");
		    if(ucContentsMainView!=null)
		    {
		        ucContentsMainView = (ucContentsMainView as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
		        if(ucContentsMainView!=null && ucContentsMainView is AllShareContents.View.MediaList)
		        {
			        AllShareContents.View.MediaList ucMediaList = ucContentsMainView as AllShareContents.View.MediaList;
			        if(ucMediaList!=null)
			        {
			            ucMediaList.OnWindowsView();
			        }
		        }
		    }
        }

        /// <summary>
        /// Sends the info request to the first visible view: the play-list popup, the media list
        /// dialog, or the player's own dialog.
        /// </summary>
        private void ui_menuItemProperty_Click(object sender, RoutedEventArgs e)
        {
            if (uc_playerMainView.Visibility == Visibility.Visible)
            {
                AllSharePlayer.View.PlayList ucPlayList = uc_playerMainView.FindName("uc_PlayList") as AllSharePlayer.View.PlayList;
                if (ucPlayList != null)
                {
                    ucPlayList.ShowInfoPopup();
                    return;
                }
            }
            else if (uc_contentsMainView.Visibility == Visibility.Visible)
            {
                object mainFrame = uc_contentsMainView.FindName("ui_ucContentsList");
                if (mainFrame != null)
                {
                    mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
                    if (mainFrame != null && mainFrame is AllShareContents.View.MediaList)
                    {
                        AllShareContents.View.MediaList mediaList = mainFrame as AllShareContents.View.MediaList;
                        if (mediaList != null)
                        {
                            mediaList.ShowInfoDialog();
                            return;
                        }
                    }
                }
            }
            else if (uc_player.Visibility == Visibility.Visible)
            {
                uc_player.ShowInfoDialog();
            }
        }

        /// <summary>
        /// The device items are rebuilt on every submenu open, so this handler unhooks itself
        /// first. The clicked item's DataContext is passed to a new popup view model's confirm
        /// command.
        /// </summary>
        private void SendToDeviceMenuItem_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Click -= new RoutedEventHandler(SendToDeviceMenuItem_Click);
	        SendToDevicePopupViewModel viewModel = new SendToDevicePopupViewModel();
	        viewModel.CMD_Confirm.Execute((sender as MenuItem).DataContext);
        }

        private void SendContentsToPlayerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Click -= new RoutedEventHandler(SendContentsToPlayerMenuItem_Click);
            // Same pattern as SendToDeviceMenuItem_Click, but it confirms through the
            // send-to-player view model.
            SendContentsToPlayerPopupViewModel viewModel = new SendContentsToPlayerPopupViewModel();
            viewModel.CMD_Confirm.Execute((sender as MenuItem).DataContext);
        }

        /// <summary>
        /// Selects every row in the visible list: the cached play list in the player main view, or
        /// the transfer or media list in the contents view. The player branch expects _playList to
        /// have been found already by a menu open or by CommandBinding_Executed.
        /// </summary>
        private void ui_menuItemSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (uc_playerMainView.Visibility == Visibility.Visible)
            {
                _playList.SelectAll();
            }
            else if (uc_contentsMainView.Visibility == Visibility.Visible)
            {
                object mainFrame = uc_contentsMainView.FindName("ui_ucContentsList");
                if (mainFrame != null)
                {
                    if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.Transfer ||
                        AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.Backup)
                    {
                        mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucTransferList");
                        if (mainFrame != null && mainFrame is AllShareContents.View.TransferList)
                        {
                            AllShareContents.View.TransferList viewTransferList = mainFrame as AllShareContents.View.TransferList;
                            if (viewTransferList != null)
                            {
                                viewTransferList.SelectAll(true);
                            }
                        }
                    }
                    else
                    {
                        mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
                        if (mainFrame != null && mainFrame is AllShareContents.View.MediaList)
                        {
                            AllShareContents.View.MediaList viewMediaList = mainFrame as AllShareContents.View.MediaList;
                            if (viewMediaList != null)
                            {
                                viewMediaList.SelectAll(true);
                            }
                        }
                    }
                }
            }
        }

        private void ui_menuItemUnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of ui_menuItemSelectAll_Click that passes false to clear the selection.
            if (uc_playerMainView.Visibility == Visibility.Visible)
            {
                _playList.UnselectAll();
            }
            else if (uc_contentsMainView.Visibility == Visibility.Visible)
            {
                object mainFrame = uc_contentsMainView.FindName("ui_ucContentsList");
                if (mainFrame != null)
                {
                    if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.Transfer ||
                        AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.Backup)
                    {
                        mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucTransferList");
                        if (mainFrame != null && mainFrame is AllShareContents.View.TransferList)
                        {
                            AllShareContents.View.TransferList viewTransferList = mainFrame as AllShareContents.View.TransferList;
                            if (viewTransferList != null)
                            {
                                viewTransferList.SelectAll(false);
                            }
                        }
                    }
                    else
                    {
                        mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
                        if (mainFrame != null && mainFrame is AllShareContents.View.MediaList)
                        {
                            AllShareContents.View.MediaList viewMediaList = mainFrame as AllShareContents.View.MediaList;
                            if (viewMediaList != null)
                            {
                                viewMediaList.SelectAll(false);
                            }
                        }
                    }
                }
            }
        }

        private void ui_menuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selection in the visible list. In the contents view only transfer,
            // backup and play-list types are handled; other list types do nothing.
            if (uc_playerMainView.Visibility == Visibility.Visible)
            {
                object playList = uc_playerMainView.FindName("uc_PlayList");
                if (playList != null)
                {
                    AllSharePlayer.View.PlayList viewPlayList = playList as AllSharePlayer.View.PlayList;
                    if (viewPlayList != null)
                    {
                        viewPlayList.RemoveSelectedItems();
                    }
                }
            }
            else if (uc_contentsMainView.Visibility == Visibility.Visible)
            {
                object mainFrame = uc_contentsMainView.FindName("ui_ucContentsList");
                if (mainFrame != null)
                {
                    if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.Transfer ||
                        AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.Backup)
                    {
                        mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucTransferList");
                        if (mainFrame != null && mainFrame is AllShareContents.View.TransferList)
                        {
                            AllShareContents.View.TransferList viewTransferList = mainFrame as AllShareContents.View.TransferList;
                            if (viewTransferList != null)
                            {
                                viewTransferList.DeleteItems();
                            }
                        }
                    }
                    else if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InPlayList)
                    {
                        mainFrame = (mainFrame as System.Windows.Controls.UserControl).FindName("ui_ucMediaList");
                        if (mainFrame != null && mainFrame is AllShareContents.View.MediaList)
                        {
                            AllShareContents.View.MediaList viewMediaList = mainFrame as AllShareContents.View.MediaList;
                            if (viewMediaList != null)
                            {
                                viewMediaList.DeleteItems();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Network Status Menu event handler.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ui_menuItemNetwork_Click(object sender, RoutedEventArgs e)
        {
            ShowNetworkStatusPopup();
        }

        /// <summary>
        /// Shows a modal popup listing the adapters as NetworkManager reports them at that moment.
        /// </summary>
        private static void ShowNetworkStatusPopup()
        {
            ModalWindowFrame myPopupWindow = new ModalWindowFrame(POPUPTYPE.NETWORK_INFOMATION, NetworkManager.GetAdaptors(), new NetworkInfoPopup());
            myPopupWindow.ShowDialog();
        }


        /// <summary>
        /// The Device Connection Wizard Menu event handler.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ui_menuItemDeviceConnWizard_Click(object sender, RoutedEventArgs e)
        {
            ShowDeviceConnWizard();
        }

        private void ShowDeviceConnWizard()
        {
            // Builds the wizard from three step view models, shows it modally, and disposes all
            // three after the dialog closes.
            Step1_StartViewModel step1VM = new Step1_StartViewModel();
            Step4_SelectDeviceViewModel step4VM = new Step4_SelectDeviceViewModel();
            Step5_CompleteViewModel step5VM = new Step5_CompleteViewModel();

            var step1_StartView = new AllShare.View.DeviceConnectionWizard(step1VM, step4VM, step5VM);

            var dialog = new ModalWindowFrame(POPUPTYPE.DEVICE_CONN_WIZARD, null, step1_StartView);
            dialog.Tag = "AllShare.View.DeviceConnectionWizard";
            dialog.ShowDialog();

            if (step1VM != null)
            { step1VM.Dispose(); }
            if (step4VM != null)
            { step4VM.Dispose(); }
            if (step5VM != null)
            { step5VM.Dispose(); }
        }

        private void ui_menuItemSetting_Click(object sender, RoutedEventArgs e)
        {
            ShowSettingPopup();
        }

        /// <summary>
        /// Uses the same "width,height" registry override as start-up, but here the popup is also
        /// set to exactly that size, not only at least that size.
        /// </summary>
        private void ShowSettingPopup()
        {
            SettingPopup popup = new SettingPopup();

            if (RegistryManager.IsUsedMinSizeTest && !string.IsNullOrEmpty(RegistryManager.SettingMinSize))
            {
                string waveDir = RegistryManager.SettingMinSize;
                string[] temp = waveDir.Split(',');
                if (temp.Length == 2)
                {
                    double x = 0;
                    double y = 0;
                    double.TryParse(temp[0], out x);
                    double.TryParse(temp[1], out y);
                    if (popup.Height < y)
                    {
                        popup.Height = y;
                    }
                    if (popup.Width < x)
                    {
                        popup.Width = x;
                    }

                    popup.Height = y;
                    popup.Width = x;
                    popup.MinHeight = y;
                    popup.MinWidth = x;
                }
            }

            ModalWindowFrame myPopupWindow = new ModalWindowFrame(POPUPTYPE.SETTING, popup);


            myPopupWindow.ShowDialog();

            var returnValue = myPopupWindow.ReturnPopupResult;
        }

		/// <summary>
        /// The Help Menu event handler.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ui_menuItemHelp_Click(object sender, RoutedEventArgs e)
        {
            Helper.ViewHelpPopup();
        }

        /// <summary>
        /// The Update Menu event handler.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ui_menuItemUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The update agent runs on a background thread, so the menu click returns at once. The
            // constructor argument is true here and false for the automatic check.
            Thread t = new Thread(new ThreadStart(MenuItemUpdate_ClickTreadProc));
            t.IsBackground = true;
            t.Start();
        }

        private void MenuItemUpdate_ClickTreadProc()
        {
            new AllShare.LiveUpdate.AllShareUpdateAgent(true);
        }

        /// <summary>
        /// The Program Info event handler.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ui_menuItemProgramInfo_Click(object sender, RoutedEventArgs e)
        {
            ModalWindowFrame myPopupWindow = new ModalWindowFrame(POPUPTYPE.PROGRAM_INFO, new ProgramInfoPopup());
            myPopupWindow.ShowDialog();
            var returnValue = myPopupWindow.ReturnPopupResult;
        }

        /// <summary>
        /// Text mode is chosen when the clicked item's Tag is "ListViewText"; any other Tag chooses
        /// thumbnail mode. In player mode the play list switches. In contents mode the top tool
        /// area and the contents list both switch, and the contents list switches only when the top
        /// tool area exists.
        /// </summary>
        private void ui_menuItemListViewType_Click(object sender, RoutedEventArgs e)
        {
            MenuItem subMenuItem = sender as MenuItem;
            if (subMenuItem == null)
                return;

            bool selectedValue = true;
            if (subMenuItem.Tag.ToString() == "ListViewText")
            {
                selectedValue = true;
            }
            else
            {
                selectedValue = false;
            }

			if(!AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode)
			{
	            AllSharePlayer.View.PlayList ucPlayList = uc_playerMainView.FindName("uc_PlayList") as AllSharePlayer.View.PlayList;
	            if(ucPlayList!=null)
	            {
	                ucPlayList.SetTextMode(selectedValue);
	            }
			}
			else
			{
	            AllShareContents.View.TopToolArea ucTopToolArea = uc_contentsMainView.FindName("ui_ucTopTool") as AllShareContents.View.TopToolArea;
	            if(ucTopToolArea!=null)
	            {
	                ucTopToolArea.ChangeMode(selectedValue);
	                ucTopToolArea.IsCurrentModeText = selectedValue;

		            AllShareContents.View.ContentsList ucContentsList = uc_contentsMainView.FindName("ui_ucContentsList") as AllShareContents.View.ContentsList;
		            if(ucContentsList!=null)
		            {
		                ucContentsList.ChangeMode(selectedValue);
		            }
	            }
			}
        }

        /// <summary>
        /// Switches pages. Going to the player saves the media list's scroll and selection; going
        /// back sets both change flags and restores them. This matches the two radio-button
        /// handlers, except that the player radio handler also refreshes the selected player's play
        /// list.
        /// </summary>
        private void ui_menuItemViewMode_Click(object sender, RoutedEventArgs e)
        {
            MenuItem subMenuItem = sender as MenuItem;
            if (subMenuItem == null)
                return;

            if (subMenuItem.Tag.ToString() == "ViewPlayScreen")
            {
                AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode = false;
                Helper.ChangedVisibleControlFromMainView(PAGETYPE.PLAYER_MAIN_VIEW);
				AllShareContents.View.MediaList mediaList = Helper.FindChild(uc_contentsMainView, typeof(AllShareContents.View.MediaList)) as AllShareContents.View.MediaList;
                if (mediaList != null)
                {
                    mediaList.SaveScrollSelectItemInfo(); 
                }
            }
            else if (subMenuItem.Tag.ToString() == "ViewContentsScreen")
            {
				AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode = true;
                Helper.ChangedVisibleControlFromMainView(PAGETYPE.CONTENTSMANAGER);
				AllShareContents.View.MediaList mediaList = Helper.FindChild(uc_contentsMainView, typeof(AllShareContents.View.MediaList)) as AllShareContents.View.MediaList;
                if (mediaList != null)
                {
                    mediaList.IsChangedView = true;
                    mediaList.IsChangedViewFor2depth = true;
                    mediaList.SetScrollSelectItemInfo();
                }
            }
        }
        
        /// <summary>
        /// Toggles the local player window. When IsRunPlayerWindow is false it opens the window
        /// through the command; otherwise each open LocalPlayerWindow is asked to close its player.
        /// </summary>
        private void ui_menuItemPlayer_Click(object sender, RoutedEventArgs e)
        {          

            if (!(bool)System.Windows.Application.Current.MainWindow.GetValue(DependencyProperties.IsRunPlayerWindowProperty))
            {
                AllShareCommandBindings.Instance.cb_CMD_OpenLocalPlayer.Command.Execute(null);
            }
            else
            {
                foreach (var window in System.Windows.Application.Current.Windows)
                {
                    if (window.GetType().ToString().Contains("LocalPlayerWindow"))
                    {
                        var srcWindow = window as AllShareContents.View.Popup.LocalPlayerWindow;
                        srcWindow.ClosePlayer();
                    }
                }
            }
        }
        
        /// <summary>
        /// True if any listed renderer is buffering, paused or playing. The loop walks a copy, so
        /// changes to PlayerListM during the loop do not disturb it.
        /// </summary>
        private bool IsPlayingDMRExist()
        {
            var model = AllShareCore.Models.PlayerMainModel.Instance;
            List<PlayerElementModel> playerList = new List<PlayerElementModel>(model.PlayerListM);
            foreach (var player in playerList)
            {
                if (player.PlayControlValues != null)
                {
                    var state = player.PlayControlValues.PlayState;
                    if (state == Media.Player.PlayerState.BUFFERING || state == Media.Player.PlayerState.PAUSED || state == Media.Player.PlayerState.PLAYING)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stops every listed renderer whatever its state, walking a copy of the list. The first
        /// exception ends the loop and is swallowed.
        /// </summary>
        private void StopAllPlayer()
        {
            var model = AllShareCore.Models.PlayerMainModel.Instance;
            List<PlayerElementModel> playerList = new List<PlayerElementModel>(model.PlayerListM);
            try
            {
                foreach (var player in playerList)
                {
                    if (player.PlayControlValues != null)
                    {
                        player.PlayControlValues.Stop();
                    }
                }
            }
            catch
            {
            }
        }

        #region Command Event Handler
        // CMD_SelectAll, CMD_UnSelectAll, CMD_Delete, CMD_Info, CMD_Help 
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Handles the routed commands by name. Unknown names fall through the switch and do
            // nothing.
            string commandName = (e.Command as RoutedCommand).Name;
            if (string.IsNullOrEmpty(commandName))
            {
                return;
            }

            switch (commandName)
            {
                case "SelectAll":
				    // The play list is found first, because the Select All handler uses the cached
				    // field without looking it up.
				    if(_playList==null && uc_playerMainView.Visibility == Visibility.Visible)
				    {
       					 _playList = Helper.FindChild(uc_playerMainView, "ui_ListViewPlayList") as ListView;
				    }

                    ui_menuItemSelectAll_Click(sender, null);
                    // If the Edit menu is open and its first item is enabled, the menu is closed
                    // and focus goes back to the main panel.
                    if (ui_menuMainMenuEdit.IsSubmenuOpen && (ui_menuMainMenuEdit.Items[0] as FrameworkElement).IsEnabled)
                    {
                        ui_menuMainMenuEdit.IsSubmenuOpen = false;
                        ui_panelMainFrame.Focus();
                    }
                    break;
                case "Delete":
                    ui_menuItemDelete_Click(sender, null);
                    // Same as above, but keyed to whether the Delete item is enabled.
                    if (ui_menuMainMenuEdit.IsSubmenuOpen && ui_menuItemDelete.IsEnabled)
                    {
                        ui_menuMainMenuEdit.IsSubmenuOpen = false;
                        ui_panelMainFrame.Focus();
                    }
                    break;
                case "Info":
                    ui_menuItemProperty_Click(sender, null);
                    break;
                case "Help":
                    ui_menuItemHelp_Click(sender, null);
                    break;
            }
        }
        #endregion Command Event Handler

        /// <summary>
        /// Splash 창을 띄우는 쓰레드
        /// </summary>
        private void SplashWindowPopupThread()
        {
            // Runs on the STA splash thread. It creates and shows the splash window, then runs a
            // dispatcher loop that keeps this thread alive. When the splash window closes, its
            // handler shuts the dispatcher down, Dispatcher.Run returns, and the thread ends.
            _splashWindow = new SplashWindow();          
            _splashWindow.Title = "Splash Window";
            _splashWindow.ShowInTaskbar = false; // To prevent icon on taskbar    
            _splashWindow.Show();
            _splashWindow.Closed += (e, a) => 
            {
                _splashWindow.Dispatcher.InvokeShutdown();
            };
            System.Windows.Threading.Dispatcher.Run();
        } 
        
        /// <summary>
        /// Switches to the contents page and restores the media list's scroll and selection, except
        /// during the first check made from MainFrame_Loaded.
        /// </summary>
        private void ui_RadioButtonContentsManager_Checked(object sender, RoutedEventArgs e)
        {
            AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode = true;
            Helper.ChangedVisibleControlFromMainView(PAGETYPE.CONTENTSMANAGER);
		    AllShareContents.View.MediaList mediaList = Helper.FindChild(uc_contentsMainView, typeof(AllShareContents.View.MediaList)) as AllShareContents.View.MediaList;
            if (mediaList != null && !_isFirstButtonCheck)
            {
                mediaList.IsChangedView = true;
                mediaList.IsChangedViewFor2depth = true;
                mediaList.SetScrollSelectItemInfo();
            }
        }

        /// <summary>
        /// Switches to the player page, refreshes the selected player's play list with false, and
        /// saves the media list's scroll and selection for a later restore.
        /// </summary>
        private void ui_RadioButtonPlayerMainView_Checked(object sender, RoutedEventArgs e)
        {            
            AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode = false;
            Helper.ChangedVisibleControlFromMainView(PAGETYPE.PLAYER_MAIN_VIEW);  
          
            if (AllShareCore.Models.PlayerMainModel.Instance.SelectedPlayer != null)
            {
                AllShareCore.Models.PlayerMainModel.Instance.SelectedPlayer.RefreshPlayList(false);
            }
            AllShareContents.View.MediaList mediaList = Helper.FindChild(uc_contentsMainView, typeof(AllShareContents.View.MediaList)) as AllShareContents.View.MediaList;
            if (mediaList != null)
            {
                mediaList.SaveScrollSelectItemInfo();
            }
        }

        #region Power Event Management
        /// <summary>
        /// Subscribes to WMI power-management events. It runs before InitializeAllShare in
        /// MainFrame_Loaded, and OnClosing stops it. EventArrived is raised on a WMI worker thread,
        /// not on the UI thread.
        /// </summary>
        private void InitEventWatcher()
        {
            // Watching Power Management Event
            WqlEventQuery q = new System.Management.WqlEventQuery("Win32_PowerManagementEvent");
            _watcher = new System.Management.ManagementEventWatcher(q);
            _watcher.EventArrived += new System.Management.EventArrivedEventHandler(watcher_EventArrived);
            _watcher.Start();
        }

        // Power Event Detection
        void watcher_EventArrived(object sender, System.Management.EventArrivedEventArgs e)
        {
            try
            {
                // Only event type 7, which the log labels as resume, is acted on: a background
                // thread waits for an IP address and then refreshes the DMS list. Other event
                // types, and any failure reading the event, are ignored.
                int eventType = Convert.ToInt32(e.NewEvent.Properties["EventType"].Value);
                switch (eventType)
                {
                    case 0x7:
                        AllShareLogger.OutputDebugString("[[MainFrame.xaml.cs]]  watcher_EventArrived PowerModeChanged Resume");
                        Thread resumeRefreshThread = new Thread(new ParameterizedThreadStart(DMSResumeThreadProc));
                        resumeRefreshThread.IsBackground = true;
                        resumeRefreshThread.Start();
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void DMSResumeThreadProc(object obj)
      {
          for (int loopCount = 0; loopCount < 30; loopCount++)
          {
            if (!NetworkManager.getLocalIPAddress().Equals("127.0.0.1"))
            {
                AllShareLogger.OutputDebugString("\n>>>>> [MainFrame.xaml.cs] IP Assigned - request Refresh DMS >>>>>");
                ContentsMainModel.Instance.RefreshDmsList(true);
                return;
            }
            else
            {
                AllShareLogger.OutputDebugString("\n>>>>> [MainFrame.xaml.cs] Waiting for AllShare UI responding >>>>>");
                Thread.Sleep(1000);
            }
          }
          ContentsMainModel.Instance.RefreshDmsList(true);
      }
        #endregion
    }
}
