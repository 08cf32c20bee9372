/*
 * Carries out a remote Play request from the renderer stack, picking a player controller model by
 * the registry's mini-player flag and marking it as in DMR mode. When IsMiniPlayerMode is set, the
 * work runs in this call: the local player is made the selected one, and the first entry of
 * CallBackFunctions.PlayItems is wrapped in a MediaElementModel and either resumed or injected.
 * Otherwise the work is posted to the WPF dispatcher, which brings the main window forward, opens
 * the local player and plays the first item through MiniPlayerControllerM. Returns 0 on success
 * and -1 when no controller is found, injection fails or an exception is caught.
 */
using System;
using DLNA.Media;
using AllShare.Media.Player;
using System.Windows;
using AllShareCore.Models;
using AllShareCore.Commands;

namespace AllSharePlayer.DMR.Behavior
{
    public class DmrPlayMsgExe : IDmrMsgExe
    {
        #region IDmrMsgExe member
        /// <summary>
        /// In the dispatcher branch a return of 0 only means the work was posted, since it runs
        /// later on the UI thread.
        /// </summary>
        int IDmrMsgExe.Execute()
        {
            Common.Util.AllShareLogger.OutputDebugString("DmrPlayMsgExe execute() !!!");

            AllShareCore.Models.PlayerControllerModel pcm = null;
            // When the flag is set the local player's PlayControlValues is used, otherwise
            // MiniPlayerControllerM; the volume handler and CallbackSeek make the same choice and
            // then require IsDMRMode.
            if (Common.Util.RegistryManager.IsMiniPlayerMode)
            {
                pcm = AllShareCore.Models.PlayerMainModel.Instance.LocalPlayerM.PlayControlValues;
            }
            else
            {
                pcm = AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            if (pcm == null)
                return -1;

            // Set before any playback so that later volume and seek requests, which refuse a
            // controller not in DMR mode, are accepted.
            pcm.IsDMRMode = true;

            try
            {
                if (Common.Util.RegistryManager.IsMiniPlayerMode)
                {
                    if (!AllShareCore.Models.PlayerMainModel.Instance.SelectedPlayer.IsLocalPlayer)
                    {
                        // The selection change is only posted, so it may not have happened yet
                        // when the media below is resumed or injected.
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                                                                                                                {
                                                                                                                                    AllShareCore.Models.PlayerMainModel.Instance.SetLocalPlayerAsSelectedPlayer();
                                                                                                                                }
                                                                                    ));
                    }
                    // Only the first item is handled, because both paths inside the loop return;
                    // an empty list falls through to return 0 without playing anything.
                    foreach (DlnaMedia item in CallBackFunctions.PlayItems)
                    {
                        AllShareCore.Models.MediaElementModel media = new AllShareCore.Models.MediaElementModel(item, string.Empty);
                        media.LoadThumbnail(true);

                        // If the controller is paused on the same media, compared by the hash of
                        // SMPMedia, playback resumes instead of injecting it again.
                        if (pcm.PlayState == PlayerState.PAUSED && media.SMPMedia.GetHashCode() == pcm.CurrentMedia.SMPMedia.GetHashCode())
                        {
                            pcm.Play(media);
                            return 0;
                        }
                        return (pcm.Inject(media)) ? 0 : -1;
                    }
                    return 0;
                }
                else
                {
                    // Everything in this action runs later on the UI thread, so its exceptions are
                    // not caught by this method's try block and do not change its return value.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(()=>
                                                                                                                                {
                                                                                                                                    bool isRunMiniplayer = (bool)Application.Current.MainWindow.GetValue(UI.ViewUtil.DependencyProperties.IsRunPlayerWindowProperty);
                                                                                                                                    // The window is restored and activated only when no
                                                                                                                                    // separate player window is running and the main
                                                                                                                                    // window is not already active; a minimized window
                                                                                                                                    // goes back to the state stored in
                                                                                                                                    // LastWindowStateMainFrameProperty.
                                                                                                                                    if( !isRunMiniplayer && Application.Current.MainWindow.IsActive == false )
                                                                                                                                    {
                                                                                                                                        if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                                                                                                                                        {
                                                                                                                                            Application.Current.MainWindow.WindowState = (WindowState)Application.Current.MainWindow.GetValue(UI.ViewUtil.DependencyProperties.LastWindowStateMainFrameProperty);
                                                                                                                                        }
                                                                                                                                        Application.Current.MainWindow.Activate();
                                                                                                                                    }

                                                                                                                                    AllShareCommandBindings.Instance.cb_CMD_OpenLocalPlayer.Command.Execute(null);

                                                                                                                                    foreach (DlnaMedia item in CallBackFunctions.PlayItems)
                                                                                                                                    {
                                                                                                                                        AllShareCore.Models.MediaElementModel media = new AllShareCore.Models.MediaElementModel(item, string.Empty);
                                                                                                                                        media.LoadThumbnail(true);

                                                                                                                                        // IsDMRMode is set again on MiniPlayerControllerM
                                                                                                                                        // directly, and the break limits playback to the
                                                                                                                                        // first item in PlayItems.
                                                                                                                                        PlayerMainModel.Instance.MiniPlayerControllerM.IsDMRMode = true;
                                                                                                                                        PlayerMainModel.Instance.MiniPlayerControllerM.Play(media);
                                                                                                                                        break;
                                                                                                                                    }
                                                                                                                                }
                                                                                    ));
                    return 0;
                }
            }
            catch( Exception ex )
            {
                // Failures in this call are logged and turned into the -1 below.
                Common.Util.AllShareLogger.OutputDebugString("DmrPlayMsgExe Execute(): " + ex.ToString());                
            }
            return -1;
        }
        #endregion
    }
}
