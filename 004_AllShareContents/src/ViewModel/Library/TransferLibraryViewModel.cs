/*
 * Exposes the two transfer queues held by the ContentsMainModel singleton, the transfer list and
 * the auto-backup list, as bindable properties. It also offers commands that load either list and
 * make it the current contents. The constructor hooks both lists' property change events and
 * OnDispose removes them again. The handlers rename each list's events to this class's property
 * names and, when a list stops transferring, refresh the PC share folder. The count properties are
 * recomputed on every get by walking the whole list.
 */
using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;
using System;
using System.Windows.Input;

namespace AllShareContents.ViewModel.Library
{
    public class TransferLibraryViewModel : ViewModelBase
    {

        #region Field
        /// <summary>
        /// Created lazily by the command getters and reused afterwards.
        /// </summary>
        RelayCommand cmd_LoadTransferList;
        RelayCommand cmd_LoadBackupList;
        #endregion Field

        #region Property

        public bool IsExistTransferList
        {
            get
            {
                // True for any item, finished or not, unlike TransferListCount, which skips
                // finished items.
                if (ContentsMainModel.Instance.TransferList.Count > 0)
                    return true;
                return false;
            }
        }

        public bool IsExistAutoBackupList
        {
            get
            {
                if (ContentsMainModel.Instance.AutoBackupList.Count > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Bindable mirrors of each list's own OnTransfering flag; change notice reaches bindings
        /// through the handlers below.
        /// </summary>
        public bool OnTransfering
        {
            get { return ContentsMainModel.Instance.TransferList.OnTransfering; }
        }

        public bool OnAutoBackup
        {
            get { return ContentsMainModel.Instance.AutoBackupList.OnTransfering; }
        }


        /// <summary>
        /// Counts the items that have not ended as completed, cancelled or failed. Example: for
        /// items whose statuses are Completed, Failed and one other status, the result is 1.
        /// </summary>
        public int TransferListCount
        {
            get
            {
                int count = 0;
                foreach (TransferElementModel item in ContentsMainModel.Instance.TransferList)
                {
                    if (item.TransferStatus != ETransferStatus.TransferCompleted
                        && item.TransferStatus != ETransferStatus.TransferCancelled
                        && item.TransferStatus != ETransferStatus.TransferFailed)
                    {
                        count++;
                    }
                }

                return count;
            }
        }
        /// <summary>
        /// Same filter as TransferListCount, applied to the auto-backup list.
        /// </summary>
        public int AutoBackupListCount
        {
            get
            {
                int count = 0;
                foreach (TransferElementModel item in ContentsMainModel.Instance.AutoBackupList)
                {
                    if (item.TransferStatus != ETransferStatus.TransferCompleted
                        && item.TransferStatus != ETransferStatus.TransferCancelled
                        && item.TransferStatus != ETransferStatus.TransferFailed)
                    {
                        count++;
                    }
                }

                return count;
            }
        }



        #endregion Property

        #region Constructor
        public TransferLibraryViewModel()
        {
            // Subscribing to the singleton lists keeps this instance reachable until OnDispose
            // removes the handlers.
            ContentsMainModel.Instance.TransferList.OnPropertyChanged += new OnPropertyChanged(OnTransferingValueChanged);
            ContentsMainModel.Instance.AutoBackupList.OnPropertyChanged += new OnPropertyChanged(OnAutoBackupValueChanged);

        }

        protected override void OnDispose()
        {
            ContentsMainModel.Instance.TransferList.OnPropertyChanged -= new OnPropertyChanged(OnTransferingValueChanged);
            ContentsMainModel.Instance.AutoBackupList.OnPropertyChanged -= new OnPropertyChanged(OnAutoBackupValueChanged);

        }

        #endregion Constructor

        #region Command


        /// <summary>
        /// TransferList를 선택했을 때 할 기능
        /// CurrentList 는  TransferList로 바꾼다.
        /// </summary>
        public ICommand CMD_LoadTransferList
        {
            // The command parameter is ignored.
            get { return cmd_LoadTransferList ?? (cmd_LoadTransferList = new RelayCommand(param => this.COMMAND_LoadTransferList())); }
        }

        

        /// <summary>
        /// BackUpList를 선택했을 때 할 기능
        /// CurrentList 는  AutoBackUpList로 바꾼다.
        /// </summary>
        public ICommand CMD_LoadBackupList
        {
            get { return cmd_LoadBackupList ?? (cmd_LoadBackupList = new RelayCommand(param => this.COMMAND_LoadBackupList())); }
        }



        /// <summary>
        /// TransferList를 로드하는 Command
        /// </summary>
        public void COMMAND_LoadTransferList()
        {
            // Both steps go through the model singleton; this ViewModel keeps no list state of its
            // own.
            ContentsMainModel.Instance.LoadTransferList();
            ContentsMainModel.Instance.SetCurrentContents(EContentsListType.Transfer);

        }

        /// <summary>
        /// AutoBackUpList를 로드하는 Command
        /// </summary>
        public void COMMAND_LoadBackupList()
        {
            ContentsMainModel.Instance.LoadAutoBackupList();
            ContentsMainModel.Instance.SetCurrentContents(EContentsListType.Backup);
        }

        #endregion Command

        #region Events
        /// <summary>
        /// The list raises the name OnTransfering, but this class exposes that state as
        /// OnAutoBackup, so the name is translated. A Count change likewise becomes
        /// AutoBackupListCount, and any other name is passed on unchanged.
        /// </summary>
        public void OnAutoBackupValueChanged(object sender, string propertyName)
        {
            if (propertyName.Equals("OnTransfering"))
            {
                OnPropertyChanged("OnAutoBackup");


                // 전송(다운로드 or 복사)을 다 끝내고 -> pc공유폴더를 갱신한다.
                if (!ContentsMainModel.Instance.AutoBackupList.OnTransfering)
                    ContentsMainModel.Instance.AutoBackupList.UpdateShareFolder();
            }
            else if (propertyName.Equals("Count"))
            {
                OnPropertyChanged("AutoBackupListCount");
            }
            else
                OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Same mapping for the transfer list; here the flag name already matches this class's
        /// property, so only Count is renamed.
        /// </summary>
        public void OnTransferingValueChanged(object sender, string propertyName)
        {
            if (propertyName.Equals("OnTransfering"))
            {
                OnPropertyChanged("OnTransfering");


                //전송(다운로드 or 복사)을 다 끝내고 -> pc공유폴더를 갱신한다.
                if (!ContentsMainModel.Instance.TransferList.OnTransfering)
                    ContentsMainModel.Instance.TransferList.UpdateShareFolder();
            }
            else if (propertyName.Equals("Count"))
            {
                OnPropertyChanged("TransferListCount");
            }
            else
                OnPropertyChanged(propertyName);

        }
        #endregion Events
    }

}
