/*
 * Code-behind for the player's bottom tool strip. The constructor registers three shared command
 * bindings, so the send and add commands raised from inside this control are handled here. The
 * send-to-device button opens its context menu on a left click and suppresses the usual
 * context-menu gesture. A menu item finds the enclosing PlayerMainView and asks its playlist to
 * send the selected item.
 */
using System.Windows;
using System.Windows.Controls;

using AllShareCore.Commands;
using UI.ViewUtil;


namespace AllSharePlayer.View
{
    /// <summary>
    /// Interaction logic for PlayerBottomToolArea.xaml
    /// </summary>
    public partial class PlayerBottomToolArea : UserControl
    {
        public PlayerBottomToolArea()
        {
            InitializeComponent();

            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendAllContentsToPlayer);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendSelectedContentsToPlayer);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_AddContentsToPlayer);

        }
        private void ui_buttonSendToDevice_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.ContextMenu != null)
            {
                // Setting the button as PlacementTarget positions the menu against the button when
                // it is opened in code.
                btn.ContextMenu.PlacementTarget = btn;
                btn.ContextMenu.IsOpen = true;
            }
        }
        private void ui_buttonSendToDevice_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.ContextMenu != null)
            {
                // ContextMenuOpening fires for the normal context-menu gesture; closing the menu
                // and marking the event handled stops WPF from opening it, so the menu appears
                // only through the Click handler.
                btn.ContextMenu.IsOpen = false;
                e.Handled = true;
            }
        }

        private void ui_menuItemSendToPlayListSelectItem_Click(object sender, RoutedEventArgs e)
        {
            // Searches up the visual parents for a PlayerMainView; if this control is not hosted
            // in one, the click does nothing.
            PlayerMainView playerMainView = Helper.FindByParentType(this, typeof(PlayerMainView)) as PlayerMainView;
            if (playerMainView != null)
                playerMainView.uc_PlayList.SendToPlayListSelectItem();
         
        }
    }
}
