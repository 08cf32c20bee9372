/*
 * Gives a player-info popup access to local playback settings and state, by passing reads and
 * writes through to the PlayerControllerModel supplied at construction and to the shared
 * PlayerMainModel settings. The read-only display values come from the controller's
 * LocalPlayerValues. That object's LocalPlayerPropertyChanged event is relayed under the same
 * name, so the names it raises must match the property names here for bindings to refresh.
 * Writable properties update the model and notify only on a real change. OnDispose detaches the
 * relay.
 */
#region Using

using System;
using System.Windows;
using AllShare.Media.Player;
using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;

#endregion

namespace AllShareContents.ViewModel.Popup
{
    public class LocalPlayerInfoViewModel : ViewModelBase
    {
        #region Properties
        #region PlayTime
        /// <summary>
        /// Backed by the PlayerMainModel singleton settings, not by the controller passed in, so
        /// every instance reads and writes the same value.
        /// </summary>
        public int PlayTime
        {
            get
            {
                return PlayerMainModel.Instance.SettingInfo.General.PlayingTime;
            }

            set
            {
                if (PlayerMainModel.Instance.SettingInfo.General.PlayingTime == value) return;
                PlayerMainModel.Instance.SettingInfo.General.PlayingTime = value;
                OnPropertyChanged("PlayTime");
            }
        } // PlayTime End.
        #endregion

        #region AdjustScreen
        public EAdjustScreen AdjustScreen
        {
            // Getter only; the view learns of changes when LocalPlayerValues raises this name
            // through the relay below.
            get { return _playerControllerM.LocalPlayerValues.AdjustScreen; }
        } // AdjustScreen END.
        #endregion

        #region ScreenRatio
        public EScreenRatio ScreenRatio
        {
            get { return _playerControllerM.LocalPlayerValues.ScreenRatio; }
        } // ScreenRatio END.
        #endregion

        #region CaptionFontSize
        public int CaptionFontSize
        {
            get
            {
                return _playerControllerM.LocalPlayerValues.CaptionFontSize;
            }
        } // CaptionFontSize END.

        #endregion

        #region CaptionSyncValue
        public long CaptionSyncValue
        {
            get
            {
                return _playerControllerM.LocalPlayerValues.CaptionSyncValue;
            }
        } // CaptionSyncValue END.

        #endregion

        #region IsCaptionOn

        public bool IsCaptionOn
        {
            get
            {
                return _playerControllerM.IsCaptionOn;
            }
            set
            {
                if (value == _playerControllerM.IsCaptionOn) return;
                _playerControllerM.IsCaptionOn = value;
                OnPropertyChanged("IsCaptionOn");
            }
        } // IsCaptionOn END.

        #endregion

        #region CaptionString

        /// <summary>
        /// Read from the controller on each get; assigning a value has no effect.
        /// </summary>
        public string CaptionString
        {
            get
            {
                return _playerControllerM.CaptionString;
            }
            set
            {
            }
        } // CaptionString END.

        #endregion

        #region FullScreen

        public Boolean FullScreen
        {
            get
            {
                return _playerControllerM.FullScreen;
            }

            set
            {
                // The controller is updated and PropertyChanged is raised only when the value
                // actually changes.
                if (value == _playerControllerM.FullScreen) return;
                _playerControllerM.FullScreen = value;
                OnPropertyChanged("FullScreen");
            }
        }
        #endregion

        #region Property
        /// <summary>
        /// Set once by the constructor, which dereferences it at once, so a null argument fails
        /// there.
        /// </summary>
        private PlayerControllerModel _playerControllerM;
        #endregion

        #endregion

        #region Constructor
        public LocalPlayerInfoViewModel(PlayerControllerModel playerControllerModel)
        {
            _playerControllerM = playerControllerModel;
            // This subscription links the controller's value object to this instance until
            // OnDispose removes it.
            _playerControllerM.LocalPlayerValues.LocalPlayerPropertyChanged += OnLocalPlayerPropertyChanged;
        }
        #endregion

        #region Method

        protected override void OnDispose()
        {
            _playerControllerM.LocalPlayerValues.LocalPlayerPropertyChanged -= OnLocalPlayerPropertyChanged;
        }

        #region Event Method

        /// <summary>
        /// Re-raises the incoming property name unchanged.
        /// </summary>
        void OnLocalPlayerPropertyChanged(object sender, String propertyName)
        {
            OnPropertyChanged(propertyName);
        }
        #endregion
        #endregion

    } // LocalPlayerInfoViewModel END.
}
