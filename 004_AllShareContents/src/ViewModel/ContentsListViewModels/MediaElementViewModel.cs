/*
 * Wraps one MediaElementModel for a contents list, exposing its fields to bindings and turning
 * dates into text. When the model has been released, each getter returns an empty, zero, false or
 * null default instead. The constructor subscribes to the model's PropertyChanged and
 * PlayerPropertyChanged events and forwards each property name through OnPropertyChanged, so bound
 * views refresh when the model changes. OnDispose removes both subscriptions and drops the model
 * reference. The two sort keys live here, not in the model, and raise their own notifications.
 * LocalFolderPath and DeviceThumbnail also consult the ContentsMainModel singleton.
 */
using System;
using AllShare;
using AllShareCore.Models;
using AllShareCore.Util;
using System.Windows;
using AllShare.Media.Player;
using System.Windows.Media.Imaging;
using AllShare.Media;
using AllShareCore.Models.Event;


namespace AllShareContents.ViewModel.ContentsListViewModels
{
    public class MediaElementViewModel : ObjectElementViewModel
    {
        /// <summary>
        /// Set by the constructor and cleared to null by OnDispose, which is why nearly every
        /// getter below checks for null before reading the model.
        /// </summary>
        private MediaElementModel _playItemM;
         
        /// <summary>
        /// Backing fields for MediaTypeSortIndex and SortIndex. They are public, so writing them
        /// directly skips the change notification that the properties raise.
        /// </summary>
        public int mediaTypeSortIndex = 0;
        public int sortIndex = 0;

       
        /// <summary>
        /// Returns the wrapped model, or null once OnDispose has run.
        /// </summary>
        public override MediaElementModel GetModel()
        {
            return _playItemM;
        }

        

            #region IDataViewModel 멤버

        public override string LocalFolderPath
        {
            get
            {
                // A local path is resolved only while the current list is the PC share-folder
                // list: the model's parent object ID is mapped to a path by the service helper. In
                // every other list, or after release, the result is an empty string.
                if (ContentsMainModel.Instance.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                {
                    if (_playItemM != null)
                    {
                        return MyDMSServiceHelper.Instance.GetLocalPathByObjectID(_playItemM.ObjectParentId);
                    }
                }
                return string.Empty;
            }
        }

        public override bool IsParentFolder
        {
            get
            {
                // Always false, since a media element is never the parent-folder entry of a list.
                return false;
            }
        }

        public int PlayItemID
        {
            get
            {
                // After release the ID reads as 0, so callers cannot tell a released item from one
                // whose model ID is 0.
                if (_playItemM == null)
                {
                    return 0;
                }
                else
                {
                    return _playItemM.PlayItemID;
                }
            }
        }


        public int MediaTypeSortIndex
        {
            get { return mediaTypeSortIndex; }
            set 
            {
                // Returning early on an equal value keeps bindings from being notified when
                // nothing changed.
                if(mediaTypeSortIndex == value)
                    return;

                mediaTypeSortIndex = value;
                OnPropertyChanged("MediaTypeSortIndex");
            }
        }
        public int SortIndex
        {
            get { return sortIndex; }
            set
            {
                if (sortIndex == value)
                    return;

                sortIndex = value;
                OnPropertyChanged("SortIndex");
            }
        }


        public override MediaType MediaElementType
        {
            get 
            {
                if (_playItemM == null)
                    return MediaType.UNKNOWN;

                return _playItemM.MediaElementType;
            }
        }

        public override string DeviceUDN
        {
            get 
            {
                if (_playItemM == null)
                    return string.Empty;

                return _playItemM.DeviceUDN;
            }
        }

        public override string Title
        {
            get 
            {
                if (_playItemM == null)
                    return string.Empty;

                return _playItemM.Title;
            }
        }

        public override MediaObjectType ObjectType
        {
            // A constant, so it stays MEDIA even after the model is released.
            get { return MediaObjectType.MEDIA; }
        }

        public override string ObjectID
        {
            get
            {
                if (_playItemM == null)
                    return string.Empty;

                return _playItemM.ObjectID;
            }
        }

        public override long Duration
        {
            get {
                if (_playItemM == null)
                    return 0;

                return _playItemM.Duration; 
            }
        }

        public override string FileLocation
        {
            get {
                if (_playItemM == null)
                    return string.Empty;

                return _playItemM.FileLocation; 
            }
        }

        public override string Year
        {
            get 
            {
                // DateTime.MinValue is treated as "no date" and gives an empty string. Year, Month
                // and Day format the same date as "yyyy", "yyyy-MM" and "yyyy-MM-dd", so each
                // result is a prefix of the next.
                if (_playItemM == null || _playItemM.CreatedDate == DateTime.MinValue)
                    return string.Empty;

                return _playItemM.CreatedDate.ToString("yyyy");
            }
        }

        public override string Month
        {
            get
            {
                if (_playItemM == null || _playItemM.CreatedDate == DateTime.MinValue)
                    return string.Empty;

                return _playItemM.CreatedDate.ToString("yyyy-MM");
            }
        }

        public override string Day
        {
            get
            {
                if (_playItemM == null || _playItemM.CreatedDate == DateTime.MinValue)
                    return string.Empty;

                return _playItemM.CreatedDate.ToString("yyyy-MM-dd");
            }
        }

        public override string Album
        {
            get
            {
                if (_playItemM == null)
                    return string.Empty;

                return _playItemM.Album;
            }
        }

        public override string Artist
        {
            get
            {
                if (_playItemM == null)
                    return string.Empty;

                return _playItemM.Artist;
            }
        }

        public override string Genre
        {
            get
            {
                if (_playItemM == null)
                    return string.Empty;

                return _playItemM.Genre;
            }
        }

        public override string CreatedDate
        {
            get 
            {
                // Gives the same text as Day, with the same empty result for a missing date.
                if (_playItemM == null || _playItemM.CreatedDate == DateTime.MinValue)
                    return string.Empty;

                return _playItemM.CreatedDate.ToString("yyyy-MM-dd");
            }
        }

        public string DurationString
        {
            get
            {
                // A zero duration counts as unknown and yields an empty string instead of the
                // model's formatted text.
                if (_playItemM == null || _playItemM.Duration == 0)
                    return string.Empty;

                return _playItemM.DurationString;
            }
        }

        
        public override long FileSize
        {
            get 
            {
                if (_playItemM == null)
                    return 0L;

                return _playItemM.FileSize;
            }
        }

        public string ContentUri
        {
            get 
            {
                if (_playItemM == null)
                    return string.Empty;

                return _playItemM.ContentUri;
            }
        }

        public string ThumbnailUri
        {
            get 
            {
                if (_playItemM == null)
                    return string.Empty;

                return _playItemM.ThumbnailUri;
            }
        }

        public BitmapSource Thumbnail
        {
            get 
            {
                if (_playItemM == null)
                    return null;

                return _playItemM.Thumbnail;
            }
        }

        public BitmapSource DeviceThumbnail
        {
            get
            {
                if (_playItemM != null)
                {
                    // The device icon comes from the DMS element that the singleton finds by the
                    // model's DeviceUDN. The result is null when the model is released or no
                    // element matches.
                    DMSElementModel dms = ContentsMainModel.Instance.GetDMSElementByUDN(_playItemM.DeviceUDN);
                    if (dms != null)
                    {
                        return dms.DeviceIcon;
                    }
                }

                return null;
            }
        }

        public int Rating
        {
            get {
                if (_playItemM == null)
                    return 0;

                return _playItemM.Preference; 
            }
            set 
            {
                // An unchanged value skips the database write.
                if (value == _playItemM.Preference)
                    return;

                // The setter raises no notification itself. Bindings refresh only if the model
                // reports the change through PropertyChanged, which the constructor forwards.
                _playItemM.SetPreferenceToDB(value);
            }
        }
     
        public string LastPlayedDate
        {
            get
            {
                // Unlike Year, Month and Day, these date getters return null rather than an empty
                // string for a missing date. Found dates use the "yyyy-MM-dd" format.
                if (_playItemM == null || _playItemM.LastPlayedDate == DateTime.MinValue)
                    return null;

                return _playItemM.LastPlayedDate.ToString("yyyy-MM-dd");
            }
        }

        public string RecordedDate
        {
            get
            {
                if (_playItemM == null || _playItemM.RecordedDate == DateTime.MinValue)
                    return null;

                return _playItemM.RecordedDate.ToString("yyyy-MM-dd");
            }
        }

        public string ModifiedDate
        {
            get
            {
                if (_playItemM == null || _playItemM.ModifiedDate == DateTime.MinValue)
                    return null;

                return _playItemM.ModifiedDate.ToString("yyyy-MM-dd");
            }
        }

        public int PlayCount
        {
            get
            {
                if (_playItemM == null)
                    return 0;

                return _playItemM.PlayCount;
            }
        }

        public string Codec
        {
            get
            {
                if (_playItemM == null)
                    return null;

                // Codec exposes the model's VideoCodec value.
                return _playItemM.VideoCodec;
            }
        }

        public string Resolution
        {
            get
            {
                if (_playItemM == null)
                    return null;

                return _playItemM.Resolution;
            }
        }

        public int ResolutionValue
        {
            get
            {
                if (_playItemM == null)
                    return 0;

                return _playItemM.ResolutionValue;
            }
        }

        public string Format
        {
            get
            {
                if (_playItemM == null)
                    return null;

                return _playItemM.Format;
            }
        }

        public int BitRate
        {
            get
            {
                if (_playItemM == null)
                    return 0;

                return _playItemM.BitRate;
            }
        }

        public bool IsVertical
        {
            get
            {
                if (_playItemM == null)
                    return false;

                return _playItemM.IsVertical;
            }
        }

        public bool IsConnected
        {
            get
            {
                if (_playItemM == null)
                    return false;

                return _playItemM.IsConnected;
            }
        }

        public bool IsPlayable
        {
            get
            {
                if (_playItemM == null)
                    return false;

                return _playItemM.IsPlayable;
            }
        }

        public bool IsSharedMedia
        {
            get
            {
                if (_playItemM == null)
                    return false;

                return _playItemM.IsSharedMedia;
            }
        }

       
        public bool CanPlay
        {
            get
            {
                if (_playItemM == null)
                    return false;

                return _playItemM.CanPlay;
            }
        }

        public bool IsEditable
        {
            get
            {
                if (_playItemM == null)
                    return false;

                return _playItemM.IsEditable;
            }
        }

        public override PlayerState PlayState
        {
            get
            {
                // A released model reports STOPPED, so it never looks as if it is playing.
                if (_playItemM == null)
                    return PlayerState.STOPPED;

                return _playItemM.PlayState;
            }
        }

              
        #endregion


        /// <summary>
        /// The model must not be null, because both event subscriptions dereference it right away.
        /// Both events go to the same two-argument handler, which forwards the name.
        /// </summary>
        public MediaElementViewModel(MediaElementModel _playItemM)
        {
            this._playItemM = _playItemM;

            _playItemM.PropertyChanged += new OnPropertyChanged(OnPropertyChanged);
            _playItemM.PlayerPropertyChanged += new OnPlayerPropertyChanged(OnPropertyChanged);
        }

        protected override void OnDispose()
        {
            // Removing with new delegate instances works because delegate equality compares the
            // target and the method. Unsubscribing also stops the model's event lists from holding
            // this view model.
            _playItemM.PropertyChanged -= new OnPropertyChanged(OnPropertyChanged);
            _playItemM.PlayerPropertyChanged -= new OnPlayerPropertyChanged(OnPropertyChanged);
            // After this, every getter falls back to its default. The Rating setter and a second
            // OnDispose would dereference the null reference.
            _playItemM = null;
        }

        #region public EventHandler 멤버
        /// <summary>
        /// The sender is ignored and the name is passed through unchanged. Bindings therefore
        /// refresh only where a model property name equals a property name of this class.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #endregion

    }
}
