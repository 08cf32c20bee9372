/*
 * Creates a download transfer model that marks itself as going to the local PC, records the target
 * file path, and starts the download right away when the space check passes; otherwise it marks
 * the transfer as failed.
 */
namespace AllShareCore.Models.Transfer
{
    /// <summary>
    /// 다운로드 전송 model 입니다.
    /// </summary>
    public class DownloadElementModel : TransferElementModel
    {
        #region ===== Constructor =====

        /// <summary>
        /// 다운로드 기기 전송객체 생성자입니다.
        /// </summary>
        public DownloadElementModel(
            MediaElementModel mediaElement,
            ETransferType transferType,
            string sourceLocation,
            string destLocation,
            string deviceUDN,
            string targetFilePath)
            : base(mediaElement, transferType, sourceLocation, destLocation, deviceUDN)
        {
            // Both values are in place before CheckIsNotEnoughSpace and DownloadStart are called
            // from this constructor.
            this.IsToMyPC = true;
            this.LocalFilePath = targetFilePath;

            // 용량체크
            this.IsNotEnoughSpace = this.CheckIsNotEnoughSpace();
            if (this.IsNotEnoughSpace == false)
            {
                this.DownloadStart();
            }
            else
            {
                this.TransferStatus = ETransferStatus.TransferFailed;
            }
        }

        #endregion
    } // public class downloadelementmodel : transferelementmodel
} // namespace allsharecore.models.transfer
