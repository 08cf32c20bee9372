/*
 * Runs a subtitle track beside a video element: it finds the caption source, opens it through a
 * parser, and keeps the parser's position matched to the video plus a user offset. SetVideoView
 * must run first, because it installs the window hook and openCaptionFile fails without that
 * window source. DownloadCaptionFile uses a local file, downloads a known caption URL to a temp
 * file, or sends a HEAD request on a background thread that finds the URL and calls back in. Once
 * a file opens, CaptionPlay starts it and the video position is applied on the UI thread.
 */
using AllShare.Media.CaptionParser;
using AllShare.Media.DirectShow.Controls;
using AllShare.Media.Util;
using Common.Util;
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace AllShare.Media.Player
{
    class VideoCaptionPlayer : IDisposable
    {
        /// <summary>
        /// Parser created by openCaptionFile; while it is null, every playback and position call
        /// does nothing.
        /// </summary>
        private ICaptionParser _caption;
        /// <summary>
        /// User offset; every position passed to the parser has SubtitleSync times 1,000,000 added
        /// to it.
        /// </summary>
        long subtitleSync = 0;
        public long SubtitleSync { get { return subtitleSync; } set { subtitleSync = value; } }
        System.Windows.Threading.DispatcherTimer subtitleSyncLableViewTiemr = null;
        public System.Windows.Threading.DispatcherTimer SubtitleSyncLableViewTiemr { get { return subtitleSyncLableViewTiemr; } set { subtitleSyncLableViewTiemr = value; } }

        [DllImport("user32.dll")]
        static extern int SendMessage(int hWnd, // handle to destination window 
            int hMsg,
            int wParam,
            int lParam);

        [DllImport("user32", CharSet = CharSet.Auto)]
        static extern bool SystemParametersInfo(int uAction, int uParam, ref bool lpvParam, int fuWinIni);

        private const int SPI_SETSCREENSAVEACTIVE = 17;

        /// <summary>
        /// EJECTED until a parser opens, STOPPED after an open or a stop, PLAYING or PAUSED after
        /// those calls; WndProc reads it to decide whether to block power requests.
        /// </summary>
        public PlayerState m_State = PlayerState.EJECTED;
        IntPtr WindowPtr;
        private HwndSource _hWndSource;
        private const int WM_GRAPHNOTIFY = 0x8001;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int WM_WININICHANGE = 0x001A;
        private const int SC_SCREENSAVE = 0xF140;
        private const int SC_MONITORPOWER = 0xF170;

        /// <summary>
        /// Client for the one caption download in flight; starting a new download or stopping
        /// playback cancels it.
        /// </summary>
        private WebClient webClient = null;
        /// <summary>
        /// Temp file that the current download writes to; it is cleared when the download ends,
        /// whatever the result.
        /// </summary>
        private string CaptionPath = "";
        private AllShare.Media.DirectShow.Controls.DLNAMediaUriElement m_VideoView;

        /// <summary>
        /// Subscribers' delegate, handed to the parser when a file opens and fired with empty text
        /// on close. Delegates are immutable, so the parser keeps the handlers attached at open
        /// time, and later add or remove calls do not reach it.
        /// </summary>
        CaptionTextChanged co = null;

        public event CaptionTextChanged OnCaptionTextChanged
        {
            add
            {
                co += value;
            }
            remove
            {
                co -= value;
            }
        }

        public VideoCaptionPlayer()
        {
        }

        public void Dispose()
        {
            m_VideoView = null;
        }

        /// <summary>
        /// Window hook installed by SetVideoView. It only marks screen saver and monitor power
        /// requests handled, and it returns zero for every message, so all other messages go on to
        /// normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {


            if (msg == WM_SYSCOMMAND)
            {
                if (wParam == (IntPtr)SC_MONITORPOWER)
                {
                    // For SC_MONITORPOWER, lParam 1 means low power and 2 means off; the -1 sent
                    // below turns the monitor on.
                    if (lParam == (IntPtr)2 || lParam == (IntPtr)1)
                    {
                        // While a caption file is loaded (any state other than EJECTED), the
                        // monitor power-off request is dropped. It is marked handled.
                        if (m_State != PlayerState.EJECTED)
                        {
                            handled = true;
                            return IntPtr.Zero;
                        }
                        //왜이런지 모르겠지만, Monitor power잘라주지 않으면, powerRequest리스트 첫번째에 들어가면서, 우리가 리스팅 됨.
                        SendMessage(hwnd.ToInt32(), WM_SYSCOMMAND, SC_MONITORPOWER, -1);
                        // The power-off request itself is still swallowed after the power-on
                        // message goes out.
                        handled = true;
                        return IntPtr.Zero;

                    }
                }
                if (wParam == (IntPtr)SC_SCREENSAVE)
                {
                    // Screen saver requests are swallowed while a caption file is loaded. When
                    // nothing is loaded they pass through.
                    if (m_State != PlayerState.EJECTED)
                    {
                        handled = true;
                        return IntPtr.Zero;

                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The hook is installed only once. If the element is not yet in a presented window,
        /// FromVisual returns no HwndSource and the field stays null, so a later call tries again.
        /// </summary>
        public void SetVideoView(AllShare.Media.DirectShow.Controls.DLNAMediaUriElement videoView)
        {
            m_VideoView = videoView;
            if (_hWndSource == null)
            {
                _hWndSource = PresentationSource.FromVisual(videoView) as HwndSource;
                if (_hWndSource != null)
                {
                    _hWndSource.AddHook(new HwndSourceHook(WndProc));
                    WindowPtr = _hWndSource.Handle;
                }
                else
                {
                    Win32.OutputDebugString("VideoCaptionPlayer Error in SetVideoView: Can't get _hWndSource");
                }
            }
        }

        /// <summary>
        /// Errors, including a null media, are logged and not rethrown. A local FilePath is used
        /// first; otherwise a known CaptionURL is downloaded asynchronously; otherwise, with an
        /// OriginalMedia URL, the caption is looked up on a background thread. With none of these,
        /// nothing happens.
        /// </summary>
        public void DownloadCaptionFile(DLNA.Media.DlnaMedia media)
        {
            try
            {
                //Step 1. settings file Download
                if (String.IsNullOrEmpty(media.FilePath))
                {
                    if (string.IsNullOrEmpty(media.CaptionURL))
                    {
                       if(media.OriginalMedia != null && !string.IsNullOrEmpty(media.OriginalMedia.URL))
                        {
                            Thread thread = new Thread(captionDownloadProc) { IsBackground = true };
                            thread.Start(media);
                        }
                    }
                    else
                    {                            
                        // The tick count keeps repeated downloads of the same title apart; e.g.
                        // title "A:B" with extension "smi" gives PlayerTempPath + "A_B" + ticks +
                        // ".smi".
                        CaptionPath = AllShareConfigurationData.PlayerTempPath + ToFileNamePart(media.Title) + DateTime.Now.Ticks.ToString() + "." + ToFileNamePart(media.CaptionExt);
                        
                        // Only one download is kept. The previous client is cancelled and disposed
                        // before a new one is started.
                        if (webClient != null)
                        {
                            webClient.CancelAsync();
                            webClient.Dispose();
                        }

                        // A null Proxy sends the request directly, with no proxy lookup.
                        webClient = new Common.Util.ExtendedWebClient();
                        webClient.Proxy = null;
                        webClient.DownloadFileCompleted += webClient_DownloadFileCompleted;
                        webClient.DownloadFileAsync(new Uri(media.CaptionURL), CaptionPath);
                    }
                }
                else
                {
                    bool b = openCaptionFile(media.FilePath);
                    if (b)
                    {
                        CaptionPlay();
                        // MediaPosition is read on the UI thread, so a caption opened during
                        // playback jumps to where the video already is; a position of zero is
                        // skipped.
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                       {
                           if (m_VideoView != null && m_VideoView.MediaPosition > 0)
                               SetPostion(m_VideoView.MediaPosition);
                       }));
                    }
                    else
                    {
                        AllShareLogger.OutputDebugString("[CAPTION PLAYER] No Caption File - " + media.Title);
                    }
                }
            }
            catch(WebException wex)
            {
                #region log
                Win32.OutputDebugString(wex.ToString());
                #endregion
            }
            catch (Exception e)
            {
                #region log
                Win32.OutputDebugString(e.ToString());
                #endregion
            }
        }

        /// <summary>
        /// Replaces each character that is not allowed in a file name with '_', e.g. "a/b?" becomes
        /// "a_b_"; null or empty input comes back unchanged.
        /// </summary>
        private static string ToFileNamePart(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            char[] invalid = Path.GetInvalidFileNameChars();
            char[] chars = value.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0)
                    chars[i] = '_';
            }
            return new string(chars);
        }

        void webClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A completion from an earlier, replaced client only detaches itself.
            WebClient client = sender as WebClient;
            if (client != null && client != webClient)
            {
                client.DownloadFileCompleted -= webClient_DownloadFileCompleted;
                return;
            }
            // A cancelled or failed download opens nothing, but the path is still cleared and the
            // handler removed below.
            if (!e.Cancelled && e.Error == null && !String.IsNullOrEmpty(CaptionPath))
            {
                bool b = openCaptionFile(CaptionPath);
                if (b)
                {
                    CaptionPlay();
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                   {
                       if (m_VideoView != null && m_VideoView.MediaPosition > 0)
                           SetPostion(m_VideoView.MediaPosition);
                   }));
                }
            }
            CaptionPath = String.Empty;
            if (webClient != null)
                webClient.DownloadFileCompleted -= webClient_DownloadFileCompleted;

        }
        /// <summary>
        /// Runs on a background thread for media that has only a source URL. A HEAD request that
        /// carries getCaptionInfo.sec asks the server where the caption is, and the answer comes
        /// back in the CaptionInfo.sec header. Any request error leaves captionInfo null, which is
        /// logged as no caption.
        /// </summary>
        private void captionDownloadProc(object arg)
        {
            DLNA.Media.DlnaMedia media = arg as DLNA.Media.DlnaMedia;

            string captionInfo = null;
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            try
            {
                request = WebRequest.Create(media.OriginalMedia.URL) as HttpWebRequest;
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Timeout = RegistryManager.WebRequestTimeout;
                request.Headers.Add("getCaptionInfo.sec: 1");
                request.Method = "HEAD";
                if (request != null)
                {
                    response = request.GetResponse() as HttpWebResponse;
                    if (response != null)
                    {
                        captionInfo = response.Headers["CaptionInfo.sec"];
                    }
                }
            }
            catch { }
            finally
            {
                // Abort and Close release the connection on every path, since the HEAD response
                // has no body to read.
                if(request!=null)
                    request.Abort();
                if (response != null)
                    response.Close();
            }
            
            if (!string.IsNullOrEmpty(captionInfo))
            {
                // Keeps the text after the last dot as the extension, e.g. ".../movie.smi" gives
                // "smi"; with no dot, LastIndexOf returns -1 and the whole string is kept.
                string captionExt = captionInfo.Remove(0, captionInfo.LastIndexOf(".") + 1);

                if(SupportedCaptionExtInfo.isSupport(captionExt.ToUpper()))
                {
                    media.CaptionExt = captionExt;
                    media.CaptionURL = captionInfo;
                    // CaptionURL is now set, so this call takes the download branch, and this
                    // thread ends once the download has started.
                    DownloadCaptionFile(media);
                }
                else
                {
                    AllShareLogger.OutputDebugString("[CAPTION PLAYER] Unsupported Caption Format ("+captionExt+") - " + media.Title);
                }
            }
            else
            {
                AllShareLogger.OutputDebugString("[CAPTION PLAYER] No Caption File - " + media.Title);
            }
            
            return;
        }

        /// <summary>
        /// Fails when SetVideoView has not yet found a window source, on an empty path, when the
        /// factory returns no parser, or when it throws. The argument is the caption file path,
        /// passed straight to the factory.
        /// </summary>
        public bool openCaptionFile(string videoFileName)
        {
            if (_hWndSource == null) return false;

            if (String.IsNullOrEmpty(videoFileName))
                return false;

            try
            {

                _caption = CaptionParserFactory.CreateCaptionParser(videoFileName, co);
                if (_caption == null)
                {
                    return false;
                }
                else
                {
                    m_State = PlayerState.STOPPED;
                }
            }
            catch (Exception e)
            {
                OBRARENLogger.Log(e.ToString());

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true even when nothing was open; it returns false only if closing throws.
        /// </summary>
        public bool closeCaptionFile()
        {
            try
            {
                if (_caption != null)
                {
                    _caption.CaptionClose();
                    _caption = null;
                    // Empty text clears whatever caption the subscribers are showing.
                    if (co != null)
                        co(this, "");
                    m_State = PlayerState.EJECTED;
                }

                
            }
            catch (Exception e)
            {
                OBRARENLogger.Log(e.ToString());

                return false;
            }

            return true;
        }

        /// <summary>
        /// Acts only when a parser is open and reports a subtitle file, and it returns true even
        /// when it does nothing. False means the parser threw, and the state is then left
        /// unchanged.
        /// </summary>
        public bool CaptionPlay()
        {
            try
            {
                if (_caption != null && _caption.IsSubtitleFile())
                {
                    _caption.CaptionPlay();
                    m_State = PlayerState.PLAYING;
                    
                }
            }
            catch (Exception e)
            {
                OBRARENLogger.Log(e.ToString());

                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same rules as CaptionPlay; the state becomes PAUSED.
        /// </summary>
        public bool CaptionPause()
        {
            try
            {
                if (_caption != null && _caption.IsSubtitleFile())
                {
                    _caption.CaptionPause();
                    m_State = PlayerState.PAUSED;
                }
            }
            catch (Exception e)
            {
                OBRARENLogger.Log(e.ToString());

                return false;
            }

            return true;
        }

        public bool CaptionStop()
        {
            try
            {
                if (_caption != null && _caption.IsSubtitleFile())
                {
                    _caption.CaptionStop();
                    // A pending caption download is cancelled here, but only when a subtitle file
                    // is open.
                    if (webClient != null)
                    {
                        webClient.CancelAsync();
                        webClient.Dispose();
                        webClient = null;
                    }
                    m_State = PlayerState.STOPPED;
                   
                }
            }
            catch (Exception e)
            {
                OBRARENLogger.Log(e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Zero resets the offset, and any other value is added to it, e.g. offset 2 with a call of
        /// -3 gives -1. The parameter hides the field, so the property holds the stored total. The
        /// new offset is applied at once.
        /// </summary>
        public bool ChangeSubtitleSync(long subtitleSync, long mediaPosition)
        {
            if (_caption != null && _caption.IsSubtitleFile())
            {
                if (subtitleSync == 0)
                {
                    SubtitleSync = 0;
                }
                else
                {
                    SubtitleSync = SubtitleSync + subtitleSync;
                }

                // Example: offset -1 and position 50,000,000 send 49,000,000 to the parser.
                _caption.SetPosition(Convert.ToInt64(mediaPosition + (SubtitleSync*1000000)));

                return true;
            }

            return false;
        }

        public bool SetPostion(long mediaPosition)
        {
            if (_caption != null && _caption.IsSubtitleFile())
            {
                _caption.SetPosition(Convert.ToInt64(mediaPosition + (SubtitleSync*1000000)));

                return true;
            }

            return false;
        }

        /// <summary>
        /// When no subtitle file is open, both outputs are zero and the result is false.
        /// </summary>
        public bool GetPostion(out long pCurrent, out long pStop)
        {
            if (_caption != null && _caption.IsSubtitleFile())
            {
                _caption.GetPosition(out pCurrent, out pStop);

                return true;
            }

            pCurrent = 0;
            pStop = 0;

            return false;
        }
        

        public void OnChangedMediaPosition(long position)
        {
            SetPostion(position);
        }

        /// <summary>
        /// The double is truncated toward zero before use.
        /// </summary>
        public void OnProgressChanged(double position)
        {
            SetPostion((long)position);
        }
    }
}
