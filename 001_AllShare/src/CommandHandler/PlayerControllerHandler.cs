/*
 * Routed command handlers for the player controls: play/pause toggle, previous, next, stop, mute,
 * repeat-mode cycling and renderer list refresh. Each handler reads
 * PlayerMainModel.Instance.SelectedPlayer when it is called and acts on that player's
 * PlayControlValues. Previous and next first stop playback on the calling thread. They then hand
 * the player to a background thread that picks the item and plays it. A thread left over from an
 * earlier press is aborted first, and the shared PlayCMDThread field is replaced under xlock.
 * Failures are shown through PlayerErrors.DisplayErrorPopup with the controller's error code and
 * the media title.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Forms;

using AllShare.Media.Player;




using AllShareCore.Models;

using AllShareCore.Util;

using System.Security.Principal;

using System.Management;
using Common.Util;
using AllShareCore;


namespace AllShare.CommandHandler
{
    public class PlayerControllerHandler
    {
        /// <summary>
        /// Lock object that serializes the abort-and-replace of PlayCMDThread between
        /// COMMAND_PlayPrev and COMMAND_PlayNext.
        /// </summary>
        private object xlock = new object();
        /// <summary>
        /// Background thread of the most recent previous/next request; it is replaced on each such
        /// request.
        /// </summary>
        private Thread PlayCMDThread;
        // 플레이어 컨트롤러.
        #region Play Controller COMMAND Handlers

        public void COMMAND_PlayPause(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerElementModel player = PlayerMainModel.Instance.SelectedPlayer;

            // While playing, the command pauses; in every other state it tries to start playback.
            if (player.PlayControlValues.PlayState == AllShare.Media.Player.PlayerState.PLAYING)
            {
                if (!(player.PlayControlValues.Pause()))
                {
                    PlayerErrors.DisplayErrorPopup(player.PlayControlValues.Error, player.PlayControlValues.CurrentMedia.Title);
                }
            }
            else
            {
                MediaElementModel item = null;
                // In DMR mode the current media is played again, and the empty-playlist check
                // below does not apply.
                if (player.PlayControlValues.IsDMRMode)
                {
                    item = player.PlayControlValues.CurrentMedia;
                }
                else
                {
                    
                    // An empty playlist returns with no popup, unlike a null item from
                    // GetValidItem, which shows NO_MEDIA.
                    if (player.PlayList.Count <= 0)
                    {
                        return;
                    }

                    item = player.GetValidItem();
                }
                
                if (item != null)
                {
                    if (!player.PlayControlValues.Play(item))
                    {
                        PlayerErrors.DisplayErrorPopup(player.PlayControlValues.Error, item.Title);
                    }
                }
                else
                {
                    PlayerErrors.DisplayErrorPopup(AllShare.Media.Player.ErrorCode.NO_MEDIA, null);
                }
            }
        }

        public void COMMAND_PlayPrev(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerElementModel player = PlayerMainModel.Instance.SelectedPlayer;

            if (player.PlayList.Count <= 0)
            {
                return;
            }
            // Previous is ignored in DMR mode and while IsLoading is set; PlayPrevProc sets
            // IsLoading before PlayIt.
            if (player.PlayControlValues.IsDMRMode){return;}
			if (player.PlayControlValues.IsLoading){return;}
			
            // Restart-or-previous rule. For a player that is not a DLNAPlayer, a CurrentPlayTime
            // of 7 is at least 5, so Seek(0) restarts the current item. At 3, or with a
            // DLNAPlayer, the previous item is played instead.
            if (!(player.PlayControlValues.CurrentMediaPlayer is DLNAPlayer) && player.PlayControlValues.CurrentPlayTime >= 5)
            {		
                player.PlayControlValues.Seek(0);
            }
            else
            {
                COMMAND_Stop(sender, e);

                lock (xlock)
                {
                    if (PlayCMDThread != null)
                    {
                        // Aborting the earlier thread means only the latest previous/next request
                        // goes on to call PlayIt.
                        PlayCMDThread.Abort();
                    }
                    PlayCMDThread = new Thread(new ParameterizedThreadStart(PlayPrevProc));
                    // A background thread does not keep the process alive on exit.
                    PlayCMDThread.IsBackground = true;
                    PlayCMDThread.Start(player);
                }
            }
        }

        public void COMMAND_PlayNext(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerElementModel player = PlayerMainModel.Instance.SelectedPlayer;

            if (player.PlayList.Count <= 0)
            {
                return;
            }
            if (player.PlayControlValues.IsDMRMode) { return; }
			if (player.PlayControlValues.IsLoading){return;}

            COMMAND_Stop(sender, e);
            player.GetNextItemByPlayerControl();

            lock (xlock)
            {
                if (PlayCMDThread != null)
                {
                    PlayCMDThread.Abort();
                }
                PlayCMDThread = new Thread(new ParameterizedThreadStart(PlayNextProc));
                PlayCMDThread.IsBackground = true;
                PlayCMDThread.Start(player);
            }
        }

        private void PlayPrevProc(object obj)
        {
            PlayerElementModel player = obj as PlayerElementModel;
            // Runs on PlayCMDThread; GetPrevItemByMode picks the item, and a null result shows the
            // NO_MEDIA popup.
            MediaElementModel item = player.GetPrevItemByMode();
            if (item != null)
            {
                // Blocks until WaitEjectedState returns, then sets IsLoading. Further
                // previous/next commands return early while IsLoading is set.
                player.PlayControlValues.WaitEjectedState();
                player.PlayControlValues.IsLoading = true;
                if (!player.PlayControlValues.PlayIt(item))
                {
                    PlayerErrors.DisplayErrorPopup(player.PlayControlValues.Error, item.Title);
                }
            }
            else
            {
                PlayerErrors.DisplayErrorPopup(AllShare.Media.Player.ErrorCode.NO_MEDIA, null);
            }
        }

        private void PlayNextProc(object obj)
        {
            PlayerElementModel player = obj as PlayerElementModel;
            MediaElementModel item = player.GetNextItemByPlayerControl();
            if (item != null)
            {
                player.PlayControlValues.WaitEjectedState();
                player.PlayControlValues.IsLoading = true;
                if (!player.PlayControlValues.PlayIt(item))
                {
                    PlayerErrors.DisplayErrorPopup(player.PlayControlValues.Error, item.Title);
                }
            }
            else
            {
                PlayerErrors.DisplayErrorPopup(AllShare.Media.Player.ErrorCode.NO_MEDIA, null);
            }
        }

        public void COMMAND_Mute(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerElementModel player = PlayerMainModel.Instance.SelectedPlayer;
            if (!player.PlayControlValues.Mute())
            {
                PlayerErrors.DisplayErrorPopup(player.PlayControlValues.Error, player.PlayControlValues.CurrentMedia.Title);
            }
        }

        public void COMMAND_Stop(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerElementModel player = PlayerMainModel.Instance.SelectedPlayer;

            // During a photo slideshow, Stop ends the slideshow for this player's DeviceUDN
            // instead of calling the controller's Stop, so no error popup is possible on that
            // path.
            if (player.PlayControlValues.PhotoSlideMgr.OnSlideShow)
            {
                player.PlayControlValues.PhotoSlideMgr.StopPhotoSlide(player.DeviceUDN);
            }
            else
            {
                if (!(player.PlayControlValues.Stop()))
                {
                    PlayerErrors.DisplayErrorPopup(player.PlayControlValues.Error, player.PlayControlValues.CurrentMedia.Title);
                }
            }
        }


        public void COMMAND_SetRepeatMode(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel model = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;

            // Repeat cycles None, then All, then One, then back to None; any other value is left
            // unchanged.
            if (model.RepeatMode == ERepeatMode.RepeatNone)
            {
                model.RepeatMode = ERepeatMode.RepeatAll;
            }
            else if (model.RepeatMode == ERepeatMode.RepeatAll)
            {
                model.RepeatMode = ERepeatMode.RepeatOne;
            }
            else if (model.RepeatMode == ERepeatMode.RepeatOne)
            {
                model.RepeatMode = ERepeatMode.RepeatNone;
            }
        }
       
        public void Command_RefreshDMRList(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerMainModel.Instance.RefreshRendererList();
        }
        #endregion



    }
}
