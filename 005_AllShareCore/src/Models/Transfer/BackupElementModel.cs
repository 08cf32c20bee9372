/*
 * Tracks one automatic-backup item whose progress arrives through external callbacks rather than
 * the shared transfer manager. The constructor fills fields only for AutoBackup items.
 * OnBackupStarted matches by TransferID and records the size and local path. OnProgressChanged
 * then matches by that path, so it has no effect until OnBackupStarted has run. OnCompleted
 * finishes the item and updates ContentsMainModel.Instance.AutoBackupList; TransferCompleted and
 * TransferFailed are final states that every callback ignores.
 */
using System;
using System.Linq;
using AllShareCore.Util;
using Common.Util;
using Common.Resources;
using Common;
using AllShareCore.Models.Transfer;

namespace AllShareCore.Models.Transfer
{
    public class BackupElementModel : TransferElementModel
    {
        public string TransferID = "";

        /// <summary>
        /// For any transferType other than AutoBackup every field keeps its default, including an
        /// empty TransferID that no started event can match.
        /// </summary>
        public BackupElementModel(ETransferType transferType,string updateItemID, string title, string sourceLocation, string upnpClass)
        {
            if (transferType == ETransferType.AutoBackup)
            {
                this.SourceLocation = sourceLocation;
                this.DestinationLocation = Res.ASH_Common_MyComputer;
                this.DestinationUDN = "udn:local";
                this.TransferID = updateItemID;
                this.Title = title;
                this.TransferStatus = ETransferStatus.TransferReady;
                // For example "Object.Item.VideoItem.Movie" lowercases to a string containing
                // "object.item.videoitem" and yields VIDEO.
                this.MediaType = GetMediaType(upnpClass);
                this.LocalFilePath = string.Empty;
            }
        }

        private static AllShare.Media.MediaType GetMediaType(string className)
        {
            // Matching is by substring and is case-insensitive. Audio is tested first, so the
            // first matching prefix wins, and a class with none of the three prefixes maps to
            // UNKNOWN.
            string lowerCaseStr = className.ToLower();

            if (lowerCaseStr.Contains("object.item.audioitem")) return AllShare.Media.MediaType.AUDIO;
            if (lowerCaseStr.Contains("object.item.imageitem")) return AllShare.Media.MediaType.IMAGE;
            if (lowerCaseStr.Contains("object.item.videoitem")) return AllShare.Media.MediaType.VIDEO;

            return AllShare.Media.MediaType.UNKNOWN;
        }

        public void OnBackupStarted(string transferID, long size, string filepath)
        {
            // Only the ID given at construction is accepted; once an item is completed or failed
            // it cannot be restarted here.
            if (this.TransferID != transferID || TransferStatus == ETransferStatus.TransferCompleted || TransferStatus == ETransferStatus.TransferFailed) return;

            AllShareLogger.OutputDebugString("########  AutoBackup Started : transferID = " + transferID + ", filepath = " + filepath);
            this.TransferProgress = 0;
            this.FileSize = size;
            this.LocalFilePath = filepath;
            ContentsMainModel.Instance.AutoBackupList.OnTransfering = true;
        }

        public void OnProgressChanged(string filePath, long transferedSize)
        {           
            // Progress is matched by the path stored in OnBackupStarted; until then LocalFilePath
            // is empty and calls carrying a real path are dropped.
            if (this.LocalFilePath != filePath || TransferStatus == ETransferStatus.TransferCompleted || TransferStatus == ETransferStatus.TransferFailed) return;

            // A size equal to or above FileSize updates nothing, so 100 percent is set only by
            // OnCompleted. With FileSize 0 this branch never runs, which also avoids dividing by
            // zero.
            if (transferedSize < this.FileSize)
            {
                // Because completed and failed items returned above, only Ready or Cancelled
                // actually switch to Transfering here.
                if ( (this.TransferStatus == ETransferStatus.TransferReady) || (this.TransferStatus == ETransferStatus.TransferCompleted) || (this.TransferStatus == ETransferStatus.TransferCancelled) || (this.TransferStatus == ETransferStatus.TransferFailed ))
                {
                    this.TransferStatus = ETransferStatus.Transfering;
                }               
                this.TransferredSize = transferedSize;
                // For example 250 of 1000 bytes gives 0.25 * 100 = 25; the cast truncates, so 999
                // of 1000 shows 99.
                this.TransferProgress = (int)(((double)transferedSize / (double)this.FileSize) * 100);               
            }
        }

        public void OnCompleted()
        {            
            if (TransferStatus == ETransferStatus.TransferCompleted || TransferStatus == ETransferStatus.TransferFailed) return;

            this.TransferProgress = 100;

            if (this.TransferStatus != ETransferStatus.TransferCompleted)
            {
                this.TransferStatus = ETransferStatus.TransferCompleted;
            }

            // The backup list is checked rather than the manual TransferList; OnTransfering is
            // cleared only when no element is still transferring.
            TransferElementListModel autoBackupList = ContentsMainModel.Instance.AutoBackupList;
            autoBackupList.CheckAutoDelete(this);
            autoBackupList.CheckExit();
            if (!autoBackupList.ExistTransferingElement())
            {
                autoBackupList.OnTransfering = false;
            }
        }

        /// <summary>
        /// Only the status changes; no task is cancelled, and OnCompleted will ignore the item
        /// afterwards.
        /// </summary>
        public override void CancleTrasfer()
        {
            this.TransferStatus = ETransferStatus.TransferFailed;
        }

        public override void RetryTrasfer()
        {
            // no mechanism to retry transfer task 
        }
    }
}
