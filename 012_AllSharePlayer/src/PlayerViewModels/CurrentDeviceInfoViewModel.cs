/*
 * Exposes the name, connection, PIN and photo-slide state of the currently selected player to the
 * view. Every getter and setter reads or writes PlayerMainModel.Instance.SelectedPlayer live
 * rather than a cached copy. The constructor subscribes to the main model's
 * SelectedPlayerChangedInit. On each change the view model moves its PlayerConnectionStatusChanged
 * subscription to the new player and raises change notifications, so bindings re-read the live
 * values. OnDispose must run to detach from the main model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

using Common.Util;

using AllShareCore.Models;
using AllShareCore.Models.Event;

namespace AllSharePlayer.PlayerViewModels
{
    public class CurrentDeviceInfoViewModel : ViewModelBase
    {        
        private PlayerMainViewModel mainVM;
        /// <summary>
        /// The player whose PlayerConnectionStatusChanged event is forwarded. It is replaced in
        /// OnSelectedPlayerChanged and returned by GetModel.
        /// </summary>
        private PlayerElementModel _playerElementM;


        //// Properties
        public PlayerElementModel GetModel
        {
            get
            {
                return _playerElementM;
            }
        }
		
		public bool IsConnectedPlayer { get{ return PlayerMainModel.Instance.SelectedPlayer.IsConnectedPlayer; } }
		
        public bool CurrentDeviceHasInfo
        {
            get
            {
                return PlayerMainModel.Instance.SelectedPlayer.HasInfo;
            }
        }
        
		public string CurrentDeviceName
        {
            get
            {
                return PlayerMainModel.Instance.SelectedPlayer.FriendlyName;
            }
        }
        
		public bool CurrentDeviceIsPIN
        {
            get
            {
                return PlayerMainModel.Instance.SelectedPlayer.IsPIN;
            }
            set
            {
                // The equality guard keeps a write of the current value from reaching the model or
                // raising a notification.
                if (value ==  PlayerMainModel.Instance.SelectedPlayer.IsPIN)
                {
                    return;
                }
                PlayerMainModel.Instance.SelectedPlayer.IsPIN = value;
                OnPropertyChanged("CurrentDeviceIsPIN");
            }
        }		
        public bool CurrentDeviceIsPhotoSlideSupport
        {
            get
            {
                return PlayerMainModel.Instance.SelectedPlayer.IsPhotoSlideSupport;
            }
            set
            {
                if (value ==  PlayerMainModel.Instance.SelectedPlayer.IsPhotoSlideSupport)
                {
                    return;
                }
                PlayerMainModel.Instance.SelectedPlayer.IsPhotoSlideSupport = value;
                OnPropertyChanged("CurrentDeviceIsPhotoSlideSupport");
            }
        }

        private PlayControllerViewModel parentVM;

        /// <summary>
        /// The parent supplies the main view model, and through it the model that raises selection
        /// changes. The player selected at construction becomes the initial _playerElementM.
        /// </summary>
        public CurrentDeviceInfoViewModel(PlayControllerViewModel vm)
            : base()
        {
            parentVM = vm;
            mainVM = vm.getMainViewModel();

            PlayerMainModel _mainM = mainVM.getModel();
            _playerElementM = _mainM.SelectedPlayer;	
			
            _mainM.SelectedPlayerChangedInit += new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
        }  

        protected override void OnDispose()
        {
			// Unsubscribing with a new delegate instance works because delegates compare equal
			// when their target and method match.
			mainVM.getModel().SelectedPlayerChangedInit -= new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
		}

        private void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            // A null selection is ignored, so the previous player stays attached and its values
            // stay displayed.
            if (null == selectedPlayer)
            {
                return;
            }

            // The old player is detached before the field is overwritten, so its connection
            // changes stop reaching this view model. Removing a handler that was never added is a
            // no-op.
            _playerElementM.PlayerConnectionStatusChanged -= new OnPropertyChanged(OnPropertyChanged);

			_playerElementM = selectedPlayer;
			_playerElementM.PlayerConnectionStatusChanged += new OnPropertyChanged(OnPropertyChanged);
			
			// These names are raised so bindings re-read the getters, which already point at the
			// new player through PlayerMainModel.Instance.
			OnPropertyChanged("IsConnectedPlayer");
            OnPropertyChanged("CurrentDeviceName");
            OnPropertyChanged("CurrentDeviceIsPIN");
            OnPropertyChanged("CurrentDeviceIsPhotoSlideSupport");
        }
        
        /// <summary>
        /// Re-raises a model's property-change event under the same name, which makes this view
        /// model's property of that name refresh.
        /// </summary>
        public void OnPropertyChanged(Object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #region COMMAND
        private RelayCommand cmd_ShowPhotoSlide;
        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public ICommand CMD_ShowPhotoSlide
        {
            get
            {
                if (cmd_ShowPhotoSlide == null)
                {
                    cmd_ShowPhotoSlide = new RelayCommand((param) => this.COMMAND_ShowPhotoSlide());
                }
                return cmd_ShowPhotoSlide;
            }
        }
        public void COMMAND_ShowPhotoSlide()
        {
            PlayerElementModel selectedPlayerM = PlayerMainModel.Instance.SelectedPlayer;
        }

        private RelayCommand cmd_PINButtonClicked;
        /// <summary>
        /// The command is created lazily on first access, in the same way as CMD_ShowPhotoSlide.
        /// </summary>
        public ICommand CMD_PINButtonClicked
        {
            get
            {
                if (cmd_PINButtonClicked == null)
                {
                    cmd_PINButtonClicked = new RelayCommand((param) => this.COMMAND_PINButtonClicked());
                }
                return cmd_PINButtonClicked;
            }
        }
        public void COMMAND_PINButtonClicked()
        {
            PlayerElementModel selectedPlayerM = PlayerMainModel.Instance.SelectedPlayer;
        }
        #endregion
    }
}
