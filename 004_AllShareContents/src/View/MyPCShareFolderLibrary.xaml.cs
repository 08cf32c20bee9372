using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.Library;
using AllShareCore.Models;
using Common.Resources;
using UI.Controls;

namespace AllShareContents.View
{
    /// <summary>
    /// The library's My PC section: the folders this PC shares through its media server. Selecting
    /// a folder shows its contents; the button adds a shared folder. Its DataContext is the
    /// MyPCShareFolderLibraryViewModel.
    /// </summary>
    public partial class MyPCShareFolderLibrary : UserControl
    {
        /// <summary>
        /// Cleared by the library on every selection in any section.
        /// </summary>
        public static bool _isLoadedFlag = false;

        /// <summary>
        /// True while the selection of the library is a shared folder of this section.
        /// </summary>
        public static bool _isSelected = false;

        internal event ChangedSelectItemDele ChangedSelectItemEvent;

        internal event ChangedScrollDele ChangedScrollEvent;

        public MyPCShareFolderLibrary()
        {
            InitializeComponent();
            Loaded += MyPCShareFolderLibrary_Loaded;
        }

        #region Dependency Property
        public static readonly DependencyProperty LoadSelectedFolderListProperty = DependencyProperty.Register("CMD_LoadSelectedFolderList", typeof(ICommand), typeof(MyPCShareFolderLibrary), null);
        public ICommand LoadSelectedFolderList
        {
            get { return (ICommand)GetValue(LoadSelectedFolderListProperty); }
            set { SetValue(LoadSelectedFolderListProperty, value); }
        }

        public static readonly DependencyProperty IsContentsManagerProperty = DependencyProperty.Register("IsContentsManager", typeof(bool), typeof(MyPCShareFolderLibrary), new PropertyMetadata(true));
        /// <summary>
        /// True: the main contents screen; false: the add-contents popup.
        /// </summary>
        public bool IsContentsManager
        {
            get { return (bool)GetValue(IsContentsManagerProperty); }
            set { SetValue(IsContentsManagerProperty, value); }
        }

        public static readonly DependencyProperty IsEnabledButtonFolderShareProperty = DependencyProperty.Register("IsEnabledButtonFolderShare", typeof(bool), typeof(MyPCShareFolderLibrary), new PropertyMetadata(true));
        public bool IsEnabledButtonFolderShare
        {
            get { return (bool)GetValue(IsEnabledButtonFolderShareProperty); }
            set { SetValue(IsEnabledButtonFolderShareProperty, value); }
        }
        #endregion

        void MyPCShareFolderLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MyPCShareFolderLibrary_Loaded;
            SetBinding(LoadSelectedFolderListProperty, new Binding("CMD_LoadSelectedFolderList"));
        }

        /// <summary>
        /// A selected shared folder becomes the current list: its model is browsed and recorded as
        /// the My PC server's last selected folder.
        /// </summary>
        private void ui_treeViewShareDeviceList_Selected(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TreeViewItemEx && ChangedSelectItemEvent != null)
            {
                ChangedSelectItemEvent(e.OriginalSource as FrameworkElement);
                if (ChangedScrollEvent != null)
                    ChangedScrollEvent();
            }
            if (LoadSelectedFolderList != null)
            {
                LoadSelectedFolderList.Execute(ui_treeViewShareDeviceList.SelectedItem);
            }

            FolderElementViewModel folderVM = ui_treeViewShareDeviceList.SelectedItem as FolderElementViewModel;
            if (folderVM == null)
                return;

            FolderElementModel folderModel = folderVM.GetModel;
            MyPCDMSElementModel myPC = ContentsMainModel.Instance.MyPCDMSModel;
            if (myPC != null)
            {
                myPC.LastSelectedFolderID = folderModel.FolderID;
            }
            folderModel.UpdateContentsFromDeviceLibrary();
            ContentsMainModel.Instance.SetSelectedDevice(folderModel.DeviceUDN);
            ContentsMainModel.Instance.SetCurrentContents(EContentsListType.InMyPCShareShareFolder, false);
        }

        private void ui_buttonFolderShare_Click(object sender, RoutedEventArgs e)
        {
            OnSharingFolderSetting();
        }

        /// <summary>
        /// Asks for a folder and adds it to the folders the media server shares.
        /// </summary>
        public void OnSharingFolderSetting()
        {
            MyPCShareFolderLibraryViewModel libraryVM = DataContext as MyPCShareFolderLibraryViewModel;
            if (libraryVM == null)
                return;

            string folderPath = UI.ViewUtil.Helper.OpenFolderDialog(Res.ASH_Common_ShareFolderSetting);
            if (!string.IsNullOrEmpty(folderPath))
            {
                libraryVM.AddSharedFolder(folderPath);
            }
        }

        public void SetShareFolderButton(bool isEnabled)
        {
            if (IsEnabledButtonFolderShare != isEnabled)
            {
                IsEnabledButtonFolderShare = isEnabled;
            }
        }

        #region Delegate
        internal delegate void ChangedScrollDele();
        internal delegate void ChangedSelectItemDele(FrameworkElement item);
        #endregion
    }
}
