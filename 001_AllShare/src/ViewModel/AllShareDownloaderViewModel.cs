/*
 * Downloads an update setup executable from the URL stored in RegistryManager.LatestAllShare into
 * an application-data folder, and publishes progress and status text for binding. When the
 * download succeeds it launches the downloaded file and ends the process. CMD_Open instead stops
 * any playing player, launches the file at filePath, and exits. CancelDownload aborts the
 * transfer, which the completion handler logs.
 */
using System;
using Common.Util;
using System.Windows.Input;
using System.Net;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using AllShare.Media.Util;
using AllShareCore.Models;



using AllShare.Media.Player;

using UI.ViewUtil;

namespace AllShare.ViewModel
{
    public class AllShareDownloaderViewModel : ViewModelBase
    {
        /// <summary>
        /// One client is shared by the constructor's download and CancelDownload.
        /// </summary>
        private WebClient client;
        private double transferProgress;
        private int progressPercentage;
        private string information;
        private string fileName;
        public string filePath;
        private string serverVersion;

        private RelayCommand cmd_Open;

        public double TransferProgress
        {
            get
            {
                return transferProgress;
            }
            set
            {
                transferProgress = value;
                OnPropertyChanged("TransferProgress");
            }
        }
        public int ProgressPercentage
        {
            get
            {
                return progressPercentage;
            }
            set
            {
                progressPercentage = value;
                OnPropertyChanged("ProgressPercentage");
            }
        }
        public string Information
        {
            get
            {
                return information;
            }
            set
            {
                information = value;
                OnPropertyChanged("Information");
            }
        }
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
                OnPropertyChanged("FileName");
            }
        }
        public string ServerVersion
        {
            get
            {
                return serverVersion;
            }
            set
            {
                serverVersion = value;
                OnPropertyChanged("ServerVersion");
            }
        }
        public String downloadPath = "";

        public AllShareDownloaderViewModel(String version)
        {
            ServerVersion = Common.Resources.Res.ASH_Common_Version + ": " + version;

            client = new WebClient();
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);

            char[] split = { '.', '_' };
            string[] splitVersion = version.Split(split);
            if (splitVersion.Length == 5)
            {
                FileName = "AllShare_" + splitVersion[0] + "." + splitVersion[1] + "." + splitVersion[2] + "." + splitVersion[3] + "_" + splitVersion[4] + ".exe";

                string tempDownloadInfoString = Common.Resources.Res.ASH_Popup_UpdateFileDownloading;
                // The "({0}/{1})" counter placeholder is removed because no file counts are shown
                // during this download.
                Information = tempDownloadInfoString.Replace("({0}/{1})", "");

                // The download target is a fixed subfolder of the user's roaming application-data
                // folder, joined with the built file name.
                string baseURL = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Quavilor\\AllShare\\";
                downloadPath = baseURL + FileName;
            }
            else
            {
                filePath = null;
            }

            if (String.IsNullOrEmpty(downloadPath))
            {
                return;
            }

            client.DownloadFileAsync(new Uri(RegistryManager.LatestAllShare), downloadPath);
        }
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The percentage is computed from the byte counts and truncated to an int. For
            // example, 512 of 2048 bytes gives 25. ProgressPercentage carries the client's own
            // figure.
            TransferProgress = (int)((double)e.BytesReceived / (double)e.TotalBytesToReceive * 100);
            ProgressPercentage = e.ProgressPercentage;
        }

        /// <summary>
        /// Handles three outcomes: cancelled (log only), success, or error (log only). On success
        /// the downloaded file is started through the shell, and after a 100 ms pause the process
        /// exits with code -1. Any exception along the way is logged and the application keeps
        /// running.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled)
                {
                    AllShareLogger.OutputDebugString("Downloading is canceled");
                }
                else if (e.Error == null)
                {
                    Information = Common.Resources.Res.ASH_Content_Completed_Download + " " + Common.Resources.Res.ASH_Update_ConfirmUpdate;

                    Process myProcess = new Process
                    {
                        StartInfo = { FileName = downloadPath, Arguments = "", UseShellExecute = true }
                    };
                    myProcess.Start();
                    Thread.Sleep(100);
                    Environment.Exit(-1);
                }
                else
                {
                    AllShareLogger.OutputDebugString("Fail to download the setup file");
                }
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        #region ICommand

        /// <summary>
        /// Created on first access and reused on later reads. The command ignores its parameter.
        /// </summary>
        public ICommand CMD_Open
        {
            get
            {
                if (cmd_Open == null)
                {
                    cmd_Open = new RelayCommand(param =>
                    {
                        this.COMMAND_Open();
                    });
                }

                return cmd_Open;
            }
        }

        /// <summary>
        /// Every playing player is stopped before the file at filePath is launched through the
        /// shell, and then the process exits with -1. If the launch throws, the exception is logged
        /// and the application stays open.
        /// </summary>
        public void COMMAND_Open()
        {
            try
            {
                if (IsOnPlaying())
                {
                    foreach (PlayerElementModel model in PlayerMainModel.Instance.PlayerListM)
                    {
                        if (model.PlayControlValues.PlayState == PlayerState.PLAYING)
                        {
                            model.PlayControlValues.Stop();
                        }
                    }
                }
                Process myProcess = new Process
                {
                    StartInfo = { FileName = filePath, Arguments = "", UseShellExecute = true }
                };
                myProcess.Start();
                Thread.Sleep(100);
                Environment.Exit(-1);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        #endregion
        #region Helper
        /// <summary>
        /// Returns true as soon as any player reports PLAYING. Used by COMMAND_Open to decide
        /// whether the stop pass is needed.
        /// </summary>
        private bool IsOnPlaying()
        {
            foreach (PlayerElementModel model in PlayerMainModel.Instance.PlayerListM)
            {
                if (model.PlayControlValues.PlayState == PlayerState.PLAYING)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// The cancellation reaches client_DownloadFileCompleted with Cancelled set, which only
        /// logs it.
        /// </summary>
        public void CancelDownload()
        {
            client.CancelAsync();
        }
    }
}
