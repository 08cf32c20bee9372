/*
 * Keeps an observable list of player entries, each a SettingPlayerElementViewModel wrapping a
 * PlayerElementModel from the player list of the PlayerMainModel singleton. The constructor copies
 * the current players and subscribes to refresh, add and remove events. Adds and removals are
 * posted to the WPF dispatcher, while a refresh rebuilds the list at once on the thread that
 * raised it. The event handlers lock on the PlayerList instance while they change it. Server-name
 * changes from the shared SettingShareModel are re-raised as property changes, and OnDispose
 * unsubscribes and clears the list.
 */
using System.Collections.Generic;

using AllShareCore.Models;
using AllShareCore.Models.Setting;
using AllShareCore.Util;
using Common.Util;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using AllShareCore.Models.Event;
namespace AllShareSetting.SettingViewModels {
	public class SettingPlayerViewModel : ViewModelBase {
		protected SettingShareModel settingM;
		public SettingShareModel SettingShareTemp {
			get {
				return settingM;
			}
		}

		public string MyDeviceName {
			get {
				return settingM.MyDeviceName;
			}
			set {
				settingM.MyDeviceName = value;
			}
		}

		public bool IsChanged {
			get {
				return settingM.IsChanged;
			}
		}

		private ObservableCollection<SettingPlayerElementViewModel> playerList = new ObservableCollection<SettingPlayerElementViewModel>();
		public ObservableCollection<SettingPlayerElementViewModel> PlayerList
		{
			get
			{
				return playerList;
			}
			set
			{
				playerList = value;
			}
		}

		public SettingPlayerViewModel(SettingShareModel settingShareModelTemp) {
			settingM = settingShareModelTemp;

			// The initial copy takes every player, local or not.
			PlayerListModel dmrListModel = PlayerMainModel.Instance.PlayerListM;
			foreach (PlayerElementModel item in dmrListModel)
			{
				PlayerList.Add(new SettingPlayerElementViewModel(item));
			}
			dmrListModel.PlayerListRefreshed += OnPlayerListRefreshed;
			dmrListModel.PlayerAdded += OnPlayerAdded;
			dmrListModel.PlayerRemoved += OnPlayerRemoved;

			settingM.UIServerNameChanged += ServerNameChanged;
			
		}


		protected override void OnDispose() {
			PlayerMainModel.Instance.PlayerListM.PlayerListRefreshed -= OnPlayerListRefreshed;
			PlayerMainModel.Instance.PlayerListM.PlayerAdded -= OnPlayerAdded;
			PlayerMainModel.Instance.PlayerListM.PlayerRemoved -= OnPlayerRemoved;

			settingM.UIServerNameChanged -= ServerNameChanged;

			PlayerList.Clear();
		}

		private void OnPlayerListRefreshed(object sender)
		{
			// Clears and refills under one lock, so a queued add or remove cannot interleave with
			// the rebuild.
			lock (PlayerList)
			{
				this.PlayerList.Clear();
				PlayerListModel dmrListModel = sender as PlayerListModel;
				foreach (PlayerElementModel dmrE in dmrListModel)
				{
					// Only local players survive a refresh: with three players of which one is
					// local, the list ends with one entry.
					if (dmrE.IsLocalPlayer)
					{
						this.playerList.Add(new SettingPlayerElementViewModel(dmrE));
					}
				}
			}
		}
		private void OnPlayerAdded(object sender, PlayerElementModel element)
		{
			// The wrapper is built on the raising thread, but it is added later on the UI thread
			// because BeginInvoke only queues the work.
			SettingPlayerElementViewModel deviceViewModel = new SettingPlayerElementViewModel(element);

			Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
			{
				lock (PlayerList)
				{
					this.playerList.Add(deviceViewModel);
				}
			}
				));
		}

		private void OnPlayerRemoved(object sender, PlayerElementModel element)
		{
			SettingPlayerElementViewModel deviceViewModel = new SettingPlayerElementViewModel(element);

			List<SettingPlayerElementViewModel> currentEntries;
			// A snapshot is taken under the lock, so iterating cannot clash with concurrent edits
			// to PlayerList.
			lock (PlayerList)
			{
				currentEntries = new List<SettingPlayerElementViewModel>(PlayerList);
			}
			foreach (SettingPlayerElementViewModel dmrElement in currentEntries)
			{
				// One dispatcher item is queued per snapshot entry; with three entries, three
				// checks run and only the one whose UDN equals the removed device's UDN removes
				// anything.
				Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
				{
					if (element.DeviceUDN.Equals(dmrElement.UDN))
					{
						lock (PlayerList)
						{
							this.playerList.Remove(dmrElement);
						}

					}

				}));

			}

		}

		/// <summary>
		/// Forwards the name unchanged so bindings on this view model refresh.
		/// </summary>
		private void ServerNameChanged(object sender, string propertyName) {
			OnPropertyChanged(propertyName);
		}

	}
}
