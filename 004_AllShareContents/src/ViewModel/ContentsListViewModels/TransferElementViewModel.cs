using AllShareCore.Models;
using Common.Util;

namespace AllShareContents.ViewModel.ContentsListViewModels
{
    /// <summary>
    /// One row of the transfer list: a thin layer over a TransferElementModel that passes the
    /// model's change notices on to the view.
    /// </summary>
    public class TransferElementViewModel : ViewModelBase
    {
        private TransferElementModel _transferElementM;
        private int transferItemNum;

        public TransferElementViewModel(TransferElementModel transferElementM)
        {
            _transferElementM = transferElementM;
            _transferElementM.PropertyChanged += OnModelPropertyChanged;
        }

        protected override void OnDispose()
        {
            _transferElementM.PropertyChanged -= OnModelPropertyChanged;
        }

        public TransferElementModel GetModel()
        {
            return _transferElementM;
        }

        /// <summary>
        /// 1-based position in the transfer list.
        /// </summary>
        public int TransferItemNum
        {
            get { return transferItemNum; }
            set
            {
                transferItemNum = value;
                OnPropertyChanged("TransferItemNum");
            }
        }

        public string Title { get { return _transferElementM.Title; } }
        public ETransferType TransferType { get { return _transferElementM.TransferType; } }
        public ETransferStatus TransferStatus { get { return _transferElementM.TransferStatus; } }
        public string LocalFilePath { get { return _transferElementM.LocalFilePath; } }
        public string SourceLocation { get { return _transferElementM.SourceLocation; } }
        public string DestinationLocation { get { return _transferElementM.DestinationLocation; } }
        public long FileSize { get { return _transferElementM.FileSize; } }
        public long TransferredSize { get { return _transferElementM.TransferredSize; } }
        public int TransferProgress { get { return _transferElementM.TransferProgress; } }
        public bool IsConnected { get { return _transferElementM.IsConnected; } }
        public bool IsNotEnoughSpace { get { return _transferElementM.IsNotEnoughSpace; } }

        private void OnModelPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
