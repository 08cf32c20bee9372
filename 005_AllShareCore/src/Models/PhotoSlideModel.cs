/*
 * Holds the state for a photo slide show: an enabled flag, a slideshow-active flag, a
 * background-music list and a slide list. Adding to either list stores a clone and raises
 * PlayItemAdded with that clone. MovePlayListItems reorders only the background-music list and
 * then raises OnRefreshPlayList with it. Setting OnSlideShow raises PlayerMainPropertyChanged with
 * the property's name, while IsEnabledPhotoSlide raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common.Util;

using AllShareCore.Util;

using AllShareCore.Models.Event;

namespace AllShareCore.Models
{
    public class PhotoSlideModel
    {
        private bool isEnabledPhotoSlide = true;

        private bool onSlideShow = false;
        public bool IsEnabledPhotoSlide{ get { return isEnabledPhotoSlide; } set { isEnabledPhotoSlide = value; } }
        public bool OnSlideShow { get { return onSlideShow; } set { onSlideShow = value; NotifyPlayerMainPropertyChanged("OnSlideShow"); } }

        MediaElementListModel _BGMList = new MediaElementListModel();
        /// <summary>
        /// Getter only: the list object stays the same for the model's life, so holders of the
        /// reference always see its current contents.
        /// </summary>
        public MediaElementListModel BGMList
        {
            get { return _BGMList; }
        }

        MediaElementListModel photoSlideList = new MediaElementListModel();
        public MediaElementListModel PhotoSlideList
        {
            get { return photoSlideList; }
        }

        public PhotoSlideModel()
        {
            
        }

        public void AddPlayItemToBGM(MediaElementModel playItem)
        {
            // A clone is stored and announced, so an item added twice gives two separate entries
            // and the caller's instance is not shared with this list.
            playItem = playItem.Clone();
            BGMList.Add(playItem);

            OnPlayItemAddedEventRaise(playItem);

        }

        public void AddPlayItemToPhotoSlide(MediaElementModel playItem)
        {
            // Same cloning as AddPlayItemToBGM. Both lists raise the same PlayItemAdded event, so
            // handlers cannot tell from the event alone which list grew.
            playItem = playItem.Clone();
            PhotoSlideList.Add(playItem);

            OnPlayItemAddedEventRaise(playItem);
        }

        public void MovePlayListItems(MediaElementListModel selectedItems, int startIndex)
        {
            try
            {
                int newStartIndex = startIndex;  // selectedItems를 이동시킬 목표 지점

                // Moves selectedItems as one block, in the order given by selectedItems, so it
                // follows the unselected items that lie before startIndex.
                MediaElementListModel backupList = new MediaElementListModel();
                MediaElementListModel changeList = new MediaElementListModel();

                backupList.AddRange(BGMList); // 가장 상단의 컨텐츠(전체 리스트) 
                for (int i = 0; i < startIndex; i++)
                {
                    if (selectedItems.Contains(BGMList[i])) // 이동지점 이전의 공간에 selectedItems가 있으면 이동지점을 한 칸 늘린다.
                        newStartIndex++;
                }

                // Example: BGMList A,B,C,D,E, selected B,D, startIndex 3. changeList becomes A,B,C
                // and backupList D,E; after the removals below they are A,C and E, giving
                // A,C,B,D,E.
                for (int i = 0; i < startIndex; i++)
                {
                    backupList.Remove(BGMList[i]);
                    changeList.Add(BGMList[i]);
                }

                // Selected items are taken out of both halves so that they appear only in the
                // middle block.
                foreach (MediaElementModel selectedItem in selectedItems)
                {
                    backupList.Remove(selectedItem);
                    changeList.Remove(selectedItem);
                }

                // Any exception raised before this Clear leaves BGMList untouched; exceptions are
                // only written to the console.
                BGMList.Clear();

                BGMList.AddRange(changeList); // 이전 컨텐츠 
                BGMList.AddRange(selectedItems); // 이동하려는 컨텐츠
                BGMList.AddRange(backupList); // 나머지 이후 컨텐츠

                // Handlers receive the reordered BGMList itself.
                OnRefreshBGMListEventRaise();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private OnMediaElementAdded PlayItemAddedOnMediaElementAdded;
        public event OnMediaElementAdded PlayItemAdded
        {
            add { PlayItemAddedOnMediaElementAdded += value; }
            remove { PlayItemAddedOnMediaElementAdded -= value; }
        }
        private OnRefreshPlayList OnRefreshPlayListHandler;
        public event OnRefreshPlayList OnRefreshPlayList
        {
            add { OnRefreshPlayListHandler += value; }
            remove { OnRefreshPlayListHandler -= value; }
        }

        private void OnPlayItemAddedEventRaise(MediaElementModel playItem)
        {
            // The null check lets items be added when no handler is subscribed.
            if (PlayItemAddedOnMediaElementAdded != null)
                PlayItemAddedOnMediaElementAdded(this, playItem);
        }
        private void OnRefreshBGMListEventRaise()
        {
            if (OnRefreshPlayListHandler != null)
                OnRefreshPlayListHandler(this, BGMList);
        }

        private OnPropertyChanged OnPlayerMainPropertyChanged;
        public event OnPropertyChanged PlayerMainPropertyChanged
        {
            add { OnPlayerMainPropertyChanged += value; }
            remove { OnPlayerMainPropertyChanged -= value; }
        }

        /// <summary>
        /// Public, so other code can raise PlayerMainPropertyChanged for any property name, not
        /// only OnSlideShow.
        /// </summary>
        public void NotifyPlayerMainPropertyChanged(string propertyName)
        {
            if (OnPlayerMainPropertyChanged != null)
                OnPlayerMainPropertyChanged(this, propertyName);
        }
    }
}
