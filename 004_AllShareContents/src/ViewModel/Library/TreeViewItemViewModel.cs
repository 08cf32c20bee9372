/*
 * View models for a library tree: a base node holding a parent link, expand and select state and a
 * child collection, and a device root node that mirrors a DMS device's folder list. Expanding a
 * node expands every ancestor, and disposing a node disposes its whole subtree. The device node
 * listens to its model's Folders collection and rebuilds its children on the application
 * dispatcher. It forwards the model's property changes, renaming FriendlyName to DeviceName and
 * updating the content list's loading state on DeviceBrowseStatus.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using AllShareContents.View;

using AllShareCore.Models;
using AllShareCore.Util;

using Common.Util;

using AllShareContents.ViewModel.Popup.LocalPlayer;
using System.Windows.Controls;
using Cursors = System.Windows.Input.Cursors;
using Common.Resources;
using AllShare.Media.Player;
using System.Collections.Specialized;
using System;

namespace AllShareContents.ViewModel.Library
{
    #region class : TreeViewItemViewModel
    public class TreeViewItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Disposal cascades: each child's Dispose runs its own OnDispose, so disposing a root
        /// releases the whole subtree.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();

            if (this._children != null)
            {
                foreach (TreeViewItemViewModel child in this._children)
                {
                    child.Dispose();
                }
            }
        }

        readonly TreeViewItemViewModel _parent;
        bool _isExpanded;
        bool _isSelected;
        protected TreeViewItemType itemType = TreeViewItemType.FOLDER;
        public TreeViewItemType ItemType
        {
            get { return this.itemType; }
        }

        protected ObservableCollection<TreeViewItemViewModel> _children = new ObservableCollection<TreeViewItemViewModel>();
        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get { return this._children; }
        }

        public bool IsExpanded
        {
            get { return this._isExpanded; }
            // The upward walk runs even when the value is unchanged, so setting true on an already
            // expanded node still expands a collapsed ancestor. Setting false never collapses
            // parents.
            set
            {
                if (value != this._isExpanded)
                {
                    this._isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (this._isExpanded && this._parent != null)
                {
                    this._parent.IsExpanded = true;
                }
            }
        }

        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (value != this._isSelected)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        virtual protected void LoadChildren()
        {
        }
        
        public TreeViewItemViewModel Parent
        {
            get { return this._parent; }
        }
        
        /// <summary>
        /// The parent is fixed at construction. Roots pass null, as DeviceElementViewModel does,
        /// and the parameterless form also leaves it null.
        /// </summary>
        protected TreeViewItemViewModel(TreeViewItemViewModel parent)
        {
            this._parent = parent;
            this._children = new ObservableCollection<TreeViewItemViewModel>();
        }
        protected TreeViewItemViewModel()
        {
        }
    }
    #endregion

    #region DeviceElementViewModel
    public class DeviceElementViewModel : TreeViewItemViewModel
    {
        #region Member variable

        private readonly DMSElementModel dmsDevice;
        #endregion

        public DMSElementModel GetModel
        {
            get { return this.dmsDevice; }
        }

        #region Property
        public string FolderID
        {
            get { return ""; }
        }

        public bool IsMyDMS
        {
            get { return this.dmsDevice.IsMyDMS; }
        }

        public bool OnBuilding
        {
            get { return false; }
        }

        public bool IsConnected
        {
            get { return this.dmsDevice.IsConnected; }
        }

        public string DeviceName
        {
            get { return this.dmsDevice.FriendlyName; }
        }

        public bool IsChangedByUser
        {
            get { return this.dmsDevice.IsChangedByUser; }
        }

        public string DeviceUDN
        {
            get { return this.dmsDevice.DeviceUDN; }
        }

        public string IPAddress
        {
            get { return this.dmsDevice.IPAddress; }
        }

        public BitmapSource DeviceIcon
        {
            get { return this.dmsDevice.DeviceIcon; }
        }

        public BitmapSource DeviceIcon_Large
        {
            get { return this.dmsDevice.DeviceIcon_Large; }
        }

        public EDeviceBrowseStatus DeviceBrowseStatus
        {
            get { return this.dmsDevice.DeviceBrowseStatus; }
        }

        /// <summary>
        /// Looked up by UDN in the managed DMS list on every read, so no change notification is
        /// raised for it here.
        /// </summary>
        public bool IsAddedToLibrary
        {
            get
            {
                var dms = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(this.DeviceUDN);
                return dms == null ? false : true;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Both change events of the device model go to one handler. The folder subscription keeps
        /// Children in step with dmsDevice.Folders.
        /// </summary>
        public DeviceElementViewModel(DMSElementModel dmsDevice) : base(null)
        {
            this.itemType = TreeViewItemType.DEVICE;

            this.dmsDevice = dmsDevice;
            this.dmsDevice.Folders.CollectionChanged += Folders_CollectionChanged;
            dmsDevice.PropertyChanged += new AllShareCore.Models.Event.OnPropertyChanged(OnPropertyChanged);
            dmsDevice.DeviceRefreshPropertyChanged += new AllShareCore.Models.Event.OnPropertyChanged(OnPropertyChanged);

        }

        /// <summary>
        /// The base disposes the children first. The device model is only unsubscribed, not
        /// disposed.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();

            if (this.dmsDevice != null)
            {
                this.dmsDevice.Folders.CollectionChanged -= Folders_CollectionChanged;
                dmsDevice.PropertyChanged -= new AllShareCore.Models.Event.OnPropertyChanged(OnPropertyChanged);
                dmsDevice.DeviceRefreshPropertyChanged -= new AllShareCore.Models.Event.OnPropertyChanged(OnPropertyChanged);
                
            }
        }

        #endregion
        #region EventHandler

        #region DeviceModel

        /// <summary>
        /// IsChecked changes are dropped and FriendlyName is re-raised as DeviceName, the name this
        /// view model exposes. Every other name is raised unchanged.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            if (propertyName.Equals("IsChecked"))
                return;

            if (propertyName.Equals("FriendlyName"))
            {
                this.OnPropertyChanged("DeviceName");
                return;
            }

            OnPropertyChanged(propertyName);

            // A change of browse status also drives the content list's loading indicator.
            if (propertyName.Equals("DeviceBrowseStatus"))
            {
                ContentsMainViewModel.Instance.ContentListVM.SetIsLoading(this.DeviceBrowseStatus);
            }
        }

        #endregion

        #region Folder list

        /// <summary>
        /// The work is posted to the application dispatcher, so Children, which the tree binds to,
        /// changes on the UI thread. It changes after the model has raised the event, and e is read
        /// only when the posted delegate runs.
        /// </summary>
        private void Folders_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Reset disposes and removes every child. Only Add creates view models. Remove
                // carries no NewItems and exits at the null check, while Replace and Move fall
                // through without changing Children.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // Folder 가 변경되면
                    foreach (FolderElementViewModel item in this.Children)
                    {
                        item.Dispose();
                    }

                    this.Children.Clear();
                    return;
                }

                if (e.NewItems == null)
                {
                    return;
                }

                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (FolderElementModel item in e.NewItems)
                    {
                        FolderElementViewModel folderViewM = new FolderElementViewModel(item);
                        this.Children.Add(folderViewM);
                    }
                }
            }
            ));
        }
        #endregion

        #endregion

        #region Interface Functions

        /// <summary>
        /// Asks the device model to browse its root; any folders it adds to Folders reach Children
        /// through Folders_CollectionChanged.
        /// </summary>
        public void BrowseRootElements()
        {
            this.dmsDevice.BrowseRootPath();
        }
        #endregion

    }
    #endregion
}
