/*
 * Tree node view model that wraps one FolderElementModel and mirrors its properties and
 * subfolders. Each constructor subscribes to the model's SubFolders collection and its
 * PropertyChanged event, and OnDispose removes both, so a node must be disposed to stop reacting
 * to its model. Property changes are re-raised under the same name. A DeviceBrowseStatus change
 * also updates the loading state of the shared content list. Subfolder changes are applied to
 * Children on the application dispatcher: Reset disposes and clears all children, Add wraps each
 * new model in a new node, and Remove disposes the matching nodes.
 */
using System;
using System.Collections.Specialized;
using AllShareCore.Models;
using System.Windows;
using System.Windows.Threading;
using AllShareCore.Models.Event;

namespace AllShareContents.ViewModel.Library
{
    public class FolderElementViewModel : TreeViewItemViewModel
    {
        private readonly FolderElementModel _folderModel;
        /// <summary>
        /// Returns the wrapped model itself; the Remove branch matches children against this
        /// reference.
        /// </summary>
        public FolderElementModel GetModel
        {
            get { return _folderModel; }
        }

        public bool IsCurrentFolder
        {
            get { return _folderModel.IsCurrentFolder; }
            set
            {
                // Writing the value the model already holds is ignored and raises no notification.
                if (_folderModel.IsCurrentFolder == value)
                    return;
                _folderModel.IsCurrentFolder = value;
                OnPropertyChanged("IsCurrentFolder");
            }
        }

        public String FolderID
        {
            get { return _folderModel.FolderID; }
        }

        public String FolderName
        {
            get { return _folderModel.FolderName; }
        }

        public String DeviceUDN
        {
            get { return _folderModel.DeviceUDN; }
        }

        public EDeviceBrowseStatus DeviceBrowseStatus
        {
            get { return _folderModel.DeviceBrowseStatus; }
        }

        public String LocalFolderPath
        {
            get { return _folderModel.LocalFolderPath; }
        }

        /// <summary>
        /// The three constructors differ only in the parent passed to the base class; this one
        /// passes none.
        /// </summary>
        public FolderElementViewModel(FolderElementModel fm)
        {
            _folderModel = fm;
            // These subscriptions let the model keep this node reachable through its events until
            // OnDispose removes them.
            _folderModel.SubFolders.CollectionChanged += new NotifyCollectionChangedEventHandler(SubFolders_CollectionChanged);
            _folderModel.PropertyChanged += new OnPropertyChanged(OnPropertyChanged);
        }

        public FolderElementViewModel(FolderElementModel fm, DeviceElementViewModel parentRegion) : base(parentRegion)
        {
            _folderModel = fm;
            _folderModel.SubFolders.CollectionChanged += new NotifyCollectionChangedEventHandler(SubFolders_CollectionChanged);
            _folderModel.PropertyChanged += new OnPropertyChanged(OnPropertyChanged);
        }

        public FolderElementViewModel(FolderElementModel fm, FolderElementViewModel parentRegion) : base(parentRegion)
        {
            _folderModel = fm;
            _folderModel.SubFolders.CollectionChanged += new NotifyCollectionChangedEventHandler(SubFolders_CollectionChanged);
            _folderModel.PropertyChanged += new OnPropertyChanged(OnPropertyChanged);
        }

        protected override void OnDispose()
        {
            // Unsubscribing with a new delegate instance works because delegates with the same
            // target and method compare equal.
            _folderModel.SubFolders.CollectionChanged -= new NotifyCollectionChangedEventHandler(SubFolders_CollectionChanged);
            _folderModel.PropertyChanged -= new OnPropertyChanged(OnPropertyChanged);
        }

        /// <summary>
        /// Handler for the model's own PropertyChanged delegate, which supplies the property name
        /// as a string; the name is re-raised unchanged on this view model.
        /// </summary>
        public void OnPropertyChanged(Object sender, String propertyName)
        {
            this.OnPropertyChanged(propertyName);

            if (propertyName.Equals("DeviceBrowseStatus") == true)
            {
                // A browse-status change on any folder node sets the loading state of the single
                // ContentListVM held by ContentsMainViewModel.Instance.
                ContentsMainViewModel.Instance.ContentListVM.SetIsLoading(this.DeviceBrowseStatus);
            }
        }

        private void SubFolders_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes to Children are queued on the application dispatcher, so they run on the UI
            // thread after this handler has returned.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        // Each child is disposed before the list is cleared, so its subscriptions
                        // to its own model are removed.
                        foreach (FolderElementViewModel fm in this.Children)
                            fm.Dispose();
                        this.Children.Clear();
                        break;
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems == null)
                            break;
                        foreach (FolderElementModel fm in e.NewItems)
                        {

                            // Children added here use the parentless constructor.
                            FolderElementViewModel item = new FolderElementViewModel(fm);
                            this.Children.Add(item);
                        }
                        break;

                    // A removal rebuilds nothing: only the children whose models were removed are
                    // disposed and taken out of the list.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        if (e.OldItems == null)
                            break;
                        // Walking backwards keeps the remaining indexes valid while RemoveAt
                        // shifts later items. For children A, B, C with B removed, i goes 2, 1,
                        // RemoveAt(1) leaves A, C, and then i reaches 0.
                        for (int i = this.Children.Count - 1; i >= 0; i--)
                        {
                            FolderElementViewModel child = this.Children[i] as FolderElementViewModel;
                            if (child != null && e.OldItems.Contains(child.GetModel))
                            {
                                child.Dispose();
                                this.Children.RemoveAt(i);
                            }
                        }
                        break;
                    // Replace and Move leave Children untouched.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                        break;
                }
            }));
        }
    }
}
