/*
 * Lists the UPnP service kinds a device may expose and the action and argument names a content
 * server may support; MediaDeviceInfo and ContentDirectoryDescription compare against these
 * values.
 */
namespace AllShare.SMP
{
    public enum ServiceType : int
    {
        // UPnP Service
        ContentDirectory,
        ConnectionManager,        
        RenderingControl,
        MediaReceiverRegistrar,
        AVTransport,
        // Unknown or Empty
        Unkown,
        /// <summary>
        /// Sentinel used by Service.EmptyService and Service.IsNullOrEmpty for a lookup that found
        /// nothing, kept apart from Unkown.
        /// </summary>
        Empty,
    }

    public enum ServiceActions : int
    {
        /// <summary>
        /// NONE is 0, the default of an unset field, so it does not name a real action; the other
        /// values follow declaration order.
        /// </summary>
        NONE,
        // Content Server
        Browse,
        BrowseFlag,
        CategoryType,
        ContainerID,
        CreateObject,
        CreateReference,
        CurrentTagValue,
        DeleteResource,
        DestinationURI,
        DestroyObject,
        Elements,
        ExportResource,
        Filter,
        FeatureList,
        GetSearchCapabilities,
        GetSortCapabilities,
        GetSystemUpdateID,
        GetTransferProgress,
        Id,
        Index,
        ImportResource,
        LocalPath,
        NewID,
        NewTagValue,
        NumOfContents,
        NumberReturned,
        ObjectID,
        Off,
        PosSecond,
        ResourceURI,
        RequestedCount,
        Result,
        RID,
        Search,
        SearchCaps,
        SearchCriteria,
        SortCaps,
        SortCriteria,
        SourceURI,
        StartingIndex,
        StartingLetter,
        Status,
        StopTransferResource,
        StorageCapacity,
        TransferID,
        TransferStatus,
        TransferLength,
        TransferTotal,
        TotalMatches,
        UpdateID,
        UpdateObject,
        X_BACKUP_DONE,
        X_BACKUP_START,
        X_BrowseByLetter,
        X_GetFeatureList,
        X_GetIndexfromRID,
        X_GetLocalPath,
        X_GetLocusXmlUrl,
        X_GetObjectIDfromIndex,
        X_GetStorageCapacity,        
        X_GetRemoteSharingStatus,
        X_SetBookmark,
        X_XmlUrl,
    }
}
