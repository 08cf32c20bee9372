/*
 * Defines the application's keyboard and mouse shortcuts as shared RoutedCommand instances. Each
 * one is created once in the static constructor with its name, FrameworkElement as owner type and
 * one or more input gestures. Views bind these commands to handlers, and a gesture reaches a
 * command only through bindings on the focused element or its ancestors. Several commands share
 * the same key, so which one runs for a key press depends on which of them the current screen
 * binds.
 */
using System.Windows;
using System.Windows.Input;

namespace UI.ViewUtil
{
    /// <summary>
    /// 단축키 클래스
    /// </summary>
    public class ShortcutsKey
    {
        /// <summary>
        /// General commands. SelectAll (Ctrl+A), Delete (Delete) and Info (Ctrl+I) share their keys
        /// with the playlist and content-list commands below, so a screen should bind only the one
        /// meant for its own context.
        /// </summary>
        public static RoutedCommand SelectAll;
        public static RoutedCommand Delete;
        public static RoutedCommand Info;
        public static RoutedCommand Help;


        /// <summary>
        /// Playlist commands, mostly on the same keys as the general and content-list ones.
        /// Separate objects let a playlist view handle those keys with its own handlers.
        /// </summary>
        public static RoutedCommand PlayListPlay;
        public static RoutedCommand PlayListSelectAll;
        public static RoutedCommand PlayListDelete;
        public static RoutedCommand PlayListRefresh;
        public static RoutedCommand PlayListInfo;


        /// <summary>
        /// Transport commands. Apart from Space for play and pause they use Ctrl or Ctrl+Alt with a
        /// key, which keeps them apart from the plain-key Player commands.
        /// </summary>
        public static RoutedCommand PlayControllerPlayPause;
        public static RoutedCommand PlayControllerPrev;
        public static RoutedCommand PlayControllerNext;
        public static RoutedCommand PlayControllerStop;
        public static RoutedCommand PlayControllerVolumeUp;
        public static RoutedCommand PlayControllerVolumeDown;
        public static RoutedCommand PlayControllerSeekBack;
        public static RoutedCommand PlayControllerSeekForward;


        /// <summary>
        /// Player commands. The plain arrow keys here mirror the Ctrl-arrow transport commands, and
        /// the font and sync commands use Alt, Ctrl or Shift with keys that no other group uses.
        /// </summary>
        public static RoutedCommand PlayerPrev;
        public static RoutedCommand PlayerNext;
        public static RoutedCommand PlayerVolumeUp;
        public static RoutedCommand PlayerVolumeDown;
        public static RoutedCommand PlayerFullScreen;
        public static RoutedCommand PlayerFullScreenExit;
        public static RoutedCommand PlayerBoldFont;
        public static RoutedCommand PlayerLargerFont;
        public static RoutedCommand PlayerSmallerFont;
        public static RoutedCommand PlayerSyncFaster;
        public static RoutedCommand PlayerSyncSlower;
        public static RoutedCommand PlayerSyncDefault;


        /// <summary>
        /// Content search commands on the usual Ctrl+X, Ctrl+V and Ctrl+C keys.
        /// </summary>
        public static RoutedCommand ContentSearchCut;
        public static RoutedCommand ContentSearchPaste;
        public static RoutedCommand ContentSearchCopy;

        /// <summary>
        /// LibraryPlayListRemove also uses the plain Delete key.
        /// </summary>
        public static RoutedCommand LibraryPlayListRename;
        public static RoutedCommand LibraryPlayListRemove;

        /// <summary>
        /// Content-list commands that repeat the Ctrl+I, F5, Delete and Ctrl+A keys of the general
        /// and playlist groups.
        /// </summary>
        public static RoutedCommand ContentListInfo;
        public static RoutedCommand ContentListRefresh;
        public static RoutedCommand ContentDelete;
        public static RoutedCommand ContentSelectAll;
        public static RoutedCommand BackToSearch;



        /// <summary>
        /// Runs once, before any field of the class is first read, so every command is already
        /// built when a view or XAML reference uses it. A field assigned without a gesture could
        /// still be raised from a button or from code, but not from the keyboard.
        /// </summary>
        static ShortcutsKey()
        {

            // SelectAll
            ShortcutsKey.SelectAll = new RoutedCommand("SelectAll", typeof(FrameworkElement));
            // Ctrl+A. ContentSelectAll and PlayListSelectAll carry the same gesture.
            ShortcutsKey.SelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));

                    //ShortcutsKey.Delete
            ShortcutsKey.Delete = new RoutedCommand("Delete", typeof(FrameworkElement));
            // Delete with no modifier, also attached to PlayListDelete, LibraryPlayListRemove and
            // ContentDelete.
            ShortcutsKey.Delete.InputGestures.Add(new KeyGesture(Key.Delete));
            //ShortcutsKey.Info
            ShortcutsKey.Info = new RoutedCommand("Info", typeof(FrameworkElement));
            // Ctrl+I, shared with PlayListInfo and ContentListInfo.
            ShortcutsKey.Info.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));

            //ShortcutsKey.Help
            ShortcutsKey.Help = new RoutedCommand("Help", typeof(FrameworkElement));
            // F1 with no modifier.
            ShortcutsKey.Help.InputGestures.Add(new KeyGesture(Key.F1));

            // playlist
            ShortcutsKey.PlayListPlay = new RoutedCommand("PlayListPlay", typeof(FrameworkElement));
            // Key.Return is the Enter key.
            ShortcutsKey.PlayListPlay.InputGestures.Add(new KeyGesture(Key.Return));

            //ShortcutsKey.PlayListSelectAll
            ShortcutsKey.PlayListSelectAll = new RoutedCommand("PlayListSelectAll", typeof(FrameworkElement));
            // Same Ctrl+A as SelectAll. As a separate object it fires only where a playlist
            // binding exists.
            ShortcutsKey.PlayListSelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));

            //ShortcutsKey.PlayListDelete
            ShortcutsKey.PlayListDelete = new RoutedCommand("PlayListDelete", typeof(FrameworkElement));
            ShortcutsKey.PlayListDelete.InputGestures.Add(new KeyGesture(Key.Delete));


            //ShortcutsKey.PlayListRefresh
            ShortcutsKey.PlayListRefresh = new RoutedCommand("PlayListRefresh", typeof(FrameworkElement));
            // F5 refresh, shared with ContentListRefresh.
            ShortcutsKey.PlayListRefresh.InputGestures.Add(new KeyGesture(Key.F5));

            //ShortcutsKey.PlayListInfo
            ShortcutsKey.PlayListInfo = new RoutedCommand("PlayListInfo", typeof(FrameworkElement));
            ShortcutsKey.PlayListInfo.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));

            //play controller
            ShortcutsKey.PlayControllerPlayPause = new RoutedCommand("PlayControllerPlayPause", typeof(FrameworkElement));
            // Space alone toggles play and pause, while Ctrl+Space below stops.
            ShortcutsKey.PlayControllerPlayPause.InputGestures.Add(new KeyGesture(Key.Space));

            //ShortcutsKey.PlayControllerPrev
            ShortcutsKey.PlayControllerPrev = new RoutedCommand("PlayControllerPrev", typeof(FrameworkElement));
            // Ctrl+Left and Ctrl+Right step tracks. The Player group uses the same arrows without
            // Ctrl.
            ShortcutsKey.PlayControllerPrev.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Control));

            //ShortcutsKey.PlayControllerNext
            ShortcutsKey.PlayControllerNext = new RoutedCommand("PlayControllerNext", typeof(FrameworkElement));
            ShortcutsKey.PlayControllerNext.InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.Control));


            //ShortcutsKey.PlayControllerStop
            ShortcutsKey.PlayControllerStop = new RoutedCommand("PlayControllerStop", typeof(FrameworkElement));
            // Ctrl+Space. It differs from play and pause only by the Ctrl key.
            ShortcutsKey.PlayControllerStop.InputGestures.Add(new KeyGesture(Key.Space, ModifierKeys.Control));

            //ShortcutsKey.PlayControllerVolumeUp
            ShortcutsKey.PlayControllerVolumeUp = new RoutedCommand("PlayControllerVolumeUp", typeof(FrameworkElement));
            // Ctrl+Up and Ctrl+Down change the volume.
            ShortcutsKey.PlayControllerVolumeUp.InputGestures.Add(new KeyGesture(Key.Up, ModifierKeys.Control));

            //ShortcutsKey.PlayControllerVolumeDown
            ShortcutsKey.PlayControllerVolumeDown = new RoutedCommand("PlayControllerVolumeDown", typeof(FrameworkElement));
            ShortcutsKey.PlayControllerVolumeDown.InputGestures.Add(new KeyGesture(Key.Down, ModifierKeys.Control));

            //ShortcutsKey.PlayControllerSeekBack
            ShortcutsKey.PlayControllerSeekBack = new RoutedCommand("PlayControllerSeekBack", typeof(FrameworkElement));
            // ModifierKeys are flags combined with `|`, so Alt and Ctrl must both be held with
            // Left for this seek.
            ShortcutsKey.PlayControllerSeekBack.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Alt | ModifierKeys.Control));

            //ShortcutsKey.PlayControllerSeekForward
            ShortcutsKey.PlayControllerSeekForward = new RoutedCommand("PlayControllerSeekForward", typeof(FrameworkElement));
            ShortcutsKey.PlayControllerSeekForward.InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.Alt | ModifierKeys.Control));


            //player
            //ShortcutsKey.PlayerPrev
            ShortcutsKey.PlayerPrev = new RoutedCommand("PlayerPrev", typeof(FrameworkElement));
            // Plain Left, without the Ctrl that PlayControllerPrev needs.
            ShortcutsKey.PlayerPrev.InputGestures.Add(new KeyGesture(Key.Left));

            //ShortcutsKey.PlayerNext
            ShortcutsKey.PlayerNext = new RoutedCommand("PlayerNext", typeof(FrameworkElement));
            ShortcutsKey.PlayerNext.InputGestures.Add(new KeyGesture(Key.Right));

            //ShortcutsKey.PlayerVolumeUp
            ShortcutsKey.PlayerVolumeUp = new RoutedCommand("PlayerVolumeUp", typeof(FrameworkElement));
            // Plain Up and Down, again without Ctrl.
            ShortcutsKey.PlayerVolumeUp.InputGestures.Add(new KeyGesture(Key.Up));

            //ShortcutsKey.PlayerVolumeDown
            ShortcutsKey.PlayerVolumeDown = new RoutedCommand("PlayerVolumeDown", typeof(FrameworkElement));
            ShortcutsKey.PlayerVolumeDown.InputGestures.Add(new KeyGesture(Key.Down));

            // ShortcutsKey.PlayerFullScreen
            ShortcutsKey.PlayerFullScreen = new RoutedCommand("PlayerFullScreen", typeof(FrameworkElement));
            // Alt+Enter enters full screen.
            ShortcutsKey.PlayerFullScreen.InputGestures.Add(new KeyGesture(Key.Return, ModifierKeys.Alt));


            //ShortcutsKey.PlayerFullScreenExit
            ShortcutsKey.PlayerFullScreenExit = new RoutedCommand("PlayerFullScreenExit", typeof(FrameworkElement));
            // Escape leaves full screen.
            ShortcutsKey.PlayerFullScreenExit.InputGestures.Add(new KeyGesture(Key.Escape));
            // A second gesture: a right mouse click also leaves full screen. InputGestures takes
            // any InputGesture, so key and mouse gestures can share one command.
            ShortcutsKey.PlayerFullScreenExit.InputGestures.Add(new MouseGesture(MouseAction.RightClick));

            //ShortcutsKey.PlayerBoldFont
            ShortcutsKey.PlayerBoldFont = new RoutedCommand("PlayerBoldFont", typeof(FrameworkElement));
            // Ctrl+B toggles bold.
            ShortcutsKey.PlayerBoldFont.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));

            //ShortcutsKey.PlayerLargerFont
            ShortcutsKey.PlayerLargerFont = new RoutedCommand("PlayerLargerFont", typeof(FrameworkElement));
            // Key.Prior is Page Up, so this is Alt+Page Up.
            ShortcutsKey.PlayerLargerFont.InputGestures.Add(new KeyGesture(Key.Prior, ModifierKeys.Alt));

            //ShortcutsKey.PlayerSmallerFont
            ShortcutsKey.PlayerSmallerFont = new RoutedCommand("PlayerSmallerFont", typeof(FrameworkElement));
            // Key.Next is Page Down, so this is Alt+Page Down.
            ShortcutsKey.PlayerSmallerFont.InputGestures.Add(new KeyGesture(Key.Next, ModifierKeys.Alt));

            //ShortcutsKey.PlayerSyncFaster
            ShortcutsKey.PlayerSyncFaster = new RoutedCommand("PlayerSyncFaster", typeof(FrameworkElement));
            // Shift with the period key, which gives '>' on a US layout.
            ShortcutsKey.PlayerSyncFaster.InputGestures.Add(new KeyGesture(Key.OemPeriod, ModifierKeys.Shift));

            //ShortcutsKey.PlayerSyncSlower
            ShortcutsKey.PlayerSyncSlower = new RoutedCommand("PlayerSyncSlower", typeof(FrameworkElement));
            // Shift with the comma key, which gives '<' on a US layout.
            ShortcutsKey.PlayerSyncSlower.InputGestures.Add(new KeyGesture(Key.OemComma, ModifierKeys.Shift));


            //ShortcutsKey.PlayerSyncDefault
            ShortcutsKey.PlayerSyncDefault = new RoutedCommand("PlayerSyncDefault", typeof(FrameworkElement));
            // Key.Oem2 is the '/?' key on a US layout, pressed with no modifier.
            ShortcutsKey.PlayerSyncDefault.InputGestures.Add(new KeyGesture(Key.Oem2));

            //library
            ShortcutsKey.ContentSearchCut = new RoutedCommand("ContentSearchCut", typeof(FrameworkElement));
            // The Ctrl+X, Ctrl+V and Ctrl+C gestures are the same keys a focused text box uses for
            // its own clipboard commands.
            ShortcutsKey.ContentSearchCut.InputGestures.Add(new KeyGesture(Key.X, ModifierKeys.Control));
            ShortcutsKey.ContentSearchPaste = new RoutedCommand("ContentSearchPaste", typeof(FrameworkElement));
            ShortcutsKey.ContentSearchPaste.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));
            ShortcutsKey.ContentSearchCopy = new RoutedCommand("ContentSearchCopy", typeof(FrameworkElement));
            ShortcutsKey.ContentSearchCopy.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));

            ShortcutsKey.LibraryPlayListRename = new RoutedCommand("LibraryPlayListRename", typeof(FrameworkElement));
            // F2 renames a library playlist.
            ShortcutsKey.LibraryPlayListRename.InputGestures.Add(new KeyGesture(Key.F2));
            ShortcutsKey.LibraryPlayListRemove = new RoutedCommand("LibraryPlayListRemove", typeof(FrameworkElement));
            // Delete again, the fourth command on this key.
            ShortcutsKey.LibraryPlayListRemove.InputGestures.Add(new KeyGesture(Key.Delete));

            ShortcutsKey.ContentListInfo = new RoutedCommand("ContentListInfo", typeof(FrameworkElement));
            ShortcutsKey.ContentListInfo.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));

            ShortcutsKey.ContentListRefresh = new RoutedCommand("ContentListRefresh", typeof(FrameworkElement));
            // F5, shared with PlayListRefresh.
            ShortcutsKey.ContentListRefresh.InputGestures.Add(new KeyGesture(Key.F5));

            ShortcutsKey.ContentDelete = new RoutedCommand("ContentDelete", typeof(FrameworkElement));
            ShortcutsKey.ContentDelete.InputGestures.Add(new KeyGesture(Key.Delete));

            ShortcutsKey.ContentSelectAll = new RoutedCommand("ContentSelectAll", typeof(FrameworkElement));
            // Ctrl+A again, shared with SelectAll and PlayListSelectAll.
            ShortcutsKey.ContentSelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));


            ShortcutsKey.BackToSearch = new RoutedCommand("BackToSearch", typeof(FrameworkElement));
            // Key.Back is the Backspace key.
            ShortcutsKey.BackToSearch.InputGestures.Add(new KeyGesture(Key.Back));
        }
    }
}
