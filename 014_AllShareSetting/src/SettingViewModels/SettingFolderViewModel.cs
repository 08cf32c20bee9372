/*
 * Adds the three per-media save folders and the save-folder sharing flag to the share settings
 * view model. Each property passes straight through to the inherited settings model and raises its
 * own change notification. On construction it clears the focused folder name and, only while the
 * server is running, loads the current folders from the media server helper. IsSaveFolder lets the
 * folder page tell whether a path is one of those save folders.
 */
using System;
using AllShareCore.Models.Setting;
using AllShareCore.Util;
using Common.Util;

namespace AllShareSetting.SettingViewModels
{
    public class SettingFolderViewModel : SettingMyPCShareViewModel
    {
        #region Bind Field

        public string VideoSaveFolder
        {
            get { return settingM.VideoSaveFolder; }
            set
            {
                settingM.VideoSaveFolder = value;
                OnPropertyChanged("VideoSaveFolder");
            }
        }

        public string PhotoSaveFolder
        {
            get { return settingM.PhotoSaveFolder; }
            set
            {
                settingM.PhotoSaveFolder = value;
                OnPropertyChanged("PhotoSaveFolder");
            }
        }

        public string AudioSaveFolder
        {
            get { return settingM.AudioSaveFolder; }
            set
            {
                settingM.AudioSaveFolder = value;
                OnPropertyChanged("AudioSaveFolder");
            }
        }

        public bool IsSaveFolderShared
        {
            get { return settingM.IsSaveFolderShared; }
            set
            {
                settingM.IsSaveFolderShared = value;
                OnPropertyChanged("IsSaveFolderShared");
            }
        }

        public string FocusedFolderName
        {
            get { return settingM.FocusedFolderName; }
        }
        #endregion
        #region Public Methods

        #region 생성자
        public SettingFolderViewModel(SettingShareModel settingShareModelTemp) : base(settingShareModelTemp)
        {
            // The focused folder name is cleared on the model passed in, before the folders are
            // loaded.
            settingShareModelTemp.FocusedFolderName = string.Empty;

            GetSaveFolders();
        }

        #endregion

        #endregion

        #region Private Methods

        private void GetSaveFolders()
        {
            // When the server is not running, the folders keep whatever values the model already
            // holds.
            if (settingM.IsServerRunning())
            {
                AudioSaveFolder = MyDMSServiceHelper.Instance.GetAudioFolder();
                PhotoSaveFolder = MyDMSServiceHelper.Instance.GetImageFolder();
                VideoSaveFolder = MyDMSServiceHelper.Instance.GetVideoFolder();
                // Cleared after the three setter calls, so that loading the current values leaves
                // the model's change flag off.
                settingM.IsChanged = false;
            }
        }

        #endregion

        public bool IsSaveFolder(String path)
        {
            // The comparison is exact, case-sensitive string equality, so the same folder written
            // with different case or with a trailing backslash does not match.
            if (path.Equals(AudioSaveFolder) || path.Equals(VideoSaveFolder) || path.Equals(PhotoSaveFolder))
            {
                return true;
            }
            return false;
        }


    }
}
