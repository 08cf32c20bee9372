/*
 * Lists the renderer operations, with NoneCommand fixed at 100 apart from the other values 0 to
 * 15, and a command contract whose Execute builds a DLNA.Action.
 */
using System;

namespace AllShare.Media.Player.Commands
{
    enum RendererCommand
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
        SetMute,
        SetVolume,
        X_GetStoppedReason,
        SubscribeToEvent,
        UnsubscribeToEvent,
        NoneCommand = 100
    }

    interface ICommand
    {
        RendererCommand Command { get; }

        DLNA.Action Execute();
    }
}
