/*
 * Drives a separate DirectShow graph that renders a SAMI caption file (.smi or .smil beside the
 * media file) and turns the graph's events into plain caption text. The constructor and
 * SetSubtitleFile both build the graph through BuildGraphSMI. BuildGraphSMI first tears down any
 * earlier graph via CloseInterfaces, then registers a window to receive WM_GRAPHNOTIFY. Play,
 * pause, stop and seek calls reach the graph only while _isSMIFile is set and the matching
 * interface exists, and they log errors instead of throwing. When that message arrives,
 * HandleSMIFile drains the event queue and ParsedString strips markup from each caption event's
 * text.
 */
using System;
using System.Runtime.InteropServices;

using AllShare.Media.Util;
namespace AllShare.Media.DirectShow.MediaPlayers
{
    public class CaptionLibrary
    {
        #region Caption

        /// <summary>
        /// SetNotifyWindow registers this private message value, and HandleSMIFile drains the
        /// events it signals.
        /// </summary>
        private const int WM_GRAPHNOTIFY = 0x8001;

        IGraphBuilder _smiGraphBuilder = null;
        IMediaEventEx _smiEventEx = null;
        IMediaControl _smiCtrl = null;
        IMediaSeeking _smiSeek = null;
        IntPtr _winHandle;

        /// <summary>
        /// Every public control method checks this flag before touching the graph, and
        /// CloseInterfaces cleans up only while it is true.
        /// </summary>
        bool _isSMIFile = false;


        public CaptionLibrary(string fileName, IntPtr windowHandle)
        {
            string szFilepath = "";
            if (!string.IsNullOrEmpty(fileName))
            {
                // Cuts the extension at the last dot, so C:\v\movie.avi gives C:\v\movie. A null
                // or empty fileName leaves the base path empty.
                szFilepath = fileName.Substring(0, fileName.LastIndexOf('.'));
            }
            
            string szSubtitlePath = szFilepath + ".smi";

            _isSMIFile = false;
            _winHandle = windowHandle;

            // .smi is tried before .smil, so the .smi file wins when both exist.
            if (System.IO.File.Exists(szFilepath + ".smi"))
            {
                _isSMIFile = true;
                szSubtitlePath = szFilepath + ".smi";
            }
            else if (System.IO.File.Exists(szFilepath + ".smil"))
            {
                _isSMIFile = true;
                szSubtitlePath = szFilepath + ".smil";
            }

            // When neither caption file exists, no graph is built and IsSubtitleFile reports
            // false.
            if (_isSMIFile == true)
            {
                BuildGraphSMI(szSubtitlePath);
            }
            else
            {
                THNRLogger.Log("[CAPTION PLAYER] Unsupported Caption Format - " + fileName);
            }
        }


        private bool BuildGraphSMI(string smiFilePath)
        {
            // The old graph is released before _isSMIFile is set, because CloseInterfaces does
            // nothing unless that flag is true.
            CloseInterfaces();

            _isSMIFile = true;

            try
            {
                // create a new graph
                _smiGraphBuilder = (IGraphBuilder)new FilterGraph();
                if (_smiGraphBuilder == null)
                {
                    return false;
                }

                // Have the graph builder construct its the appropriate graph automatically
                int hr = _smiGraphBuilder.RenderFile(smiFilePath, null);

                // A failing HRESULT is logged. One specific code is let through so setup
                // continues; any other code is raised, caught below and turned into a false
                // return.
                if (hr < 0)
                {
                    THNRLogger.OutputDebugString("BuildGraphSMI RenderFile result = " + hr.ToString("X"));
                    if (hr != unchecked((int)0x80040266))
                    {
                        Marshal.ThrowExceptionForHR(hr);
                    }
                }

                // The graph object itself is queried for these interfaces. The as-casts leave a
                // field null when the interface is missing, and the public methods check for that.
                _smiSeek = _smiGraphBuilder as IMediaSeeking;
                _smiCtrl = _smiGraphBuilder as IMediaControl;

                _smiEventEx = (IMediaEventEx)_smiGraphBuilder;

                // Graph events are now posted as WM_GRAPHNOTIFY to _winHandle, with lParam zero.
                hr = _smiEventEx.SetNotifyWindow(_winHandle, WM_GRAPHNOTIFY, IntPtr.Zero);

                return true;
            }
            catch (Exception ex)
            {
                THNRLogger.Log("BuildGraphSMI() error! : " + ex.Message);
                return false;
            }
        }

        private void CloseInterfaces()
        {
            try
            {
                if (_isSMIFile == true)
                {
                    if (_smiCtrl != null)
                    {
                        // The graph is stopped first, and then notifications are unhooked by
                        // registering a zero window handle.
                        _smiCtrl.StopWhenReady();
                        _smiCtrl = null;
                    }

                    if (_smiEventEx != null)
                    {
                        _smiEventEx.SetNotifyWindow(IntPtr.Zero, WM_GRAPHNOTIFY, IntPtr.Zero);
                        _smiEventEx = null;
                    }

                    _smiSeek = null;

                    if (_smiGraphBuilder != null)
                    {
                        // The final COM release runs on a background thread, so this method does
                        // not wait for it. The field is cleared at once, so later calls never
                        // reach the old graph.
                        System.Threading.Thread thd = new System.Threading.Thread(releaseComObjectProc);
                        thd.IsBackground = true;
                        thd.Start(_smiGraphBuilder);
                        _smiGraphBuilder = null;
                    }
                    _isSMIFile = false;
                }
            }
            catch (Exception)
            {
                THNRLogger.Log("CloseInterfaces() error!");
            }
        }

        /// <summary>
        /// Thread entry used by CloseInterfaces; arg is the graph builder handed to Thread.Start.
        /// </summary>
        private void releaseComObjectProc(object arg)
        {
            IGraphBuilder graphBuilder = arg as IGraphBuilder;
            System.Runtime.InteropServices.Marshal.ReleaseComObject(graphBuilder);
        }


        /// <summary>
        /// Play, pause and stop have no effect until a caption graph exists, and COM errors are
        /// logged and swallowed.
        /// </summary>
        public void CaptionPlay()
        {
            try
            {
                if (_isSMIFile == true && _smiCtrl != null)
                {
                    _smiCtrl.Run();
                }
            }
            catch (Exception)
            {
                THNRLogger.Log("CaptionPlay() error!");
            }
        }

        public void CaptionPause()
        {
            try
            {
                if (_isSMIFile == true && _smiCtrl != null)
                {
                    _smiCtrl.Pause();
                }
            }
            catch (Exception)
            {
                THNRLogger.Log("CaptionPause() error!");
            }
        }

        public void CaptionStop()
        {
            try
            {
                if (_isSMIFile == true && _smiCtrl != null)
                {
                    _smiCtrl.Stop();
                }
            }
            catch (Exception)
            {
                THNRLogger.Log("CaptionStop() error!");
            }
        }

        /// <summary>
        /// position is an absolute time in the graph's current time format, which defaults to
        /// 100-ns units in DirectShow. The stop position is left unchanged.
        /// </summary>
        public void SetPosition(long position)
        {
            try
            {
                if (_isSMIFile == true && _smiSeek != null)
                {
                    DsLong l = new DsLong(position);

                    _smiSeek.SetPositions(l, AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning);
                }
            }
            catch (Exception)
            {
                THNRLogger.Log("CaptionSetPosition() error!");
            }
        }

        /// <summary>
        /// Both outputs are 0 when no caption graph exists or the query throws, so callers cannot
        /// tell that apart from position zero.
        /// </summary>
        public void GetPosition(out long pCurrent, out long pStop)
        {
            try
            {
                if (_isSMIFile == true && _smiSeek != null)
                {
                    _smiSeek.GetPositions(out pCurrent, out pStop);
                }
                else
                {
                    pCurrent = 0;
                    pStop = 0;
                }
            }
            catch (Exception)
            {
                THNRLogger.Log("CaptionGetPosition() error!");
                pCurrent = 0;
                pStop = 0;
            }
        }

        //Close를 하면 smi를 멈추는 기능 
        // MediaPlayer를 멈추는 시점이 애매함..
        public void CaptionClose()
        {
            // Stops and detaches the caption graph and clears _isSMIFile; the COM release finishes
            // on a background thread.
            CloseInterfaces();
        }

        /// <summary>
        /// Loops GetEvent with a zero timeout until the queue is empty or a call fails. It returns
        /// the parsed text of the last OleEvent seen, or an empty string when there was none.
        /// </summary>
        public string HandleSMIFile(IntPtr lParam)
        {
            int hr = 0;
            EventCode eventCode;
            string captionStr;
            string retCaptionStr = "";

            do
            {
                if (_smiEventEx == null || _isSMIFile == false)
                {
                    break;
                }

                try
                {
                    IntPtr p1, p2;

                    hr = _smiEventEx.GetEvent(out eventCode, out p1, out p2, 0);

                    if (hr != 0)
                    {
                        break;
                    }

                    // For OleEvent both parameters are read as strings, and only p2 is used as the
                    // caption text.
                    string text1 = (eventCode == EventCode.OleEvent) ? Marshal.PtrToStringAuto(p1) : null;
                    string text2 = (eventCode == EventCode.OleEvent) ? Marshal.PtrToStringAuto(p2) : null;

                    if (eventCode == EventCode.OleEvent)
                    {
                        captionStr = text2;
                        retCaptionStr = ParsedString(captionStr);                        
                    }
                    
                    // Parameters are freed for every event type, not only caption events, before
                    // the next GetEvent.
                    hr = _smiEventEx.FreeEventParams(eventCode, p1, p2);
                    
                    if (hr != 0)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    THNRLogger.Log("_smiEventEx Exception : " + ex.Message);
                    break;
                }
            } while (hr == 0);

            return retCaptionStr;
        }


        /// <summary>
        /// Turns &lt;br&gt; into a line break, drops everything up to the first '&gt;', then
        /// removes any remaining tags. For example, "&lt;P Class=X&gt;Hello&lt;br&gt;World" becomes
        /// "Hello\r\nWorld".
        /// </summary>
        private string ParsedString(string captionStr)
        {
            //<br> -> '\r\n'
            int i = captionStr.IndexOf("<br>");

            if (i != -1)
            {
                captionStr = captionStr.Replace("<br>", "\r\n");
                // Collapses a doubled break into one. Only one pass is made, so three breaks in a
                // row leave two.
                captionStr = captionStr.Replace("\r\n\r\n", "\r\n");
            }

            // With no '>' at all, IndexOf returns -1 and the whole string is kept.
            string tmpStr = captionStr.Substring(captionStr.IndexOf('>') + 1);
            string retStr = "";

            if (tmpStr.IndexOf('<') < 0)
            {
                // When no tag remains, a caption that begins with &nbsp; in any letter case counts
                // as blank and yields an empty string.
                if ((tmpStr.Length >= "&nbsp;".Length) && (tmpStr.Substring(0, "&nbsp;".Length).ToLower() == "&nbsp;"))
                {
                    retStr = "";
                }
                else
                {
                    retStr = tmpStr;
                }
            }
            else
            {
                // Example: "<font color=red>Hi</font>" takes two passes, and "Hi" is returned once
                // no '<' is left.
                while (true)
                {
                    // Keeps the text before each '<' and skips to the next '>'. A '<' with no
                    // closing '>' is kept as text along with the rest.
                    int lt = tmpStr.IndexOf('<');
                    int gt = tmpStr.IndexOf('>', lt);
                    if (gt < 0)
                    {
                        retStr += tmpStr;
                        break;
                    }
                    retStr += tmpStr.Substring(0, lt);
                    tmpStr = tmpStr.Substring(gt + 1);
                    if (tmpStr.IndexOf('<') < 0)
                    {
                        retStr = retStr + tmpStr;
                        break;
                    }
                }
            }
            return retStr;
        }

        /// <summary>
        /// Only FileNotFoundException is caught. Opening and closing the file checks that it exists
        /// before the graph is built, and other IO errors reach the caller.
        /// </summary>
        public void SetSubtitleFile(string fileName)
        {
            CloseInterfaces();

            try
            {
                System.IO.FileStream fs = System.IO.File.OpenRead(fileName);
                _isSMIFile = true;
                fs.Close();

                BuildGraphSMI(fileName);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                THNRLogger.Log("SMI File Open Error : " + ex.Message);
                _isSMIFile = false;
            }
        }

        public bool IsSubtitleFile()
        {
            return _isSMIFile;
        }

        #endregion
    }
}
