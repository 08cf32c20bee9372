/*
 * Defines the callback contract that a UI object offers across a .NET Remoting boundary. Because
 * it derives from MarshalByRefObject, other app domains get a proxy, and their calls run in the
 * domain that created the object. A subclass must implement every abstract On* handler, and most
 * of these take a typed event object from the Message namespace.
 */
using System;
using System.Runtime.Remoting;

namespace AllShareRemote
{
    public abstract class AllShareUIRemoteObject : MarshalByRefObject
    {
        public delegate void ScanCompletedDelegate(string arg);
        /// <summary>
        /// This is a public field rather than an event, so any caller can invoke it or replace its
        /// whole invocation list with =. It stays null until assigned, so invoking it needs a null
        /// check.
        /// </summary>
        public ScanCompletedDelegate ScanCompleted;

        public delegate void ScanStartedDelegate(string arg);
        /// <summary>
        /// Has the same field rules as ScanCompleted: it can be assigned or invoked by anyone and
        /// is null until set.
        /// </summary>
        public ScanStartedDelegate ScanStarted;

        public abstract void OnScanCompleted(string arg);
        public abstract void OnScanStarted(string arg);
        public abstract void OnScanCanceled(string arg);
        public abstract void OnScanProgressChanged();
        public abstract void OnClientAccess(string ip, string userAgent, string mac);
        public abstract void OnBackupStarted(Message.AutoBackupStartedEvent e);
        public abstract void OnBackupCompleted(Message.AutoBackupCompletedEvent e);
        public abstract void OnBackupProgressChanged(Message.AutoBackupHttpPostEvent e);
        public abstract void OnBackupCreateObject (Message.AutoBackupCreateObjectEvent e);
        public abstract void OnWakeUpStarted(Message.WakeUpStartedEvent e);
        public abstract void OnDownloadCompleted(Message.DownloadCompletedEvent e);
        public abstract void OnDownloadStarted(Message.DownloadStartedEvent e);
        public abstract void OnHttpGetRequestReceived(Message.HttpGetRequestReceivedEvent e);
        public abstract void OnHttpGetResponsed(Message.HttpGetResponsedEvent e);
        public abstract void OnUpnpActionReceived(Message.UpnpActionReceivedEvent e);
        public abstract void OnUpnpActionResponsed(Message.UpnpActionResponsedEvent e);
        public abstract void OnSystemOffStarted(Message.SystemOffStartedEvent e);
        public abstract void OnBackupCompletedByOtherApp(Message.AutoBackupCompletedByOtherAppEvent e);
    }
}
