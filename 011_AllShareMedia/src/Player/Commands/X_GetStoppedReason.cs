/*
 * Renderer command whose Execute returns the action that AVTransport.X_GetStoppedReason builds for
 * the stored renderer.
 */
using System;
using DLNA;
using DLNA.Controller.Renderer;

namespace AllShare.Media.Player.Commands
{
    class X_GetStoppedReason : ICommand
    {
        /// <summary>
        /// Renderer passed on each Execute; set once in the constructor.
        /// </summary>
        private DLNA.DMR Renderer;

        public RendererCommand Command { get; private set; }

        public X_GetStoppedReason(DLNA.DMR renderer)
        {
            Renderer = renderer;
            Command = RendererCommand.X_GetStoppedReason;
        }

        public DLNA.Action Execute()
        {
            return AVTransport.X_GetStoppedReason(Renderer, 0);
        }

    }
}
