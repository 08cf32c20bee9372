/*
 * Wraps one PlayerElementModel for the player list in the settings screen. Most properties read
 * straight through to the model, and IsPIN also writes back and notifies.
 * PlayerSettingEditPopupViewModel seeds its temporary copy from NAME, UDN and IPAddress and writes
 * edits back through GetModel. Model change events are relayed to the view except
 * DeviceIcon_Large.
 */
using AllShareCore.Models;
using Event = AllShareCore.Models.Event;
using AllShareCore.Util;
using Common.Util;
using System;

namespace AllShareSetting.SettingViewModels
{
    public class SettingPlayerElementViewModel : ViewModelBase
    {
        private PlayerElementModel _playerElementM;
        public PlayerElementModel GetModel
        {
            get
            {
                return this._playerElementM;
            }
        }
        public bool IsLocalPlayer
        {
            get
            {
                return this._playerElementM.IsLocalPlayer;
            }
        }

        /// <summary>
        /// Reads the play state from the model's PlayControlValues.
        /// </summary>
        public AllShare.Media.Player.PlayerState PlayerPlayState
        {
            get
            {
                return this._playerElementM.PlayControlValues.PlayState;
            }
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
        public string IPAddress
        {
            get
            {
                return this._playerElementM.IPAddress;
            }
        }

        public System.Windows.Media.Imaging.BitmapSource DeviceIcon
        {
            get
            {
                return this._playerElementM.DeviceIcon;
            }
        }

        public System.Windows.Media.Imaging.BitmapSource DeviceIcon_Large
        {
            get
            {
                return this._playerElementM.DeviceIcon_Large;
            }
        }
        /// <summary>
        /// Writes through to the model and then raises the view's own IsPIN notification.
        /// </summary>
        public bool IsPIN
        {
            get
            {
                return _playerElementM.IsPIN;
            }
            set
            {
                _playerElementM.IsPIN = value;
                OnPropertyChanged("IsPIN");
            }
        }
        /// <summary>
        /// True whenever the model holds any DeviceDetail, false only when it is null.
        /// </summary>
        public bool HasDetailInfo
        {
            get
            {
                if(_playerElementM.DeviceDetail == null)
                {
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Subscribes to the model's change event. OnDispose removes it, using delegate equality by
        /// target and method.
        /// </summary>
        public SettingPlayerElementViewModel(PlayerElementModel _playerElementM)
        {
            this._playerElementM = _playerElementM;
            this._playerElementM.PropertyChanged += new Event.OnPropertyChanged(OnPropertyChanged); 
        }
        protected override void OnDispose()
        {
            _playerElementM.PropertyChanged -= new Event.OnPropertyChanged(OnPropertyChanged);
        }
        /// <summary>
        /// Forwards every model change under the same name except DeviceIcon_Large, so a large-icon
        /// change does not refresh bindings through this path.
        /// </summary>
        public void OnPropertyChanged(object sender, String propertyName)
        {
            if (!propertyName.Equals("DeviceIcon_Large"))
            {
                OnPropertyChanged(propertyName);
            }
        }
    }

}
