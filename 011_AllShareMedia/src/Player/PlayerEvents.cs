using System;
using DLNA.Media;

namespace AllShare.Media.Player
{
    public delegate void PlayStarted(object sender, DlnaMedia media);
    public delegate void Paused(object sender, DlnaMedia media);
    public delegate void Stoped(object sender, DlnaMedia media);
    public delegate void Injected(object sender, DlnaMedia media);
    public delegate void Ejected(object sender, DlnaMedia media);
    public delegate void BufferringChanged(object sender, double buffering);
    public delegate void ErrorOccured(object sender, ErrorCode code);

    public class PlayOveredEventArgs : EventArgs
    {
        public DlnaMedia Media { get; private set; }

        public PlayOveredEventArgs(DlnaMedia media)
        {
            Media = media;
        }
    }

    /// <summary>
    /// Why a player call failed; Error holds the last one and OnErrorOccured reports it.
    /// </summary>
    public enum ErrorCode
    {
        NOERROR,
        UNKNOWN,
        INVALID_STATE,
        INVALID_MEDIA_INFO,
        NONE_SPEAKER,
        NOT_SUPPORTED_MEDIA,
        MEDIA_NOT_EXIST,
        MEDIA_NOT_READABLE,
        MEDIA_NOT_SUPPORTED,
        NO_MEDIA,
        NETWORK_ERR,
        DOWNLOAD_FAIL,
        DOWNLOAD_MEDIA_ERROR,
        SETMEDIA_ERROR,
        DELETE_LOCALFILE_ERROR,
        INCORRECTFORMAT,
        INITBUFFERING_ERROR,
        NULL_FILENAME,
        USERCANCEL,
        DMR_BUSY,
        DMR_SETMEDIA_ERROR,
        DMR_SET_CONTENT_TYPE_ERROR,
        DMR_SETAVT_ACCESS_DENIE,
        DMR_SETAVT_TIMEOUT,
        DMR_PLAY_ERROR,
        DMR_PAUSE_ERROR,
        DMR_PAUSE_FAILED,
        DMR_STOP_ERROR,
        DMR_SEEK_ERROR,
        DMR_SETVOLUME_ERROR,
        SEEK_FAILED,
        NOT_FOUND,
        FILE_NOT_EXIST,
        INTERNAL_SERVER_ERROR,
        SERVER_BUSY,
        PLAY_TIMEOUT,
        UNSUPPORTED_TYPE,
        UNSUPPORTED_QUALITY,
        AUDIO_LOADING_ERROR,
        PTHREAD_NULL,
        MEDIA_TRANSFER_CANCELED,
        HOST_INTERNAL_ERROR,
        GENERAL_AV_ERROR,
        ITKCONTROLLER_NOT_OPENED,
        ALREADY_DOWNLOADING
    }

    public enum EAdjustScreen
    {
        ADJUST_ASPECT_50,
        ADJUST_ASPECT_100,
        FIT_TO_SCREEN
    }
}
