using System.Windows.Threading;
using AllShare;
using AllShare.SMP;
using Samsung.AllShareFramework.DLNA.DMC;
using Samsung.AllShareFramework.Discovery;
using System.Windows;

namespace AllShare.Media.Player.DLNA
{
    /// <summary>
    /// This class is added for communicating UI and Device.
    /// </summary>
    internal struct DMCCommand
    {
        // This will be one of the renderer commands
        public RendererCommand Command;
        // This will be a renderer device UDN
        public string DeviceUDN;
        // This will be media if it is needed.
        public UnionMedia Media;

        /// <summary>
        /// Media is passed through unchecked, so callers needing media must supply it here.
        /// </summary>
        public DMCCommand(RendererCommand cmd, string udn, UnionMedia media)
        {
            Command = cmd;
            DeviceUDN = udn;
            Media = media;
        }
        /// <summary>
        /// For commands that need no media; Media is set to null explicitly because a struct
        /// constructor must assign every field.
        /// </summary>
        public DMCCommand(RendererCommand cmd, string udn)
        {
            Command = cmd;
            DeviceUDN = udn;
            Media = null;
        }
    }
}
