/*
 * Exercises the DMR wrapper as a running renderer. A shared fixture initialises and starts the
 * native stack once for the class. Tests either call the metadata parser directly on unmanaged
 * UTF-8 buffers or push marshaled parameter structs into the native library through dmr_stub_fire,
 * which hands them to the registered callbacks, and then check the callback's return code.
 */
using System;
using System.Runtime.InteropServices;
using AllShare.DLNADmrStack;
using AllSharePlayer.DMR;
using AllSharePlayer.DMR.Behavior;
using DLNA.Media;
using Xunit;

namespace AllSharePlayer.Tests
{
    /// <summary>
    /// This PC as a renderer: the wrapper registers CallBackFunctions with the native stack (its
    /// stand-in libpin3stub.so), and each test fires an action the way a controller does.
    /// </summary>
    public class RendererTests : IClassFixture<RendererTests.Renderer>
    {
        /// <summary>As 001's MainFrame.InitializeDMRApi starts it; stopped and terminated after the tests.</summary>
        public class Renderer : IDisposable
        {
            /// <summary>
            /// Owned by the fixture for all tests in the class, so every fired action reaches the
            /// same registered CallBackFunctions instance.
            /// </summary>
            readonly DmrAPIWrapper wrapper = new DmrAPIWrapper(new CallBackFunctions());

            /// <summary>
            /// xUnit builds this fixture once before the first test and disposes it after the last
            /// one. Initialize must succeed before Start, and a failed assert here fails every test
            /// in the class.
            /// </summary>
            public Renderer()
            {
                Assert.True(wrapper.Initialize("PC", wrapper.CreateDeviceUDN(), "device-id"));
                Assert.True(wrapper.Start());
            }

            public void Dispose() { wrapper.Dispose(); }
        }

        // What the stand-in stack does when a controller sends an action: the registered callback gets the parameter.
        [DllImport(DmrAPIWrapper.DLL_DMR_NAME)]
        static extern int dmr_stub_fire(d_cmd_t cmd, IntPtr param);

        const string Url = "http://127.0.0.1:8093/music/song.mp3";
        const string Didl =
            "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"" +
            " xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\"><item id=\"a1\" parentID=\"0\" restricted=\"1\">" +
            "<dc:title>Song</dc:title><upnp:class>object.item.audioItem.musicTrack</upnp:class>" +
            "<res protocolInfo=\"http-get:*:audio/mpeg:*\">" + Url + "</res></item></DIDL-Lite>";

        /// <summary>
        /// Copies the struct into a freshly allocated unmanaged block of its marshaled size, fires
        /// the command, and frees the block in finally. The pointer is valid only during the native
        /// call, so the callback must be done with it before returning. StructureToPtr gets false
        /// because the new block holds no earlier struct to release.
        /// </summary>
        static int Fire<T>(d_cmd_t cmd, T param)
        {
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            try
            {
                Marshal.StructureToPtr(param, p, false);
                return dmr_stub_fire(cmd, p);
            }
            finally { Marshal.FreeHGlobal(p); }
        }

        // The stack hands the metadata on as a NUL-terminated UTF-8 string.
        static IntPtr Utf8(string text)
        {
            // Two zero bytes are appended, so the buffer is terminated whatever the reader
            // expects; the caller owns the block and must free it.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text + "\0\0");
            IntPtr p = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, p, bytes.Length);
            return p;
        }

        static dmr_avts_param_t AvtsParam(IntPtr uri, IntPtr meta)
        {
            // Either pointer may be zero; the two position buffers are set to ten-character arrays
            // before the struct is marshaled.
            return new dmr_avts_param_t { uri = uri, meta = meta, mediaduration = new char[10], currentposition = new char[10] };
        }

        [Fact]
        public void SetAvTransportUri_MetadataIsParsedIntoTheMediaToPlay()
        {
            // with bytes after the closing tag and no sec namespace
            IntPtr meta = Utf8(Didl + "garbage");
            // Trailing bytes after the closing tag still give exactly one item, with its title, an
            // Audio type taken from the musicTrack class, and the res text as its URL.
            try
            {
                var media = DmrSetAvtUriMsgExe.ExtractMediaInfo(meta);
                Assert.Single(media);
                Assert.Equal("Song", media[0].Title);
                Assert.Equal(ObjectType.Audio, media[0].Type);
                Assert.Equal(Url, media[0].Resources[0].URL);
            }
            finally { Marshal.FreeHGlobal(meta); }
        }

        [Fact]
        public void SetAvTransportUri_MetadataWithoutClosingTagGivesNoMedia()
        {
            // Removing the closing tag yields an empty list rather than an exception, and so does
            // a zero pointer, checked after the buffer is freed.
            IntPtr meta = Utf8(Didl.Replace("</DIDL-Lite>", ""));
            try { Assert.Empty(DmrSetAvtUriMsgExe.ExtractMediaInfo(meta)); }
            finally { Marshal.FreeHGlobal(meta); }
            Assert.Empty(DmrSetAvtUriMsgExe.ExtractMediaInfo(IntPtr.Zero));
        }

        [Fact]
        public void SetAvTransportUri_WithNeitherMetadataNorUriIsRefused()
        {
            // With both the URI and the metadata pointers zero, the callback is expected to return
            // 801.
            Assert.Equal(801, Fire(d_cmd_t.A_SET_AVT_URI, AvtsParam(IntPtr.Zero, IntPtr.Zero)));
        }

        [Fact]
        public void VolumeAndMute_OtherCommandsOrDirectionsAreRefused()
        {
            // Each call is refused with -1: a volume command whose inner cmd is mute, a volume set
            // with direction 3, and a mute set with vflag 1.
            Assert.Equal(-1, Fire(d_cmd_t.R_VOL, new dmr_rparam_t { cmd = (byte)d_cmd_t.R_MUTE, dir = DmrAPIWrapper.D_SET }));
            Assert.Equal(-1, Fire(d_cmd_t.R_VOL, new dmr_rparam_t { cmd = (byte)d_cmd_t.R_VOL, dir = 3 }));
            Assert.Equal(-1, Fire(d_cmd_t.R_MUTE, new dmr_rparam_t { cmd = (byte)d_cmd_t.R_MUTE, dir = DmrAPIWrapper.D_SET, vflag = 1 }));
        }
    }
}
