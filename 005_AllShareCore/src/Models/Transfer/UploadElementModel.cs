/*
 * A device-bound transfer element that checks free space when it is built and either starts
 * uploading at once or is marked failed.
 */
using AllShare;
using Common;

namespace AllShareCore.Models.Transfer
{
    public class UploadElementModel : TransferElementModel
    {
        public UploadElementModel(MediaElementModel mediaElement, ETransferType transferType, string sourceLocation, string destLocation, string deviceUDN) :
            base(mediaElement, transferType, sourceLocation, destLocation, deviceUDN)
        {
            // The source is the local content URI of the media element, and the direction is away
            // from this PC.
            IsToMyPC = false;
            LocalFilePath = mediaElement.ContentUri;
            
            // The upload starts inside the constructor, so creating this object starts the
            // transfer.
            this.IsNotEnoughSpace = CheckIsNotEnoughSpace();
            if (!this.IsNotEnoughSpace)
            {
                // Upload Start!!
                this.UploadStart();
            }
            else
            {
                this.TransferStatus = ETransferStatus.TransferFailed;
            }
        }
    }
}
