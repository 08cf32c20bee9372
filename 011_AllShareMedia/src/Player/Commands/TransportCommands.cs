/*
 * Each class stores the renderer and its own arguments and tags itself with a RendererCommand,
 * which the queue passes to its callbacks and which ToErrorCode uses to choose the error. Execute
 * makes the blocking UPnP call and returns its Action. Nothing is sent when the command is built,
 * only when the queue's worker executes it.
 */
using System;
using DLNA;
using DLNA.Controller.Renderer;
using DLNA.Media;

namespace AllShare.Media.Player.Commands
{
    /// <summary>
    /// Queued AVTransport commands on instance 0 of a renderer; each runs when executed.
    /// </summary>
    internal class Play : ICommand
    {
        private DMR Renderer;
        public RendererCommand Command { get; private set; }

        public Play(DMR renderer)
        {
            Renderer = renderer;
            Command = RendererCommand.Play;
        }

        public DLNA.Action Execute()
        {
            // The last argument is the play speed, 1 for normal speed.
            return AVTransport.Play(Renderer, 0, 1);
        }
    }

    internal class Pause : ICommand
    {
        private DMR Renderer;
        public RendererCommand Command { get; private set; }

        public Pause(DMR renderer)
        {
            Renderer = renderer;
            Command = RendererCommand.Pause;
        }

        public DLNA.Action Execute()
        {
            return AVTransport.Pause(Renderer, 0);
        }
    }

    internal class Stop : ICommand
    {
        private DMR Renderer;
        public RendererCommand Command { get; private set; }

        public Stop(DMR renderer)
        {
            Renderer = renderer;
            Command = RendererCommand.Stop;
        }

        public DLNA.Action Execute()
        {
            return AVTransport.Stop(Renderer, 0);
        }
    }

    /// <summary>
    /// Seeks to a time given in seconds, sent as REL_TIME "H:MM:SS".
    /// </summary>
    internal class Seek : ICommand
    {
        private DMR Renderer;
        private long Second;
        public RendererCommand Command { get; private set; }

        public Seek(DMR renderer, long second)
        {
            Renderer = renderer;
            Second = second;
            Command = RendererCommand.Seek;
        }

        public DLNA.Action Execute()
        {
            TimeSpan t = TimeSpan.FromSeconds(Second);
            // For example, 3725 s is sent as "1:02:05". Hours are not wrapped at a day, so 90000 s
            // becomes "25:00:00".
            return AVTransport.Seek(Renderer, 0, Unit.REL_TIME, string.Format("{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds));
        }
    }

    /// <summary>
    /// Hands the renderer the media's original URL with its DIDL-Lite metadata.
    /// </summary>
    internal class SetAVTransportURI : ICommand
    {
        private DMR Renderer;
        private DlnaMedia Media;
        public RendererCommand Command { get; private set; }

        public SetAVTransportURI(DMR renderer, DlnaMedia media)
        {
            Renderer = renderer;
            Media = media;
            Command = RendererCommand.SetAVTransportURI;
        }

        public DLNA.Action Execute()
        {
            // The extension method builds the request from the DlnaMedia object, not from a bare
            // URL.
            return SetAVTransportExtension.SetAVTransportURI(Renderer, 0, Media);
        }
    }

    /// <summary>
    /// Hands the renderer a bare URL with empty metadata.
    /// </summary>
    internal class SetAVTransportURIWithoutMetaData : ICommand
    {
        private DMR Renderer;
        private string URL;
        public RendererCommand Command { get; private set; }

        public SetAVTransportURIWithoutMetaData(DMR renderer, string url)
        {
            Renderer = renderer;
            URL = url;
            // It has the same tag as SetAVTransportURI, so its failures map to the same error
            // codes.
            Command = RendererCommand.SetAVTransportURI;
        }

        public DLNA.Action Execute()
        {
            // An empty string goes as the metadata argument, so the renderer gets the URL alone.
            return AVTransport.SetAVTransportURI(Renderer, 0, URL, string.Empty);
        }
    }
}
