/*
 * Keeps an observable list of MediaElementViewModel items that mirrors the play list of the
 * currently selected player, for binding by the player UI. The list is filled in the constructor
 * and rebuilt whenever the selected player changes or the model raises RefreshPlayList; single add
 * and remove events patch it in place. The handlers are attached to one player model at a time and
 * are moved to the new player on each change. Items are numbered from 1 by SetPlayListNumbering
 * after every rebuild or removal. The bottom tool area's SendToDevice button follows the list: it
 * is enabled only while the list has items. User actions such as add, remove, move, sort, refresh
 * and play are passed on to the selected player model, which then raises the events that update
 * this list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AllShare.Media.Player;
using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;
using UI.Dialogs;
using UI.Controls;

namespace AllSharePlayer.PlayerViewModels
{
    public class PlayListViewModel : ViewModelBase
    {
        #region private variable
        private PlayerMainViewModel mainVM = null;
        ObservableCollection<MediaElementViewModel> playList = new ObservableCollection<MediaElementViewModel>();

        #endregion

        #region Constructor

        /// <summary>
        /// A null view model returns early, leaving the instance with an empty list and no
        /// subscriptions.
        /// </summary>
        public PlayListViewModel(PlayerMainViewModel vm)
        {
            mainVM = vm;
            if (mainVM == null) return;

            PlayerMainModel model = mainVM.getModel();
            this._SelectedPlayerM = model.SelectedPlayer;

            // The initial player's items, item add, remove and connection events are hooked here
            // as in OnSelectedPlayerChanged, so the first player's list is reflected at once.
            model.SelectedPlayerChangedInit += new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            model.RefreshPlayList += new OnRefreshPlayList(OnPlayListRefreshed);
            _SelectedPlayerM.PlayItemsAdded += new OnMediaListAdded(OnPlayItemsAdded);
            _SelectedPlayerM.PlayItemAdded += new OnMediaElementAdded(OnPlayItemAddedToPlayListModel);
            _SelectedPlayerM.PlayItemRemoved += new OnMediaElementRemoved(OnPlayItemRemovedToPlayListModel);
            _SelectedPlayerM.PlayerConnectionStatusChanged += new OnPropertyChanged(OnPropertyChanged);
            foreach (MediaElementModel item in _SelectedPlayerM.PlayList)
            {
                this.PlayList.Add(new MediaElementViewModel(item));
            }
            SetPlayListNumbering();
            // Hooked only after the initial fill, so building the first list does not set the
            // SendToDevice button; later changes to the collection do.
            PlayList.CollectionChanged += new NotifyCollectionChangedEventHandler(PlayList_CollectionChanged);
        }

        /// <summary>
        /// Detaching with new delegate instances works because C# delegate equality compares target
        /// and method. Each item view model is disposed before the list is cleared.
        /// </summary>
        protected override void OnDispose()
        {

            mainVM.getModel().SelectedPlayerChangedInit -= new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            mainVM.getModel().RefreshPlayList -= new OnRefreshPlayList(OnPlayListRefreshed);
            _SelectedPlayerM.PlayItemsAdded -= new OnMediaListAdded(OnPlayItemsAdded);
            _SelectedPlayerM.PlayItemAdded -= new OnMediaElementAdded(OnPlayItemAddedToPlayListModel);
            _SelectedPlayerM.PlayItemRemoved -= new OnMediaElementRemoved(OnPlayItemRemovedToPlayListModel);
            _SelectedPlayerM.PlayerConnectionStatusChanged -= new OnPropertyChanged(OnPropertyChanged);
            PlayList.CollectionChanged -= new NotifyCollectionChangedEventHandler(PlayList_CollectionChanged);

            foreach (MediaElementViewModel vm in PlayList)
            {
                vm.Dispose();
            }
            PlayList.Clear();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged. Repeated
        /// assignments of true still notify listeners, unlike IsItemsAdded and IsAvailablePlayer
        /// below.
        /// </summary>
        public bool IsPlayListCollectionChanged
        {
            get { return isPlayListCollectionChanged; }
            set
            {
                isPlayListCollectionChanged = value;
                OnPropertyChanged("IsPlayListCollectionChanged");
            }
        }

        public bool IsItemsAdded
        {
            get { return isItemsAdded; }
            set
            {
                if (isItemsAdded != value)
                {
                    isItemsAdded = value;
                    OnPropertyChanged("IsItemsAdded");
                }
            }
        }

        /// <summary>
        /// Reads straight through to the current player model. Its change notice comes from
        /// OnSelectedPlayerChanged, or from the player's PlayerConnectionStatusChanged event
        /// forwarded by OnPropertyChanged(object, string).
        /// </summary>
        public bool IsConnectedPlayer
        {
            get { return _SelectedPlayerM.IsConnectedPlayer; }
        }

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

        public ObservableCollection<MediaElementViewModel> PlayList
        {
            get { return playList; }
            set { playList = value; }
        }

        #region SelectedItem
        private MediaElementViewModel selectedItem;
        public MediaElementViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }
        #endregion

        #region OnRefresh
        private Boolean onRefresh;
        public Boolean OnRefresh
        {
            get { return onRefresh; }
            set
            {
                onRefresh = value;
                OnPropertyChanged("OnRefresh");
            }
        }
        #endregion

        #endregion

        #region private data variable
        /// <summary>
        /// The player model whose events are currently attached. It is replaced only in
        /// OnSelectedPlayerChanged, and OnDispose detaches from whichever player it holds at that
        /// time.
        /// </summary>
        PlayerElementModel _SelectedPlayerM;
        private bool isPlayListCollectionChanged;
        private bool isItemsAdded;
        private bool isAvailablePlayer;
        #endregion


        #region Event receivers

        private void PlayList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetSendToDeviceButtonStatus();
        }

        /// <summary>
        /// The handlers must be detached from the old player before the field is reassigned;
        /// otherwise the old player's events would keep updating this list. A null player is
        /// ignored and the current one is kept.
        /// </summary>
        private void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            if(selectedPlayer == null)
                return;

            _SelectedPlayerM.PlayItemsAdded -= new OnMediaListAdded(OnPlayItemsAdded);
            _SelectedPlayerM.PlayItemAdded -= new OnMediaElementAdded(OnPlayItemAddedToPlayListModel);
            _SelectedPlayerM.PlayItemRemoved -= new OnMediaElementRemoved(OnPlayItemRemovedToPlayListModel);
            _SelectedPlayerM.PlayerConnectionStatusChanged -= new OnPropertyChanged(OnPropertyChanged);

            _SelectedPlayerM = selectedPlayer;
            _SelectedPlayerM.PlayItemsAdded += new OnMediaListAdded(OnPlayItemsAdded);
            _SelectedPlayerM.PlayItemAdded += new OnMediaElementAdded(OnPlayItemAddedToPlayListModel);
            _SelectedPlayerM.PlayItemRemoved += new OnMediaElementRemoved(OnPlayItemRemovedToPlayListModel);
            _SelectedPlayerM.PlayerConnectionStatusChanged += new OnPropertyChanged(OnPropertyChanged);


            // Resets the "items added" flag, because the newly selected player's list has not had
            // additions yet.
            IsItemsAdded = false;

            // The old view models are disposed and replaced by new ones built from the new
            // player's list, then numbered from 1.
            lock (this.PlayList)
            {
                foreach (MediaElementViewModel vm in PlayList)
                {
                    vm.Dispose();
                }

                PlayList.Clear();
                foreach (MediaElementModel model in selectedPlayer.PlayList)
                {
                    this.PlayList.Add(new MediaElementViewModel(model));
                }

                SetPlayListNumbering();
            }
            // IsConnectedPlayer depends on _SelectedPlayerM, so it is announced after the swap.
            OnPropertyChanged("IsConnectedPlayer");
            SetSendToDeviceButtonStatus();
        }

        private void SetSendToDeviceButtonStatus()
        {
            if (PlayList.Count > 0)
            {
                PlayerMainViewModel.Instance.PlayerBottomToolAreaVM.SendToDeviceIsEnabled = true;
            }
            else
            {
                PlayerMainViewModel.Instance.PlayerBottomToolAreaVM.SendToDeviceIsEnabled = false;
            }
        }

        private void OnPlayItemsAdded(object sender, MediaElementListModel addedPlayItems)
        {
            this.IsItemsAdded = true;
        }

        /// <summary>
        /// Rebuilds the list from the refreshed media list; MediaElementListModel is cast to
        /// List&lt;MediaElementModel&gt; to enumerate it. The 0-based numbers set in the loop are
        /// then replaced by SetPlayListNumbering, so three items end up numbered 1, 2, 3.
        /// </summary>
        private void OnPlayListRefreshed(object sender, MediaElementListModel _mediaList)
        {
            #region 기존 Play List update
            int tmpIndex = 0;
            lock (this.PlayList)
            {
                foreach (MediaElementViewModel vm in PlayList)
                {
                    vm.Dispose();
                }

                PlayList.Clear();
                MediaElementViewModel tmpMedia = null;
                foreach (MediaElementModel model in (List<MediaElementModel>)_mediaList)
                {
                    tmpMedia = new MediaElementViewModel(model);
                    tmpMedia.PlayItemNum = tmpIndex;
                    this.PlayList.Add(tmpMedia);
                    tmpIndex++;
                }

                SetPlayListNumbering();

            }
            #endregion
        }

        /// <summary>
        /// Only the Add is inside the lock. Taking Count after the add gives the new last item its
        /// 1-based number: a list of 4 becomes 5 and the new item gets 5.
        /// </summary>
        private void OnPlayItemAddedToPlayListModel(object sender, MediaElementModel playItem)
        {
            IsItemsAdded = true;
            MediaElementViewModel vm = new MediaElementViewModel(playItem);
            lock (this.PlayList)
                playList.Add(vm);
            vm.PlayItemNum = PlayList.Count;
            IsPlayListCollectionChanged = true;
        }

        /// <summary>
        /// Matches by PlayItemID and removes only the first match. The break is required, because
        /// removing from the collection during foreach would invalidate the enumerator. The
        /// remaining items are then renumbered so no gap is left.
        /// </summary>
        private void OnPlayItemRemovedToPlayListModel(object sender, MediaElementModel playItem)
        {
            if (playItem == null)
                return;

            lock (this.PlayList)
            {

                foreach (MediaElementViewModel vm in PlayList)
                {
                    if (vm.PlayItemID == playItem.PlayItemID)
                    {
                        vm.Dispose();
                        PlayList.Remove(vm);
                        break;
                    }
                }

                SetPlayListNumbering();
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Numbers are 1-based and follow the current collection order.
        /// </summary>
        private void SetPlayListNumbering()
        {
            int num = 1;
            foreach (MediaElementViewModel vm in PlayList)
            {
                vm.PlayItemNum = num++;
            }
        }

        #endregion




        #region public Mehthod

        /// <summary>
        /// All matching ContentUri entries are removed from the target before any are added. An
        /// item that is already present is therefore re-added by AddMediaElement instead of
        /// appearing twice. The target then becomes the selected player, looked up by its
        /// DeviceUDN.
        /// </summary>
        public void AddSelectedItemsToPlayer(PlayerElementModel targetPlayer, IList SelectedItems)
        {
            foreach (MediaElementViewModel viewModel in SelectedItems)
            {
                targetPlayer.RemoveExistingElement(viewModel.GetModel().ContentUri);
            }

            foreach (MediaElementViewModel viewModel in SelectedItems)
            {
                targetPlayer.AddMediaElement(viewModel.GetModel());
            }

            PlayerMainModel.Instance.PlayerListM.SetSelectedPlayer(targetPlayer.DeviceUDN);
            IsPlayListCollectionChanged = true;
        }

        /// <summary>
        /// With RemoveAll, the view list is disposed and cleared here at once. Without it, this
        /// method does not touch the view list; only the selected player's model is asked to remove
        /// the items.
        /// </summary>
        public void RemoveSelectedPlayItems(IList SelectedItems, Boolean RemoveAll)
        {
            PlayerElementModel selectedPlayer = PlayerMainModel.Instance.SelectedPlayer;
            MediaElementListModel mediaList = new MediaElementListModel();
            foreach (MediaElementViewModel mediaElement in SelectedItems)
            {
                mediaList.Add(mediaElement.GetModel());
            }

            if (RemoveAll)
            {
                lock (this.PlayList)
                {
                    foreach (MediaElementViewModel vm in PlayList)
                    {
                        vm.Dispose();
                    }
                    PlayList.Clear();
                }
            }

            selectedPlayer.RemovePlayListItems(mediaList, RemoveAll);
        }

        public void MoveSelectedPlayItems(IList SelectedItems, int moveIndex)
        {
            // The valid range is 0 to Count inclusive, so Count means the end of the list. With 5
            // items, 0 to 5 are accepted and 6 or -1 returns without change.
            if (moveIndex < 0 || moveIndex > PlayList.Count)
                return;

            PlayerElementModel selectedPlayer = PlayerMainModel.Instance.SelectedPlayer;
            MediaElementListModel mediaList = new MediaElementListModel();

            foreach (MediaElementViewModel mediaElement in SelectedItems)
            {
                mediaList.Add(mediaElement.GetModel());
            }

            selectedPlayer.MovePlayListItems(mediaList, moveIndex);
            IsPlayListCollectionChanged = true;
        }

        /// <summary>
        /// Adapts the player model's connection status event signature to the base class notifier,
        /// passing on the property name unchanged.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
        #endregion

        #region Command : Refresh PlayList
        private RelayCommand cmd_RefreshPlayList;
        /// <summary>
        /// The command is created on first access and reused after that; the same holds for the
        /// other command properties below.
        /// </summary>
        public ICommand CMD_RefreshPlayList
        {
            get
            {
                if (cmd_RefreshPlayList == null)
                    cmd_RefreshPlayList = new RelayCommand(param => this.COMMAND_RefreshPlayList());
                return cmd_RefreshPlayList;
            }
        }
        /// <summary>
        /// OnRefresh is set true before the selected player's RefreshPlayList(true) call and false
        /// after it returns.
        /// </summary>
        public void COMMAND_RefreshPlayList()
        {
            OnRefresh = true;
            AllShareCore.Models.PlayerMainModel.Instance.SelectedPlayer.RefreshPlayList(true);
            OnRefresh = false;
        }

        #endregion

        #region Command : Cancel RefreshPlayList
        RelayCommand cmd_CancelRefreshPlayList;
        public ICommand CMD_CancelRefreshPlayList
        {
            get
            {
                if (cmd_CancelRefreshPlayList == null)
                    cmd_CancelRefreshPlayList = new RelayCommand(param => this.COMMAND_CancelRefreshPlayList());
                return cmd_CancelRefreshPlayList;
            }
        }
        public void COMMAND_CancelRefreshPlayList()
        {
            OnRefresh = false;
        }

        #endregion

        #region Command : Play

        private RelayCommand cmd_PlaySelectedItem;
        public ICommand CMD_PlaySelectedItem
        {
            get
            {
                if (cmd_PlaySelectedItem == null)
                    cmd_PlaySelectedItem = new RelayCommand(param => this.COMMAND_PlaySelectedItem(param));
                return cmd_PlaySelectedItem;
            }
        }

        /// <summary>
        /// Accepts only a MultiSelectListViewItem whose Content is a MediaElementViewModel; any
        /// other argument is ignored.
        /// </summary>
        public void COMMAND_PlaySelectedItem(object obj)
        {
            MultiSelectListViewItem tmp = obj as MultiSelectListViewItem;
            if (tmp == null)
                return;

            MediaElementViewModel viewModel = tmp.Content as MediaElementViewModel;
            if (viewModel != null)
            {
                PlaySelectedItem(viewModel);
            }
        }

        /// <summary>
        /// Uses PlayerMainModel.Instance.SelectedPlayer, not the _SelectedPlayerM field. A null or
        /// non-playable model does nothing. When a different item is requested, the player is first
        /// stopped in the PLAY, PAUSE or NULLDATA states. When the requested item is the current
        /// media, Play is called with no Stop first.
        /// </summary>
        public void PlaySelectedItem(MediaElementViewModel playItemVM)
        {
            PlayerElementModel selectedPlayer = PlayerMainModel.Instance.SelectedPlayer;
            MediaElementModel playItemM = playItemVM.GetModel();

            if (playItemM == null || !playItemM.CanPlay)
                return;

            if (selectedPlayer.PlayControlValues.CurrentMedia != playItemM)
            {
                if (selectedPlayer.PlayControlValues.PlayState == PlayerState.PLAY
                   || selectedPlayer.PlayControlValues.PlayState == PlayerState.PAUSE
                   || selectedPlayer.PlayControlValues.PlayState == PlayerState.NULLDATA)
                {
                    selectedPlayer.PlayControlValues.Stop();
                }
            }

            // A failed Play shows the player's Error code in a popup, together with the item's
            // title.
            if (selectedPlayer.PlayControlValues.Play(playItemM) == false)
            {
                PlayerErrors.DisplayErrorPopup(selectedPlayer.PlayControlValues.Error, playItemM.Title);
            }

        }

        /// <summary>
        /// Sorting is done by the selected player model; this list follows it only through the
        /// model's events.
        /// </summary>
        public void SortPlayList(string columnHeader, ListSortDirection sortDirection)
        {
            AllShareCore.Models.PlayerMainModel.Instance.SelectedPlayer.SortPlayList(columnHeader, sortDirection);
        }

        #endregion


        #region PlaySelectedItem - 선택 파일 재생 목록 Listview double clicked @ PlayerUI 1.5
        /// <summary>
        /// Used on a double click. It follows the same stop-then-play rules as
        /// PlaySelectedItem(MediaElementViewModel), applied to SelectedItem, and does nothing when
        /// no item is selected.
        /// </summary>
        public void PlaySelectedItem()
        {
            if (SelectedItem != null)
            {
                PlayerElementModel selectedPlayer = PlayerMainModel.Instance.SelectedPlayer;
                MediaElementModel playItemM = SelectedItem.GetModel();

                if (playItemM == null || !playItemM.CanPlay)
                    return;

                if (selectedPlayer.PlayControlValues.CurrentMedia != playItemM)
                {
                    if (selectedPlayer.PlayControlValues.PlayState == PlayerState.PLAY
                        || selectedPlayer.PlayControlValues.PlayState == PlayerState.PAUSE
                        || selectedPlayer.PlayControlValues.PlayState == PlayerState.NULLDATA)
                    {
                        selectedPlayer.PlayControlValues.Stop();
                    }
                }

                if (selectedPlayer.PlayControlValues.Play(playItemM) == false)
                {
                    PlayerErrors.DisplayErrorPopup(selectedPlayer.PlayControlValues.Error, playItemM.Title);
                }
            }
        }
        #endregion
    }


}
