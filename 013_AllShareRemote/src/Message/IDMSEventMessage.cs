/*
 * Defines the serializable event messages. Each subclass fixes its E_EventType in its constructor,
 * so a receiver can switch on EventType and then cast to the concrete class to read its payload.
 * The messages cover backup start, completion, HTTP upload and object creation, wake-up, download
 * start and completion, bare HTTP/UPnP markers, system-off, and a backup finished by another
 * application. None of these constructors assigns DestinationType, so it keeps the enum's default
 * unless the sender sets it. Being Serializable, each instance crosses a process boundary as a
 * copy.
 */
using System;

namespace AllShareRemote.Message
{
    [Serializable]
    public class IDMSEventMessage
    {
        /// <summary>
        /// Every subclass constructor sets this; an IDMSEventMessage created directly keeps the
        /// enum's default value.
        /// </summary>
        public E_EventType EventType;
        public E_DestinationType DestinationType;
    }


    #region AutoBackup 
    [Serializable]
    public class AutoBackupStartedEvent : IDMSEventMessage
    {
        /// <summary>
        /// String payload fields start as empty strings rather than null, numeric fields start at
        /// zero and flags at false, so a message is readable even when the sender fills in only
        /// part of it.
        /// </summary>
        public string IP = "";
        public int PORT;
        public string Element = "";
        public int ContentCount;
        public bool SystemOff;

        public AutoBackupStartedEvent()
        {
            this.EventType = E_EventType.AutoBackupStarted;
        }

    }

    [Serializable]
    public class AutoBackupCompletedEvent : IDMSEventMessage
    {
        public string IP = "";
        public int PORT;
        public int ContentCount;
        public bool SystemOff;
        public int ErrorCode;

        public AutoBackupCompletedEvent()
        {
            this.EventType = E_EventType.AutoBackupCompleted;
        }
    }
    [Serializable]
    public class AutoBackupHttpPostEvent : IDMSEventMessage
    {
        public int Status;
        public string FilePath = "";
        public long ContentLength;

        public AutoBackupHttpPostEvent()
        {
            this.EventType = E_EventType.AutoBackupHttpPost;
        }
    }

    [Serializable]
    public class AutoBackupCreateObjectEvent : IDMSEventMessage
    {
        public int    Port;
        public string IP = "";
        public string FilePath = "";
        /// <summary>
        /// Size is carried as text, not as a number, the same way as AutobackupStateInfo.Size.
        /// </summary>
        public string Size = "";
        public string Title = "";
        public string Data = "";
        public string UPNPClass = "";
        public string UploadItemID = "";
        public string UploadDeviceType = "";
        public string UploadDeviceName = "";

        public AutoBackupCreateObjectEvent() 
        {
            this.EventType = E_EventType.AutoBackupCreateObject;
        }
    }

    #endregion

    #region Wakeup
    [Serializable]
    public class WakeUpStartedEvent : IDMSEventMessage
    {
        /// <summary>
        /// The private setters fix both times at construction. They are kept as strings and nothing
        /// here parses them.
        /// </summary>
        public string SystemTime { get; private set; }
        public string WakeUpTime { get; private set; }

        public WakeUpStartedEvent(string systemTime, string wakeUpTime)
        {
            this.EventType = E_EventType.WakeUpStarted;
            this.SystemTime = systemTime;
            this.WakeUpTime = wakeUpTime;
        }
    }
    #endregion

    #region Download 
    [Serializable]
    public class DownloadCompletedEvent : IDMSEventMessage
    {
        /// <summary>
        /// DownloadCompletedEvent and DownloadStartedEvent have identical fields and constructor
        /// signatures, so only EventType tells them apart.
        /// </summary>
        public int ContentCount { get; set; }
        public string Element { get; set; }
        public string IPAddress { get; set; }
        public bool Off { get; set; }
        public int PortNum { get; set; }

        public DownloadCompletedEvent(string ip, int portNum, int contentCount, bool off, string element)
        {
            this.IPAddress = ip;
            this.PortNum = portNum;
            this.Element = element;
            this.ContentCount = contentCount;
            this.Off = off;
            this.EventType = E_EventType.DownloadCompleted;
        }
    }

    [Serializable]
    public class DownloadStartedEvent : IDMSEventMessage
    {

        public int ContentCount { get; set; }
        public string Element { get; set; }
        public string IPAddress { get; set; }
        public bool Off { get; set; }
        public int PortNum { get; set; }

        public DownloadStartedEvent(string ip, int portNum, int contentCount, bool off, string element)
        {
            this.IPAddress = ip;
            this.PortNum = portNum;
            this.Element = element;
            this.ContentCount = contentCount;
            this.Off = off;
            this.EventType = E_EventType.DownloadStarted;
        }
    }
    #endregion


    #region Http/Upnp
    /// <summary>
    /// These four HTTP/UPnP events carry no payload, so the EventType alone is the message.
    /// </summary>
    [Serializable]
    public class HttpGetRequestReceivedEvent : IDMSEventMessage
    {
        public HttpGetRequestReceivedEvent()
        {
            this.EventType = E_EventType.HttpGetRequestReceived;
        }
    }

      [Serializable]
    public class HttpGetResponsedEvent : IDMSEventMessage
    {
        public HttpGetResponsedEvent()
        {
            this.EventType = E_EventType.HttpGetResponsed;
        }
    }

      [Serializable]
    public class UpnpActionReceivedEvent : IDMSEventMessage
    {
        public UpnpActionReceivedEvent()
        {
            this.EventType = E_EventType.UpnpActionReceived;
        }
    }

      [Serializable]
    public class UpnpActionResponsedEvent : IDMSEventMessage
    {
        public UpnpActionResponsedEvent()
        {
            this.EventType = E_EventType.UpnpActionResponsed;
        }
    }
    #endregion

    [Serializable]
    public class SystemOffStartedEvent : IDMSEventMessage
    {
        public int Count { get; set; }
        public SystemOffStartedEvent(int count)
        {
            this.Count = count;
            this.EventType = E_EventType.SystemOffStarted;
        }
    }


    // AutoBackupCompletedByOtherApp
    [Serializable]
    public class AutoBackupCompletedByOtherAppEvent : IDMSEventMessage
    {
        public int Count { get; set; }
        /// <summary>
        /// The array is stored as passed, not copied, and may be null.
        /// </summary>
        public string[] BackupFolders { get; set; } 
        public AutoBackupCompletedByOtherAppEvent(int count, string[] backupFolders)
        {
            this.Count = count;
            this.BackupFolders = backupFolders;
            this.EventType = E_EventType.AutoBackupCompletedByOtherApp;
        }
    }
}
