/*
 * Receives callbacks from the native renderer stack, reads their structures with Marshal and turns
 * most of them into DmrMessage objects wrapping an IDmrMsgExe. Those messages go into one shared
 * queue and run in arrival order on a single background worker thread, which exits once the queue
 * is empty and is started again by the next enqueue. The queue object also serves as the lock for
 * itself and the thread field. Position queries, seek checks and URI setting do part of their work
 * directly on the calling thread and return a status code to the stack, 0 meaning accepted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AllShare.DLNADmrStack;
using DLNA.Media;
using System.Collections;
using System.Threading;
using System.Net;
using System.Text;
using Common.Util;
using AllShare.Media.Player;
using System.Windows;
using AllSharePlayer.DMR.Behavior;
using Common.Resources;

namespace AllSharePlayer.DMR
{

    public class CallBackFunctions : IDmrMessageCallBack, IDisposable
    {
        #region Field
        
        /// <summary>
        /// Null or finished whenever no worker is running; after construction it is read and
        /// replaced only under the MessageQueue lock.
        /// </summary>
        private Thread MessageExeThread;
        /// <summary>
        /// Non-generic queue of DmrMessage, also used as the lock object guarding itself and
        /// MessageExeThread.
        /// </summary>
        private Queue MessageQueue = new Queue();
        /// <summary>
        /// Static, so every instance and the play handler see the same list; DmrPlayMsgExe reads
        /// only its first entry.
        /// </summary>
        public static List<DlnaMedia> PlayItems = new List<DlnaMedia>();

        #endregion

        public CallBackFunctions()
        {
            // This thread is not started here; an unstarted thread reports IsAlive as false, so
            // the first EnqueueMessage replaces it with a new, started one.
            MessageExeThread = new Thread(ExecuteCallbackRun);
            MessageExeThread.IsBackground = true;
            MessageExeThread.Priority = ThreadPriority.AboveNormal;
        }

        public void Dispose()
        {
        }


        #region Callback
        public int CallbackGetPosInfo(IntPtr data)
        {
            // The stack's structure is copied in, its position fields are overwritten and it is
            // copied back, all on the caller's thread without queuing.
            track_info_t posInfo = (track_info_t)Marshal.PtrToStructure(data, typeof(track_info_t));
            int currentPositoin = 0;
            int duration = 0;
            // Seconds become milliseconds, e.g. 12.5 s gives 12500; the values always come from
            // MiniPlayerControllerM, whatever the mini-player flag says.
            currentPositoin = (int)(AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM.CurrentPlayTime * 1000L);
            duration = (int)(AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM.Duration * 1000L);

            posInfo.currentPosition = currentPositoin;
            posInfo.MediaDuration = duration;

            Marshal.StructureToPtr(posInfo, data, true);
            return 0;
        }

        public int CallbackNext(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrNextMsgExe()));
            return 0;
        }

        public int CallbackPause(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrPauseMsgExe()));
            return 0;
        }

        public int CallbackPlay(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrPlayMsgExe()));
            return 0;
        }

        public int CallbackPrev(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrPrevMsgExe()));
            return 0;
        }

        public int CallbackSeek(IntPtr data)
        {
            // Checked before queuing, so the stack receives 710 at once when the controller is not
            // in DMR mode or not playing, and -1 when no controller exists.
            AllShareCore.Models.PlayerControllerModel pcm = null;
            if (RegistryManager.IsMiniPlayerMode)
            {
                pcm = AllShareCore.Models.PlayerMainModel.Instance.LocalPlayerM.PlayControlValues;
            }
            else
            {
                pcm = AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            if (pcm == null)
                return -1;

            if (!pcm.IsDMRMode)
            {
                return 710;
            }
            if (pcm.PlayState != PlayerState.PLAYING)
                return 710;

            dmr_avts_param_t dmrParam = (dmr_avts_param_t)Marshal.PtrToStructure(data, typeof(dmr_avts_param_t));
            EnqueueMessage(new DmrMessage(new DmrSeekMsgExe(dmrParam)));
            return 0;
        }

        public int CallbackSetAvtUri(IntPtr data)
        {
            dmr_avts_param_t param = (dmr_avts_param_t)Marshal.PtrToStructure(data, typeof(dmr_avts_param_t));

            // Metadata is parsed first; when it yields no items the raw URI is wrapped in a
            // placeholder media, and a null URI pointer gives 801.
            List<DlnaMedia> media = DmrSetAvtUriMsgExe.ExtractMediaInfo( param.meta );
            if (media.Count == 0)
            {
                if (param.uri == IntPtr.Zero)
                    return 801;

                string url = Marshal.PtrToStringAnsi(param.uri);
                DlnaMedia mediaInfo = CreateEmptyMedia(url);
                media.Add(mediaInfo);
            }
            else
            {
                if (media == null || media.Count <= 0)
                    return 801;
            }

            // The request is reported to the UI whenever the ask setting is on, even if remote
            // play is then refused below.
            if (AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Remote.IsAskSlidePopupChecked)
            {
                string clientIp = Marshal.PtrToStringAnsi(param.cip);
                // The wide string is turned back into its raw bytes and decoded as UTF-8, so the
                // bytes read up to a two-byte zero are reinterpreted as UTF-8 text.
                string userAgent = Encoding.UTF8.GetString(Encoding.Unicode.GetBytes(Marshal.PtrToStringUni(param.uagent))); //Unicode -> UTF8로 Encoding 필요
                string deviceName = DeviceNameExtractor.GetDeviceNameFromUserAgent(userAgent);

                string title = string.Empty;
                if (media.Count > 0)
                {
                    title = media[0].Title;
                }

                AllShareCore.Models.PlayerMainModel.Instance.NotifyRemotePlayRequested(clientIp, deviceName, title);
            }

            if (AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Remote.IsAllowRemotePlay)
            {
                // The URI is queued for the worker, then the current player volume is written to
                // the stack's rendering-control values.
                EnqueueMessage(new DmrMessage(new DmrSetAvtUriMsgExe(media)));
                UpdateVolumeToDMR();
                return 0;
            }
            return 801;
        }

        private DlnaMedia CreateEmptyMedia(string url)
        {
            // Placeholder media: the unknown-content title, a type taken from the server's
            // Content-Type, and one resource carrying the URL.
            DlnaMedia mediaInfo = new DlnaMedia();
            mediaInfo.Title = Res. XXX_ASH_Content_Unknown;
            mediaInfo.Type = RequestMediaType(url);
            mediaInfo.Resources = new List<DLNA.Media.Resource>();
            DLNA.Media.Resource re = new DLNA.Media.Resource();
            re.URL = url;
            mediaInfo.Resources.Add(re);

            return mediaInfo;
        }

        /// <summary>
        /// Sends a HEAD request on the callback thread, bounded by WebRequestTimeout, and maps
        /// Content-Type by substring in the order audio, image, video; for example "video/mp4"
        /// gives Video.
        /// </summary>
        private ObjectType RequestMediaType(string url)
        {
            string _strContentType = string.Empty;

            HttpWebRequest _oWebRequestImageType = null;
            HttpWebResponse _oHttpWebResponseImageType = null;

            try
            {
                // A non-HTTP URL gives a null cast, which leaves the content type empty and the
                // result Unknown; bad URLs, timeouts and a missing Content-Type header, which
                // makes Contains throw on null, all end in the catch with Unknown.
                _oWebRequestImageType = WebRequest.Create(url) as HttpWebRequest;

                if (_oWebRequestImageType != null)
                {
                    _oWebRequestImageType.UseDefaultCredentials = false;
                    _oWebRequestImageType.Timeout = RegistryManager.WebRequestTimeout;
                    _oWebRequestImageType.Method = "HEAD";

                    _oHttpWebResponseImageType = _oWebRequestImageType.GetResponse() as HttpWebResponse;

                    if (_oHttpWebResponseImageType != null)
                        _strContentType = _oHttpWebResponseImageType.Headers["Content-Type"];
                }

                if (_strContentType.Contains("audio"))
                    return ObjectType.Audio;
                if (_strContentType.Contains("image"))
                    return ObjectType.Image;
                if (_strContentType.Contains("video"))
                    return ObjectType.Video;
                return ObjectType.Unknown;
            }
            catch
            {
                return ObjectType.Unknown;
            }
            finally
            {
                if (_oWebRequestImageType != null)
                    _oWebRequestImageType.Abort();

                if (_oHttpWebResponseImageType != null)
                    _oHttpWebResponseImageType.Close();
            }
        }

        private void UpdateVolumeToDMR()
        {
            // VolumeValue is scaled to the stack's range and truncated by the cast, e.g. 0.5 gives
            // half of MAX_DMVOLUME rounded down.
            ushort vol = (ushort)(AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM.VolumeValue * DmrAPIWrapper.MAX_DMVOLUME);
            dmr_rparam_t val = new dmr_rparam_t();
            val.cmd = (byte)d_cmd_t.R_VOL;
            val.dir = DmrAPIWrapper.D_SET;
            val.inst_id = 0;
            val.channel = 0;
            val.val.us = vol;

            DmrAPIWrapper.UpdateRCSValues(ref val);
        }

        public int CallbackSetPlayMode(IntPtr data)
        {
            return 0;
        }

        public int CallbackStop(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrStopMsgExe()));
            return 0;
        }

        public int CallbackMessage(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrMessageMsgExe()));
            return 0;
        }
                
        public int CallbackHand(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrHandMsgExe()));
            return 0;
        }
         
        public int CallbackMute(IntPtr data)
        {
            try
            {
                dmr_rparam_t param = (dmr_rparam_t)Marshal.PtrToStructure(data, typeof(dmr_rparam_t));
                // Only a set with vflag 2 is queued; any other command, direction or flag returns
                // -1.
                if (param.cmd != (byte)d_cmd_t.R_MUTE)
                {
                    return -1;
                }

                if (param.dir == DmrAPIWrapper.D_SET && param.vflag == 2)
                {
                    EnqueueMessage(new DmrMessage(new DmrMuteMsgExe()));
                    return 0;

                }
                else
                {
                    return -1;
                }
            }
            catch (Exception)
            {
            }
            // A failure while reading the structure is swallowed and still reports 0 to the stack;
            // CallbackVolume does the same.
            return 0;
        }

        public int CallbackPresets(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrPresetsMsgExe()));
            return 0;
        }

        public int CallbackVolume(IntPtr data)
        {
            try
            {
                dmr_rparam_t param = (dmr_rparam_t)Marshal.PtrToStructure(data, typeof(dmr_rparam_t));
                if (param.cmd != (byte)d_cmd_t.R_VOL)
                {
                    return -1;
                }

                // Both D_SET and a zero direction are accepted as a volume change.
                if (param.dir == DmrAPIWrapper.D_SET || param.dir == 0)
                {
                    EnqueueMessage(new DmrMessage(new DmrVolumeMsgExe(param)));
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public int CallbackZoom(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrZoomMsgExe()));
            return 0;
        }

        #endregion //end of Callback functions

        #region private Method
        #region for debugging
        public void print_dmr_rparam_t(dmr_rparam_t param)
        {
        }

        public void print_dmr_avts_param_t(dmr_avts_param_t param, string state)
        {
        }
        #endregion

        #region messages
        /// <summary>
        /// Enqueueing and the worker check share one lock with the worker's empty-queue test, so a
        /// message added while the worker is exiting is either seen by that worker or causes a new
        /// one to start.
        /// </summary>
        private void EnqueueMessage(DmrMessage msg)
        {
            lock (MessageQueue)
            {
                MessageQueue.Enqueue(msg);
                StartMessageExecution();
            }
        }

        /// <summary>
        /// Must run inside the MessageQueue lock; a null or finished thread field is replaced by a
        /// new above-normal background thread, and a live worker is left to pick up the new
        /// message.
        /// </summary>
        private void StartMessageExecution()
        {
            if (MessageExeThread == null || !MessageExeThread.IsAlive)
            {
                MessageExeThread = null;
                MessageExeThread = new Thread(ExecuteCallbackRun);
                MessageExeThread.IsBackground = true;
                MessageExeThread.Priority = System.Threading.ThreadPriority.AboveNormal;
                MessageExeThread.IsBackground = true;
                MessageExeThread.Start();
            }
        }

        /// <summary>
        /// Dequeues under the lock but runs each message outside it, so callbacks can keep
        /// enqueueing while a message executes; messages run one at a time in FIFO order.
        /// </summary>
        private void ExecuteCallbackRun()
        {
            try
            {
                while (true)
                {
                    DmrMessage msg;
                    lock (MessageQueue)
                    {
                        if (MessageQueue.Count == 0)
                        {
                            // Clearing the field under the lock before returning lets the next
                            // enqueue start a fresh worker.
                            MessageExeThread = null;
                            return;
                        }
                        msg = MessageQueue.Dequeue() as DmrMessage;
                    }
                    if (msg != null)
                        msg.Execute();
                }
            }
            catch (Exception ex)
            {
                // An exception from a message ends this worker; messages still queued wait until
                // the next enqueue starts a new one.
                lock (MessageQueue)
                {
                    MessageExeThread = null;
                }
                DLNA.Win32.LogException("Command 수행중 오류가 발생하였습니다.", ex.Message, ex.InnerException);
            }
        }
        #endregion
        #endregion //end of private method
    }
}
