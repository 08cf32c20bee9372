/*
 * Keeps the UI-bound list of player view models in step with the player list model. Add and
 * refresh events are marshalled onto the dispatcher thread; refresh rebuilds the whole list. A
 * removal first flags the matching entries, and a one-shot timer later removes them on the
 * dispatcher. drmListEnum is a cursor over the same collection. It follows the model's
 * CurrentPosition on selection changes and drives previous and next selection, which is applied to
 * the model by UDN. External listeners receive per-device add and remove events plus before and
 * after notifications around a refresh. OnDispose disposes the entries and detaches from both
 * models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using System.Timers;

using Common.Util;

using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllShare.Media.Player;
using System.Runtime.CompilerServices;

namespace AllSharePlayer.PlayerViewModels
{
    public class DeviceListViewModel : ViewModelBase
    {        
        public delegate void DeviceAddedRemoveDelegate(Object sender, PlayerElementModel args);

        /// <summary>
        /// MethodImplOptions.Synchronized on the event accessors makes subscribing and
        /// unsubscribing lock on this instance.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event DeviceAddedRemoveDelegate DeviceAddedEvent;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event DeviceAddedRemoveDelegate DeviceRemovedEvent;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event DeviceAddedRemoveDelegate DeviceReflashEvent;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event DeviceAddedRemoveDelegate DevicePrevReflashEvent;


        /// <summary>
        /// drmListEnum is built on this exact instance in the constructor. Every add, clear and
        /// remove is done under lock on it.
        /// </summary>
        private ObservableCollection<PlayerElementViewModel> dmr_LIST = new ObservableCollection<PlayerElementViewModel>();
        public ObservableCollection<PlayerElementViewModel> DMR_LIST
        {
            get { return dmr_LIST; }
            set
            {
                dmr_LIST = value;
                OnPropertyChanged("DMR_LIST");
            }
        }

        private int selectedIndex = -1;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }

        private PlayerListModel _playerListM;

        /// <summary>
        /// Cursor over dmr_LIST whose Position tracks the selected player and is moved by the
        /// previous and next commands.
        /// </summary>
        private PlayerListEnum drmListEnum;


        private PlayerMainViewModel mainVM;

        public DeviceListViewModel(PlayerMainViewModel vm)
            : base()
        {
            mainVM = vm;

            // Every model subscription made here is removed again in OnDispose.
            PlayerMainModel _playerMainM = mainVM.getModel(); 

            _playerListM = _playerMainM.PlayerListM;
            drmListEnum = new PlayerListEnum(dmr_LIST);

            _playerListM.PlayerAdded += new OnPlayerAdded(OnPlayerAddedToModel);
            _playerListM.PlayerRemoved += new OnPlayerRemoved(OnPlayerRemovedToModel);
            _playerListM.PlayerListRefreshed += new OnPlayerListRefreshed(OnPlayerListRefreshed);

            _playerMainM.SelectedPlayerChangedInit += new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
        }
        
        protected override void OnDispose()
        {
            // Each entry is disposed before the list is cleared, so entries release their own
            // subscriptions.
            foreach (PlayerElementViewModel element in dmr_LIST)
            {
                element.Dispose();
            }
            dmr_LIST.Clear();

            PlayerMainModel _playerMainM = mainVM.getModel();

            _playerListM.PlayerAdded -= new OnPlayerAdded(OnPlayerAddedToModel);
            _playerListM.PlayerRemoved -= new OnPlayerRemoved(OnPlayerRemovedToModel);
            _playerListM.PlayerListRefreshed -= new OnPlayerListRefreshed(OnPlayerListRefreshed);

            _playerMainM.SelectedPlayerChangedInit -= new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
        }
        
        private void OnPlayerListRefreshed(object sender)
        {
            // A refresh may come from discovery's threads too; the list is bound to the UI, so it is
            // rebuilt on the dispatcher's thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => OnPlayerListRefreshed(sender)));
                return;
            }
            // Player availability is re-evaluated before the list is rebuilt.
            mainVM.SetIsAvailablePlayer();

            lock (dmr_LIST)
            {
                // Listeners get DevicePrevReflashEvent before the old entries are torn down,
                // DeviceAddedEvent for each new entry, and DeviceReflashEvent once the rebuild is
                // done.
                if (DevicePrevReflashEvent != null)
                {
                    DevicePrevReflashEvent(null, null);
                }

                foreach (PlayerElementViewModel element in dmr_LIST)
                {
                    element.Dispose();
                }
                dmr_LIST.Clear();

                // The new contents are read from the sender, which is enumerated as a
                // PlayerListModel.
                PlayerListModel playerListM = sender as PlayerListModel;
                foreach (PlayerElementModel newElement in playerListM)
                {
                    PlayerElementViewModel newElementVM = new PlayerElementViewModel(newElement);
                    dmr_LIST.Add(newElementVM);

                    if (DeviceAddedEvent != null)
                    {
                        DeviceAddedEvent(null, newElement);
                    }
                }

                if (DeviceReflashEvent != null)
                {
                    DeviceReflashEvent(null, null);
                }
            }
        }
        private void OnPlayerAddedToModel(object sender, PlayerElementModel element)
        {
            // Discovery raises this on the DLNA layer's threads, and the list is bound to the UI, so
            // the change is made on the dispatcher's thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => OnPlayerAddedToModel(sender, element)));
                return;
            }
            mainVM.SetIsAvailablePlayer();

            PlayerElementViewModel playerElementVM = new PlayerElementViewModel(element);
            // Only single additions are flagged IsPlayerAdded; entries built by a refresh keep the
            // default.
            playerElementVM.IsPlayerAdded = true;
            lock (dmr_LIST)
            {

                dmr_LIST.Add(playerElementVM);

                if (DeviceAddedEvent != null)
                {
                    DeviceAddedEvent(null, element);
                }
            }
        }

        /// <summary>
        /// Runs on the raising thread without dispatcher marshalling. Every entry with a matching
        /// UDN is flagged IsPlayerDeleted, and the actual removal waits for a timer started from a
        /// background thread.
        /// </summary>
        private void OnPlayerRemovedToModel(object sender, PlayerElementModel element)
        {
            mainVM.SetIsAvailablePlayer();

            lock (dmr_LIST)
            {
                foreach (PlayerElementViewModel elementVM in dmr_LIST)
                {
                    if (element.DeviceUDN == elementVM.UDN)
                    {
                        elementVM.IsPlayerDeleted = true;
                    }
                }
            }
            Thread timerThread = new Thread(new ParameterizedThreadStart(RemovePlayerWithAnimation));
            timerThread.IsBackground = true;
            timerThread.Start(element);
        }

        private void RemovePlayerWithAnimation(object obj)
        {
            // The thread only creates and starts a 3000 ms System.Timers.Timer and then exits. The
            // Elapsed handler runs later on a thread-pool thread.
            PlayerElementModel player = obj as PlayerElementModel;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = 3000;
            timer.Elapsed += (s, e) =>
            {
                timer_Elapsed(timer, player);
            };
            timer.Start();
        }

        private void timer_Elapsed(System.Timers.Timer timer, PlayerElementModel element)
        {
            // Stopping and disposing on the first tick makes the timer fire once.
            timer.Stop();
            if (timer != null)
            {
                timer.Dispose();
            }

            // removeIndex counts entries before the first UDN match, which gives that entry's
            // position in the list.
            int removeIndex = 0;
            lock (dmr_LIST)
            {
                foreach (PlayerElementViewModel dmrElement in dmr_LIST)
                {
                    if (element.DeviceUDN == dmrElement.UDN)
                    {
                        // The removal is queued on the dispatcher at ContextIdle because the list
                        // is bound to the UI. The closure captures removeIndex, which keeps its
                        // value because the loop returns right after queueing.
                        Application.Current.Dispatcher.BeginInvoke(
                            DispatcherPriority.ContextIdle,
                            new Action(() =>
                            {
                                PlayerElementViewModel currItem = drmListEnum.Current;
                                if (null != DeviceRemovedEvent)
                                {
                                    DeviceRemovedEvent(null, element);
                                }

                                lock (dmr_LIST)
                                {
                                    dmrElement.Dispose();
                                    dmr_LIST.Remove(dmrElement);
                                }

                                // If the removed entry sat at or before the cursor, for example
                                // removeIndex 1 with Position 2, the selection is stepped back to
                                // follow the shifted entries.
                                if (removeIndex <= drmListEnum.Position)
                                {
                                    Command_SelectPrevPlayer();
                                }
                             
                            }));
                        return;
                    }
                    ++removeIndex;
                }
            }
        }

        private void OnSelectedPlayerChanged(Object sender, PlayerElementModel selectedPlayer)
        {
            // A null selection leaves the cursor and the entries unchanged.
            if (null == selectedPlayer)
            {
                return;
            }

            // The cursor copies the model's CurrentPosition so previous and next start from the
            // model's selected player.
            drmListEnum.Position = _playerListM.CurrentPosition;


            foreach (PlayerElementViewModel element in DMR_LIST)
            {
                // Each entry is asked to re-raise its selection and play-state properties so every
                // row redraws for the new selection.
                element.OnPropertyChangedFromPlayerListVM("IsSelectedPlayer");
                element.OnPropertyChangedFromPlayerListVM("PlayerPlayState");
            }
        }
  

        private RelayCommand cmd_SelectPrevPlayer;
        /// <summary>
        /// Commands are created on first access and reused after that.
        /// </summary>
        public ICommand CMD_SelectPrevPlayer
        {
            get
            {
                if (cmd_SelectPrevPlayer == null)
                {
                    cmd_SelectPrevPlayer = new RelayCommand((param) => this.Command_SelectPrevPlayer());
                }
                return cmd_SelectPrevPlayer;
            }
        }

        private RelayCommand cmd_SelectNextPlayer;
        public ICommand CMD_SelectNextPlayer
        {
            get
            {
                if (cmd_SelectNextPlayer == null)
                {
                    cmd_SelectNextPlayer = new RelayCommand((param) => this.Command_SelectNextPlayer());
                }
                return cmd_SelectNextPlayer;
            }
        }

        private RelayCommand cmd_RefresnPlayerList;
        public ICommand CMD_RefresnPlayerList
        {
            get
            {
                if (cmd_RefresnPlayerList == null)
                {
                    cmd_RefresnPlayerList = new RelayCommand((param) => this.Command_RefresnPlayerList());
                }
                return cmd_RefresnPlayerList;
            }
        }


        public void Command_SelectPrevPlayer()
        {
            // When MovePrev returns false, nothing is selected. Otherwise the selection is applied
            // to the model by UDN rather than here.
            bool ret = drmListEnum.MovePrev();
            if (ret == true)
            {
                PlayerElementViewModel playerElementVM = drmListEnum.Current;
                PlayerMainModel.Instance.PlayerListM.SetSelectedPlayer(playerElementVM.UDN);
            }
        }

        public void Command_SelectNextPlayer()
        {
            // Mirrors Command_SelectPrevPlayer, stepping forward with MoveNext.
            bool ret = drmListEnum.MoveNext();
            if (ret == true)
            {
                PlayerElementViewModel playerElementVM = drmListEnum.Current;
                PlayerMainModel.Instance.PlayerListM.SetSelectedPlayer(playerElementVM.UDN);
            }
        }

        /// <summary>
        /// Selects a player directly by the UDN of the given entry, without moving the cursor; the
        /// cursor follows when OnSelectedPlayerChanged runs.
        /// </summary>
        public void Command_SetSelectedPlayer(PlayerElementViewModel selectedPlayer)
        {
            PlayerMainModel.Instance.PlayerListM.SetSelectedPlayer(selectedPlayer.UDN);
        }

        public void Command_RefresnPlayerList()
        {

        }
    }
}
