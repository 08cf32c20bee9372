/*
 * Keeps a list of media elements together with the state a list view needs: the selected items,
 * the selected group and the folder path on show. Setting SelectedItems or calling
 * ClearSelectedList raises OnSelectionChanged, and setting a non-null SelectedGroup raises
 * OnSelectedGroupChanged. MovePlayListItems, GetPlayIndex, IsAllPhoto and GetMediaElement lock on
 * the list instance, so callers locking the same object wait while they run. Sorting rewrites the
 * list in place. Sorting by media type rotates the order of the type groups on each call, through
 * a stored state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;
using AllShareCore.Models.Event;
using MediaType = AllShare.Media.MediaType;

namespace AllShareCore.Models
{
    /// <summary>
    /// Derives from List&lt;MediaElementModel&gt;, so the elements are this object's own contents.
    /// Any List method can change them without raising either event.
    /// </summary>
    public class MediaElementListModel : List<MediaElementModel>, IDisposable
    {
        /// <summary>
        /// Untyped list of selected objects. The setter replaces it, while ClearSelectedList
        /// empties it in place, so code holding the old reference sees a clear but not a
        /// replacement.
        /// </summary>
        ArrayList selectedItems = new ArrayList();

        public bool IsFolderSelected;
        public ArrayList SelectedItems
        {
            get { return selectedItems; }
            set
            {

                selectedItems = value;
                // The event fires on every assignment, even when the same list or null is
                // assigned.
                OnSelectionChangedEventRaise();
            }
        }

        Collection<FolderElementModel> currentFolder = new Collection<FolderElementModel>();

        /// <summary>
        /// Returns the same collection object that SetCurrentFolder refills, so a reference taken
        /// once keeps seeing later updates.
        /// </summary>
        public Collection<FolderElementModel> CurrentFolder
        {
            get { return currentFolder; }
        }

        public void ClearSelectedList()
        {
            selectedItems.Clear();
            this.OnSelectionChangedEventRaise();
        }

        GroupElementModel selectedGroup;

        public GroupElementModel SelectedGroup
        {
            get { return selectedGroup; }
            set
            {
                selectedGroup = value;
                // OnSelectedGroupChangedEventRaise skips the event when the new value is null, so
                // clearing the group notifies no one.
                OnSelectedGroupChangedEventRaise();
            }
        }

        public event OnMediaElementListSelectionChanged OnSelectionChanged;
        void OnSelectionChangedEventRaise()
        {
            if (OnSelectionChanged != null)
                OnSelectionChanged(this);
        }

        public event OnMediaElementListSelectionChanged OnSelectedGroupChanged;

        void OnSelectedGroupChangedEventRaise()
        {
            if ((OnSelectedGroupChanged != null) && (SelectedGroup != null))
                OnSelectedGroupChanged(this);
        }

        public void SetCurrentFolder(IEnumerable<FolderElementModel> currentFolders)
        {
            // Clears and refills the collection under a lock on it. Readers that enumerate
            // CurrentFolder see a consistent set only if they take the same lock.
            lock (currentFolder)
            {
                currentFolder.Clear();
                foreach (var model in currentFolders)
                {
                    currentFolder.Add(model);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list in three parts: the unselected items that were before startIndex, then
        /// the selected items in selectedItems' own order, then the rest. Example: list
        /// [A,B,C,D,E], selected [B,D], startIndex 3. Then before=[A,B,C] and after=[D,E]. Removing
        /// B and D leaves [A,C] and [E], so the result is [A,C,B,D,E]. A startIndex of 0 puts the
        /// selected items first.
        /// </summary>
        public void MovePlayListItems(MediaElementListModel selectedItems, int startIndex)
        {
            lock (this)
            {
                try
                {
                    int newStartIndex = startIndex;
                    MediaElementListModel after = new MediaElementListModel();
                    MediaElementListModel before = new MediaElementListModel();

                    // after starts as a full copy of the list. The loop below takes the first
                    // startIndex items out of it, leaving the tail from startIndex onward.
                    after.AddRange(this);

                    // A startIndex above Count throws on this[i] in this loop, before Clear runs,
                    // so the catch leaves the list as it was.
                    for (int i = 0; i < startIndex; ++i)
                        if (selectedItems.Contains(this[i]))
                            ++newStartIndex;

                    for (int i = 0; i < startIndex; ++i)
                    {
                        after.Remove(this[i]);
                        before.Add(this[i]);
                    }
                    // Remove deletes the first equal element and ignores absent ones, so each
                    // selected item is taken out of whichever part held it.
                    foreach (MediaElementModel model in selectedItems)
                    {
                        after.Remove(model);
                        before.Remove(model);
                    }
                    this.Clear();
                    this.AddRange(before);
                    // Selected items that were not in the list are added anyway, and an item
                    // repeated in selectedItems is added once per occurrence.
                    this.AddRange(selectedItems);
                    this.AddRange(after);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// States that SortByMediaType uses to pick the group order of its next call. NONE is the
        /// field's default before the first media-type sort.
        /// </summary>
        public enum MediaTypeSortingHeader
        {
            NONE, AUDIO, PHOTO, VIDEO
        }

        MediaTypeSortingHeader CurrentMediaTypeSortingHeader;

       /// <summary>
       /// header must match a column's binding name, and an unknown header leaves the list as it
       /// is. The "MediaType" case ignores sortDirection. List.Sort is not stable, so items with
       /// equal keys may change their relative order between calls.
       /// </summary>
       public  void SortCurrentItems(string header, ListSortDirection sortDirection)
        {
            switch (header)
            {
                case "MediaType":
                    SortByMediaType();
                    break;
                case "Title":

                    if (sortDirection == ListSortDirection.Ascending)
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p1.Title.CompareTo(p2.Title); });
                    else
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p2.Title.CompareTo(p1.Title); });

                    break;
                case "DurationString":
                    if (sortDirection == ListSortDirection.Ascending)
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p1.Duration.CompareTo(p2.Duration); });
                    else
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p2.Duration.CompareTo(p1.Duration); });

                    break;

                case "FileSize":
                    if (sortDirection == ListSortDirection.Ascending)
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p1.FileSize.CompareTo(p2.FileSize); });
                    else
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p2.FileSize.CompareTo(p1.FileSize); });
                    break;

                  case "FileLocation":
                    if (sortDirection == ListSortDirection.Ascending)
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p1.FileLocation.CompareTo(p2.FileLocation); });
                    else
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p2.FileLocation.CompareTo(p1.FileLocation); });
                    break;

               case "Preference":
                    if (sortDirection == ListSortDirection.Ascending)
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p1.Preference.CompareTo(p2.Preference); });
                    else
                        this.Sort((MediaElementModel p1, MediaElementModel p2) => { return p2.Preference.CompareTo(p1.Preference); });
                    break;
            }
        }

        /// <summary>
        /// Splits the elements into three buckets by MediaElementType, sorts each bucket by Title
        /// ascending, then rebuilds the list from them. The stored state picks the bucket order and
        /// advances on each call: NONE or AUDIO goes to VIDEO, VIDEO to PHOTO, and PHOTO to AUDIO.
        /// Repeated header clicks therefore cycle through three orderings.
        /// </summary>
        void SortByMediaType()
        {
            MediaElementListModel audioList = new MediaElementListModel();
            MediaElementListModel photoList = new MediaElementListModel();
            MediaElementListModel videoList = new MediaElementListModel();

            foreach (var model in this)
            {
                switch (model.MediaElementType)
                {
                    case MediaType.AUDIO:
                        audioList.Add(model);
                        break;
                    case MediaType.VIDEO:
                        photoList.Add(model);
                        break;
                    case MediaType.IMAGE:
                        videoList.Add(model);
                        break;
                    default:
                        break;
                }
            }

            this.Clear();

            audioList.Sort((MediaElementModel p1, MediaElementModel p2) => { return p1.Title.CompareTo(p2.Title); });
            photoList.Sort((MediaElementModel p1, MediaElementModel p2) => { return p1.Title.CompareTo(p2.Title); });
            videoList.Sort((MediaElementModel p1, MediaElementModel p2) => { return p1.Title.CompareTo(p2.Title); });


            switch (this.CurrentMediaTypeSortingHeader)
            {
                case MediaTypeSortingHeader.NONE:
                case MediaTypeSortingHeader.AUDIO:
                    this.AddRange(photoList);
                    this.AddRange(videoList);
                    this.AddRange(audioList);
                    this.CurrentMediaTypeSortingHeader = MediaTypeSortingHeader.VIDEO;
                    break;
                case MediaTypeSortingHeader.PHOTO:
                    this.AddRange(audioList);
                    this.AddRange(photoList);
                    this.AddRange(videoList);
                    this.CurrentMediaTypeSortingHeader = MediaTypeSortingHeader.AUDIO;
                    break;
                case MediaTypeSortingHeader.VIDEO:
                    this.AddRange(videoList);
                    this.AddRange(audioList);
                    this.AddRange(photoList);
                    this.CurrentMediaTypeSortingHeader = MediaTypeSortingHeader.PHOTO;
                    break;
                default:
                    break;
            }
        }

        public bool Exist(MediaElementModel currentMedia)
        {
            return false;
        }

        /// <summary>
        /// Compares with Equals from index 0 and skips null entries. Returns the first matching
        /// index, or 0 when nothing matches, the same value as a match in the first slot.
        /// </summary>
        public int GetPlayIndex(MediaElementModel currentMedia)
        {
            lock (this)
            {
                for (int i = 0; i < Count; i++)
                {
                    MediaElementModel mediaElementModel = this[i];
                    if (mediaElementModel != null && mediaElementModel.Equals(currentMedia)) return i;
                }

                return 0;
            }
        }

        /// <summary>
        /// An empty list yields true, since no element fails the check.
        /// </summary>
        public bool IsAllPhoto()
        {
            lock (this)
            {
                foreach (var mediaElementModel in this)
                {
                    if (mediaElementModel.MediaElementType != MediaType.IMAGE) return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns the first element whose ContentUri Equals contentURI, or null when none does.
        /// </summary>
        public MediaElementModel GetMediaElement(string contentURI)
        {
            lock (this)
            {
                foreach (MediaElementModel model in this)
                {
                    if (model.ContentUri.Equals(contentURI))
                        return model;
                }
                return null;
            }
        }

        /// <summary>
        /// Disposes only the selected group. The elements and selected items are left as they are,
        /// and the reference to the group is kept.
        /// </summary>
        public void Dispose()
        {
            if (selectedGroup != null) selectedGroup.Dispose();
        }


    }
}
