/*
 * Exposes the selected player's local playback settings (caption, full screen, screen fit and
 * ratio, caption font size and sync) to bindings, reading each from that player's controller
 * model. Change events from the controller's local values are forwarded under the same property
 * name. When the main model reports a new selected player, the view model moves its subscription
 * to the new controller and re-raises every controller-backed property. PlayTime instead reads and
 * writes a global setting on the main model singleton, and IsAvailablePlayer is plain local state
 * pushed in from outside.
 */
using Common.Util;
using AllShareCore.Models;

using AllShareCore.Models.Event;

namespace AllSharePlayer.PlayerViewModels.LocalPlayerViewModels
{
    public class LocalPlayerInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Controller of the currently selected player. OnSelectedPlayerChanged replaces it, so
        /// every getter follows the latest selection.
        /// </summary>
        private PlayerControllerModel _playerControllerM;
        private PlayerMainModel _mainModel;

        private bool isAvailablePlayer = false;

        public LocalPlayerInfoViewModel(PlayerMainModel mainModel)
        {
            this._mainModel = mainModel;
            // mainModel.SelectedPlayer must be non-null here, otherwise reading PlayControlValues
            // throws.
            this._playerControllerM = mainModel.SelectedPlayer.PlayControlValues;
            
            //ChangedInit은 selectedplayer 바뀌었을 때 model에서 가잔 마지막에 호출되며, 이것을 viewModel 변경하는데 이용함
            this._mainModel.SelectedPlayerChangedInit += new OnSelectedPlayerChanged(OnSelectedPlayerChanged);

            //LocalPlayer 설정에 관한 값 바뀌었을 때
            this._playerControllerM.LocalPlayerValues.LocalPlayerPropertyChanged += new OnPropertyChanged(OnLocalPlayerPropertyChanged);
        }

        /// <summary>
        /// Removes the handler from whichever controller is current at dispose time. That may be a
        /// different controller from the one subscribed in the constructor, because
        /// OnSelectedPlayerChanged swaps it.
        /// </summary>
        protected override void OnDispose()
        {
            this._mainModel.SelectedPlayerChangedInit -= new OnSelectedPlayerChanged(OnSelectedPlayerChanged);

            //LocalPlayer 설정에 관한 값 바뀌었을 때
            this._playerControllerM.LocalPlayerValues.LocalPlayerPropertyChanged -= new OnPropertyChanged(OnLocalPlayerPropertyChanged);
        }

        #region //PlayerMainModel.Instance.SettingInfo.General.PlayingTime
        //LocalPlayerSettingController에서 PlayerElementViewModel 로 접근하느라 만듦
        public int PlayTime
        {
            get
            {
                // Reads PlayerMainModel.Instance rather than _mainModel, so this follows the
                // singleton even if a different model was passed to the constructor.
                return PlayerMainModel.Instance.SettingInfo.General.PlayingTime;
            }
            set
            {
                //바뀔때
                if (PlayerMainModel.Instance.SettingInfo.General.PlayingTime == value)
                {
                    return;
                }

                PlayerMainModel.Instance.SettingInfo.General.PlayingTime = value;
                OnPropertyChanged("PlayTime");
            }
        }
        #endregion

        #region //AdjustScreen
        public AllShare.Media.Player.EAdjustScreen AdjustScreen
        {
            get
            {
                return this._playerControllerM.LocalPlayerValues.AdjustScreen;
            }
        }
        #endregion

        public EScreenRatio ScreenRatio
        {
            get
            {
                return this._playerControllerM.LocalPlayerValues.ScreenRatio;
            }
        }
        public int CaptionFontSize
        {
            get
            {
                return this._playerControllerM.LocalPlayerValues.CaptionFontSize;
            }
        }
        public long CaptionSyncValue
        {
            get
            {
                return this._playerControllerM.LocalPlayerValues.CaptionSyncValue;
            }
        }

        #region //IsCaptionOn
        public bool IsCaptionOn
        {
            get
            {
                return this._playerControllerM.IsCaptionOn;
            }
            set
            {
                //변경시
                if (value == this._playerControllerM.IsCaptionOn)
                {
                    return;
                }

                this._playerControllerM.IsCaptionOn = value;

                OnPropertyChanged("IsCaptionOn");
            }
        }
        #endregion
        #region //CaptionString
        public string CaptionString
        {
            get { return this._playerControllerM.CaptionString; }
            set { }
        }
        #endregion
        #region //FullScreen
        public bool FullScreen
        {
            get
            {
                return this._playerControllerM.FullScreen;
            }
            set
            {
                //변함.
                if (value == this._playerControllerM.FullScreen)
                {
                    return;
                }
                this._playerControllerM.FullScreen = value;
                OnPropertyChanged("FullScreen");
            }
        }
        #endregion
        //AvailableWhenMoreThanOnePlayer
        public bool IsAvailablePlayer
        {
            get { return this.isAvailablePlayer; }
            set
            {
                if (this.isAvailablePlayer == value) 
                    return;

                this.isAvailablePlayer = value;
                OnPropertyChanged("IsAvailablePlayer");
            }
        }

        /// <summary>
        /// Names are forwarded unchanged. A name raised by LocalPlayerValues refreshes bindings
        /// only if it matches a property here, such as "ScreenRatio" or "CaptionFontSize".
        /// </summary>
        private void OnLocalPlayerPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            // A null selection is ignored, and the current controller stays bound.
            if (selectedPlayer == null)
                return;

            // Detaching from the old controller first stops it from pushing notifications after
            // the switch. It also keeps a single subscription if the same controller is selected
            // again.
            this._playerControllerM.LocalPlayerValues.LocalPlayerPropertyChanged -= new OnPropertyChanged(OnLocalPlayerPropertyChanged);
            this._playerControllerM = selectedPlayer.PlayControlValues;
            this._playerControllerM.LocalPlayerValues.LocalPlayerPropertyChanged += new OnPropertyChanged(OnLocalPlayerPropertyChanged);

            // Raise every property that reads from the controller so bindings show the new player.
            OnPropertyChanged("IsCaptionOn");
            OnPropertyChanged("FullScreen");
            OnPropertyChanged("AdjustScreen");
            OnPropertyChanged("ScreenRatio");
            OnPropertyChanged("CaptionFontSize");
            OnPropertyChanged("CaptionSyncValue");
            OnPropertyChanged("CaptionString");
        }
    }
}
