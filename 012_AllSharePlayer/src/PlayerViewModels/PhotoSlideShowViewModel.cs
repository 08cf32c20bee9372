/*
 * Builds the view model behind the photo slideshow popup. The constructor subscribes to the shared
 * PhotoSlideM model, empties its photo and background-music lists, and feeds the selected player's
 * playlist back through the model's add methods. OnPlayItemAdded mirrors each item reported by
 * PlayItemAdded into PhotoList or MusicList as a MediaElementViewModel, while OnRefreshPlayList
 * replaces MusicList wholesale. OnDispose removes both subscriptions. The start command passes the
 * model's PhotoSlideList, not these view-model lists, to the selected player's slide manager.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Common.Util;
using AllShareCore.Models;


namespace AllSharePlayer.PlayerViewModels
{
    public class PhotoSlideShowViewModel : ViewModelBase
    {
        int _photoCount;

        ObservableCollection<MediaElementViewModel> _photoList = new ObservableCollection<MediaElementViewModel>();
        ObservableCollection<MediaElementViewModel> _musicList = new ObservableCollection<MediaElementViewModel>();
        public int PhotoCount
        {
            get { return _photoCount; }
            set {
                _photoCount = value;
                this.OnPropertyChanged("PhotoCount");
            }
        }
        public ObservableCollection<MediaElementViewModel> PhotoList
        {
            get { return _photoList; }
            set 
            {
                _photoList = value;
            }
        }
        public ObservableCollection<MediaElementViewModel> MusicList
        {
            get { return _musicList; }
            set
            {
                _musicList = value;
            }
        }
        public PhotoSlideShowViewModel()
        {
            // Subscribing before the lists are filled lets items added by the loop below reach
            // OnPlayItemAdded.
            AllShareCore.Models.PlayerMainModel.Instance.PhotoSlideM.PlayItemAdded += OnPlayItemAdded;
            AllShareCore.Models.PlayerMainModel.Instance.PhotoSlideM.OnRefreshPlayList += OnRefreshPlayList;
            // The popup collects the selected player's photos and music anew each time it opens.
            PlayerMainModel.Instance.PhotoSlideM.PhotoSlideList.Clear();
            PlayerMainModel.Instance.PhotoSlideM.BGMList.Clear();

            MediaElementListModel medias = AllShareCore.Models.PlayerMainModel.Instance.SelectedPlayer.PlayList;

            foreach (MediaElementModel me in medias)
            {
                // Audio is collected only when flagged as BGM, every image goes to the slideshow,
                // and other media types are skipped.
                if (me.MediaElementType == AllShare.Media.MediaType.AUDIO && me.IsBGM)
                    PlayerMainModel.Instance.PhotoSlideM.AddPlayItemToBGM(me);
                if (me.MediaElementType == AllShare.Media.MediaType.IMAGE)
                    PlayerMainModel.Instance.PhotoSlideM.AddPlayItemToPhotoSlide(me);
            }
            // PhotoCount is assigned only here, so later additions to PhotoList do not update it.
            PhotoCount = PhotoList.Count;
        }

        /// <summary>
        /// PhotoSlideM lives on the PlayerMainModel singleton, so unsubscribing is what stops it
        /// from calling into this view model after disposal.
        /// </summary>
        protected override void OnDispose()
        {
            AllShareCore.Models.PlayerMainModel.Instance.PhotoSlideM.PlayItemAdded -= OnPlayItemAdded;
            AllShareCore.Models.PlayerMainModel.Instance.PhotoSlideM.OnRefreshPlayList -= OnRefreshPlayList;
        }

        private void OnPlayItemAdded(object sender, MediaElementModel playItem)
        {
            MediaElementViewModel viewPlayItem = new MediaElementViewModel(playItem);
            if (playItem.MediaElementType == AllShare.Media.MediaType.AUDIO)
            {
                // Locks on the collection object itself; OnRefreshPlayList takes the same lock, so
                // an add and a refresh cannot interleave on MusicList.
                lock (MusicList)
                {
                    MusicList.Add(viewPlayItem);
                }
            }
            if (playItem.MediaElementType == AllShare.Media.MediaType.IMAGE)
            {
                lock (PhotoList)
                {
                    PhotoList.Add(viewPlayItem);
                }
            }
        }

        /// <summary>
        /// Disposes every old wrapper before clearing, then rebuilds MusicList in bgmList order;
        /// PhotoList is left untouched.
        /// </summary>
        private void OnRefreshPlayList(object sender, MediaElementListModel bgmList)
        {
            lock (MusicList)
            {
                // Dispose
                foreach (MediaElementViewModel mevm in MusicList)
                {
                    mevm.Dispose();
                }
                MusicList.Clear();
                foreach (MediaElementModel meModel in bgmList)
                {
                    MusicList.Add(new MediaElementViewModel(meModel));
                }
            }
        }

        #region COMMAND_PhotoSlideStart

        RelayCommand cmd_StartSlideShow;

        public ICommand CMD_StartSlideShow
        {
            // Created lazily on first read and cached; the command parameter is ignored.
            get { return cmd_StartSlideShow ?? (cmd_StartSlideShow = new RelayCommand( param => COMMAND_StartSlideShow() )); }
        }

        /// <summary>
        /// Starts the slideshow of the collected photos on the selected player.
        /// </summary>
        public void COMMAND_StartSlideShow()
        {
            PlayerElementModel player = PlayerMainModel.Instance.SelectedPlayer;
            player.PlayControlValues.PhotoSlideMgr.StartPhotoSlide(player.DeviceUDN, PlayerMainModel.Instance.PhotoSlideM.PhotoSlideList);
        }


        #endregion
    }
}
