/*
 * Keeps an observable list of playlist item view models in step with the shared playlist model and
 * offers relay commands over it. The constructor copies the existing playlists, then follows the
 * model's add and remove events; OnDispose detaches them again. The commands open a playlist by
 * its type, copy the playable selected contents into the chosen playlist, create a playlist with a
 * numbered default name, remove or rename one, and queue every file of a playlist for upload to a
 * chosen device. Several commands take their arguments packed in an ArrayList whose positions they
 * read in a fixed order.
 */
using Common.Resources;
using Common.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllShareCore.Models.Transfer;
using AllShareCore.Util.DBAccess;

namespace AllShareContents.ViewModel.Library
{
	/// <summary>
	/// Name : PlayListLibraryViewModel
	/// Desc : PlayList Library에 대한 기능(ViewModel)을 담당한다.
	/// </summary>
	public class PlayListLibraryViewModel : ViewModelBase
	{
		#region Private Member
		DBContentsDataLoader contentsLoader;
		/// <summary>
		/// Added to each new playlist key and raised by one after each add, so two playlists made
		/// in the same clock tick still get different keys.
		/// </summary>
		int generatedPlayListID;
		PlayListModel PlayListM;
		/// <summary>
		/// The text of the new-playlist name format before its first "{"; GetNewPlayListID uses it
		/// to find names made from that format.
		/// </summary>
		string newPlayListName;
		#endregion

		#region Public ViewModel Property
		public ObservableCollection<PlayListItemViewModel> PlayList
		{
			get { return playList; }
			set
			{
				playList = value;
			}
		}

		private ObservableCollection<PlayListItemViewModel> playList = new ObservableCollection<PlayListItemViewModel>();
		#endregion

	

		public PlayListLibraryViewModel()
		{
			contentsLoader = ContentsMainModel.Instance.ContentsLoader;
			PlayListM = ContentsMainModel.Instance.PlayListM;

			foreach (KeyValuePair<string, PlayListItemModel> pair in PlayListM.PlayListMap)
			{
				PlayList.Add(new PlayListItemViewModel(pair.Value));
			}

			ContentsMainModel.Instance.PlayListM.PlayItemAdded += OnPlayItemAdded;
			ContentsMainModel.Instance.PlayListM.PlayItemRemoved += OnPlayItemRemoved;

			int keywordIndex = Res.ASH_Content_PlayList_NewPlayList.IndexOf("{");
			// For a format such as "Playlist {0}" the prefix is "Playlist ". If there is no "{",
			// or the string starts with one, the whole string is used.
			if (keywordIndex > 0)
			{
				newPlayListName = Res.ASH_Content_PlayList_NewPlayList.Substring(0, keywordIndex);
			}
			else
			{
				newPlayListName = Res.ASH_Content_PlayList_NewPlayList;
			}
		}


		protected override void OnDispose()
		{
			ContentsMainModel.Instance.PlayListM.PlayItemAdded -= OnPlayItemAdded;
			ContentsMainModel.Instance.PlayListM.PlayItemRemoved -= OnPlayItemRemoved;
		}

		// PlayList Add되면 이벤트 받음.
		private void OnPlayItemAdded(object sender, PlayListItemModel element)
		{
			PlayListItemViewModel PlayListItemVM = new PlayListItemViewModel(element);
			// The lock only guards against this handler adding while another handler here is
			// removing, since both lock the same collection.
			lock (PlayList)
			{
				PlayList.Add(PlayListItemVM);
			}
		}

		// PlayList Remove되면 이벤트 받음.
		private void OnPlayItemRemoved(object sender, PlayListItemModel element)
		{
			// A temporary view model is built only to read the playlist ID the same way the listed
			// items expose it.
			PlayListItemViewModel vm = new PlayListItemViewModel(element);
			foreach (PlayListItemViewModel PlayListItemVM in PlayList)
			{
				if (object.Equals(vm.PlayListID, PlayListItemVM.PlayListID))
				{
					lock (PlayList)
					{
						PlayList.Remove(PlayListItemVM);
					}
					// Leaving the loop right after the removal is required, because going on with
					// the foreach over a changed ObservableCollection throws
					// InvalidOperationException.
					break;
				}
			}

		}


		public ICommand CMD_LoadSelectedPlayList
		{
			get
			{
				if (cmd_LoadSelectedPlayList == null)
				{
					cmd_LoadSelectedPlayList = new RelayCommand(param => COMMAND_LoadSelectedPlayList(param));
				}

				return cmd_LoadSelectedPlayList;
			}
		}
		RelayCommand cmd_LoadSelectedPlayList;

		public void COMMAND_LoadSelectedPlayList(object obj)
		{
			PlayListItemViewModel item = obj as PlayListItemViewModel;
			if (item == null)
			{
				return;
			}

			MediaElementListModel mediaItem = null;
			// The UserAdded, OftenPlayed and RecentlyPlayed cases all end by switching the current
			// list to InPlayList; DeviceLibrary changes nothing.
			switch (item.PlayListType)
			{
				case EPlayListType.UserAdded:
					ContentsMainModel.Instance.LoadSelectedPlayList();
					ContentsListViewModel contentListVM = ContentsMainViewModel.Instance.ContentListVM;
					ContentsMainModel.Instance.SetCurrentContents(EContentsListType.InPlayList);
					break;

				case EPlayListType.OftenPlayed:

					// The loader may return null. In that case the library contents are not
					// replaced, but the list still switches to InPlayList.
					mediaItem = contentsLoader.LoadOftenPlayedContents();
					if (mediaItem != null)
					{
						ContentsMainModel.Instance.LoadMainLiraryContents(mediaItem);
					}
					ContentsMainModel.Instance.SetCurrentContents(EContentsListType.InPlayList);
					break;

				case EPlayListType.RecentlyPlayed:
					mediaItem = contentsLoader.LoadRecentlyPlayedContents();
					if (mediaItem != null)
					{
						ContentsMainModel.Instance.LoadMainLiraryContents(mediaItem);
					}
					ContentsMainModel.Instance.SetCurrentContents(EContentsListType.InPlayList);
					break;
				case EPlayListType.DeviceLibrary:
					break;
			}
		}

		public ICommand CMD_AddContentsToPlayList
		{
			get
			{
				if (cmd_AddContentsToPlayList == null)
				{
					cmd_AddContentsToPlayList = new RelayCommand(param => COMMAND_AddContentsToPlayList(param));
				}

				return cmd_AddContentsToPlayList;
			}
		}
		RelayCommand cmd_AddContentsToPlayList;

		public void COMMAND_AddContentsToPlayList(object obj)
		{
			var MajorItemViewModel = ContentsMainModel.Instance.PlayListM;

			// Gets the selected items.
			var selectedItems = ContentsMainModel.Instance.CurrentContentsList.SelectedItems;
			// Does nothing if no playlist is selected in the model; the items come from the
			// current list's selection.
			var dstItem = (PlayListItemModel)MajorItemViewModel.SelectedPlayListItem;
			if (dstItem == null)
			{
				return;
			}

			foreach (MediaElementModel item in selectedItems)
			{
				// Only playable items are added, and each is cloned, so the playlist never shares
				// an instance with the list it was copied from.
				if (item.CanPlay)
				{
					MediaElementModel cloneItem = item.Clone();
					dstItem.MediaList.Add(cloneItem);
				}
			}

			// Sets a flag on the media list view model to record that the playlist collection has
			// changed.
			ContentsMainViewModel.Instance.ContentListVM.MediaListVM.IsPlayListCollectionChanged = true;


		}

		public ICommand CMD_AddPlayList
		{
			get
			{
				if (cmd_AddPlayList == null)
				{
					cmd_AddPlayList = new RelayCommand(param => COMMAND_AddPlayList(param));
				}

				return cmd_AddPlayList;
			}
		}
		RelayCommand cmd_AddPlayList;

		public void COMMAND_AddPlayList(object obj)
		{
			// The key combines a fixed prefix, the current UTC file time and this instance's
			// counter.
			String UDN = "user_playlist_" + DateTime.Now.ToFileTimeUtc() + "_" + generatedPlayListID;
			int newPlayListID = GetNewPlayListID();
			String playListName = string.Format(Res.ASH_Content_PlayList_NewPlayList, newPlayListID);
			PlayListItemModel item = new PlayListItemModel(UDN, EPlayListType.UserAdded, playListName);
			ContentsMainModel.Instance.PlayListM.AddPlayListItem(item);
			generatedPlayListID++;
		}

		/// <summary>
		/// Collects the names that contain the default-name prefix. It then returns the first
		/// number from 1 up to the count of those names whose digits appear in none of them, or the
		/// count plus one. For example, with "Playlist 1" and "Playlist 2", 1 and 2 are both found
		/// and 3 is returned. With no such names the loop does not run and 1 is returned.
		/// </summary>
		private int GetNewPlayListID()
		{
			ArrayList playListNameList = new ArrayList();
			PlayListModel playListModel = ContentsMainModel.Instance.PlayListM;
			foreach (var element in playListModel.PlayListMap.Values)
			{
				if (element.PlayListName.Contains(newPlayListName))
				{
					playListNameList.Add(element.PlayListName);
				}
			}

			int index = 1;
			foreach (string name in playListNameList)
			{
				bool isMatch = true;
				foreach (string listName in playListNameList)
				{
					// This is a substring test, so a name ending in 12 also counts as containing 1
					// and 2.
					if (listName.Contains(String.Format("{0}", index)))
					{
						isMatch = false;
						break;
					}
				}

				if (isMatch)
					return index;

				index++;
			}
			return index;
		}

		public ICommand CMD_RemovePlayList
		{
			get
			{
				if (cmd_RemovePlayList == null)
				{
					cmd_RemovePlayList = new RelayCommand(param => COMMAND_RemovePlayList(param));
				}

				return cmd_RemovePlayList;
			}
		}
		RelayCommand cmd_RemovePlayList;

		public void COMMAND_RemovePlayList(object obj)
		{
			PlayListItemViewModel item = obj as PlayListItemViewModel;
			if (item == null)
			{
				return;
			}

			ContentsMainModel.Instance.PlayListM.RemovePlayListItem(item.GetModel);
		}

		public ICommand CMD_ChangeName
		{
			get
			{
				if (cmd_ChangeName == null)
				{
					cmd_ChangeName = new RelayCommand(param => COMMAND_ChangeName(param));
				}

				return cmd_ChangeName;
			}
		}
		RelayCommand cmd_ChangeName;

		public void COMMAND_ChangeName(object obj)
		{
			string newName;
			// The command parameter must be an ArrayList holding the playlist item view model at
			// index 0 and the new name at index 1.
			PlayListItemViewModel item = (obj as ArrayList)[0] as PlayListItemViewModel;
			newName = (obj as ArrayList)[1].ToString();

			PlayListModel playListModel = ContentsMainModel.Instance.PlayListM;

			// The name is set on the model's own item found by ID, not on the view model passed
			// in; it is silently skipped if the model has no item with that ID.
			PlayListItemModel itemToChange = playListModel.GetPlayListItemtByID(item.PlayListID, EContentsListType.InPlayList);

			if (itemToChange == null)
			{
				return;
			}
			itemToChange.PlayListName = newName;
		}


		public ICommand CMD_AddSelectedItemsToPlayer
		{
			get
			{
				if (cmd_AddSelectedItemsToPlayer == null)
				{
					cmd_AddSelectedItemsToPlayer = new RelayCommand(param => COMMAND_AddSelectedItemsToPlayer(param));
				}

				return cmd_AddSelectedItemsToPlayer;
			}
		}
		RelayCommand cmd_AddSelectedItemsToPlayer;

		public void COMMAND_AddSelectedItemsToPlayer(object obj)
		{
			// The command parameter must be an ArrayList holding the target device at index 0 and
			// the playlist view model at index 1; if either has the wrong type the command does
			// nothing.
			DMSElementModel dmsElement = (obj as ArrayList)[0] as DMSElementModel;
			if (dmsElement == null)
			{
				return;
			}

			PlayListItemViewModel item = (obj as ArrayList)[1] as PlayListItemViewModel;
			if (item == null)
			{
				return;
			}

			PlayListItemModel itemToChange = ContentsMainModel.Instance.PlayListM.GetPlayListItemtByID(item.PlayListID, EContentsListType.InPlayList);

			if (itemToChange == null)
			{
				return;
			}
			UploadElementModel newUploadElement;
			foreach( MediaElementModel element in itemToChange.MediaList )
			{
				// Each playlist entry becomes a separate FileTransfer upload from its local file
				// location, addressed by the device's friendly name and UDN, and is queued on the
				// shared transfer list.
				newUploadElement = new UploadElementModel(element, ETransferType.FileTransfer, element.FileLocation, dmsElement.FriendlyName, dmsElement.DeviceUDN);
				ContentsMainModel.Instance.TransferList.AddTransferItem(newUploadElement);
			}
		}
	}
}
