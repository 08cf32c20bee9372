/*
 * Static table of file-system locations and WPF pack URIs for default device icons, shared by the
 * rest of the program. The paths are built from the per-user roaming application-data folder, the
 * documents folder and the music, pictures and videos folders. The members for photo slides,
 * uploads, the data folder, videos and the player temp folder also create the folders they return.
 * Several static fields call GetAllShareDataPath in their initializers, so the data folder is
 * created on disk when the class's static fields are first initialized. InitializeTempPath is the
 * only member that deletes anything.
 */
using System;
using System.IO;

using Common.Resources;
using Microsoft.Win32;

namespace Common.Util
{
    public class AllShareConfigurationData
    {
        /// <summary>
        /// Recomputed on every read. The path ends with a backslash and the folder is created if
        /// missing. Any failure while checking or creating it makes the getter return null instead
        /// of throwing, so callers must handle null.
        /// </summary>
        public static string PhotoSlideFilePath
        {
            get
            {
                string mFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Quavilor\\AllShare\\PhotoSlide\\";
                try
                {
                    if (!Directory.Exists(mFilePath))
                    {
                        Directory.CreateDirectory(mFilePath);
                    }

                    return mFilePath;
                }
                catch
                {
                    return null;
                }
            }
        }
        
        // my Default values
        public static string DMSDefaultUri = "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_unknown.png";
        /// <summary>
        /// Each plain and _Large pair names the same image file in the 48 and 160 folders of the
        /// DMS set, so renaming an image means updating both fields.
        /// </summary>
        public static string DMSDefaultUri_Large = "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_unknown.png";

        public static string LocalDMSUri = "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_allshare.png";
        public static string LocalDMSUri_Large = "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_allshare.png";

        /// <summary>
        /// The DMR set keeps its large images in a 140 folder rather than 160.
        /// </summary>
        public static string DMRDefaultUri = "pack://application:,,,/AllShareUI;component/Images/Device/DMR/48/imgDevice_unknown.png";
        public static string DMRDefaultUri_Large = "pack://application:,,,/AllShareUI;component/Images/Device/DMR/140/imgDevice_unknown.png";

        public static string LocalPlayerUri = "pack://application:,,,/AllShareUI;component/Images/Device/DMR/48/imgDevice_allshare.png";
        public static string LocalPlayerUri_Large = "pack://application:,,,/AllShareUI;component/Images/Device/DMR/140/imgDevice_allshare.png";

        /// <summary>
        /// Only a 48-pixel controller icon exists; it has no _Large counterpart.
        /// </summary>
        public static string DMCIconUri = "pack://application:,,,/AllShareUI;component/Images/Device/DMC/dmc_48_controller.png";

        // Device class icon
        public static string[] DefaultDeviceIconUri =
        {
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_other.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_pc.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_notebook.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_hhp.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_tablet.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_mp3p.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_bdplayer.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_camcorder.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_camera.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_settopbox.png"
        };

        /// <summary>
        /// Parallel to DefaultDeviceIconUri: both hold ten entries in the same order, so one index
        /// selects the same image at 48 and at 160 pixels. A new kind must be added at the same
        /// position in both arrays.
        /// </summary>
        public static string[] DefaultDeviceIconUri_Large =
        {
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_other.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_pc.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_notebook.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_hhp.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_tablet.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_mp3p.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_bdplayer.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_camcorder.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_camera.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMS/160/imgDevice_settopbox.png"
        };

        /// <summary>
        /// Four DMR images at 48 pixels, with index 0 the _other image, matched position by
        /// position by DefaultPlayerIconUri_Large.
        /// </summary>
        public static string[] DefaultPlayerIconUri =
        {
            "pack://application:,,,/AllShareUI;component/Images/Device/DMR/48/imgDevice_other.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMR/48/imgDevice_tv.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMR/48/imgDevice_pc.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMR/48/imgDevice_notebook.png"
        };

        public static string[] DefaultPlayerIconUri_Large =
        {
            "pack://application:,,,/AllShareUI;component/Images/Device/DMR/140/imgDevice_other.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMR/140/imgDevice_tv.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMR/140/imgDevice_pc.png",
            "pack://application:,,,/AllShareUI;component/Images/Device/DMR/140/imgDevice_notebook.png"
        };

        public static string DefaultChapteringThumbnailUri = "pack://application:,,,/AllShareUI;component/Images/img_default_video.png";

        // DB
        public static string DBName = "AllShareContents.db";
        /// <summary>
        /// Ends with a backslash so a file name such as DBName can be appended directly; this
        /// folder is not created here.
        /// </summary>
        public static string DBPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Quavilor\\AllShare\\DB\\";

        // ================== PIN path 와 PIN.XML파일은 바뀔수 있음(사용자도 디버깅 가능) 따라서 Environment.SpecialFolder.ApplicationData 경로를 이용해서 Path를 얻어온다. 
        public static string PinDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Quavilor/AllShare/";
        /// <summary>
        /// Suffix for the XML file names kept in PinDataPath. That path uses forward slashes, which
        /// Windows path APIs accept alongside the backslashes used elsewhere.
        /// </summary>
        public static string PinDataExtension = "_PinData.xml";

        // Libarary tab에서 On/Off에 관한 XML path
        public static string LibraryAddedDMSListPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Quavilor/AllShare/Library/";

        // PlayList
        public static string PlayListPath = GetAllShareDataPath() + "\\PlayList\\";

        /// <summary>
        /// Builds Documents\Quavilor\AllShare\Upload one level at a time, creating each missing
        /// folder. It throws if a folder cannot be created.
        /// </summary>
        public static string GetAllShareUploadPath()
        {
            // Each level is checked and created in turn, so the whole chain exists afterwards.
            // Unlike GetAllShareDataPath, this tree is rooted in the documents folder
            // (SpecialFolder.Personal), not application data.
            string uploadTempPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Quavilor";
            if (Directory.Exists(uploadTempPath) == false)
            {
                Directory.CreateDirectory(uploadTempPath);
            }

            // 올쉐어 폴더가 없는 경우 생성한다.
            uploadTempPath += "\\" + "AllShare";
            if (Directory.Exists(uploadTempPath) == false)
            {
                Directory.CreateDirectory(uploadTempPath);
            }

            // Upload 폴더가 없는 경우 생성한다.
            uploadTempPath += "\\Upload";
            if (Directory.Exists(uploadTempPath) == false)
            {
                Directory.CreateDirectory(uploadTempPath);
            }

            // No trailing separator, so callers must add one before a file name.
            return uploadTempPath;
        }

        /// <summary>
        /// Returns AppData\Quavilor\AllShare, creating it if needed. The result has no trailing
        /// separator.
        /// </summary>
        public static string GetAllShareDataPath()
        {
            // Same build-up as GetAllShareUploadPath but rooted in roaming application data. The
            // static initializers of PlayListPath, RemoteServerPortPath and PlayerTempPath call
            // this, so a failure here surfaces as a type initialization error on first use of the
            // class.
            string uploadTempPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Quavilor";
            if (Directory.Exists(uploadTempPath) == false)
            {
                Directory.CreateDirectory(uploadTempPath);
            }

            // 올쉐어 폴더가 없는 경우 생성한다.
            uploadTempPath += "\\" + "AllShare";
            if (Directory.Exists(uploadTempPath) == false)
            {
                Directory.CreateDirectory(uploadTempPath);
            }

            return uploadTempPath;
        }

        /// <summary>
        /// These are read once at type initialization, so later changes to the user's known folders
        /// are not picked up.
        /// </summary>
        public static string MyDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        public static string MyMusics = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        public static string MyPictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        /// <summary>
        /// Starting value and cache for MyVideos; the getter overwrites it on each read.
        /// </summary>
        private static string myVideos = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\My Videos";
        public static string MyVideos
        {
            get
            {
                // Any exception in folder creation or registry access goes to the catch, which
                // resets the cache to Documents\My Videos and returns that.
                try
                {
                    // Documents\My Videos is created even when the registry later names a
                    // different folder.
                    if (!Directory.Exists(MyDocuments + "\\My Videos"))
                    {
                        Directory.CreateDirectory(MyDocuments + "\\My Videos");
                    }

                    RegistryKey key = Registry.CurrentUser;
                    if (key != null)
                    {
                        // CreateSubKey opens the current user's Explorer shell-folder key for
                        // writing, creating it if absent.
                        key = key.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\\Shell Folders");

                        if (key != null)
                        {
                            // The cached path is passed as the default, so when the My Video value
                            // is absent the last known path is kept and returned.
                            myVideos = key.GetValue("My Video", myVideos) as string;
                        }
                    }

                    return myVideos;
                }
                catch { myVideos = MyDocuments + "\\My Videos"; return myVideos; }
            }
            
        }

        /// <summary>
        /// Title of the entry that leads back to the parent folder in a browsed list.
        /// </summary>
        public static string ParantFolderName = "..";

        /// <summary>
        /// Folder of the files that publish the remoting ports of the main window and the tray agent.
        /// </summary>
        public static string RemoteServerPortPath = GetAllShareDataPath() + "\\";

        /// <summary>
        /// Folder where the players keep downloaded streams, captions and images.
        /// </summary>
        public static string PlayerTempPath = GetAllShareDataPath() + "\\PlayerTemp\\";

        /// <summary>
        /// Empties the player temp folder left by the last run, creating it if missing.
        /// </summary>
        public static void InitializeTempPath()
        {
            // Deletion is recursive, so every file and subfolder from the previous run is removed.
            // Any exception, for example a file still open, is swallowed and may leave the folder
            // partly emptied or absent.
            try
            {
                if (Directory.Exists(PlayerTempPath))
                {
                    Directory.Delete(PlayerTempPath, true);
                }

                // Recreated right after the delete, so PlayerTempPath exists afterwards whenever
                // no exception occurred.
                Directory.CreateDirectory(PlayerTempPath);
            }
            catch { }
        }

        /// <summary>
        /// Path under the documents folder; unlike the upload path, it is not created here.
        /// </summary>
        public static string KiesDefaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\quavilor\\Kies";
    }
}
