/*
 * Lets the user manage a list of shared folders without changing the list itself. It picks a
 * folder through a dialog, refuses unsupported drive types with a notice, and otherwise raises
 * AddFolderEvent. A delete button inside a list item raises DeleteFolderEvent for that item's
 * path. Both events pass the path as the sender and carry the public dataContext field in
 * EventArgsEx. Hovering over an item shows its button for opening the folder in Windows Explorer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Input;
using UI.ViewUtil;
using UI.Dialogs;
using Common.Resources;
using System.IO;

namespace UI.Controls
{
    public partial class ControlFolderSharing : UserControl
    {
        public delegate void SelectFolderDelegate(object sender, EventArgsEx e);
        public event SelectFolderDelegate AddFolderEvent;
        public event SelectFolderDelegate DeleteFolderEvent;

        /// <summary>
        /// Caller-supplied value copied into every raised event's args so handlers can tell which
        /// owner the request is for. It is separate from the WPF DataContext property.
        /// </summary>
        public object dataContext = null;

        public ControlFolderSharing()
        {
            InitializeComponent();
            DataContextChanged += ControlFolderSharing_DataContextChanged;
            Loaded += ControlFolderSharing_Loaded;
            ui_buttonFolderAdd.Click += ui_buttonFolderAdd_Click;
        }

        void ControlFolderSharing_Loaded(object sender, RoutedEventArgs e)
        {
        }

        void ControlFolderSharing_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void ui_buttonFolderAdd_Click(object sender, RoutedEventArgs e)
        {
            // An empty result leaves the method without a notice or an event.
            string selectedPath = ViewUtil.Helper.OpenFolderDialog(Res.ASH_Popup_SelectShareFolder);
            if(selectedPath != "")
            {
                // A path starting with two backslashes gets no DriveInfo, so the null skips the
                // drive-type check and is always accepted.
                DriveInfo info = selectedPath.StartsWith(@"\\") ? null : new DriveInfo(selectedPath);
                // Only fixed, removable and network drives, a UNC path among them, are accepted. Any
                // other type, such as CD-ROM or RAM disk, shows the notice and raises no event.
                if(info != null && info.DriveType != DriveType.Fixed &&
                    info.DriveType != DriveType.Removable &&
                    info.DriveType != DriveType.Network )
                {
                    ModalWindowFrame popupWindowNotice = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_POPUP_NotiCannotSelectAsSharedFolder, POPUPOPTION.OK, new Dialogs.DefaultPopupContent());
                    popupWindowNotice.ShowDialog();
                    return;
                }
                if (AddFolderEvent != null)
                {
                    EventArgsEx eOut = new EventArgsEx();
                    eOut.dataContext = dataContext;
                    // The selected path itself is passed as the sender, so subscribers read the
                    // folder from sender rather than from the args.
                    AddFolderEvent(selectedPath, eOut);
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Walks up from the clicked button to its ListBoxItem, whose Content is taken as the
            // folder path. If no item is found, or nobody subscribes, nothing is raised.
            ListBoxItem listItem = ViewUtil.Helper.FindParent(sender as FrameworkElement, typeof(ListBoxItem)) as ListBoxItem;
            if (listItem != null && DeleteFolderEvent != null)
            {
                EventArgsEx eOut = new EventArgsEx();
                eOut.dataContext = dataContext;
                // The cast assumes item content is a string; other content would throw here.
                DeleteFolderEvent((string)listItem.Content, eOut);
            }
        }

        /// <summary>
        /// Hover handler for a Border inside a list item. It finds the owning item, then that
        /// item's child named ui_buttonWindowsView, and makes it visible; OnMouseLeave collapses it
        /// again.
        /// </summary>
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            Border senderBorder = sender as Border;
            if (senderBorder != null)
            {
                ListBoxItem listBoxItem = ViewUtil.Helper.FindByParentType(senderBorder, typeof(ListBoxItem)) as ListBoxItem;
                if (listBoxItem != null)
                {
                    Button ui_buttonWindowsView = (ViewUtil.Helper.FindChild(listBoxItem, "ui_buttonWindowsView") as Button);
                    if (ui_buttonWindowsView != null)
                    {
                        ui_buttonWindowsView.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            Border senderBorder = sender as Border;
            if (senderBorder != null)
            {
                ListBoxItem listBoxItem = ViewUtil.Helper.FindByParentType(senderBorder, typeof(ListBoxItem)) as ListBoxItem;
                if (listBoxItem != null)
                {
                    Button ui_buttonWindowsView = (ViewUtil.Helper.FindChild(listBoxItem, "ui_buttonWindowsView") as Button);
                    if (ui_buttonWindowsView != null)
                    {
                        ui_buttonWindowsView.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void ui_buttonWindowsView_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "explorer.exe";
            // Fallback argument used when no item path can be resolved from the clicked button.
            startInfo.Arguments = "c:\\";
            Button senderButton = sender as Button;
            if (senderButton != null)
            {
                ListBoxItem listBoxItem = ViewUtil.Helper.FindByParentType(senderButton, typeof(ListBoxItem)) as ListBoxItem;
                if (listBoxItem != null)
                {
                    if(listBoxItem.Content != null)
                    {
                        string path = (listBoxItem.Content) as string;
                        if(path != null)
                        {
                            // The item's path replaces the fallback, with a trailing backslash
                            // appended.
                            startInfo.Arguments = "\"" + path + "\\";
                        }
                    }
                }
            }
            // Explorer is started even when the lookup above failed, in which case it opens the
            // fallback location.
            Process.Start(startInfo);
        }
    }
}
