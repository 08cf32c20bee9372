/*
 * Handles routed player commands by opening modal device-selection popups. The two send commands
 * only build a popup view model and show the dialog. The play-on-target command pauses the current
 * player if it is playing and asks for a target device. On cancel or no choice it resumes
 * playback; otherwise it stops the current player and hands the target to a background thread.
 * That thread waits for the stop to finish, copies the displayed media to the target, switches the
 * selected player on the UI thread and starts playback there.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using AllShareCore.Models;
using AllShareCore.Util;
using AllSharePlayer.PlayerViewModels;
using AllSharePlayer.PlayerViewModels.Popup;
using UI.Controls;
using UI.Dialogs;
using UI.ViewUtil;
using Common.Resources;
using AllShare.Media.Player;
using AllShare.Remote;
using AllShare.Media;

namespace AllShare.CommandHandler
{
    public class PlayerViewCommandHandler
    {
        public void COMMAND_SendAllContentsToPlayer(object sender, ExecutedRoutedEventArgs e)
        {
            SendAllContentsToPlayerPopupViewModel vm = new SendAllContentsToPlayerPopupViewModel();
            // The all and selected variants differ only in popup type, view model and the resource
            // string passed to the device popup.
            ModalWindowFrame popup = new ModalWindowFrame(POPUPTYPE.SEND_ALLCONTENTS_TOPLAYER, vm, new SelectSendingDevicePopup(Res.ASH_Popup_SelectDeviceAllItem));
            popup.ShowDialog();
        }

        public void COMMAND_SendSelectedContentsToPlayer(object sender, ExecutedRoutedEventArgs e)
        {
            SendSelectedContentsToPlayerPopupViewModel vm = new SendSelectedContentsToPlayerPopupViewModel();
            ModalWindowFrame popup = new ModalWindowFrame(POPUPTYPE.SEND_SELECTCONTENTS_TOPLAYER, vm, new SelectSendingDevicePopup(Res.ASH_Popup_SelectDeviceSelectItem));
            popup.ShowDialog();
        }

        public void COMMAND_PlayCurrentMediaOnTargetPlayer(object sender, ExecutedRoutedEventArgs e)
        {
            // The item shown in the play controller is what gets moved; with nothing displayed the
            // command does nothing.
            MediaElementModel currentMediaElement = AllSharePlayer.PlayerViewModels.PlayerMainViewModel.Instance.PlayControllerVM.DisplayItem;
            if (currentMediaElement == null)
            {
                return;
            }

            // Records whether this method paused playback, so the cancel paths restart only what
            // it paused.
            bool resume = false;
            if (PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.PlayState == PlayerState.PLAYING)
            {
                resume = true;
                PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.Pause();
            }

            PlayCurrentMediaOnTargetPlayerPopupViewModel vm = new PlayCurrentMediaOnTargetPlayerPopupViewModel(currentMediaElement);
            ModalWindowFrame popup = new ModalWindowFrame(POPUPTYPE.SELECT_SENDING_DEVICE, vm, new SelectSendingDevicePopup());
            popup.ShowDialog();

            vm.Dispose();

            // Any result other than Cancel or OK falls through without action.
            if (popup.ReturnPopupResult == MessageBoxResult.Cancel)
            {
                // Resuming also requires the state to still be PAUSED, so a player changed while
                // the dialog was open is left alone.
                if (resume && PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.PlayState == PlayerState.PAUSED)
                {
                    PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.Play(currentMediaElement);
                }
            }
            else if (popup.ReturnPopupResult == MessageBoxResult.OK)
            {
                DeviceItem targetPlayer = vm.TargetPlayer;
                if (targetPlayer == null)
                {
                    if (resume && PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.PlayState == PlayerState.PAUSED)
                    {
                        PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.Play(currentMediaElement);
                    }
                }
                else
                {
                    // The chosen device is matched by UDN against the known player list; if it is
                    // not there the method returns.
                    PlayerElementModel params2 = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(targetPlayer.UDN);
                    if (params2 == null)
                    {
                        return;
                    }
                    PlayerControllerModel playerCon = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
                    if (playerCon == null)
                    {
                        return;
                    }

                    if (currentMediaElement == null)
                    {
                        return;
                    }

                    // The stop is issued here, and the background thread waits until the state
                    // actually reaches STOPPED.
                    playerCon.Stop();

                    Thread thread = new Thread(new ParameterizedThreadStart(PlayStart));
                    // A background thread does not keep the process alive on exit.
                    thread.IsBackground = true;
                    thread.Start(params2);
                }
            }
        }

        private void PlayStart(object arg)
        {
            PlayerElementModel newSelectedPlayer = arg as PlayerElementModel;
            // This is the previously selected player's controller, read before the selection is
            // switched below.
            PlayerControllerModel playerCon = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;

            MediaElementModel currentMediaElement = AllSharePlayer.PlayerViewModels.PlayerMainViewModel.Instance.PlayControllerVM.DisplayItem;
            try
            {
                // Polls every 500 ms with no time limit.
                while (playerCon.PlayState != PlayerState.STOPPED)
                {
                    Thread.Sleep(500);
                }

                if (playerCon.FullScreen)
                    playerCon.FullScreen = false;

                if (PlayerMainModel.Instance.SelectedPlayer.IsLocalPlayer)
                {
                    PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.SetPageMode(PAGETYPE.PLAYER_MAIN_VIEW, MediaType.IMAGE);
                }

                // The target receives a clone, not the same model instance as the old player.
                MediaElementModel mei = currentMediaElement.Clone();
                newSelectedPlayer.AddMediaElement(mei);

                // Invoke blocks until the UI thread has changed the selection, so the Stop and
                // Play calls run after the switch.
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate
                {
                    PlayerMainModel.Instance.PlayerListM.SetSelectedPlayer(newSelectedPlayer.DeviceUDN);
                });

                newSelectedPlayer.PlayControlValues.Stop();
                newSelectedPlayer.PlayControlValues.Play(mei);
            }
            catch
            {
            }
        }
    }
}
