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

        public ETransferStatus TransferStatus { get { return _transferElementM.TransferStatus; } }
        public string LocalFilePath { get { return _transferElementM.LocalFilePath; } }

        private void OnModelPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
