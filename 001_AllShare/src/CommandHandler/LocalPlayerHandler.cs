/*
 * Handles local player commands: seeking, chapter jumps, video size and ratio, subtitle sync and
 * font size, and exit. Most handlers first choose a PlayerControllerModel from
 * RegistryManager.IsMiniPlayerMode: the selected player's PlayControlValues when it is true, and
 * the shared MiniPlayerControllerM when it is false. The two seek handlers instead use the
 * selected player, and only when there is one. Video-only commands cast CurrentMediaPlayer to
 * VideoPlayer and return when it is not one. Size, ratio and the caption sync reset are written to
 * the controller's LocalPlayerValues as well as applied to the live video player.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AllShare;
using AllShare.Media.Player;
using AllShareCore;
using AllShareCore.Commands;
using AllShareCore.Models;
using Common.Util;
using AllSharePlayer.PlayerViewModels;
namespace AllShare.CommandHandler
{
    public class LocalPlayerHandler
    {
        /// <summary>
        /// Seeks forward by 5 in MediaPositionByTime's units, on the selected player only and
        /// regardless of mini-player mode; a position of 30 becomes 35. Nothing happens without a
        /// selected player, without current media, or when the media is an image.
        /// </summary>
        public void COMMAND_MovePositionForward(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (PlayerMainModel.Instance.SelectedPlayer != null)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;

                if (pcm.CurrentMedia != null && pcm.CurrentMedia.MediaElementType != Media.MediaType.IMAGE)
                {
                    pcm.MediaPositionByTime += 5;
                }
            }
        }

        /// <summary>
        /// Mirrors the forward seek: 30 becomes 25. No clamping happens here, so a position of 3 is
        /// set to -2.
        /// </summary>
        public void COMMAND_MovePositionBackward(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (PlayerMainModel.Instance.SelectedPlayer != null)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;

                if (pcm.CurrentMedia != null && pcm.CurrentMedia.MediaElementType != Media.MediaType.IMAGE)
                {
                    pcm.MediaPositionByTime -= 5;
                }
            }
        }

        public void COMMAND_MoveToSelectedChapter(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a ChapterItemViewModel, including null, makes the command do
            // nothing.
            var selectedChapter = e.Parameter as ChapterItemViewModel;
            if (selectedChapter == null)
                return;

            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            // Jumps straight to the chapter's PositionValue, without checking the current media
            // type.
            pcm.MediaPositionByTime = selectedChapter.PositionValue;
        }

        #region === Player Option Menu Action : Aspect Ratio Adjust ==

        public void COMMAND_AdjustScreenToHalfSize(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            // If the player is not a video player, both the view and the stored setting are left
            // alone.
            var videoPlayer = pcm.CurrentMediaPlayer as VideoPlayer;
            if (videoPlayer == null)
                return;

            // The size is applied to the live player first and then recorded in LocalPlayerValues.
            videoPlayer.AdjustSize(EAdjustScreen.ADJUST_ASPECT_50);
            var lpv = pcm.LocalPlayerValues;
            lpv.AdjustScreen = EAdjustScreen.ADJUST_ASPECT_50;
        }

        public void COMMAND_AdjustScreenToNormalSize(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            var videoPlayer = pcm.CurrentMediaPlayer as VideoPlayer;
            if (videoPlayer == null)
                return;

            // Same steps as the half-size command, using ADJUST_ASPECT_100.
            videoPlayer.AdjustSize(EAdjustScreen.ADJUST_ASPECT_100);
            var lpv = pcm.LocalPlayerValues;
            lpv.AdjustScreen = EAdjustScreen.ADJUST_ASPECT_100;
        }

        public void COMMAND_FitToScreenSize(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }
            // FIT_TO_SCREEN is applied and stored only when the current player is a VideoPlayer.
            if (pcm.CurrentMediaPlayer is VideoPlayer)
            {
                var videoPlayer = pcm.CurrentMediaPlayer as VideoPlayer;
                if (videoPlayer == null)
                    return;


                videoPlayer.AdjustSize(EAdjustScreen.FIT_TO_SCREEN);
                var lpv = pcm.LocalPlayerValues;
                lpv.AdjustScreen = EAdjustScreen.FIT_TO_SCREEN;
            }
        }

        #endregion === Player Option Menu Action : Aspect Ratio Adjust ==

        #region === Player Option Menu Action : Screen Ratio Adjust ==

        public void COMMAND_SetScreenRatioDefault(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            var videoPlayer = pcm.CurrentMediaPlayer as VideoPlayer;
            // As with the screen size, only a VideoPlayer takes a ratio, so for any other player
            // the stored setting is left unchanged.
            if (videoPlayer == null)
                return;

            // Here the stored ratio is written before the player is told, the reverse of the size
            // commands. The enum is passed to SetScreenRatio as its int value.
            var lpv = pcm.LocalPlayerValues;
            lpv.ScreenRatio = EScreenRatio.Default;
            videoPlayer.SetScreenRatio((int)EScreenRatio.Default);
        }

        public void COMMAND_SetScreenRatioNormal(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            var videoPlayer = pcm.CurrentMediaPlayer as VideoPlayer;
            if (videoPlayer == null)
                return;

            // Same steps as the default ratio command, using Normal.
            var lpv = pcm.LocalPlayerValues;
            lpv.ScreenRatio = EScreenRatio.Normal;
            videoPlayer.SetScreenRatio((int)EScreenRatio.Normal);
        }

        public void COMMAND_SetScreenRatioWide(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            var videoPlayer = pcm.CurrentMediaPlayer as VideoPlayer;
            if (videoPlayer == null)
                return;

            // Same steps as the default ratio command, using Wide.
            var lpv = pcm.LocalPlayerValues;
            lpv.ScreenRatio = EScreenRatio.Wide;
            videoPlayer.SetScreenRatio((int)EScreenRatio.Wide);
        }

        #endregion === Player Option Menu Action : Screen Ratio Ajust ==

        #region === Caption ==

        public void COMMAND_SetSubtitleSyncFaster(object sender, ExecutedRoutedEventArgs e)
        {
            // Shifts caption timing by +5 through ChangeSubtitleSync. This offset is not written
            // to LocalPlayerValues; only the reset command stores CaptionSyncValue.
            long syncValue = 5;
            
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }
            var videoPlayer = pcm.CurrentMediaPlayer as VideoPlayer;
            // Only a VideoPlayer has captions; for any other player the command does nothing.
            if (videoPlayer == null)
                return;

            videoPlayer.ChangeSubtitleSync(syncValue);
        }

        public void COMMAND_SetSubtitleSyncSlower(object sender, ExecutedRoutedEventArgs e)
        {
            // Same steps as the faster command, with -5.
            long syncValue = -5;
            
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }
            var videoPlayer = pcm.CurrentMediaPlayer as VideoPlayer;
            if (videoPlayer == null)
                return;

            videoPlayer.ChangeSubtitleSync(syncValue);
        }

        public void COMMAND_SetSubtitleFontLarger(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            // Works for any player type, because it only changes LocalPlayerValues and makes no
            // VideoPlayer check.
            var lpv = pcm.LocalPlayerValues;
            var nextFontSize = lpv.CaptionFontSize;
            

            // Steps up by 2 and caps at 50: a size of 49 becomes 51 and is clamped to 50, while a
            // size of 50 stays at 50.
            nextFontSize += 2;
            if (nextFontSize > 50)
            {
                nextFontSize = 50;
            }

            // The setter is called only on a real change, so a press at the cap assigns nothing.
            if (nextFontSize != lpv.CaptionFontSize)
            {
                lpv.CaptionFontSize = nextFontSize;
            }
        }

        public void COMMAND_SetSubtitleFontSmaller(object sender, ExecutedRoutedEventArgs e)
        {
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            var lpv = pcm.LocalPlayerValues;
            var nextFontSize = lpv.CaptionFontSize;
            
            // Steps down by 2 with a floor of 10: a size of 11 becomes 9 and is raised to 10, and
            // at 10 nothing is assigned.
            nextFontSize -= 2;
            if (nextFontSize < 10)
            {
                nextFontSize = 10;
            }

            if (nextFontSize != lpv.CaptionFontSize)
            {
                lpv.CaptionFontSize = nextFontSize;
            }
        }

        public void COMMAND_SetDefaultSubtitle(object sender, ExecutedRoutedEventArgs e)
        {
            // Resets the sync to zero both on the live player and in the stored CaptionSyncValue.
            long syncValue = 0;
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }
            var videoPlayer = pcm.CurrentMediaPlayer as VideoPlayer;
            if (videoPlayer == null)
                return;

            videoPlayer.ChangeSubtitleSync(syncValue);

            var lpv = pcm.LocalPlayerValues;
            lpv.CaptionSyncValue = syncValue;
        }

        #endregion === Caption ==

        public void COMMAND_PauseByContenxtMenu(object sender, ExecutedRoutedEventArgs e)
        {
        }

        public void COMMAND_ResumeByContextMenu(object sender, ExecutedRoutedEventArgs e)
        {
        }

        public void COMMAND_ChangeFullScreenMode(object sender, ExecutedRoutedEventArgs e)
        {
        }

        public void COMMAND_LocalPlayer_Exit(object sender, ExecutedRoutedEventArgs e)
        {
            // Exit chooses its controller the same way as the other commands, then returns if that
            // controller is null.
            PlayerControllerModel pcm = null;

            if (RegistryManager.IsMiniPlayerMode == true)
            {
                pcm = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            if (pcm == null) return;

            MediaElementModel media = pcm.CurrentMedia;

            // With no current media there is nothing to stop; only the page mode is switched,
            // with no media type.
            if (media == null)
            {
                if (pcm.PrevIsContentsMode)
                {
                    pcm.SetPageMode(UI.ViewUtil.PAGETYPE.CONTENTSMANAGER, Media.MediaType.UNKNOWN);
                }
                else
                {
                    pcm.SetPageMode(UI.ViewUtil.PAGETYPE.PLAYER, Media.MediaType.UNKNOWN);
                }
            }
            else
            {
                // The page is set to the player view, with the media's type, before Stop is
                // called.
                pcm.SetPageMode(UI.ViewUtil.PAGETYPE.PLAYER, media.MediaElementType);

                // A false result from Stop shows the controller's error with the media title.
                if (pcm.Stop() != true)
                {
                    PlayerErrors.DisplayErrorPopup(pcm.Error, media.Title);
                }
            }

            // Runs whether or not there was media and whether or not Stop succeeded.
            pcm.DisplayLastSelectedMedia();

            // Clears the remote-request flag once this exit has run.
            if (pcm.StopFromRemoteRequest)
            {
                pcm.StopFromRemoteRequest = false;
            }

            // When the previous mode was contents, the page ends on the contents manager. With no
            // media this repeats the earlier switch; with media it replaces the player page set
            // before Stop.
            if (pcm.PrevIsContentsMode)
            {
                pcm.SetPageMode(UI.ViewUtil.PAGETYPE.CONTENTSMANAGER, Media.MediaType.UNKNOWN);
            }
        }

        public void COMMAND_SetPlayTime(object sender, ExecutedRoutedEventArgs e)
        {              
        }
    }
}
