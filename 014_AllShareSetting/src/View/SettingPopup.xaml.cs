/*
 * Hosts the settings popup, a tab control whose pages edit temporary setting objects held by a
 * SettingMainViewModel. Each page's view model is created only when its tab is first shown or
 * loaded. At that moment the temporary object for that page is assigned into
 * PlayerMainModel.Instance.SettingInfo. A column of radio buttons acts as the tab header and also
 * adjusts the neighbouring buttons' shadows. Confirm copies changed temporary settings into
 * SettingInfo, restarts the scan and may reload the current library list. LoadingShareSetting
 * locks the popup while share settings load, then re-initialises the created page models.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Resources;
using AllShareCore.Models;
using AllShareCore.Commands;
using AllShareSetting.SettingViewModels;
using System.Diagnostics;
using System.Threading;
using UI.Controls;
using System.Runtime.InteropServices;
using System.Windows.Data;

namespace AllShareSetting.View
{
    public partial class SettingPopup : UserControl
    {
        /// <summary>
        /// Owns the temporary General, Share and Remote settings that every tab page edits and that
        /// Confirm reads.
        /// </summary>
        public SettingMainViewModel mainViewModel = new SettingMainViewModel();
        public bool goToRemoteTab = false;
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool SetWindowText(IntPtr hWnd, string strNewWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr FindWindow(string className, string windowName);
        public delegate void ChangeTitleDelegate();

        public SettingPopup(bool goToRemoteTab)
        {
            InitializeComponent();
            ui_tabControlSetting.SelectionChanged += ui_tabControlSetting_SelectionChanged;
            // Setting IsChecked in code does not raise Click, so this only marks the header
            // button. It does not run ui_panelTabHeaderGroup_Click.
            ui_radioButtonSettingTabSelector5.IsChecked = true;
            this.Loaded += SettingPopup_Loaded;
            ui_buttonConfirm.Click += new RoutedEventHandler(ui_buttonConfirm_Click);
            ui_buttonNo.Click += new RoutedEventHandler(ui_buttonCancel_Click);
            // The shared refresh command bindings are added so that those commands raised inside
            // this popup are handled here.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_RefreshDMRList);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_RefreshDMSList);
        }

        public SettingPopup()
        {
            InitializeComponent();
            ui_tabControlSetting.SelectionChanged += ui_tabControlSetting_SelectionChanged;
            ui_radioButtonSettingTabSelector2.IsChecked = true;
            this.Loaded += SettingPopup_Loaded;
            // Only this constructor hooks Unloaded, so only popups built this way dispose their
            // page view models on unload.
            this.Unloaded += SettingPopup_Unloaded;
            ui_buttonConfirm.Click += new RoutedEventHandler(ui_buttonConfirm_Click);
            ui_buttonNo.Click += new RoutedEventHandler(ui_buttonCancel_Click);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_RefreshDMRList);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_RefreshDMSList);
        }

        /// <summary>
        /// Runs once and makes sure tab 0 has its view model even if it was never selected. The
        /// null check keeps an existing model from being replaced.
        /// </summary>
        private void SettingPopup_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= SettingPopup_Loaded;
            var tabItem = ui_tabControlSetting.Items[0] as TabItem;
            if (tabItem != null && tabItem.DataContext == null)
            {
                // Like the tab handler, this assigns the temporary General object into SettingInfo
                // before wrapping it in a view model.
                PlayerMainModel.Instance.SettingInfo.General = mainViewModel.SettingGeneralTemp;
                var vm = new SettingGeneralViewModel(mainViewModel.SettingGeneralTemp);
                tabItem.DataContext = vm;
            }
            ui_buttonConfirm.Focus();
        }

        /// <summary>
        /// Disposes each page view model that exists and has the expected type. A tab never visited
        /// has a null DataContext and is skipped.
        /// </summary>
        private void SettingPopup_Unloaded(object sender, RoutedEventArgs e)
        {
            var tabItem = ui_tabControlSetting.Items[0] as TabItem;
            if (tabItem != null)
            {
                var vm = tabItem.DataContext as SettingGeneralViewModel;
                if (vm != null)
                {
                    vm.Dispose();
                }
            }
            tabItem = ui_tabControlSetting.Items[1] as TabItem;
            if (tabItem != null)
            {
                var vm = tabItem.DataContext as SettingMyPCShareViewModel;
                if (vm != null)
                {
                    vm.Dispose();
                }
            }
            tabItem = ui_tabControlSetting.Items[2] as TabItem;
            if (tabItem != null)
            {
                var vm = tabItem.DataContext as SettingPermissionViewModel;
                if (vm != null)
                {
                    vm.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds page view models lazily by tab index: 0 General, 1 Share, 2 Remote, 3 Server and
        /// 4 Player. Because each branch first checks for a null DataContext, repeated calls create
        /// nothing new. That includes SelectionChanged bubbling up from selectors inside the pages.
        /// </summary>
        private void ui_tabControlSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ui_tabControlSetting.SelectedIndex)
            {
                case 0:
                    var item0 = ui_tabControlSetting.Items[0] as TabItem;
                    if (item0 != null
                        && item0.DataContext == null)
                    {
                        // On the first visit the change flag is cleared, so only edits made from
                        // now on count as changes when Confirm is pressed.
                        mainViewModel.SettingGeneralTemp.IsChanged = false;
                        // SettingInfo now refers to the temporary object that the page edits.
                        PlayerMainModel.Instance.SettingInfo.General = mainViewModel.SettingGeneralTemp;
                        var vm = new SettingGeneralViewModel(mainViewModel.SettingGeneralTemp);
                        item0.DataContext = vm;
                        Binding isChanged = new Binding("IsChanged");
                        isChanged.Source = mainViewModel.SettingGeneralTemp;                      
                    }
                    else
                    {
                        var item0ctx = (ui_tabControlSetting.Items[0] as TabItem).DataContext;
                        Binding isChanged = new Binding("IsChanged");
                        isChanged.Source = mainViewModel.SettingGeneralTemp;
                    }
                    break;
                case 1:
                    var item1 = ui_tabControlSetting.Items[1] as TabItem;
                    if (item1 != null
                        && item1.DataContext == null)
                    {
                        mainViewModel.SettingShareTemp.IsChanged = false;
                        // The Share page works on SettingShareTemp, which pages 3 and 4 also use.
                        // All three therefore edit one temporary object.
                        PlayerMainModel.Instance.SettingInfo.Share = mainViewModel.SettingShareTemp;
                        var vm = new SettingFolderViewModel(mainViewModel.SettingShareTemp);
                        item1.DataContext = vm;
                        Binding isChanged = new Binding("IsChanged");
                        isChanged.Source = mainViewModel.SettingShareTemp;                        
                    }
                    else
                    {
                        var item0ctx = (ui_tabControlSetting.Items[1] as TabItem).DataContext;
                        Binding isChanged = new Binding("IsChanged");
                        isChanged.Source = mainViewModel.SettingShareTemp;
                    }
                    break;
                case 2:
                    var item2 = ui_tabControlSetting.Items[2] as TabItem;
                    if (item2 != null
                        && item2.DataContext == null)
                    {
                        mainViewModel.SettingRemoteTemp.IsChanged = false;
                        // The Remote page follows the same first-visit steps as tabs 0 and 1,
                        // using SettingRemoteTemp.
                        PlayerMainModel.Instance.SettingInfo.Remote = mainViewModel.SettingRemoteTemp;
                        var vm = new SettingPermissionViewModel(mainViewModel.SettingRemoteTemp);
                        item2.DataContext = vm;
                        Binding isChanged = new Binding("IsChanged");
                        isChanged.Source = mainViewModel.SettingRemoteTemp;                        
                    }
                    else
                    {
                        var item0ctx = (ui_tabControlSetting.Items[2] as TabItem).DataContext;
                        Binding isChanged = new Binding("IsChanged");
                        isChanged.Source = mainViewModel.SettingRemoteTemp;
                    }
                    break;
                case 3:
                    var item3 = ui_tabControlSetting.Items[3] as TabItem;
                    
                    // The Server and Player pages do not reset IsChanged or touch SettingInfo;
                    // they only get a view model over SettingShareTemp.
                    if (item3 != null && item3.DataContext == null)
                    {
                        item3.DataContext = new SettingServerViewModel(mainViewModel.SettingShareTemp);
                        Binding isChanged = new Binding("IsChanged");
                        isChanged.Source = mainViewModel.SettingShareTemp;                        
                    }
                    break;
                case 4:
                    var item4 = ui_tabControlSetting.Items[4] as TabItem;
                    if (item4 != null && item4.DataContext == null)
                    {
                        item4.DataContext = new SettingPlayerViewModel(mainViewModel.SettingShareTemp);
                        Binding isChanged = new Binding("IsChanged");
                        isChanged.Source = mainViewModel.SettingShareTemp;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Commits each temporary group whose IsChanged is set and clears the flag, so a later
        /// Confirm does not commit it again.
        /// </summary>
        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (mainViewModel.SettingGeneralTemp.IsChanged)
            {
                PlayerMainModel.Instance.SettingInfo.General = mainViewModel.SettingGeneralTemp;
                mainViewModel.SettingGeneralTemp.IsChanged = false;
            }
            if (mainViewModel.SettingShareTemp.IsChanged)
            {
                PlayerMainModel.Instance.SettingInfo.Share = mainViewModel.SettingShareTemp;
                mainViewModel.SettingShareTemp.IsChanged = false;
            }
            if (mainViewModel.SettingRemoteTemp.IsChanged)
            {
                PlayerMainModel.Instance.SettingInfo.Remote = mainViewModel.SettingRemoteTemp;
                mainViewModel.SettingRemoteTemp.IsChanged = false; ;
            }
            // The scan is restarted on every close path, Cancel included, before the popup is
            // closed.
            PlayerMainModel.Instance.SettingInfo.StartScan();
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
            // This runs after the popup is closed. It reads the flags from the now-committed
            // SettingInfo.Share, so a change to the shared folders or service state can refresh
            // the visible content.
            if (PlayerMainModel.Instance.SettingInfo.Share.IsShareFolderChanged || PlayerMainModel.Instance.SettingInfo.Share.IsServiceStateChanged)
            {
                EContentsListType currentType = ContentsMainModel.Instance.CurrnetListType;
                // A reload happens only in contents mode on a main video, photo or audio list. For
                // example, on MainPhoto it reloads the photo library, while any other list type is
                // left untouched.
                if (ContentsMainModel.Instance.IsContentsMode)
                {
                    if (currentType == EContentsListType.MainVideo
                        || currentType == EContentsListType.MainPhoto
                        || currentType == EContentsListType.MainAudio)
                    {
                        ContentsMainModel.Instance.CMD_LoadMainLiraryContents(currentType);
                    }
                }
            }
        }

        /// <summary>
        /// Closes with Cancel without copying any temporary group into SettingInfo here.
        /// </summary>
        private void ui_buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            PlayerMainModel.Instance.SettingInfo.StartScan();
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.Cancel);
            
        }

        /// <summary>
        /// Runs only when SettingInfo.RefreshNeeded is set. It re-initialises the page view models
        /// that already exist and have the expected type, and skips pages never visited.
        /// </summary>
        private void Refresh()
        {
            if (PlayerMainModel.Instance.SettingInfo.RefreshNeeded)
            {
                     
                var it0 = ui_tabControlSetting.Items[0] as TabItem;
                if (it0 != null)
                {
                    var vm0 = it0.DataContext as SettingGeneralViewModel;
                    if (vm0 != null)
                    {
                        vm0.Initialize();
                    }
                }

                var it1 = ui_tabControlSetting.Items[1] as TabItem;
                if (it1 != null)
                {
                    var vm1 = it1.DataContext as SettingMyPCShareViewModel;
                    if (vm1 != null)
                    {
                        vm1.Initialize();
                    }
                }
                var it2 = ui_tabControlSetting.Items[2] as TabItem;
                if (it2 != null)
                {
                    var vm2 = it2.DataContext as SettingPermissionViewModel;
                    if (vm2 != null)
                    {
                        vm2.Initialize();
                    }
                }
                // Clearing the flag makes a second call do nothing until SettingInfo raises it
                // again.
                PlayerMainModel.Instance.SettingInfo.RefreshNeeded = false;
                
            }
        }

        private static void ChangeFolderBrowserBoxTitle()
        {
            bool titleChanged = false;
           
            // Wait for the caption to exist.
            System.Threading.TimerCallback tcb = delegate(object stateinfo)
            {
                try
                {
                    IntPtr ptr = FindWindow(null, "Browse For Folder");
                    if (ptr != IntPtr.Zero)
                    {
                      
                        titleChanged = true;
                    }
                }
                catch (Exception ex)
                { Debug.WriteLine(ex); }
            };

            System.Threading.Timer t = null;
            try
            {
                t = new System.Threading.Timer(tcb, null, 500, 500); // fires every 500 msec
                while (!titleChanged)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            { Debug.WriteLine(ex); }
            finally
            {
                if (t != null)
                {
                    t.Dispose();
                }
            }
        }

        /// <summary>
        /// Maps each header button to its tab: 2 Share, 5 Remote, 3 Server, 4 Player and 1 General.
        /// The buttons act as if ordered 2, 5, 3, 4, 1. The selected button gets no shadow, its
        /// left neighbour gets Rightward and its right neighbour gets Leftward. For example,
        /// choosing 3 gives 5 Rightward and 4 Leftward, and the rest None.
        /// </summary>
        private void ui_panelTabHeaderGroup_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // A sender that is not a RadioButton leaves the selection unchanged.
            if (rb == null) return;

            if (rb.Name.Equals("ui_radioButtonSettingTabSelector2"))
            {
                ui_radioButtonSettingTabSelector2.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector5.ShadowDirection = ShadowDirectionEnum.Leftward;                
                ui_radioButtonSettingTabSelector3.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector4.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector1.ShadowDirection = ShadowDirectionEnum.None;
                ui_tabItemSettingShare.IsSelected = true;
            }
            else if (rb.Name.Equals("ui_radioButtonSettingTabSelector5"))
            {
                ui_radioButtonSettingTabSelector2.ShadowDirection = ShadowDirectionEnum.Rightward;
                ui_radioButtonSettingTabSelector5.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector3.ShadowDirection = ShadowDirectionEnum.Leftward;
                ui_radioButtonSettingTabSelector4.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector1.ShadowDirection = ShadowDirectionEnum.None;
                ui_tabItemSettingRemote.IsSelected = true;
            }
            else if (rb.Name.Equals("ui_radioButtonSettingTabSelector3"))
            {
                ui_radioButtonSettingTabSelector2.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector5.ShadowDirection = ShadowDirectionEnum.Rightward;
                ui_radioButtonSettingTabSelector3.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector4.ShadowDirection = ShadowDirectionEnum.Leftward;
                ui_radioButtonSettingTabSelector1.ShadowDirection = ShadowDirectionEnum.None;
                ui_tabItemSettingServer.IsSelected = true;
            }
            else if (rb.Name.Equals("ui_radioButtonSettingTabSelector4"))
            {
                ui_radioButtonSettingTabSelector2.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector5.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector3.ShadowDirection = ShadowDirectionEnum.Rightward;
                ui_radioButtonSettingTabSelector4.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector1.ShadowDirection = ShadowDirectionEnum.Leftward;
                ui_tabItemSettingPlayer.IsSelected = true;
            }
            else if (rb.Name.Equals("ui_radioButtonSettingTabSelector1"))
            {
                ui_radioButtonSettingTabSelector2.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector5.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector3.ShadowDirection = ShadowDirectionEnum.None;
                ui_radioButtonSettingTabSelector4.ShadowDirection = ShadowDirectionEnum.Rightward;
                ui_radioButtonSettingTabSelector1.ShadowDirection = ShadowDirectionEnum.None;
                ui_tabItemSettingGeneral.IsSelected = true;
            }
        }

        /// <summary>
        /// Called with true while share settings load, and with false once loading ends. The two
        /// calls bracket the load.
        /// </summary>
        public void LoadingShareSetting(bool isView)
        {
            // Disabling the headers and both buttons stops tab switches, Confirm and Cancel while
            // the loading panel is shown.
            if (isView)
            {
                ui_panelTabHeaderGroup.IsEnabled = false;
                ui_panelShareLoading.Visibility = Visibility.Visible;
                ui_buttonConfirm.IsEnabled = false;
                ui_buttonNo.IsEnabled = false;
            }
            else
            {
                // Refresh runs before the controls are re-enabled, so pages show re-initialised
                // data when they become usable.
                Refresh();
                ui_panelTabHeaderGroup.IsEnabled = true;
                ui_panelShareLoading.Visibility = Visibility.Collapsed;
                ui_buttonConfirm.IsEnabled = true;
                ui_buttonNo.IsEnabled = true;
            }
        }
    }
}
