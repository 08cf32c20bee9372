/*
 * Play list entry holding an ID, a type, a name, an optional selected folder and a media list that
 * starts empty. Only PlayListName changes raise PropertyChanged, passing the entry and the
 * property name. The other setters just store their value. NotifyPropertyChanged is public, so
 * other code can raise the event for any name.
 */
namespace AllShareCore.Models
{
    using AllShareCore.Models.Event;
    using System.Runtime.CompilerServices;

    public class PlayListItemModel
    {
        private EPlayListType playListType;
        private string playListName;
        private AllShareCore.Models.Event.OnPropertyChanged PropertyChangedEvent;
        private MediaElementListModel mediaList = new MediaElementListModel();

        public event AllShareCore.Models.Event.OnPropertyChanged PropertyChanged
        {
            // Synchronized makes add and remove lock this instance, so handlers added or removed
            // at the same time from different threads do not overwrite each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.PropertyChangedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.PropertyChangedEvent -= value;
            }
        }

        /// <summary>
        /// Sets only the ID, type and name; SelectedFolder stays null and MediaList keeps its empty
        /// initial list.
        /// </summary>
        public PlayListItemModel(string playListItemID, EPlayListType playListType, string playListName)
        {
            this.PlayListID = playListItemID;
            this.playListType = playListType;
            this.playListName = playListName;
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the call does nothing, so it is safe to call before anyone
            // listens.
            if (this.PropertyChangedEvent != null)
            {
                this.PropertyChangedEvent(this, propertyName);
            }
        }

        public MediaElementListModel MediaList
        {
            get
            {
                return this.mediaList;
            }
            set
            {
                // Replacing the list raises no notification and accepts null.
                this.mediaList = value;
            }
        }

        public string PlayListID { get; set; }

        public string PlayListName
        {
            get
            {
                return this.playListName;
            }
            set
            {
                this.playListName = value;
                this.NotifyPropertyChanged("PlayListName");
            }
        }

        public EPlayListType PlayListType
        {
            get
            {
                return this.playListType;
            }
            set
            {
                this.playListType = value;
            }
        }

        public string SelectedFolder { get; set; }
    }
}
