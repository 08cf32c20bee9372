/*
 * Mirrors the transfer list models into an ObservableCollection of TransferElementViewModel whose
 * items carry numbers from 1 upward. Add and remove events from both AutoBackupList and
 * TransferList feed one collection, and RefreshTransferList rebuilds it from a given list model,
 * disposing the old items. Commands take an ArrayList of selected element view models and pass
 * cancel, retry or remove to each element's model. Reordering goes through the model's
 * MoveTransferItems and then a reload of the list. OnDispose removes the handlers and clears the
 * collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AllShareCore.Models;
using Common.Util;
using System.Collections.ObjectModel;

namespace AllShareContents.ViewModel.ContentsListViewModels
{
    public class TransferListViewModel : ViewModelBase
    {
        /// <summary>
        /// Model used for settings and removals; it starts as the main model's TransferList and is
        /// replaced by each refresh.
        /// </summary>
        private TransferElementListModel _transferListM;
        private ContentsMainModel mainModel;

        public EContentsListType CurrnetListType
        {
            get { return mainModel.CurrnetListType; }
        }

        private RelayCommand cmd_CancleTrasfer;
        private RelayCommand cmd_RetryTransfer;
        private RelayCommand cmd_RemoveTransferElement;

        /// <summary>
        /// Reads and writes go straight to the current list model, so a refresh that swaps the
        /// model changes what this returns.
        /// </summary>
        public bool IsAutoDeleteCompletedItems
        {
            get
            {
                return _transferListM.IsAutoDeleteCompletedItems;
            }
            set
            {
                _transferListM.IsAutoDeleteCompletedItems = value;
                OnPropertyChanged("IsAutoDeleteCompletedItems");
            }
        }

        public bool IsExitAfterBackup
        {
            get
            {
                return _transferListM.IsExitAfterBackup;
            }
            set
            {
                _transferListM.IsExitAfterBackup = value;
                OnPropertyChanged("IsExitAfterBackup");
            }
        }

        public ObservableCollection<TransferElementViewModel> TransferList
        {
            get
            {
                return this.transferList;
            }
        }

        /// <summary>
        /// Every handler that changes this collection locks on it; item numbers run 1 to Count.
        /// </summary>
        private ObservableCollection<TransferElementViewModel> transferList = new ObservableCollection<TransferElementViewModel>();



        public TransferListViewModel()
        {
            this.mainModel = ContentsMainModel.Instance;
            this._transferListM = mainModel.TransferList;
            // Adds from both lists land in the same collection, so one number sequence covers
            // both.
            ContentsMainModel.Instance.AutoBackupList.TransferElementAdded += OnTransferElementAdded;
            ContentsMainModel.Instance.TransferList.TransferElementAdded += OnTransferElementAdded;
            ContentsMainModel.Instance.AutoBackupList.TransferElementRemoved += OnTransferElementRemoved;
            ContentsMainModel.Instance.TransferList.TransferElementRemoved += OnTransferElementRemoved;
            ContentsMainModel.Instance.RefreshTransferList += OnRefreshTransferList;

            mainModel.CurrentListChanged += OnPropertyChanged;
        }

        protected override void OnDispose()
        {
            ContentsMainModel.Instance.AutoBackupList.TransferElementAdded -= OnTransferElementAdded;
            ContentsMainModel.Instance.TransferList.TransferElementAdded -= OnTransferElementAdded;
            ContentsMainModel.Instance.AutoBackupList.TransferElementRemoved -= OnTransferElementRemoved;
            ContentsMainModel.Instance.TransferList.TransferElementRemoved -= OnTransferElementRemoved;
            ContentsMainModel.Instance.RefreshTransferList -= OnRefreshTransferList;

            mainModel.CurrentListChanged -= OnPropertyChanged;

            // Runs after the handlers are removed, so no later event refills the cleared
            // collection.
            this.TransferList.Clear();
        }

        private void OnRefreshTransferList(object sender, TransferElementListModel transferListM)
        {
            // Holding the collection lock keeps the add handler from numbering against a
            // half-rebuilt list.
            lock (this.TransferList)
            {
                // Swapped first so later removals and settings act on the refreshed list.
                this._transferListM = transferListM;
                // Old items are disposed before the collection is cleared, since they are dropped
                // here.
                foreach (TransferElementViewModel transferViewModel in this.TransferList)
                {
                    transferViewModel.Dispose();
                }
                this.TransferList.Clear();

                // Example: a model list of three elements gives numbers 1, 2 and 3 in enumeration
                // order.
                int i = 1;
                foreach (var transferModel in transferListM)
                {
                    var transferViewModel = new TransferElementViewModel(transferModel);
                    transferViewModel.TransferItemNum = i++;
                    this.TransferList.Add(transferViewModel);
                }
            }
        }

        private void OnTransferElementAdded(object sender, TransferElementModel transferItem)
        {
            var transferViewModel = new TransferElementViewModel(transferItem);
            lock (this.TransferList)
            {
                // Numbered inside the lock so two adds cannot read the same Count; with 3 items
                // shown the new one gets 4.
                transferViewModel.TransferItemNum = this.TransferList.Count + 1;
                this.TransferList.Add(transferViewModel);
            }
        }


        private void OnTransferElementRemoved(object sender, TransferElementModel transferItem)
        {
            lock (this.TransferList)
            {
                // The removal is only queued on the UI dispatcher, so the lock covers the queueing
                // and the removal itself runs later without it.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        foreach (TransferElementViewModel transferViewModel in this.TransferList)
                        {
                            // Matches by model reference and stops at the first hit, since
                            // removing from the collection while the loop goes on would throw.
                            if (transferItem == transferViewModel.GetModel())
                            {
                                this.TransferList.Remove(transferViewModel);
                                break;
                            }
                        }
                        // Renumbers even when nothing matched; removing item 2 of 4 turns the old
                        // 3 and 4 into 2 and 3.
                        RefreshNum();
                    });
            }
        }

        private void RefreshNum()
        {
            int i = 1;
            foreach (TransferElementViewModel transferViewModel in this.TransferList)
            {
                transferViewModel.TransferItemNum = i++;
            }
        }

        public ICommand CMD_CancleTrasfer
        {
            get
            {
                if (this.cmd_CancleTrasfer == null)
                {
                    this.cmd_CancleTrasfer = new RelayCommand((param) =>
                    {
                        COMMAND_CancleTrasfer(param);
                    });
                }
                return this.cmd_CancleTrasfer;
            }
        }

        public void COMMAND_CancleTrasfer(object param)
        {
            // If param is not an ArrayList, the as cast gives null and the foreach throws
            // NullReferenceException.
            ArrayList arrayList = param as ArrayList;

            foreach (TransferElementViewModel transferElementViewModel in arrayList)
            {
                transferElementViewModel.GetModel().CancleTrasfer();
            }
        }

        public ICommand CMD_RetryTransfer
        {
            get
            {
                if (this.cmd_RetryTransfer == null)
                {
                    this.cmd_RetryTransfer = new RelayCommand((param) =>
                    {
                        COMMAND_RetryTransfer(param);
                    });
                }
                return this.cmd_RetryTransfer;
            }
        }

        public void COMMAND_RetryTransfer(object param)
        {
            ArrayList arrayList = param as ArrayList;

            foreach (TransferElementViewModel transferElementViewModel in arrayList)
            {
                transferElementViewModel.GetModel().RetryTrasfer();
            }
        }

        internal void MoveTransferList(ArrayList arrayList, int moveIndex)
        {
            var originalTransferList = ContentsMainModel.Instance.TransferList;
            // An index equal to Count is allowed; an index out of range skips the move, but the
            // list is still reloaded.
            if (0 <= moveIndex && moveIndex <= originalTransferList.Count)
            {
                // Selected models are copied in the order of arrayList into a new list model that
                // MoveTransferItems receives.
                TransferElementListModel orderedList = new TransferElementListModel();
                foreach (TransferElementViewModel transferElementViewModel in arrayList)
                {
                    orderedList.Add(transferElementViewModel.GetModel());
                }

                originalTransferList.MoveTransferItems(orderedList, moveIndex);
            }
            // Runs whether or not a move took place.
            ContentsMainModel.Instance.LoadTransferList();
        }

        public ICommand CMD_RemoveTransferElement
        {
            get
            {
                if (this.cmd_RemoveTransferElement == null)
                {
                    this.cmd_RemoveTransferElement = new RelayCommand((param) =>
                    {
                        COMMAND_RemoveTransferElement(param);
                    });
                }
                return this.cmd_RemoveTransferElement;
            }
        }

        public void COMMAND_RemoveTransferElement(object param)
        {
            ArrayList arrayList = param as ArrayList;

            foreach (TransferElementViewModel transferElementViewModel in arrayList)
            {
                // Elements in Transfering status are skipped; all others are removed from the
                // current list model.
                if (transferElementViewModel.TransferStatus != ETransferStatus.Transfering)
                {
                    this._transferListM.RemoveTransferItem(transferElementViewModel.GetModel());
                }
            }
        }

        public void OnPropertyChanged(object sender, string propertyName)
        {
            // Every name from CurrentListChanged is forwarded unchanged, so a CurrnetListType
            // change updates bindings to that property.
            OnPropertyChanged(propertyName);
        }
    }
}
