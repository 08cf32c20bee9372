/*
 * Builds the one-line item summaries ("all items" or "selected items" with count, total duration
 * and size) for a media list. The public no-argument methods return empty strings here, and
 * subclasses override them to pick a list and call the protected overloads. Those overloads lock
 * the list while summing, store the formatted parts in the fields and set IsVisibleLeftContents
 * depending on whether the list has items. Lists made only of images show size alone, and any
 * other type adds the duration.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using Common.Resources;

namespace AllShareCore.Util.MediaLisInfoProvider
{
    public class CurrentMediaInfoProvider : IMediaListInfoProvider
    {
        #region Member variables
        /// <summary>
        /// Set false by both builders when the list is empty and true otherwise, so it follows the
        /// most recent call.
        /// </summary>
        public bool IsVisibleLeftContents = false;

        /// <summary>
        /// In TwoDepthDetail the total count comes from the selected group rather than the list,
        /// and a missing group gives an empty summary.
        /// </summary>
        private Models.EContentsDepth currentDepth;

        protected int photoCount = 0;
        protected int videoCount = 0;
        protected int audioCount = 0;

        protected int _allFilesCount;
        protected int _selectedFileCount;

        // totalFileSize in string.
        protected string _allFileSize = "0Byte";
        protected string _selectedFileSize = "0Byte";
        // totalDurationTime in string.
        protected string totalDurationTime = "00:00";
        protected string selectedDurationTime = "00:00";
        #endregion

        #region Methods

        #region IMediaListInfoProvider member functions
        public virtual string SetTotalMediaListInfo()
        {
            // abstract function.
            return String.Empty;
        }
        // SelectedMediaListInfo is same at whatever Content is opened.
        public virtual string SetSelectedMediaListInfo()
        {
            // abstract function.
            return String.Empty;
        } 
        #endregion

        /// <summary>
        /// Example: three images totaling 3000 bytes give the all-items label, " : 3", the count
        /// unit and " ( 3KB )", with no duration because only images are present.
        /// </summary>
        protected string SetTotalMediaListInfo(Models.MediaElementListModel allItems)
        {
            string returnStr = string.Empty;

            if (allItems.Count == 0)
            {
                IsVisibleLeftContents = false;
                return returnStr;
            }

            IsVisibleLeftContents = true;
            bool isOnlyPhotoCount = true;
            long totalDurationTimeLong = 0;
            long totalFileSizeLong = 0;
            // The lock keeps the sums and the count consistent while another thread changes the
            // list.
            lock (allItems)
            {
                foreach (Models.MediaElementModel item in allItems)
                {
                    totalDurationTimeLong += item.Duration;
                    totalFileSizeLong += item.FileSize;

                    if (item.MediaElementType != AllShare.Media.MediaType.IMAGE)
                    {
                        isOnlyPhotoCount = false;
                    }
                }
                _allFilesCount = allItems.Count;
            }

            // Duration String
            totalDurationTime = DurationConverter.SetDurationStringFromDuration(totalDurationTimeLong);
            // FileSize String
            _allFileSize = FileSizeConverter.DoubleToString(totalFileSizeLong);

            if (isOnlyPhotoCount)
            {
                returnStr = Common.Resources.Res.ASH_Common_AllItems + " : " + _allFilesCount + Common.Resources.Res.ASH_MediaCount_Unit + " ( " + _allFileSize + " )";
            }
            else
            {
                returnStr = Common.Resources.Res.ASH_Common_AllItems + " : " + _allFilesCount + Common.Resources.Res.ASH_MediaCount_Unit
                    + " ( " + totalDurationTime + " / "
                    + _allFileSize + " ) ";
            }

            return returnStr;
        }

        /// <summary>
        /// Falls back to the total summary when nothing is selected; that call locks the same list
        /// again on the same thread, which Monitor allows.
        /// </summary>
        protected string SetSelectedMediaListInfo(Models.MediaElementListModel allItems)
        {
            string returnStr = string.Empty;
            lock (allItems)
            {
                ArrayList selectedItems = allItems.SelectedItems;

                if (allItems.Count == 0)
                {
                    IsVisibleLeftContents = false;
                    return returnStr;
                }

                IsVisibleLeftContents = true;

                if (selectedItems.Count == 0)
                {
                    return SetTotalMediaListInfo(allItems);
                }

                bool isOnlyPhotoCount = true;
                long totalDurationTimeLong = 0;
                long totalFileSizeLong = 0;
                long selectedDurationTimeLong = 0;
                long selectedFileSizeLong = 0;

                Models.GroupElementModel selectedGroup = allItems.SelectedGroup;

                foreach (Models.MediaElementModel item in allItems)
                {
                    totalDurationTimeLong += item.Duration;
                    totalFileSizeLong += item.FileSize;
                    // Only the selected items decide whether duration is shown; unselected
                    // non-image items in the list don't add it.
                    if (selectedItems.Count == 0 && item.MediaElementType != AllShare.Media.MediaType.IMAGE)
                    {
                        isOnlyPhotoCount = false;
                    }
                }

                foreach (Models.MediaElementModel item in selectedItems)
                {
                    selectedDurationTimeLong += item.Duration;
                    selectedFileSizeLong += item.FileSize;
                    if (item.MediaElementType != AllShare.Media.MediaType.IMAGE)
                    {
                        isOnlyPhotoCount = false;
                    }
                }

                // The all-items count is kept in _allFilesCount, but the returned strings below
                // show only the selected count.
                if (currentDepth == Models.EContentsDepth.TwoDepthDetail)
                {
                    if (selectedGroup == null)
                    {
                        return returnStr;
                    }

                    _allFilesCount = selectedGroup.ContentCount;
                }
                else
                {
                    _allFilesCount = allItems.Count;
                }

                // Duration String
                totalDurationTime = DurationConverter.SetDurationStringFromDuration(totalDurationTimeLong);
                // FileSize String            
                _allFileSize = FileSizeConverter.DoubleToString(totalFileSizeLong);

                _selectedFileCount = allItems.SelectedItems.Count;

                // Duration String
                selectedDurationTime = DurationConverter.SetDurationStringFromDuration(selectedDurationTimeLong);
                // FileSize String
                _selectedFileSize = FileSizeConverter.DoubleToString(selectedFileSizeLong);

                // A non-empty selection reports the selected items' own duration and size.
                if (_selectedFileCount > 0)
                {
                    if (isOnlyPhotoCount)
                    {
                        returnStr = Common.Resources.Res.ASH_Common_SelectedItems + " : " + _selectedFileCount + Common.Resources.Res.ASH_MediaCount_Unit + " ( " + _selectedFileSize + " )";
                    }
                    else
                    {
                        returnStr = Common.Resources.Res.ASH_Common_SelectedItems + " : " + _selectedFileCount + Common.Resources.Res.ASH_MediaCount_Unit
                            + " ( " + selectedDurationTime + " / "
                            + _selectedFileSize + " )";
                    }
                }
                else if ((selectedGroup != null) && (currentDepth == Models.EContentsDepth.TwoDepthDetail))
                {
                    long selectedGrpDurationTimeLong = 0;
                    long selectedGrpFileSizeLong = 0;
                    foreach (Models.MediaElementModel item in selectedGroup.ContentsInGroup)
                    {
                        selectedGrpDurationTimeLong += item.Duration;
                        selectedGrpFileSizeLong += item.FileSize;
                        if (item.MediaElementType != AllShare.Media.MediaType.IMAGE)
                        {
                            isOnlyPhotoCount = false;
                        }
                    }
                    if (isOnlyPhotoCount)
                    {
                        returnStr = Common.Resources.Res.ASH_Common_SelectedItems + " : " + _selectedFileCount + Common.Resources.Res.ASH_MediaCount_Unit + " ( " + FileSizeConverter.DoubleToString(selectedGrpFileSizeLong) + " )";
                    }
                    else
                    {
                        returnStr = Common.Resources.Res.ASH_Common_SelectedItems + " : " + _selectedFileCount + Common.Resources.Res.ASH_MediaCount_Unit
                            + " ( " + DurationConverter.SetDurationStringFromDuration(selectedGrpDurationTimeLong) + " / "
                            + FileSizeConverter.DoubleToString(selectedGrpFileSizeLong) + " )";
                    }
                    
                }
                else
                {
                    // Otherwise the selected count is shown alongside the totals of the whole
                    // list.
                    if (isOnlyPhotoCount)
                    {
                        returnStr = Common.Resources.Res.ASH_Common_SelectedItems + " : " + _selectedFileCount + Common.Resources.Res.ASH_MediaCount_Unit + " ( " + _allFileSize + " )";
                    }
                    else
                    {
                        returnStr = Common.Resources.Res.ASH_Common_SelectedItems + " : " + _selectedFileCount + Common.Resources.Res.ASH_MediaCount_Unit
                            + " ( " + totalDurationTime + " / "
                            + _allFileSize + " )";
                    }
                }
            }
            return returnStr;
        }
        #endregion
    }
}
