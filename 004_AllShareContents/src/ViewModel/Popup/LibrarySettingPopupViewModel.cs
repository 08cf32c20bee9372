/*
 * Backs a popup that lists media servers, showing both those already in the library and connected
 * ones that are not. It fills MainLibraryDMSList from the shared ContentsMainModel singleton. When
 * the managed server list raises its added or removed events, it patches or rebuilds that list.
 * Its commands pass add, remove, stop and rebuild requests for one server on to the managed list.
 * The handlers attached in the constructor are detached only by OnDispose, which also disposes
 * every row view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Collections;
using Common.Util;
using Common.Resources;
using AllShareContents.ViewModel.Popup.MainLibraryDMS;
using AllShareCore.Models;

namespace AllShareContents.ViewModel.Popup
{
    public class LibrarySettingPopupViewModel : ViewModelBase
    {
        #region Publics
        public ObservableCollection<MainLibraryDMSViewModel> MainLibraryDMSList
        {
            get { return mainLibraryDMSList; }
            set { mainLibraryDMSList = value; }
        }
        #endregion

        #region Privates
        /// <summary>
        /// This single collection is cleared and refilled by RefreshManagedDMS and patched by the
        /// handlers, which also lock on it.
        /// </summary>
        private ObservableCollection<MainLibraryDMSViewModel> mainLibraryDMSList = new ObservableCollection<MainLibraryDMSViewModel>();
        #endregion

        #region Commands
        private RelayCommand cmd_LibraryOn;
        private RelayCommand cmd_LibraryOff;
        private RelayCommand cmd_RemoveFromLibrary;
        private RelayCommand cmd_StopBuilding;
        private RelayCommand cmd_Rebuilding;
        #endregion

        public LibrarySettingPopupViewModel()
            : base()
        {
            // The list is filled before the handlers are attached, so it starts from the model's
            // state at construction time.
            RefreshManagedDMS();

            ContentsMainModel.Instance.ManagedDMSListM.MainLibraryDMSAdded += OnMainLibraryDMSAdded;
            ContentsMainModel.Instance.ManagedDMSListM.MainLibraryDMSRemoved += OnMainLibraryDMSRemoved;
        }

        protected override void OnDispose()
        {
            // Detaching both handlers stops the singleton's events from reaching this disposed
            // view model and from keeping it referenced.
            ContentsMainModel.Instance.ManagedDMSListM.MainLibraryDMSAdded -= OnMainLibraryDMSAdded;
            ContentsMainModel.Instance.ManagedDMSListM.MainLibraryDMSRemoved -= OnMainLibraryDMSRemoved;

            foreach (MainLibraryDMSViewModel viewModel in mainLibraryDMSList)
            {
                viewModel.Dispose();
            }

            mainLibraryDMSList.Clear();
        }

        #region Private Functions
        /// <summary>
        /// Rebuilds the whole list in a fixed group order. First come connected library servers,
        /// with the user's own server at the top. Next come connected, search-capable servers not
        /// in the library. Then come disconnected library servers, and last the connected servers
        /// outside the library that lack search support.
        /// </summary>
        private void RefreshManagedDMS()
        {
            // Every old row is disposed before the list is cleared, matching what OnDispose does.
            foreach (MainLibraryDMSViewModel viewModel in mainLibraryDMSList)
            {
                viewModel.Dispose();
            }
            mainLibraryDMSList.Clear();

            ArrayList msList = new ArrayList();
            ArrayList isListSearchSupport = new ArrayList();
            ArrayList paList = new ArrayList();
            ArrayList etcList = new ArrayList();

            DMSElementModel dmsModel;
            MainLibraryDMSElement main;

            //Add ManagedDMSList (sorted by connection state)
            foreach (MainLibraryDMSElement mainDMS in ContentsMainModel.Instance.ManagedDMSListM)
            {
                // Set Name and Icon
                dmsModel = ContentsMainModel.Instance.GetDMSElementByUDN(mainDMS.DeviceUDN);
                // The icon is copied from the live device, found by UDN, only when the library
                // entry has no icon URI, so an existing icon is kept.
                if (dmsModel != null && string.IsNullOrEmpty(mainDMS.DeviceIconUri) == true)
                {
                    mainDMS.DeviceIconUri = dmsModel.DeviceIconUri;
                    mainDMS.DeviceIcon = dmsModel.DeviceIcon;
                }

                // Library entries are split only by connection state; their search support is not
                // considered.
                if (mainDMS.IsConnected == true)
                {
                    msList.Add(mainDMS);
                }
                else
                {
                    etcList.Add(mainDMS);
                }
            }

            // Add connected DMS not yet in library (sorted by SearchSupport)
            foreach (DMSElementModel dms in ContentsMainModel.Instance.DMSList)
            {
                // Only connected servers not yet added become new entries, and these are split by
                // search support.
                if (dms.IsConnected == true && dms.IsAddedToLibrary == false)
                {
                    main = new MainLibraryDMSElement(dms);

                    if (main.IsSearchSupport == true)
                    {
                        isListSearchSupport.Add(main);
                    }
                    else
                    {
                        paList.Add(main);
                    }
                }
            }

            foreach (MainLibraryDMSElement dmsDevice in msList)
            {
                // Library entries, connected or not, are marked as added before their rows are
                // created.
                dmsDevice.IsAddedToLibrary = true;

                if (dmsDevice.IsMyDMS == true)
                {
                    // Insert(0) puts the user's own server at the top. If several are marked
                    // IsMyDMS, the last one processed ends up first.
                    MainLibraryDMSList.Insert(0, new MainLibraryDMSViewModel(dmsDevice));
                }
                else
                {
                    MainLibraryDMSList.Add(new MainLibraryDMSViewModel(dmsDevice));
                }
            }

            foreach (MainLibraryDMSElement dmsDevice in isListSearchSupport)
            {
                // Search-capable servers outside the library are marked as not added.
                dmsDevice.IsAddedToLibrary = false;
                MainLibraryDMSList.Add(new MainLibraryDMSViewModel(dmsDevice));
            }

            foreach (MainLibraryDMSElement dmsDevice in etcList)
            {
                dmsDevice.IsAddedToLibrary = true;
                MainLibraryDMSList.Add(new MainLibraryDMSViewModel(dmsDevice));
            }

            foreach (MainLibraryDMSElement dmsDevice in paList)
            {
                dmsDevice.IsAddedToLibrary = true;
                MainLibraryDMSList.Add(new MainLibraryDMSViewModel(dmsDevice));
            }
        }

        /// <summary>
        /// For an added server, a row whose DeviceUDN equals the event argument is disposed and
        /// replaced in place. If no row matches, the whole list is rebuilt.
        /// </summary>
        private void OnMainLibraryDMSAdded(object sender, MainLibraryDMSElement dmsDevice)
        {
            int index;

            // The lock only excludes other code that locks on this same collection, which here
            // means the two event handlers.
            lock (MainLibraryDMSList)
            {
                foreach (MainLibraryDMSViewModel viewModel in MainLibraryDMSList)
                {
                    if (viewModel.DeviceUDN.Equals(dmsDevice))
                    {
                        viewModel.Dispose();
                        // Returning right after the replacement matters, because the foreach
                        // enumerator would throw if used again after the collection changed.
                        index = MainLibraryDMSList.IndexOf(viewModel);
                        MainLibraryDMSList[index] = new MainLibraryDMSViewModel(dmsDevice);
                        return;
                    }
                }
                RefreshManagedDMS();
            }
        }

        /// <summary>
        /// For a removed server, the row with the same UDN is marked not added and the list is
        /// rebuilt so the server lands in its new group. An unknown UDN changes nothing.
        /// </summary>
        private void OnMainLibraryDMSRemoved(object sender, MainLibraryDMSElement dmsDevice)
        {
            lock (MainLibraryDMSList)
            {
                foreach (MainLibraryDMSViewModel viewModel in mainLibraryDMSList)
                {
                    if (viewModel.DeviceUDN.Equals(dmsDevice.DeviceUDN))
                    {
                        viewModel.IsAddedToLibrary = false;
                        // The rebuild replaces the collection's contents while it is being
                        // iterated, so the immediate return keeps the enumerator from being used
                        // again.
                        RefreshManagedDMS();
                        return;
                    }
                }
            }
        }
        #endregion

        #region Library Changed
        public ICommand CMD_LibraryOn
        {
            get
            {
                if (cmd_LibraryOn == null)
                {
                    // The command is created on first access and then reused, as with the other
                    // commands below.
                    cmd_LibraryOn = new RelayCommand(param => COMMAND_LibraryOn(param));
                }
                return cmd_LibraryOn;
            }
        }

        /// <summary>
        /// Looks up the live server by UDN and adds it to the managed list; nothing happens if the
        /// lookup fails. MainLibraryDMSList is not changed here.
        /// </summary>
        public void COMMAND_LibraryOn(object obj)
        {
            MainLibraryDMSViewModel viewModel = obj as MainLibraryDMSViewModel;

            if (viewModel != null)
            {
                DMSElementModel dmsModel = ContentsMainModel.Instance.GetDMSElementByUDN(viewModel.DeviceUDN);

                if (dmsModel != null)
                {
                    ContentsMainModel.Instance.ManagedDMSListM.AddDMSElement(dmsModel);
                }
            }
        }

        public ICommand CMD_LibraryOff
        {
            get
            {
                if (cmd_LibraryOff == null)
                {
                    cmd_LibraryOff = new RelayCommand(param => COMMAND_RemoveItemsFromLibrary(param));
                }
                return cmd_LibraryOff;
            }
        }

        public void COMMAND_RemoveItemsFromLibrary(object obj)
        {
            MainLibraryDMSViewModel viewModel = obj as MainLibraryDMSViewModel;

            // The user's own server cannot be removed through this command.
            if (viewModel != null && viewModel.IsMyDMS == false)
            {
                ContentsMainModel.Instance.ManagedDMSListM.RemoveDMSElement(viewModel.GetModel.DeviceUDN, true);
            }
        }
        #endregion

        #region Tab Action
        public ICommand CMD_RemoveFromLibrary
        {
            get
            {
                if (cmd_RemoveFromLibrary == null)
                {
                    cmd_RemoveFromLibrary = new RelayCommand(param => COMMAND_RemoveFromLibrary(param));
                }
                return cmd_RemoveFromLibrary;
            }
        }

        public void COMMAND_RemoveFromLibrary(object obj)
        {
            MainLibraryDMSViewModel viewModel = obj as MainLibraryDMSViewModel;

            if (viewModel != null)
            {
                // Unlike CMD_LibraryOff, this also removes the row directly and does not check
                // IsMyDMS.
                ContentsMainModel.Instance.ManagedDMSListM.RemoveDMSElement(viewModel.GetModel.DeviceUDN, true);
                MainLibraryDMSList.Remove(viewModel);
            }
        }

        public ICommand CMD_StopBuilding
        {
            get
            {
                if (cmd_StopBuilding == null)
                {
                    cmd_StopBuilding = new RelayCommand(param => COMMAND_StopBuilding(param));
                }
                return cmd_StopBuilding;
            }
        }

        public void COMMAND_StopBuilding(object obj)
        {
            MainLibraryDMSViewModel viewModel = obj as MainLibraryDMSViewModel;

            if (viewModel != null)
            {
                // Only the aggregation for that UDN is stopped, and the list is left as it is.
                ContentsMainModel.Instance.ManagedDMSListM.StopContentsAggregation(viewModel.DeviceUDN);
            }
        }

        public ICommand CMD_Rebuilding
        {
            get
            {
                if (cmd_Rebuilding == null)
                {
                    cmd_Rebuilding = new RelayCommand(param => COMMAND_Rebuilding(param));
                }
                return cmd_Rebuilding;
            }
        }

        public void COMMAND_Rebuilding(object obj)
        {
            MainLibraryDMSViewModel viewModel = obj as MainLibraryDMSViewModel;
            // A null or wrong-type parameter, or a row without a model, makes the command do
            // nothing.
            MainLibraryDMSElement dmsElement = viewModel != null ? viewModel.GetModel : null;

            if (dmsElement != null)
            {
                // The rebuild is given the element's current SystemUpdateID.
                ContentsMainModel.Instance.ManagedDMSListM.RebuildDMS(dmsElement, dmsElement.SystemUpdateID, true);
            }
        }
        #endregion

    }
}
