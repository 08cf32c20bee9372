/*
 * Names the AVTransport state values as an enum. InstanceID is 0, and each later member counts up
 * by one, so NextAVTransportURIMetaData is 20. Reordering the members changes their numbers.
 */
namespace DLNA.SOAP
{
    public enum AVTransportProperty
    {
        InstanceID = 0,
        AVTransportURI,
        AVTransportURIMetaData,
        TransportState,
        TransportStatus,
        CurrentPlayMode,
        CurrentTrackURI,
        CurrentTrackMediaData,
        CurrentMediaDuration,
        NumberOfTracks,
        CurrentTrackDuration,
        TransportPlaySpeed,
        CurrentTransportActions,
        PlaybackStoragemedium,
        PossiblePlaybackStorageMedia,
        PossibleRecordStoragemedia,
        RecoredMediumWriteStatus,
        CurrentRecordQualityMode,
        PossibleRecordQualityModes,
        NextAVTransportURI,
        NextAVTransportURIMetaData,
    }
}
