// Stand-in for the BASS audio library (Bass.Net, Un4seen.Bass): the members AllShareMedia calls.
// No sound device here, so each stream is a clock: its length comes from the file (WAV header, or
// MP3 size and bitrate), its position advances while it plays, and the END syncs fire when the
// position reaches the length. Registration makes no key and checks none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Un4seen.Bass
{
    public enum BASSError
    {
        BASS_OK = 0, BASS_ERROR_FILEOPEN = 2, BASS_ERROR_HANDLE = 5, BASS_ERROR_POSITION = 7, BASS_ERROR_INIT = 8,
        BASS_ERROR_ALREADY = 14, BASS_ERROR_NOPLAY = 24, BASS_ERROR_FILEFORM = 41
    }

    [Flags] public enum BASSFlag { BASS_DEFAULT = 0 }
    [Flags] public enum BASSInit { BASS_DEVICE_DEFAULT = 0 }
    public enum BASSStreamSystem { STREAMFILE_NOBUFFER = 0 }
    [Flags] public enum BASSSync { BASS_SYNC_END = 2, BASS_SYNC_MIXTIME = 0x40000000 }
    public enum BASSAttribute { BASS_ATTRIB_VOL = 2 }

    public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);
    public delegate void DSPPROC(int handle, int channel, IntPtr buffer, int length, IntPtr user);
    public delegate void FILECLOSEPROC(IntPtr user);
    public delegate long FILELENPROC(IntPtr user);
    public delegate int FILEREADPROC(IntPtr buffer, int length, IntPtr user);
    public delegate bool FILESEEKPROC(long offset, IntPtr user);

    public class BASS_FILEPROCS
    {
        public FILECLOSEPROC close;
        public FILELENPROC length;
        public FILEREADPROC read;
        public FILESEEKPROC seek;

        public BASS_FILEPROCS(FILECLOSEPROC closeCallback, FILELENPROC lengthCallback, FILEREADPROC readCallback, FILESEEKPROC seekCallback)
        {
            close = closeCallback; length = lengthCallback; read = readCallback; seek = seekCallback;
        }
    }

    public class BASS_INFO
    {
    }

    public static class BassNet
    {
        /// <summary>
        /// Ignores both arguments and does nothing, unlike Bass.Net, which uses the e-mail and key
        /// to register the library.
        /// </summary>
        public static void Registration(string eMail, string registrationKey) { }
    }

    public static class Utils
    {
        public static string FixTimespan(double seconds, string format)
        {
            TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
            return format == "HHMMSS"
                ? string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds)
                : string.Format("{0:00}:{1:00}", (int)t.TotalMinutes, t.Seconds);
        }
    }

    public static class Bass
    {
        /// <summary>
        /// Every stream in this stub counts bytes at this fixed rate whatever the file's format,
        /// for example 10 s gives 1764000 bytes, whereas BASS measures each channel in its own
        /// sample format.
        /// </summary>
        private const double BytesPerSecond = 44100 * 4; // 16-bit stereo output
        private class Channel
        {
            public long Length, Position;
            public bool Playing;
            public DateTime Started;
            public Timer EndTimer;
            public float Volume = 1;
            public FILECLOSEPROC Close;
            public readonly List<KeyValuePair<SYNCPROC, IntPtr>> EndSyncs = new List<KeyValuePair<SYNCPROC, IntPtr>>();
        }

        private static readonly object Lock = new object();
        private static readonly Dictionary<int, Channel> Channels = new Dictionary<int, Channel>();
        private static int nextHandle = 0x10000;
        private static bool initialized;
        private static BASSError lastError;

        private static bool Fail(BASSError error) { lastError = error; return false; }

        public static BASSError BASS_ErrorGetCode() { return lastError; }

        /// <summary>
        /// Only sets the flag and opens no output device; device, freq, win and clsid are ignored,
        /// unlike in BASS.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win, Guid clsid)
        {
            lock (Lock)
            {
                if (initialized) return Fail(BASSError.BASS_ERROR_ALREADY);
                initialized = true;
                lastError = BASSError.BASS_OK;
                return true;
            }
        }

        public static bool BASS_Free()
        {
            lock (Lock)
            {
                foreach (int handle in new List<int>(Channels.Keys)) BASS_StreamFree(handle);
                if (!initialized) return Fail(BASSError.BASS_ERROR_INIT);
                initialized = false;
                lastError = BASSError.BASS_OK;
                return true;
            }
        }

        public static BASS_INFO BASS_GetInfo() { return new BASS_INFO(); }

        /// <summary>Plugins are native add-ons that are not here: loading one fails as for a missing file.</summary>
        public static int BASS_PluginLoad(string file) { Fail(BASSError.BASS_ERROR_FILEOPEN); return 0; }

        /// <summary>
        /// Any nonzero handle succeeds without a check and 0 fails, whereas BASS frees all plugins
        /// when given 0.
        /// </summary>
        public static bool BASS_PluginFree(int handle) { return handle == 0 ? Fail(BASSError.BASS_ERROR_HANDLE) : true; }

        /// <summary>
        /// offset, length and flags are ignored and only WAV and MP3 Layer III are read, so formats
        /// BASS decodes, such as OGG or AIFF, fail here with BASS_ERROR_FILEFORM.
        /// </summary>
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            lock (Lock)
            {
                if (!initialized) { Fail(BASSError.BASS_ERROR_INIT); return 0; }
                double seconds;
                try
                {
                    seconds = ReadDuration(file);
                }
                catch (IOException) { Fail(BASSError.BASS_ERROR_FILEOPEN); return 0; }
                catch (UnauthorizedAccessException) { Fail(BASSError.BASS_ERROR_FILEOPEN); return 0; }
                if (seconds <= 0) { Fail(BASSError.BASS_ERROR_FILEFORM); return 0; }
                return Add(new Channel { Length = (long)(seconds * BytesPerSecond) & ~3L });
            }
        }

        public static int BASS_StreamCreateFileUser(BASSStreamSystem system, BASSFlag flags, BASS_FILEPROCS procs, IntPtr user)
        {
            lock (Lock)
            {
                if (!initialized) { Fail(BASSError.BASS_ERROR_INIT); return 0; }
                // Only the length callback is called; read and seek never are, unlike BASS, which
                // reads the data through them.
                long length = procs.length(user);
                if (length <= 0) { Fail(BASSError.BASS_ERROR_FILEFORM); return 0; }
                return Add(new Channel { Length = length, Close = procs.close });
            }
        }

        private static int Add(Channel channel)
        {
            int handle = nextHandle++;
            Channels[handle] = channel;
            lastError = BASSError.BASS_OK;
            return handle;
        }

        private static Channel Get(int handle)
        {
            Channel channel;
            if (!Channels.TryGetValue(handle, out channel)) Fail(BASSError.BASS_ERROR_HANDLE);
            else lastError = BASSError.BASS_OK;
            return channel;
        }

        public static bool BASS_StreamFree(int handle)
        {
            lock (Lock)
            {
                Channel c = Get(handle);
                if (c == null) return false;
                Halt(c);
                Channels.Remove(handle);
                // The close callback gets IntPtr.Zero instead of the user value given at creation,
                // which BASS passes back.
                if (c.Close != null) c.Close(IntPtr.Zero);
                return true;
            }
        }

        public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user)
        {
            lock (Lock)
            {
                Channel c = Get(handle);
                if (c == null) return 0;
                // Only END syncs are kept and MIXTIME is ignored. The result is the END sync
                // count, not a sync handle as in BASS, and other sync types are dropped.
                if ((type & BASSSync.BASS_SYNC_END) != 0) c.EndSyncs.Add(new KeyValuePair<SYNCPROC, IntPtr>(proc, user));
                return c.EndSyncs.Count;
            }
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            lock (Lock)
            {
                Channel c = Get(handle);
                if (c == null) return false;
                if (restart || c.Position >= c.Length) c.Position = 0;
                if (!c.Playing) Start(handle, c);
                return true;
            }
        }

        public static bool BASS_ChannelPause(int handle)
        {
            lock (Lock)
            {
                Channel c = Get(handle);
                if (c == null) return false;
                if (!c.Playing) return Fail(BASSError.BASS_ERROR_NOPLAY);
                Halt(c);
                return true;
            }
        }

        public static bool BASS_ChannelStop(int handle)
        {
            lock (Lock)
            {
                Channel c = Get(handle);
                if (c == null) return false;
                Halt(c);
                return true;
            }
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            lock (Lock)
            {
                Channel c = Get(handle);
                return c == null ? -1 : c.Length;
            }
        }

        public static long BASS_ChannelGetPosition(int handle)
        {
            lock (Lock)
            {
                Channel c = Get(handle);
                return c == null ? -1 : Now(c);
            }
        }

        public static bool BASS_ChannelSetPosition(int handle, long pos)
        {
            lock (Lock)
            {
                Channel c = Get(handle);
                if (c == null) return false;
                if (pos < 0 || pos > c.Length) return Fail(BASSError.BASS_ERROR_POSITION);
                bool playing = c.Playing;
                Halt(c);
                c.Position = pos & ~3L;
                if (playing) Start(handle, c);
                return true;
            }
        }

        public static bool BASS_ChannelSetPosition(int handle, double seconds)
        {
            return BASS_ChannelSetPosition(handle, (long)(seconds * BytesPerSecond));
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            lock (Lock)
            {
                return Get(handle) == null || pos < 0 ? -1 : pos / BytesPerSecond;
            }
        }

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            lock (Lock)
            {
                Channel c = Get(handle);
                if (c == null) return false;
                c.Volume = value;
                return true;
            }
        }

        private static long Now(Channel c)
        {
            if (!c.Playing) return c.Position;
            long pos = c.Position + (long)((DateTime.UtcNow - c.Started).TotalSeconds * BytesPerSecond);
            return Math.Min(pos, c.Length) & ~3L;
        }

        private static void Start(int handle, Channel c)
        {
            c.Playing = true;
            c.Started = DateTime.UtcNow;
            double remaining = (c.Length - c.Position) / BytesPerSecond * 1000;
            c.EndTimer = new Timer(state => End(handle, c), null, (long)Math.Max(0, remaining), Timeout.Infinite);
        }

        private static void Halt(Channel c)
        {
            c.Position = Now(c);
            c.Playing = false;
            if (c.EndTimer != null) { c.EndTimer.Dispose(); c.EndTimer = null; }
        }

        private static void End(int handle, Channel c)
        {
            List<KeyValuePair<SYNCPROC, IntPtr>> syncs;
            lock (Lock)
            {
                if (!c.Playing || !Channels.ContainsKey(handle)) return;
                Halt(c);
                c.Position = c.Length;
                syncs = new List<KeyValuePair<SYNCPROC, IntPtr>>(c.EndSyncs);
            }
            foreach (var sync in syncs) sync.Key(1, handle, 0, sync.Value);
        }

        /// <summary>Seconds of audio in a WAV (from its header) or MP3 (size over the first frame's bitrate) file; 0 for any other data.</summary>
        private static double ReadDuration(string file)
        {
            using (FileStream s = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] head = new byte[64];
                int n = s.Read(head, 0, head.Length);
                if (n >= 44 && head[0] == 'R' && head[1] == 'I' && head[2] == 'F' && head[3] == 'F' && head[8] == 'W')
                {
                    int byteRate = BitConverter.ToInt32(head, 28);
                    return byteRate > 0 ? (s.Length - 44) / (double)byteRate : 0;
                }

                long start = 0;
                if (n >= 10 && head[0] == 'I' && head[1] == 'D' && head[2] == '3')
                {
                    start = 10 + ((head[6] & 0x7F) << 21 | (head[7] & 0x7F) << 14 | (head[8] & 0x7F) << 7 | (head[9] & 0x7F));
                }
                s.Seek(start, SeekOrigin.Begin);
                byte[] frame = new byte[4];
                if (s.Read(frame, 0, 4) < 4 || frame[0] != 0xFF || (frame[1] & 0xE0) != 0xE0) return 0;
                int bitrate = Mp3Bitrate(frame);
                return bitrate > 0 ? (s.Length - start) * 8.0 / bitrate : 0;
            }
        }

        private static readonly int[] Mpeg1Layer3 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
        private static readonly int[] Mpeg2Layer3 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };

        private static int Mp3Bitrate(byte[] frame)
        {
            int version = (frame[1] >> 3) & 3, layer = (frame[1] >> 1) & 3, index = frame[2] >> 4;
            if (layer != 1) return 0; // Layer III only
            return (version == 3 ? Mpeg1Layer3 : Mpeg2Layer3)[index] * 1000;
        }
    }
}
