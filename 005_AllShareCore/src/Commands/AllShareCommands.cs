/*
 * Declares the program's routed UI commands as static objects and keeps one shared set of command
 * bindings for them. Each RoutedUICommand is built from display text, a name and this owner type,
 * with no input gestures, so no key or mouse shortcut comes from this class. A command does
 * nothing until an element on its route has a CommandBinding for it in its CommandBindings, with
 * an Executed handler attached. AllShareCommandBindings supplies those binding objects from a
 * lazily created singleton. A CommandBinding matches its command by object identity, so callers
 * must raise the same static instances that the bindings were built from.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace AllShareCore.Commands
{
    /// <summary>
    /// Holds the command instances. Static field initializers run once, when the type is first
    /// used, so every reference in the program sees the same objects. The fields are public and
    /// writable. If a field is given a new command after AllShareCommandBindings.Instance exists,
    /// the existing binding still points at the old object, and the new command finds no binding
    /// here.
    /// </summary>
    public class AllShareCommands
    {
        /// <summary>
        /// The first argument becomes the command's Text, which a MenuItem or similar control shows
        /// when it has no header of its own. The second argument is the command's Name.
        /// </summary>
        public static RoutedUICommand CMD_Pause = new RoutedUICommand("Pause", "PauseButton", typeof(AllShareCommands));
        public static RoutedUICommand CMD_Stop = new RoutedUICommand("Stop", "StopButton", typeof(AllShareCommands));
        public static RoutedUICommand CMD_Mute = new RoutedUICommand("Mute", "MuteButton", typeof(AllShareCommands));
        /// <summary>
        /// PlayPause, PlayNext and PlayPrev use the same string for Text and Name, so any control
        /// that falls back to Text displays that identifier as it is.
        /// </summary>
        public static RoutedUICommand CMD_PlayPause = new RoutedUICommand("PlayPause", "PlayPause", typeof(AllShareCommands));
        public static RoutedUICommand CMD_PlayNext = new RoutedUICommand("PlayNext", "PlayNext", typeof(AllShareCommands));
        public static RoutedUICommand CMD_PlayPrev = new RoutedUICommand("PlayPrev", "PlayPrev", typeof(AllShareCommands));
        /// <summary>
        /// Text and Name differ here ("Repeat" and "RepeatMode"). Handlers find a command by its
        /// object, not by either string, so neither string has to match anything else.
        /// </summary>
        public static RoutedUICommand CMD_SetRepeatMode = new RoutedUICommand("Repeat", "RepeatMode", typeof(AllShareCommands));
        public static RoutedUICommand CMD_ChangeFullScreenMode = new RoutedUICommand("FullScreen", "FullScreen", typeof(AllShareCommands));
        public static RoutedUICommand CMD_LocalPlayer_Exit = new RoutedUICommand("Exit", "ExitPlay", typeof(AllShareCommands));
        /// <summary>
        /// Neither this command nor the seek and chapter commands below carries a value of its own.
        /// Any target time or chapter has to travel as the CommandParameter passed when the command
        /// is raised.
        /// </summary>
        public static RoutedUICommand CMD_SetPlayTime = new RoutedUICommand("PlayTime", "PlayTime", typeof(AllShareCommands));
        public static RoutedUICommand CMD_MovePositionForward = new RoutedUICommand("MovePositionForward", "MovePositionForward", typeof(AllShareCommands));
        public static RoutedUICommand CMD_MovePositionBackward = new RoutedUICommand("MovePositionBackward", "MovePositionBackward", typeof(AllShareCommands));
        public static RoutedUICommand CMD_MoveToSelectedChapter = new RoutedUICommand("MoveToSelectedChapter", "MoveToSelectedChapter", typeof(AllShareCommands));
        public static RoutedUICommand CMD_AdjustScreenToHalfSize = new RoutedUICommand("AdjustScreenToHalfSize", "AdjustScreenToHalfSize", typeof(AllShareCommands));
        public static RoutedUICommand CMD_AdjustScreenToNormalSize = new RoutedUICommand("AdjustScreenToNormalSize", "AdjustScreenToNormalSize", typeof(AllShareCommands));
        public static RoutedUICommand CMD_FitToScreenSize = new RoutedUICommand("FitToScreenSize", "FitToScreenSize", typeof(AllShareCommands));
        public static RoutedUICommand CMD_SetScreenRatioDefault = new RoutedUICommand("SetScreenRatioDefault", "SetScreenRatioDefault", typeof(AllShareCommands));
        public static RoutedUICommand CMD_SetScreenRatioNormal = new RoutedUICommand("SetScreenRatioNormal", "SetScreenRatioNormal", typeof(AllShareCommands));
        public static RoutedUICommand CMD_SetScreenRatioWide = new RoutedUICommand("SetScreenRatioWide", "SetScreenRatioWide", typeof(AllShareCommands));
        public static RoutedUICommand CMD_SetSubtitleSyncFaster = new RoutedUICommand("SetSubtitleSyncFaster", "SetSubtitleSyncFaster", typeof(AllShareCommands));
        public static RoutedUICommand CMD_SetSubtitleSyncSlower = new RoutedUICommand("SetSubtitleSyncSlower", "SetSubtitleSyncSlower", typeof(AllShareCommands));
        public static RoutedUICommand CMD_SetSubtitleFontLarger = new RoutedUICommand("SetSubtitleFontLarger", "SetSubtitleFontLarger", typeof(AllShareCommands));
        public static RoutedUICommand CMD_SetSubtitleFontSmaller = new RoutedUICommand("SetSubtitleFontSmaller", "SetSubtitleFontSmaller", typeof(AllShareCommands));
        public static RoutedUICommand CMD_SetDefaultSubtitle = new RoutedUICommand("SetDefaultSubtitle", "SetDefaultSubtitle", typeof(AllShareCommands));

        //[For Share Play]
        public static RoutedUICommand CMD_PauseByContenxtMenu = new RoutedUICommand("CMD_PauseByContenxtMenu", "CMD_PauseByContenxtMenu", typeof(AllShareCommands));
        /// <summary>
        /// In this group Text is the same string as the field name, including the CMD_ prefix, so
        /// that identifier is what a control shows if it relies on the command's Text.
        /// </summary>
        public static RoutedUICommand CMD_ResumeByContextMenu = new RoutedUICommand("CMD_ResumeByContextMenu", "CMD_ResumeByContextMenu", typeof(AllShareCommands));
        public static RoutedUICommand CMD_AddContentsToPlayer = new RoutedUICommand("CMD_AddContentsToPlayer", "CMD_AddContentsToPlayer", typeof(AllShareCommands));
        public static RoutedUICommand CMD_RefreshDMSList = new RoutedUICommand("RefreshDMSList", "RefreshDMSList", typeof(AllShareCommands));
        public static RoutedUICommand CMD_RefreshDMRList = new RoutedUICommand("RefreshDMRList", "RefreshDMRList", typeof(AllShareCommands));

        public static RoutedUICommand CMD_RefreshContentsList = new RoutedUICommand("CMD_RefreshContentsList", "CMD_RefreshContentsList", typeof(AllShareCommands));

        public static RoutedUICommand CMD_SendAllContentsToPlayer = new RoutedUICommand("CMD_SendAllContentsToPlayer", "CMD_SendAllContentsToPlayer", typeof(AllShareCommands));
        /// <summary>
        /// Which items count as selected is not part of the command object. The handler has to read
        /// the selection itself, or receive it as the CommandParameter.
        /// </summary>
        public static RoutedUICommand CMD_SendSelectedContentsToPlayer = new RoutedUICommand("CMD_SendSelectedContentsToPlayer", "CMD_SendSelectedContentsToPlayer", typeof(AllShareCommands));
        public static RoutedUICommand CMD_PlayCurrentMediaOnTargetPlayer = new RoutedUICommand("CMD_PlayCurrentMediaOnTargetPlayer", "CMD_PlayCurrentMediaOnTargetPlayer", typeof(AllShareCommands));

        public static RoutedUICommand CMD_SaveToMyDevice = new RoutedUICommand("CMD_SaveToMyDevice", "CMD_SaveToMyDevice", typeof(AllShareCommands));
        public static RoutedUICommand CMD_SendToDevice = new RoutedUICommand("CMD_SendToDevice", "CMD_SendToDevice", typeof(AllShareCommands));
        public static RoutedUICommand CMD_PlayContentsToPlayerScreen = new RoutedUICommand("CMD_PlayContentsToPlayerScreen", "CMD_PlayContentsToPlayerScreen", typeof(AllShareCommands));
        public static RoutedUICommand CMD_PlayContentsOnMyComputers = new RoutedUICommand("CMD_PlayContentsOnMyComputers", "CMD_PlayContentsOnMyComputers", typeof(AllShareCommands));

        public static RoutedUICommand CMD_OpenLibrarySettingPopup = new RoutedUICommand("CMD_OpenLibrarySettingPopup", "CMD_OpenLibrarySettingPopup", typeof(AllShareCommands));
        public static RoutedUICommand CMD_OpenAccessSettingPopup = new RoutedUICommand("CMD_OpenAccessSettingPopup", "CMD_OpenAccessSettingPopup", typeof(AllShareCommands));

        // The library views' shortcut commands (F5, Backspace, Delete, F2): the ones of UI.ViewUtil.ShortcutsKey.
        public static RoutedCommand ContentListRefresh = UI.ViewUtil.ShortcutsKey.ContentListRefresh;
        /// <summary>
        /// These four are plain RoutedCommand, not RoutedUICommand, so they have no Text. The
        /// assignment stores a reference to the ShortcutsKey objects. A binding made for either
        /// name therefore handles both, and any InputGestures registered on the ShortcutsKey
        /// commands apply here too.
        /// </summary>
        public static RoutedCommand BackToSearch = UI.ViewUtil.ShortcutsKey.BackToSearch;
        public static RoutedCommand LibraryPlayListRemove = UI.ViewUtil.ShortcutsKey.LibraryPlayListRemove;
        public static RoutedCommand LibraryPlayListRename = UI.ViewUtil.ShortcutsKey.LibraryPlayListRename;

        /// <summary>
        /// These return to the RoutedUICommand pattern, and their bindings come last in
        /// AllShareCommandBindings.
        /// </summary>
        public static RoutedUICommand CMD_OpenLocalPlayer = new RoutedUICommand("CMD_OpenLocalPlayer", "CMD_OpenLocalPlayer", typeof(AllShareCommands));
        public static RoutedUICommand CMD_ResetLocalPlayerPlaylist = new RoutedUICommand("CMD_ResetLocalPlayerPlaylist", "CMD_ResetLocalPlayerPlaylist", typeof(AllShareCommands));
    }

    /// <summary>
    /// Lazily created singleton whose fields each wrap one command from AllShareCommands in a
    /// CommandBinding. The bindings start empty. WPF runs a command only after an Executed handler
    /// is attached and the binding is added to the CommandBindings of an element on the command's
    /// route. If Executed is set but CanExecute is not, WPF reports the command as executable.
    /// </summary>
    public class AllShareCommandBindings
    {
        /// <summary>
        /// Null until the first read of Instance, and only that getter assigns it.
        /// </summary>
        private static AllShareCommandBindings instance;

        public static AllShareCommandBindings Instance
        {
            get
            {
                // The null check and the creation both run inside the lock, so concurrent first
                // reads still create a single instance. Every later read also takes the lock. The
                // lock object is the Type object of this class.
                lock (typeof(AllShareCommandBindings))
                {
                    if (instance == null)
                        instance = new AllShareCommandBindings();
                    return instance;
                }
            }
        }

        // [For UI Control]
        public CommandBinding cb_CMD_Pause = new CommandBinding(AllShareCommands.CMD_Pause);
        /// <summary>
        /// Field initializers run in declaration order when the singleton is constructed. Each new
        /// CommandBinding keeps the command object it read from AllShareCommands at that moment.
        /// </summary>
        public CommandBinding cb_CMD_Stop = new CommandBinding(AllShareCommands.CMD_Stop);
        public CommandBinding cb_CMD_Mute = new CommandBinding(AllShareCommands.CMD_Mute);
        public CommandBinding cb_CMD_PlayPause = new CommandBinding(AllShareCommands.CMD_PlayPause);
        public CommandBinding cb_CMD_PlayNext = new CommandBinding(AllShareCommands.CMD_PlayNext);
        public CommandBinding cb_CMD_PlayPrev = new CommandBinding(AllShareCommands.CMD_PlayPrev);
        public CommandBinding cb_CMD_SetRepeatMode = new CommandBinding(AllShareCommands.CMD_SetRepeatMode);
        public CommandBinding cb_CMD_ChangeFullScreenMode = new CommandBinding(AllShareCommands.CMD_ChangeFullScreenMode);
        public CommandBinding cb_CMD_LocalPlayer_Exit = new CommandBinding(AllShareCommands.CMD_LocalPlayer_Exit);
        public CommandBinding cb_CMD_SetPlayTime = new CommandBinding(AllShareCommands.CMD_SetPlayTime);
        /// <summary>
        /// The DMR list refresh binding is placed with the player controls, and the DMS one with
        /// the share-play group. The grouping has no effect on routing.
        /// </summary>
        public CommandBinding cb_CMD_RefreshDMRList = new CommandBinding(AllShareCommands.CMD_RefreshDMRList);

        public CommandBinding cb_CMD_MovePositionForward = new CommandBinding(AllShareCommands.CMD_MovePositionForward);
        public CommandBinding cb_CMD_MovePositionBackward = new CommandBinding(AllShareCommands.CMD_MovePositionBackward);
        public CommandBinding cb_CMD_MoveToSelectedChapter = new CommandBinding(AllShareCommands.CMD_MoveToSelectedChapter);

        public CommandBinding cb_CMD_AdjustScreenToHalfSize = new CommandBinding(AllShareCommands.CMD_AdjustScreenToHalfSize);
        public CommandBinding cb_CMD_AdjustScreenToNormalSize = new CommandBinding(AllShareCommands.CMD_AdjustScreenToNormalSize);

        public CommandBinding cb_CMD_FitToScreenSize = new CommandBinding(AllShareCommands.CMD_FitToScreenSize);

        public CommandBinding cb_CMD_SetScreenRatioDefault = new CommandBinding(AllShareCommands.CMD_SetScreenRatioDefault);
        public CommandBinding cb_CMD_SetScreenRatioNormal = new CommandBinding(AllShareCommands.CMD_SetScreenRatioNormal);

        public CommandBinding cb_CMD_SetScreenRatioWide = new CommandBinding(AllShareCommands.CMD_SetScreenRatioWide);

        /// <summary>
        /// Faster and slower are separate bindings, so a handler meant to react to both must be
        /// attached to each.
        /// </summary>
        public CommandBinding cb_CMD_SetSubtitleSyncFaster = new CommandBinding(AllShareCommands.CMD_SetSubtitleSyncFaster);
        public CommandBinding cb_CMD_SetSubtitleSyncSlower = new CommandBinding(AllShareCommands.CMD_SetSubtitleSyncSlower);

        public CommandBinding cb_CMD_SetSubtitleFontLarger = new CommandBinding(AllShareCommands.CMD_SetSubtitleFontLarger);
        public CommandBinding cb_CMD_SetSubtitleFontSmaller = new CommandBinding(AllShareCommands.CMD_SetSubtitleFontSmaller);
        public CommandBinding cb_CMD_SetDefaultSubtitle = new CommandBinding(AllShareCommands.CMD_SetDefaultSubtitle);

        //[For Share Play]
        public CommandBinding cb_CMD_PauseByContenxtMenu = new CommandBinding(AllShareCommands.CMD_PauseByContenxtMenu);
        /// <summary>
        /// These bind the context-menu commands, not CMD_Pause, so raising CMD_Pause does not reach
        /// handlers attached here, and raising these does not reach handlers on cb_CMD_Pause.
        /// </summary>
        public CommandBinding cb_CMD_ResumeByContextMenu = new CommandBinding(AllShareCommands.CMD_ResumeByContextMenu);
        public CommandBinding cb_CMD_RefreshDMSList = new CommandBinding(AllShareCommands.CMD_RefreshDMSList);
        public CommandBinding cb_CMD_RefreshContentsList = new CommandBinding(AllShareCommands.CMD_RefreshContentsList);

        public CommandBinding cb_CMD_AddContentsToPlayer = new CommandBinding(AllShareCommands.CMD_AddContentsToPlayer);

        public CommandBinding cb_CMD_SendAllContentsToPlayer = new CommandBinding(AllShareCommands.CMD_SendAllContentsToPlayer);
        public CommandBinding cb_CMD_SendSelectedContentsToPlayer = new CommandBinding(AllShareCommands.CMD_SendSelectedContentsToPlayer);
        public CommandBinding cb_CMD_PlayCurrentMediaOnTargetPlayer = new CommandBinding(AllShareCommands.CMD_PlayCurrentMediaOnTargetPlayer);

        public CommandBinding cb_CMD_SaveToMyDevice = new CommandBinding(AllShareCommands.CMD_SaveToMyDevice);
        public CommandBinding cb_CMD_SendToDevice = new CommandBinding(AllShareCommands.CMD_SendToDevice);
        public CommandBinding cb_CMD_PlayContentsToPlayerScreen = new CommandBinding(AllShareCommands.CMD_PlayContentsToPlayerScreen);
        public CommandBinding cb_CMD_PlayContentsOnMyComputers = new CommandBinding(AllShareCommands.CMD_PlayContentsOnMyComputers);
        public CommandBinding cb_CMD_OpenLibrarySettingPopup = new CommandBinding(AllShareCommands.CMD_OpenLibrarySettingPopup);

        /// <summary>
        /// The last two bindings pair with the commands declared after the shortcut aliases. The
        /// aliases themselves get no binding in this class.
        /// </summary>
        public CommandBinding cb_CMD_OpenLocalPlayer = new CommandBinding(AllShareCommands.CMD_OpenLocalPlayer);
        public CommandBinding cb_CMD_ResetLocalPlayerPlaylist = new CommandBinding(AllShareCommands.CMD_ResetLocalPlayerPlaylist);
   }
}
