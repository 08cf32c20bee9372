using System.Collections.Generic;

namespace DLNA.Controller
{
    /// <summary>
    /// ConnectionManager GetProtocolInfo: the Source and Sink protocol lists a device supports.
    /// </summary>
    public static class ConnectionManager
    {
        static ServiceIdName ServiceID = ServiceIdName.ConnectionManager;

        public static Action GetProtocolInfo(DMS server)
        {
            IAction action = new Action("GetProtocolInfo", new List<Argument>());
            return server[ServiceID].InvokeAction(action, server.UserAgent, false);
        }

        /// <summary>
        /// The answer arrives through the renderer's ActionResponseReceived as "GetProtocolInfo".
        /// </summary>
        public static bool GetProtocolInfoAsync(DMR renderer)
        {
            IAction action = new Action("GetProtocolInfo", new List<Argument>());
            return renderer[ServiceID].InvokeActionAsync(action, renderer.UserAgent, false);
        }
    }
}
