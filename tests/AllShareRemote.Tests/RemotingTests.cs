/*
 * Checks the remoting layer that carries events between programs. RecordingUIObject stores the
 * argument of its last OnScanStarted call in a static field. The test holds a port with its own
 * listener and asks the server to start there, expecting the server to take the next port. It then
 * calls the registered object through a client proxy and checks the argument arrived. A second
 * test checks that a resource string resolves from the embedded table.
 */
using System;
using System.Net;
using System.Net.Sockets;
using AllShareRemote;
using AllShareRemote.Message;
using AllShareRemote.Remote;
using AllShareRemote.RemoteClients;
using Common.Resources;
using Xunit;

namespace AllShareRemote.Tests
{
    /// <summary>
    /// The receiving end of a program's events, as the tray and the main window register theirs.
    /// </summary>
    public class RecordingUIObject : AllShareUIRemoteObject
    {
        /// <summary>
        /// Static because remoting creates the receiving instance itself, so the test holds no
        /// reference to it.
        /// </summary>
        public static string LastScanStarted;
        public override void OnScanStarted(string arg) { LastScanStarted = arg; }
        public override void OnScanCompleted(string arg) { }
        public override void OnScanCanceled(string arg) { }
        public override void OnScanProgressChanged() { }
        public override void OnClientAccess(string ip, string userAgent, string mac) { }
        public override void OnBackupStarted(AutoBackupStartedEvent e) { }
        public override void OnBackupCompleted(AutoBackupCompletedEvent e) { }
        public override void OnBackupProgressChanged(AutoBackupHttpPostEvent e) { }
        public override void OnBackupCreateObject(AutoBackupCreateObjectEvent e) { }
        public override void OnWakeUpStarted(WakeUpStartedEvent e) { }
        public override void OnDownloadCompleted(DownloadCompletedEvent e) { }
        public override void OnDownloadStarted(DownloadStartedEvent e) { }
        public override void OnHttpGetRequestReceived(HttpGetRequestReceivedEvent e) { }
        public override void OnHttpGetResponsed(HttpGetResponsedEvent e) { }
        public override void OnUpnpActionReceived(UpnpActionReceivedEvent e) { }
        public override void OnUpnpActionResponsed(UpnpActionResponsedEvent e) { }
        public override void OnSystemOffStarted(SystemOffStartedEvent e) { }
        public override void OnBackupCompletedByOtherApp(AutoBackupCompletedByOtherAppEvent e) { }
    }

    public class RemotingTests
    {
        [Fact]
        public void CallReachesTheRegisteredObjectAndABusyPortMovesTheServerOn()
        {
            // Port 0 lets the system pick a free port, which the listener then keeps busy.
            TcpListener busy = new TcpListener(IPAddress.Any, 0);
            busy.Start();
            int busyPort = ((IPEndPoint)busy.LocalEndpoint).Port;
            try
            {
                string port = new AllShareRemoteServer().Initialize(typeof(RecordingUIObject), "TestRemoteAgent", "AllShare.TestRemoteAgent", busyPort.ToString());
                // The server takes the next port: busy 50000 gives "50001". The test assumes that
                // next port is free.
                Assert.Equal((busyPort + 1).ToString(), port);

                AllShareRemoteClient client = new AllShareRemoteClient();
                Assert.True(client.GetOjbect(typeof(AllShareUIRemoteObject), "tcp://127.0.0.1:" + port + "/AllShare.TestRemoteAgent"));
                ((AllShareUIRemoteObject)client.msg).OnScanStarted(@"C:\Media");
                // The call travels over TCP and lands on the registered object within this same
                // process.
                Assert.Equal(@"C:\Media", RecordingUIObject.LastScanStarted);
            }
            finally
            {
                // Releases the held port whether or not the assertions pass.
                busy.Stop();
            }
        }

        [Fact]
        public void StringTableIsEmbedded()
        {
            // Resolves from the resource table built into the assembly.
            Assert.Equal("Connected", Res.ASH_ButtomStatusBar_Connected);
        }
    }
}
