/*
 * Holds the view models for the library sections (devices, PC share folders, main library,
 * transfers and playlists) under one object, and creates each of them once in the constructor so
 * bindings always find an instance.
 */
using AllShareContents.ViewModel.Library;
using Common.Util;


namespace AllShareContents.ViewModel
{
    public class LibraryViewModel : ViewModelBase
    {
        private DeviceLibraryViewModel _DeviceListLibraryVM;
        public DeviceLibraryViewModel DeviceListLibraryVM
        {
            get { return _DeviceListLibraryVM; }
            // The setters do not compare with the old value, so assigning the same instance again
            // still raises a notification.
            set { _DeviceListLibraryVM = value; OnPropertyChanged("DeviceListLibraryVM"); }
        }

        private MyPCShareFolderLibraryViewModel _myPCShareFolderLibraryVM;
        public MyPCShareFolderLibraryViewModel MyPCShareFolderLibraryVM
        {
            get { return _myPCShareFolderLibraryVM; }
            set { _myPCShareFolderLibraryVM = value; OnPropertyChanged("MyPCShareFolderLibraryVM"); }
        }

        private MainLibraryViewModel _MainLibraryVM;
        public MainLibraryViewModel MainLibraryVM
        {
            get { return _MainLibraryVM; }
            set { _MainLibraryVM = value; OnPropertyChanged("MainLibraryVM"); }
        }

        private TransferLibraryViewModel _TransferLibraryVM;
        public TransferLibraryViewModel TransferLibraryVM
        {
            get { return _TransferLibraryVM; }
            set { _TransferLibraryVM = value; OnPropertyChanged("TransferLibraryVM"); }
        }

        private PlayListLibraryViewModel _PlayListLibraryVM;
        public PlayListLibraryViewModel PlayListLibraryVM
        {
            get { return _PlayListLibraryVM; }
            set { _PlayListLibraryVM = value; OnPropertyChanged("PlayListLibraryVM"); }
        }

        /// <summary>
        /// Each assignment goes through its setter and raises a change notification during
        /// construction, before any binding can be attached.
        /// </summary>
        public LibraryViewModel()
        {
            DeviceListLibraryVM = new DeviceLibraryViewModel();
            MyPCShareFolderLibraryVM = new MyPCShareFolderLibraryViewModel();
            MainLibraryVM = new MainLibraryViewModel();
            TransferLibraryVM = new TransferLibraryViewModel();
            PlayListLibraryVM = new PlayListLibraryViewModel();
        }
    }
}
