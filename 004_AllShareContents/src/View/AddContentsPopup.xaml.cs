/*
 * Code-behind for a popup in which the user picks contents from library views and a media list,
 * then confirms or cancels. On Loaded it binds two command properties to same-named DataContext
 * properties, turns off contents-manager mode on the embedded views, hooks the media list's add
 * event and the libraries' scroll events, and caches the list scroll viewers. Unloaded clears the
 * library's last selection and detaches the scroll handlers. The OK button, the Cancel button and
 * the media list's add event all end in SetConfirm or SetCancel, which run the bound command and
 * then close the popup through PopupHelper.
 */
using AllShareContents.ViewModel;
using AllShareCore.Models;
using UI.ViewUtil;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using UI.Controls;

namespace AllShareContents.View
{
    /// <summary>
    /// AddContentsPopup.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddContentsPopup : UserControl
    {

        /// <summary>
        /// Scroll viewer inside the media list view, found in Loaded, and scrolled to the top when
        /// any of the four non-transfer libraries raises its scroll change.
        /// </summary>
        EventScrollViewer scrollViewerListView = null;
        /// <summary>
        /// Scroll viewer inside the transfer list view; it can still be null after Loaded, so the
        /// transfer handler looks it up again when needed.
        /// </summary>
        EventScrollViewer scrollViewerTransfer = null;


        #region Dependency Property

        /// <summary>
        /// Registered under the ViewModel command's name. The property has no setter and gets its
        /// value only from the binding made in Loaded, so it holds no command until the popup has
        /// loaded.
        /// </summary>
        public static readonly DependencyProperty AddContentsPopupConfirmProperty =
        DependencyProperty.Register("CMD_AddContentsPopupConfirm", typeof(ICommand), typeof(AddContentsPopup));

        /// <summary>
        /// Same pattern as the confirm property, fed by the CMD_AddContentsPopupCancel binding in
        /// Loaded.
        /// </summary>
        public static readonly DependencyProperty AddContentsPopupCancelProperty =
       DependencyProperty.Register("CMD_AddContentsPopupCancel", typeof(ICommand), typeof(AddContentsPopup));


        public ICommand AddContentsPopupConfirm
        {
            get
            {
                return (ICommand)GetValue(AddContentsPopupConfirmProperty);
            }
        }

        public ICommand AddContentsPopupCancel
        {
            get
            {
                return (ICommand)GetValue(AddContentsPopupCancelProperty);
            }
        }

        #endregion Dependency Property

        #region Constructor
        public AddContentsPopup()
        {
            InitializeComponent();
            // Loaded and Unloaded each detach themselves the first time they run, so the setup and
            // teardown below happen once per instance.
            this.Loaded += new RoutedEventHandler(AddContentsPopup_Loaded);
            this.Unloaded += new RoutedEventHandler(AddContentsPopup_Unloaded);
        }

        #endregion Constructor

        #region Events

        private void AddContentsPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            this.Loaded -= new RoutedEventHandler(AddContentsPopup_Loaded);

            // Both paths resolve against the inherited DataContext; these bindings are what give
            // SetConfirm and SetCancel a command to execute.
            this.SetBinding(AddContentsPopupConfirmProperty, new Binding("CMD_AddContentsPopupConfirm"));
            this.SetBinding(AddContentsPopupCancelProperty, new Binding("CMD_AddContentsPopupCancel"));

            // An add request from the media list confirms the popup directly, without the reorder
            // step that the OK button performs.
            ui_ucContentsList.ui_ucMediaList.AddContentsEvent += new MediaList.AddContentsDele(ui_ucMediaList_AddContentsEvent);
            ui_ucContentsList.ui_ucMediaList.ResetListView(EContentsListType.MainVideo, EPlayListType.DeviceLibrary);

            // Each embedded view is switched out of contents-manager mode while it is hosted in
            // this popup.
            ui_ucContentsList.IsContentsManager = false;
            ui_ucContentsList.ui_ucMediaList.IsContentsManager = false;
            ui_ucLibary.IsContentsManager = false;
            ui_ucLibary.uc_deviceLibrary.IsContentsManager = false;
            ui_ucLibary.uc_myPCShareFolderLibrary.IsContentsManager = false;
            ui_ucTopTool.IsContentsManager = false;

            // Four libraries share one handler that resets the media list scroll; the transfer
            // library gets its own handler because it scrolls the transfer list instead.
            ui_ucLibary.uc_mainLibrary.ChangedScrollEvent += new AllShareContents.View.MainLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_ucLibary.uc_myPCShareFolderLibrary.ChangedScrollEvent += new AllShareContents.View.MyPCShareFolderLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_ucLibary.uc_deviceLibrary.ChangedScrollEvent += new AllShareContents.View.DeviceLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_ucLibary.uc_playListLibrary.ChangedScrollEvent += new AllShareContents.View.PlayListLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_ucLibary.uc_transferLibrary.ChangedScrollEvent += new AllShareContents.View.TransferLibrary.ChangedScrollDele(uc_transferLibrary_ChangedScrollEvent);

            // The scroll viewers are looked up after load because the templates are applied by
            // then. If the lookup fails, the media scroll handler throws a NullReferenceException
            // on null.
            scrollViewerListView = Helper.FindChild(ui_ucContentsList.ui_ucMediaList.ui_lvContentsList, typeof(EventScrollViewer)) as EventScrollViewer;
            scrollViewerTransfer = Helper.FindChild(ui_ucContentsList.ui_ucTransferList.ui_lvContentsList, typeof(EventScrollViewer)) as EventScrollViewer;

            ui_panelContentMainView.Focus();
        }

        private void AddContentsPopup_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= new RoutedEventHandler(AddContentsPopup_Unloaded);
            // Unchecks or deselects the library item chosen last, so it is not left marked after
            // the popup unloads; an item of any other type is left as it is.
            if (ui_ucLibary.LastSelectedItem != null)
            {
                if (ui_ucLibary.LastSelectedItem is RadioButton) ((RadioButton)ui_ucLibary.LastSelectedItem).IsChecked = false;
                else if (ui_ucLibary.LastSelectedItem is ListBoxItem) ((ListBoxItem)ui_ucLibary.LastSelectedItem).IsSelected = false;
                else if (ui_ucLibary.LastSelectedItem is TreeViewItem) ((TreeViewItem)ui_ucLibary.LastSelectedItem).IsSelected = false;
            }
            // Mirrors the subscriptions made in Loaded, one for one.
            ui_ucLibary.uc_mainLibrary.ChangedScrollEvent -= new AllShareContents.View.MainLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_ucLibary.uc_myPCShareFolderLibrary.ChangedScrollEvent -= new AllShareContents.View.MyPCShareFolderLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_ucLibary.uc_deviceLibrary.ChangedScrollEvent -= new AllShareContents.View.DeviceLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_ucLibary.uc_playListLibrary.ChangedScrollEvent -= new AllShareContents.View.PlayListLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_ucLibary.uc_transferLibrary.ChangedScrollEvent -= new AllShareContents.View.TransferLibrary.ChangedScrollDele(uc_transferLibrary_ChangedScrollEvent);
        }

        void ui_ucMediaList_AddContentsEvent()
        {
            SetConfirm();
        }

        #region ChangeContents Event

        private void OnChangedScrollEvent()
        {
            // A library switch returns the media list to the top and hides the empty-area panel.
            scrollViewerListView.ScrollToTop();
            ui_ucContentsList.ui_panelEmptyArea.Visibility = Visibility.Collapsed;
        }
        void uc_transferLibrary_ChangedScrollEvent()
        {
            // Retries the lookup in case the transfer list template was not yet applied at Loaded;
            // if it is still missing, only the empty-area panel is updated.
            if (scrollViewerTransfer == null)
                scrollViewerTransfer = Helper.FindChild(ui_ucContentsList.ui_ucTransferList.ui_lvContentsList, typeof(EventScrollViewer)) as EventScrollViewer;
            if (scrollViewerTransfer != null)
                scrollViewerTransfer.ScrollToTop();
            ui_ucContentsList.ui_panelEmptyArea.Visibility = Visibility.Collapsed;
        }

        #endregion ChangeContents Event

        #region ChangeMode Event

        /// <summary>
        /// Mode changes are mirrored both ways: a toolbar change switches the contents list, and a
        /// contents list change flips the toolbar.
        /// </summary>
        private void ui_ucTopToolArea_OnModeChanged(object sender, EventArgs e)
        {
            ui_ucContentsList.ChangeMode();
        }

        private void ui_ucContentsList_OnModeChanged(object sender, EventArgs e)
        {
            // Passes the opposite of the current text mode, so each change raised by the list
            // toggles the toolbar once.
            ui_ucTopTool.ChangeMode(!ui_ucTopTool.IsCurrentModeText);
        }

        #endregion ChangeMode Event

        /// <summary>
        /// OK 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Applies the reordered selection before the confirm command reads the selected items.
            ui_ucContentsList.ui_ucMediaList.SetReorderSelectedItems();
            SetConfirm();
        }

        /// <summary>
        /// Cancel 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            SetCancel();
        }

        #region Confirm / Cancel

        /// <summary>
        /// 확인
        /// </summary>
        private void SetConfirm()
        {
            // The command runs first, with a null parameter, and only then does the popup close
            // with OK.
            AddContentsPopupConfirm.Execute(null);
            PopupHelper.Close(this, MessageBoxResult.OK);
        }

        /// <summary>
        /// 취소 or ESC
        /// </summary>
        private void SetCancel()
        {
            // Runs the cancel command before closing with Cancel.
            AddContentsPopupCancel.Execute(null);
            PopupHelper.Close(this, MessageBoxResult.Cancel);
        }

        #endregion Confirm / Cancel

        #region 키보드 이벤트

        /// <summary>
        /// 전체선택은 Transfer / Backup List에서는 하지 않는다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The list type is read from the shared ContentsMainViewModel instance, not from this
            // popup's DataContext; for Transfer and Backup lists the select-all command does
            // nothing.
            if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.Transfer
                && ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.Backup
                )
                ui_ucContentsList.ui_ucMediaList.SelectAll(true);
        }

        #endregion 키보드 이벤트

        #endregion Events
    }
}
