/*
 * Command that asks a DLNA renderer for the volume of its Master channel, passing 0 as the
 * instance argument.
 */
using System;
using DLNA;
using DLNA.Controller;
using DLNA.Controller.Renderer;

namespace AllShare.Media.Player.Commands
{
    /// <summary>
    /// Control Point에서 DMR로 볼륨정보를 요청하는 명령어를 구현하고, 실행
    /// </summary>
    internal class GetVolume : ICommand
    {
        private DMR Renderer;

        public RendererCommand Command
        {
            get;
            private set;
        }


        public GetVolume(DMR renderer)
        {
            this.Renderer = renderer;
            this.Command = RendererCommand.GetVolume;
        }

        #region ICommand implement

        public DLNA.Action Execute()
        {
            // Each Execute call builds a new request for the stored renderer.
            return RenderingControl.GetVolume(Renderer, 0, Channels.Master);
        }
        #endregion
    }
}
