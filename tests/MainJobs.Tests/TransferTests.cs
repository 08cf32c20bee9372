/*
 * Exercises the DlnaMediaTransfer singleton against a fresh LoopbackPeer. The constructor hooks
 * TransferStarted and TransferCompleted, whose handlers record each task's UID in concurrent
 * dictionaries. Dispose unhooks them so later tests on the same singleton do not write into this
 * instance. The test parses the peer's description into a DMS, browses a track, then uploads,
 * downloads and cancels, polling the dictionaries by the UID each AddTransferTask returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using AllShareCore.Module;
using DLNA;
using DLNA.Controller.Server;
using DLNA.Media;
using DLNA.Net.Transfer;
using DLNA.SOAP;
using DLNA.Tests;
using Xunit;

namespace MainJobs.Tests
{
    /// <summary>
    /// The transfer queue that TransferElementModel hands its uploads and downloads to
    /// (ContentsMainModel.TransferList.TransferMgr, the DlnaMediaTransfer singleton), with the arguments
    /// UploadStart and DownloadStart give it, against the loopback media server; run inside ./netns.sh.
    /// </summary>
    public class TransferTests : IDisposable
    {
        const string UserAgent = "DLNADOC/1.50 SEC_HHP_[PC]ALLSHARE/1.0  MS-DeviceCaps/1024";
        readonly LoopbackPeer peer = new LoopbackPeer(false);
        /// <summary>
        /// A per-instance temp folder, deleted with its contents in Dispose.
        /// </summary>
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mainjobs-transfer-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly DlnaMediaTransfer transfer = DlnaMediaTransfer.Instance;
        readonly ConcurrentDictionary<int, TransferCompletedEventArgs> completed = new ConcurrentDictionary<int, TransferCompletedEventArgs>();
        readonly ConcurrentDictionary<int, bool> started = new ConcurrentDictionary<int, bool>();

        public TransferTests()
        {
            transfer.TransferStarted += Started;
            transfer.TransferCompleted += Completed;
        }

        public void Dispose()
        {
            transfer.TransferStarted -= Started;
            transfer.TransferCompleted -= Completed;
            peer.Dispose();
            Directory.Delete(folder, true);
        }

        void Started(object sender, TransferStartedEventArgs e) { started[e.UID] = true; }

        void Completed(object sender, TransferCompletedEventArgs e) { completed[e.UID] = e; }

        static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        /// <summary>
        /// Loads description.xml over HTTP and lets the parser build the DMS from it, with the same
        /// user agent as the observers.
        /// </summary>
        DMS Server()
        {
            Uri uri = new Uri(peer.BaseURL + "description.xml");
            return ServerParser.ParseDevDesc(XDocument.Load(uri.ToString()), uri, UserAgent);
        }

        [Fact]
        public void UploadsByCreateObjectDownloadsAndCancelsTheRunningTransfer()
        {
            DMS server = Server();
            // The browsed track serves as the template for the upload and as the source of both
            // downloads.
            DlnaMedia track = server.BrowseAll().First();

            // upload of a file of this PC to the server: CreateObject, then the file to its import URI
            string local = Path.Combine(folder, "song.mp3");
            // The Media bytes reversed, so the uploaded body can be told apart from the peer's own
            // media.
            File.WriteAllBytes(local, peer.Media.Reverse().ToArray());
            // The upload goes through CreateObject, whose reply always names new1, so its body is
            // looked up in Uploads["new1"].
            int upload = transfer.AddTransferTask(track, server.UDN, local, server);
            Assert.True(Wait(() => completed.ContainsKey(upload)));
            // The error text is the assertion message, so a failure shows why the upload failed.
            Assert.True(completed[upload].Error == null, "" + completed[upload].Error);
            Assert.Equal(peer.Media.Reverse().ToArray(), peer.Uploads["new1"]);

            // download of the server's media into a folder, named by its title
            string downloads = Directory.CreateDirectory(Path.Combine(folder, "down")).FullName;
            int download = transfer.AddTransferTask(track, downloads);
            Assert.True(Wait(() => completed.ContainsKey(download)));
            // The file is named from the track's title plus the extension the track reports.
            Assert.Equal(peer.Media, File.ReadAllBytes(Path.Combine(downloads, track.Title + track.GetExtention())));

            // a download that stalls is cancelled; the task queued behind it still runs
            TcpListener slow = new TcpListener(IPAddress.Loopback, 0);
            slow.Start();
            ManualResetEvent release = new ManualResetEvent(false);
            new Thread(() =>
            {
                try
                {
                    using (TcpClient client = slow.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        byte[] head = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: audio/mpeg\r\nContent-Length: 1000000\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(new byte[4096], 0, 4096);
                        release.WaitOne(20000);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            // A media whose only resource points at the stalling server; Type is copied from the
            // real track.
            DlnaMedia stalled = new DlnaMedia { Title = "stalled", Type = track.Type, Resources = new List<Resource> { new Resource { URL = "http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port + "/slow", Mimetype = "audio/mpeg" } } };
            int cancelled = transfer.AddTransferTask(stalled, downloads);
            // Queued behind the stalled task; it must still complete once that task is cancelled.
            int next = transfer.AddTransferTask(track, downloads);
            Assert.True(Wait(() => started.ContainsKey(cancelled)));
            // Gives the stalled download time to progress; it must still not have completed.
            Thread.Sleep(300);
            Assert.False(completed.ContainsKey(cancelled));
            Assert.True(transfer.CancelTask(cancelled));
            Assert.True(Wait(() => completed.ContainsKey(cancelled)));
            // A cancelled task is reported as completed, with a ThreadAbortException as its error.
            Assert.IsType<ThreadAbortException>(completed[cancelled].Error);
            Assert.True(Wait(() => completed.ContainsKey(next)));
            Assert.Null(completed[next].Error);
            // Lets the stalling server drop its connection, then stops its listener.
            release.Set();
            slow.Stop();
        }
    }
}
