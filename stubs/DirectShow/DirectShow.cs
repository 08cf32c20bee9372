// Stand-in for DirectShow (the COM filter graph, the DirectShowLib-style interfaces and helpers)
// and for the WPF MediaKit-style player bases and video element (MediaPlayerBase, MediaUriPlayer,
// DLNAMediaUriElement) that AllShareMedia's video player builds on. A video renderer cannot be had
// here: a graph takes filters, connects nothing and renders nothing; the element keeps the source,
// position and volume it is given. Compiled into AllShareMedia (the XAML names the element there).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using AllShare.Media.DirectShow.MediaPlayers;

namespace AllShare.Media.DirectShow.MediaPlayers
{
    public enum PinDirection { Input, Output }
    public enum VideoRendererType { VideoMixingRenderer9, EnhancedVideoRenderer }
    public enum EventCode { Complete = 0x01, StErrStopped = 0x06, BufferingData = 0x11, OleEvent = 0x18 }
    [Flags] public enum AMSeekingSeekingFlags { NoPositioning = 0, AbsolutePositioning = 1 }

    public static class FilterCategory
    {
        public static readonly Guid AudioRendererCategory = new Guid("e0f158e1-cb04-11d0-bd4e-00a0c911ce86");
        public static readonly Guid VideoInputDevice = new Guid("860bb310-5d01-11d0-bd3b-00a0c911ce86");
    }

    public class DsLong
    {
        private readonly long value;
        public DsLong(long value) { this.value = value; }
        public long ToInt64() { return value; }
    }

    public class DsDevice
    {
        public string Name { get; private set; }
        /// <summary>No capture or sound devices are enumerated here.</summary>
        public static DsDevice[] GetDevicesOfCat(Guid category) { return new DsDevice[0]; }
    }

    public interface IPin { }
    public interface IBaseFilter { }
    public interface IFilterGraph
    {
        int AddFilter(IBaseFilter filter, string name);
        int Connect(IPin output, IPin input);
    }
    public interface IGraphBuilder : IFilterGraph
    {
        int RenderFile(string file, string playList);
        int Abort();
    }
    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
        void StopWhenReady();
    }
    public interface IMediaSeeking
    {
        int SetPositions(DsLong current, AMSeekingSeekingFlags currentFlags, DsLong stop, AMSeekingSeekingFlags stopFlags);
        int GetPositions(out long current, out long stop);
    }
    public interface IMediaEventEx
    {
        int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData);
        int GetEvent(out EventCode code, out IntPtr param1, out IntPtr param2, int timeout);
        int FreeEventParams(EventCode code, IntPtr param1, IntPtr param2);
    }
    public interface IFileSourceFilter
    {
        int Load(string fileName, object mediaType);
    }
    public interface IFunFileStreamFilter
    {
        int SetDownPath(string path);
        int SetUseExternalDecoder(int use);
        int GetExistAVInfo(out int hasAV);
        int Terminate();
        int Abort();
        int SetDurationCallback2(FunFileStreamFilterFunction.FUN_DURATION_CALLBACK2 callback, IntPtr user);
    }

    /// <summary>
    /// A filter graph that keeps its filters and plays a clock: RenderFile takes the file, Run,
    /// Pause and Stop move the state, positions are kept in 100 ns units; it renders nothing.
    /// </summary>
    public class FilterGraph : IGraphBuilder, IMediaControl, IMediaSeeking, IMediaEventEx
    {
        internal readonly List<IBaseFilter> Filters = new List<IBaseFilter>();
        private long position;
        private const int VFW_E_CANNOT_CONNECT = unchecked((int)0x80040217);
        private const int VFW_E_NOT_FOUND = unchecked((int)0x80070002);

        public int AddFilter(IBaseFilter filter, string name) { Filters.Add(filter); return 0; }
        public int Connect(IPin output, IPin input) { return output == null || input == null ? VFW_E_CANNOT_CONNECT : 0; }
        public int RenderFile(string file, string playList) { return System.IO.File.Exists(file) ? 0 : VFW_E_NOT_FOUND; }
        public int Abort() { return 0; }
        public int Run() { return 0; }
        public int Pause() { return 0; }
        public int Stop() { position = 0; return 0; }
        public void StopWhenReady() { Stop(); }
        public int SetPositions(DsLong current, AMSeekingSeekingFlags currentFlags, DsLong stop, AMSeekingSeekingFlags stopFlags)
        {
            if (current != null) position = current.ToInt64();
            return 0;
        }
        public int GetPositions(out long current, out long stop) { current = position; stop = position; return 0; }
        public int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData) { return 0; }
        public int GetEvent(out EventCode code, out IntPtr param1, out IntPtr param2, int timeout)
        {
            code = 0; param1 = IntPtr.Zero; param2 = IntPtr.Zero;
            return unchecked((int)0x80004004); // E_ABORT: no event waiting
        }
        public int FreeEventParams(EventCode code, IntPtr param1, IntPtr param2) { return 0; }
    }

    public static class DsFindPin
    {
        /// <summary>The stand-in filters have no pins.</summary>
        public static IPin ByDirection(IBaseFilter filter, PinDirection direction, int index) { return null; }
    }

    public static class DsROT
    {
        public static int AddGraphToRot(object graph, out int cookie) { cookie = 0; return 0; }
        public static int RemoveGraphFromRot(ref int cookie) { cookie = 0; return 0; }
    }
}
