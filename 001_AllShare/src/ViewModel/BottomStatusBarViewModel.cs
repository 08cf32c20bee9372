/*
 * Feeds the bottom status bar's bound properties. The constructor subscribes to player, playlist,
 * screen-mode and media-server events, and OnDispose detaches those handlers. The left text holds
 * media list info from CurrentMediaInfoProvider. The right text holds short messages: device
 * connected or disconnected, or counts of newly added items. Each message starts a 3-second timer,
 * and a shared counter of pending timers makes sure the texts are cleared only after the last
 * message's timer fires. EventType records the kind of the latest event for the view.
 */
using System.Threading;

using System.Windows;
using System.Windows.Media.Imaging;

using System.Timers;

using Common.Util;


using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllShareCore.Util.MediaLisInfoProvider;

using AllShareCore;

namespace AllShare.ViewModel
{
    // 여기서는 BottomStatus와 관련된 뷰모델만 처리한다.
    public class BottomStatusBarViewModel : ViewModelBase
    {
        #region Member Values

        private MainFrameViewModel mainFrameViewModel = null;
        
        private string leftContents = "";
        private string rightContents = "";
        /// <summary>
        /// Backing field of EventType; it is reset to None when all pending message timers have
        /// elapsed.
        /// </summary>
        private BottomStatusBarEventType _eventType;
        private bool onPopupSlide = false;
        private bool isVisibleLeftContents = true;

        private BitmapSource deviceIcon = null;

        /// <summary>
        /// Set by OnScreenModeChanged to Contents or Player.
        /// </summary>
        private EScreenMode screenMode = EScreenMode.Player;
        private EContentsDepth currentDepth = EContentsDepth.OneDepth;


        // 미디어 개수 추가용
        int photoCount = 0;
        /// <summary>
        /// Per-type counts of the most recent PlayItemsAdded batch. SetAddMediaCount resets them,
        /// and OnPlayItemsAdded puts them into RightContents.
        /// </summary>
        int videoCount = 0;
        int audioCount = 0;
        /// <summary>
        /// Number of 3-second message timers not yet elapsed. The texts are cleared only when it
        /// drops to zero, so an older timer cannot wipe a newer message.
        /// </summary>
        private int DeviceUpdatedNotificationCount = 0;

        #endregion

        #region Properties

        public BottomStatusBarEventType EventType
        {
            get
            {
                return _eventType;
            }
            set
            {
                _eventType = value;
                OnPropertyChanged("EventType");
            }
        }

        public string LeftContents
        {
            get
            {
                return leftContents;
            }
            set
            {
                // An equal value returns early, so no notification is raised and
                // IsVisibleLeftContents is not refreshed.
                if (leftContents == value)
                    return;

                // Visibility is pulled from the provider before the text is stored. The cast
                // throws InvalidCastException if MediaListInfoProvider is not a
                // CurrentMediaInfoProvider.
                IsVisibleLeftContents = ((CurrentMediaInfoProvider)PlayerMainModel.Instance.MediaListInfoProvider).IsVisibleLeftContents;                    
                leftContents = value;
                OnPropertyChanged("LeftContents");
            }
        }

        public string RightContents
        {
            get
            {
                return rightContents;
            }
            set
            {
                // Unlike LeftContents, this setter notifies even when the value is unchanged.
                rightContents = value;
                OnPropertyChanged("RightContents");
            }
        }

        public bool OnPopupSlide
        {
            get
            {
                return onPopupSlide;
            }
            set
            {
                onPopupSlide = value;
                OnPropertyChanged("OnPopupSlide");
            }
        }

        public BitmapSource DeviceIcon
        {
            get
            {
                return deviceIcon;
            }
        }

        public bool IsVisibleLeftContents
        {
            get
            {
                return isVisibleLeftContents;
            }
            set
            {
                isVisibleLeftContents = value;
                OnPropertyChanged("IsVisibleLeftContents");
            }
        }


        #endregion

        #region Constructor
        public BottomStatusBarViewModel(MainFrameViewModel vm)
        {
            mainFrameViewModel = vm;

            {

                // 선택된 플레이어의 미디어 리스트 쪽의 변화를 알아봄.
                PlayerMainModel.Instance.SelectedPlayer.PlayItemsAdded += new OnMediaListAdded(OnPlayItemsAdded);
                // Only PlayItemsAdded and selection changes are hooked for the initial player;
                // PlayItemRemoved is hooked only in OnSelectedPlayerChanged.
                PlayerMainModel.Instance.SelectedPlayer.PlayList.OnSelectionChanged += new OnMediaElementListSelectionChanged(OnSelectionChanged);
                PlayerMainModel.Instance.PlayerListM.PlayerAdded += new OnPlayerAdded(OnPlayerAdded);
                PlayerMainModel.Instance.PlayerListM.PlayerRemoved += new OnPlayerRemoved(OnPlayerRemoved);               
                PlayerMainModel.Instance.SelectedPlayerChangedInit += new OnSelectedPlayerChanged(OnSelectedPlayerChanged);

                ContentsMainModel.Instance.ScreenModeChanged += new OnPropertyChanged(OnScreenModeChanged);

                ContentsMainModel.Instance.DMSList.DMSAdded += new DMSAdded(OnDeviceAdded);
                ContentsMainModel.Instance.DMSList.DMSRemoved += new DMSRemoved(OnDeviceRemoved);

              
            }

        }

        protected override void OnDispose()
        {
            // Removal uses new delegates; these match the subscribed ones because delegate
            // equality compares target and method. The playlist handler is removed from the player
            // selected at dispose time.
            PlayerMainModel.Instance.PlayerListM.PlayerAdded -= new OnPlayerAdded(OnPlayerAdded);
            PlayerMainModel.Instance.PlayerListM.PlayerRemoved -= new OnPlayerRemoved(OnPlayerRemoved);
            PlayerMainModel.Instance.SelectedPlayerChangedInit -= new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            PlayerMainModel.Instance.SelectedPlayer.PlayList.OnSelectionChanged -= new OnMediaElementListSelectionChanged(OnSelectionChanged);
         
            ContentsMainModel.Instance.ScreenModeChanged -= new OnPropertyChanged(OnScreenModeChanged);
            ContentsMainModel.Instance.DMSList.DMSAdded -= new DMSAdded(OnDeviceAdded);
            ContentsMainModel.Instance.DMSList.DMSRemoved -= new DMSRemoved(OnDeviceRemoved);
        }
        #endregion

        #region MainFrame Events

        private void OnScreenModeChanged(object sender, string propertyName)
        {
            // Leaving contents mode recomputes the total media list info; the returned text is not
            // stored here.
            if (ContentsMainModel.Instance.IsContentsMode)
            {
                screenMode = EScreenMode.Contents;
            }
            else
            {
                screenMode = EScreenMode.Player;

                ((CurrentMediaInfoProvider)PlayerMainModel.Instance.MediaListInfoProvider).SetTotalMediaListInfo();
            }
        }

        #endregion

        #region Device Events

        private void OnPlayerAdded(object sender, PlayerElementModel addedPlayer)
        {
            EventType = BottomStatusBarEventType.OnDeviceAdded;
            if (addedPlayer != null)
            {
                RightContents = "[" + addedPlayer.FriendlyName + "] " + Common.Resources.Res.ASH_ButtomStatusBar_Connected;
                LeftContents = leftContents;


            }

            // Each message starts its own timer, so the message stays for 3 seconds after the
            // latest event.
            StartRightContentsChangedTimer();
        }

        private void OnPlayerRemoved(object sender, PlayerElementModel removedPlayer)
        {
            EventType = BottomStatusBarEventType.OnDeviceRemoved;
            if (removedPlayer != null)
            {
                RightContents = "[" + removedPlayer.FriendlyName + "] " + Common.Resources.Res.ASH_ButtomStatusBar_Disconnected;
            }
            StartRightContentsChangedTimer();
        }

        private void OnDeviceAdded(object sender, DMSElementModel addedDevice)
        {
            EventType = BottomStatusBarEventType.OnDeviceAdded;
            if (addedDevice != null)
            {
                RightContents = "[" + addedDevice.FriendlyName + "] " + Common.Resources.Res.ASH_ButtomStatusBar_Connected;
                LeftContents = leftContents;
            }

            StartRightContentsChangedTimer();
        }
        private void OnDeviceRemoved(object sender, DMSElementModel removedDevice)
        {
            EventType = BottomStatusBarEventType.OnDeviceRemoved;
            if (removedDevice != null)
            {
                RightContents = "[" + removedDevice.FriendlyName + "] " + Common.Resources.Res.ASH_ButtomStatusBar_Disconnected;
            }
            StartRightContentsChangedTimer();
        }

        private void StartRightContentsChangedTimer()
        {
            // A new System.Timers.Timer is created per message. Its Elapsed handler runs on a
            // thread-pool thread, and it stops and disposes the timer on the first tick.
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = 3000;
            timer.Elapsed += (e, _as) => { OnDeviceChanged_Elapsed(timer); };
            timer.Start();
            // Example: messages at 0 s and 2 s raise the counter to 2. At 3 s it falls to 1 and
            // the texts stay. At 5 s it reaches 0 and both texts are cleared.
            DeviceUpdatedNotificationCount++;
        }

        private void OnDeviceChanged_Elapsed(System.Timers.Timer timer)
        {
            DeviceUpdatedNotificationCount--;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            // The check uses <= 0 rather than == 0, so a counter below zero also clears the texts.
            if (DeviceUpdatedNotificationCount <= 0)
            {
                RightContents = "";
                LeftContents = "";
                EventType = BottomStatusBarEventType.None;
            }
        }
        #endregion

        #region PlayerList & PlayItems & Selected Item Events
        private void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            EventType = BottomStatusBarEventType.OnSelectedPlayerChanged;

            // Removing before adding keeps one subscription per handler when the same player is
            // selected again; removing an absent handler does nothing.
            selectedPlayer.PlayItemsAdded -= new OnMediaListAdded(OnPlayItemsAdded);
            selectedPlayer.PlayItemsAdded += new OnMediaListAdded(OnPlayItemsAdded);

            selectedPlayer.PlayItemRemoved -= new OnMediaElementRemoved(OnPlayItemChanged);
            selectedPlayer.PlayItemRemoved += new OnMediaElementRemoved(OnPlayItemChanged);

            selectedPlayer.PlayList.OnSelectionChanged -= new OnMediaElementListSelectionChanged(OnSelectionChanged);
            selectedPlayer.PlayList.OnSelectionChanged += new OnMediaElementListSelectionChanged(OnSelectionChanged);

            ((CurrentMediaInfoProvider)PlayerMainModel.Instance.MediaListInfoProvider).SetTotalMediaListInfo();
        }

        private void OnSelectionChanged(object sender)
        {
            EventType = BottomStatusBarEventType.OnSelectionChanged;
            // The left text becomes the provider's description of the current selection.
            LeftContents = ((CurrentMediaInfoProvider)PlayerMainModel.Instance.MediaListInfoProvider).SetSelectedMediaListInfo();
        }


          //미디어 추가시

        private void OnPlayItemsAdded(object sender, MediaElementListModel addedPlayItems)
        {
            EventType = BottomStatusBarEventType.OnPlayItemsAdded;
            // The per-type counts must be set before the message below reads them.
            SetAddMediaCount(addedPlayItems);

            LeftContents = ((CurrentMediaInfoProvider)PlayerMainModel.Instance.MediaListInfoProvider).SetTotalMediaListInfo();
            // With 2 videos, no photos and 5 songs, this yields the videos label, ':2' and the
            // unit, then the photos label, ':0' and the unit, then the music label, ':5' and the
            // unit, then the 'added' text.
            RightContents = Common.Resources.Res.ASH_Meta_Videos + ":" + videoCount + Common.Resources.Res.ASH_MediaCount_Unit + " "
                + Common.Resources.Res.ASH_Meta_Photos + ":" + photoCount + Common.Resources.Res.ASH_MediaCount_Unit + " "
                + Common.Resources.Res.ASH_Meta_Music + ":" + audioCount + Common.Resources.Res.ASH_MediaCount_Unit + " "
                + Common.Resources.Res.ASH_ButtomStatusBar_Contents_Added;

            StartRightContentsChangedTimer();
        }

        private void OnPlayItemChanged(object sender, MediaElementModel item)
        {
            // Removing an item reuses the OnSelectedPlayerChanged event type and recomputes the
            // total list info.
            EventType = BottomStatusBarEventType.OnSelectedPlayerChanged;
            LeftContents = ((CurrentMediaInfoProvider)PlayerMainModel.Instance.MediaListInfoProvider).SetTotalMediaListInfo();
        }
        
        private void SetAddMediaCount(MediaElementListModel addItems)
        {
            // 미디어 추가시 client media add 한것과 같은 형식의 count 를 받아오기 위해 카운팅 따로 해줌
            audioCount = 0;
            photoCount = 0;
            videoCount = 0;

            // Items whose type is not AUDIO, IMAGE or VIDEO are not counted in any total.
            foreach (MediaElementModel _MediaElement in addItems)
            {
                switch (_MediaElement.MediaElementType)
                {
                    case AllShare.Media.MediaType.AUDIO:
                        audioCount++;
                        break;
                    case AllShare.Media.MediaType.IMAGE:
                        photoCount++;
                        break;
                    case AllShare.Media.MediaType.VIDEO:
                        videoCount++;
                        break;
                }
            }
        }
       
        #endregion
    }
}
