/*
 * Shared enumerations for the core library, spread over three namespaces: model enums describing
 * devices, media objects, playback, transfers, grouping and status-bar events; utility enums for
 * file operations and action kinds; and content-aggregation modes, refresh states and a progress
 * callback. Nothing here holds state, and the values are passed between other classes as selectors
 * and flags.
 */
using DLNA;
using System.Windows.Controls.Primitives;
using AllShare.Media;
using System.Windows;
using AllShareCore.Models;
using AllShareCore.Module;

namespace AllShareCore.Models
{
    /// <summary>
    /// The members hold sizes rather than distinct options: starting from the default of 20 with a
    /// unit of 2, reaching the maximum of 50 takes 15 units and reaching the minimum of 10 takes 5.
    /// </summary>
    public enum CaptionSize
    {
        DefaultCaption = 20,
        CaptionUnit = 2,
        MinCaption = 10,
        MaxCaption = 50,
    }

    public enum EPlayListType
    {
        UserAdded,
        RecentlyPlayed,
        OftenPlayed,
        RecentlyAdded,
        HighestRating,
        DeviceLibrary
    }
    
    public enum EDeviceType
    {
        DMS,
        DMR,
        DUMMY
    }

    public enum ERepeatMode
    {
        RepeatNone,
        RepeatOne,
        RepeatAll
    }

    public enum MediaObjectType
    {
        CONTAINER,
        MEDIA,
        DUMMY,
        GROUP,
        /// <summary>
        /// The explicit 5 leaves 4 unnamed, since GROUP is 3, so casting 4 to this enum gives a
        /// value that matches no member.
        /// </summary>
        UNKNOWN = 5
    }

    public enum EDeviceBrowseStatus
    {
        NONE,
        LOADING,
        COMPLETED
    }

    public enum EScreenRatio
    {
        Default,
        Normal,
        Wide
    }

    public enum EContentsDepth
    {
        None,
        OneDepth,
        TwoDepth,
        TwoDepthDetail
    }

    public enum EDeviceRefreshStatus
    {
        NONE,
        ONBUILDING,
        COMPLETED,
        FAILED
    }

    public enum ETransferType
    {
        AutoBackup,
        FileTransfer
    }

    public enum ETransferStatus
    {
        None,
        Transfering,
        TransferReady,
        TransferCancelled,
        TransferCompleted,
        TransferFailed
    }

    public enum EFolderType
    {
        CONTAINER,
        ParentContainer,
        AUDIO,
        VIDEO,
        IMAGE
    }

    public enum EContentsListType
    {
        MainVideo,
        MainPhoto,
        MainAudio,
        Backup,
        Transfer,
        InDeviceList,
        InPlayList,
        InMyPCShareShareFolder

    }

    public enum EGroupType
    {
        All,
        FileLocation,
        Genre,
        Others
    }

    public enum EGroupHeader
    {
        All,
        Year,
        Month,
        Day,
        Location,
        Album,
        Artist,
        Genre
    }

    public enum MediaSourceType
    {
        Libraried,
        Browsed,
        Cloned,
        Pin_Loaded,
        Dummy,
        Unknown,
    }

    public enum BottomStatusBarEventType
    {
        None,
        OnDeviceAdded,
        OnDeviceRemoved,
        OnPlayItemsAdded,
        OnSelectionChanged,
        OnSelectedPlayerChanged,
        OnRemotePlayRequest,
        OnSharedFolderUpdated,
        OnAutoBackupStarted,
        OnAutoBackupFailed,
        OnAutoBackupCompleted,
        OnRefreshRequest,
    }
}

namespace AllShareCore.Util
{
    public enum OperationType
    {
        COPY,
        MOVE,
        DELETE
    }

    public enum ActionType
    {
        /// <summary>
        /// Numbering starts at 1, so default(ActionType), which is 0, matches no named member.
        /// </summary>
        Player = 1,
        Transfer = 2,
        DMSProcess = 3,
        ByClose = 4
    }
}

namespace AllShareCore.Models.ContentsAggregation
{
    public enum AggregationMode
    {
        AUTO, MANUAL
    }

    public enum CADeviceRefreshStatus
    {
        NONE,
        STARTED,
        COMPLETED,
        FAILED
    }

    /// <summary>
    /// Reports progress per device identified by UDN as a count so far and a total. A handler
    /// computing a percentage must guard against a totalCnt of 0.
    /// </summary>
    public delegate void DownloadProgressed(string UDN, int count, int totalCnt);
}
