/*
 * Wraps one PlayerElementModel for display in the player list. Most properties read straight
 * through to the model. The model's PropertyChanged and PlayerConnectionStatusChanged events are
 * relayed as this view model's own change notifications, minus the names IPAddress and
 * IsPhotoSlideSupport. The IsPlayerAdded and IsPlayerDeleted flags live only in this view model.
 * OnDispose detaches both model subscriptions.
 */
using System;
using System.Windows.Media.Imaging;
using AllShare.Media.Player;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;

namespace AllSharePlayer.PlayerViewModels
{
    public class PlayerElementViewModel : ViewModelBase
    {
        private PlayerElementModel _playerElementM = null;
        public PlayerElementModel GetModel
        {
            get { return _playerElementM; }
        }

        /// <summary>
        /// Local flag with no counterpart in the model; its setter always raises a change
        /// notification.
        /// </summary>
        private bool isPlayerAdded = false;
        public bool IsPlayerAdded
        {
            get { return isPlayerAdded; }
            set
            {
                isPlayerAdded = value;
                OnPropertyChanged("IsPlayerAdded");
            }
        }

        private bool isPlayerDeleted = false;
        public bool IsPlayerDeleted
        {
            get { return isPlayerDeleted; }
            set
            {
                isPlayerDeleted = value;
                OnPropertyChanged("IsPlayerDeleted");
            }
        }

        #region shared properties from model
        public bool IsSelectedPlayer
        {
            get { return _playerElementM.IsSelectedPlayer; }
            set
            {
                _playerElementM.IsSelectedPlayer = value;
                OnPropertyChanged("IsSelectedPlayer");
            }
        }

        public bool IsLocalPlayer
        {
            get { return _playerElementM.IsLocalPlayer; }
        }

        /// <summary>
        /// The setter writes through to the model but raises no notification here.
        /// </summary>
        public bool IsUserUpdated
        {
            get { return _playerElementM.IsUserUpdated; }
            set { _playerElementM.IsUserUpdated = value; }
        }

        /// <summary>
        /// Comes from the model's PlayControlValues, so PlayControlValues must not be null when
        /// this is read.
        /// </summary>
        public PlayerState PlayerPlayState
        {
            get { return _playerElementM.PlayControlValues.PlayState; }
        }
        #endregion

        public bool IsConnectedPlayer
        {
            get { return _playerElementM.IsConnectedPlayer; }
        }

        public string NAME
        {
            get { return _playerElementM.FriendlyName; }
        }

        public string StrToolTip
        {
            get { return _playerElementM.StrToolTip; }
        }

        public string UDN
        {
            get { return _playerElementM.DeviceUDN; }
        }

        public BitmapSource DeviceIcon
        {
            get { return _playerElementM.DeviceIcon; }
        }

        public BitmapSource DeviceIcon_Large
        {
            get { return _playerElementM.DeviceIcon_Large; }
        }

        public BitmapSource DeviceIcon_MouseOver
        {
            get { return _playerElementM.DeviceIcon_MouseOver; }
        }

        public PlayerElementViewModel(PlayerElementModel _playerElementM)
        {
            this._playerElementM = _playerElementM;
            // The model is dereferenced, so a null argument fails here. Both events go to the
            // two-argument OnPropertyChanged relay below.
            this._playerElementM.PropertyChanged  += new OnPropertyChanged(OnPropertyChanged);
            this._playerElementM.PlayerConnectionStatusChanged  += new OnPropertyChanged(OnPropertyChanged);
        }

        protected override void OnDispose()
        {
            if (_playerElementM != null)
            {
                _playerElementM.PropertyChanged -= new OnPropertyChanged(OnPropertyChanged);
                _playerElementM.PlayerConnectionStatusChanged -= new OnPropertyChanged(OnPropertyChanged);
            }
        }

        public void OnPropertyChanged(object sender, string propertyName)
        {
            // The two names are filtered out; every other property name raised by the model is
            // re-raised unchanged on this view model.
            if (!propertyName.Equals("IPAddress") && !propertyName.Equals("IsPhotoSlideSupport"))
                OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Lets the player list view model raise a notification on this item directly, without any
        /// filtering.
        /// </summary>
        public void OnPropertyChangedFromPlayerListVM(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
