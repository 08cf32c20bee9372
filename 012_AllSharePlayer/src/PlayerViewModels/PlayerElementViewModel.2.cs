/*
 * Wraps one player element model for binding, passing most values straight through from the model:
 * name, UDN, tooltip, icons, connection state and play state. The constructor subscribes to the
 * model's property and connection-status events and re-raises each name it receives as its own
 * notification, except "IPAddress". OnDispose removes both subscriptions. IsPlayerAdded and
 * IsPlayerDeleted are local flags, while IsSelectedPlayer and IsUserUpdated write through to the
 * model.
 */
using System;
using System.Windows.Media.Imaging;

using AllShareCore.Models;
using AllShareCore.Models.Event;

using Common.Util;
using Common.Resources;

using AllShare;

using QuavilorMediaPlatform.Debugging;
using ErrorCodes;


namespace AllSharePlayer.PlayerViewModels
{
    public class PlayerElementViewModel : ViewModelBase
    {
        private PlayerElementModel _playerElementM;

        public PlayerElementModel GetModel
        {
            get
            {
                return this._playerElementM;
            }
        }

        #region 플레이어 Added 
        //only for wpf
        private bool isPlayerAdded = false;
        /// <summary>
        /// This setter and IsPlayerDeleted's setter notify on every assignment, even when the value
        /// is unchanged, so assigning true twice raises two notifications.
        /// </summary>
        public bool IsPlayerAdded
        {
            get
            {
                return this.isPlayerAdded;
            }
            set
            {
                //changed
                this.isPlayerAdded = value;
                OnPropertyChanged("IsPlayerAdded");
            }
        }

        public bool IsPlayerDeleted
        {
            get
            {
                return this.isPlayerDeleted;
            }
            set
            {
                //값 변경시
                this.isPlayerDeleted = value;
                OnPropertyChanged("IsPlayerDeleted");
            }
        }
        #endregion

        #region //IsSelectedPlayer
        public bool IsSelectedPlayer
        {
            get
            {
                return this._playerElementM.IsSelectedPlayer;
            }
            set
            {
                //변경시
                this._playerElementM.IsSelectedPlayer = value;
                OnPropertyChanged("IsSelectedPlayer");
            }
        }
        #endregion

        #region //IsLocalPlayer
        public Boolean IsLocalPlayer
        {
            get
            {
                return this._playerElementM.IsLocalPlayer;
            }
        }
        #endregion

        #region //IsUserUpdated
        public bool IsUserUpdated
        {
            get
            {
                return this._playerElementM.IsUserUpdated;
            }
            // Writes to the model without raising any notification from this view model.
            set
            {
                this._playerElementM.IsUserUpdated = value;
            }
        }
        #endregion

        #region //PlayerState
        public AllShare.Media.Player.PlayerState PlayerPlayState
        {
            get
            {
                // Read through the model's PlayControlValues. Bindings refresh only when the name
                // "PlayerPlayState" arrives through one of the OnPropertyChanged overloads or
                // OnPropertyChangedFromPlayerListVM.
                return this._playerElementM.PlayControlValues.PlayState;
            }
        }
        #endregion

        public bool IsConnectedPlayer
        {
            get { return this._playerElementM.IsConnectedPlayer; }
        }

        public string NAME
        {
            get
            {
                return this._playerElementM.FriendlyName;
            }
        }

        public string StrToolTip
        {
            get
            {
                return this._playerElementM.StrToolTip;
            }
        }

        public string UDN
        {
            get
            {
                return this._playerElementM.DeviceUDN;
            }
        }

        public BitmapSource DeviceIcon
        {
            get
            {
                return this._playerElementM.DeviceIcon;
            }
        }

        public BitmapSource DeviceIcon_Large
        {
            get
            {
                return this._playerElementM.DeviceIcon_Large;
            }
        }
        
        public BitmapSource DeviceIcon_MouseOver
        {
            get
            {
                return this._playerElementM.DeviceIcon_MouseOver;
            }
        }
        #region 플레이어 삭제 관련

        private bool isPlayerDeleted = false;
        #endregion

        public PlayerElementViewModel(PlayerElementModel _playerElementM)
        {
            this._playerElementM = _playerElementM;
            // Both events use the same handler, so connection-status names and ordinary property
            // names are forwarded the same way.
            this._playerElementM.PropertyChanged += OnPropertyChanged;
            this._playerElementM.PlayerConnectionStatusChanged += OnPropertyChanged;
        }

        protected override void OnDispose()
        {
            if (this._playerElementM != null)
            {
                this._playerElementM.PropertyChanged -= OnPropertyChanged;
                this._playerElementM.PlayerConnectionStatusChanged -= OnPropertyChanged;
            }
        }

        /// <summary>
        /// propertyName must be non-null, because Equals is called on it. "IPAddress" is dropped,
        /// and this view model has no property of that name; every other name is re-raised as it
        /// arrives.
        /// </summary>
        public void OnPropertyChanged(Object sender, string propertyName)
        {
            if (propertyName.Equals("IPAddress")) {
                return;
            }
            OnPropertyChanged(propertyName);
        }
        
        /// <summary>
        /// Raises the given name directly, with no filtering, for callers outside the model's
        /// events.
        /// </summary>
        public void OnPropertyChangedFromPlayerListVM(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
