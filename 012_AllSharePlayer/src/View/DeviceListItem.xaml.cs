/*
 * Code-behind for a device list entry whose look depends on whether its PlayerElementViewModel
 * DataContext has IsUserUpdated set. On Loaded it subscribes to the view model's property changes,
 * shows either the user-updated cover and selector image or the device-over image, and asks the
 * enclosing PlayerMainView's thumbnail list to re-check its select area. When IsSelectedPlayer
 * changes on a user-updated item, the index of the first selected player in the device list view
 * model's DMR_LIST becomes its SelectedIndex. Mouse enter and leave each start one of two resource
 * storyboards chosen by IsUserUpdated.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using AllSharePlayer.PlayerViewModels;
using AllSharePlayer;
using Common;
using System.ComponentModel;
using UI.ViewUtil;

namespace AllSharePlayer.View
{
    public partial class DeviceListItem : UserControl
    {
        public DeviceListItem()
        {            
            InitializeComponent();
            // DataContext is read inside each handler rather than here in the constructor.
            this.Loaded += new RoutedEventHandler(DeviceListItem_Loaded);
            this.MouseEnter += new MouseEventHandler(DeviceListItem_MouseEnter);
            this.MouseLeave += new MouseEventHandler(DeviceListItem_MouseLeave);
        }

        void DeviceListItem_Loaded(object sender, RoutedEventArgs e)
        {
            PlayerElementViewModel elementVM = DataContext as PlayerElementViewModel;
            // Any other DataContext leaves the item with its default visuals and no subscription.
            if (elementVM == null)
                return;
            elementVM.PropertyChanged += DeviceListItem_PropertyChanged;
            // The two branches give the three elements opposite visibilities: cover and selector
            // for user-updated items, the device-over image otherwise.
            if (elementVM.IsUserUpdated)
            {
                ui_panelUserUpdateCover.Visibility = Visibility.Visible;
                ui_imageSelector.Visibility = Visibility.Visible;
                ui_imageDeviceOver.Visibility = Visibility.Collapsed;
            }
            else
            {
                ui_panelUserUpdateCover.Visibility = Visibility.Collapsed;
                ui_imageSelector.Visibility = Visibility.Collapsed;
                ui_imageDeviceOver.Visibility = Visibility.Visible;
            }
            // Walks up the visual tree; if the item is not hosted in a PlayerMainView, the
            // select-area check is skipped.
            PlayerMainView view = UI.ViewUtil.Helper.FindParent(this, typeof(PlayerMainView)) as PlayerMainView;
            if (view != null)
                view.uc_DeviceThumbNailList.SelectAreaCheck();
        }
        private void DeviceListItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored.
            if (e.PropertyName == "IsSelectedPlayer")
            {
                PlayerElementViewModel elementVM = sender as PlayerElementViewModel;
                if (elementVM.IsUserUpdated)
                {
                    // Scans DMR_LIST in order and stops at the first selected entry: flags false,
                    // true, true give SelectedIndex 1; if none is selected, SelectedIndex is left
                    // unchanged.
                    for (int i = 0; i < PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count; i++)
                    {
                        if (PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST[i].IsSelectedPlayer)
                        {
                            PlayerMainViewModel.Instance.DeviceListrVM.SelectedIndex = i;
                            break;
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Uses the same two resource keys and the same IsUserUpdated choice as the mouse-leave
        /// handler, so entering and leaving start the same storyboard.
        /// </summary>
        private void DeviceListItem_MouseEnter(object sender, RoutedEventArgs e)
        {
            PlayerElementViewModel elementVM = DataContext as PlayerElementViewModel;
            if (elementVM == null)
                return;
            Storyboard mouseleaveAnim_userAdded = Resources["key_storyboardOnMouseLeave_userAdded"] as Storyboard;
            Storyboard mouseenterAnim_embedded = Resources["key_storyboardOnMouseLeave_embeded"] as Storyboard;
            // If either storyboard resource is missing, neither is started, even the one that
            // would have been chosen.
            if (mouseleaveAnim_userAdded == null || mouseenterAnim_embedded == null)
                return;
            if (elementVM.IsUserUpdated)
                mouseleaveAnim_userAdded.Begin();
            else
                mouseenterAnim_embedded.Begin();
        }

        /// <summary>
        /// Picks the user-added storyboard for user-updated items and the embedded one otherwise.
        /// </summary>
        private void DeviceListItem_MouseLeave(object sender, RoutedEventArgs e)
        {
            PlayerElementViewModel elementVM = DataContext as PlayerElementViewModel;
            if (elementVM == null)
                return;
            Storyboard mouseleaveAnim_userAdded = Resources["key_storyboardOnMouseLeave_userAdded"] as Storyboard;
            Storyboard mouseenterAnim_embedded = Resources["key_storyboardOnMouseLeave_embeded"] as Storyboard;
            if (mouseleaveAnim_userAdded == null || mouseenterAnim_embedded == null)
                return;
            if (elementVM.IsUserUpdated)
                mouseleaveAnim_userAdded.Begin();
            else
                mouseenterAnim_embedded.Begin();
        }
    }
}
