/*
 * Wraps an event subscription on a DLNA service as a renderer command tagged SubscribeToEvent.
 */
using System;
using AllShare.Media.Player.Commands;
using DLNA;

namespace AllShare.Media.Player.Commands
{
    class SubscribeToEvent : ICommand
    {
        private IService Service;

        public RendererCommand Command { get; private set; }

        public SubscribeToEvent(IService service)
        {
            Service = service;
            Command = RendererCommand.SubscribeToEvent;
        }

        /// <summary>
        /// Casts the service to IGenaNotifyListener, which throws if it doesn't implement it, calls
        /// Subscribe, and returns null instead of an action.
        /// </summary>
        public DLNA.Action Execute()
        {
            ((IGenaNotifyListener)Service).Subscribe();
            return null;
        }
    }
}
