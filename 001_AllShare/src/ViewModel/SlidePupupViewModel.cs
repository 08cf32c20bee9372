/*
 * Drives the sliding notification popup. The constructor subscribes to events on the
 * PlayerMainModel and MyDMSServiceHelper singletons, and OnDispose removes the same handlers, so
 * an instance keeps receiving them until it is disposed. Each handler fills the text properties,
 * sets EventType to the matching BottomStatusBarEventType and starts a five-second
 * System.Timers.Timer; when it fires, EventType returns to None. The close command takes the same
 * path early by stopping the timer and resetting EventType, and a settings command opens the
 * settings dialog modally.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Common.Resources;
using Common.Util;
using System.Windows.Media.Imaging;
using System.Threading;
using AllShare.Properties;
using AllShareCore.Models;
using AllShareSetting.View;
using UI.ViewUtil;
using UI.Dialogs;
using AllShareCore.Util;
using UI.Controls;
using System.Timers;

namespace AllShare.ViewModel
{
    public class SlidePupupViewModel : ViewModelBase
    {
        private Common.Util.RelayCommand cmd_SlidingPopupClose;
        private Common.Util.RelayCommand cmd_SlidingPopupOpen;
        private Common.Util.RelayCommand cmd_SettingPopupOpen;
        /// <summary>
        /// Created lazily by StartSlidePopupTimer, disposed and nulled by StopSlidePopupTimer; both
        /// guard it with lock(this).
        /// </summary>
        private System.Timers.Timer slidePopupTimer;
        private MainFrameViewModel mainFrameViewModel;



        #region BottomStatusBarEventType EventType
        private BottomStatusBarEventType _eventType;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged; None is the state
        /// that both the timer and the close command restore.
        /// </summary>
        public BottomStatusBarEventType EventType
        {
            get { return _eventType; }
            set 
            { 
                _eventType = value;
                OnPropertyChanged("EventType");
            }
        }
        #endregion

        #region string NotifyContents
        private string notifyContents = "";
        /// <summary>
        /// Only OnRemotePlayRequested sets this, so other notifications leave the previous title in
        /// place.
        /// </summary>
        public string NotifyContents
        {
            get { return notifyContents; }
            set 
            {
                notifyContents = value;
                OnPropertyChanged("NotifyContents");
            }
        }
        #endregion

        #region string NotifyBoldContents
        private string boldContents = string.Empty;
        public string NotifyBoldContents
        {
            get { return boldContents; }
            set
            {
                boldContents = value;
                OnPropertyChanged("NotifyBoldContents");
            }
        }
        #endregion

        #region string NotifyCommands
        private string notifyCommands = "";
        public string NotifyCommands
        {
            get { return notifyCommands; }
            set 
            {
                notifyCommands = value;
                OnPropertyChanged("NotifyCommands");
            }
        }
        #endregion

        #region string CurrentRemotePlayState
        /// <summary>
        /// Set only for remote play requests, from the allow-remote-play setting at the moment of
        /// the request.
        /// </summary>
        private string strCurrentRemotePlayState = string.Empty;
        public string CurrentRemotePlayState
        {
            get { return strCurrentRemotePlayState; }
            set
            {
                strCurrentRemotePlayState = value;
                OnPropertyChanged("CurrentRemotePlayState");
            }
        }
        #endregion

        #region BitmapSource DeviceIcon
        private BitmapSource deviceIcon;
        public BitmapSource DeviceIcon
        {
            get { return deviceIcon; }
            set { deviceIcon = value;
            OnPropertyChanged("DeviceIcon");
            }
        }
        #endregion


        /// <summary>
        /// Every subscription here is mirrored one-for-one in OnDispose; adding a subscription
        /// needs a matching removal there, or the singleton keeps this instance reachable.
        /// </summary>
        public SlidePupupViewModel(MainFrameViewModel vm)
        {
            mainFrameViewModel = vm;
            AllShareCore.Models.PlayerMainModel.Instance.RemotePlayRequested += new AllShareCore.Models.Event.OnRemoteAccessRequested(OnRemotePlayRequested);
            MyDMSServiceHelper.Instance.FileScanStateChanged += new MyDMSServiceHelper.OnPropertyChanged(OnFileScanStateChanged);
            MyDMSServiceHelper.Instance.AutoBackupStarted += new MyDMSServiceHelper.OnPropertyChanged(OnAutoBackupStarted);
            MyDMSServiceHelper.Instance.AutoBackupCompleted += new MyDMSServiceHelper.OnPropertyChanged(OnAutoBackupCompleted);
            MyDMSServiceHelper.Instance.AutoBackupFailed += new MyDMSServiceHelper.OnPropertyChanged(OnAutoBackupFailed);
            
            EventType = BottomStatusBarEventType.None;
        }

        protected override void OnDispose()
        {
            AllShareCore.Models.PlayerMainModel.Instance.RemotePlayRequested -= OnRemotePlayRequested;
            MyDMSServiceHelper.Instance.FileScanStateChanged -= OnFileScanStateChanged;
            MyDMSServiceHelper.Instance.AutoBackupStarted -= OnAutoBackupStarted;
            MyDMSServiceHelper.Instance.AutoBackupCompleted -= OnAutoBackupCompleted;
            MyDMSServiceHelper.Instance.AutoBackupFailed -= OnAutoBackupFailed;
        }
        #region EventHandler
        /// <summary>
        /// Shows the requesting user agent with the access-setting command and the icon from
        /// DMCIconUri, reusing the remote-play event type.
        /// </summary>
        private void OnRemoteAccessRequested(string IP, string UserAgent)
        {
            StartSlidePopupTimer();
            NotifyBoldContents = UserAgent;
            NotifyCommands = Res.ASH_SlidingPopup_AccessSetting;
            DeviceIcon = new BitmapImage(new Uri(AllShareConfigurationData.DMCIconUri));
            EventType = BottomStatusBarEventType.OnRemotePlayRequest;
        }

        /// <summary>
        /// The texts are filled before EventType is set, so by the time the EventType change is
        /// raised the other properties already describe this request.
        /// </summary>
        void OnRemotePlayRequested(string IP, string UserAgent, string title)
        {
            StartSlidePopupTimer();
            NotifyBoldContents = UserAgent;
            NotifyContents = title;
            NotifyCommands = Res.ASH_SlidingPopup_AccessSetting;
            if (AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Remote.IsAllowRemotePlay)
            {
                CurrentRemotePlayState = Res.ASH_Common_Comit;
            }
            else
            {
                CurrentRemotePlayState = Res.ASH_Setting_Block;
            }
            EventType = BottomStatusBarEventType.OnRemotePlayRequest;
        }

        /// <summary>
        /// The three backup handlers differ only in the status line appended after the device name
        /// and in the event type; none of them touches NotifyContents.
        /// </summary>
        private void OnAutoBackupStarted(object sender, string deviceName)
        {
            StartSlidePopupTimer();
            NotifyBoldContents = deviceName + "\n" + Res.ASH_Popup_BackupStarted;
            EventType = BottomStatusBarEventType.OnAutoBackupStarted;
        }

        private void OnAutoBackupCompleted(object sender, string deviceName)
        {
            StartSlidePopupTimer();
            NotifyBoldContents = deviceName + "\n" + Res.ASH_Popup_BackupCompleted;
            EventType = BottomStatusBarEventType.OnAutoBackupCompleted;
        }

        private void OnAutoBackupFailed(object sender, string deviceName)
        {
            StartSlidePopupTimer();
            NotifyBoldContents = deviceName + "\n" + Res.ASH_Popup_BackupCancel;
            EventType = BottomStatusBarEventType.OnAutoBackupFailed;
        }
        /// <summary>
        /// Ignored while the Transfer list is current; otherwise only a change that leaves
        /// IsFileScanCompleted true raises the popup, and other scan-state changes do nothing.
        /// </summary>
        private void OnFileScanStateChanged(object sender, string propertyName)
        {
            if(ContentsMainModel.Instance.CurrnetListType == EContentsListType.Transfer)
            {
                return;
            }
            if (MyDMSServiceHelper.Instance.IsFileScanCompleted)
            {
                StartSlidePopupTimer();
                NotifyBoldContents = Res.ASH_Popup_UpdateShareContentsComplete;
                
                EventType = BottomStatusBarEventType.OnSharedFolderUpdated;
            }
        }

        /// <summary>
        /// Shows the library-updated popup only when items were updated and a main video, audio or
        /// photo list is current; unlike the other handlers, it sets EventType before the text.
        /// </summary>
        private void OnRefreshLibraryRequest(object sender, string propertyName)
        {
            if (AllShareCore.Models.ContentsMainModel.Instance.IsUpdatedItems)
            {
                if (ContentsMainModel.Instance.CurrnetListType == EContentsListType.MainVideo ||
                    ContentsMainModel.Instance.CurrnetListType == EContentsListType.MainAudio ||
                    ContentsMainModel.Instance.CurrnetListType == EContentsListType.MainPhoto)
                {
                    EventType = BottomStatusBarEventType.OnRefreshRequest;
                    NotifyBoldContents = Res.ASH_SlidingPopup_LibraryUpdated;
                    StartSlidePopupTimer();
                }
            }
        }
        #endregion

        #region SlidePopup Control
        /// <summary>
        /// Each command is created on first access and cached, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand CMD_SlidingPopupClose
        {
            get 
            {
                if (cmd_SlidingPopupClose == null)
                {
                    cmd_SlidingPopupClose = new Common.Util.RelayCommand((param) => COMMAND_SlidingPopupClose());
                }
                return cmd_SlidingPopupClose;
            }
        }

        public void COMMAND_SlidingPopupClose()
        {
            StopSlidePopupTimer();
            EventType = BottomStatusBarEventType.None;
        }


        public ICommand CMD_SlidingPopupOpen
        {
            get
            {
                if (cmd_SlidingPopupOpen == null)
                {
                    cmd_SlidingPopupOpen = new Common.Util.RelayCommand((param) => COMMAND_SlidingPopupOpen());
                }
                return cmd_SlidingPopupOpen;
            }
        }

        public void COMMAND_SlidingPopupOpen()
        {
        }

        public ICommand CMD_SettingPopupOpen
        {
            get
            {
                if (cmd_SettingPopupOpen == null)
                {
                    cmd_SettingPopupOpen = new Common.Util.RelayCommand((param) => COMMAND_SettingPopupOpen());
                }
                return cmd_SettingPopupOpen;
            }
        }

        /// <summary>
        /// ShowDialog blocks the caller until the settings window closes; the popup timer keeps
        /// running meanwhile.
        /// </summary>
        public void COMMAND_SettingPopupOpen()
        {
            ModalWindowFrame popup = new ModalWindowFrame(POPUPTYPE.SETTING, new SettingPopup(true));
            popup.ShowDialog();
        }
        #endregion

        #region Timer Control
        /// <summary>
        /// Starts the five-second countdown, building and wiring a new timer after a stop has
        /// disposed the previous one; an existing timer is started again rather than replaced.
        /// Always returns true.
        /// </summary>
        private bool StartSlidePopupTimer()
        {
            lock (this)
            {
                if (slidePopupTimer == null)
                {
                    // 5 * 1000 milliseconds is five seconds; the timer keeps its default
                    // auto-reset, but the Elapsed handler disposes it on the first tick.
                    slidePopupTimer = new System.Timers.Timer(5 * 1000);
                    slidePopupTimer.Elapsed += new ElapsedEventHandler(slideTimer_Elapsed);
                    slidePopupTimer.Start();
                }
                else
                {
                    slidePopupTimer.Start();
                }
            }
            return true;
        }

        /// <summary>
        /// Repeated calls do nothing once the field is null; clearing it means the next start
        /// builds a fresh timer. Always returns true.
        /// </summary>
        private bool StopSlidePopupTimer()
        {
            lock (this)
            {
                if (slidePopupTimer != null)
                {
                    slidePopupTimer.Stop();
                    slidePopupTimer.Dispose();
                    slidePopupTimer = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Without a SynchronizingObject this runs on a thread-pool thread, so the EventType change
        /// is raised from that thread; EventType is reset before the timer is stopped and
        /// discarded.
        /// </summary>
        private void slideTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            EventType = BottomStatusBarEventType.None;
            StopSlidePopupTimer();
        }
        #endregion
    }
}
