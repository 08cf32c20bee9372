/*
 * Handles a DMR play request: it puts the local player into DMR mode, moves the selection to the
 * local player if another player is selected, and then plays or injects the first media item in
 * the shared CallBackFunctions.PlayItems list. Execute returns 0 on success and -1 on failure, on
 * an exception or on an empty list.
 */
using System;
using AllShare;
using AllShare.SMP;
using AllShareCore.Models;
using Common.Util;

namespace AllSharePlayer.DMR.Behavior
{
    public class DmrPlayMsgExe : IDmrMsgExe
    {
        #region IDmrMsgExe Members

        int IDmrMsgExe.Execute()
        {
            AllShareCore.Models.PlayerMainModel.Instance.LocalPlayerM.PlayControlValues.IsDMRMode = true;

            PlayerElementModel selectedPlayer = AllShareCore.Models.PlayerMainModel.Instance.SelectedPlayer;

            try
            {
                if (!selectedPlayer.IsLocalPlayer)
                {
                    // Posted with BeginInvoke at ContextIdle priority, so the selection switches
                    // to the local player later, once the dispatcher is idle; Execute does not
                    // wait for that and drives the local player directly.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.ContextIdle,
                                     new System.Action(
                                     delegate()
                                     {
                                   AllShareCore.Models.PlayerMainModel.Instance.PlayerListM
                                                     .SetLocalPlayerAsSelectedPlayer();
                               }
                                 )
                         );
                }
                foreach (SMPMedia item in CallBackFunctions.PlayItems)
                {

                    MediaElementModel element = new MediaElementModel(item, string.Empty);
                    element.LoadThumbnail(true);

                    PlayerControllerModel player = AllShareCore.Models.PlayerMainModel.Instance.LocalPlayerM.PlayControlValues;
                    // If the local player is already playing media whose SMPMedia hash equals this
                    // item's, Play is called on the new element; any other state hands the element
                    // to Inject, and its bool result becomes 0 or -1.
                    if (player.PlayState == AllShare.Media.Player.PlayerState.PLAY &&
                        element.SMPMedia.GetHashCode() == player.CurrentMedia.SMPMedia.GetHashCode())
                    {
                        player.Play(element);
                    }
                    else {
                        return player.Inject(element) ? 0 : -1;
                    }
                    // Both branches return inside the first pass of the loop, so only the first
                    // entry of PlayItems is used.
                    return 0;
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("DmrPlayMsgExe Execute(): " + e.ToString());
                return -1;
            }

            // Reached only when PlayItems is empty.
            return -1;

        }

        #endregion
    }
}
