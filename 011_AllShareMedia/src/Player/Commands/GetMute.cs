/*
 * Command that asks a DLNA renderer for the mute state of its Master channel, with instance
 * argument 0.
 */
using System;
using DLNA;
using DLNA.Controller;
using DLNA.Controller.Renderer;

namespace AllShare.Media.Player.Commands
{
    /// <summary>
    /// Control Point로 DMR의 Mute 상태를 요청하는 명령
    /// </summary>
    internal class GetMute : ICommand
    {
        private DMR Renderer;

        public RendererCommand Command
        {
            get;
            private set;
        }

        public GetMute(DMR renderer)
        {
            this.Renderer = renderer;
            this.Command = RendererCommand.GetMute;
        }

        #region ICommand implement

        public DLNA.Action Execute()
        {
            // The request is built and returned when Execute is called, not in the constructor.
            return RenderingControl.GetMute(Renderer, 0, Channels.Master);
        }
        #endregion
    }
}
