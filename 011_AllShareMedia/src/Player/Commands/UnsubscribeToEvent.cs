/*
 * Renderer command that ends a GENA event subscription: Execute casts the stored service to
 * IGenaNotifyListener, calls UnSubscribe and returns no action.
 */
using System;
using DLNA;
using DLNA.Controller.Renderer;

namespace AllShare.Media.Player.Commands
{
    class UnsubscribeToEvent : ICommand
    {

        private DLNA.IService Service;

        public RendererCommand Command { get; private set; }

        public UnsubscribeToEvent(DLNA.IService service)
        {
            Service = service;
            Command = RendererCommand.UnsubscribeToEvent;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the service does not implement
        /// IGenaNotifyListener.
        /// </summary>
        public DLNA.Action Execute()
        {
            ((IGenaNotifyListener)Service).UnSubscribe();
            return null;
        }

    }
}
