/*
 * Code-behind for the playlist toolbar below the player, with delete, move-up and move-down
 * buttons. The constructor adds the shared command bindings for sending and adding contents. On
 * first load it finds the enclosing PlayerMainView and hooks its playlist ListView's item changes
 * and selection changes. Button enablement is recomputed from the selection count and the selected
 * indices. Delete also follows the playlist's IsEnabledDelete. The click handlers forward to the
 * playlist control and then re-check the top or bottom edge.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using AllShareCore.Commands;
using UI.Controls;
using UI.ViewUtil;

namespace AllSharePlayer.View
{
    /// <summary>
    /// PlayerBottomToolArea.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PlayerBottomToolArea : UserControl
    {
        private PlayerMainView _playerMainView = null;
        private MultiSelectListView _playList = null;

		public PlayerBottomToolArea()
		{
            this.InitializeComponent();
            // Adding the bindings to this control lets buttons inside it route these commands
            // through the shared handlers.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendAllContentsToPlayer);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendSelectedContentsToPlayer);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_AddContentsToPlayer);
            this.Loaded += new RoutedEventHandler(PlayerBottomToolArea_Loaded);
		}

        private void PlayerBottomToolArea_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself first, so the hooks are installed once even if the
            // control is loaded again.
            this.Loaded -= new RoutedEventHandler(PlayerBottomToolArea_Loaded);

            // The playlist is reached through the ancestor PlayerMainView. If no such ancestor
            // exists, nothing is hooked and the fields stay null.
            _playerMainView = Helper.FindByParentType(this, typeof(PlayerMainView)) as PlayerMainView;

            if (_playerMainView != null)
            {
                _playList = _playerMainView.uc_PlayList.ui_ListViewPlayList;
                if (_playList != null)
                {
                    ((INotifyCollectionChanged)_playList.Items).CollectionChanged += new NotifyCollectionChangedEventHandler(ui_ListViewPlayList_CollectionChanged);
                    _playList.SelectionChanged += new SelectionChangedEventHandler(ui_ListViewPlayList_SelectionChanged);
                }
            }
        }

        /// <summary>
        /// Only an emptied list is handled here, by disabling delete. Growth of the list leaves the
        /// buttons to the selection handler.
        /// </summary>
        private void ui_ListViewPlayList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_playList != null && _playList.Items.Count == 0)
            {
                this.ui_buttonDelete.IsEnabled = false;
            }
        }

        private void ui_ListViewPlayList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With one selected item the move buttons depend on its index. For example, with 5
            // items, index 0 enables only down, index 4 enables only up, and index 2 enables both.
            if (_playList.SelectedItems.Count == 1)
            {
                // A one-item list has nowhere to move, so only delete can be enabled.
                if (_playList.Items.Count == 1)
                {
                    this.ui_buttonDelete.IsEnabled = _playerMainView.uc_PlayList.IsEnabledDelete ? true : false;
                    this.ui_buttonUp.IsEnabled = false;
                    this.ui_buttonDown.IsEnabled = false;
                }
                else
                {
                    int selectedIndex = _playList.SelectedIndex;
                    if (selectedIndex == 0)
                    {
                        this.ui_buttonUp.IsEnabled = false;
                        this.ui_buttonDown.IsEnabled = true;
                    }
                    else if (selectedIndex == _playList.Items.Count - 1)
                    {
                        this.ui_buttonUp.IsEnabled = true;
                        this.ui_buttonDown.IsEnabled = false;
                    }
                    else
                    {
                        this.ui_buttonUp.IsEnabled = true;
                        this.ui_buttonDown.IsEnabled = true;
                    }

                    this.ui_buttonDelete.IsEnabled = _playerMainView.uc_PlayList.IsEnabledDelete ? true : false;
                }
            }
            else if (_playList.SelectedItems.Count > 1)
            {
                this.ui_buttonDelete.IsEnabled = _playerMainView.uc_PlayList.IsEnabledDelete ? true : false;

                // When the whole list is selected, moving changes nothing, so both move buttons
                // are disabled.
                if (_playList.SelectedItems.Count == _playList.Items.Count)
                {
                    this.ui_buttonUp.IsEnabled = false;
                    this.ui_buttonDown.IsEnabled = false;
                }
                else
                {
                    // Up is disabled as soon as one selected item is at index 0. For example, with
                    // 5 items and {1, 4} selected, up stays enabled and down is disabled.
                    bool blsTopFirst = false;
                    foreach (object obj in _playList.SelectedItems)
                    {
                        int idx = _playList.Items.IndexOf(obj);
                        if (idx == 0)
                        {
                            blsTopFirst = true;
                            break;
                        }
                    }
                    this.ui_buttonUp.IsEnabled = !blsTopFirst;

                    bool blsBottomFirst = false;
                    foreach (object obj in _playList.SelectedItems)
                    {
                        int idx = _playList.Items.IndexOf(obj);
                        if (idx == _playList.Items.Count - 1)
                        {
                            blsBottomFirst = true;
                            break;
                        }
                    }
                    this.ui_buttonDown.IsEnabled = !blsBottomFirst;
                }
            }
            else
            {
                this.ui_buttonDelete.IsEnabled = false;
                this.ui_buttonUp.IsEnabled = false;
                this.ui_buttonDown.IsEnabled = false;
            }
        }

        private void ui_buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            // Relies on the Loaded handler having found the main view; otherwise _playerMainView
            // is null here.
            _playerMainView.uc_PlayList.RemoveSelectedItems();
        }

        private void ui_buttonUp_Click(object sender, RoutedEventArgs e)
        {
            // Moves the selected items up, then re-checks whether one has reached index 0 so that
            // up can be disabled. Down is left as it was.
            _playerMainView.uc_PlayList.OnMovePlayItemsToUpward(null, null);

            bool blsTopFirst = false;
            foreach (object obj in _playList.SelectedItems)
            {
                int idx = _playList.Items.IndexOf(obj);
                if (idx == 0)
                {
                    blsTopFirst = true;
                    break;
                }
            }
            this.ui_buttonUp.IsEnabled = !blsTopFirst;
        }

        private void ui_buttonDown_Click(object sender, RoutedEventArgs e)
        {
            // Moves the selected items down, then re-checks whether one has reached the last index
            // so that down can be disabled. Up is left as it was.
            _playerMainView.uc_PlayList.OnMovePlayItemsToDownward(null, null);

            bool blsBottomFirst = false;
            foreach (object obj in _playList.SelectedItems)
            {
                int idx = _playList.Items.IndexOf(obj);
                if (idx == _playList.Items.Count - 1)
                {
                    blsBottomFirst = true;
                    break;
                }
            }
            this.ui_buttonDown.IsEnabled = !blsBottomFirst;
        }
    }
}
