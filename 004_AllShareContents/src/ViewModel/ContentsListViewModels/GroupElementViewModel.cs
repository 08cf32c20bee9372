/*
 * Wraps a GroupElementModel so that a group of media items can appear in the same lists as single
 * items. Most properties read through to the model and return null, zero, false or STOPPED once it
 * is gone. IsEditable, IsPlayable, IsConnected and CanPlay combine the members of ContentsInGroup
 * and hold only if every member's flag holds. The constructor subscribes to the model's
 * PropertyChanged and OnDispose unsubscribes and disposes the model, so this view model owns it.
 */
using System.Windows.Media.Imaging;

using AllShare.Media.Player;

using AllShareCore.Models;

using Common.Util;

using AllShare.Media;

namespace AllShareContents.ViewModel.ContentsListViewModels
{
    public class GroupElementViewModel : ViewModelBase
    {
        #region Interface Property

        private GroupElementModel _groupElementM;

        public GroupElementModel GetModel
        {
            get { return _groupElementM; }
        }

        /// <summary>
        /// Fixed values mark this row as a group with no single media type.
        /// </summary>
        public MediaObjectType ObjectType
        {
            get { return MediaObjectType.GROUP; }
        }

        public MediaType MediaElementType
        {
            get
            {
                return MediaType.UNKNOWN;
            }
        }

        public string GroupingName
        {
            get { return this._groupElementM != null ? this._groupElementM.GroupingName : null; }
        }

        /// <summary>
        /// Title reads GroupingName as well, but model changes are re-raised only under the model's
        /// own property name.
        /// </summary>
        public string Title
        {
            get { return this._groupElementM != null ? this._groupElementM.GroupingName : null; }
        }

        public long FileSize
        {
            get { return _groupElementM != null ? _groupElementM.FileSize : 0; }
        }

        public int ContentCount
        {
            get
            {
                return this._groupElementM != null ? this._groupElementM.ContentCount : 0;
            }
        }

        public int AlbumNumber
        {
            get
            {
                return this._groupElementM != null ? this._groupElementM.AlbumNumber : 0;
            }
        }

        public int TrackNumber
        {
            get
            {
                return this._groupElementM != null ? this._groupElementM.ContentCount : 0;
            }
        }

        public BitmapSource Thumbnail
        {
            get
            {
                return this._groupElementM != null ? this._groupElementM.Thumbnail : null;
            }
        }

        public string ThumbnailUri
        {
            get
            {
                return this._groupElementM != null ? this._groupElementM.ThumbnailUri : null;
            }
        }

        public bool IsVertical
        {
            get
            {
                return this._groupElementM != null ? this._groupElementM.IsVertical : false;
            }
        }

        /// <summary>
        /// A group with no members counts as editable, because the loop never runs and true is
        /// returned. One member with IsEditable false makes the group false. The three flags below
        /// follow the same rule.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                if (this._groupElementM == null)
                {
                    return false;
                }
                else
                {
                    foreach (MediaElementModel elementM in this._groupElementM.ContentsInGroup)
                    {
                        if (this._groupElementM != null && !elementM.IsEditable)
                        {
                            return false;
                        }
                    }
                    
                    return true;
                }
            }
        }

        public bool IsPlayable
        {
            get
            {
                if (this._groupElementM == null)
                {
                    return false;
                }
                else
                {
                    foreach (MediaElementModel elementM in this._groupElementM.ContentsInGroup)
                    {
                        if (this._groupElementM != null && !elementM.IsPlayable)
                        {
                            return false;
                        }
                    }
                
                    return true;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                if (this._groupElementM == null)
                {
                    return false;
                }
                else
                {
                    foreach (MediaElementModel elementM in this._groupElementM.ContentsInGroup)
                    {
                        if (this._groupElementM != null && !elementM.IsConnected)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }
        }

        public bool CanPlay
        {
            get
            {
                if (this._groupElementM == null)
                {
                    return false;
                }
                else
                {
                    foreach (MediaElementModel elementM in this._groupElementM.ContentsInGroup)
                    {
                        if (this._groupElementM != null && !elementM.CanPlay)
                        {
                            return false;
                        }
                    }
                    
                    return true;
                }
            }
        }

        public bool IsParentFolder
        {
            get { return false; }
        }

        public PlayerState PlayState
        {
            get
            {
                return this._groupElementM != null ? this._groupElementM.PlayState : PlayerState.STOPPED;
            }
        }

        #endregion

        /// <summary>
        /// The argument must not be null, because its event is subscribed at once.
        /// </summary>
        public GroupElementViewModel(GroupElementModel _playItemM)
        {
            this._groupElementM = _playItemM;
            this._groupElementM.PropertyChanged += new AllShareCore.Models.Event.OnPropertyChanged(OnPropertyChanged);
        }

        /// <summary>
        /// Removing a new delegate with the same target and method unsubscribes the earlier one,
        /// since delegates compare by target and method. Nulling the field afterwards makes later
        /// property reads fall back to their defaults.
        /// </summary>
        protected override void OnDispose()
        {
            if (this._groupElementM != null)
            {
                this._groupElementM.PropertyChanged -= new AllShareCore.Models.Event.OnPropertyChanged(OnPropertyChanged);
                this._groupElementM.Dispose();
            }

            this._groupElementM = null;
        }

        #region Event Handle
        /// <summary>
        /// Passes the model's property name unchanged to the base notification, so bindings refresh
        /// only for view-model properties that share the model's names.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
        #endregion
    }
}
