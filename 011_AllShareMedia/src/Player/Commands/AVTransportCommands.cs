/*
 * Wraps renderer control requests as ICommand objects. Each object captures its target DMR and
 * arguments when it is built, reports which RendererCommand it stands for, and sends the request
 * only when Execute is called, returning the resulting DLNA.Action.
 */
using System;
using DLNA;
using DLNA.Controller.Renderer;

namespace AllShare.Media.Player.Commands
{
    internal class SetVolume : ICommand
    {
        private DMR Renderer;
        /// <summary>
        /// The volume is passed on unchanged; no range check is made here.
        /// </summary>
        private int Volume;

        public RendererCommand Command{ get; private set; }

        public SetVolume(DMR renderer, int volume)
        {
            Renderer = renderer;
            Volume = volume;

            Command = RendererCommand.SetVolume;
        }

        public DLNA.Action Execute()
        {
            // Apart from the volume, the arguments are fixed, and the Master channel is always
            // targeted.
            return RenderingControl.SetVolume(Renderer, 0, Channels.Master, Volume);
        }
    }

    internal class GetTransportInfo : ICommand
    {
        private DMR Renderer;

        public RendererCommand Command { get; private set; }

        public GetTransportInfo(DMR renderer)
        {
            Renderer = renderer;

            Command = RendererCommand.GetTransportInfo;
        }

        public DLNA.Action Execute()
        {
            return AVTransport.GetTransportInfo(Renderer, 0);
        }
    }

}
