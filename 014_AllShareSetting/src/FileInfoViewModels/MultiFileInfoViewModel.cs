/*
 * Summarises a set of selected media items for display: their count, the sum of their file sizes,
 * the sum of their durations turned into text by DurationConverter, and one shared format when
 * every item has the same non-empty format. All of this is worked out once in the constructor. The
 * public setters raise change notifications for later updates.
 */
using AllShareCore.Models;
using AllShareCore.Models.Setting;
using AllShareCore.Util;
using Common.Util;
using DLNA;
using System;
using System.Collections;

namespace AllShareSetting.FileInfoViewModels
{
    public class MultiFileInfoViewModel : ViewModelBase
    {
        private bool isAllSamMediaType;
        private int selectedItemsCount;
        private string totalDurationTime = "0";
        private long totalFileSize;
        private string fileInfoMediaType = "";

        public bool IsAllSamMediaType
        {
            get { return isAllSamMediaType; }
            set { isAllSamMediaType = value; OnPropertyChanged("IsAllSamMediaType"); }
        }

        public int SelectedItemsCount
        {
            get { return selectedItemsCount; }
            set { selectedItemsCount = value; OnPropertyChanged("SelectedItemsCount"); }
        }

        public string TotalDurationTime
        {
            get { return totalDurationTime; }
            set { totalDurationTime = value; OnPropertyChanged("TotalDurationTime"); }
        }

        public long TotalFileSize
        {
            get { return totalFileSize; }
            set { totalFileSize = value; OnPropertyChanged("TotalFileSize"); }
        }

        public string FileInfoMediaType
        {
            get { return fileInfoMediaType; }
            set { fileInfoMediaType = value; OnPropertyChanged("FileInfoMediaType"); }
        }

        /// <summary>
        /// Each list entry is cast to MediaElementModel, so an entry of any other type throws
        /// InvalidCastException.
        /// </summary>
        public MultiFileInfoViewModel(ArrayList selectedItems)
        {
            isAllSamMediaType = true;
            selectedItemsCount = selectedItems.Count;

            // With an empty list, this default model is kept and the loop never runs.
            // IsAllSamMediaType then stays true, and the media type becomes this model's Format.
            MediaElementModel firstItem = new MediaElementModel();

            if (selectedItemsCount > 0)
            {
                firstItem = (MediaElementModel)selectedItems[0];
            }

            long totalSize = 0;
            long totalDuration = 0;

            foreach (MediaElementModel tmpFileInfo in selectedItems)
            {
                totalSize = totalSize + tmpFileInfo.FileSize;
                totalDuration += tmpFileInfo.Duration;

                // Every item is compared with the first, including the first itself, so one empty
                // format anywhere clears the flag. For example, formats "MP3","MP3" keep it true,
                // while "MP3","WMA" or "","" clear it.
                if ((!firstItem.Format.Equals(tmpFileInfo.Format)) || (tmpFileInfo.Format == ""))
                {
                    isAllSamMediaType = false;
                }
            }

            // These two go through the properties and so notify. The fields set directly at the
            // start and the end do not raise notifications.
            TotalFileSize = totalSize;
            TotalDurationTime = DurationConverter.SetDurationStringFromDuration(totalDuration);

            if (isAllSamMediaType)
            {
                fileInfoMediaType = firstItem.Format;
            }
        }
    }
}
