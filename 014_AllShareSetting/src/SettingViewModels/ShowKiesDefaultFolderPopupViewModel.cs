/*
 * Holds the three Kies default save folder paths shown by its popup. Each path starts as a Video,
 * Photo or Audio subfolder under AllShareConfigurationData.KiesDefaultFolder and can be replaced
 * through notifying setters. Creating the view model makes sure the base folder exists on disk.
 */
using System;
using Common.Util;
using System.IO;

namespace AllShareSetting.SettingViewModels
{
    public class ShowKiesDefaultFolderPopupViewModel : ViewModelBase
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these paths are set even though
        /// the folders themselves may not exist yet.
        /// </summary>
        private String kiesVideoSaveFolder = AllShareConfigurationData.KiesDefaultFolder + "\\" + "Video";
        private String kiesPhotoSaveFolder = AllShareConfigurationData.KiesDefaultFolder + "\\" + "Photo";
        private String kiesAudioSaveFolder = AllShareConfigurationData.KiesDefaultFolder + "\\" + "Audio";

        public String KiesVideoSaveFolder
        {
            get { return kiesVideoSaveFolder; }
            set
            {
                kiesVideoSaveFolder = value;
                OnPropertyChanged("KiesVideoSaveFolder");
            }
        }

        public String KiesPhotoSaveFolder
        {
            get { return kiesPhotoSaveFolder; }
            set
            {
                kiesPhotoSaveFolder = value;
                OnPropertyChanged("KiesPhotoSaveFolder");
            }
        }

        public String KiesAudioSaveFolder
        {
            get { return kiesAudioSaveFolder; }
            set
            {
                kiesAudioSaveFolder = value;
                OnPropertyChanged("KiesAudioSaveFolder");
            }
        }

        public ShowKiesDefaultFolderPopupViewModel()
        {
            // Evaluated left to right, (false != Exists) equals Exists itself, so the whole test
            // is true only when the folder is missing. Only the base folder is created here; the
            // Video, Photo and Audio subfolders are not.
            if (false != Directory.Exists(AllShareConfigurationData.KiesDefaultFolder) == false)
            {
                Directory.CreateDirectory(AllShareConfigurationData.KiesDefaultFolder);
            }
        }
    }
}
