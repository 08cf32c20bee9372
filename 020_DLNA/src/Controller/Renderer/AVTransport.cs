/*
 * Builds AVTransport requests for a DMR as C# extension methods. Each operation comes in two forms
 * that build the same argument list and Action. The "Async" form hands it to the service's
 * InvokeActionAsync and returns that bool. The plain form hands it to InvokeAction and returns the
 * Action it gives back. Every request starts with an InstanceID argument, takes its service from
 * the renderer's indexer keyed by ServiceID, and passes the renderer's UserAgent plus a false
 * flag. PlayMode and Unit supply the names that SetPlayMode and Seek send as text.
 */
using System;
using System.Collections.Generic;

namespace DLNA.Controller.Renderer
{
    public static class AVTransport
    {
        /// <summary>
        /// Key given to the renderer's indexer by every method below to pick the AVTransport
        /// service; all methods in the class share this one static value.
        /// </summary>
        static ServiceIdName ServiceID = ServiceIdName.AVTransport;

        /// <summary>
        /// Sends only InstanceID; the caller gets nothing but the bool from InvokeActionAsync, so
        /// any values the action yields are not returned by this method.
        /// </summary>
        public static bool GetCurrentTransportActionsAsync(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            // InstanceID is always added first; the list order is the order in which the Action
            // receives its arguments.
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetCurrentTransportActions", arguments);
            // The service is looked up on each call rather than kept, so every call uses whatever
            // the renderer's indexer returns at that moment.
            IService srv = renderer[ServiceID];
            // The trailing false is passed unchanged by every method in this class, in both the
            // Async and the plain forms.
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Builds the same single-argument request as the Async form, but returns whatever Action
        /// InvokeAction yields instead of a bool.
        /// </summary>
        public static Action GetCurrentTransportActions(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetCurrentTransportActions", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// Same shape as the other InstanceID-only calls; only the action name
        /// "GetDeviceCapabilities" differs.
        /// </summary>
        public static bool GetDeviceCapabilitiesAsync(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetDeviceCapabilities", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Returns the Action from InvokeAction for "GetDeviceCapabilities", with InstanceID as the
        /// only argument.
        /// </summary>
        public static Action GetDeviceCapabilities(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetDeviceCapabilities", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// The bool form of "GetMediaInfo"; it passes on only what InvokeActionAsync reports.
        /// </summary>
        public static bool GetMediaInfoAsync(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetMediaInfo", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Returns the Action from InvokeAction for "GetMediaInfo"; the request carries just
        /// InstanceID.
        /// </summary>
        public static Action GetMediaInfo(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetMediaInfo", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// The bool form of "GetPositionInfo", built like every other InstanceID-only request.
        /// </summary>
        public static bool GetPositionInfoAsync(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetPositionInfo", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Returns the Action from InvokeAction for "GetPositionInfo", so a caller can read it
        /// after the call.
        /// </summary>
        public static Action GetPositionInfo(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetPositionInfo", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// The action name is sent exactly as written, X_ prefix included; the request carries
        /// InstanceID only.
        /// </summary>
        public static bool X_GetStoppedReasonAsync(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("X_GetStoppedReason", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Returns the Action from InvokeAction for "X_GetStoppedReason".
        /// </summary>
        public static Action X_GetStoppedReason(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("X_GetStoppedReason", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// The bool form of "GetTransportInfo", with InstanceID as its only argument.
        /// </summary>
        public static bool GetTransportInfoAsync(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetTransportInfo", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Returns the Action from InvokeAction for "GetTransportInfo".
        /// </summary>
        public static Action GetTransportInfo(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetTransportInfo", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// The bool form of "GetTransportSettings", built the same way as the other single-argument
        /// requests.
        /// </summary>
        public static bool GetTransportSettingsAsync(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetTransportSettings", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Returns the Action from InvokeAction for "GetTransportSettings".
        /// </summary>
        public static Action GetTransportSettings(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("GetTransportSettings", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// The bool form of "Pause"; the request carries InstanceID only.
        /// </summary>
        public static bool PauseAsync(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("Pause", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Returns the Action from InvokeAction for "Pause".
        /// </summary>
        public static Action Pause(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("Pause", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// Speed is passed as an int after InstanceID, so PlayAsync(renderer, 0, 1) sends
        /// InstanceID=0 and then Speed=1.
        /// </summary>
        public static bool PlayAsync(this DMR renderer, int instanceID, int speed)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));
            arguments.Add(new Argument("Speed", Direction.IN, speed));

            IAction action = new Action("Play", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Builds the same two-argument list as PlayAsync, but returns the Action from
        /// InvokeAction.
        /// </summary>
        public static Action Play(this DMR renderer, int instanceID, int speed)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));
            arguments.Add(new Argument("Speed", Direction.IN, speed));

            IAction action = new Action("Play", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// Three arguments, in the order InstanceID, Unit, Target; target is passed through as
        /// given, with no check of its form.
        /// </summary>
        public static bool SeekAsync(this DMR renderer, int instanceID, Unit unit, string target)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));
            // Enum.GetName turns the unit into its member name, so Unit.REL_TIME goes out as the
            // text "REL_TIME"; a value cast from an int outside the enum gives null here.
            arguments.Add(new Argument("Unit", Direction.IN, Enum.GetName(typeof(Unit), unit)));
            arguments.Add(new Argument("Target", Direction.IN, target));

            IAction action = new Action("Seek", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Builds the same request as SeekAsync, with the unit again sent by name, and returns the
        /// Action from InvokeAction.
        /// </summary>
        public static Action Seek(this DMR renderer, int instanceID, Unit unit, string target)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));
            arguments.Add(new Argument("Unit", Direction.IN, Enum.GetName(typeof(Unit), unit)));
            arguments.Add(new Argument("Target", Direction.IN, target));

            IAction action = new Action("Seek", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// Sends InstanceID, CurrentURI and CurrentURIMetaData in that order; both strings go
        /// through unchanged, with no check for null or empty.
        /// </summary>
        public static bool SetAVTransportURIAsync(this DMR renderer, int instanceID, string currentURI, string currentURIMetaData)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));
            arguments.Add(new Argument("CurrentURI", Direction.IN, currentURI));
            arguments.Add(new Argument("CurrentURIMetaData", Direction.IN, currentURIMetaData));

            IAction action = new Action("SetAVTransportURI", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Builds the same three-argument request as the Async form and returns the Action from
        /// InvokeAction.
        /// </summary>
        public static Action SetAVTransportURI(this DMR renderer, int instanceID, string currentURI, string currentURIMetaData)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));
            arguments.Add(new Argument("CurrentURI", Direction.IN, currentURI));
            arguments.Add(new Argument("CurrentURIMetaData", Direction.IN, currentURIMetaData));

            IAction action = new Action("SetAVTransportURI", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        public static bool SetPlayModeAsync(this DMR renderer, int instanceID, PlayMode playMode)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));
            // The mode is sent by name, so PlayMode.NORMAL becomes the text "NORMAL" rather than
            // the number 0.
            arguments.Add(new Argument("PlayMode", Direction.IN, Enum.GetName(typeof(PlayMode), playMode)));

            IAction action = new Action("SetPlayMode", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Builds the same request as SetPlayModeAsync, sending the mode by name, and returns the
        /// Action from InvokeAction.
        /// </summary>
        public static Action SetPlayMode(this DMR renderer, int instanceID, PlayMode playMode)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));
            arguments.Add(new Argument("PlayMode", Direction.IN, Enum.GetName(typeof(PlayMode), playMode)));

            IAction action = new Action("SetPlayMode", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }



        /// <summary>
        /// The bool form of "Stop"; the request carries InstanceID only.
        /// </summary>
        public static bool StopAsync(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("Stop", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeActionAsync(action, renderer.UserAgent, false);
        }

        /// <summary>
        /// Returns the Action from InvokeAction for "Stop".
        /// </summary>
        public static Action Stop(this DMR renderer, int instanceID)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("InstanceID", Direction.IN, instanceID));

            IAction action = new Action("Stop", arguments);
            IService srv = renderer[ServiceID];
            return srv.InvokeAction(action, renderer.UserAgent, false);
        }
    }

    /// <summary>
    /// NORMAL is the only member; SetPlayMode sends its name, not its number.
    /// </summary>
    public enum PlayMode
    {
        NORMAL = 0
    }

    /// <summary>
    /// REL_TIME is the only member; Seek sends its name as the Unit argument.
    /// </summary>
    public enum Unit
    {
        REL_TIME = 0
    }
}
