using System;
using System.Collections.Generic;
using AllShareRemote;
using AllShareRemote.Message;
using AllShareRemote.RemoteClients;
using Common.Util;


namespace AllShareDmsUtil.Remote
{
    /// <summary>
    /// Process-wide dispatcher that holds the observer list. It does not filter by DestinationType,
    /// so every registered handler receives every message.
    /// </summary>
    public class DmsEventAgent
    {
        /// <summary>
        /// Created lazily by Instance and reused for all later calls.
        /// </summary>
        private static DmsEventAgent instance;
        /// <summary>
        /// Handlers in registration order. Nothing in this class removes entries, so a handler
        /// stays registered for the life of the agent.
        /// </summary>
        private List<IDmsEventHandler> mObservers = null;
        public static DmsEventAgent Instance
        {
            get
            {
                // The lock is taken before the null check, so two threads making the first call at
                // the same time still create only one instance.
                lock (typeof(DmsEventAgent))
                    if (instance == null)
                        instance = new DmsEventAgent();
                return instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to get an agent.
        /// </summary>
        private DmsEventAgent()
        {
            mObservers = new List<IDmsEventHandler>();
        }


        public void RegisterObserver(IDmsEventHandler observer)
        {
            // Contains uses the handler's Equals, which the handlers here do not override.
            // Registering the same object twice is ignored, but two separate handler objects of
            // the same class both stay registered and both receive every message.
            if (!mObservers.Contains(observer))
            {
                mObservers.Add(observer);
            }    
        }

        /// <summary>
        /// Hands the same message reference to each observer in turn and returns without waiting
        /// for delivery, which happens later on each handler's own thread. With no observers the
        /// message is only logged and then dropped.
        /// </summary>
        public void AddMessage(IDMSEventMessage message)
        {
            AllShareRemote.Util.Logger.Instance.AddLogMessage("[DmsEventAgent]AddMessage:Observers=" + mObservers.Count);
            foreach (IDmsEventHandler handler in mObservers)
            {
                // Logged once per observer, so two observers produce two lines for one message.
                AllShareRemote.Util.Logger.Instance.AddLogMessage("[DmsEventAgent]EnqueueMessage :" + message.EventType);
                handler.EnqueueMessage(message);
            }
        }

    }


    /// <summary>
    /// Base for delivery targets. Each concrete handler owns its queue and delivery thread, and
    /// AddMessage calls only EnqueueMessage.
    /// </summary>
    public abstract class IDmsEventHandler
    {
        /// <summary>
        /// Set by each subclass constructor to name its target; nothing in this file reads it.
        /// </summary>
        public E_DestinationType DestinationType;

        public abstract void EnqueueMessage(IDMSEventMessage msg);
    }


    /// <summary>
    /// Delivers events to the tray agent endpoint. It has no cases for the scan started, completed
    /// or canceled events, so those fall to the default branch and are dropped.
    /// </summary>
    public class AllShareAgentEventHandler : IDmsEventHandler
    {
        /// <summary>
        /// Created on first use by the delivery thread and kept on the handler, so a live
        /// connection is reused by later threads and messages.
        /// </summary>
        private AllShareRemoteClient TrayEventClient = null;

        /// <summary>
        /// Non-generic Queue shared between the enqueuing caller and the delivery thread; the
        /// synchronized wrapper locks each call made on it.
        /// </summary>
        private System.Collections.Queue MessageQueue = System.Collections.Queue.Synchronized(new System.Collections.Queue());
        /// <summary>
        /// The current delivery thread; null or finished when none is running.
        /// StartMessageExecution replaces it.
        /// </summary>
        private System.Threading.Thread MessageExeThread = null;


        public AllShareAgentEventHandler()
        {
            this.DestinationType = E_DestinationType.AllShareAgent;
        }


        public override void EnqueueMessage(IDMSEventMessage msg)
        {
            // The message is enqueued before the thread check, so a newly started thread finds it
            // in the queue.
            MessageQueue.Enqueue(msg);
            StartMessageExecution();
        }

        private void StartMessageExecution()
        {
            // A new thread starts only when none exists or the previous one has finished;
            // otherwise the running thread picks the message up in its loop. For example, three
            // quick calls while a thread is draining start no new thread, and the running thread
            // handles all three messages.
            if ((this.MessageExeThread == null) || (this.MessageExeThread.IsAlive == false))
            {
                this.MessageExeThread = null;
                this.MessageExeThread = new System.Threading.Thread(new System.Threading.ThreadStart(ProcessMessage));
                // Background, so the thread does not keep the process alive at exit.
                this.MessageExeThread.IsBackground = true;
                this.MessageExeThread.Priority = System.Threading.ThreadPriority.AboveNormal;
                this.MessageExeThread.IsBackground = true;
                this.MessageExeThread.Start();
            }
        }

        private void ProcessMessage()
        {
            try
            {
                // Count is checked on every pass, so messages enqueued while earlier ones are
                // being delivered are handled by this same thread.
                while (this.MessageQueue.Count > 0)
                {
                    if (TrayEventClient == null)
                        TrayEventClient = new AllShareRemoteClient();
                    // The message leaves the queue before the connection is checked, so if the
                    // connection fails below, this message is not delivered.
                    IDMSEventMessage obj = (IDMSEventMessage)this.MessageQueue.Dequeue();

                    if (obj != null)
                    {
                        if (this.TrayEventClient.msg == null || TrayEventClient.IsConnected == false)
                        {
                            string portNumber = RegistryManager.TrayRemoteAgentPortNumber;
                            this.TrayEventClient.GetOjbect(typeof(AllShareUIRemoteObject), "tcp://localhost:" + portNumber + "/AllShare.TrayRemoteAgent");
                            if (this.TrayEventClient.msg == null || TrayEventClient.IsConnected == false)
                            {
                                AllShareRemote.Util.Logger.OutputDebugString("[AllShareTrayAgentEventHandler] is not connected to the Server(" + portNumber + ")");
                            }
                        }

                        // Still not connected: the thread ends, and the messages left in the queue
                        // wait until the next EnqueueMessage starts a new thread.
                        if (TrayEventClient == null || this.TrayEventClient.msg == null || TrayEventClient.IsConnected == false)
                            return;


                        switch (obj.EventType)
                        {
                            case E_EventType.ClientAccess:
                                // as returns null for a message that is not a DmsEventMessage. The
                                // parameters access below then throws, and the catch ends the
                                // thread.
                                DmsEventMessage msgAccessed = obj as DmsEventMessage;
                                string ip = "";
                                string userAgent = "";
                                string mac = "";
                                // TryGetValue sets the out variable to null when the key is
                                // missing, so the empty-string starting values are overwritten and
                                // the callback may receive null.
                                msgAccessed.parameters.TryGetValue("IP", out ip);
                                msgAccessed.parameters.TryGetValue("UserAgent", out userAgent);
                                msgAccessed.parameters.TryGetValue("MAC", out mac);

                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnClientAccess(ip, userAgent, mac);

                                break;

                            case E_EventType.ScanProgressChanged:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnScanProgressChanged();
                                break;

                            // Direct casts throw InvalidCastException if the event type and the
                            // object's class do not match, which ends the thread through the
                            // catch.
                            case E_EventType.AutoBackupStarted:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnBackupStarted((AutoBackupStartedEvent)obj);
                                break;

                            case E_EventType.AutoBackupCompleted:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnBackupCompleted((AutoBackupCompletedEvent)obj);
                                break;

                            case E_EventType.AutoBackupCreateObject:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnBackupCreateObject((AutoBackupCreateObjectEvent)obj);
                                break;

                            case E_EventType.AutoBackupHttpPost:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnBackupProgressChanged((AutoBackupHttpPostEvent)obj);
                                break;

                            case E_EventType.WakeUpStarted:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnWakeUpStarted((WakeUpStartedEvent)obj);
                                break;

                            case E_EventType.DownloadCompleted:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnDownloadCompleted((DownloadCompletedEvent)obj);
                                break;

                            case E_EventType.DownloadStarted:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnDownloadStarted((DownloadStartedEvent)obj);
                                break;

                            case E_EventType.HttpGetRequestReceived:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnHttpGetRequestReceived((HttpGetRequestReceivedEvent)obj);
                                break;

                            case E_EventType.HttpGetResponsed:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnHttpGetResponsed((HttpGetResponsedEvent)obj);
                                break;

                            case E_EventType.UpnpActionReceived:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnUpnpActionReceived((UpnpActionReceivedEvent)obj);
                                break;

                            case E_EventType.UpnpActionResponsed:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnUpnpActionResponsed((UpnpActionResponsedEvent)obj);
                                break;

                            case E_EventType.SystemOffStarted:
                                ((AllShareUIRemoteObject)this.TrayEventClient.msg).OnSystemOffStarted((SystemOffStartedEvent)obj);
                                break;


                            // Event types without a case are dequeued and discarded, and the loop
                            // continues with the next message.
                            default:
                                break;

                        }

                    }
                }
            }
            catch (Exception err)
            {
                // Any exception stops delivery on this thread. Only the message text and the inner
                // exception are logged, and the remaining queued messages wait for the next thread
                // start.
                AllShareRemote.Util.Logger.Instance.AddLogException("Log Handler Error. ", err.Message, err.InnerException);
            }
        }

    }


    /// <summary>
    /// Uses the same queue-and-thread delivery as AllShareAgentEventHandler, but targets the main
    /// UI endpoint and also forwards the scan started, completed and canceled events.
    /// </summary>
    public class AllShareMainUIEventHandler : IDmsEventHandler
    {
        /// <summary>
        /// Created lazily by the delivery thread and reused while it stays connected.
        /// </summary>
        private AllShareRemoteClient UIEventClient = null;

        private System.Collections.Queue MessageQueue = System.Collections.Queue.Synchronized(new System.Collections.Queue());
        private System.Threading.Thread MessageExeThread = null;


        public AllShareMainUIEventHandler()
        {
            this.DestinationType = E_DestinationType.AllShareMainUI;
        }


        public override void EnqueueMessage(IDMSEventMessage msg)
        {
            MessageQueue.Enqueue(msg);
            StartMessageExecution();
        }

        private void StartMessageExecution()
        {
            if ((this.MessageExeThread == null) || (this.MessageExeThread.IsAlive == false))
            {
                this.MessageExeThread = null;
                this.MessageExeThread = new System.Threading.Thread(new System.Threading.ThreadStart(ProcessMessage));
                this.MessageExeThread.IsBackground = true;
                this.MessageExeThread.Priority = System.Threading.ThreadPriority.AboveNormal;
                this.MessageExeThread.IsBackground = true;
                this.MessageExeThread.Start();
            }
        }

        private void ProcessMessage()
        {
            try
            {
                // Drains the queue until it is empty; messages enqueued during the drain are
                // picked up here rather than by a new thread.
                while (this.MessageQueue.Count > 0)
                {
                    if (UIEventClient == null)
                        UIEventClient = new AllShareRemoteClient();

                    // Removed before the connection check, so a failed connection below means this
                    // message is not delivered.
                    IDMSEventMessage obj = (IDMSEventMessage)this.MessageQueue.Dequeue();

                    if (obj != null)
                    {
                        if (this.UIEventClient.msg == null || UIEventClient.IsConnected == false)
                        {
                            string portNumber = RegistryManager.UIRemoteAgentPortNumber;
                            this.UIEventClient.GetOjbect(typeof(AllShareUIRemoteObject), "tcp://localhost:" + portNumber + "/AllShare.UIRemoteAgent");
                            if (this.UIEventClient.msg == null || UIEventClient.IsConnected == false)
                            {
                                AllShareRemote.Util.Logger.OutputDebugString("[AllShareMainUIEventHandler] is not connected to the Server(" + portNumber + ")");
                            }
                        }

                        // Returning here ends the thread and leaves the rest of the queue for the
                        // next thread start.
                        if (UIEventClient == null || this.UIEventClient.msg == null || UIEventClient.IsConnected == false)
                            return;


                        switch (obj.EventType)
                        {
                            case E_EventType.ClientAccess:
                                DmsEventMessage msgAccessed = obj as DmsEventMessage;
                                string ip = "";
                                string userAgent = "";
                                string mac = "";
                                msgAccessed.parameters.TryGetValue("IP", out ip);
                                msgAccessed.parameters.TryGetValue("UserAgent", out userAgent);
                                msgAccessed.parameters.TryGetValue("MAC", out mac);

                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnClientAccess(ip, userAgent, mac);

                                break;

                            case E_EventType.ScanProgressChanged:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnScanProgressChanged();
                                break;

                            // The scan cases read their text from the Message parameter; a missing
                            // key passes null to the callback.
                            case E_EventType.ScanStarted:
                                DmsEventMessage msgStart = obj as DmsEventMessage;
                                string smBegin = "";
                                msgStart.parameters.TryGetValue("Message", out smBegin);
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnScanStarted(smBegin);
                                break;

                            case E_EventType.ScanCompleted:
                                DmsEventMessage msgComplete = obj as DmsEventMessage;
                                string smComplete = "";
                                msgComplete.parameters.TryGetValue("Message", out smComplete);
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnScanCompleted(smComplete);
                                break;

                            case E_EventType.ScanCanceled:
                                DmsEventMessage msgCancel = obj as DmsEventMessage;
                                string smCancel = "";
                                msgCancel.parameters.TryGetValue("Message", out smCancel);
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnScanCanceled(smCancel);
                                break;

                            case E_EventType.AutoBackupStarted:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnBackupStarted((AutoBackupStartedEvent)obj);
                                break;

                            case E_EventType.AutoBackupCompleted:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnBackupCompleted((AutoBackupCompletedEvent)obj);
                                break;

                            case E_EventType.AutoBackupCreateObject:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnBackupCreateObject((AutoBackupCreateObjectEvent)obj);
                                break;

                            case E_EventType.AutoBackupHttpPost:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnBackupProgressChanged((AutoBackupHttpPostEvent)obj);
                                break;

                            case E_EventType.WakeUpStarted:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnWakeUpStarted((WakeUpStartedEvent)obj);
                                break;

                            case E_EventType.DownloadCompleted:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnDownloadCompleted((DownloadCompletedEvent)obj);
                                break;

                            case E_EventType.DownloadStarted:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnDownloadStarted((DownloadStartedEvent)obj);
                                break;

                            case E_EventType.HttpGetRequestReceived:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnHttpGetRequestReceived((HttpGetRequestReceivedEvent)obj);
                                break;

                            case E_EventType.HttpGetResponsed:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnHttpGetResponsed((HttpGetResponsedEvent)obj);
                                break;

                            case E_EventType.UpnpActionReceived:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnUpnpActionReceived((UpnpActionReceivedEvent)obj);
                                break;

                            case E_EventType.UpnpActionResponsed:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnUpnpActionResponsed((UpnpActionResponsedEvent)obj);
                                break;

                            case E_EventType.SystemOffStarted:
                                ((AllShareUIRemoteObject)this.UIEventClient.msg).OnSystemOffStarted((SystemOffStartedEvent)obj);
                                break;


                            // Event types with no case are dropped.
                            default:
                                break;

                        }

                    }
                }

            }
            catch (Exception err)
            {
                // Logs the failure and ends the thread; later messages stay queued until
                // EnqueueMessage starts a new one.
                AllShareRemote.Util.Logger.Instance.AddLogException("Log Handler Error. ", err.Message, err.InnerException);
            }
        }

    }

    /// <summary>
    /// Event that carries string parameters. The handlers read the keys IP, UserAgent, MAC and
    /// Message, and a missing key yields null for that value.
    /// </summary>
    public class DmsEventMessage : IDMSEventMessage
    {
        /// <summary>
        /// Uses the default case-sensitive comparer, so keys must match the exact spelling the
        /// handlers look up.
        /// </summary>
        public Dictionary<string, string> parameters = new Dictionary<string, string>();

        public DmsEventMessage()
        {
        }
    }
}
