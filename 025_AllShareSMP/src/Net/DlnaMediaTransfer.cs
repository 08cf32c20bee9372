using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.IO;

namespace AllShare.SMP.Net
{
    /// <summary>
    /// 싱글톤으로 접근가능한 Transfer 인터페이스
    /// </summary>
    public partial class DlnaMediaTransfer : ITransferAction, IDisposable
    {
        private static object InstanceLock = new object();

        private static DlnaMediaTransfer _Instance = null;

        /// <summary>
        /// 컴포넌트 초기화
        /// </summary>
        private DlnaMediaTransfer()
        {
            TaskUID = 0;
            Transfer.TransferCompleted += new EventHandler<TransferCompletedEventArgs>(Transfer_TransferCompleted);
            Transfer.TransferProgressChanged += new EventHandler<TransferProgressChangedEventArgs>(Transfer_TransferProgressChanged);
            MediaPlatform.Instance.ServerControlPoint.OnCreateObjectResponseReceived += new CreateObjectResponseReceived(ServerControlPoint_OnCreateObjectResponseReceived);
        }

        #region ITransferAction 멤버

        /// <summary>
        /// Transfer가 시작되었을 때 발생하는 이벤트 핸들러
        /// </summary>
        public event EventHandler<TransferStartedEventArgs> TransferStarted
        {
            // Synchronized on an instance accessor locks on this object, so add and remove calls
            // on all three events are serialized against each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                TransferStartedDelegate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                TransferStartedDelegate -= value;
            }
        }

        /// <summary>
        /// TRansfer 진행률이 변경되었을 때 발생하는 이벤트 핸들러
        /// </summary>
        public event EventHandler<TransferProgressChangedEventArgs> TransferProgressChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                TransferProgressChangedDelegate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                TransferProgressChangedDelegate -= value;
            }
        }

        /// <summary>
        /// Transfer가 완료되었을 때 발생하는 이벤트 핸들러
        /// </summary>
        public event EventHandler<TransferCompletedEventArgs> TransferCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                TransferCompletedDelegate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                TransferCompletedDelegate -= value;
            }
        }

        #endregion

        /// <summary>
        /// Transfer 작업이 진행중인지 나타내는 값
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// 작업 큐에 등록된 Transfer 작업의 개수
        /// </summary>
        public int Count
        {
            get
            {
                if (IsBusy)
                {
                    // The running task has already been dequeued, so while busy it is counted in
                    // addition to the queue.
                    return TaskQueue.Count + 1;
                }
                return TaskQueue.Count;
            }
        }

        /// <summary>
        /// Transfer 이벤트
        /// </summary>
        private EventHandler<TransferStartedEventArgs> TransferStartedDelegate;

        /// <summary>
        /// Transfer 이벤트
        /// </summary>
        private EventHandler<TransferProgressChangedEventArgs> TransferProgressChangedDelegate;

        /// <summary>
        /// Transfer 이벤트
        /// </summary>
        private EventHandler<TransferCompletedEventArgs> TransferCompletedDelegate;

        /// <summary>
        /// 컴포넌트 인스턴스
        /// </summary>
        public static DlnaMediaTransfer Instance
        {
            get
            {
                // The singleton is created lazily under a lock so that the constructor's event
                // subscriptions happen exactly once.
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
        /// 작업순서를 저장하는 큐
        /// </summary>
        private TaskQueue<TransferTask> TaskQueue = new TaskQueue<TransferTask>();

        /// <summary>
        /// 컴포넌트를 초기화할 때 할당되는 오브젝트
        /// </summary>
        private MultiFileTransfer Transfer = new MultiFileTransfer();

        /// <summary>
        /// Queue에 Lock을 걸기위한 오브젝트
        /// </summary>
        private object QueueLockObject = new object();

        /// <summary>
        /// Transfer 작업을 할당하는 UID
        /// </summary>
        private int TaskUID;

        /// <summary>
        /// CreateObject 응답을 대기중인 Task
        /// </summary>
        Dictionary<int, TransferTask> CreateObjectDictionary = new Dictionary<int, TransferTask>();

        /// <summary>
        /// 현재 작업중인 Task 
        /// </summary>
        private TransferTask CurrentTask;

        /// <summary>
        /// Transfer 작업을 처리할 Thread
        /// </summary>
        private Thread TransferThread;

        /// <summary>
        /// CreateObject 응답 대기중 플래그
        /// </summary>
        private bool IsCreateObjectResponseWaiting = false;

        /// <summary>
        /// 이전 진행률. 역행방지
        /// </summary>
        private int PreProgress;

        /// <summary>
        /// 컴포넌트를 목적에 맞게 정리합니다.
        /// </summary>
        public virtual void Dispose()
        {
            // Removing with a new delegate instance works because delegate equality compares the
            // target object and the method.
            Transfer.TransferCompleted -= new EventHandler<TransferCompletedEventArgs>(Transfer_TransferCompleted);
            Transfer.TransferProgressChanged -= new EventHandler<TransferProgressChangedEventArgs>(Transfer_TransferProgressChanged);
            MediaPlatform.Instance.ServerControlPoint.OnCreateObjectResponseReceived -= new CreateObjectResponseReceived(ServerControlPoint_OnCreateObjectResponseReceived);
        }

        /// <summary>
        /// 작업을 큐에 넣는 메서드
        /// </summary>
        /// <param name="mediaSource">Transfer할 원본 주체</param>
        /// <param name="destination">Transfer 목적지</param>
        /// <returns>작업 UID, 실패시 -1</returns>
        public int AddTransferTask(SMPMedia mediaSource, string destination)
        {
            DestType destType = GetDestType(destination);

            // The counter advances even when the destination is rejected below, so UIDs are unique
            // but not contiguous. Because the counter starts at 0, the failure value -1 does not
            // collide with a real UID until the counter overflows.
            int UID = TaskUID++;

            if (destType == DestType.Unknown ||
                destType == DestType.URL)
            {
                return -1;
            }
            TaskQueue.Enqueue(new TransferTask(mediaSource, destination, UID));

            StartTransfer();

            return UID;
        }

        /// <summary>
        /// 작업을 큐에 넣는 메서드
        /// </summary>
        /// <param name="mediaSource">Transfer할 원본 주체</param>
        /// <param name="destDMS">Transfer 목적지 DMS</param>
        /// <param name="localFilePath">업로드할 로컬 파일 경로</param>
        /// <returns>작업 UID, 실패시 -1</returns>
        public int AddTransferTask(SMPMedia mediaSource, string destDMS, string localFilePath)
        {
            DestType srcType = GetDestType(destDMS);

            int UID = TaskUID++;

            if (srcType == DestType.Unknown ||
                srcType == DestType.URL)
            {
                return -1;
            }
            TaskQueue.Enqueue(new TransferTask(mediaSource, destDMS, localFilePath, UID));

            StartTransfer();

            return UID;
        }

        /// <summary>
        /// 지정한 UID의 작업을 취소하는 메서드
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public bool CancelTask(int uid)
        {
            // 현재 작업과 UID가 나나면
            if (CurrentTask != null && CurrentTask.UID == uid)
            {
                // BUGFIX : 18683 업로드 메뉴에서 진행 중 메시지 아이템이 리스트에 남는 현상.
                if (IsBusy)
                {
                    return CancelCurrentTask();
                }
                // The task matches the current one but is no longer busy, so there is nothing left
                // to stop and the cancel is reported as successful.
                return true;
            }
            TransferTask targetTask = null;
            // Only the queue search and removal are done under QueueLockObject. The current-task
            // check above is made without the lock.
            lock (QueueLockObject)
            {
                foreach (TransferTask task in TaskQueue)
                {
                    if (task.UID == uid)
                    {
                        targetTask = task;
                        break;
                    }
                }

                if (targetTask != null)
                {
                    // The result of Remove is returned. An unknown UID, which may already be
                    // finished, counts as a successful cancel.
                    return TaskQueue.Remove(targetTask);
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// 실행중인 모든 작업을 취소합니다.
        /// </summary>
        /// <returns></returns>
        public bool CancelAllAsync()
        {
            // 현재 작업을 취소하고
            bool result = CancelCurrentTask();
            // 작업목록을 비웁니다.
            TaskQueue.Clear();
            // 결과물을 반환합니다.
            return result;
        }

        /// <summary>
        /// 현재 작업을 취소하는 메서드
        /// </summary>
        /// <returns>취소 결과</returns>
        private bool CancelCurrentTask()
        {
            // CreateObject 응답을 기다리는 상태면
            if (IsCreateObjectResponseWaiting)
            {
                // 바쁘지 않은 상태로 수정하고
                IsBusy = false;
                // 응답대기 상태를 해제해서
                IsCreateObjectResponseWaiting = false;
                CreateObjectDictionary.Clear();
                // While waiting for a CreateObject reply no byte transfer is running yet, so the
                // busy and wait flags are reset here to let the queue move on. Transfer.Cancel is
                // still called afterwards, and its result is what gets returned.
                StartTransfer();
            }

            // 현재 작업을 취소해준다.
            return Transfer.Cancel();
        }

        /// <summary>
        /// 작업을 큐에서 꺼내 다운로드 쓰레드 펑션으로 전달하는 메서드
        /// </summary>
        protected virtual void StartDequeueTaskAndDownload()
        {
            if (TaskQueue.Count > 0)
            {
                CurrentTask = TaskQueue.Dequeue();
                PreProgress = 0;

                Win32.OutputDebugString("[TRANSFER] Dequeue : " + CurrentTask.SourceMedia.Title);
                // Transfer 모드를 결정하는 필드.
                DestType destType = GetDestType(CurrentTask.Destination);

                switch (destType)
                {
                    // 로컬 타겟인 경우
                    case DestType.Local:
                        // Transfer 정보 설정
                        OnTransferStarted(new TransferStartedEventArgs(CurrentTask.UID));

                        // The media title becomes the file name, so characters the file system
                        // rejects are replaced with '_' before the extension is added.
                        string fileName = RemoveInvalidChars(CurrentTask.SourceMedia.Title);
                        string filePath = Path.Combine(CurrentTask.Destination, fileName + CurrentTask.SourceMedia.GetExtention());
                        string destPath = GetUniFileName(filePath);

                        IsBusy = true;
                        Transfer.TransferAsync(new Uri(CurrentTask.SourceMedia.OriginalMedia.URL), new Uri(destPath), CurrentTask.UID);
                        break;

                    case DestType.UDN:
                        // An upload task without a local file fails immediately. Started is raised
                        // before Completed so listeners always receive the pair.
                        // OnTransferCompleted then clears IsBusy and calls StartTransfer, which
                        // lets the queue continue.
                        if (String.IsNullOrEmpty(CurrentTask.LocalFilePath))
                        {
                            OnTransferStarted(new TransferStartedEventArgs(CurrentTask.UID));
                            OnTransferCompleted(new TransferCompletedEventArgs(false, new FileNotFoundException(), CurrentTask.UID));
                            return;
                        }

                        OnTransferStarted(new TransferStartedEventArgs(CurrentTask.UID));
                        IsBusy = true;
                        IsCreateObjectResponseWaiting = true;
                        int commandID;
                        MediaPlatform.Instance.ServerControlPoint.CreateObject(CurrentTask.Destination, CurrentTask.SourceMedia, out commandID);
                        // The command ID links the asynchronous CreateObject reply back to this
                        // task. Replies whose ID is not in the dictionary are ignored by the
                        // response handler.
                        CreateObjectDictionary.Add(commandID, CurrentTask);

                        break;
                }
            }
        }

        private static string RemoveInvalidChars(string str)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                str = str.Replace(c, '_');
            }
            return str;
        }

        /// <summary>
        /// 첨자가 포함되지 않은 완성 파일명을 얻습니다.
        /// </summary>
        /// <param name="filePath">원하는 파일의 경로</param>
        /// <returns></returns>
        public static string GetUniFileName(string filePath)
        {
            string extension = Path.GetExtension(filePath);
            // Invalid characters are replaced again here because this public method may be called
            // with names that have not been cleaned.
            string filename = RemvInvldCharForFileName(Path.GetFileNameWithoutExtension(filePath));
            string directory = Path.GetDirectoryName(filePath);
            string orgName = filename;
            int postfix = 0;
            // Existing names are probed with a suffix. For example, if "song.mp3" exists,
            // "song0.mp3" is tried, then "song1.mp3", and so on. The first free name is returned.
            while (File.Exists(Path.Combine(directory, String.Format("{0}{1}", orgName, extension))))
            {
                orgName = String.Format("{0}{1}", filename, postfix++);
            }
            filename = orgName;

            return Path.Combine(directory, String.Format("{0}{1}", filename, extension));
        }

        /// <summary>
        /// 파일명에 들어갈 수 없는 문자를 대체합니다.
        /// </summary>
        /// <param name="filename">대상 파일명</param>
        /// <returns></returns>
        public static string RemvInvldCharForFileName(string filename)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                filename = filename.Replace(c, '_');
            }
            return filename;
        }

        /// <summary>
        /// CreateObject 요청의 응답이 왔을 때 실행되는 핸들러
        /// </summary>
        /// <param name="response"></param>
        private void ServerControlPoint_OnCreateObjectResponseReceived(CreateObjectResponse response)
        {
            // 대기중인 응답이 맞다면
            if (CreateObjectDictionary.ContainsKey(response.CommandID) == false)
            {
                return;
            }
            // 응답 대기 플래그를 지우고
            IsCreateObjectResponseWaiting = false;
            TransferTask task = CreateObjectDictionary[response.CommandID];
            // The entry is removed before any outcome is reported, so a duplicate reply with the
            // same ID is ignored.
            CreateObjectDictionary.Remove(response.CommandID);

            // 오류가 났다면
            if ((int)response.Error != 0)
            {
                Exception ex = new UnknownException();

                switch (response.Error)
                {
                    case AllShare.SMP.Native.SMP_ERROR_CODE.DERR_DESC_NO_XML_DATA:
                        Win32.LogException("[TRANSFER] 해당 DMS가 업로드를 지원하지 않거나, 쓰기 권한 없음");
                        ex = new NotSupportedException();
                        break;
                    // Bugfix 16809 왜인지는 모르지만 잘못된 ERROR CODE가 반환된다.
                    case AllShare.SMP.Native.SMP_ERROR_CODE.DERR_AVT_PLAY_MODE_NOT_SUPPORTED:
                        Win32.LogException("[TRANSFER] 해당 DMS가 지원하지 않는 미디어 포맷");
                        ex = new BadMetaException();
                        break;
                }

                OnTransferCompleted(new TransferCompletedEventArgs(false, ex, task.UID));
                return;
            }

            // 메타 내에 아무 URI도 없다면
            if (String.IsNullOrEmpty(response.ImportURI))
            {
                OnTransferCompleted(new TransferCompletedEventArgs(false, new NotSupportedException(), task.UID));
                return;
            }

            // 만약 속성에 파일이 지정되어있지 않으면
            if (String.IsNullOrEmpty(task.LocalFilePath))
            {
                // 원본 미디어 URL 에서 ImportURI 로 전송한다.
                Transfer.TransferAsync(new Uri(task.SourceMedia.OriginalMedia.URL), new Uri(response.ImportURI), task.UID);
                return;
            }
            // 파일이 있다면 해당 파일을 업로드한다.
            Transfer.TransferAsync(new Uri(task.LocalFilePath), new Uri(response.ImportURI), task.UID);
        }

        /// <summary>
        /// 목적지 타입을 반환하는 메서드
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private DestType GetDestType(string arg)
        {
            string destination = arg.ToLower();
            // The "uuid:" test must run before the Uri parse, because a string such as "uuid:..."
            // is itself a valid absolute URI with a non-file scheme and would otherwise be
            // classified as URL and rejected. The test ignores case and leading spaces. A null
            // argument throws here rather than returning Unknown.
            if (destination.Trim().StartsWith("uuid:"))
            {
                return DestType.UDN;
            }

            try
            {
                // Relative paths and malformed strings make the constructor throw and are reported
                // as Unknown. This means destinations must be absolute paths or absolute URIs.
                Uri uri = new Uri(arg);
                if (uri.IsFile)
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
                return DestType.Unknown;
            }
        }

        /// <summary>
        /// CreateObject가 필요한 경우 반환
        /// </summary>
        /// <param name="source">원본</param>
        /// <param name="dest">타겟</param>
        /// <returns>CreateObject가 필요하면 True반환</returns>
        private bool IsNeedCreateObjectQuery(Uri source, Uri dest)
        {
            // A CreateObject query is needed whenever the destination is not a file, that is, for
            // local-to-server and server-to-server copies. Server-to-local and local-to-local
            // copies need none.
            if (source.IsFile && ! dest.IsFile)
            {
                return true;
            }
            else if (! source.IsFile && dest.IsFile)
            {
                return false;
            }
            else if (! source.IsFile && ! dest.IsFile)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Transfer가 시작했을 때 발생하는 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Transfer_TransferStarted(object sender, TransferStartedEventArgs e)
        {
            OnTransferStarted(e);
        }

        /// <summary>
        /// Transfer의 진행률이 갱신됐을 때 발생하는 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Transfer_TransferProgressChanged(object sender, TransferProgressChangedEventArgs e)
        {
            OnTransferProgressChanged(e);
        }

        /// <summary>
        /// Transfer가 완료되었을 때 발생하는 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Transfer_TransferCompleted(object sender, TransferCompletedEventArgs e)
        {
            OnTransferCompleted(e);
        }
        #region TransferEvents

        /// <summary>
        /// Transfer가 시작되었을 때 발생하는 이벤트 핸들러에 사용할 메서드
        /// </summary>
        /// <param name="e"></param>
        public void OnTransferStarted(TransferStartedEventArgs e)
        {
            Win32.OutputDebugString("[TRANSFER] 시작 : " + e.UID);
            if (TransferStartedDelegate != null)
                TransferStartedDelegate.Invoke(this, e);
        }

        /// <summary>
        /// Transfer Progress 이벤트 핸들러에 사용할 메서드
        /// </summary>
        /// <param name="e"></param>
        public void OnTransferProgressChanged(TransferProgressChangedEventArgs e)
        {
            // Progress values lower than PreProgress are not forwarded. PreProgress is reset to 0
            // each time a task is dequeued.
            if (PreProgress > e.ProgressPercentage)
                return;

            if (TransferProgressChangedDelegate != null)
                TransferProgressChangedDelegate.Invoke(this, e);
        }

        /// <summary>
        /// Transfer가 완료되었을 때 발생하는 이벤트 핸들러에 사용할 메서드
        /// </summary>
        /// <param name="e"></param>
        public void OnTransferCompleted(TransferCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Win32.OutputDebugString("[TRANSFER] 오류 : " + e.UID + " / " + e.Error.Message);
            }
            else
            {
                Win32.OutputDebugString("[TRANSFER] 완료 : " + e.UID);
            }

            // IsBusy is cleared and StartTransfer is called before listeners run, so a completion
            // handler may already see the next task as CurrentTask.
            IsBusy = false;
            StartTransfer();
            if (TransferCompletedDelegate != null)
            {
                // Exceptions thrown by listeners are logged and swallowed so they do not propagate
                // back into the caller that raised the completion, which may be
                // MultiFileTransfer's own event.
                try
                {
                    TransferCompletedDelegate.Invoke(this, e);
                }
                catch (Exception)
                {
                    Win32.OutputDebugString("[TRANSFER] UI 로 이벤트 호출시 오류");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// 메타정보가 맞지 않을 때 발생하는 예외
    /// </summary>
    public class BadMetaException : Exception
    {
        public BadMetaException()
            : base()
        {
        }
    }

    /// <summary>
    /// 원인을 알 수 없는 오류.
    /// </summary>
    public class UnknownException : Exception
    {
        public UnknownException()
            : base()
        {
        }
    }
}
