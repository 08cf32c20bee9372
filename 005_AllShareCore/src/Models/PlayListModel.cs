/*
 * Holds two lock-guarded maps of play list items keyed by PlayListID. PlayListMap raises add and
 * remove events and drives the selection; FolderCachedMap is filled and emptied without events.
 * Removing from PlayListMap also resets the contents view through ContentsMainModel.
 * GetPlayListItemtByID picks which map to read from the list type passed by the caller.
 */
using System;
using System.Collections.Generic;
using AllShareCore.Models.Event;
using Common.Util;

namespace AllShareCore.Models
{
    public class PlayListModel
    {
        public Dictionary<string, PlayListItemModel> PlayListMap = new Dictionary<string, PlayListItemModel>();
        public Dictionary<string, PlayListItemModel> FolderCachedMap = new Dictionary<string, PlayListItemModel>();
        /// <summary>
        /// Guards writes to both maps; event handlers run while it is held.
        /// </summary>
        private object xlock = new object();

        private PlayListItemModel selectedPlayListItem;
        public PlayListItemModel SelectedPlayListItem
        {
            get { return selectedPlayListItem; }
            set { selectedPlayListItem = value; }
        }
        #region Events
        public event OnPlayItemAdded PlayItemAdded;
        public event OnPlayItemRemoved PlayItemRemoved;
        #endregion

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a PlayListID that is already present, so a
        /// duplicate neither fires PlayItemAdded nor changes the selection. The added item becomes
        /// selected only after the lock is released.
        /// </summary>
        public void AddPlayListItem(PlayListItemModel element)
        {
            if (element == null) { throw new ArgumentNullException("element"); }
            lock (xlock)
            {
                PlayListMap.Add(element.PlayListID, element);
                if (PlayItemAdded != null)
                {
                    PlayItemAdded(this, element);
                }
            }
            selectedPlayListItem = element;
        }
        /// <summary>
        /// It is the stored instance's MediaList that is cleared, and that instance may be a
        /// different object than element when only the IDs match. PlayItemRemoved fires even when
        /// the ID was not in the map. The thumbnail abort, cache clear and refresh always run after
        /// the lock is released.
        /// </summary>
        public void RemovePlayListItem(PlayListItemModel element)
        {
            if (element == null) { return; }

            PlayListItemModel searchPlayListItem;
            lock (xlock)
            {
                if (PlayListMap.ContainsKey(element.PlayListID))
                {
                    searchPlayListItem = PlayListMap[element.PlayListID] as PlayListItemModel;
                    searchPlayListItem.MediaList.Clear();
                    PlayListMap.Remove(element.PlayListID);
                }
                if (PlayItemRemoved != null)
                {
                    PlayItemRemoved(this, element);
                }
            }
            ContentsMainModel.Instance.AbortLoadThumbnailThread();
            ContentsMainModel.Instance.LockClearWithThumbnail();
            ContentsMainModel.Instance.RefreshContents(true);
        }

        public void Add(PlayListItemModel element)
        {
            if (element == null) { throw new ArgumentNullException("element"); }
            lock (xlock)
            {
                FolderCachedMap.Add(element.PlayListID, element);
            }
        }

        /// <summary>
        /// Removing an ID that is not cached does nothing; a null ID makes Dictionary.Remove throw.
        /// </summary>
        public void Remove(string PlayListID)
        {
            lock (xlock)
            {
                FolderCachedMap.Remove(PlayListID);
            }
        }

        /// <summary>
        /// InDeviceList and InMyPCShareShareFolder read the folder cache, InPlayList reads the play
        /// list map, and every other type returns null. A null playListID makes ContainsKey throw
        /// ArgumentNullException, which is logged and also returns null.
        /// </summary>
        public PlayListItemModel GetPlayListItemtByID(string playListID, EContentsListType listType)
        {
            try
            {
                switch (listType)
                {
                    case EContentsListType.InDeviceList:
                    case EContentsListType.InMyPCShareShareFolder:
                        if (FolderCachedMap.ContainsKey(playListID))
                        {
                            PlayListItemModel item = FolderCachedMap[playListID] as PlayListItemModel;
                            if (item != null) return item;
                        }
                        break;
                    case EContentsListType.InPlayList:
                        if (PlayListMap.ContainsKey(playListID))
                        {
                            PlayListItemModel item = PlayListMap[playListID] as PlayListItemModel;
                            
                            if (item != null) return item;
                        }
                        break;
                    default:
                        break;
                }
               
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString("GetPlayListItemtByID Execption: " + ex.ToString());
                return null;
            }
            return null;
        }


    }
}
