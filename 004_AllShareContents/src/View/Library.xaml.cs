/*
 * Hosts five sub-library controls (main, transfer, device, play list and shared PC folders) and
 * keeps one highlighted item across all of them. Each sub-library's ChangedSelectItemEvent goes to
 * one handler, which updates static selection flags on MyPCShareFolderLibrary and DeviceLibrary,
 * clears the previous item and remembers the new one in LastSelectedItem. When the control is
 * hidden the remembered item is deselected, and when it is shown again the item is reselected. The
 * visibilityChanged flag is set during that restore so the selection events it causes do not
 * replace LastSelectedItem. Subscriptions are attached on Loaded and detached on Unloaded.
 */
using System.Windows;

using Common.Util;
using Common.Resources;

using AllShareCore.Models;
using AllShareCore.Models.Event;

using UI.ViewUtil;

using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareContents.ViewModel.Library;
using System.Windows.Controls;


namespace AllShareContents.View
{
    public partial class Library : UserControl
    {
        #region @field
        /// <summary>
        /// The one item, from any sub-library, that is currently highlighted; it may be a
        /// TreeViewItem, RadioButton, ListBoxItem or another FrameworkElement.
        /// </summary>
        public FrameworkElement LastSelectedItem;

        /// <summary>
        /// Defaults to true, so the guide in the parent ContentsMainView is collapsed on each
        /// selection unless a host sets this to false.
        /// </summary>
        public static readonly DependencyProperty IsContentsManagerProperty =
            DependencyProperty.Register("IsContentsManager", typeof(bool), typeof(Library), new PropertyMetadata(true));
        /// <summary>
        /// True only while Library_IsVisibleChanged runs; ChangedSelectItemFocus checks it so a
        /// reselection made while restoring does not count as a new user choice.
        /// </summary>
        bool visibilityChanged;
        #endregion

        #region constructor

        public Library()
        {
            this.InitializeComponent();
            // Loaded and Unloaded can each fire more than once, so subscribing here instead of in
            // the constructor keeps exactly one subscription while the control is in the tree.
            this.Loaded += new RoutedEventHandler(Library_Loaded);
            this.Unloaded += new RoutedEventHandler(Library_Unloaded);
        }
        #endregion

        #region property
        public bool IsContentsManager
        {
            get { return (bool)GetValue(IsContentsManagerProperty); }
            set { SetValue(IsContentsManagerProperty, value); }
        }
        #endregion

        #region event handler

        /// <summary>
        /// Subscriptions are made on each load; Unloaded removes them again.
        /// </summary>
        void Library_Loaded(object sender, RoutedEventArgs e)
        {
            uc_mainLibrary.ChangedSelectItemEvent += new MainLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);
            uc_transferLibrary.ChangedSelectItemEvent += new TransferLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);
            uc_deviceLibrary.ChangedSelectItemEvent += new DeviceLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);
            uc_playListLibrary.ChangedSelectItemEvent += new PlayListLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);
            uc_myPCShareFolderLibrary.ChangedSelectItemEvent += new MyPCShareFolderLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);

            // Visibility tracking is attached only while loaded, together with the selection
            // handlers it depends on.
            this.IsVisibleChanged += Library_IsVisibleChanged;
        }

        void Library_Unloaded(object sender, RoutedEventArgs e)
        {
            uc_mainLibrary.ChangedSelectItemEvent -= new MainLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);
            uc_transferLibrary.ChangedSelectItemEvent -= new TransferLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);
            uc_deviceLibrary.ChangedSelectItemEvent -= new DeviceLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);
            uc_playListLibrary.ChangedSelectItemEvent -= new PlayListLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);
            uc_myPCShareFolderLibrary.ChangedSelectItemEvent -= new MyPCShareFolderLibrary.ChangedSelectItemDele(library_ChangedSelectItemEvent);

            // Each removal builds a new delegate for the same method and target, which delegate
            // equality treats as the one added in Library_Loaded.
            this.IsVisibleChanged -= Library_IsVisibleChanged;
        }

        void Library_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            visibilityChanged = true;
            // On show, the remembered item is reselected with the setter its type uses; a
            // RadioButton also re-runs its command so the matching list is loaded again.
            if ((bool)e.NewValue == true)
            {
                if (LastSelectedItem != null)
                {
                    if (LastSelectedItem is TreeViewItem)
                    {
                        (LastSelectedItem as TreeViewItem).IsSelected = true;
                    }
                    else if (LastSelectedItem is RadioButton)
                    {
                        (LastSelectedItem as RadioButton).IsChecked = true;
                        // Checking a RadioButton from code does not invoke its Command, so the
                        // command is run here by hand.
                        if ((LastSelectedItem as RadioButton).Command != null)
                        {
                            (LastSelectedItem as RadioButton).Command.Execute(null);
                        }
                    }
                    else if (LastSelectedItem is ListBoxItem)
                    {
                        (LastSelectedItem as ListBoxItem).IsSelected = true;
                    }
                    else
                    {
                        // Any other kind of remembered element falls back to the main library's
                        // video button, both checking it and running its command.
                        uc_mainLibrary.ui_radioButtonVideo.IsChecked = true;
                        if (uc_mainLibrary.ui_radioButtonVideo.Command != null)
                        {
                            uc_mainLibrary.ui_radioButtonVideo.Command.Execute(null);
                        }
                    }
                }
            }
            else
            {
                // On hide, the remembered item is only deselected; LastSelectedItem is kept so it
                // can be restored on the next show.
                if (LastSelectedItem != null)
                {
                    if (LastSelectedItem is TreeViewItem)
                    {
                        (LastSelectedItem as TreeViewItem).IsSelected = false;
                    }
                    else if (LastSelectedItem is RadioButton)
                    {
                        (LastSelectedItem as RadioButton).IsChecked = false;
                    }
                    else if (LastSelectedItem is ListBoxItem)
                    {
                        (LastSelectedItem as ListBoxItem).IsSelected = false;
                    }
                }
            }

            // Cleared after both branches, so later selection events are again treated as user
            // choices.
            visibilityChanged = false;
        }

        void library_ChangedSelectItemEvent(FrameworkElement item)
        {
            // Any selection in any sub-library resets this static flag on MyPCShareFolderLibrary.
            MyPCShareFolderLibrary._isLoadedFlag = false;

            // A shared-folder item and a device item are mutually exclusive; for any other
            // DataContext both static flags keep their previous values.
            if (item.DataContext is FolderElementViewModel)
            {
                MyPCShareFolderLibrary._isSelected = true;
                DeviceLibrary._isSelected = false;
            }
            else if(item.DataContext is DeviceElementViewModel)
            {
                MyPCShareFolderLibrary._isSelected = false;
                DeviceLibrary._isSelected = true;
            }

            ChangedSelectItemFocus(item);
        }

        private void ChangedSelectItemFocus(FrameworkElement selectedItem)
        {
            // Outside a visibility restore, the previously highlighted item is deselected first so
            // only one item stays selected across the five sub-libraries.
            if (visibilityChanged == false)
            {
                if (LastSelectedItem != null)
                {
                    if (LastSelectedItem is RadioButton)
                    {
                        (LastSelectedItem as RadioButton).IsChecked = false;
                    }
                    else if (LastSelectedItem is ListBoxItem)
                    {
                        (LastSelectedItem as ListBoxItem).IsSelected = false;
                    }
                    else if (LastSelectedItem is TreeViewItem)
                    {
                        (LastSelectedItem as TreeViewItem).IsSelected = false;
                    }
                }
                // Stored even when no earlier item exists, so the first selection becomes the one
                // that is restored after a hide.
                LastSelectedItem = selectedItem;
            }

            // The ancestor search walks up from this control; if no ContentsMainView is found,
            // nothing is changed.
            if (IsContentsManager)
            {
                ContentsMainView parent = Helper.FindByParentType(this as DependencyObject, typeof(ContentsMainView)) as ContentsMainView;
                if (parent != null)
                {
                    parent.IsUsedGuide = Visibility.Collapsed;
                }
            }
        }
        #endregion
    }
}
