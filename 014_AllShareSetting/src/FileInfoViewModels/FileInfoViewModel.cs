/*
 * Wraps one media item model for a file-information view and exposes its metadata as binding
 * properties for video, music, photo and shared fields. The constructor takes the first entry of
 * the selected items, or an empty model when none are selected, and every property reads from that
 * one model. The date properties turn the DateTime.MinValue sentinel into null and format set
 * dates as text. Only Rating writes back to the model. The play-count command resets the count
 * through the model and then raises a change so the bound PlayCount is read again.
 */
using System;
using System.Windows.Input;
using Common.Util;
using System.Windows.Media.Imaging;
using System.IO;
using AllShareCore.Util;
using AllShareCore.Models;
using System.Collections;
using AllShare.Media;

namespace AllShareSetting.FileInfoViewModels
{
    public class FileInfoViewModel : ViewModelBase
    {
        #region Not Binding Fields

        /// <summary>
        /// The single model behind every property; it is assigned once in the constructor and not
        /// replaced afterwards.
        /// </summary>
        MediaElementModel playItemM;
        
        /// <summary>
        /// Created on the first read of CMD_InitPlayCount and reused after that.
        /// </summary>
        RelayCommand cmd_InitPlayCount = null;

        /// <summary>
        /// True when the item's device UDN equals the UDN reported by the local media server
        /// helper.
        /// </summary>
        public bool IsMyComputerFile
        {
            get
            {
                if (playItemM.DeviceUDN.Equals(MyDMSServiceHelper.Instance.GetUDN()))
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Binding Fields
        public string FileName
        {
            get { return playItemM.Title; }
        }

        /// <summary>
        /// Returns the same Title value as FileName.
        /// </summary>
        public string Title
        {
            get { return playItemM.Title; }
        }

        public MediaType MediaType
        {
            get { return playItemM.MediaElementType; }
        }

        public string DurationString
        {
            get { return playItemM.DurationString; }
        }

        public string FileLocation
        {
            get { return playItemM.FileLocation; }
        }

        public string Format
        {
            get { return playItemM.Format; }
        }

        /// <summary>
        /// The raw FileSize number is formatted for display by FileSizeConverter.DoubleToString.
        /// </summary>
        public string FileSize
        {
            get { return FileSizeConverter.DoubleToString(playItemM.FileSize); }
        }

        public int Rating
        {
            get { return playItemM.Preference; }
            // Stores the value in the model's Preference field and raises Rating so bindings
            // refresh; no range check is made on the value.
            set
            {
                playItemM.Preference = value;
                OnPropertyChanged("Rating");
            }
        }

        public string FileDetailLocation
        {
            // Maps the item's content URI to a local file path through the media server helper.
            get { return MyDMSServiceHelper.Instance.GetLocalFilePath(playItemM.ContentUri); }
        }
        #endregion

        #region UI

        public BitmapSource Thumbnail
        {
            get { return playItemM.Thumbnail; }
        }


        #region UI - 영상

        /// <summary>
        /// yyyy-MM-dd h:mm tt 형식으로 변환
        /// </summary>
        public string LastPlayedDate
        {
            get 
            {
                // DateTime.MinValue marks a date that was never set, so the view gets null instead
                // of a year-0001 date. The format gives a 12-hour hour without a leading zero and
                // an AM/PM designator taken from the current culture.
                if (playItemM.LastPlayedDate == DateTime.MinValue)
                {
                    return null;
                }
                return playItemM.LastPlayedDate.ToString("yyyy-MM-dd h:mm tt"); 
            }
        }

        public string RecordedDate
        {
            get
            {
                // A null model and a MinValue date both yield null; a set date is shown as
                // year-month-day with no time part.
                if (playItemM == null || playItemM.RecordedDate == DateTime.MinValue)
                {
                    return null;
                }
                return playItemM.RecordedDate.ToString("yyyy-MM-dd");
            }
        }

        public string CreatedDate
        {
            get
            {
                if (playItemM == null || playItemM.CreatedDate == DateTime.MinValue)
                {
                    return null;
                }
                return playItemM.CreatedDate.ToString("yyyy-MM-dd");
            }
        }

        public string ModifiedDate
        {
            get
            {
                if (playItemM == null || playItemM.ModifiedDate == DateTime.MinValue)
                {
                    return null;
                }
                return playItemM.ModifiedDate.ToString("yyyy-MM-dd");
            }
        }

        public string Year
        {
            get
            {
                // Year is derived from CreatedDate, not RecordedDate, and keeps only its
                // four-digit year.
                if (playItemM == null || playItemM.CreatedDate == DateTime.MinValue)
                {
                    return null;
                }

                return playItemM.CreatedDate.ToString("yyyy");
            }
        }

        public int PlayCount
        {
            get { return playItemM.PlayCount; }
        }
        #endregion

        #region UI - 음악
        public string Album
        {
            get { return playItemM.Album; }
        }

        public string Artist
        {
            get { return playItemM.Artist; }
        }

        public string Genre
        {
            get { return playItemM.Genre; }
        }

        public string AlbumArtist
        {
            get { return playItemM.AlbumArtist; }
        }

        public string Composer
        {
            get { return playItemM.Composer; }
        }

        public int TrackNumber
        {
            get { return playItemM.TrackNumber; }
        }

        #endregion

        #region UI - 공통

        
        public string Codec
        {
            // Codec exposes the video codec; the audio codec is the separate AudioCodec property.
            get { return playItemM.VideoCodec; }
        }

        public string AudioCodec
        {
            get { return playItemM.AudioCodec; }
        }

        public string Resolution
        {
            get { return playItemM.Resolution; }
        }

        public int BitRate
        {
            get { return playItemM.BitRate; }
        }
 
        #endregion

        #region UI - 사진
        public string CameraModel
        {
            get { return playItemM.CameraModel; }
        }

        public string ISO
        {
            get { return playItemM.ISOValue; }
        }

        public string ExposureTime
        {
            get { return playItemM.ExposureTime; }
        }

        public string ApertureValue
        {
            // ApertureValue is read from the model's FValue field.
            get { return playItemM.FValue; }
        }

        public string Latitude
        {
            get { return playItemM.Latitude; }
        }

        public string Longitude
        {
            get { return playItemM.Longitude; }
        }
        #endregion
        #endregion

        #region File Control Availability
        public bool IsEditable
        {
            get { return playItemM.IsEditable; }
        }

        public bool IsPlayable
        {
            get { return playItemM.IsPlayable; }
        }
        #endregion

        #region Constructor
        public FileInfoViewModel(ArrayList SelectedItems)
        {
            // Only the first selected item is shown, and any further items are ignored. The cast
            // requires that item to be a MediaElementModel. With an empty list, a blank model is
            // used so the getters still have an object to read.
            if (SelectedItems.Count > 0)
            {
                playItemM = (MediaElementModel)SelectedItems[0];
            }
            else
            {
                playItemM = new MediaElementModel();
            }
        }
        #endregion
        #region Command
   
        public ICommand CMD_InitPlayCount
        {
            get
            {
                if (cmd_InitPlayCount == null)
                    cmd_InitPlayCount = new RelayCommand(param => this.COMMAND_InitPlayCount());
                return cmd_InitPlayCount;
            }
        }

        public void COMMAND_InitPlayCount()
        {
            // PlayCount is a pass-through getter with no setter here, so after the model resets
            // the count the notification has to be raised explicitly.
            playItemM.InitPlayCount();
            OnPropertyChanged("PlayCount");
        }
        #endregion
    }

    
}
