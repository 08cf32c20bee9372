/*
 * Wires each command binding on the shared command-bindings singleton to a method on one of four
 * handler objects that this class creates and owns. Playback-control commands go to the player
 * controller handler. Content-list and library commands go to the contents handler. Local video
 * playback commands go to the local player handler, and commands that push content to a player
 * view go to the player view handler. The class does nothing after construction; its only effect
 * is these subscriptions, which also keep the handler objects reachable through the singleton's
 * bindings.
 */
using System.Windows;
using System.Windows.Input;
using System.Security.Principal;
using AllShareCore;
using AllShareCore.Commands;
using AllShareCore.Models;
using AllShareCore.Models.Setting;

namespace AllShare.CommandHandler
{
    /// <summary>
    /// Constructing this class is what connects the commands to their handlers: until an instance
    /// exists, executing these commands reaches nothing from here. Subscriptions are added with +=
    /// and never removed, so a second instance would attach a second set and each command would
    /// then run its handler twice.
    /// </summary>
    public class AllShareCommandHandler
    {
        /// <summary>
        /// The four handlers are created by field initializers, which run before the constructor
        /// body, so they already exist when their methods are turned into delegates below.
        /// </summary>
        private ContentsViewCommandHandler contentsHandler = new ContentsViewCommandHandler();
        private PlayerViewCommandHandler playerViewHandler = new PlayerViewCommandHandler();
        private PlayerControllerHandler playerControllerHandler = new PlayerControllerHandler();
        private LocalPlayerHandler localPlayerHandler = new LocalPlayerHandler();

        public AllShareCommandHandler()
        {
            // Both the pause binding and the play/pause binding call the same method, so they
            // share whatever that method does; changing it changes both commands.
            AllShareCommandBindings.Instance.cb_CMD_Pause.Executed += new ExecutedRoutedEventHandler(playerControllerHandler.COMMAND_PlayPause);
            AllShareCommandBindings.Instance.cb_CMD_Stop.Executed += new ExecutedRoutedEventHandler(playerControllerHandler.COMMAND_Stop);
            AllShareCommandBindings.Instance.cb_CMD_Mute.Executed += new ExecutedRoutedEventHandler(playerControllerHandler.COMMAND_Mute);
            AllShareCommandBindings.Instance.cb_CMD_PlayPause.Executed += new ExecutedRoutedEventHandler(playerControllerHandler.COMMAND_PlayPause);
            AllShareCommandBindings.Instance.cb_CMD_PlayNext.Executed += new ExecutedRoutedEventHandler(playerControllerHandler.COMMAND_PlayNext);
            AllShareCommandBindings.Instance.cb_CMD_PlayPrev.Executed += new ExecutedRoutedEventHandler(playerControllerHandler.COMMAND_PlayPrev);
            AllShareCommandBindings.Instance.cb_CMD_SetRepeatMode.Executed += new ExecutedRoutedEventHandler(playerControllerHandler.COMMAND_SetRepeatMode);
            // Refreshing the DMS list goes to the contents handler, whereas refreshing the DMR
            // list on the next line goes to the player controller handler, so the two refreshes
            // are handled by different objects.
            AllShareCommandBindings.Instance.cb_CMD_RefreshDMSList.Executed += new ExecutedRoutedEventHandler(contentsHandler.Command_RefreshDMSList);
            AllShareCommandBindings.Instance.cb_CMD_RefreshDMRList.Executed += new ExecutedRoutedEventHandler(playerControllerHandler.Command_RefreshDMRList);
            AllShareCommandBindings.Instance.cb_CMD_RefreshContentsList.Executed += new ExecutedRoutedEventHandler(contentsHandler.Command_RefreshContentsList);
            AllShareCommandBindings.Instance.cb_CMD_AddContentsToPlayer.Executed += new ExecutedRoutedEventHandler(contentsHandler.Command_AddContentsToPlayer);           
            // local player's command
            AllShareCommandBindings.Instance.cb_CMD_MovePositionForward.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_MovePositionForward);
            // Seeking, chapter, screen size, aspect ratio, subtitle sync and font, context-menu
            // pause and resume, full screen, exit and play-time commands all go to the single
            // local player handler, so any state they share lives in that one object.
            AllShareCommandBindings.Instance.cb_CMD_MovePositionBackward.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_MovePositionBackward);
            AllShareCommandBindings.Instance.cb_CMD_MoveToSelectedChapter.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_MoveToSelectedChapter);
            AllShareCommandBindings.Instance.cb_CMD_AdjustScreenToHalfSize.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_AdjustScreenToHalfSize);
            AllShareCommandBindings.Instance.cb_CMD_AdjustScreenToNormalSize.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_AdjustScreenToNormalSize);
            AllShareCommandBindings.Instance.cb_CMD_FitToScreenSize.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_FitToScreenSize);
            AllShareCommandBindings.Instance.cb_CMD_SetScreenRatioDefault.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_SetScreenRatioDefault);
            AllShareCommandBindings.Instance.cb_CMD_SetScreenRatioNormal.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_SetScreenRatioNormal);
            AllShareCommandBindings.Instance.cb_CMD_SetScreenRatioWide.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_SetScreenRatioWide);
            AllShareCommandBindings.Instance.cb_CMD_SetSubtitleSyncFaster.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_SetSubtitleSyncFaster);
            AllShareCommandBindings.Instance.cb_CMD_SetSubtitleSyncSlower.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_SetSubtitleSyncSlower);
            AllShareCommandBindings.Instance.cb_CMD_SetSubtitleFontLarger.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_SetSubtitleFontLarger);
            AllShareCommandBindings.Instance.cb_CMD_SetSubtitleFontSmaller.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_SetSubtitleFontSmaller);
            AllShareCommandBindings.Instance.cb_CMD_SetDefaultSubtitle.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_SetDefaultSubtitle);
            AllShareCommandBindings.Instance.cb_CMD_PauseByContenxtMenu.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_PauseByContenxtMenu);
            AllShareCommandBindings.Instance.cb_CMD_ResumeByContextMenu.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_ResumeByContextMenu);
            AllShareCommandBindings.Instance.cb_CMD_ChangeFullScreenMode.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_ChangeFullScreenMode);
            AllShareCommandBindings.Instance.cb_CMD_LocalPlayer_Exit.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_LocalPlayer_Exit);
            AllShareCommandBindings.Instance.cb_CMD_SetPlayTime.Executed += new ExecutedRoutedEventHandler(localPlayerHandler.COMMAND_SetPlayTime);
            
            //ViewCommands
            AllShareCommandBindings.Instance.cb_CMD_SendAllContentsToPlayer.Executed +=new ExecutedRoutedEventHandler(playerViewHandler.COMMAND_SendAllContentsToPlayer);
            // Sending all or selected contents, and playing the current media on a target player,
            // go to the player view handler; the remaining view commands below go to the contents
            // handler.
            AllShareCommandBindings.Instance.cb_CMD_SendSelectedContentsToPlayer.Executed += new ExecutedRoutedEventHandler(playerViewHandler.COMMAND_SendSelectedContentsToPlayer);
            AllShareCommandBindings.Instance.cb_CMD_PlayCurrentMediaOnTargetPlayer.Executed += new ExecutedRoutedEventHandler(playerViewHandler.COMMAND_PlayCurrentMediaOnTargetPlayer);
            AllShareCommandBindings.Instance.cb_CMD_SaveToMyDevice.Executed += new ExecutedRoutedEventHandler(contentsHandler.COMMAND_SaveToMyDevice);
            AllShareCommandBindings.Instance.cb_CMD_SendToDevice.Executed += new ExecutedRoutedEventHandler(contentsHandler.COMMAND_SendToDevice);
            AllShareCommandBindings.Instance.cb_CMD_PlayContentsToPlayerScreen.Executed += new ExecutedRoutedEventHandler(contentsHandler.COMMAND_PlayContentsToPlayerScreen);
            AllShareCommandBindings.Instance.cb_CMD_PlayContentsOnMyComputers.Executed += new ExecutedRoutedEventHandler(contentsHandler.COMMAND_PlayContentsOnMyComputers);
            // A command added to the bindings singleton needs its own line here, or executing it
            // reaches no handler through this class.
            AllShareCommandBindings.Instance.cb_CMD_OpenLibrarySettingPopup.Executed += new ExecutedRoutedEventHandler(contentsHandler.COMMAND_OpenLibrarySettingPopup);                        
        }
    }
}
