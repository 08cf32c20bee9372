using System;
using static AllShareDMSWrap.NativeMethods;

namespace AllShareDMSWrap
{
    public partial class AllShareDMSAgent
    {
        /// <summary>
        /// Reads the upload folders from the registry, starts the engine with the extension list
        /// (it writes the device description under InstallPath) and announces the server alive.
        /// </summary>
        public unsafe int DmsStart()
        {
            _AudioFolder = GetValueFromReg(UploadAudioKeyName, MyAudio);
            _VideoFolder = GetValueFromReg(UploadVideoKeyName, MyVideo);
            _ImageFolder = GetValueFromReg(UploadImageKeyName, MyImage);

            DMSAppStart(GetValueFromReg("InstallPath", string.Empty), m_FRNAME ?? Environment.MachineName, ExtensionList);
            gServerOnFlag = 1;
            gServerStartCount++;
            m_isRunning = true;
            ContentDirectoryPresenter_sendAlive(ContentDirectoryPresenter_getItemRepository(), 0x66, 0, 0);
            return 1;
        }

        public string GetLocalFilePath(int resourceID)
        {
            return ContentDirectoryPresenter_getLocalPath(resourceID);
        }

        public string GetLocalFilePathByObjID(string objectID)
        {
            return ContentDirectoryPresenter_getLocalPathByObjID(objectID);
        }

        public int GetSUID()
        {
            return ContentDirectoryPresenter_getSystemUpdateID();
        }

        public void SetDmsName(string name)
        {
            m_FRNAME = name;
            SetFriendlyName(name);
        }

        private void SetDmsIcon(string iconPath)
        {
            SetIcon(iconPath);
        }

        /// <summary>
        /// Hands the three upload folders to the engine; false when it cannot use one of them.
        /// </summary>
        private bool UpdateFolders()
        {
            return Autobackup_setFolders(_AudioFolder, _VideoFolder, _ImageFolder) != 0;
        }
    }
}
