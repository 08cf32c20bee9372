/*
 * Checks a remote version manifest for a newer release and, if the user agrees, opens the
 * downloader. Constructing an AllShareUpdateAgent reads the local version and test-mode flag from
 * the registry, then starts an asynchronous download of the manifest to a file in the data folder;
 * all further work runs from the completion handler. That handler parses the major and minor
 * elements into ServerVersion. LiveUpdate then compares it with LocalVersion and queues either an
 * update prompt or, when PopupFlag is set, an up-to-date notice on the WPF dispatcher.
 * LiveUpdateWebClient supplies the per-request timeout and headers for that download.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Threading;
using Common.Resources;
using Common.Util;
using UI.Dialogs;
using UI.ViewUtil;
using System.Net;
using System.IO;
using System.ComponentModel;
using AllShare.XML;

namespace AllShare.LiveUpdate
{
    public class AllShareUpdateAgent
    {
        /// <summary>
        /// When false, the agent shows nothing unless the server version is newer; when true, it
        /// also reports an up-to-date result or a failed download.
        /// </summary>
        private bool PopupFlag = false;
        private LiveUpdateWebClient wclient = null;

        private string ServerURL = @"http://www.vendor.example/global/allshare/pcsw/download/AllShareLiveUpdateVersion.xml";
        /// <summary>
        /// Both versions start as five zero parts so CheckVersion has parseable input before the
        /// manifest arrives; ServerVersion keeps this value until a manifest is parsed.
        /// </summary>
        private string ServerVersion = "0.0.0.0.0";
        private string LocalVersion = "0.0.0.0.0";
        /// <summary>
        /// Shown in the up-to-date notice; Initialize sets it to today's date as year/month/day
        /// without zero padding, and a manifest UpdateDate element replaces it.
        /// </summary>
        private string UpdateDate = "";

        /// <summary>
        /// Local path the manifest is downloaded to and then reread from; set in Initialize.
        /// </summary>
        private string filepath = "";

        /// <summary>
        /// The manifest download starts as part of construction, so results reach the user only
        /// through popups raised from the completion handler.
        /// </summary>
        public AllShareUpdateAgent(bool PopupFlag)
        {
            this.PopupFlag = PopupFlag;
            Initialize();
        }

        /// <summary>
        /// Returns the default five-zero string until a download has completed and parsed.
        /// </summary>
        public string GetServerVersion()
        {
            return ServerVersion;
        }

        private void Initialize()
        {
            try {
                UpdateDate = DateTime.Now.Year + "/" + DateTime.Now.Month + "/" + DateTime.Now.Day;
                LocalVersion = RegistryManager.LocalVersion;
               
                // The test-mode registry flag switches to a separate manifest file on the same
                // server.
                if (RegistryManager.LiveUpdateTestMode)
                {
                    ServerURL = @"http://www.vendor.example/global/allshare/pcsw/download/AllShareLiveUpdateVersionTest.xml";
                }

                filepath = AllShareConfigurationData.GetAllShareDataPath() + @"\AllShareLiveUpdateVersion.xml";
                wclient = new LiveUpdateWebClient();

                // The handler is attached before the download starts so the completion cannot be
                // missed; an exception anywhere in setup is only logged, and then no popup appears
                // at all.
                wclient.DownloadFileCompleted += wclient_DownloadFileCompleted;
                wclient.DownloadFileAsync(new Uri(ServerURL), filepath);
            } catch (Exception ex) {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        private void wclient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                XElement xml;
                string major;
                string minor;
                // DTD processing is prohibited and no resolver is set, so a manifest containing a
                // DTD throws, is logged, and ends the check with no popup.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                try {
                    using (XmlReader reader = XmlReader.Create(filepath, settings))
                    {
                        xml = XElement.Load(reader);
                    }
                    // Expects AllShareVersion with major and minor children under the root; a
                    // missing element yields null, and the resulting exception is logged and
                    // returns silently even when PopupFlag is set.
                    major = xml.Element("AllShareVersion").Element("major").Value;
                    minor = xml.Element("AllShareVersion").Element("minor").Value;
                } catch (Exception ex) {
                    AllShareLogger.OutputDebugString(ex.ToString());
                    return;
                }
                try {
                    // UpdateDate is optional: if it is absent, the empty catch keeps the locally
                    // generated date.
                    UpdateDate = xml.Element("UpdateDate").Value;
                } catch {}
                ServerVersion = major + "." + minor;

                LiveUpdate();
            }
            else
            {
                // On a download error, the up-to-date notice with the local version is shown only
                // when PopupFlag is set, and the error is logged only in that case.
                if (PopupFlag)
                {
                    AllShareLogger.OutputDebugString(e.Error.ToString());
                    Application.Current.Dispatcher.BeginInvoke((Action)delegate
                    {
                        string msg = Res.ASH_Update_Latest + "\n" + Res.ASH_Common_Version + ": " + LocalVersion + "\n" + Res.ASH_Popup_UpdateDate + ": " + UpdateDate;
                        ModalWindowFrame popup = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Common_Update, msg, POPUPOPTION.OK, new DefaultPopupContent());
                        popup.ShowDialog();
                    });
                }
            }
        }

        /// <summary>
        /// Compares LocalVersion against ServerVersion; LESS_THAN means the server is newer. If
        /// called before the manifest is parsed, it compares against the default five-zero string.
        /// </summary>
        public VERSION_RESULT CheckVersion()
        {
            return CheckVersion(LocalVersion, ServerVersion);
        }

        /// <summary>
        /// Orders version1 against version2. Underscores count as dots. A string of five or more
        /// parts is split at its last dot into a System.Version prefix and a suffix that is
        /// compared afterwards. A null argument or any parse failure ends in the catch and returns
        /// FAIL, for example a single number, or more than four parts before the last dot.
        /// </summary>
        private VERSION_RESULT CheckVersion(string version1, string version2)
        {
            try
            {
                version1 = version1.Replace('_', '.');
                version2 = version2.Replace('_', '.');
                if (string.IsNullOrEmpty(version1) || string.IsNullOrEmpty(version2))
                {
                    return VERSION_RESULT.FAIL;
                }

                Version ver1 = null;
                Version ver2 = null;

                string percent1 = null;
                string percent2 = null;

                string[] strInfo = version1.Split(new char[] { '.' });
                if (strInfo.Length >= 5)
                {
                    ver1 = new Version(version1.Substring(0, version1.LastIndexOf(".")));
                    percent1 = version1.Remove(0, version1.LastIndexOf("."));
                }
                else
                {
                    ver1 = new Version(version1);
                }

                strInfo = version2.Split(new char[] { '.' });
                if (strInfo.Length >= 5)
                {
                    ver2 = new Version(version2.Substring(0, version2.LastIndexOf(".")));
                    percent2 = version2.Remove(0, version2.LastIndexOf("."));
                }
                else
                {
                    ver2 = new Version(version2);
                }

                if (ver1 > ver2)
                {
                    return VERSION_RESULT.GREATER_THAN;
                }
                else if (ver1 == ver2)
                {
                    if (string.IsNullOrEmpty(percent1) && string.IsNullOrEmpty(percent2))
                    {
                        return VERSION_RESULT.EQUALS;
                    }
                    else if (string.IsNullOrEmpty(percent1) && !string.IsNullOrEmpty(percent2))
                    {
                        return VERSION_RESULT.LESS_THAN;
                    }
                    else if (!string.IsNullOrEmpty(percent1) && string.IsNullOrEmpty(percent2))
                    {
                        return VERSION_RESULT.GREATER_THAN;
                    }
                    else
                    {
                        int p1, p2;
                        // Substring(1) drops the leading dot so numeric suffixes compare as
                        // numbers: ".45" against ".50" gives 45 vs 50, LESS_THAN, and ".9" ranks
                        // below ".10". If either suffix is not an integer, the whole suffixes are
                        // compared as strings with culture-sensitive CompareTo.
                        int nResult = int.TryParse(percent1.Substring(1), out p1) && int.TryParse(percent2.Substring(1), out p2) ? p1.CompareTo(p2) : percent1.CompareTo(percent2);
                        if (nResult == 0)
                        {
                            return VERSION_RESULT.EQUALS;
                        }
                        else if (nResult > 0)
                        {
                            return VERSION_RESULT.GREATER_THAN;
                        }
                        else if (nResult < 0)
                        {
                            return VERSION_RESULT.LESS_THAN;
                        }
                    }
                }
                else if (ver1 < ver2)
                {
                    return VERSION_RESULT.LESS_THAN;
                }

                return VERSION_RESULT.FAIL;
            }
            catch
            {
                return VERSION_RESULT.FAIL;
            }
        }



        /// <summary>
        /// Runs on whatever thread raised the download completion; every dialog is queued to the
        /// application dispatcher with BeginInvoke, so this method returns before any popup is
        /// shown.
        /// </summary>
        private void LiveUpdate()
        {
            if (CheckVersion() == VERSION_RESULT.LESS_THAN)
            {
                Application.Current.Dispatcher.BeginInvoke((Action)delegate
                {
                    string msg = string.Format(Res.ASH_Popup_ConfirmLatestUpdate2, ServerVersion);
                    ModalWindowFrame modalFrame = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Common_Update, msg, POPUPOPTION.YESNO, true, new DefaultPopupContent());
                    modalFrame.ShowDialog();
                    // Declining does nothing further. Accepting opens the downloader for the
                    // parsed server version, and a Cancel result from that modal window asks the
                    // view model to stop the download.
                    if (modalFrame.ReturnPopupResult == MessageBoxResult.Yes)
                    {
                        try
                        {
                            ViewModel.AllShareDownloaderViewModel downloadVM = new ViewModel.AllShareDownloaderViewModel(GetServerVersion());

                            ModalWindowFrame popup = new ModalWindowFrame(POPUPTYPE.ALLSHARE_DOWNLOAD, downloadVM, new View.AllShareDownloader());
                            popup.ShowDialog();
                            if (popup.ReturnPopupResult == MessageBoxResult.Cancel)
                            {
                                downloadVM.CancelDownload();
                            }
                        }
                        catch (Exception e)
                        {
                            AllShareLogger.OutputDebugString(e.ToString());
                        }
                    }
                });
            }
            else
            {
                // Equal, newer-local and FAIL results all land here, so a failed comparison also
                // shows the up-to-date notice when PopupFlag is set.
                if (PopupFlag)
                {
                    Application.Current.Dispatcher.BeginInvoke((Action)delegate
                    {
                        string msg = Res.ASH_Update_Latest + "\n" + Res.ASH_Common_Version + ": " + LocalVersion + "\n" + Res.ASH_Popup_UpdateDate + ": " + UpdateDate;
                        ModalWindowFrame popup = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Common_Update, msg, POPUPOPTION.OK, new DefaultPopupContent());
                        popup.ShowDialog();
                    });
                }
            }
        }
    }

    /// <summary>
    /// WebClient subclass for the manifest download; WebRequestTimeout is copied once at
    /// construction, so later registry changes do not affect an existing client.
    /// </summary>
    public class LiveUpdateWebClient : WebClient
    {
        public LiveUpdateWebClient()
        {
            TimeOut = RegistryManager.WebRequestTimeout;
        }

        public int TimeOut
        {
            get;
            set;
        }
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // Only plain HttpWebRequest instances get the timeout in milliseconds, the fixed user
            // agent and KeepAlive off; any other request type from the base class passes through
            // unchanged.
            if (request.GetType() == typeof(HttpWebRequest))
            {
                ((HttpWebRequest)request).Timeout = TimeOut;
                (request as HttpWebRequest).UserAgent = "Quavilor AllShare";
                (request as HttpWebRequest).KeepAlive = false;
            }
            return request;
        }
    }
}
