/*
 * Mirrors the selected player model's play list as an observable collection of
 * MediaElementViewModel wrappers for a WPF view, and passes the view's play-list actions back to
 * the models. The constructor hooks the main model's selected-player and refresh events. On a
 * player change, the item subscriptions move from the old player to the new one and the collection
 * is rebuilt on the application dispatcher. Add, remove, move and sort requests go to a player
 * model, and the collection follows that model's item events, except remove-all, which clears it
 * at once. Each collection change re-evaluates the send-to-device button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;  //CollectionChanged Event arg class
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;

using Common.Util;
using AllShare;
using AllShare.Media.Player;
using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Models.Setting;
using AllShareCore.Models.Event;
using UI;


namespace AllSharePlayer.PlayerViewModels
{
    public class PlayListViewModel : ViewModelBase
    {
        #region Field
        /*-----------------------------------------------------------------------------

         *              Field

         -----------------------------------------------------------------------------*/

        private PlayerMainViewModel mainVM;
        /// <summary>
        /// The player whose item and connection events this view model listens to. It is swapped
        /// only in OnSelectedPlayerChanged; the public action methods instead read
        /// PlayerMainModel.Instance.SelectedPlayer into locals of the same name.
        /// </summary>
        PlayerElementModel _SelectedPlayerM;
        /// <summary>
        /// Set to true after items are added or moved through this view model. Nothing here sets it
        /// back to false, and its setter notifies even when the value is unchanged.
        /// </summary>
        private bool isPlayListCollectionChanged;
        private bool isItemsAdded = false;


        #endregion

        #region Property

        /*-----------------------------------------------------------------------------

         *              Property

         -----------------------------------------------------------------------------*/
        public bool IsPlayListCollectionChanged
        {
            set { isPlayListCollectionChanged = value; OnPropertyChanged("IsPlayListCollectionChanged"); }
            get { return isPlayListCollectionChanged; }
        }

        public bool IsItemsAdded
        {
            set 
            {
                // Equal values are skipped, so repeated add events raise one notification until a
                // player change resets the flag to false.
                if (this.isItemsAdded == value)
                    return;

                this.isItemsAdded = value;
                OnPropertyChanged("IsItemsAdded"); 
            }
            get 
            {
                return isItemsAdded; 
            }
        }

        /// <summary>
        /// Pushed in by PlayerMainViewModel.SetIsAvailablePlayer, which sets it true only when the
        /// player list holds more than one player.
        /// </summary>
        private bool isAvailablePlayer = false;
        public bool IsAvailablePlayer
        {
            get { return isAvailablePlayer; }
            set
            {
                if (isAvailablePlayer != value)
                {
                    isAvailablePlayer = value;
                    OnPropertyChanged("IsAvailablePlayer");
                }
            }
        }

        public bool IsConnectedPlayer
        {
            // Reads through the tracked player, so it follows player changes.
            // OnSelectedPlayerChanged raises its notification after the swap, and
            // connection-status events are relayed by property name.
            get { return _SelectedPlayerM.IsConnectedPlayer; }
        }


        private ObservableCollection<MediaElementViewModel> playList = new ObservableCollection<MediaElementViewModel>();
        public ObservableCollection<MediaElementViewModel> PlayList
        {
            get
            {
                return playList;
            }
            // The CollectionChanged handler is attached in the constructor to the initial
            // collection only. A collection assigned here is neither hooked nor announced to
            // bindings.
            set
            {
                playList = value;
            }
        }

        MediaElementViewModel selectedItem;
        public MediaElementViewModel SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        private bool onRefresh;

        /// <summary>
        /// True only while COMMAND_RefreshPlayList runs its refresh call; the cancel command only
        /// lowers it.
        /// </summary>
        public bool OnRefresh
        {
            get { return onRefresh; }
            set { onRefresh = value; OnPropertyChanged("OnRefresh"); }
        }

        #endregion

        #region Constructor

        /*-----------------------------------------------------------------------------

         *              Constructor

         -----------------------------------------------------------------------------*/
        public PlayListViewModel(PlayerMainViewModel vm)
        {
            this.mainVM = vm;
            // With a null main view model the constructor returns before subscribing anything, and
            // the tracked player stays null.
            if (mainVM == null)
                return;

            PlayerMainModel playerMainModel = this.mainVM.getModel();
            this._SelectedPlayerM = playerMainModel.SelectedPlayer; // 생성시 현재 선택된 Player로 초기화.
            // Only the initial player's batch PlayItemsAdded event is hooked here. The per-item
            // add and remove handlers and the connection-status relay are attached only in
            // OnSelectedPlayerChanged.
            playerMainModel.SelectedPlayerChangedInit += this.OnSelectedPlayerChanged;
            playerMainModel.RefreshPlayList += this.OnPlayListRefreshed;

            this._SelectedPlayerM.PlayItemsAdded += this.OnPlayItemsAdded;

            // Any add, remove or clear on the collection re-evaluates the send-to-device button.
            this.PlayList.CollectionChanged += new NotifyCollectionChangedEventHandler(this.PlayList_CollectionChanged);
        }

        protected override void OnDispose()
        {
            this.mainVM.getModel().SelectedPlayerChangedInit -= this.OnSelectedPlayerChanged;
            this.mainVM.getModel().RefreshPlayList -= this.OnPlayListRefreshed;

            this._SelectedPlayerM.PlayItemsAdded -= this.OnPlayItemsAdded;
            // A new delegate built from the same target and method still detaches the handler
            // added in the constructor, because delegate equality compares target and method.
            this.PlayList.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.PlayList_CollectionChanged);


            // Each item view model is disposed before the collection is emptied. This happens
            // under the same lock on this collection that the event handlers take.
            ObservableCollection<MediaElementViewModel> removePlayList = this.PlayList;
            lock (removePlayList)
            {
                foreach (MediaElementViewModel playItemVM in removePlayList)
                {
                    playItemVM.Dispose();
                }

                this.PlayList.Clear();
            }

        }
        #endregion

        /// <summary>
        /// Fires once per add or remove, so a clear followed by a refill updates the button many
        /// times. The last call, with the final count, decides the state.
        /// </summary>
        private void PlayList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetSendToDeviceButtonStatus();
        }

        /// <summary>
        /// A null player is ignored, and the current subscriptions and list stay as they are.
        /// </summary>
        private void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            if (selectedPlayer == null)
                return;

            //자신의 이벤트핸들러 등록 해제.
            this._SelectedPlayerM.PlayItemsAdded -= this.OnPlayItemsAdded;
            // Removing a handler that was never added has no effect on a C# event. So this runs
            // the same on the first change, when only PlayItemsAdded was hooked.
            this._SelectedPlayerM.PlayItemAdded -= this.OnPlayItemAddedToPlayListModel;
            this._SelectedPlayerM.PlayItemRemoved -= this.OnPlayItemRemovedToPlayListModel;
            _SelectedPlayerM.PlayerConnectionStatusChanged -= this.OnPropertyChanged;


            //고유>>>>
            this._SelectedPlayerM = selectedPlayer;
            //Player라는 새로운 모델 객체를 갖는다.


            //선택당한 자신의 이벤트만 등록.
            this._SelectedPlayerM.PlayItemsAdded += this.OnPlayItemsAdded;
            // Per-item add and remove events from the new player now drive incremental updates.
            // Connection-status changes are re-raised as this view model's own property names
            // through OnPropertyChanged(object, string).
            this._SelectedPlayerM.PlayItemAdded += this.OnPlayItemAddedToPlayListModel;
            this._SelectedPlayerM.PlayItemRemoved += this.OnPlayItemRemovedToPlayListModel;
            _SelectedPlayerM.PlayerConnectionStatusChanged += this.OnPropertyChanged;
            //고유<<<<




            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
            delegate()
            {
                // Runs later on the application dispatcher, so the bound collection is rebuilt on
                // the UI thread from selectedPlayer.PlayList as it stands at that moment. The
                // added-items flag starts over for the new player.
                this.IsItemsAdded = false;

                ObservableCollection<MediaElementViewModel> selectedPlayList = this.PlayList;
                // Under the collection lock, the old wrappers are disposed and replaced by a new
                // wrapper for every media of the new player, then numbered 1 to n.
                lock (selectedPlayList)
                {
                    foreach (MediaElementViewModel playItemVM in selectedPlayList)
                    {
                        playItemVM.Dispose();
                    }
                    this.PlayList.Clear();

                    foreach (MediaElementModel media in selectedPlayer.PlayList)
                    {
                        this.PlayList.Add(new MediaElementViewModel(media));
                    }

                    SetPlayListNumbering();
                    
                }

                // The connection state now belongs to the new player, so bindings are told to read
                // it again.
                OnPropertyChanged("IsConnectedPlayer");
                SetSendToDeviceButtonStatus();
            }));
        }

        private void SetSendToDeviceButtonStatus()
        {
            // Enabled exactly when the list has at least one item. It goes through the
            // PlayerMainViewModel singleton, not the mainVM field.
            if (PlayList.Count > 0)
                PlayerMainViewModel.Instance.PlayerBottomToolAreaVM.SendToDeviceIsEnabled = true;
            else
                PlayerMainViewModel.Instance.PlayerBottomToolAreaVM.SendToDeviceIsEnabled = false;
        }

        /// <summary>
        /// Only raises the flag; the items themselves arrive through the per-item add event or a
        /// refresh.
        /// </summary>
        private void OnPlayItemsAdded(object sender, MediaElementListModel addedPlayItems)
        {
            this.IsItemsAdded = true;
        }

        /// <summary>
        /// Replaces the whole list with wrappers for the given media. Unlike the rebuild in
        /// OnSelectedPlayerChanged, this one is not queued to the dispatcher and runs on the thread
        /// that raises RefreshPlayList.
        /// </summary>
        private void OnPlayListRefreshed(object sender, MediaElementListModel _mediaList)
        {
            int mediaCnt = 0;
            MediaElementViewModel playItemVM;



            ObservableCollection<MediaElementViewModel> removePlayList = this.PlayList;
            lock (removePlayList)
            {
                foreach (MediaElementViewModel media in removePlayList)
                {
                    media.Dispose();
                }
                this.PlayList.Clear();


                foreach (MediaElementModel media in _mediaList)
                {
                    playItemVM = new MediaElementViewModel(media);
                    // The 0-based numbers set here are overwritten by SetPlayListNumbering below.
                    // For three media they go 0, 1, 2 and end as 1, 2, 3.
                    playItemVM.PlayItemNum = mediaCnt;
                    this.PlayList.Add(playItemVM);
                    mediaCnt++;
                }

                SetPlayListNumbering();

            }
        }

        private void OnPlayItemAddedToPlayListModel(object sender, MediaElementModel playItem)
        {
            IsItemsAdded = true;

            MediaElementViewModel playItemVM = new MediaElementViewModel(playItem);
            lock (this.PlayList)
                this.PlayList.Add(playItemVM);
            // Count is read after the append, so the new item gets its 1-based position at the
            // end. A list of four becomes five, and the new item gets 5.
            playItemVM.PlayItemNum = this.PlayList.Count;

            this.IsPlayListCollectionChanged = true;
        }

        private void OnPlayItemRemovedToPlayListModel(object sender, MediaElementModel playItem)
        {
            // A null item is ignored.
            if (playItem == null)
                return;

            // Numbers are recomputed afterwards even if nothing matched; removing the second of
            // three items leaves 1 and 2.
            lock (this.PlayList)
            {
                // Matches by PlayItemID and removes only the first match. The break is required:
                // changing the collection while its foreach enumerator is live makes the next step
                // throw InvalidOperationException.
                foreach (MediaElementViewModel tempPlayItem in this.PlayList)
                    if (tempPlayItem.PlayItemID == playItem.PlayItemID)
                    {
                        tempPlayItem.Dispose();
                        this.PlayList.Remove(tempPlayItem);
                        break;
                    }


                //각 아이템별 넘버링 조장. 
                SetPlayListNumbering();
            }
        }

        private void SetPlayListNumbering()
        {
            // Numbers start at 1 in collection order and overwrite any earlier value.
            int cnt = 1;

            foreach (MediaElementViewModel playItem in this.PlayList)
                playItem.PlayItemNum = cnt++;
        }

        /// <summary>
        /// Adds the model of each selected wrapper to the target player, then makes that player the
        /// selected one by its DeviceUDN. The foreach casts each entry of SelectedItems to
        /// MediaElementViewModel.
        /// </summary>
        public void AddSelectedItemsToPlayer(PlayerElementModel targetPlayer, System.Collections.IList SelectedItems)
        {
            foreach (MediaElementViewModel media in SelectedItems)
            {
                targetPlayer.AddMediaElement(media.GetModel());
            }

            PlayerMainModel.Instance.PlayerListM.SetSelectedPlayer(targetPlayer.DeviceUDN);
            IsPlayListCollectionChanged = true;
        }

        /// <summary>
        /// Collects the models of the selected wrappers and hands them to the currently selected
        /// player, together with the remove-all flag.
        /// </summary>
        public void RemoveSelectedPlayItems(System.Collections.IList SelectedItems, bool RemoveAll)
        {
            PlayerElementModel _SelectedPlayerM = PlayerMainModel.Instance.SelectedPlayer;
            MediaElementListModel removingItems = new MediaElementListModel();

            
            foreach (MediaElementViewModel media in SelectedItems)
            {
                removingItems.Add(media.GetModel());
            }


            // With RemoveAll the wrappers are disposed and cleared here at once. Otherwise the
            // list shrinks only as the player raises PlayItemRemoved for each item.
            if (RemoveAll)
            {
                

                ObservableCollection<MediaElementViewModel> removePlayList = this.PlayList;
                lock (removePlayList)
                {
                    foreach (MediaElementViewModel playItemVM in removePlayList)
                    {
                        playItemVM.Dispose();
                    }
                    this.PlayList.Clear();
                }
            }

            _SelectedPlayerM.RemovePlayListItems(removingItems, RemoveAll);

        }

        public void MoveSelectedPlayItems(System.Collections.IList SelectedItems, int moveIndex)
        {
            // Accepts 0 through Count, where Count means after the last item. With five items, 0
            // to 5 pass, while -1 or 6 return with no effect.
            if (moveIndex < 0 || moveIndex > (this.PlayList.Count))
                return;

            PlayerElementModel _SelectedPlayerM = PlayerMainModel.Instance.SelectedPlayer;
            MediaElementListModel movingItems = new MediaElementListModel();


            foreach (MediaElementViewModel media in SelectedItems)
            {
                movingItems.Add(media.GetModel());
            }

            // The player model reorders its own list; this collection is not reordered here.
            _SelectedPlayerM.MovePlayListItems(movingItems, moveIndex);

            IsPlayListCollectionChanged = true;
        }

        #region IPropertyChanged Interface

        /// <summary>
        /// Adapter with the (sender, name) event signature, used for the player's connection-status
        /// event. It re-raises the given name as this view model's change notification.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #endregion



        #region Command

        #region CMD_RefreshPlayList

        RelayCommand cmd_RefreshPlayList;
        public ICommand CMD_RefreshPlayList
        {
            get
            {
                // The command is created on first read, and the same instance is returned
                // afterwards; the other commands follow this pattern.
                if (cmd_RefreshPlayList == null)
                {
                    cmd_RefreshPlayList = new RelayCommand(param => COMMAND_RefreshPlayList());
                }

                return cmd_RefreshPlayList;
            }
        }

        public void COMMAND_RefreshPlayList()
        {
            // OnRefresh goes true before and false after the RefreshPlayList(true) call on the
            // globally selected player, so both notifications come from this one call.
            this.OnRefresh = true;

            PlayerMainModel.Instance.SelectedPlayer.RefreshPlayList(true);
            this.OnRefresh = false;
        }
        #endregion

        #region CMD_CancelRefreshPlayList

        RelayCommand cmd_CancelRefreshPlayList;
        public ICommand CMD_CancelRefreshPlayList
        {
            get
            {
                if (cmd_CancelRefreshPlayList == null)
                {
                    cmd_CancelRefreshPlayList = new RelayCommand(param => COMMAND_CancelRefreshPlayList());
                }

                return cmd_CancelRefreshPlayList;
            }
        }

        public void COMMAND_CancelRefreshPlayList()
        {
            this.OnRefresh = false; ;
        }
        #endregion

        #region CMD_PlaySelectedItem

        RelayCommand cmd_PlaySelectedItem;
        public ICommand CMD_PlaySelectedItem
        {
            get
            {
                if (cmd_PlaySelectedItem == null)
                {
                    cmd_PlaySelectedItem = new RelayCommand(param => COMMAND_PlaySelectedItem(param));
                }

                return cmd_PlaySelectedItem;
            }
        }

        public void COMMAND_PlaySelectedItem(object obj)
        {
            // Expects the list item control that was used; its Content must be the item's view
            // model, and anything else is ignored.
            UI.Controls.MultiSelectListViewItem itemUI = obj as UI.Controls.MultiSelectListViewItem;
            if (itemUI == null)
                return;

            MediaElementViewModel itemVM = itemUI.Content as MediaElementViewModel;
            if (itemVM != null)
                PlaySelectedItem(itemVM);
        }

        public void PlaySelectedItem(MediaElementViewModel playItemVM)
        {
            // Plays on the globally selected player, not the tracked field. Items with no model,
            // or that cannot play, are skipped.
            PlayerElementModel _SelectedPlayerM = PlayerMainModel.Instance.SelectedPlayer;
            MediaElementModel itemM = playItemVM.GetModel();
            if (itemM == null || !itemM.CanPlay)
                return;

            // Playback is stopped first only when a different media is current and the state is
            // neither INJECTED nor STOPPED. So choosing a second item while the first plays stops
            // the first, while choosing the current item goes straight to Play.
            if ((_SelectedPlayerM.PlayControlValues.CurrentMedia != itemM)
                && (_SelectedPlayerM.PlayControlValues.PlayState != PlayerState.INJECTED)
                && (_SelectedPlayerM.PlayControlValues.PlayState != PlayerState.STOPPED))
            {
                _SelectedPlayerM.PlayControlValues.Stop();
            }

            // A false result from Play shows an error popup with the player's error and the item
            // title.
            if (!_SelectedPlayerM.PlayControlValues.Play(itemM))
            {
                PlayerErrors.DisplayErrorPopup(_SelectedPlayerM.PlayControlValues.Error, itemM.Title);
            }
        }

        #endregion

        #region CMD_SortPlayList

        public void SortPlayList(String columnHeader, ListSortDirection sortDirection)
        {
            PlayerElementModel _SelectedPlayerM = PlayerMainModel.Instance.SelectedPlayer;
            // The selected player model does the sorting by column header and direction; the
            // collection here changes only through that model's events.
            _SelectedPlayerM.SortPlayList(columnHeader, sortDirection);
        }

        #endregion

        public void PlaySelectedItem()
        {
            // Same flow as PlaySelectedItem(MediaElementViewModel), applied to SelectedItem; does
            // nothing when nothing is selected.
            if (SelectedItem != null)
            {
                PlayerElementModel _SelectedPlayerM = PlayerMainModel.Instance.SelectedPlayer;
                MediaElementModel selectedMedia = this.SelectedItem.GetModel();
                if (selectedMedia == null || !selectedMedia.CanPlay)
                    return;
                if ((_SelectedPlayerM.PlayControlValues.CurrentMedia != selectedMedia)
                    && (_SelectedPlayerM.PlayControlValues.PlayState != PlayerState.INJECTED)
                    && (_SelectedPlayerM.PlayControlValues.PlayState != PlayerState.STOPPED))
                {
                    _SelectedPlayerM.PlayControlValues.Stop();
                }

                if (!_SelectedPlayerM.PlayControlValues.Play(selectedMedia))
                {
                    PlayerErrors.DisplayErrorPopup(_SelectedPlayerM.PlayControlValues.Error, selectedMedia.Title);
                }
            }
        }
        
        #endregion
    }
}
