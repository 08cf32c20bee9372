/*
 * Gives the view the thumbnail and media type of the parent controller's displayed item, and shows
 * that item in the local player on command. Property values are read live from the parent's
 * DisplayItem. The class only raises change notifications: when the selected player changes, when
 * that player's selected or current item changes, or when the slide-show flag changes. On each
 * player switch the item handlers move from the old player to the new one, and OnDispose detaches
 * every subscription.
 */
using System;
using AllShare;
using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;
using UI.ViewUtil;
using AllShareCore.Util;
using System.Windows.Media.Imaging;
using Common;
using AllShare.Media.Player;
using System.Windows;
using AllShare.Media;
using System.Windows.Threading;
using System.Windows.Input;

namespace AllSharePlayer.PlayerViewModels.Controller
{
    public class ItemThumbnailViewModel : ViewModelBase
    {
        private PlayControllerViewModel parentVM;
        private PlayerMainViewModel mainVM;
        private PlayerElementModel _selectedPlayerM;

        private bool isSlideShow;
        /// <summary>
        /// While a parent controller exists, which the constructor requires, the getter reads the
        /// parent panel's slide-show flag, and the value stored by the setter is not returned.
        /// </summary>
        public bool IsSlideShow
        {
            get
            {
                return (parentVM != null) ? parentVM.PlayControllerPanelVM.CurrentItemOnSlideShow : isSlideShow;
            }
            set
            {
                isSlideShow = value;
                OnPropertyChanged("IsSlideShow");
            }
        }

        public Boolean IsLocalPlayer
        {
            get
            {
                return (_selectedPlayerM == null) ? false : _selectedPlayerM.IsLocalPlayer;
            }
        }

        /// <summary>
        /// Both item properties read the parent's DisplayItem on each get, so raising their names
        /// is enough to refresh the view.
        /// </summary>
        public MediaType CurrentItemMediaType
        {
            get
            {
                return this.parentVM.DisplayItem.MediaElementType;
            }
        }

        public BitmapSource CurrentItemThumbnail
        {
            get
            {
                return this.parentVM.DisplayItem.Thumbnail;
            }
        }

        public ItemThumbnailViewModel(PlayControllerViewModel vm)
        {
            this.parentVM = vm;
            this.mainVM = vm.getMainViewModel();

            // These model events keep references to this view model until OnDispose removes them;
            // removing with a new delegate works because delegates with the same target and method
            // compare equal.
            mainVM.getModel().SelectedPlayerChangedInit += new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            mainVM.getModel().PhotoSlideM.PlayerMainPropertyChanged += new OnPropertyChanged(OnSlideShowPropertyChanged);
        }

        protected override void OnDispose()
        {
            mainVM.getModel().SelectedPlayerChangedInit -= new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            mainVM.getModel().PhotoSlideM.PlayerMainPropertyChanged -= new OnPropertyChanged(OnSlideShowPropertyChanged);
            // Item handlers exist only after a player has been selected, hence the null check.
            if (_selectedPlayerM != null)
            {
                _selectedPlayerM.PlayControlValues.SelectedItemChanged -= OnPlayListValueChanged;
                _selectedPlayerM.PlayControlValues.CurrentMediaChanged -= OnPlayListValueChanged;
            }
        }

        public void OnSlideShowPropertyChanged(Object sender, string propertyName)
        {
            // Only the model's OnSlideShow change matters; the value itself is re-read through
            // IsSlideShow.
            if (propertyName.Equals("OnSlideShow"))
            {
                OnPropertyChanged("IsSlideShow");
            }
        }

        /// <summary>
        /// Handlers move from the previous player to the new one, so only the selected player's
        /// item changes refresh this view; selectedPlayer is dereferenced and must not be null.
        /// </summary>
        private void OnSelectedPlayerChanged(Object sender, PlayerElementModel selectedPlayer)
        {
            if (_selectedPlayerM != null)
            {
                _selectedPlayerM.PlayControlValues.SelectedItemChanged -= OnPlayListValueChanged;
                _selectedPlayerM.PlayControlValues.CurrentMediaChanged -= OnPlayListValueChanged;
            }

            _selectedPlayerM = selectedPlayer;

            _selectedPlayerM.PlayControlValues.SelectedItemChanged += OnPlayListValueChanged;
            _selectedPlayerM.PlayControlValues.CurrentMediaChanged += OnPlayListValueChanged;

            OnPropertyChanged("IsLocalPlayer");
            OnPropertyChanged("IsSlideShow");
            OnPropertyChanged("CurrentItemMediaType");
            OnPropertyChanged("CurrentItemThumbnail");
        }

        /// <summary>
        /// Shared by SelectedItemChanged and CurrentMediaChanged; the event arguments are ignored
        /// because both properties re-read the parent's DisplayItem.
        /// </summary>
        private void OnPlayListValueChanged(Object sender, PlayListItemValueChangedEventArgs e)
        {
            OnPropertyChanged("CurrentItemMediaType");
            OnPropertyChanged("CurrentItemThumbnail");
        }

        #region ShowLocalPlayer
        private RelayCommand cmd_ShowLocalPlayer;
        public ICommand CMD_ShowLocalPlayer
        {
            // Created on first access and reused afterwards.
            get { return cmd_ShowLocalPlayer ?? (cmd_ShowLocalPlayer = new RelayCommand((param) => COMMAND_ShowLocalPlayer())); }
        }

        public void COMMAND_ShowLocalPlayer()
        {
            // A display item without a title is treated as nothing to show.
            if (parentVM.DisplayItem.Title == null)
            {
                return;
            }

            PlayerElementModel currentPlayer = PlayerMainModel.Instance.SelectedPlayer;
            if (currentPlayer == null)
            {
                return;
            }

            // Only the local player switches its page to the player page, using the item's media
            // type; the thumbnail hand-off below runs for any selected player.
            if (currentPlayer.IsLocalPlayer)
            {
                currentPlayer.PlayControlValues.SetPageMode(PAGETYPE.PLAYER, parentVM.DisplayItem.MediaElementType);
            }

            // Queued on the UI thread without waiting. For a video item the image layer is shown
            // and the video layer hidden, so the thumbnail is visible instead of the video
            // surface; then the item is passed to SetThumbnailInLocalPlayer.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
            {
                if (parentVM.DisplayItem.MediaElementType == MediaType.VIDEO)
                {
                    PlayerMainViewModel.Instance.LocalPlayerVM.ImageVisibility = Visibility.Visible;
                    PlayerMainViewModel.Instance.LocalPlayerVM.VideoVisibility = Visibility.Hidden;
                }
                currentPlayer.PlayControlValues.SetThumbnailInLocalPlayer(parentVM.DisplayItem);
            }));

        }

        #endregion ShowLocalPlayer

    }
}
