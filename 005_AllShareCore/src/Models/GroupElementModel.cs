/*
 * Holds one group of media items for display: its name, type, counts, size, and selection and
 * orientation flags. It raises PropertyChanged for the properties whose setters notify. While the
 * public model field is set, Thumbnail and ThumbnailUri come from that MediaElementModel instead
 * of the group's own fields. OnPropertyChanged can be attached to another object's change event to
 * forward only its Thumbnail changes. Dispose drops the references to the model and the contained
 * items.
 */
using AllShare;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace AllShareCore.Models
{
    #region Group Element Model
    public class GroupElementModel : IDisposable
    {
        #region  public variable
        /// <summary>
        /// When not null, this element supplies Thumbnail and ThumbnailUri and the group's own
        /// stored values are ignored.
        /// </summary>
        public MediaElementModel model;
        #endregion

        #region private variable - property
        private string groupingName;
        private EGroupType groupType;
        private int contentCount = 0;
        private int albumNumber;
        private int trackNumber;
        private long fileSize;
        private string thumbnailUri = string.Empty;
        private BitmapSource thumbnail;
        private bool isSelected;
        /// <summary>
        /// Starts as true, which the property comment defines as portrait.
        /// </summary>
        private bool isVertical = true;
        private IEnumerable<MediaElementModel> contentsInGroup;
        #endregion

        #region public property method
        /// <summary>
        ///     Returns the group name.
        /// </summary>
        public String GroupingName
        {
            get { return this.groupingName; }
            set { this.groupingName = value; }
        }

        /// <summary>
        ///     Returns the group's type.
        /// </summary>
        public EGroupType GroupType
        {
            get { return this.groupType; }
            set { this.groupType = value; }
        }

        /// <summary>
        ///     Returns the number of the group's contents.
        /// </summary>
        public int ContentCount
        {
            get { return this.contentCount; }
            set
            {
                // Setting the same count again still raises ContentCount.
                this.contentCount = value;
                this.NotifyPropertyChanged("ContentCount");
            }
        }

        /// <summary>
        ///     Returns the number of the Album group's contents.
        /// </summary>
        public int AlbumNumber
        {
            get { return this.albumNumber; }
            set { this.albumNumber = value; }
        }

        /// <summary>
        ///     Returns the number of the Music track group's contents.
        /// </summary>
        public int TrackNumber
        {
            get { return this.trackNumber; }
            set { this.trackNumber = value; }
        }

        /// <summary>
        ///     Returns the file size of the group.
        /// </summary>
        public long FileSize
        {
            get { return this.fileSize; }
            set { this.fileSize = value; }
        }

        /// <summary>
        ///     Returns the thumbnail image of the group.
        /// </summary>
        public BitmapSource Thumbnail
        {
            get 
            {
                // The model's thumbnail wins even if a group thumbnail was set, so setting
                // Thumbnail has no visible effect while model is not null.
                if (model != null)
                    return this.model.Thumbnail;
                return this.thumbnail;
            }
            set
            {
                try
                {
                    // A null value is ignored, so the previous thumbnail is kept and no
                    // notification is raised.
                    if (value == null)
                        return;

                    this.thumbnail = value;

                    // A frozen WPF BitmapSource can be read from threads other than the one that
                    // created it, which lets a background-loaded image be bound in the UI.
                    if (this.thumbnail.CanFreeze)
                    {
                        this.thumbnail.Freeze();
                    }

                    this.NotifyPropertyChanged("Thumbnail");
                }
                catch (Exception e)
                {
                    // Exceptions, for example from Freeze, are logged and swallowed. In that case
                    // the Thumbnail notification is skipped.
                    Common.Util.AllShareLogger.OutputDebugString("GroupElementModel - Thumbnail set Exception :" + e.ToString());
                }
            }
        }

        public string ThumbnailUri
        {
            get 
            {
                if (model != null)
                    return model.ThumbnailUri;
                return this.thumbnailUri;
            }
            // The stored value is returned only while model is null.
            set { this.thumbnailUri = value; }
        }

        /// <summary>
        ///     Returns the group is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                this.isSelected = value;
                this.NotifyPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        ///     Returns the group's thumbnail image type
        ///     - false = landscape, True = portrait
        /// </summary>
        public bool IsVertical
        {
            get { return this.isVertical; }
            set
            {
                this.isVertical = value;
                this.NotifyPropertyChanged("IsVertical");
            }
        }
        /// <summary>
        ///     Returns the group's all contents 
        /// </summary>
        public IEnumerable<MediaElementModel> ContentsInGroup
        {
            get { return this.contentsInGroup; }
            set { this.contentsInGroup = value; }
        }

        /// <summary>
        ///     Returns play state
        /// </summary>
        public AllShare.Media.Player.PlayerState PlayState
        {
            get
            {
                // Always reports STOPPED, whatever the group contains.
                return AllShare.Media.Player.PlayerState.STOPPED;
            }
        }
        #endregion

        #region public event method
        public event OnPropertyChanged PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, propertyName);
        }

        /// <summary>
        /// Handler shaped as (sender, property name) that re-raises only "Thumbnail", so a group
        /// attached to its model's event refreshes its image when the model's thumbnail changes.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "Thumbnail")
                NotifyPropertyChanged(propertyName);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Only clears references. Neither the model nor the grouped items are disposed, and
        /// PropertyChanged subscribers stay attached.
        /// </summary>
        public void Dispose()
        {
            this.model = null;
            if (contentsInGroup != null)
            {
                this.contentsInGroup = null;
            }
        }
        #endregion
    }
    #endregion
}
