using Microsoft.Win32;

namespace AllShareDMSWrap
{
    /// <summary>
    /// Holds a pointer to a native Autobackup object alongside path setters and an Initialize
    /// method, whose shown bodies perform no work.
    /// </summary>
    public class AutobackupManager
    {
        private unsafe Autobackup* m_autoBackup;

        private void Initialize()
        {
        }

        public void SetImagePath(string path)
        {
        }

        public void SetAudioPath(string path)
        {
        }

        public void SetVideoPath(string path)
        {
        }
    }
}
