/*
 * Exercises the media library's players and caption parsers against temp files and loopback
 * servers in one temp folder per test instance. Local files come from helpers that write text with
 * a byte-order mark, a silent WAV, or a synthetic MP3 whose size gives a known duration. The
 * stream tests share Mp3Server, which can hold back part of a whole-file download, and
 * WhilePlaying, which starts playback before each test body runs. The renderer tests parse a
 * renderer from a LoopbackPeer's description and then check the transport state, URI, metadata and
 * volume that the player's calls leave on that peer. Most checks poll with Wait because the
 * players report state changes asynchronously.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using AllShare.DLNADmrStack;
using AllShare.Media.CaptionParser;
using AllShare.Media.Player;
using DLNA;
using DLNA.Media;
using DLNA.SOAP;
using DLNA.Tests;
using Xunit;

namespace AllShareMedia.Tests
{
    /// <summary>
    /// The players as 005's PlayerControllerModel drives them: local audio on the BASS stand-in,
    /// HTTP streaming, captions, and the renderer players against the loopback renderer (run
    /// inside ./netns.sh).
    /// </summary>
    public class MediaTests : IDisposable
    {
        /// <summary>
        /// The folder is unique per test instance, so tests running side by side never share
        /// caption, WAV or downloaded files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "AllShareMediaTests" + Guid.NewGuid().ToString("N"));

        public MediaTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // A player still closing a file can make the delete fail with IOException; that
            // failure is ignored, so teardown does not turn a passing test into a failure.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Polls the condition every 50 ms until it holds or the time runs out.
        /// </summary>
        static bool Wait(Func<bool> condition, int milliseconds = 5000)
        {
            for (int waited = 0; !condition() && waited < milliseconds; waited += 50) Thread.Sleep(50);
            // The condition is checked once more after the last sleep, so one that turns true at
            // the deadline still counts and the result is never stale.
            return condition();
        }

        string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            // UTF8Encoding(true) puts a byte-order mark in front of the text, so the Korean SMI
            // captions are written as UTF-8 with a marker.
            File.WriteAllText(path, text, new UTF8Encoding(true));
            return path;
        }

        /// <summary>A silent 16-bit stereo 44.1 kHz WAV file.</summary>
        string Wav(string name, double seconds)
        {
            // 44100 samples a second × 2 channels × 2 bytes = 176400 bytes a second, so 2.0
            // seconds gives 352800 data bytes.
            int data = (int)(seconds * 176400);
            var w = new BinaryWriter(new MemoryStream());
            // The RIFF size is the data length plus the 36 bytes of header that follow the size
            // field.
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // The format chunk is 16 bytes long: PCM (1), 2 channels, 44100 Hz, 176400 bytes per
            // second, a block of 4 bytes and 16 bits per sample.
            w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(44100); w.Write(176400); w.Write((short)4); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, ((MemoryStream)w.BaseStream).ToArray());
            return path;
        }

        /// <summary>An MP3 of MPEG-1 Layer III 128 kbit/s frames behind a 20-byte ID3v2 tag.</summary>
        static byte[] Mp3(int size)
        {
            var bytes = new byte[size];
            Encoding.ASCII.GetBytes("ID3").CopyTo(bytes, 0);
            // Version 3 and a size of 20 in the last header byte make a 10-byte header plus a
            // 20-byte tag, so the audio starts at byte 30.
            bytes[3] = 3; bytes[9] = 20;
            // Only the frame headers are written, every 417 bytes from byte 30; the bytes between
            // them stay zero.
            for (int frame = 30; frame + 4 <= size; frame += 417)
            {
                bytes[frame] = 0xFF; bytes[frame + 1] = 0xFB; bytes[frame + 2] = 0x90;
            }
            return bytes;
        }

        #region Captions

        [Fact]
        public void Captions_SmiShowsTheFirstLanguageClassAtEachSync_SrtShowsEachBlockBetweenItsTimes()
        {
            // Two captions share Start=1000, one per language class, and the asserts expect only
            // the KRCC one; the &nbsp; sync at 3000 should clear the text.
            Write("movie.smi", "<SAMI>\r\n<HEAD>\r\n<TITLE>Test</TITLE>\r\n<STYLE TYPE=\"text/css\">\r\n<!--\r\nP { margin-left:8pt; }\r\n"
                + ".KRCC { Name:Korean; lang:ko-KR; SAMIType:CC; }\r\n.ENCC { Name:English; lang:en-US; SAMIType:CC; }\r\n-->\r\n</STYLE>\r\n</HEAD>\r\n<BODY>\r\n"
                + "<SYNC Start=1000><P Class=KRCC>첫 줄<br>둘째 줄\r\n<SYNC Start=1000><P Class=ENCC>First line\r\n"
                + "<SYNC Start=3000><P Class=KRCC>&nbsp;\r\n<SYNC Start=4000><P Class=KRCC>셋째\r\n</BODY>\r\n</SAMI>\r\n");
            Write("clip.srt", "1\r\n00:00:01,000 --> 00:00:02,500\r\nHello\r\nWorld\r\n\r\n2\r\n00:00:04,000 --> 00:00:05,000\r\nBye\r\n");

            var shown = new List<string>();
            // The parser is created from the video's path and finds movie.smi beside it; the lock
            // is needed because captions shown during CaptionPlay arrive on another thread.
            var smi = CaptionParserFactory.CreateCaptionParser(Path.Combine(dir, "movie.avi"), (s, text) => { lock (shown) shown.Add(text); });
            Assert.True(smi.IsSubtitleFile());
            // Positions are in 100-ns units: 15000000 is 1.5 s, 35000000 is 3.5 s and 39000000 is
            // 3.9 s; 3.9 s is still inside the blank sync, so it adds nothing.
            smi.SetPosition(15000000);
            smi.SetPosition(35000000);
            smi.SetPosition(39000000);
            // The two positions above gave two captions; playing moves on to the 4000 ms sync for
            // the third, and CaptionStop adds the final blank.
            smi.CaptionPlay();
            Assert.True(Wait(() => { lock (shown) return shown.Count == 3; }, 2000));
            smi.CaptionStop();
            // The <br> in the first caption comes out as a line break.
            Assert.Equal(new[] { "첫 줄\n둘째 줄", "", "셋째", "" }, shown);

            var lines = new List<string>();
            var srt = CaptionParserFactory.CreateCaptionParser(Path.Combine(dir, "clip.mkv"), (s, text) => lines.Add(text));
            // 1.2 s falls in block 1, 3.0 s between the blocks, 4.5 s in block 2 and 5.2 s after
            // it; each of these four positions gives one callback, with a blank between and after
            // the blocks.
            foreach (long ms in new long[] { 1200, 3000, 4500, 5200 }) srt.SetPosition(ms * 10000);
            Assert.Equal(new[] { "Hello\nWorld", "", "Bye", "" }, lines);
            long current, stop;
            // GetPosition gives the last position set (5.2 s) and the stop time of the last block
            // (5.000 s), both in 100-ns units.
            srt.GetPosition(out current, out stop);
            Assert.Equal(52000000, current);
            Assert.Equal(50000000, stop);

            // timed text may be named .txt as well as .ttxt
            Write("talk.txt", "<TextStream><TextSample sampleTime=\"00:00:01.000\" text=\"Hi\"/></TextStream>");
            Assert.True(CaptionParserFactory.CreateCaptionParser(Path.Combine(dir, "talk.mp4"), null).IsSubtitleFile());
        }

        [Fact]
        public void Captions_MalformedFileGivesNoCaptions_MissingFileGivesNoParser()
        {
            Write("broken.srt", "this is\nnot a caption file\n\n--> 00:00\n");
            Write("empty.smi", "<SAMI><HEAD><TITLE>x</TITLE></HEAD><BODY></BODY></SAMI>");
            var shown = new List<string>();

            // Both caption files exist, so the factory returns parsers, but they report no
            // subtitles and a position gives no callback.
            var srt = CaptionParserFactory.CreateCaptionParser(Path.Combine(dir, "broken.avi"), (s, t) => shown.Add(t));
            var smi = CaptionParserFactory.CreateCaptionParser(Path.Combine(dir, "empty.avi"), (s, t) => shown.Add(t));
            Assert.False(srt.IsSubtitleFile());
            Assert.False(smi.IsSubtitleFile());
            srt.SetPosition(10000000);
            Assert.Empty(shown);
            // Without a caption file beside the media path, or with a path that has no extension,
            // the factory returns null rather than an empty parser.
            Assert.Null(CaptionParserFactory.CreateCaptionParser(Path.Combine(dir, "none.avi"), null));
            Assert.Null(CaptionParserFactory.CreateCaptionParser(Path.Combine(dir, "none"), null));
        }

        #endregion

        #region Local audio

        [Fact]
        public void AudioPlayer_PlaysPausesSeeksAndReportsPlayOvered()
        {
            string wav = Wav("song.wav", 2.0);
            var positions = new ConcurrentBag<double>();
            int overed = 0;
            var player = new AudioPlayer();
            try
            {
                player.OnPositionChanged += (s, p) => positions.Add(p);
                player.OnPlayOvered += (s, e) => Interlocked.Increment(ref overed);

                Assert.True(player.Inject(new DlnaMedia { FilePath = wav, Title = "song", Type = ObjectType.Audio }));
                Assert.Equal(PlayerState.INJECTED, player.State);
                // The 352800-byte WAV is reported as a 2-second duration.
                Assert.Equal(2, player.Duration);

                Assert.True(player.Play());
                Assert.Equal(PlayerState.PLAYING, player.State);
                Assert.True(Wait(() => positions.Any(p => p > 0), 1500));

                // After a 100 ms settle, the position is read twice 600 ms apart: a paused player
                // must not move.
                Assert.True(player.Pause());
                Assert.Equal(PlayerState.PAUSED, player.State);
                Thread.Sleep(100);
                double paused = player.Position;
                Thread.Sleep(600);
                Assert.Equal(paused, player.Position);

                // Seeking while paused moves to 1 s without reaching the end, so OnPlayOvered has
                // not fired yet.
                Assert.True(player.SeekByTime(1));
                Assert.Equal(1, player.GetCurrentPlayingTime());
                Assert.Equal(0, overed);

                // Playing the remaining second should raise OnPlayOvered exactly once and leave
                // the player STOPPED.
                Assert.True(player.Play());
                Assert.True(Wait(() => overed == 1, 3000));
                Assert.Equal(PlayerState.STOPPED, player.State);
            }
            finally
            {
                player.Dispose();
            }
        }

        [Fact]
        public void AudioPlayer_InjectRejectsMissingAndUnreadableFiles()
        {
            var player = new AudioPlayer();
            try
            {
                // A missing file fails with MEDIA_NOT_EXIST before any decoding is tried.
                Assert.False(player.Inject(new DlnaMedia { FilePath = Path.Combine(dir, "gone.mp3") }));
                Assert.Equal(ErrorCode.MEDIA_NOT_EXIST, player.Error);
                // A text file named .mp3 exists but cannot be opened as audio, which this player
                // reports as NONE_SPEAKER.
                Assert.False(player.Inject(new DlnaMedia { FilePath = Write("notes.mp3", "not audio") }));
                Assert.Equal(ErrorCode.NONE_SPEAKER, player.Error);
                Assert.Equal(PlayerState.EJECTED, player.State);
                // After two failed injects the player is EJECTED, and Play from that state fails
                // with INVALID_STATE.
                Assert.False(player.Play());
                Assert.Equal(ErrorCode.INVALID_STATE, player.Error);
            }
            finally
            {
                player.Dispose();
            }
        }

        /// <summary>
        /// Counts renderer Play commands only; every other callback accepts its command by
        /// returning 0.
        /// </summary>
        class DmrCallbacks : IDmrMessageCallBack
        {
            public int Plays;
            public int CallbackGetPosInfo(IntPtr ptr) { return 0; }
            public int CallbackNext(IntPtr ptr) { return 0; }
            public int CallbackPause(IntPtr ptr) { return 0; }
            public int CallbackPlay(IntPtr ptr) { Plays++; return 0; }
            public int CallbackPrev(IntPtr ptr) { return 0; }
            public int CallbackSeek(IntPtr ptr) { return 0; }
            public int CallbackSetAvtUri(IntPtr ptr) { return 0; }
            public int CallbackSetPlayMode(IntPtr ptr) { return 0; }
            public int CallbackStop(IntPtr ptr) { return 0; }
            public int CallbackMessage(IntPtr ptr) { return 0; }
            public int CallbackHand(IntPtr ptr) { return 0; }
            public int CallbackMute(IntPtr ptr) { return 0; }
            public int CallbackPresets(IntPtr ptr) { return 0; }
            public int CallbackVolume(IntPtr ptr) { return 0; }
            public int CallbackZoom(IntPtr ptr) { return 0; }
        }

        /// <summary>
        /// Called directly in the renderer's native library: it sends a command into the stack as a
        /// controller would, and the callback it reaches proves the registration.
        /// </summary>
        [DllImport("libpin3_dll.dll")]
        static extern int dmr_stub_fire(d_cmd_t cmd, IntPtr param);

        /// <summary>
        /// Reads back the transport state the stack holds; it is compared with dmr_avts_tstate_t
        /// values after each player call.
        /// </summary>
        [DllImport("libpin3_dll.dll")]
        static extern int dmr_stub_tstate();

        [Fact]
        public void DmrAudioPlayer_ReportsItsStatesToTheRendererStack_WhichCallsTheRegisteredCallbacks()
        {
            var callbacks = new DmrCallbacks();
            var stack = new DmrAPIWrapper(callbacks);
            // The stack is initialized and started before any command is sent, so the callbacks
            // are registered when A_PLAY arrives.
            Assert.True(stack.Initialize("PC", "uuid:test", "device"));
            Assert.True(stack.Start());
            var player = new DmrAudioPlayer();
            try
            {
                // A return of 0 and a single CallbackPlay show the command went through the stack
                // to the registered object.
                Assert.Equal(0, dmr_stub_fire(d_cmd_t.A_PLAY, IntPtr.Zero));
                Assert.Equal(1, callbacks.Plays);

                Assert.True(player.Inject(new DlnaMedia { FilePath = Wav("dmr.wav", 2.0), Type = ObjectType.Audio }));
                Assert.True(player.Play());
                // Each player call should appear in the stack's transport state at once, without
                // polling.
                Assert.Equal((int)dmr_avts_tstate_t.TS_PLAYING, dmr_stub_tstate());
                Assert.True(player.Pause());
                Assert.Equal((int)dmr_avts_tstate_t.TS_PAUSED_PLAYBACK, dmr_stub_tstate());
                Assert.True(player.Stop());
                Assert.Equal((int)dmr_avts_tstate_t.TS_STOPPED, dmr_stub_tstate());
            }
            finally
            {
                player.Dispose();
                stack.Dispose();
            }
        }

        #endregion

        #region Streaming

        /// <summary>
        /// Serves one MP3: HEAD gives its size; a whole-file GET sends the first 100000 bytes and
        /// then holds the rest back until released; a Range GET sends from the offset at once
        /// (nothing past the file's end).
        /// </summary>
        class Mp3Server : IDisposable
        {
            /// <summary>
            /// The exact bytes served, so a test can compare them with what the player wrote to
            /// disk.
            /// </summary>
            public readonly byte[] File;
            /// <summary>
            /// Collects every Range header received; a whole-file GET adds nothing, so an empty bag
            /// means no seek has requested data yet.
            /// </summary>
            public readonly ConcurrentBag<string> Ranges = new ConcurrentBag<string>();
            public readonly string URL;
            readonly HttpListener http = new HttpListener();
            readonly ManualResetEvent release = new ManualResetEvent(false);
            /// <summary>
            /// Length given to HEAD; it can be larger than File to make the player believe in a
            /// bigger track.
            /// </summary>
            readonly long size;

            /// <param name="skip">leading bytes left out: 30 leaves the frames without the tag</param>
            /// <param name="size">the size HEAD gives instead of the file's own, when set</param>
            public Mp3Server(int skip = 0, long size = 0)
            {
                // 640030 bytes with the tag, or 640000 of frames at 128 kbit/s (16000 bytes a
                // second): a 40-second track.
                File = Mp3(640030).Skip(skip).ToArray();
                this.size = size > 0 ? size : File.Length;
                // Binding port 0 gets a free loopback port from the system; the probe is stopped
                // so the HttpListener can take that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                URL = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                http.Prefixes.Add(URL);
                http.Start();
                URL += "song.mp3";
                // Each request is served on the thread pool so a held whole-file download does not
                // block a later range request; GetContext throws once the listener is closed,
                // which ends this background thread.
                new Thread(() =>
                {
                    try { while (true) { var c = http.GetContext(); ThreadPool.QueueUserWorkItem(_ => Serve(c)); } }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            void Serve(HttpListenerContext context)
            {
                try
                {
                    var response = context.Response;
                    string range = context.Request.Headers["Range"];
                    int from = 0;
                    if (range != null)
                    {
                        Ranges.Add(range);
                        // "bytes=320015-" becomes 320015; an offset past the end is cut to the
                        // file length, so the body is then empty.
                        from = (int)Math.Min(long.Parse(range.Substring("bytes=".Length).TrimEnd('-')), File.Length);
                        response.StatusCode = 206;
                    }
                    // HEAD reports the configured size, while GET bodies use the real file length;
                    // both subtract the range start.
                    response.ContentLength64 = (context.Request.HttpMethod == "HEAD" ? size : File.Length) - from;
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        if (range == null)
                        {
                            // 100000 bytes is 6.25 s of audio, enough for a player that starts
                            // after five seconds, while the rest waits.
                            response.OutputStream.Write(File, 0, 100000);
                            response.OutputStream.Flush();
                            // Waits until Release or Dispose, at most 20 s, then sends the
                            // remainder from byte 100000.
                            release.WaitOne(20000);
                            from = 100000;
                        }
                        response.OutputStream.Write(File, from, File.Length - from);
                    }
                    response.Close();
                }
                catch (Exception) { }
            }

            public void Release() { release.Set(); }

            public void Dispose()
            {
                // Setting the event first lets held responses finish before the listener closes.
                release.Set();
                http.Close();
            }
        }

        /// <summary>
        /// Injects the server's track into a new stream player as the program does, waits until it
        /// plays, runs the rest of the test on it and disposes it.
        /// </summary>
        void WhilePlaying(Mp3Server server, Action<AudioStreamPlayer> test)
        {
            // The player downloads into the test folder; the trailing separator is included in the
            // path it gets, and the file lands there as song.mp3.
            var player = new AudioStreamPlayer(dir + Path.DirectorySeparatorChar) { AutoPlay = true };
            try
            {
                // With AutoPlay the inject starts downloading and playing; the first request is a
                // whole-file GET, which the server holds after 100000 bytes.
                Assert.True(player.Inject(new DlnaMedia { Title = "song", Type = ObjectType.Audio, Resources = new List<Resource> { new Resource { URL = server.URL } } }));
                Assert.True(Wait(() => player.State == PlayerState.PLAYING));
                test(player);
            }
            finally
            {
                player.Dispose();
            }
        }

        [Fact]
        public void AudioStreamPlayer_StartsAfterFiveSecondsOfAudio_AndSeeksByRestartingAtAByteRange()
        {
            using (var server = new Mp3Server())
                WhilePlaying(server, player =>
                {
                    // No range has been asked for yet, so the player started from the held
                    // whole-file download alone.
                    Assert.Equal(40, player.Duration);
                    Assert.Empty(server.Ranges);

                    // Half of 640030 bytes is 320015, the offset the range request must ask for,
                    // and half of 40 s is 20 s.
                    Assert.True(player.SeekByRate(0.5));
                    Assert.True(Wait(() => player.State == PlayerState.PLAYING && player.GetCurrentPlayingTime() >= 20));
                    Assert.Equal(new[] { "bytes=320015-" }, server.Ranges);
                    // FileShare.ReadWrite allows opening the download while another handle writes
                    // to it.
                    using (var file = new FileStream(Path.Combine(dir, "song.mp3"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // 80000 bytes is 5 s of audio at 16000 bytes a second, the part a seek
                        // waits for before playing.
                        var written = new byte[80000];
                        file.Seek(320015, SeekOrigin.Begin);
                        file.Read(written, 0, written.Length);
                        Assert.Equal(server.File.Skip(320015).Take(80000), written);
                    }
                    // the whole-file download was stopped by the seek: its rest adds nothing
                    server.Release();
                    Assert.False(Wait(() => player.GetBufferring() > 1, 1000));
                });
        }

        [Fact]
        public void AudioStreamPlayer_SeekPastTwoGigabytes_RequestsTheRangeFromThatByte()
        {
            // HEAD claims 3000000000 bytes; three quarters of that is 2250000000, past the 2^31
            // limit of an int offset.
            using (var server = new Mp3Server(size: 3000000000))
                WhilePlaying(server, player =>
                {
                    Assert.True(player.SeekByRate(0.75));
                    // At 16000 bytes a second the claimed size lasts 187500 s; three quarters of
                    // it is 140625 s, hence at least 140000.
                    Assert.True(Wait(() => player.State == PlayerState.PLAYING && player.GetCurrentPlayingTime() >= 140000));
                    Assert.Equal(new[] { "bytes=2250000000-" }, server.Ranges);
                });
        }

        [Fact]
        public void AudioStreamPlayer_SeekToTheEnd_EndsTheTrack()
        {
            using (var server = new Mp3Server())
                WhilePlaying(server, player =>
                {
                    int overed = 0;
                    player.OnPlayOvered += (s, e) => Interlocked.Increment(ref overed);
                    // A seek to the full length leaves nothing to play, so the track should end
                    // with one OnPlayOvered and the STOPPED state.
                    Assert.True(player.SeekByRate(1.0));
                    Assert.True(Wait(() => overed == 1 && player.State == PlayerState.STOPPED));
                });
        }

        [Fact]
        public void AudioStreamPlayer_SeekAfterAStopThatCutTheDownloadShort_DownloadsFromThere()
        {
            using (var server = new Mp3Server())
                WhilePlaying(server, player =>
                {
                    // Stopping during the held download leaves the local file incomplete past byte
                    // 100000.
                    Assert.True(player.Stop());
                    Assert.True(player.SeekByRate(0.05));
                    Assert.True(Wait(() => player.State == PlayerState.PLAYING));
                    // 5% of 640030 is 32001.5, asked for as 32002: the seek still asks for a byte
                    // range even though the download had stopped.
                    Assert.Equal(new[] { "bytes=32002-" }, server.Ranges);
                });
        }

        [Fact]
        public void AudioStreamPlayer_PlayAfterAStopThatCutTheDownloadShort_DownloadsTheTrackAgain()
        {
            using (var server = new Mp3Server())
                WhilePlaying(server, player =>
                {
                    Assert.True(player.Stop());
                    // The event stays set, so the new whole-file GET is not held and the whole
                    // track arrives, letting buffering reach 1.
                    server.Release();
                    Assert.True(player.Play());
                    Assert.True(Wait(() => player.State == PlayerState.PLAYING && player.GetBufferring() == 1));
                });
        }

        [Fact]
        public void AudioStreamPlayer_StartsATrackWithoutAnId3TagAfterFiveSecondsOfAudio()
        {
            // Skipping 30 bytes removes the tag, so the file starts with a frame header and is
            // 640000 bytes long.
            using (var server = new Mp3Server(30))
                WhilePlaying(server, player => { });
        }

        [Fact]
        public void AudioStreamPlayer_SeekWhereLessThanTheBufferIsLeft_ResumesWhenTheRangeEnds()
        {
            using (var server = new Mp3Server())
                WhilePlaying(server, player =>
                {
                    int overed = 0;
                    player.OnPlayOvered += (s, e) => Interlocked.Increment(ref overed);
                    // the range from here holds 0.4 s, less than the five seconds a seek waits for
                    Assert.True(player.SeekByRate(0.99));
                    Assert.True(Wait(() => overed == 1));
                });
        }
        #endregion

        [Fact]
        public void ImageStreamPlayer_DownloadsTheImageToTheTempFolder_ShowsItForTheIntervalAndEnds()
        {
            using (var server = new LoopbackPeer(false))
            {
                // 1000 ms is the time the image stays shown before the slide ends.
                var player = new ImageStreamPlayer(dir, 1000) { AutoPlay = true };
                int overed = 0;
                player.OnPlayOvered += (s, e) => Interlocked.Increment(ref overed);
                try
                {
                    var media = new DlnaMedia { Title = "photo", Type = ObjectType.Image, Resources = new List<Resource> { new Resource { URL = server.BaseURL + "media/7" } } };
                    Assert.True(player.Inject(media));
                    Assert.True(Wait(() => player.State == PlayerState.PLAYING));
                    // The image is saved under its title with .jpg in the given folder, and that
                    // path is put in the media's Tag.
                    Assert.Equal(Path.Combine(dir, "photo.jpg"), media.Tag);
                    Assert.Equal(server.Media, File.ReadAllBytes(Path.Combine(dir, "photo.jpg")));
                    // the end and the stopped state both come from the slide timer
                    Assert.True(Wait(() => overed == 1 && player.State == PlayerState.STOPPED, 3000));
                }
                finally
                {
                    player.Dispose();
                }
            }
        }

        #region Renderer

        /// <summary>
        /// Passed to the description parser with the renderer's description.
        /// </summary>
        const string UserAgent = "DLNADOC/1.50 SEC_HHP_[PC]ALLSHARE/1.0  MS-DeviceCaps/1024";

        /// <summary>
        /// Loads the peer's description.xml over HTTP and parses it into the renderer object the
        /// players are built on.
        /// </summary>
        static DMR Renderer(LoopbackPeer peer)
        {
            var uri = new Uri(peer.BaseURL + "description.xml");
            return RendererParser.ParseDevDesc(XDocument.Load(uri.ToString()), uri, UserAgent);
        }

        static DlnaMedia Media(LoopbackPeer peer, ObjectType type)
        {
            // The same audio track with one audio/mpeg resource is used for every renderer test;
            // only Type changes, so image players receive it as an image.
            return new DlnaMedia
            {
                Title = "Track 1", ObjectId = "1", Type = type, Class = "object.item.audioItem.musicTrack",
                Resources = new List<Resource> { new Resource { URL = peer.BaseURL + "media/1", ProtocolInfo = "http-get:*:audio/mpeg:*" } }
            };
        }

        [Fact]
        public void DLNAPlayer_DrivesTheRendererThroughPlayPauseSeekVolumeAndStop()
        {
            using (var peer = new LoopbackPeer(true))
            {
                var player = new DLNAPlayer(Renderer(peer)) { AutoPlay = true };
                var errors = new ConcurrentBag<ErrorCode>();
                player.OnErrorOccured += (s, code) => errors.Add(code);
                try
                {
                    Assert.True(player.Inject(Media(peer, ObjectType.Audio)));
                    Assert.True(Wait(() => player.State == PlayerState.PLAYING));
                    Assert.Equal(peer.BaseURL + "media/1", peer.TransportURI);
                    Assert.Contains("Track 1", peer.TransportMetaData);
                    // The duration comes from the peer, so the test waits until the player has
                    // read 60 s from it.
                    Assert.True(Wait(() => player.Duration == 60));

                    Assert.True(player.Pause());
                    Assert.True(Wait(() => player.State == PlayerState.PAUSED));
                    Assert.Equal("PAUSED_PLAYBACK", peer.TransportState);

                    Assert.True(player.SeekByRate(0.5));
                    // Volume runs from 0 to 1 on the player and is expected as 30 on the renderer,
                    // a 0-100 scale.
                    player.Volume = 0.3;
                    Assert.True(player.Mute(true));
                    Assert.True(Wait(() => peer.Volume == 30 && peer.Mute));

                    Assert.True(player.Play());
                    Assert.True(Wait(() => player.State == PlayerState.PLAYING));
                    Assert.True(player.Stop());
                    Assert.True(Wait(() => player.State == PlayerState.STOPPED));
                    Assert.Equal("STOPPED", peer.TransportState);
                    Assert.Empty(errors);
                }
                finally
                {
                    player.Dispose();
                }
            }
        }

        [Fact]
        public void DLNAImagePlayer_ShowsTheImageOnTheRendererForTheIntervalThenStopsIt()
        {
            using (var peer = new LoopbackPeer(true))
            {
                var player = new DLNAImagePlayer(Renderer(peer), 1000) { AutoPlay = true };
                int overed = 0;
                player.OnPlayOvered += (s, e) => Interlocked.Increment(ref overed);
                try
                {
                    Assert.True(player.Inject(Media(peer, ObjectType.Image)));
                    Assert.True(Wait(() => player.State == PlayerState.PLAYING));
                    Assert.Equal("PLAYING", peer.TransportState);
                    Assert.Contains("Track 1", peer.TransportMetaData);
                    Assert.True(Wait(() => overed == 1, 3000));
                    Assert.True(Wait(() => peer.TransportState == "STOPPED"));
                }
                finally
                {
                    player.Dispose();
                }
            }
        }

        [Fact]
        public void DLNAPlayer_RendererThatFailsSetAVTransportURI_ReportsSetMediaError()
        {
            DMR renderer;
            // The peer is disposed as soon as the description is parsed, so the renderer's control
            // address no longer answers.
            using (var peer = new LoopbackPeer(true)) renderer = Renderer(peer);

            var player = new DLNAPlayer(renderer) { AutoPlay = true };
            var errors = new ConcurrentBag<ErrorCode>();
            player.OnErrorOccured += (s, code) => errors.Add(code);
            // Inject still returns true: SetAVTransportURI is sent afterwards, and its failure
            // arrives as exactly one DMR_SETMEDIA_ERROR that leaves the player EJECTED.
            Assert.True(player.Inject(new DlnaMedia { Title = "x", Resources = new List<Resource> { new Resource { URL = "http://127.0.0.1:1/x" } } }));
            Assert.True(Wait(() => errors.Count > 0));
            Assert.Equal(ErrorCode.DMR_SETMEDIA_ERROR, errors.Single());
            Assert.Equal(ErrorCode.DMR_SETMEDIA_ERROR, player.Error);
            Assert.Equal(PlayerState.EJECTED, player.State);
            player.Dispose();
        }

        [Fact]
        public void PhotoSlidePlayer_SetsTheUriWithoutMetadataPlaysAndStops_AndAGoneRendererEjectsWithAnError()
        {
            var peer = new LoopbackPeer(true);
            var player = new PhotoSlidePlayer(Renderer(peer)) { AutoPlay = true };
            var errors = new ConcurrentBag<ErrorCode>();
            player.OnErrorOccured += (s, code) => errors.Add(code);
            try
            {
                Assert.True(player.Inject(Media(peer, ObjectType.Image)));
                Assert.True(Wait(() => player.State == PlayerState.PLAYING));
                Assert.Equal(peer.BaseURL + "media/1", peer.TransportURI);
                // Unlike DLNAPlayer, this player sends the URI with empty metadata.
                Assert.Equal("", peer.TransportMetaData);

                Assert.True(player.Stop());
                // Stop ends the slide player in EJECTED, not STOPPED, after the renderer itself
                // has been stopped.
                Assert.True(Wait(() => player.State == PlayerState.EJECTED));
                Assert.Equal("STOPPED", peer.TransportState);
                Assert.Empty(errors);

                Assert.True(player.Inject(Media(peer, ObjectType.Image)));
                Assert.True(Wait(() => player.State == PlayerState.PLAYING));
                // Disposing the peer while playing should eject the player and report one UNKNOWN
                // error.
                peer.Dispose();
                Assert.True(Wait(() => player.State == PlayerState.EJECTED));
                Assert.True(Wait(() => errors.Count > 0));
                Assert.Equal(ErrorCode.UNKNOWN, errors.Single());
            }
            finally
            {
                player.Dispose();
                peer.Dispose();
            }
        }

        #endregion
    }
}
