/*
 * Runs a single shared, queue-based DLNA transfer service. AddTransferTask classifies the
 * destination, rejects kinds it cannot handle, enqueues a TransferTask and signals QueueManual.
 * The worker loop in StartDequeueTaskAndDownload waits on that event and handles tasks one at a
 * time. For each task it raises TransferStarted, then either downloads a media URL to a unique
 * local file or creates an object on the target DMS and sends a local file to its import URI. The
 * transfer module's completion is stored in TransferResult and folded into the TransferCompleted
 * event raised for each dequeued task. CancelTask and CancelAllAsync drop queued tasks or pass the
 * running one to CancelCurrentTask.
 */
namespace AllShareCore.Module
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    using Common.Util;

    using DLNA;
    using DLNA.Controller.Server;
    using DLNA.Media;
    using DLNA.Net.Transfer;

    /// <summary>
    /// DLNA 미디어 다운로드 및 업로드 모듈
    /// </summary>
    public partial class DlnaMediaTransfer : ITransferAction, IDisposable
    {
        #region Field

        /// <summary>
        /// Guards the lazy creation of _Instance in the Instance getter.
        /// </summary>
        private static object InstanceLock = new object();
        private static DlnaMediaTransfer _Instance = null;

        /// <summary>
        /// Shared between callers and the worker thread. AddTransferTask enqueues, the worker loop
        /// dequeues, and CancelTask searches and removes entries while holding QueueLockObject.
        /// </summary>
        private TaskQueue<TransferTask> TaskQueue;
        /// <summary>
        /// Set at each dequeue and not cleared when that task completes. A UID match against it, as
        /// in CancelTask, does not by itself mean a transfer is still running.
        /// </summary>
        private TransferTask CurrentTask;

        /// <summary>
        /// Id counter. Each AddTransferTask call takes the current value and advances it, whether
        /// or not the task is accepted.
        /// </summary>
        private int TaskUID;

        MultiFileTransfer Transfer;     // 전송모듈

        /// <summary>
        /// The last completed event of the transfer module; a failed download or upload is
        /// reported only there.
        /// </summary>
        TransferCompletedEventArgs TransferResult;

        object QueueLockObject;     // 큐의 락오브젝트

        Dictionary<int, TransferTask> CreateObjectDictionary;

        Thread TransferThread;      // 큐에서 Dequeue 하여 전송하는 스레드
        object TransferLockObj;     // 스레드 락오브젝트
        ManualResetEvent QueueManual;       // 큐를 대기시키기 위한 Event 핸들

        /// <summary>
        /// Reset to 0 for every dequeued task. OnTransferProgressChanged drops progress reports
        /// below this value.
        /// </summary>
        private int PreProgress;    // 기존 전송률

        #endregion Field

        #region Event & Delgate

        /// <summary>
        /// 다운로드가 시작 될 때 발생하는 이벤트
        /// </summary>
        public event EventHandler<TransferStartedEventArgs> TransferStarted;

        /// <summary>
        /// 다운로드 진행률이 변경되었을 때 발생한다.
        /// </summary>
        public event EventHandler<TransferProgressChangedEventArgs> TransferProgressChanged;

        /// <summary>
        /// 다운로드가 끝난 이벤트 핸들러
        /// </summary>
        public event EventHandler<TransferCompletedEventArgs> TransferCompleted;

        #endregion Event & Delgate

        #region Public Member

        #region Construct & Destruct

        /// <summary>
        /// DlnaMediaTransfer Singleton 인스턴스
        /// </summary>
        public static DlnaMediaTransfer Instance
        {
            get
            {
                // The whole check-and-create runs under the lock, so concurrent first calls still
                // end up sharing one instance.
                lock (InstanceLock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new DlnaMediaTransfer();
                    }
                    return _Instance;
                }
            }
        }

        /// <summary>
        /// DlnaMediaTransfer에서 사용하는 자원을 해제한다.
        /// </summary>
        public virtual void Dispose()
        {
            // Only the progress handler is detached. A new delegate instance works for removal
            // because delegates compare by target and method.
            this.Transfer.TransferProgressChanged -= new EventHandler<TransferProgressChangedEventArgs>(Transfer_TransferProgressChanged);               
        }
        #endregion Construct & Destruct

        #region Transfer Member

        /// <summary>
        /// 파일 및 컨텐츠 전송
        /// </summary>
        /// <param name="mediaSource">전송할 미디어</param>
        /// <param name="destination">다운로드( 로컬경로 ), 업로드(DMS UDN)에 따라 destination가 달라진다.</param>
        /// <returns>업로드, 다운로드가 시작된 작업</returns>
        public int AddTransferTask(DlnaMedia mediaSource, string destination)
        {
            DestType destType = this.GetDestType(destination);
            // The counter advances before validation, so a rejected call still consumes an id and
            // accepted ids can have gaps.
            int taskUID = this.TaskUID++;
            if (destType == DestType.Unknown || destType == DestType.URL)
            {
                // -1 signals rejection: no task is queued and no event is raised.
                return -1;
            }
            TaskQueue.Enqueue(new TransferTask(mediaSource, destination, taskUID));
            // Wakes the worker thread blocked on QueueManual in StartDequeueTaskAndDownload.
            QueueManual.Set();

            return taskUID;
        }

        /// <summary>
        /// DLNA TransferMediaContent에서 사용할 수 있는 프로토콜로 최종 파일을 다운로드합니다.
        /// </summary>
        /// <param name="mediaSource">전송할 미디어입니다.</param>
        /// <param name="destDMS">업로드 할 DLNA 컨텐츠 디렉토리 서비스의 UDN을 입력합니다.</param>
        /// <param name="localFilePath">업로드할 로컬 파일 경로를 입력합니다. 로컬의 파일을 업로드 하는 경우만 사용합니다.</param>
        /// <param name="device">업로드 대상 DMS 디바이스 객체입니다.</param>
        /// <returns>업로드, 다운로드가 시작된 작업</returns>
        public int AddTransferTask(DlnaMedia mediaSource, string destDMS, string localFilePath, Device device)
        {
            // Same flow as the two-argument overload. The local path and device travel in the task
            // and send it down the upload branch of the worker loop.
            DestType destType = this.GetDestType(destDMS);
            int taskUID = this.TaskUID++;
            if (destType == DestType.Unknown || destType == DestType.URL)
            {
                return -1;
            }
            TaskQueue.Enqueue(new TransferTask(mediaSource, destDMS, localFilePath, taskUID, device));
            QueueManual.Set();

            return taskUID;
        }

        /// <summary>
        /// 지정된 작업의 전송을 취소합니다.
        /// </summary>
        /// <param name="uid">취소할 작업의 UID</param>
        /// <returns></returns>
        public bool CancelTask(int uid)
        {
            // The running task is no longer in the queue, so it is cancelled through
            // CancelCurrentTask instead of being searched for.
            if (this.CurrentTask != null && this.CurrentTask.UID == uid)
            {
                return this.CancelCurrentTask();
            }

            TransferTask cancelTask = null;

            lock (this.QueueLockObject)
            {
                foreach (TransferTask task in this.TaskQueue)
                {
                    if (task.UID == uid)
                    {
                        cancelTask = task;
                        break;
                    }
                }

                if (cancelTask != null)
                {
                    // Returns whatever TaskQueue.Remove reports for the found entry.
                    return this.TaskQueue.Remove(cancelTask);
                }

                // A UID that is neither running nor queued, for example one that already finished,
                // still counts as success.
                return true;
            }
        }

        /// <summary>
        /// 현재 다운로드 중이거나 대기 중인 파일 다운로드를 모두 취소합니다.
        /// </summary>
        /// <returns></returns>
        public bool CancelAllAsync()
        {
            // The running task is cancelled before the queue is cleared. The result reflects only
            // that cancel, not the clearing.
            bool result = this.CancelCurrentTask();
            this.TaskQueue.Clear();

            return result;
        }

        /// <summary>
        /// 대기중인 스레드들을 킵니다
        /// </summary>
        protected virtual void StartDequeueTaskAndDownload()
        {
            while (true)
            {
                // Blocks until AddTransferTask or the recheck below sets the event.
                QueueManual.WaitOne(Timeout.Infinite);

                // Drains the queue before waiting again; each pass of this loop dequeues one task.
                while (this.TaskQueue.Count > 0)
                {
                    bool isSucccess = false;
                    Exception error = null;

                    int uid = 0;

                    try
                    {
                        // 큐 얻기
                        CurrentTask = this.TaskQueue.Dequeue();
                        uid = CurrentTask.UID;
                        isSucccess = false;
                        error = null;
                        // Starts each task with a progress floor of 0 for
                        // OnTransferProgressChanged.
                        PreProgress = 0;

                        Win32.LogMessage("[TRANSFER] Dequeue : " + CurrentTask.SourceMedia.Title);

                        DestType destType = this.GetDestType(CurrentTask.Destination);

                        // 다운로드 시작 이벤트
                        OnTransferStarted(new TransferStartedEventArgs(uid));

                        // Local destinations download and UDN destinations upload. Anything else
                        // does nothing and is reported as completed without an error.
                        switch (destType)
                        {
                            // HDD 나 CD 에토
                            case DestType.Local:
                                {
                                    // 로컬로 다운로드
                                    string fileName = RemoveInvalidChars(CurrentTask.SourceMedia.Title);
                                    // The sanitized title becomes the file name, so a title like
                                    // A/B turns into A_B. It is followed by the media's extension
                                    // and placed inside the destination folder.
                                    string destFilePath = Path.Combine(CurrentTask.Destination, fileName + CurrentTask.SourceMedia.GetExtention());
                                    string targetFilePath = GetUniFileName(destFilePath);
                                    // The source is the media's original URL and the target is a
                                    // file URI. Any failure for this uid is picked up from
                                    // TransferResult after the switch.
                                    this.Transfer.Transfer(new Uri(CurrentTask.SourceMedia.OriginalMedia.URL), new Uri(targetFilePath), uid);
                                    break;
                                }
                            // 기기
                            case DestType.UDN:
                                {
                                    // Only tasks created with a local file path upload. A UDN task
                                    // without one transfers nothing and completes with no error.
                                    if (!string.IsNullOrEmpty(CurrentTask.LocalFilePath))
                                    {
                                        // 로컬의 파일을 업로드
                                        var dms = CurrentTask.device as DMS;
                                        // Uploading needs a DMS. Any other device type ends the
                                        // task with NotSupportedException, and break leaves the
                                        // switch.
                                        if (dms == null)
                                        {
                                            error = new NotSupportedException();
                                            break;
                                        }
                                        try
                                        {
                                            try
                                            {
                                                // 미디어가 avi인 경우 해당 단말과 지원하는 포멧이 있는지 확인 후 제거

                                                if (CurrentTask.SourceMedia.OriginalMedia != null)
                                                {
                                                    // For AVI sources, the server's protocol info is
                                                    // checked so that resources with the original AVI
                                                    // mimetype can be dropped before the object is
                                                    // created.
                                                    if (CurrentTask.SourceMedia.OriginalMedia.Mimetype.Contains("video/avi"))
                                                    {
                                                        string protocolInfo = GetProtocolInfo(dms);
                                                        string orgMeditType = CurrentTask.SourceMedia.OriginalMedia.Mimetype;

                                                        // An empty protocol string, including the one
                                                        // returned after an error, skips the filtering and
                                                        // keeps all resources.
                                                        if (!string.IsNullOrEmpty(protocolInfo) && !IsSupportedProtocolInfo(protocolInfo, CurrentTask.SourceMedia.OriginalMedia.Mimetype))
                                                        {
                                                            AllShareLogger.OutputDebugString("Not Supported MimeType for upload");
                                                            bool isPhotoChanged = false;

                                                            List<Resource> list = new List<Resource>();
                                                            foreach (Resource res in CurrentTask.SourceMedia.Resources)
                                                            {
                                                                // Keeps every resource whose mimetype differs from
                                                                // the original. For example, with resources
                                                                // video/avi and video/mp4, only video/mp4 is kept.
                                                                if (!orgMeditType.Equals(res.Mimetype))
                                                                {
                                                                    list.Add(res);
                                                                    isPhotoChanged = true;
                                                                }
                                                            }

                                                            // Resources are replaced, on the media returned by
                                                            // Clone, only when at least one alternative was
                                                            // found. If all resources share the original
                                                            // mimetype, the media stays as it was.
                                                            if (isPhotoChanged)
                                                            {
                                                                CurrentTask.SourceMedia = CurrentTask.SourceMedia.Clone();
                                                                CurrentTask.SourceMedia.Resources.Clear();
                                                                foreach (Resource res in list)
                                                                {
                                                                    CurrentTask.SourceMedia.Resources.Add(res);
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // Failures in this filtering step are only logged,
                                                // so the upload still proceeds.
                                                AllShareLogger.OutputDebugString("Exception at StartDequeueTaskAndDownload: " + e.ToString());
                                            }

                                            // Creates the item on the DMS. The ImportURI in the
                                            // response is where the file bytes are sent.
                                            CreateObjectResponse response = dms.CreateObject(CurrentTask.SourceMedia);
                                            // Without an import URI there is nowhere to send the
                                            // file, so the task fails with NotSupportedException.
                                            if (string.IsNullOrEmpty(response.ImportURI)) 
                                            {
                                                error = new NotSupportedException();
                                                break;
                                            }
                                            if (string.IsNullOrEmpty(CurrentTask.LocalFilePath))
                                            {
                                                this.Transfer.Transfer(new Uri(CurrentTask.SourceMedia.OriginalMedia.URL), new Uri(response.ImportURI), uid);
                                            }
                                            else
                                            {
                                                // The local file is sent to the import URI.
                                                // Completion for this uid arrives through
                                                // TransferResult.
                                                this.Transfer.Transfer(new Uri(CurrentTask.LocalFilePath), new Uri(response.ImportURI), uid);
                                            }
                                        }
                                        catch (DLNA.UPnPException e)
                                        {
                                            // Code 401 becomes UnauthorizedAccessException. Code
                                            // 500 and every other code become
                                            // NotSupportedException, and the UPnP description is
                                            // only logged.
                                            switch (e.Code)
                                            {
                                                case 401:
                                                    error = new UnauthorizedAccessException(); 
                                                    break;
                                                case 500:
                                                    error = new NotSupportedException();
                                                    break;
                                                default:
                                                    error = new NotSupportedException();
                                                    break;
                                            }
                                            AllShareLogger.OutputDebugString(e.Description);
                                        }
                                    }
                                    break;
                                }
                            case DestType.Unknown:
                            default:
                                {
                                    break;
                                }
                        }

                        // Folds in the transfer module's own result only if it belongs to this
                        // uid. A stale result from an earlier task is ignored, and an error
                        // already set for this task takes precedence.
                        if (error == null && this.TransferResult != null && this.TransferResult.UID == uid)
                        {
                            error = this.TransferResult.Error;
                        }
                    }
                    // Cancel 한경우
                    catch (ThreadAbortException e)
                    {
                        // Reports the aborted task once, with the flag set and the abort as the
                        // error, then returns, which ends the worker loop.
                        isSucccess = true;
                        error = e;
                        OnTransferCompleted(new TransferCompletedEventArgs(isSucccess, error, uid));
                        return;
                    }
                    // 기타 오류 발생
                    catch (Exception e)
                    {
                        // Any other exception, including one from Dequeue or a TransferStarted
                        // subscriber, is logged and reported as this task's error. The uid stays 0
                        // if Dequeue itself failed, and the loop continues with the next task.
                        AllShareLogger.OutputDebugString(e.ToString());
                        isSucccess = false;
                        error = e;
                    }

                    // Raised once per pass, outside the try. OnTransferCompleted catches
                    // subscriber exceptions so they cannot escape and end this loop.
                    OnTransferCompleted(new TransferCompletedEventArgs(isSucccess, error, uid));
                }

                // The queue was empty at the check above; a task added since then, or by the next
                // AddTransferTask, sets the event again.
                QueueManual.Reset();
                // Without this recheck, a Set from AddTransferTask landing between the drain and
                // the Reset would be erased, and that task would wait for the next add.
                if (this.TaskQueue.Count > 0)
                {
                    QueueManual.Set();
                }
            }
        }

        private string GetProtocolInfo(DMS dms)
        {
            try
            {
                if (dms != null)
                {
                    // Queries the server's ConnectionManager for its protocol info and takes the
                    // value of the Source argument.
                    DLNA.Action action = DLNA.Controller.ConnectionManager.GetProtocolInfo(dms);
                    if (action["Source"] != null)
                    {
                        return action["Source"].Value;
                    }
                }

                // A null server or a missing Source argument gives an empty string, the same as an
                // exception does.
                return string.Empty;
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("Error at GetProtocolInfo(): " + e.ToString());
                return string.Empty;
            }
        }

        private bool IsSupportedProtocolInfo(string protocolInfo, string minetype)
        {
            // Plain case-sensitive substring test. For example, http-get:*:video/avi:* contains
            // video/avi, so it passes.
            if (protocolInfo.Contains(minetype))
            {
                return true;
            }
            return false;
        }

        private static string RemoveInvalidChars(string str)
        {
            // Replaces each character the platform forbids in file names with an underscore. For
            // example, a/b?c becomes a_b_c on Windows.
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                str = str.Replace(invalidFileNameChar, '_');
            }

            return str;
        }

        public static string GetUniFileName(string filePath)
        {
            string ext = Path.GetExtension(filePath);
            // Only the name part is sanitized; the directory and extension are kept as given.
            string filename = RemvInvldCharForFileName(Path.GetFileNameWithoutExtension(filePath));
            string directory = Path.GetDirectoryName(filePath);

            string ret = filename;
            int i = 0;

            // Tries the bare name first, then appends 0, 1, 2 and so on. With song.mp3 and
            // song0.mp3 present, the loop yields song1 and the result is song1.mp3.
            while (File.Exists(Path.Combine(directory, string.Format("{0}{1}", ret, ext))))
            {
                ret = string.Format("{0}{1}", filename, i++);
            }

            filename = ret;
            return Path.Combine(directory, string.Format("{0}{1}", filename, ext));
        }

        public static string RemvInvldCharForFileName(string filename)
        {
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                filename = filename.Replace(invalidFileNameChar, '_');
            }

            return filename;
        }

        private DestType GetDestType(string arg)
        {
            // Lowercasing and trimming make an argument such as " UUID:x" count as a UDN. A null
            // argument throws here, outside the try.
            string value = arg.ToLower();
            if (value.Trim().StartsWith("uuid:"))
            {
                return DestType.UDN;
            }

            try
            {
                // Absolute Windows paths and file: URIs are Local. Other absolute URIs, such as
                // http ones, are URL.
                Uri url = new Uri(arg);
                if (url.IsFile)
                {
                    return DestType.Local;
                }
                else
                {
                    return DestType.URL;
                }
            }
            catch
            {
                // Text the Uri constructor rejects, such as a relative path or an empty string, is
                // Unknown.
                return DestType.Unknown;
            }
        }

        // 다운로드 할 때 CreateObjectQuery 를 해야하는가 판단한다.
        private bool IsNeedCreateObjectQuery(Uri source, Uri dest)
        {
            // 서버에서 단말로 다운로드
            if (source.IsFile && !(dest.IsFile))
            {
                // Across the four branches, the result equals !dest.IsFile: true for any remote
                // destination and false for any local file, whatever the source.
                return true;
            }
            // 단말에서 서버로 업로드 
            else if (!(source.IsFile) && dest.IsFile)
            {
                return false;
            }
            // 서버에서 서버로 다운로드
            else if (!(source.IsFile) && !(dest.IsFile))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion Transfer Member

        /// <summary>
        /// 진행률 변경 이벤트를 발생시킨다.
        /// </summary>
        /// <param name="sender">이벤트 호출자</param>
        /// <param name="e">이벤트 인자</param>
        private void Transfer_TransferProgressChanged(object sender, TransferProgressChangedEventArgs e)
        {
            // Passes the module's progress straight on; filtering happens in
            // OnTransferProgressChanged.
            OnTransferProgressChanged(e);
        }

        private void Transfer_TransferCompleted(object sender, TransferCompletedEventArgs e)
        {
            // Stores only the latest completion. The worker compares its UID with the task it just
            // ran before using its Error.
            this.TransferResult = e;
        }

        #region Event Raise
        /// <summary>
        /// 다운로드 시작 이벤트 호출
        /// </summary>
        /// <param name="e">이벤트 인자</param>
        public void OnTransferStarted(TransferStartedEventArgs e)
        {
            Win32.LogMessage("[TRANSFER] 시작 : " + e.UID);

            if (TransferStarted != null)
            {
                this.TransferStarted(this, e);
            }
        }

        /// <summary>
        /// 진행률 변경 이벤트를 호출한다.
        /// </summary>
        /// <param name="e">이벤트 인자</param>
        public void OnTransferProgressChanged(TransferProgressChangedEventArgs e)
        {
            // Reports whose percentage is below PreProgress are dropped. With the floor at 0, only
            // negative values are filtered.
            if (PreProgress > e.ProgressPercentage)
                return;

            if (TransferProgressChanged != null)
            {
                this.TransferProgressChanged(this, e);
            }
        }

        /// <summary>
        /// 다운로드 끝난 이벤트 호출
        /// </summary>
        /// <param name="e">이벤트 인자</param>
        public void OnTransferCompleted(TransferCompletedEventArgs e)
        {
            // Logs the error message when there is one, otherwise a completion line, before
            // notifying subscribers.
            if (e.Error != null)
            {
                Win32.LogMessage("[TRANSFER] 오류 : " + e.UID + " / " + e.Error.Message);
            }
            else
            {
                Win32.LogMessage("[TRANSFER] 완료 : " + e.UID);
            }

            if (TransferCompleted != null)
            {
                // Subscriber exceptions are logged and swallowed so they cannot end the worker
                // thread. A throwing subscriber still stops later ones in the invocation list from
                // running.
                try
                {
                    this.TransferCompleted(this, e);
                }
                catch (Exception)
                {
                    Win32.LogMessage("[TRANSFER] UI 로 이벤트 호출시 오류");
                }
            }
        }
        #endregion Event Raise

        #endregion Public Member
    }
}
