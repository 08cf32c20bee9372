/*
 * Supplies the view with the title, type, details and playlist position of the item the parent
 * controller displays, plus whether any media is present. The item lives in the parent's
 * DisplayItem, and this class is the one that sets it. When the selected player changes, the
 * handlers move from the old player's PlayControlValues to the new one's. Later item changes then
 * arrive through SelectedItemChanged and CurrentMediaChanged. Each of those paths updates
 * DisplayItem, raises the derived property names and recomputes ExistCurrentMedia. An empty item
 * with MediaType.Undefined takes DisplayItem's place whenever nothing real is shown.
 */
using System;
using System.Windows;
using System.Windows.Interop;


using Common.Util;

using AllShare.Media;
using AllShare.Media.Player;

using AllShareCore.Models;
using AllShareCore.Models.Event;

namespace AllSharePlayer.PlayerViewModels
{
    public class CurrentPlayItemInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Read live from the global photo-slide model, not from the selected player.
        /// </summary>
        public bool CurrentItemOnSlideShow { get { return PlayerMainModel.Instance.PhotoSlideM.OnSlideShow; } }

        private PlayerElementModel _selectedPlayerM;
        /// <summary>
        /// DisplayItem points at this empty item whenever there is no real media. Getters can then
        /// read Title or MediaElementType without a null check, and its Undefined type makes
        /// ExistCurrentMedia false.
        /// </summary>
        private MediaElementModel _dummyItemM = new MediaElementModel();

        private PlayControllerViewModel parentVM;
        private PlayerMainViewModel mainVM;

        public string Message { get {
            // Returns an empty string until a player has been selected.
            return _selectedPlayerM == null ? "" : _selectedPlayerM.PlayControlValues.Message;
        } }


        public string CurrentItemTitle
        {
            get
            {
                // Safe to read from construction on, because the constructor assigns DisplayItem
                // before any binding can ask.
                return parentVM.DisplayItem.Title;
            }
        }		
        public bool IsPrevEnabled
        {
            get
            {
                // Without a selected player, previous and next are reported as disabled.
                return _selectedPlayerM == null ? false : _selectedPlayerM.IsPrevEnabled();
            }
        }
		public bool IsNextEnabled
        {
            get
            {
                return _selectedPlayerM == null ? false : _selectedPlayerM.IsNextEnabled();
            }
        }
        public string CurrentItemPlayingFileInfo
        {
            get
            {
                MediaElementModel selectedItemM = parentVM.DisplayItem;

                if (selectedItemM == null || _selectedPlayerM == null)
                {
                    return parentVM.DisplayItem.Title;
                }

                string playingInfo;
                // In DMR mode only the title is shown. Otherwise the zero-based PlayIndex is shown
                // one-based against the playlist size: title "Song", PlayIndex 2 and 5 items give
                // "Song [3/5]".
                if (_selectedPlayerM.PlayControlValues.IsDMRMode)
                {
                    playingInfo = parentVM.DisplayItem.Title;
                }
                else
                {
                    playingInfo = 
                        parentVM.DisplayItem.Title + " [" + (_selectedPlayerM.PlayIndex + 1) + "/" + _selectedPlayerM.PlayList.Count + "]";
                }
                
                return playingInfo;
            }
        }
        public string CurrentItemFileName
        {
            get
            {
                return parentVM.DisplayItem.ContentUri;
            }
        }
        public MediaType CurrentItemMediaType
        {
            get
            {
                return parentVM.DisplayItem.MediaElementType;
            }
        }
        public string CurrentItemInfo
        {
            get
            {
                // Picks the secondary line by media type: artist for music, resolution for
                // pictures and video. Any other type, including the Undefined empty item, gives an
                // empty string.
                switch (
                    parentVM.DisplayItem.MediaElementType)
                {
                    case MediaType.Music:
                        return parentVM.DisplayItem.Artist;
                    case MediaType.Picture:
                        return parentVM.DisplayItem.Resolution;
                    case MediaType.Video:
                        return parentVM.DisplayItem.Resolution;
                    default:
                        return "";
                }
            }
        }
        

        /// <summary>
        /// Backing value for ExistCurrentMedia. The getter also checks IsAvailablePlayer, so the
        /// property reads false while no player is available, whatever this field holds.
        /// </summary>
        public bool existCurrentMedia = false;
        public bool ExistCurrentMedia
        {
            get
            {
                if (IsAvailablePlayer == false)
                    return false;

                return existCurrentMedia;
            }
            set
            {
                // Notification is raised only on an actual change. IsAvailablePlayer, an
                // auto-property, raises none.
                if (existCurrentMedia == value)
                {
                    return;
                }
                existCurrentMedia = value;
                OnPropertyChanged("ExistCurrentMedia");
            }
        }
        public bool IsAvailablePlayer { get; set; }

        public CurrentPlayItemInfoViewModel(PlayControllerViewModel vm)
            : base()
        {
            parentVM = vm;
            mainVM = vm.getMainViewModel();

            mainVM.getModel().SelectedPlayerChangedInit += new OnSelectedPlayerChanged(OnSelectedPlayerChanged);

            // The empty item's type is set to Undefined before it is shown, so ExistCurrentMedia
            // logic treats it as no media.
            this._dummyItemM.MediaElementType = MediaType.Undefined;
            parentVM.DisplayItem = _dummyItemM;
        }

        protected override void OnDispose()
        {
            mainVM.getModel().SelectedPlayerChangedInit -= new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
        }

        private void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            // 있던 것들을 지워준다. Interface같은 곳.
            if (null != _selectedPlayerM)
            {
                // Handlers are removed from the old player's PlayControlValues so its loading and
                // item events stop updating this view model.
                _selectedPlayerM.PlayControlValues.OnMediaLoading -= new OnPropertyChanged(OnLoadingStateChanged);

                _selectedPlayerM.PlayControlValues.SelectedItemChanged -= new EventHandler<PlayListItemValueChangedEventArgs>(OnPlayListValueChanged);
                _selectedPlayerM.PlayControlValues.CurrentMediaChanged -= new EventHandler<PlayListItemValueChangedEventArgs>(OnPlayListValueChanged);
            }
            // 이제는 값을 바꾸어 준다.
            _selectedPlayerM = selectedPlayer;

            // A null selection leaves _selectedPlayerM null. Message, IsPrevEnabled and
            // IsNextEnabled then fall back to empty or false, while DisplayItem keeps whatever it
            // last held.
            if (null == _selectedPlayerM)
            {
                return;
            }
			
			// 그리고 다시 적용시키는거다.
			_selectedPlayerM.PlayControlValues.OnMediaLoading += new OnPropertyChanged(OnLoadingStateChanged);

            _selectedPlayerM.PlayControlValues.SelectedItemChanged += new EventHandler<PlayListItemValueChangedEventArgs>(OnPlayListValueChanged);
            _selectedPlayerM.PlayControlValues.CurrentMediaChanged += new EventHandler<PlayListItemValueChangedEventArgs>(OnPlayListValueChanged);

            // With no media selected on the new player, DisplayItem is reset to the empty item so
            // the previous player's item is not left on screen.
            if (_selectedPlayerM.PlayControlValues.SelectedMedia != null)
            {
                _selectedPlayerM.PlayControlValues.DisplayLastSelectedMedia();
            }
            else
            {
                parentVM.DisplayItem = _dummyItemM;
            }

            // update virableField
            OnPropertyChanged("Message");
            OnPropertyChanged("CurrentItemOnSlideShow");
            OnPropertyChanged("CurrentItemTitle");
            OnPropertyChanged("CurrentItemMediaType");
            OnPropertyChanged("CurrentItemInfo");
            OnPropertyChanged("CurrentItemFileName");
            OnPropertyChanged("CurrentItemPlayingFileInfo");

            // Media counts as present exactly when the displayed item has a defined type; the
            // empty item gives false.
            if (parentVM.DisplayItem.MediaElementType != MediaType.Undefined)
            {
                ExistCurrentMedia = true;
            }
            else
            {
                ExistCurrentMedia = false;
            }
        }
        
		private void OnLoadingStateChanged(object sender, string propertyName)
		{
			// Of the loading notifications, only "Message" is re-raised; any other name is
			// dropped.
			if( propertyName.Equals("Message") )
			{
				OnPropertyChanged(propertyName);
			}
		}

        private void OnPlayListValueChanged(object sender, PlayListItemValueChangedEventArgs e)
        {
            // Both SelectedItemChanged and CurrentMediaChanged end here. A null changed element
            // means no item, so the empty item is shown.
            MediaElementModel item = e.changedMediaElement;
            if (null == item)
            {
                parentVM.DisplayItem = _dummyItemM;
            }
            else
            {
                parentVM.DisplayItem = item;
            }

            OnPropertyChanged("CurrentItemOnSlideShow");
            OnPropertyChanged("CurrentItemTitle");
            OnPropertyChanged("CurrentItemMediaType");
            OnPropertyChanged("CurrentItemInfo");
            OnPropertyChanged("CurrentItemFileName");
            OnPropertyChanged("CurrentItemPlayingFileInfo");

            if (parentVM.DisplayItem.MediaElementType != MediaType.Undefined)
            {
                ExistCurrentMedia = true;
            }
            else
            {
                ExistCurrentMedia = false;
            }            
        }		
    }
}
