/*
 * Wraps one SetMute request for a DMR renderer as an ICommand. Execute sends
 * RenderingControl.SetMute with 0, 0 and the stored flag and returns the resulting action.
 */
using System;

using DLNA;
using DLNA.Controller.Renderer;

namespace AllShare.Media.Player.Commands
{
    class SetMute : ICommand
    {
        public RendererCommand Command { get; private set; }

        private DMR Renderer;
        private bool Flag;

        public SetMute(DMR renderer, bool flag)
        {
            Renderer = renderer;
            Flag = flag;
            Command = RendererCommand.SetMute;
        }

        public DLNA.Action Execute()
        {
            return RenderingControl.SetMute(Renderer, 0, 0, Flag);
        }
    }
}
