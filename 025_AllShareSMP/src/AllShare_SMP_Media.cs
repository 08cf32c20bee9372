/*
 * Defines the public enums callers use for mute state, browse object kinds, renderer commands and
 * playback state. PLAYBACK_STATE reuses the native device-status numbers, so a native status cast
 * to it keeps its meaning.
 */
using Native = AllShare.SMP.Native;
using Parser = AllShare.SMP.Parser;

namespace AllShare.SMP
{
    public enum MuteState : int
    {
        ON = 0,
        OFF = 1,
        UNKOWN = 2
    }

    public enum ObjectType : int
    {
        Container = 0,
        Image,
        Video,
        Audio,
        Unknown,
    }

    /// <summary>
    /// Renderer Player action command enum.
    /// </summary>
    public enum RendererCommand : int
    {
        SetAVTransportURI,
        Play,
        Pause,
        Stop,
        GetPositionInfo,
        GetTransportInfo,
        GetVolume,
        GetProtocolInfo,
        GetMute,
        Seek,
        ExtEject,
        /// <summary>
        /// Set apart at 100 so it never collides with the ordered command values 0 through 10.
        /// </summary>
        NoneCommand = 100
    }

    public enum PLAYBACK_STATE : int
    {
        STOPPED = (int)Native.SMP_MRCP_DEVICE_STATUS.SMP_MRCP_DEVICE_STATUS_STOPPED,
        PLAYING = (int)Native.SMP_MRCP_DEVICE_STATUS.SMP_MRCP_DEVICE_STATUS_PLAYING,
        TRANSISIONING = (int)Native.SMP_MRCP_DEVICE_STATUS.SMP_MRCP_DEVICE_STATUS_TRANSITIONING,
        PAUSED = (int)Native.SMP_MRCP_DEVICE_STATUS.SMP_MRCP_DEVICE_STATUS_PAUSED_PLAYBACK,
        NO_MEDIA_MEDIA_PRESENT = (int)Native.SMP_MRCP_DEVICE_STATUS.SMP_MRCP_DEVICE_NO_MEDIA_PRESENT,
        /// <summary>
        /// Takes the next value after NO_MEDIA_MEDIA_PRESENT, which is 4, so INJECTED is 5 and has
        /// no native status counterpart.
        /// </summary>
        INJECTED
    }
}
