/*
 * Shows photos on a DLNA renderer by turning each player call into renderer commands that one
 * background thread runs in order. InjectMedia queues Stop and SetAVTransportURI, and a successful
 * SetAVTransportURI queues Play itself. A one-second timer adds GetTransportInfo and
 * GetPositionInfo polls while the queue is short. The thread exits when the queue empties, and
 * EnqueueMessage starts a new one when needed. Renderer replies and UPnP error codes drive State,
 * error events and whether polling continues.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using DLNA;
using DLNA.Controller.Renderer;
using DLNA.Media;
using System.Timers;
using AllShare.Media.Player.Commands;

namespace AllShare.Media.Player
{
    public class PhotoSlidePlayer : AVPlayerBase
    {

        /// <summary>
        /// member variables
        /// </summary>

        private DMR Renderer;
        /// <summary>
        /// Polling timer. It is created and disposed only under TimerLock, because StartTimer and
        /// StopTimer are called both from caller threads and from the command thread.
        /// </summary>
        private System.Timers.Timer updater;
        public String UDN { get; private set; }
        /// <summary>
        /// Set by DoPlay. GetTransportInfo polls are dropped until then, so polls that run before
        /// the first Play change nothing.
        /// </summary>
        private bool isPlayStarted = false;
        
        private object playerLock = new object();
        private object TimerLock = new object();

        /// <summary>
        /// Guarded by ThreadLock; one command thread drains it in FIFO order.
        /// </summary>
        private Queue<ICommand> MessageQueue = new Queue<ICommand>();
        private Thread MessageExeThread;
        private object ThreadLock = new object();

        /// <summary>
        /// Set after the first UPnP failure in DoGetTransportInfo and never cleared in this class.
        /// Only that first failure raises UNKNOWN and queues a retry.
        /// </summary>
        private bool exceptionAtGetTransportInfo = false;


        public PhotoSlidePlayer(DMR renderer)
        {
            Renderer = renderer;
            UDN = renderer.UDN;
            Win32.OutputDebugString(String.Format("[PhotoSlidePlayer] {0} Created!!", Renderer.FriendlyName));
        }

        /// <summary>
        /// virtual functions
        /// </summary>

        public override void Dispose()
        {
            // The timer is stopped first so no new polls are queued while the queue is cleared.
            // StopMedia then queues a Stop that the command thread sends on its own.
            this.StopTimer();
            Win32.OutputDebugString(String.Format("[PhotoSlidePlayer] {0} Disposed!!", Renderer.FriendlyName));

            ClearAllCommand();

            if (this.State != PlayerState.EJECTED)
            {
                this.StopMedia();
            }
        }

        protected override bool InjectMedia(DlnaMedia media)
        {
            string localURL = string.Empty;
            // Only the first resource's URL is sent. Null media, or media without a usable URL, is
            // rejected before anything is queued.
            if (media != null && media.Resources.Count > 0)
                localURL = media.Resources[0].URL;

            if (string.IsNullOrEmpty(localURL))
                return false;
            // Pending commands from an earlier photo are dropped so that Stop and the new URI run
            // next; polling starts at once.
            ClearAllCommand();
            this.StartTimer();

            EnqueueMessage(new Commands.Stop(this.Renderer));
            EnqueueMessage(new SetAVTransportURIWithoutMetaData(this.Renderer, localURL));

            return true;
        }

        protected override bool PlayMedia()
        {           
            // A renderer that is still switching is reported as busy instead of getting another
            // Play.
            if (State == PlayerState.TRANSITIONING)
            {
                Error = ErrorCode.DMR_BUSY;
                return false;
            }
            EnqueueMessage(new Commands.Play(Renderer));
            return true;
        }

        protected override bool StopMedia()
        {
            // Clearing first puts this Stop ahead of anything that was waiting.
            ClearAllCommand();
            EnqueueMessage(new Commands.Stop(this.Renderer));
            return true;
        }

        protected override bool EjectMedia()
        {
            return true;

        }

        /// <summary>
        /// private functions
        /// </summary>

        private void StartTimer()
        {
            lock (TimerLock)
            {
                if (updater == null)
                {
                    updater = new System.Timers.Timer();
                    updater.Interval = 1000;
                    updater.Elapsed += updater_Elapsed;
                    updater.Start();
                }
            }
        }

        private void StopTimer()
        {
            lock (TimerLock)
            {
                if (updater != null)
                {
                    updater.Elapsed -= updater_Elapsed;
                    updater.Stop();
                    updater.Dispose();
                    updater = null;
                }
            }
        }

        /// <summary>
        /// Each tick adds two commands, but only when fewer than three are waiting, so polling
        /// never pushes the queue above four. Example: 2 waiting becomes 4, and the next tick adds
        /// none.
        /// </summary>
        protected virtual void updater_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (MessageQueue.Count < 3)
            {
                EnqueueMessage(new Commands.GetTransportInfo(this.Renderer));
                EnqueueMessage(new Commands.GetPositionInfo(this.Renderer));
            }
        }

        private void EnqueueMessage(ICommand command)
        {
            lock (ThreadLock)
            {
                MessageQueue.Enqueue(command);
            }
            StartCommandExecution();
        }

        private void StartCommandExecution()
        {
            lock (ThreadLock)
            {
                // A thread that has emptied the queue exits, so a fresh background thread is
                // created whenever none is alive. IsBackground keeps it from holding the process
                // open.
                if (MessageExeThread == null || MessageExeThread.IsAlive == false)
                {
                    MessageExeThread = null;
                    MessageExeThread = new Thread(new ThreadStart(CommandExecuteThreadProc));
                    MessageExeThread.Name = "PhotoSlidePlayer MessageQueue";
                    MessageExeThread.IsBackground = true;
                    MessageExeThread.Priority = ThreadPriority.Highest;
                    MessageExeThread.IsBackground = true;
                    MessageExeThread.Start();
                }
            }
        }

        private void ClearAllCommand()
        {
            lock (ThreadLock)
            {
                this.MessageQueue.Clear();
            }
        }

        /// <summary>
        /// Takes one command at a time under ThreadLock and runs it outside the lock, so enqueuers
        /// never wait on a network call. Commands with no case here, such as GetPositionInfo, are
        /// dequeued and dropped. Any other exception silently ends the thread, and the next
        /// EnqueueMessage starts a new one.
        /// </summary>
        private void CommandExecuteThreadProc()
        {
            try
            {
                while (true)
                {
                    ICommand command;
                    lock (ThreadLock)
                    {
                        if (MessageQueue.Count == 0)
                            break;
                        command = MessageQueue.Dequeue();
                    }
                    switch (command.Command)
                    {
                        case RendererCommand.SetAVTransportURI:
                            DoSetAVTransportURI(command);
                            break;

                        case RendererCommand.Play:
                            DoPlay(command);
                            break;

                        case RendererCommand.Stop:
                            DoStop(command);
                            break;
                            
                        case RendererCommand.GetTransportInfo:
                            DoGetTransportInfo(command);
                            break;
                    }
                }
            }
            catch (ThreadAbortException)
            {
                ClearAllCommand();
            }
            catch (Exception)
            {
                // do nothing.
            }
        }


        private void DoPlay(ICommand command)
        {
            try
            {
            	
                // A PAUSED state is left as is; any other becomes TRANSITIONING until a poll
                // reports the renderer's real state. isPlayStarted is set before Execute, so
                // polling begins even if Play then fails.
                if (this.State != PlayerState.PAUSED)
                {
                    this.State = PlayerState.TRANSITIONING;
                }
				isPlayStarted = true;
                command.Execute();
            }
            catch (UPnPException e)
            {
                int code = e.Code;
                switch (code)
                {
                    // UPnP 705 maps to INVALID_STATE and every other code to DMR_PLAY_ERROR.
                    // Either way polling stops and the player becomes EJECTED.
                    case 705:
                        base.OnErrorOccuredEventRaise(ErrorCode.INVALID_STATE);
                        this.StopTimer();
                        this.State = PlayerState.EJECTED;
                  
						break;

                    default:
                        base.OnErrorOccuredEventRaise(ErrorCode.DMR_PLAY_ERROR);
                        this.StopTimer();
                        this.State = PlayerState.EJECTED;
                   
                        break;
                }
            }
        }

        private void DoSetAVTransportURI(ICommand command)
        {
            try
            {
                command.Execute();
                // Play is queued directly, not through EnqueueMessage, because this runs on the
                // command thread, which dequeues it in the same loop.
                lock (ThreadLock)
                {
                    MessageQueue.Enqueue(new Commands.Play(this.Renderer));
                }
            }
            catch (UPnPException e)
            {
                int code = e.Code;
                switch (code)
                {
                    // Codes 401 and 801 both report access denied, 14 reports a timeout, and
                    // anything else a set-media error. Each stops polling, and no Play is queued.
                    case 401:
                        base.OnErrorOccuredEventRaise(ErrorCode.DMR_SETAVT_ACCESS_DENIE);
                        StopTimer();
                       
                        break;

                    case 14:
                        base.OnErrorOccuredEventRaise(ErrorCode.DMR_SETAVT_TIMEOUT);
                        StopTimer();
                        break;

                    case 801:
                        base.OnErrorOccuredEventRaise(ErrorCode.DMR_SETAVT_ACCESS_DENIE);
                        StopTimer();
                        break;

                    default:
                        base.OnErrorOccuredEventRaise(ErrorCode.DMR_SETMEDIA_ERROR);
                        StopTimer();
                        break;
                }
            }
        }

        private void DoStop(ICommand command)
        {
            try
            {
                command.Execute();
            }
            catch (UPnPException e)
            {
                int code = e.Code;
            }
        }
      
        private void DoGetTransportInfo(ICommand command)
        {
            try
            {
                // Until DoPlay has run, the poll is dropped without contacting the renderer.
                if (isPlayStarted == false)
                    return;

                DLNA.Action ret = command.Execute();
                String CurrentTransportState = ret["CurrentTransportState"].Value;
                String CurrentTransportStatus = ret["CurrentTransportStatus"].Value;
                String CurrentSpeed = ret["CurrentSpeed"].Value;

                // INJECTED, PLAYING and TRANSITIONING keep polling. NO_MEDIA_PRESENT and STOPPED
                // mean EJECTED with Position 0, and polling stops. Any other state, such as
                // PAUSED_PLAYBACK, leaves State unchanged.
                switch (CurrentTransportState.ToUpper())
                {
                    case "INJECTED":
                        this.State = PlayerState.INJECTED;
                        StartTimer();
                        break;
                    case "PLAYING":
                        this.State = PlayerState.PLAYING;
                        StartTimer();
                        break;
                    case "TRANSITIONING":
                        this.State = PlayerState.TRANSITIONING;
                        StartTimer();
                        break;
                    case "NO_MEDIA_PRESENT":
                        this.State = PlayerState.EJECTED;
                        this.Position = 0;
                        StopTimer();
                        break;
                    case "STOPPED":
                        this.State = PlayerState.EJECTED;
                        StopTimer();
                        this.Position = 0;
                        break;
                }
            }
            catch (UPnPException e)
            {
                int code = e.Code;
                // DMP가 GetState을 전송시 Timeout이 발생하는 경우, DMP는 DMR에 문제가 있다고
                // 판단, DMR Object를 Object List에서 제거를 하기 때문에 Network Error에서
                // Timeout으로 변경
                switch (code)
                {
                    // Codes 2 and 14 eject, raise UNKNOWN only on the first failure, stop polling
                    // and drop queued commands. Code 401 stops and drops without an error event.
                    // Other codes change nothing.
                    case 2:
                    case 14:
                        this.State = PlayerState.EJECTED;
                        if (exceptionAtGetTransportInfo == false)
                            base.OnErrorOccuredEventRaise(ErrorCode.UNKNOWN);
                        StopTimer();
                        
                        ClearAllCommand();
                        break;
                    case 401:
                        StopTimer();
                        ClearAllCommand();
                        break;
                    default:
                        break;
                }

                // After the first failure one GetTransportInfo retry is queued, even when the
                // queue was just cleared above. Later failures queue none.
                if (!exceptionAtGetTransportInfo)
                {
                    EnqueueMessage(new Commands.GetTransportInfo(this.Renderer));
                }

                exceptionAtGetTransportInfo = true;
            }
        }


        #region not implemented now. maybe in future. 

        /// <summary>
        /// Reading Duration or SupportMedia throws NotImplementedException. The other members in
        /// this region report failure or 0.
        /// </summary>
        public override long Duration
        {
            get { throw new NotImplementedException(); }
        }

        public override MediaType SupportMedia
        {
            get { throw new NotImplementedException(); }
        }

        protected override bool PauseMedia()
        {
            return false;
        }

        protected override bool SeekMediaByTime(long second)
        {
            return false;
        }

        protected override bool SeekMediaByRate(double position)
        {
            return false;
        }

        protected override double GetCurrentPosition()
        {
            return 0;
        }
        protected override double GetCurrentBufferring()
        {
            return 0;
        }

        protected override double GetVolume()
        {
            return 0;
        }

        protected override bool SetVolume(double value)
        {
            return false;
        }

        public override long GetCurrentPlayingTime()
        {
            return 0;
        }
        #endregion
    }
}
