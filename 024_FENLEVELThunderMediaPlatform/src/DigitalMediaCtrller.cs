/*
 * Drives playback on a UPnP AV media renderer through two native control-point wrappers: one sends
 * renderer actions, the other builds the item's metadata. setPlayItem copies a browsed item into
 * static state. It then uses GetPlayCapability and the protocol-info parsers to choose which of
 * the item's resource URIs the renderer can play, storing that URI in MatchedURI.
 * PlaybackSetMetaData builds the metadata from that item and resource, and PlaybackPlayItem sends
 * SetAVTransportURI with the URI and metadata, so those three calls must run in that order. Each
 * remaining method fills an action handle with an action name and arguments, passes it to one
 * native call and returns that call's error code.
 */
using System;
using FENLEVEL.Thunder.MediaPlatform.Native;

namespace FENLEVEL.Thunder.MediaPlatform
{
    public class DigitalMediaCtrller
    {
        /// <summary>
        /// Renderer control point wrapper; every renderer action in this class is built and sent
        /// through it.
        /// </summary>
        MediaRndrCtrlPnt SMPMRCP = new MediaRndrCtrlPnt();
        /// <summary>
        /// Server control point wrapper, used only by PlaybackSetMetaData to assemble the item
        /// description.
        /// </summary>
        MediaServCtrlPnt SMPMSCP = new MediaServCtrlPnt();

        public DigitalMediaCtrller()
        {
        }

        /// <summary>
        /// URI chosen by GetPlayCapability during setPlayItem and read by PlaybackSetMetaData and
        /// PlaybackPlayItem. It is static, so all instances share one selection and the latest
        /// setPlayItem call wins; it is null when no resource qualified.
        /// </summary>
        private static string MatchedURI;

        /// <summary>
        /// Copy of the item last passed to setPlayItem, also static and shared by all instances;
        /// PlaybackSetMetaData reads it.
        /// </summary>
        private static BROWSE_INFO currentPlayItem = new BROWSE_INFO();

        /// <summary>
        /// Builds the metadata for the current item from its id, parent id, title, a type label and
        /// the one resource whose URI equals MatchedURI, and returns the native result in
        /// pMetadata. Call it after setPlayItem, since both the item and MatchedURI come from
        /// there.
        /// </summary>
        internal void PlaybackSetMetaData(int gnMRCPProfileID, string pRendererUDN, out string pMetadata)
        {
            IntPtr iLibI = IntPtr.Zero;
            IntPtr iMediaI = IntPtr.Zero;

            SMPMSCP.MSCP_SET_OBJECTID(out iMediaI, currentPlayItem.pObjectId);
            SMPMSCP.MSCP_SET_OBJECTPARENTID(out iMediaI, currentPlayItem.pObjectParentId);
            SMPMSCP.MSCP_SET_OBJECTTITLE(out iMediaI, currentPlayItem.pTitle);

            // Maps the stored type code to a text label; a music object is labelled AUDIO and any
            // unlisted code becomes UNKNOWN.
            switch (currentPlayItem.nObjectType)
            {
                case ((int)OBJECT_TYPE.OBJECT_CONTAINER):
                    SMPMSCP.MSCP_SET_OBJECTTYPE(out iMediaI, "CONTAINER");
                    break;
                case ((int)OBJECT_TYPE.OBJECT_IMAGE):
                    SMPMSCP.MSCP_SET_OBJECTTYPE(out iMediaI, "IMAGE");
                    break;
                case ((int)OBJECT_TYPE.OBJECT_VIDEO):
                    SMPMSCP.MSCP_SET_OBJECTTYPE(out iMediaI, "VIDEO");
                    break;
                case ((int)OBJECT_TYPE.OBJECT_MUSIC):
                    SMPMSCP.MSCP_SET_OBJECTTYPE(out iMediaI, "AUDIO");
                    break;
                default:
                    SMPMSCP.MSCP_SET_OBJECTTYPE(out iMediaI, "UNKNOWN");
                    break;
            }

            RESOURCE_INFO pSourceResource = new RESOURCE_INFO();
            int count = 0;
            pSourceResource = currentPlayItem.plstURI[count];

            IntPtr iResourceI = IntPtr.Zero;
            // Walks the resource list until it finds the URI equal to MatchedURI or reaches an
            // entry with a null URI; only the matching resource is added, and the walk stops
            // there.
            while ((pSourceResource.pURI != null))
            {
                // When MatchedURI is null, string.CompareTo returns a positive value, so nothing
                // matches and no resource is added.
                if (pSourceResource.pURI.CompareTo(MatchedURI) == 0)
                {
                    /* List URI properties */
                    if (pSourceResource.pURI != null)
                        SMPMSCP.MSCP_SET_OBJECTURI(out iResourceI, pSourceResource.pURI);
                    if (pSourceResource.pTransport != null)
                        SMPMSCP.MSCP_SET_TRANSPORTPROTOCOL(out iResourceI, pSourceResource.pTransport);
                    if (pSourceResource.pMimetype != null)
                        SMPMSCP.MSCP_SET_OBJECTMIMETYPE(out iResourceI, pSourceResource.pMimetype);
                    if (pSourceResource.pSize != null)
                        SMPMSCP.MSCP_SET_OBJECTSIZE(out iResourceI, pSourceResource.pSize);
                    if (pSourceResource.pResolution != null)
                        SMPMSCP.MSCP_SET_OBJECTRESOLUTION(out iResourceI, pSourceResource.pResolution);
                    // A duration of zero or less is treated as absent and left out.
                    if (pSourceResource.nDuration > 0)
                        SMPMSCP.MSCP_SET_OBJECTDURATION(out iResourceI, pSourceResource.nDuration);
                    if (pSourceResource.p4thField != null)
                        SMPMSCP.MSCP_SET_OBJECTADDITIONALPROTOCOLINFO(out iResourceI, pSourceResource.p4thField);
                    SMPMSCP.MSCP_ADD_OBJECTRESOURCE(out iMediaI, ref iResourceI);
                    break;
                }
                pSourceResource = currentPlayItem.plstURI[++count];
            }

            // The count is one because at most one resource, the matched one, is added above.
            SMPMSCP.MSCP_SET_OBJECTNUMBEROFRESOURCE(ref iMediaI, 1);

            SMPMSCP.MSCP_GET_AVTRANSPORTURIMETADATA(ref iMediaI, out pMetadata);
        }

        /// <summary>
        /// Sends SetAVTransportURI with the URI picked by setPlayItem and the metadata from
        /// PlaybackSetMetaData.
        /// </summary>
        internal SMP_ERROR_CODE PlaybackPlayItem(int gnMRCPProfileID, string pRendererUDN, string pMetadata)
        {
            SMP_ERROR_CODE ret = SMP_ERROR_CODE.DERR_NO_ERROR;

            IntPtr iLibI = IntPtr.Zero;
            IntPtr iAvPlaylistI = IntPtr.Zero;

            // Every AVTransport action in this class targets instance id 0.
            SMPMRCP.MRCP_SET_ACTIONNAMEINSTANCEID(out iAvPlaylistI, "SetAVTransportURI", "0");
            SMPMRCP.MRCP_SET_MATCHEDURI(out iAvPlaylistI, MatchedURI);
            SMPMRCP.MRCP_SET_METADATA(out iAvPlaylistI, pMetadata);
            ret = SMPMRCP.MRCP_SET_AVTRANSPORTURI(gnMRCPProfileID, pRendererUDN, ref iAvPlaylistI, "PlayAction");

            return ret;
        }

        /// <summary>
        /// Copies the browsed item field by field into the shared current item, then runs
        /// GetPlayCapability to store a playable URI in MatchedURI. Returns 1 when a URI was chosen
        /// and 0 otherwise. The resource array is assigned by reference, so the stored item and the
        /// caller's item share it.
        /// </summary>
        internal int setPlayItem(int gnMRCPProfileID, string pRendererUDN, BROWSE_INFO currentBrowseInfo)
        {
            int bRet = 0;

            currentPlayItem.nObjectType = currentBrowseInfo.nObjectType;
            currentPlayItem.duration = currentBrowseInfo.duration;
            currentPlayItem.nChildCount = currentBrowseInfo.nChildCount;
            currentPlayItem.plstURI = currentBrowseInfo.plstURI;
            currentPlayItem.pObjectId = currentBrowseInfo.pObjectId;
            currentPlayItem.pObjectParentId = currentBrowseInfo.pObjectParentId;
            currentPlayItem.pTitle = currentBrowseInfo.pTitle;

            bRet = GetPlayCapability(gnMRCPProfileID, pRendererUDN, out MatchedURI, currentBrowseInfo.plstURI);

            return bRet;
        }

        /// <summary>
        /// Sends Seek with unit REL_TIME, passing currPos to the position setter before the native
        /// seek call.
        /// </summary>
        internal SMP_ERROR_CODE PlaybackSeek(int nProfileID, string pRendererUDN, int currPos, IntPtr context)
        {
            SMP_ERROR_CODE ret = SMP_ERROR_CODE.DERR_NO_ERROR;

            IntPtr iLibI = IntPtr.Zero;
            IntPtr iAvTransportI = IntPtr.Zero;

            SMPMRCP.MRCP_SET_ACTIONNAMEINSTANCEID(out iAvTransportI, "Seek", "0");
            SMPMRCP.MRCP_SET_SEEKUNIT(out iAvTransportI, "REL_TIME");
            SMPMRCP.MRCP_SET_CURRENTPOSITION(out iAvTransportI, out currPos);
            ret = SMPMRCP.MRCP_AV_SEEK(nProfileID, pRendererUDN, ref iAvTransportI, context);

            return ret;
        }

        /// <summary>
        /// Resumes playback by sending Play with speed 1, the normal playback speed.
        /// </summary>
        internal SMP_ERROR_CODE PlaybackResume(int nProfileID, string pRendererUDN, IntPtr context)
        {
            SMP_ERROR_CODE ret = SMP_ERROR_CODE.DERR_NO_ERROR;
            int nSpeed = 1;

            IntPtr iLibI = IntPtr.Zero;
            IntPtr iAvTransportI = IntPtr.Zero;

            SMPMRCP.MRCP_SET_ACTIONNAMEINSTANCEID(out iAvTransportI, "Play", "0");
            SMPMRCP.MRCP_SET_PLAYSPEED(out iAvTransportI, ref nSpeed);
            ret = SMPMRCP.MRCP_AV_RESUME(nProfileID, pRendererUDN, ref iAvTransportI, context);

            return ret;
        }

        internal SMP_ERROR_CODE PlaybackPause(int nProfileID, string pRendererUDN, IntPtr context)
        {
            SMP_ERROR_CODE ret = SMP_ERROR_CODE.DERR_NO_ERROR;

            IntPtr iLibI = IntPtr.Zero;
            IntPtr iAvTransportI = IntPtr.Zero;

            SMPMRCP.MRCP_SET_ACTIONNAMEINSTANCEID(out iAvTransportI, "Pause", "0");
            ret = SMPMRCP.MRCP_AV_PAUSE(nProfileID, pRendererUDN, ref iAvTransportI, context);

            return ret;
        }

        internal SMP_ERROR_CODE PlaybackStop(int nProfileID, string pRendererUDN, IntPtr context)
        {
            SMP_ERROR_CODE ret = SMP_ERROR_CODE.DERR_NO_ERROR;

            IntPtr iLibI = IntPtr.Zero;
            IntPtr iAvTransportI = IntPtr.Zero;

            SMPMRCP.MRCP_SET_ACTIONNAMEINSTANCEID(out iAvTransportI, "Stop", "0");
            ret = SMPMRCP.MRCP_AV_STOP(nProfileID, pRendererUDN, ref iAvTransportI, context);

            return ret;
        }

        /// <summary>
        /// Only the error code comes back here; the position data itself is left to the native call
        /// and the context it receives.
        /// </summary>
        internal SMP_ERROR_CODE GetPlayPositionInfo(int gnMRCPProfileID, string pRendererUDN, IntPtr context)
        {
            SMP_ERROR_CODE ret = SMP_ERROR_CODE.DERR_NO_ERROR;

            IntPtr iLibI = IntPtr.Zero;
            IntPtr iAvTransportI = IntPtr.Zero;

            SMPMRCP.MRCP_SET_ACTIONNAMEINSTANCEID(out iAvTransportI, "GetPositionInfo", "0");
            ret = SMPMRCP.MRCP_GET_PLAYPOSITIONINFO(gnMRCPProfileID, pRendererUDN, ref iAvTransportI, context);

            return ret;
        }

        /// <summary>
        /// GetTransportInfo asks the renderer for its transport state, such as playing or stopped.
        /// </summary>
        internal SMP_ERROR_CODE GetRendererPlaybackState(int gnMRCPProfileID, string pRendererUDN, IntPtr context)
        {
            SMP_ERROR_CODE ret = SMP_ERROR_CODE.DERR_NO_ERROR;

            IntPtr iLibI = IntPtr.Zero;
            IntPtr iAvTransportI = IntPtr.Zero;

            SMPMRCP.MRCP_SET_ACTIONNAMEINSTANCEID(out iAvTransportI, "GetTransportInfo", "0");
            ret = SMPMRCP.MRCP_GET_PLAYSTATE(gnMRCPProfileID, pRendererUDN, ref iAvTransportI, context);

            return ret;
        }
        
        /// <summary>
        /// GetProtocolInfo belongs to the ConnectionManager service and takes no instance id, so
        /// only the action name is set.
        /// </summary>
        internal SMP_ERROR_CODE GetRendererProtocolInfo(int gnMRCPProfileID, string pRendererUDN, IntPtr context)
        {
            SMP_ERROR_CODE ret = SMP_ERROR_CODE.DERR_NO_ERROR;

            IntPtr iConnectionI = IntPtr.Zero;

            SMPMRCP.MRCP_SET_ACTIONNAME(out iConnectionI, "GetProtocolInfo");
            ret = SMPMRCP.MRCP_GET_PROTOCOLINFO(gnMRCPProfileID, pRendererUDN, ref iConnectionI, context);

            return ret;
        }

        /// <summary>
        /// Asks for the volume of the Master channel. Unlike the other methods, this one takes
        /// context as a string.
        /// </summary>
        internal SMP_ERROR_CODE GetRendererVolume(int gnMRCPProfileID, string pRendererUDN, string context)
        {
            SMP_ERROR_CODE ret = SMP_ERROR_CODE.DERR_NO_ERROR;

            IntPtr iLibI = IntPtr.Zero;
            IntPtr iVolumeI = IntPtr.Zero;
            SMPMRCP.MRCP_SET_ACTIONNAMEINSTANCEID(out iVolumeI, "GetVolume", "0");
            SMPMRCP.MRCP_SET_VOLUMECHANNEL(out iVolumeI, "Master");
            ret = SMPMRCP.MRCP_GET_VOLUME(gnMRCPProfileID, pRendererUDN, ref iVolumeI, context);

            return ret;
        }

        /// <summary>
        /// Splits a protocolInfo string of the form transport:network:mime:additional at its first
        /// three colons. For "http-get:*:audio/mpeg:DLNA.ORG_PN=MP3" it sets pTransport to
        /// "http-get", pMimeType to "audio/mpeg" and p4thField to "DLNA.ORG_PN=MP3"; the network
        /// field is skipped. Colons after the third stay inside the fourth field. Returns false on
        /// null, empty or fewer than three colons, possibly after pTransport or pMimeType were
        /// already set.
        /// </summary>
        private bool ParseProtocolInfo(string pstrProtocolInfo, ref string pTransport, ref string pMimeType, ref string p4thField)
        {
            int count = 0;
            int nStart = 0;
            int nEnd = 0;
            int nCount = 0;
            int nLen = 0;

            // others except the format <http:*:audio/mpeg:DLNA.ORG_PN=LPCM;DLNA.ORG_OP=01;DLNA.ORG_FLAGS=01700000000000000000000000000000>
            //ex) "MP3:http-get:*:audio/mp3:somethingout idontknow"

            if (pstrProtocolInfo == null || pstrProtocolInfo.Length <= 0) return false;

            nLen = pstrProtocolInfo.Length;

            for (count = 0; count < nLen; count++)
            {
                // nEnd runs one ahead of count, so at a colon at index i, nEnd - 1 equals i and
                // each Substring ends just before that colon.
                nEnd++;
                if (pstrProtocolInfo[count] == ':')
                {
                    if (nCount == 0)
                    {
                        pTransport = pstrProtocolInfo.Substring(0, nEnd - 1);
                        nStart = nEnd;
                        nCount++;
                    }
                    else if (nCount == 1)
                    {
                        nStart = nEnd;
                        nCount++;
                    }
                    else if (nCount == 2)
                    {
                        pMimeType = pstrProtocolInfo.Substring(nStart, nEnd - nStart - 1);
                        nStart = nEnd;
                        nCount++;
                    }
                    else
                    {
                        continue;
                    }
                }//end of if(pstrProtocolInfo[count]==':')
            }// end of for(count=0;count<nLen;count++)

            // After the loop nEnd equals the string length; the extra increment lets the same nEnd
            // - nStart - 1 formula take the fourth field through the last character.
            nEnd++;
            if (nCount == 3)
                p4thField = pstrProtocolInfo.Substring(nStart, nEnd - nStart - 1);
            else
                return false;

            return true;
        }//end of ParseProtocolInfo() 

        /// <summary>
        /// Returns the value of DLNA.ORG_PN= up to the next semicolon or the end of the string, or
        /// null if the key is absent. The 12 is the key's length: for
        /// "DLNA.ORG_OP=01;DLNA.ORG_PN=MP3", nStart is 15 and the result is "MP3".
        /// </summary>
        private string GetDLNAOrgPN(string p4thField)
        {
            int nStart = 0;
            int nEnd = 0;
            int nLen = 0;

            string pstrTemp;
            string pstrPN;


            if (p4thField == null || p4thField.Length == 0) return null;

            pstrPN = "DLNA.ORG_PN=";
            nStart = p4thField.IndexOf(pstrPN);

            if (nStart == -1) return null;

            pstrTemp = p4thField.Substring(nStart);

            // The semicolon is searched for in the suffix, so nEnd is relative to nStart, and the
            // Substring below adds nStart back.
            nEnd = pstrTemp.IndexOf(";");
            if (nEnd == -1) nEnd = pstrTemp.Length;
            nLen = nEnd - 12;

            return p4thField.Substring(nStart + 12, nLen);

        }//end o f GetDLNAORGPN()

        /// <summary>
        /// Drops the first 12 characters without checking what they are and returns the rest.
        /// "DLNA.ORG_PN=MP3;DLNA.ORG_OP=01" gives "MP3;DLNA.ORG_OP=01", and "*" gives null.
        /// </summary>
        private string GetDLNAOrgOnlyPN(string p4thField)
        {
            int nLen = p4thField.Length;
            if (nLen < 12) return null;

            return p4thField.Substring(12, nLen - 12);
        }//end of GetDLNAOrgOnlyPN()

        /// <summary>
        /// Same extraction as GetDLNAOrgPN for DLNA.ORG_CI=, which is also 12 characters; for
        /// "DLNA.ORG_PN=MP3;DLNA.ORG_CI=1" it returns "1".
        /// </summary>
        private string GetDLNAOrgCI(string p4thField)
        {
            int nStart = 0;
            int nEnd = 0;
            int nLen = 0;

            string pstrTemp;
            string pstrCI;

            if (p4thField == null || p4thField.Length == 0) return null;

            pstrCI = "DLNA.ORG_CI=";
            nStart = p4thField.IndexOf(pstrCI);

            if (nStart == -1) return null;

            pstrTemp = p4thField.Substring(nStart);

            nEnd = pstrTemp.IndexOf(';');
            if (nEnd == -1) nEnd = pstrTemp.Length;
            nLen = nEnd - 12;

            return p4thField.Substring(nStart + 12, nLen);
        }

        /// <summary>
        /// Chooses which of the item's resources to play by comparing each one against every entry
        /// in the renderer's protocol info list. Returns 1 with pMatchedURI set, or 0 with
        /// pMatchedURI null.
        /// </summary>
        private int GetPlayCapability(int gnMRCPProfileID, string pRendererUDN, out string pMatchedURI, RESOURCE_INFO[] pItemResource)
        {
            IntPtr iProtocolI = IntPtr.Zero;
            string pProtocolInfo = null;
            int Index = 0;
            int bResult = 0;
            string pCompatibleResource = null;
            string pPropURL = null;
            string pPartMatchURL = null;
            string pTemp = null;
            string pTempURL = null;
            string pURL = null;
            // Set to 1 when a transport-matching renderer entry has a fourth field of at least 12
            // characters or exactly "*". It decides below whether the match results or the
            // fallback URI is used.
            int bDLNAOrgCIExist = 0;
            bool bMatched = false;
            RESOURCE_INFO pDestResource = new RESOURCE_INFO();
            int count = 0;

            SMPMRCP.MRCP_GET_PROTOCOLINFOLIST(gnMRCPProfileID, pRendererUDN, out iProtocolI);

            string pTransport = null;
            string pMimetype = null;
            string p4thField = null;
            string pPN4th = null;
            string pCI4th = null;
            string pDestPN = null;

            pDestResource = pItemResource[count];

            // Scans resources in order and stops at a null URI, at the end of the array, or at an
            // exact profile match.
            while ((pDestResource.pURI != null))
            {
                pDestPN = GetDLNAOrgPN(pDestResource.p4thField);
                if (pDestPN != null)
                {
                        // Resources with profile JPEG_TN are skipped entirely, as are those with
                        // DLNA.ORG_CI=1 below; neither can become the chosen or the fallback URI.
                        if (pDestPN.CompareTo("JPEG_TN") == 0)
                        {
                    if (pItemResource.Length == ++count)
                        break;
                    pDestResource = pItemResource[count];
                    continue;
                        }
                }

                //CI param
                pCI4th = GetDLNAOrgCI(pDestResource.p4thField);
                if (pCI4th != null)
                {
                    if (pCI4th.CompareTo("1") == 0)
                    {
                        if (pItemResource.Length == ++count)
                            break;
                        pDestResource = pItemResource[count];
                        continue;
                    }
                }


                // First non-empty URI among the resources not skipped, used only when no renderer
                // entry sets the flag.
                if (pDestResource.pURI.Length > 0 && pTempURL == null)
                    pTempURL = pDestResource.pURI;

                Index = 0;

                // Reads renderer entries by index until the native lookup returns an error.
                while (true)
                {
                    if (SMPMRCP.MRCP_GET_PROTOCOLONFOBYINDEX(iProtocolI, Index, ref pProtocolInfo) != SMP_ERROR_CODE.DERR_NO_ERROR)
                        break;

                    if (ParseProtocolInfo(pProtocolInfo, ref pTransport, ref pMimetype, ref p4thField) == false)
                    {
                        pProtocolInfo = null;
                        Index++;
                        continue;
                    }

                    // Only entries with the same transport as the resource go on to the profile
                    // and mime checks.
                    if (string.Compare(pDestResource.pTransport, pTransport) != 0)
                    {
                        pProtocolInfo = null;
                        Index++;
                        continue;
                    }
                    
                    // The renderer's value is compared with the resource's whole PN value, so an
                    // exact match needs the renderer's fourth field to be DLNA.ORG_PN= followed by
                    // that profile and nothing else.
                    pPN4th = GetDLNAOrgOnlyPN(p4thField);
                    if (pPN4th != null)
                    {
                        bDLNAOrgCIExist = 1;
                        if(pDestPN != null)
                        {
                            // An exact profile match wins outright: it clears the weaker
                            // candidates and ends both loops.
                            if (pDestPN.CompareTo(pPN4th) == 0)
                            {
                                pCompatibleResource = pDestResource.pURI;
                                pPropURL = null;
                                pPartMatchURL = null;
                                bDLNAOrgCIExist = 1;
                                bMatched = true;
                                break;
                            }
                        }
                            
                    }
                    else
                    {
                        if (p4thField.CompareTo("*") == 0)
                        {
                            bDLNAOrgCIExist = 1;
                        }
                    }


                    string pstrOwnMimeType;
                    pstrOwnMimeType = pDestResource.pMimetype;
                    // A resource mime equal to the renderer's, or a resource mime of "*", is a
                    // full mime match; the first such URI is kept and replaces any partial match.
                    // Otherwise, while no full mime match exists, the first transport-matching URI
                    // is kept as a partial match. This runs whether or not the entry set the flag.
                    if (pstrOwnMimeType != null && (pstrOwnMimeType.CompareTo(pMimetype) == 0 || pstrOwnMimeType.CompareTo("*") == 0))
                    {
                        if (pPropURL == null)
                        {
                            pPartMatchURL = null;
                            pPropURL = pDestResource.pURI;
                        }
                    }
                    else
                    {
                        if (pPropURL == null && pPartMatchURL == null)
                            pPartMatchURL = pDestResource.pURI;
                    }
                    pstrOwnMimeType = null;

                    Index++;
                    pProtocolInfo = null;

                }// end of while(true) prot file

                if (bMatched)
                    break;

                if (pDestPN != null)
                {
                    pDestPN = null;
                }

                count++;

                if (pItemResource.Length == count)
                    break;

                pDestResource = pItemResource[count];

            } // end of while()

            // With the flag set, the preference is exact profile match, then mime match, then
            // partial match, returning 0 if none exist. Example: renderer entry
            // "http-get:*:audio/mpeg:*" against a resource with transport http-get, mime
            // audio/mpeg and PN MP3 gives no profile match. The "*" sets the flag, and the
            // resource is chosen through the mime match.
            if (bDLNAOrgCIExist > 0)
            {
                bResult = 1;

                if (pCompatibleResource != null)
                    pTemp = pCompatibleResource;
                else if (pPropURL != null)
                    pTemp = pPropURL;
                else if (pPartMatchURL != null)
                    pTemp = pPartMatchURL;
                else
                    bResult = 0;

                pMatchedURI = pTemp;
            }
            else
            {
                // No entry set the flag, so the first non-skipped resource URI is returned if
                // there was one.
                pMatchedURI = null;
                bResult = 0;
                if (pTempURL != null)
                {
                    pMatchedURI = pTempURL;
                    bResult = 1;
                }
            }

            return bResult;

        }//end of getPlayCapability()
    }//end of class DigitalMediaCtrller
}//end of namespace
