/*
 * Hosts the contents screen and links its library panels to the contents list. When it loads, it
 * subscribes to each library panel's scroll-change event and finds the EventScrollViewer inside
 * the media and transfer list views. The scroll handlers share these cached viewers: they scroll
 * the matching list back to the top and hide the empty-area panel. It also passes mode changes
 * between the top tool area and the contents list, and offers helpers to get the playlist library
 * control and to switch to the transfer list.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using AllShareContents.View;
using AllShareContents.ViewModel;
using UI.Controls;
using System.Windows.Media.Animation;
using UI.ViewUtil;

namespace AllShareContents.View
{
	/// <summary>
	/// ContentsMainView.xaml에 대한 상호 작용 논리
	/// </summary>
    public partial class ContentsMainView : UserControl
    {
        /// <summary>
        /// Defaults to Collapsed, so the guide stays hidden until a binding or caller sets another
        /// Visibility.
        /// </summary>
        public static readonly DependencyProperty IsUsedGuideProperty =  
            DependencyProperty.Register("IsUsedGuide", typeof(Visibility), typeof(ContentsMainView), new PropertyMetadata(Visibility.Collapsed));

        public Visibility IsUsedGuide
        {
            get
            {
                return (Visibility)GetValue(IsUsedGuideProperty);
            }
            set
            {
                SetValue(IsUsedGuideProperty, value);
            }
        }
        
        /// <summary>
        /// Filled in during Loaded and reused by the scroll handlers, so the visual tree is not
        /// searched on every event.
        /// </summary>
        private UI.Controls.EventScrollViewer scrollViewerListView;
        private UI.Controls.EventScrollViewer scrollViewerTransfer;

        public ContentsMainView()
        {
            InitializeComponent();

            // The work waits for Loaded because the scroll viewers live inside the list views'
            // templates, which are not in the visual tree while the constructor runs.
            this.Loaded += new RoutedEventHandler(ContentsMainView_Loaded);
            
        }
        #region GetView
        /// <summary>
        /// Returns the playlist library control, or null when it is not set; the null check gives
        /// the same result as returning the field directly.
        /// </summary>
        public PlayListLibrary GetPlayListLibrarayView()
        {
            if (ui_Libary.uc_playListLibrary != null)
                return ui_Libary.uc_playListLibrary;
            return null;
        }
        #endregion
        #region Public Method
        public void SelectTransferList()
        {
            // Setting IsChecked in code does not run a button's Command, so the command is
            // executed explicitly afterwards.
            this.ui_Libary.uc_transferLibrary.ui_buttonTransferList.IsChecked = true;
            this.ui_Libary.uc_transferLibrary.ui_buttonTransferList.Command.Execute(null);
            // ScrollableHeight is the largest vertical offset, so this scrolls the library panel
            // to its end.
            this.ui_Libary.ui_scrollViewerLibrary.ScrollToVerticalOffset(ui_Libary.ui_scrollViewerLibrary.ScrollableHeight);
        }
        #endregion

        private void ContentsMainView_Loaded(object sender, RoutedEventArgs e)
		{
            // All four libraries share one handler that resets the media list; the transfer
            // library gets its own handler, which targets the transfer list's viewer.
            ui_Libary.uc_mainLibrary.ChangedScrollEvent += new MainLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_Libary.uc_myPCShareFolderLibrary.ChangedScrollEvent += new MyPCShareFolderLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_Libary.uc_deviceLibrary.ChangedScrollEvent += new DeviceLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_Libary.uc_playListLibrary.ChangedScrollEvent += new PlayListLibrary.ChangedScrollDele(OnChangedScrollEvent);
            ui_Libary.uc_transferLibrary.ChangedScrollEvent += new TransferLibrary.ChangedScrollDele(uc_transferLibrary_ChangedScrollEvent);

            // FindChild can return null, or the cast can fail, if no EventScrollViewer is found.
            // The media scroll handler below then throws when it calls ScrollToTop.
            scrollViewerListView = UI.ViewUtil.Helper.FindChild(ui_ucContentsList.ui_ucMediaList.ui_lvContentsList, typeof(UI.Controls.EventScrollViewer)) as UI.Controls.EventScrollViewer;
            // This can still be null at this point; the transfer handler retries the lookup when
            // it runs.
            scrollViewerTransfer = UI.ViewUtil.Helper.FindChild(ui_ucContentsList.ui_ucTransferList.ui_lvContentsList, typeof(UI.Controls.EventScrollViewer)) as UI.Controls.EventScrollViewer;
		}

        private void OnChangedScrollEvent()
        {
            this.scrollViewerListView.ScrollToTop();

            this.ui_ucContentsList.ui_panelEmptyArea.Visibility = Visibility.Collapsed;
        }

        void uc_transferLibrary_ChangedScrollEvent()
        {
            // Searches again lazily, so the handler still works if the viewer was not found during
            // Loaded.
            if (this.scrollViewerTransfer == null)
                this.scrollViewerTransfer = UI.ViewUtil.Helper.FindChild(ui_ucContentsList.ui_ucTransferList.ui_lvContentsList, typeof(UI.Controls.EventScrollViewer)) as UI.Controls.EventScrollViewer;
            if (this.scrollViewerTransfer != null)
                this.scrollViewerTransfer.ScrollToTop();
            
            // Runs whether or not a viewer was found.
            this.ui_ucContentsList.ui_panelEmptyArea.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Each command run from the bottom tool reorders the media list's selected items.
        /// </summary>
        private void ui_ucBottomTool_OnCommandExecuted(object sender, EventArgs e)
        {
            ui_ucContentsList.ui_ucMediaList.SetReorderSelectedItems();
        }

        private void ui_ucTopToolArea_OnModeChanged(object sender, EventArgs e)
        {
            // Passes a mode switch from the top tool area on to the contents list.
            this.ui_ucContentsList.ChangeMode();
        }

        private void ui_ucContentsList_OnModeChanged(object sender, EventArgs e)
        {
            // Sets the top tool to the opposite of its current text mode so that both controls
            // stay on the same mode.
            this.ui_ucTopTool.ChangeMode(!this.ui_ucTopTool.IsCurrentModeText);
        }

        private void ContentsUseGuide_AddFolderButtonClick(object sender, EventArgs e)
        {
            // The guide's add-folder button opens the sharing-folder settings of the PC
            // share-folder library.
            this.ui_Libary.uc_myPCShareFolderLibrary.OnSharingFolderSetting();
        }
    }
}
