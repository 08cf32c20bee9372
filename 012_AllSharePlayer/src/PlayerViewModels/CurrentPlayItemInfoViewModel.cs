/*
 * Exposes binding properties for the media item the selected player is showing, such as its title,
 * file info, type, extra info and slide-show state. It listens to the main model's selected-player
 * event. For each selected player it subscribes to that player's loading, selected-item and
 * current-media events, moves those subscriptions when the player changes and removes them in
 * OnDispose. The item shown is held in the parent controller's DisplayItem, which is replaced by
 * an UNKNOWN-typed placeholder when there is no media. After each change the handlers re-raise
 * notifications for the derived properties and recompute ExistCurrentMedia.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AllShareCore.Models;
using Common.Util;
using AllShareCore.Models.Event;

namespace AllSharePlayer.PlayerViewModels
{
    /// <summary>
    /// Play Controller의, 현재 재생중인 아이템에 대한 정보를 가져옵니다.
    /// </summary>
    public class CurrentPlayItemInfoViewModel : ViewModelBase
    {
        #region Fields

        private PlayControllerViewModel parentVM;
        private PlayerMainViewModel mainVM;
        private PlayerElementModel _selectedPlayerM;
        /// <summary>
        /// Placeholder item for when nothing is playing. Its UNKNOWN type is what the handlers
        /// test to mean "no current media".
        /// </summary>
        private MediaElementModel _dummyItemM = new MediaElementModel();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public CurrentPlayItemInfoViewModel( PlayControllerViewModel vm )
        {
            parentVM = vm;
            mainVM = vm.getMainViewModel();
            mainVM.getModel().SelectedPlayerChangedInit += OnSelectedPlayerChanged;

            _dummyItemM.MediaElementType = AllShare.Media.MediaType.UNKNOWN;
            // Starting with the placeholder gives getters such as CurrentItemTitle an item to read
            // before any player is selected.
            parentVM.DisplayItem = _dummyItemM;
        }

        protected override void OnDispose()
        {
            // Detaches the same handlers that OnSelectedPlayerChanged attached, so the disposed
            // view model no longer receives calls from the model or from the last player.
            mainVM.getModel().SelectedPlayerChangedInit -= OnSelectedPlayerChanged;
            if( _selectedPlayerM != null )
            {
                _selectedPlayerM.PlayControlValues.OnMediaLoading -= OnLoadingStateChanged;
                _selectedPlayerM.PlayControlValues.SelectedItemChanged -= OnPlayListValueChanged;
                _selectedPlayerM.PlayControlValues.CurrentMediaChanged -= OnPlayListValueChanged;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// A plain auto-property, so setting it raises no change notification.
        /// </summary>
        public bool IsAvailablePlayer { get; set; }

        public string Message
        {
            get
            {
                if( _selectedPlayerM == null )
                {
                    return "";
                }

                // This text changes through the player's loading events, which
                // OnLoadingStateChanged forwards as a Message notification.
                return _selectedPlayerM.PlayControlValues.Message;
            }
        }

        public string CurrentItemTitle
        {
            get { return parentVM.DisplayItem.Title; }
        }

        public bool IsPrevEnabled
        {
            get
            {
                if( _selectedPlayerM == null )
                {
                    return false;
                }

                return _selectedPlayerM.IsPrevEnabled();
            }
        }

        public bool IsNextEnabled
        {
            get
            {
                if( _selectedPlayerM == null )
                {
                    return false;
                }

                return _selectedPlayerM.IsNextEnabled();
            }
        }


        /// <summary>
        /// Play중인 파일 명에 대한 INFO
        /// </summary>
        public string CurrentItemPlayingFileInfo
        {
            get
            {
                if( parentVM.DisplayItem != null && _selectedPlayerM != null )
                {
                    String PlayFileInfo;
                    // Outside DMR mode a one-based position is appended: with PlayIndex 2 and a
                    // PlayList of 10 items the result is "Title [3/10]".
                    if( _selectedPlayerM.PlayControlValues.IsDMRMode != true )
                    {
                        PlayFileInfo =
                            parentVM.DisplayItem.Title + " [" + ( _selectedPlayerM.PlayIndex + 1 ) + @"/" + _selectedPlayerM.PlayList.Count + "]";
                    }
                    else
                    {
                        PlayFileInfo = parentVM.DisplayItem.Title;
                    }
                    return PlayFileInfo;
                }
                else
                {
                    // With no selected player, only the title is returned.
                    return parentVM.DisplayItem.Title;
                }
            }
        }

        /// <summary>
        /// File 명
        /// </summary>
        public string CurrentItemFileName
        {
            get { return parentVM.DisplayItem.ContentUri; }
        }

        public AllShare.Media.MediaType CurrentItemMediaType
        {
            get { return parentVM.DisplayItem.MediaElementType; }
        }




        public bool CurrentItemOnSlideShow
        {
            get
            {
                return _selectedPlayerM != null ?
                     _selectedPlayerM.PlayControlValues.PhotoSlideMgr.OnSlideShow
                : false;
            }
        }

        /// <summary>
        /// Item info
        /// </summary>
        public string CurrentItemInfo
        {
            get
            {
                // Audio shows the artist. Image and video show the resolution. Any other type,
                // including the UNKNOWN placeholder, shows an empty string.
                switch( parentVM.DisplayItem.MediaElementType )
                {
                    case AllShare.Media.MediaType.AUDIO:
                        return parentVM.DisplayItem.Artist;

                    case AllShare.Media.MediaType.IMAGE:
                        return parentVM.DisplayItem.Resolution;
                     
                    case AllShare.Media.MediaType.VIDEO:
                        return parentVM.DisplayItem.Resolution;

                    default:
                        return "";
                }
            }
        }
        #endregion



        private bool existCurrentMedia;

        public bool ExistCurrentMedia
        {
            get
            {
                return this.existCurrentMedia;
            }
            set
            {
                // Returning when the value is unchanged keeps the handlers, which set this after
                // every event, from raising repeated notifications.
                if( this.existCurrentMedia == value )
                {
                    return;
                }

                this.existCurrentMedia = value;
                OnPropertyChanged( "ExistCurrentMedia" );
            }
        }




        #region -- Event handling --
        private void OnSelectedPlayerChanged( object sender, PlayerElementModel selectedPlayer )
        {
            // Detaching from the previous player first keeps its events from updating this view
            // once another player is selected. It also stops handlers from being attached twice
            // when the same player is selected again.
            if( _selectedPlayerM != null )
            {
                _selectedPlayerM.PlayControlValues.OnMediaLoading -= OnLoadingStateChanged;
                _selectedPlayerM.PlayControlValues.SelectedItemChanged -= OnPlayListValueChanged;
                _selectedPlayerM.PlayControlValues.CurrentMediaChanged -= OnPlayListValueChanged;
            }

            _selectedPlayerM = selectedPlayer;

            if( _selectedPlayerM == null )
            {
                // With no player, the method returns before touching DisplayItem or raising any
                // notification, so the last displayed values stay as they were.
                return;
            }

            _selectedPlayerM.PlayControlValues.OnMediaLoading += OnLoadingStateChanged;
            _selectedPlayerM.PlayControlValues.SelectedItemChanged += OnPlayListValueChanged;
            _selectedPlayerM.PlayControlValues.CurrentMediaChanged += OnPlayListValueChanged;

            
            if( _selectedPlayerM.PlayControlValues.SelectedMedia != null)
            {
                // When the new player already has a selected media item, that player is asked to
                // display it. Otherwise the placeholder is shown.
                _selectedPlayerM.PlayControlValues.DisplayLastSelectedMedia();
            }
            else
            {
                parentVM.DisplayItem = this._dummyItemM;
            }

            // All of these properties are computed from the player or from DisplayItem rather than
            // stored, so the binding only re-reads them when notified here.
            OnPropertyChanged( "Message" );
            OnPropertyChanged( "CurrentItemOnSlideShow" );
            OnPropertyChanged( "CurrentItemTitle" );
            OnPropertyChanged( "CurrentItemMediaType" );
            OnPropertyChanged( "CurrentItemInfo" );
            OnPropertyChanged( "CurrentItemFileName" );
            OnPropertyChanged( "CurrentItemPlayingFileInfo" );

            // Any type other than the placeholder's UNKNOWN means real media is being shown.
            if( parentVM.DisplayItem.MediaElementType != AllShare.Media.MediaType.UNKNOWN )
            {
                ExistCurrentMedia = true;
                return;
            }

            ExistCurrentMedia = false;
        }

        void OnLoadingStateChanged( object sender, string propertyName )
        {
            // Only the "Message" name is forwarded; every other property name from the loading
            // event is ignored.
            if( propertyName.Equals( "Message" ))
            {
                OnPropertyChanged( propertyName );
            }
        }

        /// <summary>
        /// This one handler serves both SelectedItemChanged and CurrentMediaChanged. Message is not
        /// re-raised here, because it changes only through the loading event or a player change.
        /// </summary>
        private void OnPlayListValueChanged( object sender, PlayListItemValueChangedEventArgs e )
        {
            MediaElementModel item = e.changedMediaElement;

            if( item == null )
            {
                // A null changed element falls back to the placeholder, so DisplayItem is not set
                // to null by this handler and the getters reading it keep working.
                parentVM.DisplayItem = this._dummyItemM;
            }
            else
            {
                parentVM.DisplayItem = item;
            }

            OnPropertyChanged( "CurrentItemOnSlideShow" );
            OnPropertyChanged( "CurrentItemTitle" );
            OnPropertyChanged( "CurrentItemMediaType" );
            OnPropertyChanged( "CurrentItemInfo" );
            OnPropertyChanged( "CurrentItemFileName" );
            OnPropertyChanged( "CurrentItemPlayingFileInfo" );

            // Media presence is judged by type alone, so an item whose type is UNKNOWN also counts
            // as no media.
            if( parentVM.DisplayItem.MediaElementType != AllShare.Media.MediaType.UNKNOWN )
            {
                ExistCurrentMedia = true;
                return;
            }

            ExistCurrentMedia = false;
        }
        #endregion

    }
}
