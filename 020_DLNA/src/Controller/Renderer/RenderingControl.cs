/*
 * Sends RenderingControl volume and mute requests to a DMR. The four public extension methods all
 * route through one private Invoke, which adds InstanceID and Channel first and then any extra
 * arguments. As a result, the methods differ only in the action name and an optional final value.
 */
using System.Collections.Generic;

namespace DLNA.Controller.Renderer
{
    /// <summary>
    /// RenderingControl volume and mute actions of a DMR; each returns the answer Action.
    /// </summary>
    public static class RenderingControl
    {
        /// <summary>
        /// Key given to the renderer's indexer to pick the RenderingControl service for every
        /// request in this class.
        /// </summary>
        static ServiceIdName ServiceID = ServiceIdName.RenderingControl;

        public static Action GetVolume(this DMR renderer, int instanceID, Channels channel)
        {
            return Invoke(renderer, "GetVolume", instanceID, channel);
        }

        public static Action SetVolume(this DMR renderer, int instanceID, Channels channel, int desiredVolume)
        {
            return Invoke(renderer, "SetVolume", instanceID, channel, new Argument("DesiredVolume", Direction.IN, desiredVolume));
        }

        public static Action GetMute(this DMR renderer, int instanceID, Channels channel)
        {
            return Invoke(renderer, "GetMute", instanceID, channel);
        }

        public static Action SetMute(this DMR renderer, int instanceID, Channels channel, bool desiredMute)
        {
            // The bool is sent as text: true becomes "1" and false becomes "0".
            return Invoke(renderer, "SetMute", instanceID, channel, new Argument("DesiredMute", Direction.IN, desiredMute ? "1" : "0"));
        }

        /// <summary>
        /// GetVolume and GetMute pass no extras, so more is empty and AddRange adds nothing. For
        /// example, SetVolume(renderer, 0, Channels.Master, 30) builds InstanceID=0,
        /// Channel=Master, DesiredVolume=30.
        /// </summary>
        private static Action Invoke(DMR renderer, string name, int instanceID, Channels channel, params Argument[] more)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));
            // The channel is passed as the enum value itself, not as its name through
            // Enum.GetName.
            arguments.Add(new Argument("Channel", Direction.IN, channel));
            arguments.AddRange(more);

            IAction action = new Action(name, arguments);
            return renderer[ServiceID].InvokeAction(action, renderer.UserAgent, false);
        }
    }

    public enum StopCauser
    {
        DMC_Stop = 0,
        DMR_UserStop,
        Error,
        InjectCommand,
        ContentsFinished,
        None
    }

    public enum Channels
    {
        Master = 0
    }

    public enum PresetName
    {
        FactoryDefaults = 0
    }
}
