// Stand-in for the WPF MediaKit-style DirectShow players and video element that AllShareMedia's
// video player builds on (see DirectShow.cs): the player bases keep a filter graph and raise the
// media events on their dispatcher; the element hands its source to a DLNAMediaUriPlayer and keeps
// position, duration and volume. No video is drawn.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using AllShare.Media.DirectShow.MediaPlayers;

namespace AllShare.Media.DirectShow.MediaPlayers
{
    public abstract class MediaPlayerBase : DispatcherObject
    {
        protected IGraphBuilder m_graph;
        public VideoRendererType VideoRenderer { get; set; }
        public string AudioRendererName { get; set; }
        public bool HasVideo { get; protected set; }
        public int NaturalVideoWidth { get; protected set; }
        public int NaturalVideoHeight { get; protected set; }

        public event EventHandler MediaOpened;
        public event EventHandler MediaClosed;
        public event EventHandler MediaEnded;
        public event EventHandler<MediaFailedEventArgs> MediaFailed;

        protected MediaPlayerBase()
        {
            AudioRendererName = "Default DirectSound Device";
            HasVideo = true;
        }

        /// <summary>
        /// The library creates and configures a real VMR9 or EVR filter here, while this stub adds
        /// an empty filter to the graph under the renderer type's name. The returned renderer is
        /// therefore never null.
        /// </summary>
        protected IBaseFilter CreateVideoRenderer(VideoRendererType type, IGraphBuilder graph)
        {
            IBaseFilter renderer = new StandInFilter();
            graph.AddFilter(renderer, type.ToString());
            return renderer;
        }

        /// <summary>
        /// The category argument is ignored and an empty filter is always added under the given
        /// name. The library, by contrast, adds a filter only for a device of that category whose
        /// name matches.
        /// </summary>
        protected static IBaseFilter AddFilterByName(IGraphBuilder graph, Guid category, string name)
        {
            IBaseFilter filter = new StandInFilter();
            graph.AddFilter(filter, name);
            return filter;
        }

        /// <summary>
        /// Only a FilterGraph from these stubs is emptied, by clearing its list. The library
        /// removes each filter through the graph interface, so any other IGraphBuilder passed here
        /// keeps its filters in this stub.
        /// </summary>
        public static void RemoveAllFilters(IGraphBuilder graph)
        {
            FilterGraph filterGraph = graph as FilterGraph;
            if (filterGraph != null) filterGraph.Filters.Clear();
        }

        protected virtual void SetupFilterGraph(IFilterGraph graph) { }
        protected void checkFilters() { }
        protected bool IsGetVideoSize(IBaseFilter renderer) { return renderer != null && NaturalVideoWidth > 0; }
        protected void SetNativePixelSizes(IBaseFilter renderer) { }
        protected void StopGraphPollTimer() { }

        protected void StopInternal()
        {
            IMediaControl control = m_graph as IMediaControl;
            if (control != null) control.Stop();
        }

        public virtual void Play()
        {
            IMediaControl control = m_graph as IMediaControl;
            if (control != null) control.Run();
        }

        public virtual void Pause()
        {
            IMediaControl control = m_graph as IMediaControl;
            if (control != null) control.Pause();
        }

        public virtual void Stop() { StopInternal(); }
        public virtual bool Abort() { return true; }
        public virtual void Close() { FreeResources(); }
        protected virtual void FreeResources() { }

        protected virtual void OnMediaEvent(EventCode code, IntPtr lparam1, IntPtr lparam2)
        {
            if (code == EventCode.Complete && MediaEnded != null) MediaEnded(this, EventArgs.Empty);
        }

        protected void InvokeMediaOpened() { if (MediaOpened != null) MediaOpened(this, EventArgs.Empty); }
        protected void InvokeMediaClosed(EventArgs e) { if (MediaClosed != null) MediaClosed(this, e); }
        protected void InvokeMediaFailed(MediaFailedEventArgs e) { if (MediaFailed != null) MediaFailed(this, e); }

        private class StandInFilter : IBaseFilter { }
    }

    public abstract class MediaSeekingPlayer : MediaPlayerBase
    {
        public long MediaPosition
        {
            get
            {
                long current = 0, stop;
                IMediaSeeking seeking = m_graph as IMediaSeeking;
                if (seeking != null) seeking.GetPositions(out current, out stop);
                return current;
            }
            set
            {
                IMediaSeeking seeking = m_graph as IMediaSeeking;
                if (seeking != null) seeking.SetPositions(new DsLong(value), AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning);
            }
        }
    }

    public abstract class MediaUriPlayer : MediaSeekingPlayer
    {
        private Uri source;

        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                OpenSource();
            }
        }

        protected abstract void OpenSource();
    }
}

namespace AllShare.Media.DirectShow.Constants
{
}

namespace AllShare.Media.DirectShow.DsProperties
{
    public class DsProperties { }
}

namespace AllShare.Media.DirectShow.Filters
{
    public class DsVideoRenderer9Windowless { }
}

namespace AllShare.Media.DirectShow.Controls
{
    public delegate void ChangedMediaPosition(long position);
    public delegate void ProgressChanged(double value);

    public enum MediaPositionFormat { MediaTime, Frame, None }

    /// <summary>A video element that seeks; positions are media time (100 ns units).</summary>
    public class MediaSeekingElement : FrameworkElement
    {
        public MediaPositionFormat CurrentPositionFormat { get; set; }
    }

    /// <summary>
    /// The video element of the player views: a FrameworkElement that opens its Source through a
    /// DLNAMediaUriPlayer and relays the player's events; times are in 100 ns units.
    /// </summary>
    public class DLNAMediaUriElement : MediaSeekingElement
    {
        private DLNAMediaUriPlayer player;
        private Uri source;
        private long position;

        public event EventHandler<MediaFailedEventArgs> MediaFailed;
        public event RoutedEventHandler MediaEnded;
        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaClosed;
        public event ChangedMediaPosition OnChangedMediaPosition;
        public event ProgressChanged OnProgressChanged;
        public event BufferingStateChanged OnBufferingStateChanged;

        public long Duration { get; set; }
        public long MediaDuration { get { return Duration; } }
        public double Volume { get; set; }
        public int ScreenRatio { get; set; }
        public int NaturalVideoWidth { get { return player == null ? 0 : player.NaturalVideoWidth; } }
        public int NaturalVideoHeight { get { return player == null ? 0 : player.NaturalVideoHeight; } }

        public DLNAMediaUriElement()
        {
            Volume = 1.0;
        }

        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                if (player == null)
                {
                    player = DLNAMediaUriPlayer.CreateDLNAMediaUriPlayer();
                    player.MediaOpened += (s, e) => Dispatcher.BeginInvoke(new Action(() => { if (MediaOpened != null) MediaOpened(this, new RoutedEventArgs()); }));
                    player.MediaClosed += (s, e) => Dispatcher.BeginInvoke(new Action(() => { if (MediaClosed != null) MediaClosed(this, new RoutedEventArgs()); }));
                    player.MediaEnded += (s, e) => Dispatcher.BeginInvoke(new Action(() => { if (MediaEnded != null) MediaEnded(this, new RoutedEventArgs()); }));
                    player.MediaFailed += (s, e) => Dispatcher.BeginInvoke(new Action(() => { if (MediaFailed != null) MediaFailed(this, e); }));
                    player.OnIsBufferingChanged += b => { if (OnBufferingStateChanged != null) OnBufferingStateChanged(b); };
                }
                player.Dispatcher.BeginInvoke(new Action(() => player.Source = value));
            }
        }

        public long MediaPosition
        {
            get { return position; }
            set { Seek(value); }
        }

        public void Seek(long newPosition)
        {
            position = newPosition;
            if (player != null) player.Dispatcher.BeginInvoke(new Action(() => player.MediaPosition = newPosition));
            if (OnChangedMediaPosition != null) OnChangedMediaPosition(newPosition);
        }

        public void Play() { if (player != null) player.Dispatcher.BeginInvoke(new Action(() => player.Play())); }
        public void Pause() { if (player != null) player.Dispatcher.BeginInvoke(new Action(() => player.Pause())); }
        public void Stop() { if (player != null) player.Dispatcher.BeginInvoke(new Action(() => player.Stop())); }
        public void Close() { if (player != null) player.Dispatcher.BeginInvoke(new Action(() => player.Close())); }
        public void ClearSurface() { InvalidateVisual(); }
        public void UpdateRatio(int ratio) { ScreenRatio = ratio; }
    }
}
