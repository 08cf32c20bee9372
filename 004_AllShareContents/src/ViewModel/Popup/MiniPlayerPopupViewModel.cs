using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using AllShare.Media.DirectShow.Controls;
using AllShare.Media.Player;
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareCore.Models;
using Common.Util;

namespace AllShareContents.ViewModel.Popup
{
    /// <summary>
    /// View model of the contents screen's preview player (the mini player popup) and of the local
    /// player window. It owns the local player controller that PlayerMainModel.MiniPlayerControllerM
    /// (and, out of mini player mode, the local player element) names, plays items of the list it
    /// was given and passes the controller's notices on.
    /// </summary>
    public class MiniPlayerPopupViewModel : ViewModelBase
    {
        private PlayerControllerModel _playerControllerM;
        private LocalPlayerInfoViewModel _localPlayerInfoVM;
        private List<MediaElementModel> contentsList = new List<MediaElementModel>();
        private Window playerWindow;
        private bool isPlaying;
        private bool isSliderDragStarted;
        private RelayCommand cmd_MiniPlayerPlayPause;
        private RelayCommand cmd_MiniPlayerPlayNext;
        private RelayCommand cmd_MiniPlayerPlayPrev;
        private RelayCommand cmd_LocalPlayer_Exit;

        public MiniPlayerPopupViewModel()
        {
            _playerControllerM = new PlayerControllerModel(true);
            _playerControllerM.IsMiniPlayer = true;
            PlayerMainModel.Instance.MiniPlayerControllerM = _playerControllerM;
            // Out of mini player mode this PC plays in this player, so this PC's renderer steps that
            // act on the local player (pause, seek, mute) reach the controller that plays.
            if (!RegistryManager.IsMiniPlayerMode && PlayerMainModel.Instance.LocalPlayerM != null)
                PlayerMainModel.Instance.LocalPlayerM.PlayControlValues = _playerControllerM;
            _playerControllerM.PropertyChanged += OnControllerPropertyChanged;
            _localPlayerInfoVM = new LocalPlayerInfoViewModel(_playerControllerM);
        }

        protected override void OnDispose()
        {
            _playerControllerM.PropertyChanged -= OnControllerPropertyChanged;
            _localPlayerInfoVM.Dispose();
            if (PlayState != PlayerState.STOPPED)
                _playerControllerM.Stop();
            if (PlayerMainModel.Instance.MiniPlayerControllerM == _playerControllerM)
                PlayerMainModel.Instance.MiniPlayerControllerM = null;
            _playerControllerM.Dispose();
        }

        #region Properties
        public PlayerControllerModel GetModel { get { return _playerControllerM; } }

        public LocalPlayerInfoViewModel LocalPlayerInfoVM { get { return _localPlayerInfoVM; } }

        public PlayerState PlayState { get { return _playerControllerM.PlayState; } }

        public MediaElementModel CurrentMedia { get { return _playerControllerM.CurrentMedia; } }

        public string OtherDeviceName { get { return _playerControllerM.OtherDeviceName; } }

        public DLNAMediaUriElement VideoPlayerView
        {
            get { return _playerControllerM.VideoPlayerView; }
            set { _playerControllerM.VideoPlayerView = value; }
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        /// <summary>
        /// While the user holds the time line's thumb, position notices from the player are not
        /// passed on, so the thumb is not pulled back.
        /// </summary>
        public bool IsSliderDragStarted
        {
            get { return isSliderDragStarted; }
            set { isSliderDragStarted = value; }
        }

        public double MediaPosition
        {
            get { return _playerControllerM.MediaPosition; }
            set { _playerControllerM.MediaPosition = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The window (mini player popup or local player window) shows this view model.
        /// </summary>
        public void SetPlayerWindow(Window window)
        {
            playerWindow = window;
            window.DataContext = this;
        }

        /// <summary>
        /// Takes the media items of the given list (the list's view models) as the play queue; null
        /// empties the queue.
        /// </summary>
        public void SetContentsList(IEnumerable items)
        {
            List<MediaElementModel> list = new List<MediaElementModel>();
            if (items != null)
            {
                foreach (object item in items)
                {
                    MediaElementViewModel mediaVM = item as MediaElementViewModel;
                    if (mediaVM != null && mediaVM.GetModel() != null)
                        list.Add(mediaVM.GetModel());
                }
            }
            contentsList = list;
        }

        /// <summary>
        /// Thread-pool entry: plays the given MediaElementViewModel (or MediaElementModel).
        /// </summary>
        public void PlayItProc(object state)
        {
            MediaElementModel media = state is MediaElementViewModel ? (state as MediaElementViewModel).GetModel() : state as MediaElementModel;
            if (media == null)
                return;
            _playerControllerM.PlayIt(media);
        }

        public void OnPlayerClosed(object sender, EventArgs e)
        {
            COMMAND_MiniPlayerStop();
        }

        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MediaPosition" && isSliderDragStarted)
                return;
            OnPropertyChanged(e.PropertyName);
        }

        private void PlayNeighbour(int step)
        {
            if (contentsList.Count == 0)
                return;
            int index = contentsList.IndexOf(CurrentMedia) + step;
            if (index < 0 || index >= contentsList.Count)
                return;
            ThreadPoolPlay(contentsList[index]);
        }

        private void ThreadPoolPlay(MediaElementModel media)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(PlayItProc, media);
        }
        #endregion

        #region Commands
        public void COMMAND_MiniPlayerStop()
        {
            _playerControllerM.Stop();
        }

        public ICommand CMD_MiniPlayerPlayPause
        {
            get { return cmd_MiniPlayerPlayPause ?? (cmd_MiniPlayerPlayPause = new RelayCommand(param => COMMAND_MiniPlayerPlayPause())); }
        }

        /// <summary>
        /// Pauses while playing; otherwise plays the current item again, or the first of the queue.
        /// </summary>
        public void COMMAND_MiniPlayerPlayPause()
        {
            if (PlayState == PlayerState.PLAYING)
            {
                _playerControllerM.Pause();
                return;
            }
            MediaElementModel media = CurrentMedia;
            if (media == null && contentsList.Count > 0)
                media = contentsList[0];
            if (media != null)
                _playerControllerM.Play(media);
        }

        public ICommand CMD_MiniPlayerPlayNext
        {
            get { return cmd_MiniPlayerPlayNext ?? (cmd_MiniPlayerPlayNext = new RelayCommand(param => COMMAND_MiniPlayerPlayNext())); }
        }

        public void COMMAND_MiniPlayerPlayNext()
        {
            PlayNeighbour(1);
        }

        public ICommand CMD_MiniPlayerPlayPrev
        {
            get { return cmd_MiniPlayerPlayPrev ?? (cmd_MiniPlayerPlayPrev = new RelayCommand(param => PlayNeighbour(-1))); }
        }

        /// <summary>
        /// Stops playback and closes the player window it was given.
        /// </summary>
        public ICommand CMD_LocalPlayer_Exit
        {
            get
            {
                return cmd_LocalPlayer_Exit ?? (cmd_LocalPlayer_Exit = new RelayCommand(param =>
                {
                    COMMAND_MiniPlayerStop();
                    if (playerWindow != null)
                        playerWindow.Close();
                }));
            }
        }
        #endregion
    }
}
