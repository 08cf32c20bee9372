/*
 * Code-behind for a bottom toolbar that lets the user save, send or play the contents selected in
 * its BottomToolAreaViewModel. The constructor adds three shared command bindings to the control.
 * The save click and the Send/Play button click both check ExistSelectedContents first. With
 * nothing selected they show a modal notice. Otherwise they raise OnCommandExecuted and then act.
 * For Send and Play, the button builds a menu of devices from a new popup view model and opens it
 * above itself. Picking a device runs a popup view model's confirm command with that menu item's
 * DataContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.Popup;
using AllShareCore.Commands;
using Common.Resources;
using Common.Util;
using UI.Dialogs;
using UI.ViewUtil;

namespace AllShareContents.View
{
    /// <summary>
    /// BottomToolArea.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BottomToolArea : UserControl
    {
        public BottomToolArea()
        {
            InitializeComponent();

            // Adding these bindings here lets commands raised inside this control reach their
            // handlers; the save click below also executes the save binding's command directly.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SaveToMyDevice);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendToDevice);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayContentsToPlayerScreen);
        }

        private void ui_menuItemSaveToPc_Click(object sender, RoutedEventArgs e)
        {
            // Without a BottomToolAreaViewModel as DataContext, the click does nothing.
            var vm = this.DataContext as BottomToolAreaViewModel;
            if (vm == null) return;


            if (vm.ExistSelectedContents)
            {
                // Listeners are told before the save command runs, and receive null EventArgs.
                if (OnCommandExecuted != null)
                    OnCommandExecuted(sender, null);

                // The save command receives a null parameter; no selection is passed from here.
                AllShareCommandBindings.Instance.cb_CMD_SaveToMyDevice.Command.Execute(null);
            }
            else
            {
                // With nothing selected, a notice popup with no options is shown instead, and the
                // command is not executed.
                ModalWindowFrame win = new ModalWindowFrame(
                    POPUPTYPE.DEFAULT_POPUP,
                    Res.ASH_Popup_Notice,
                    String.Format(Res.ASH_Popup_NotSelectedFile_toSave),
                    POPUPOPTION.NONE,
                    new DefaultPopupContent());

                // ShowDialog blocks until the user closes the notice.
                win.ShowDialog();
            }
        }
       
        /// <summary>
        /// Shared handler for the Send and Play buttons, which are told apart only by the button's
        /// Tag string.
        /// </summary>
        private void ui_buttonSendList_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            var vm = this.DataContext as BottomToolAreaViewModel;
            if (vm == null) return;

            if (vm.ExistSelectedContents)
            {
                if (OnCommandExecuted != null)
                    OnCommandExecuted(sender, null);

                // Only a non-null Button whose Tag is exactly "Send" or "Play" gets a device menu;
                // any other Tag does nothing once contents are selected.
                if (btn != null && (btn.Tag.ToString().Equals("Send") || btn.Tag.ToString().Equals("Play")))
                {
                    SendToDevicePopupViewModel sendPopupVM = null;
                    SendContentsToPlayerPopupViewModel playControlPopupVM = null;
                    System.Collections.ObjectModel.ObservableCollection<AllShareCore.Models.DeviceItem> dmsDeviceList = null;

                    // A new popup view model is created here only for its device list. Play uses
                    // the player list that SendContentsToPlayerPopupViewModel fills in its
                    // constructor.
                    switch (btn.Tag.ToString())
                    {
                        case "Send":
                            sendPopupVM = new SendToDevicePopupViewModel();
                            dmsDeviceList = sendPopupVM.DeviceList;
                            break;
                        case "Play":
                            playControlPopupVM = new SendContentsToPlayerPopupViewModel();
                            dmsDeviceList = playControlPopupVM.DeviceList;
                            break;
                    }

                    ContextMenu cm = new ContextMenu();
                    // countMenuItem is the 1-based position of the current device and is passed
                    // with the total count to Helper.SetMenuItemDevice; for three devices it
                    // passes 1, 2 and 3, each with a count of 3.
                    int countMenuItem = 0;
                    // An empty or missing device list yields a no-device entry instead of device
                    // items.
                    if (dmsDeviceList != null && dmsDeviceList.Count > 0)
                    {
                        foreach (AllShareCore.Models.DeviceItem dvice in dmsDeviceList)
                        {
                            countMenuItem++;

                            MenuItem mi = new MenuItem();
                            // Each item gets the handler matching the button, and that handler
                            // detaches itself when clicked.
                            switch (btn.Tag.ToString())
                            {
                                case "Send":
                                    mi.Click += new RoutedEventHandler(SendToDeviceMenuItem_Click);
                                    break;
                                case "Play":
                                    mi.Click += new RoutedEventHandler(SendContentsToPlayerMenuItem_Click);
                                    break;
                            }
                            Helper.SetMenuItemDevice(cm, mi, dmsDeviceList.Count, countMenuItem, dvice, dvice.DeviceIcon,
                                        dvice.Name, FindResource("key_styleSubMenuItem"));
                        }
                    }
                    else
                        Helper.SetMenuItemNoDevice(cm, FindResource("key_styleButtonOrangeMenuItem"), FindResource("key_styleSubMenuItem_NoDevice"));


                    // The menu is attached to the button and opened from code above it, so it
                    // appears on a normal click rather than waiting for a right-click.
                    cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                    cm.PlacementRectangle = new Rect(-4, 5, 0, 0);
                    btn.ContextMenu = cm;
                    btn.ContextMenu.PlacementTarget = btn;
                    btn.ContextMenu.IsOpen = true;

                }
            }
            else
            {
                String strMessage = "";

                // With nothing selected, the message follows the Tag: Play and Send have their own
                // text, and any other Tag falls back to the save message.
                if (btn.Tag.ToString().Equals("Play"))
                {
                    strMessage = Res.ASH_Popup_NotSelectedFile_toPlay;
                }
                else if (btn.Tag.ToString().Equals("Send"))
                {
                    strMessage = Res.ASH_Popup_NotSelectedFile_toSend;
                }
                else
                {
                    strMessage = Res.ASH_Popup_NotSelectedFile_toSave;
                }

                ModalWindowFrame win = new ModalWindowFrame(
                                    POPUPTYPE.DEFAULT_POPUP,
                                    Res.ASH_Popup_Notice,
                                    strMessage,
                                     POPUPOPTION.NONE,
                                    new DefaultPopupContent());

                win.ShowDialog();
            }
        }

        private void SendToDeviceMenuItem_Click(Object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Click -= new RoutedEventHandler(SendToDeviceMenuItem_Click);
            
            // A new view model confirms the send, with the clicked item's DataContext passed as
            // the target device.
            var vmPopup = new SendToDevicePopupViewModel();
            vmPopup.CMD_Confirm.Execute((sender as MenuItem).DataContext);

        }

        /// <summary>
        /// 디바이스 중 하나를 선택하여 Contents를 해당 디바이스로 전송한다
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendContentsToPlayerMenuItem_Click(Object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Click -= new RoutedEventHandler(SendContentsToPlayerMenuItem_Click);

            // A new instance is enough, because COMMAND_Confirm reads the player list and the
            // current selection from shared singletons; a DataContext that is not a DeviceItem
            // makes it return without effect.
            var vmPopup = new SendContentsToPlayerPopupViewModel();
            vmPopup.CMD_Confirm.Execute((sender as MenuItem).DataContext);
        }

        /// <summary>
        /// Raised with the sender and null args just before a save, send or play action starts, and
        /// only when some contents are selected.
        /// </summary>
        public event EventHandler OnCommandExecuted;
    }
}
