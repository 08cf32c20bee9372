/*
 * Presents the current contents list to the view. It mirrors playlist or shared-folder models from
 * the ContentsMainModel singleton into observable element view models, and builds a grouped
 * two-level view from them. The constructor subscribes to the singleton's refresh, list-change,
 * mode and device events, and OnDispose unsubscribes and disposes every element, so the two must
 * be paired. A refresh rebuilds ContentsList on the UI dispatcher. COMMAND_ApplyGroup groups the
 * media entries of ContentsList into GroupInfoList, and selecting a group fills
 * TwoDepthContentsList and pushes the chosen models into the shared selection. The ready flags,
 * group header and depth are not stored here but read from and written to the singleton, so other
 * holders of it see the same values.
 */
#region + Using +

using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Common.Util;

using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllShareContents.ViewModel.ContentsListViewModels.Helper;
#endregion

namespace AllShareContents.ViewModel.ContentsListViewModels
{
	public class MediaListViewModel : ViewModelBase
	{
		#region + Variables +
		
		/// <summary>
		/// Set once in the constructor to the ContentsMainModel singleton; most properties and
		/// commands read and write through it.
		/// </summary>
		private ContentsMainModel mainVM = null;

		private CurrentContentsMode currentContentsMode = null;

		/// <summary>
		/// Keeps the last search text and condition between SearchContents calls.
		/// </summary>
		private ContentsSearchHelper searchHelper = new ContentsSearchHelper();

		private bool isPlayListCollectionChanged = false;

		/// <summary>
		/// Starts true until a selected-device event reports otherwise; OnSelectedDeviceChanged
		/// ignores a null device, so the previous value then stays.
		/// </summary>
		private bool isMyDMS = true;

		private bool noSearchResult = false;

		/// <summary>
		/// ContentsList mixes container, media and dummy elements; only its MEDIA entries feed
		/// grouping, via GetMediaList.
		/// </summary>
		private ObservableCollection<ObjectElementViewModel> contentList = new ObservableCollection<ObjectElementViewModel>();
		private ObservableCollection<GroupElementViewModel> groupInfoList = new ObservableCollection<GroupElementViewModel>();
		private ObservableCollection<MediaElementViewModel> twoDepthContentsList = new ObservableCollection<MediaElementViewModel>();

		#endregion

		#region - ViewMode

		/// <summary>
		/// The four ready flags below hold no local state: each forwards to CurrentContentsModeInfo
		/// and raises no change notification from this class.
		/// </summary>
		public bool IsChangeReady
		{
			get {
				return mainVM.CurrentContentsModeInfo.IsChangeReady;
			}
			set
			{
				mainVM.CurrentContentsModeInfo.IsChangeReady = value;
			}
		}

		public bool IsReady
		{
			get
			{
				return mainVM.CurrentContentsModeInfo.IsReady;
			}
			set
			{
				mainVM.CurrentContentsModeInfo.IsReady = value;
			}
		}

		public bool IsListReady
		{
			get {
				return mainVM.CurrentContentsModeInfo.IsListReady;
			}
			set
			{
				mainVM.CurrentContentsModeInfo.IsListReady = value;
			}
		}

		public bool IsGroupReady
		{
			get
			{
				return mainVM.CurrentContentsModeInfo.IsGroupReady;
			}
			set
			{
				mainVM.CurrentContentsModeInfo.IsGroupReady = value;
			}
		}

		public EGroupHeader CurrnetGroupHeader
		{
			get
			{
				return mainVM.CurrentContentsModeInfo.CurrnetGroupHeader;
			}
			set
			{
                // Changing the group header clears the shared search text first, so a new grouping
                // does not start filtered by the old search.
                ContentsMainViewModel.Instance.TopToolAreaVM.SearchText = "";
				mainVM.CurrentContentsModeInfo.CurrnetGroupHeader = value;
			}
		}



		public bool IsCurrentModeText { get; set; }

		public bool IsMyDMS
		{
			get
			{
				return isMyDMS;
			}
			set
			{
				isMyDMS = value;
                OnPropertyChanged("IsMyDMS");
			}
		}

		public bool IsPlayListCollectionChanged { get { return isPlayListCollectionChanged; }
			set
			{
				isPlayListCollectionChanged = value;
                OnPropertyChanged("IsPlayListCollectionChanged");
			}
		}

		public String GroupingName { get; set; }

		/// <summary>
		/// Null when no playlist is selected in the shared playlist model.
		/// </summary>
		public String CurrnetListID
		{
			get {
				
				if(ContentsMainModel.Instance.PlayListM.SelectedPlayListItem != null)
				{
					return ContentsMainModel.Instance.PlayListM.SelectedPlayListItem.PlayListID;
				}
				else
				{
					return null;
				}

				
			}
		}

		/// <summary>
		/// Falls back to DeviceLibrary when no playlist is selected.
		/// </summary>
		public EPlayListType CurrnetPlayListType
		{
			get {
				
				if (ContentsMainModel.Instance.PlayListM.SelectedPlayListItem != null)
				{
					return ContentsMainModel.Instance.PlayListM.SelectedPlayListItem.PlayListType;
				}
				else
				{
					return EPlayListType.DeviceLibrary;
				}
			}
		}

		public EContentsListType CurrnetListType
		{
			get
			{
				return mainVM.CurrnetListType;
			}
		}

		public EContentsDepth CurrentDepth
		{
			get
			{
				return mainVM.CurrentDepth;
			}
			set
			{
				// Equal values return early, so no redundant CurrentDepth notification is raised.
				if (mainVM.CurrentDepth == value)
					return;

				mainVM.CurrentDepth = value;
				OnPropertyChanged("CurrentDepth");
			}
		}

		public bool NoSearchResult
		{
			get { return noSearchResult; }
			set
			{

				if (noSearchResult == value)
					return;

				noSearchResult = value;

				OnPropertyChanged("NoSearchResult");
			}
		}

		#region + Contents List +

		/// <summary>
		/// Replacing the collection raises ContentsList; additions and removals inside it are
		/// reported by the ObservableCollection itself.
		/// </summary>
		public ObservableCollection<ObjectElementViewModel> ContentsList
		{
			get
			{
				return contentList;
			}
			set
			{
				contentList = value;
				OnPropertyChanged("ContentsList");
			}
		}

		public ObservableCollection<GroupElementViewModel> GroupInfoList
		{
			get
			{
				return groupInfoList;
			}
			set
			{
				groupInfoList = value;
				OnPropertyChanged("GroupInfoList");
			}
		}

		public GroupElementViewModel groupSelectedItem = null;
		public GroupElementViewModel GroupSelectedItem
		{
			get { return groupSelectedItem; }
			set
			{
				groupSelectedItem = value;
				OnPropertyChanged("GroupSelectedItem");
			}
		}

		public ObservableCollection<MediaElementViewModel> TwoDepthContentsList
		{
			get
			{
				return twoDepthContentsList;
			}
			set
			{
				twoDepthContentsList = value;
				OnPropertyChanged("TwoDepthContentsList");
			}
		}

		/// <summary>
		/// Read straight from the singleton; this class raises no notification when it changes.
		/// </summary>
		public bool IsUpdatedItems
		{
			get { return ContentsMainModel.Instance.IsUpdatedItems; }
		}

		#endregion

		#endregion

		#region + ViewModel Method +

		/// <summary>
		/// Every handler attached here is held by the long-lived singleton, which keeps this
		/// instance reachable until OnDispose removes the same handlers. CurrentListChanged,
		/// LibraryPropertyChanged and CurrentContentsModeChanged all route into
		/// OnPropertyChanged(sender, name).
		/// </summary>
		public MediaListViewModel()
		{
			this.mainVM = ContentsMainModel.Instance;
			this.currentContentsMode = mainVM.CurrentContentsModeInfo;

            mainVM.RefreshPlayList += new OnRefreshContentsList(OnRefreshPlayListRequest);
            mainVM.RefreshSelectedContentsList += new OnRefreshSelectedContentsList(OnRefreshSelectedContentsListRequest);
			mainVM.CurrentListChanged += new OnCurrentListChanged(OnPropertyChanged);
			mainVM.LibraryPropertyChanged += new OnPropertyChanged(OnPropertyChanged);

			mainVM.CurrentContentsModeInfo.CurrentContentsModeChanged +=new OnCurrentContentsModeChanged(OnPropertyChanged);
			mainVM.DMSList.SelectedDMSChanged += new OnSelectedDMSChanged(OnSelectedDeviceChanged);
		}

		protected override void OnDispose()
		{
			mainVM.RefreshPlayList -= new OnRefreshContentsList(OnRefreshPlayListRequest);
			mainVM.RefreshSelectedContentsList -= new OnRefreshSelectedContentsList(OnRefreshSelectedContentsListRequest);
			mainVM.CurrentListChanged -= new OnCurrentListChanged(OnPropertyChanged);

			mainVM.CurrentContentsModeInfo.CurrentContentsModeChanged -= new OnCurrentContentsModeChanged(OnPropertyChanged);
			mainVM.DMSList.SelectedDMSChanged -= new OnSelectedDMSChanged(OnSelectedDeviceChanged);
			mainVM.LibraryPropertyChanged -= new OnPropertyChanged(OnPropertyChanged);

			// Elements are disposed before the lists are cleared; ContentsList entries are cast by
			// ObjectType so each concrete element's Dispose runs, and entries of any other type
			// are skipped.
			foreach (var item in GroupInfoList)
			{
				item.Dispose();
			}
			GroupInfoList.Clear();

			foreach (var item in TwoDepthContentsList)
			{
				item.Dispose();
			}
			TwoDepthContentsList.Clear();

			foreach (var item in ContentsList)
			{
				switch (item.ObjectType)
				{
					case MediaObjectType.CONTAINER:
						(item as ContainerElementViewModel).Dispose();
						break;
					case MediaObjectType.MEDIA:
						(item as MediaElementViewModel).Dispose();
						break;
					case MediaObjectType.DUMMY:
						(item as DummyElementViewModel).Dispose();
						break;
					default:
						break;
				}
			}
			ContentsList.Clear();
		}

		/// <summary>
		/// Replaces ContentsList with elements built from currentContentsList. The lock is held
		/// only while the work is queued with BeginInvoke; the rebuild itself runs later on the UI
		/// thread, where the collections bound to the view are changed.
		/// </summary>
		private void OnRefreshPlayListRequest(object sender, MediaElementListModel currentContentsList, bool triggerUI)
		{
			lock (ContentsList)
			{

				Dispatcher ui = Application.Current.Dispatcher;

				ui.BeginInvoke(DispatcherPriority.Normal, new Action(
				() =>
				{
					// Old elements are disposed before the clear so they release their resources
					// before new elements take their place.
					foreach (ObjectElementViewModel item in ContentsList)
					{
						switch (item.ObjectType)
						{
							case MediaObjectType.CONTAINER:
								(item as ContainerElementViewModel).Dispose();
								break;
							case MediaObjectType.MEDIA:
								(item as MediaElementViewModel).Dispose();
								break;
							case MediaObjectType.DUMMY:
								(item as DummyElementViewModel).Dispose();
								break;
							default:
								break;
						}
					}
					ContentsList.Clear();

					// Container : 공유목록에서만 생성
					if (ContentsMainModel.Instance.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
					{
						// Containers come first and only for the shared-folder list type. A
						// ParentContainer entry is replaced by an element for its parent folder
						// flagged IsParentContainer, and is dropped when it has no parent folder.
						if (currentContentsList.CurrentFolder.Count > 0)
						{
							foreach (var item in currentContentsList.CurrentFolder)
							{
								if (item.MediaFolderType == EFolderType.ParentContainer)
								{
									if (item.ParentFolderModel != null)
									{
										// 나를 대표한 홈 폴더
										ContainerElementViewModel cevm = new ContainerElementViewModel(item.ParentFolderModel);
										cevm.IsParentContainer = true;
										ContentsList.Add(cevm);
									}
								}
								else
								{
									ContentsList.Add(new ContainerElementViewModel(item));
								}
							}


						}
					}
					// Container : 공유폴더 목록 끝.



					foreach (MediaElementModel item in currentContentsList)
					{
						// Media elements follow the containers, in the order of
						// currentContentsList.
						ContentsList.Add(new MediaElementViewModel(item));
					}

					// 내 PC의 공유된 폴더
					if (ContentsMainModel.Instance.CurrnetListType == EContentsListType.InMyPCShareShareFolder
						&& ContentsMainModel.Instance.IsContentsMode
						&& !ContentsMainViewModel.Instance.LibraryVM.MyPCShareFolderLibraryVM.IsOnSharedFolderLoading)
					{
						// A single dummy element is appended last, only in the shared-folder list
						// while contents mode is on and the shared-folder library is not still
						// loading.
						ContentsList.Add(new DummyElementViewModel());
					}

					// With triggerUI, IsReady and IsListReady are reset to false on the shared
					// mode info after the list is rebuilt.
					if(triggerUI)
					{
						IsReady = false;
						IsListReady = false;
					}
				}));
			}
		}

		/// <summary>
		/// Appends to ContentsList without clearing it and without the dispatcher, so it runs on
		/// the raising thread; IsPlayListCollectionChanged is then set so listeners are notified.
		/// </summary>
		private void OnRefreshSelectedContentsListRequest(object sender, MediaElementListModel currentContentsList)
		{
			lock (ContentsList)
			{
				foreach (MediaElementModel item in currentContentsList)
				{
					ContentsList.Add(new MediaElementViewModel(item));
				}
				IsPlayListCollectionChanged = true;
			}
		}

		/// <summary>
		/// Forwards a model's property name as this view model's change notification; a change of
		/// CurrnetListType also raises CurrnetPlayListType, so bindings to both update.
		/// </summary>
		public void OnPropertyChanged(object sender, string propertyName)
		{
			if (propertyName.Equals("CurrnetListType"))
				OnPropertyChanged("CurrnetPlayListType");
			OnPropertyChanged(propertyName);
		}

		public void OnSelectedDeviceChanged(object sender, DMSElementModel selectedDevice)
		{
			if (selectedDevice != null)
			{
				IsMyDMS = selectedDevice.IsMyDMS;
			}
		}
		#endregion

		#region Command
		#region - Change Sort & Apply Group
		ICommand cmd_ApplyGroup = null;
		public ICommand CMD_ApplyGroup
		{
			get
			{
				if (cmd_ApplyGroup == null)
					cmd_ApplyGroup = new RelayCommand((param) =>
					{
						COMMAND_ApplyGroup(param);
					});
				return cmd_ApplyGroup;
			}
		}

		/// <summary>
		/// Disposes and clears the group and second-level lists, optionally switches the header,
		/// then groups the current media. For Album values "b", "A", "b", ordering by lowercase
		/// gives A, b, b, and GroupBy keeps first-seen order, yielding groups A (1) and b (2). The
		/// key is the exact string, so "Rock" and "rock" sort together but form separate groups.
		/// </summary>
		public void COMMAND_ApplyGroup(Object param)
		{
			// 초기화
			foreach (var item in GroupInfoList)
			{
				item.Dispose();
			}
			GroupInfoList.Clear();

			foreach (var item in TwoDepthContentsList)
			{
				item.Dispose();
			}
			TwoDepthContentsList.Clear();

			// 다시 그루핑 하는 경우
			if ((param is EGroupHeader) && ((EGroupHeader)param) != CurrnetGroupHeader)
			{
				// Only an EGroupHeader different from the current one is applied; any other param
				// regroups with the existing header.
				CurrnetGroupHeader = (EGroupHeader)param;
			}

			// result stays null for a header with no case below; then nothing is grouped and the
			// lists just cleared stay empty.
			IEnumerable<GroupElementModel> result = null;

			var list = GetMediaList();

			switch (CurrnetGroupHeader)
			{
				case EGroupHeader.Album:
					{
						result = list.OrderBy<MediaElementViewModel, String>(d => d.Album.ToLower()).GroupBy(e => new { e.Album }).Select((clg) =>
						new GroupElementModel() { GroupingName = clg.Key.Album, ContentCount = clg.Count(), GroupType = EGroupType.Others });
					}
					break;

				case EGroupHeader.Artist:
					{
						result = list.OrderBy<MediaElementViewModel, String>(d => d.Artist.ToLower()).GroupBy(e => new { e.Artist }).Select((clg) =>
						new GroupElementModel() { GroupingName = clg.Key.Artist, ContentCount = clg.Count(), GroupType = EGroupType.Others });
					}
					break;

				case EGroupHeader.Day:
					{
						result = list.OrderBy<MediaElementViewModel, String>(d => d.Day.ToLower()).GroupBy(e => new { e.Day }).Select((clg) =>
						new GroupElementModel() { GroupingName = clg.Key.Day, ContentCount = clg.Count(), GroupType = EGroupType.Others });
					}
					break;

				case EGroupHeader.Genre:
					{
						result = list.OrderBy<MediaElementViewModel, String>(d => d.Genre.ToLower()).GroupBy(e => new { e.Genre }).Select((clg) =>
						new GroupElementModel() { GroupingName = clg.Key.Genre, ContentCount = clg.Count(), GroupType = EGroupType.Genre });
					}
					break;

				case EGroupHeader.Location:
					{
						result = list.OrderBy<MediaElementViewModel, String>(d => d.FileLocation.ToLower()).GroupBy(e => new { e.FileLocation }).Select((clg) =>
						new GroupElementModel() { GroupingName = clg.Key.FileLocation, ContentCount = clg.Count(), GroupType = EGroupType.FileLocation });
					}
					break;

				case EGroupHeader.Month:
					{
						result = list.OrderBy<MediaElementViewModel, String>(d => d.Month.ToLower()).GroupBy(e => new { e.Month }).Select((clg) =>
						new GroupElementModel() { GroupingName = clg.Key.Month, ContentCount = clg.Count(), GroupType = EGroupType.Others });
					}
					break;

				case EGroupHeader.Year:
					{
						result = list.OrderBy<MediaElementViewModel, String>(d => d.Year.ToLower()).GroupBy(e => new { e.Year }).Select((clg) =>
						new GroupElementModel() { GroupingName = clg.Key.Year, ContentCount = clg.Count(), GroupType = EGroupType.Others });
					}
					break;

				default:

					break;
			}


			// result is a deferred query: Count() enumerates it once, and ApplyGrouping enumerates
			// it again, creating fresh GroupElementModel objects, which are the ones kept.
			if (result != null && result.Count() > 0)
				ApplyGrouping(result);
		}

		
		/// <summary>
		/// Copies the MEDIA entries of ContentsList into a new collection, skipping containers and
		/// dummies, so later queries run on this snapshot rather than the live list.
		/// </summary>
		private Collection<MediaElementViewModel> GetMediaList()
		{
			var dest = new Collection<MediaElementViewModel>();

			foreach (ObjectElementViewModel item in ContentsList)
			{
				if (item.ObjectType == MediaObjectType.MEDIA)
					dest.Add(item as MediaElementViewModel);
			}
			return dest;
		}

        /// <summary>
        /// For each group, adds a view model, then fills the group model from its members:
        /// representative thumbnail, track and album numbers from the first member, and FileSize
        /// summed over members, so members of 1 MB and 3 MB add 4 MB. Groups with no members keep
        /// only their name and count. IsGroupReady is reset to false at the end.
        /// </summary>
        private void ApplyGrouping(IEnumerable<GroupElementModel> result)
		{
			foreach (var item in groupInfoList)
			{
			    item.Dispose();
			}
			groupInfoList.Clear();

			foreach (var groupElement in result)
			{
                groupInfoList.Add(new GroupElementViewModel(groupElement));

                // mList is a deferred query over the snapshot GetMediaList made for this call, so
                // ContentsInGroup re-runs the filter each time it is enumerated.
                var mList = GetContentsInSelectedGroup(groupElement);

                if (mList.Count() > 0)
                {
					MediaElementModel mm = mList.ElementAt(0);

					/* 그룹 컨텐츠의 대표 썸네일 가져옴 */
					GetRepresentThumbnail(groupElement, mList, mm.DeviceUDN);

					groupElement.TrackNumber = mm.TrackNumber;
					groupElement.AlbumNumber = mm.AlbumNumber;

                    foreach (var md in mList)
                    {
						groupElement.FileSize += md.FileSize;
                    }

                    groupElement.ContentsInGroup = mList;
                }
		    }

            IsGroupReady = false;
		}

		/// <summary>
		/// For a location group, the large icon of the first member's device is used when that
		/// device is found. Otherwise the first member with a loaded Thumbnail wins; failing that,
		/// the first with a non-empty ThumbnailUri. For members [A: only a URI, B: a thumbnail], A
		/// is taken first and then replaced by B.
		/// </summary>
		private void GetRepresentThumbnail(GroupElementModel groupElement, IEnumerable<MediaElementModel> mediaList, String deviceUDN)
		{
			// NAS >> 장비 아이콘으로 대체
			if(groupElement.GroupType == EGroupType.FileLocation)
			{
				DMSElementModel ddm = ContentsMainModel.Instance.GetDMSElementByUDN(deviceUDN);
				if(ddm != null)
				{
					groupElement.ThumbnailUri = ddm.DeviceIconUri_Large;
					groupElement.Thumbnail = ddm.DeviceIcon_Large;
					return;
				}
			}


			foreach (var item in mediaList)
			{
				if (item.Thumbnail != null)
				{
					groupElement.model = item;
					break;
				}

				if (groupElement.model == null && !String.IsNullOrEmpty(item.ThumbnailUri))
				{
					groupElement.model = item;
				}
			}

			// The group subscribes to its chosen member's PropertyChanged, so the group's
			// OnPropertyChanged handler runs whenever that member's properties change.
			if (groupElement.model != null)
			{
				groupElement.model.PropertyChanged += new OnPropertyChanged(groupElement.OnPropertyChanged);
			}
		}

        /// <summary>
        /// Returns, as a deferred query, the models whose field for the current header equals the
        /// group's name exactly; for a header with no case it returns null.
        /// </summary>
        public IEnumerable<MediaElementModel> GetContentsInSelectedGroup(GroupElementModel ge)
        {
            var list = GetMediaList();
            IEnumerable<MediaElementModel> dest = null;

			switch (CurrnetGroupHeader)
			{
				case EGroupHeader.Album:
					{
						dest = (from d in list where d.Album == ge.GroupingName select d.GetModel());
					}
					break;

				case EGroupHeader.Artist:
					{
						dest = (from d in list where d.Artist == ge.GroupingName select d.GetModel());
					}
					break;

				case EGroupHeader.Day:
					{
						dest = (from d in list where d.Day == ge.GroupingName select d.GetModel());
					}
					break;

				case EGroupHeader.Genre:
					{
						dest = (from d in list where d.Genre == ge.GroupingName select d.GetModel());
					}
					break;

				case EGroupHeader.Location:
					{
						dest = (from d in list where d.FileLocation == ge.GroupingName select d.GetModel());
					}
					break;

				case EGroupHeader.Month:
					{
						dest = (from d in list where d.Month == ge.GroupingName select d.GetModel());
					}
					break;

				case EGroupHeader.Year:
					{
						dest = (from d in list where d.Year == ge.GroupingName select d.GetModel());
					}
					break;

				default:

					break;
			}
			return dest;
		}
		#endregion
		#region - ModeListBox

		#region + Select Group in FilterList +
		ICommand cmd_SelectGroupElement = null;
		public ICommand CMD_SelectGroupElement
		{
			get
			{
				if (cmd_SelectGroupElement == null)
					cmd_SelectGroupElement = new RelayCommand((param) =>
					{
						COMMAND_SelectGroupElement(param);
					});
				return cmd_SelectGroupElement;
			}
		}

		/// <summary>
		/// Recounts every group from ContentsInGroup first, since those queries re-run over their
		/// snapshots. An empty selected group returns early and leaves TwoDepthContentsList as it
		/// was; otherwise the list is rebuilt and the group's models become the shared selection.
		/// </summary>
		public void COMMAND_SelectGroupElement(Object param)
		{
			GroupElementViewModel gvm = param as GroupElementViewModel;


			/* 포커스 옮기기 전에 Group Count 재갱신 */ 
			foreach (GroupElementViewModel item in GroupInfoList)
			{
				item.GetModel.ContentCount = item.GetModel.ContentsInGroup.Count();
			}

			ArrayList selectedGroupList = new ArrayList();
			IEnumerable<MediaElementModel> contentsInSelectedGroup = GetContentsInSelectedGroup(gvm.GetModel);

			if (contentsInSelectedGroup.Count() > 0)
			{
				foreach (var item in TwoDepthContentsList)
				{
					item.Dispose();
				}
				TwoDepthContentsList.Clear();
			}
			else
			{
				return;
			}

			foreach (MediaElementModel item in contentsInSelectedGroup)
			{
				TwoDepthContentsList.Add(new MediaElementViewModel(item));
				selectedGroupList.Add(item);
			}

			ContentsMainModel.Instance.CurrentContentsList.SelectedItems = selectedGroupList;
		}

		#endregion

		#region + Refresh Shared Folder List +

		ICommand cmd_RefreshSharedList = null;
		public ICommand CMD_RefreshSharedList
		{
			get
			{
				if (cmd_RefreshSharedList == null)
					cmd_RefreshSharedList = new RelayCommand((param) =>
					{
						COMMAND_RefreshSharedList();
					});
				return cmd_RefreshSharedList;
			}
		}

		public void COMMAND_RefreshSharedList()
		{
		}

		#endregion

		#region + LocalPayer +

		ICommand cmd_LoadLocalPlayer = null;
		public ICommand CMD_LoadLocalPlayer
		{
			get
			{
				if (cmd_LoadLocalPlayer == null)
					cmd_LoadLocalPlayer = new RelayCommand((param) =>
					{
						COMMAND_LoadLocalPlayer();
					});
				return cmd_LoadLocalPlayer;
			}
		}

		public void COMMAND_LoadLocalPlayer()
		{
		}

		#endregion

		#region + Set Preference On/Off +
		
		ICommand cmd_RatingOn = null;
		public ICommand CMD_RatingOn
		{
			get
			{
				if (cmd_RatingOn == null)
					cmd_RatingOn = new RelayCommand((param) =>
					{
						COMMAND_RatingOn();
					});
				return cmd_RatingOn;
			}
		}

		/// <summary>
		/// Sets preference 1 on every selected model that is connected; disconnected ones are
		/// skipped without notice. COMMAND_RatingOff below does the same with 0.
		/// </summary>
		public void COMMAND_RatingOn()
		{
			foreach (MediaElementModel item in mainVM.CurrentContentsList.SelectedItems)
			{
				if (item.IsConnected)
				{
					item.SetPreferenceToDB(1);
				}
			}
		}

		ICommand cmd_RatingOff = null;
		public ICommand CMD_RatingOff
		{
			get
			{
				if (cmd_RatingOff == null)
					cmd_RatingOff = new RelayCommand((param) =>
					{
						COMMAND_RatingOff();
					});
				return cmd_RatingOff;
			}
		}

		public void COMMAND_RatingOff()
		{
			foreach (MediaElementModel item in mainVM.CurrentContentsList.SelectedItems)
			{
				if (item.IsConnected)
				{
					item.SetPreferenceToDB(0);
				}
			}
		}
		#endregion

		#region + Remove Contents in list +
		ICommand cmd_RemoveMediaElement = null;
		public ICommand CMD_RemoveMediaElement
		{
			get
			{
				if (cmd_RemoveMediaElement == null)
					cmd_RemoveMediaElement = new RelayCommand((param) =>
					{
						COMMAND_RemoveMediaElement(param);
					});
				return cmd_RemoveMediaElement;
			}
		}

		/// <summary>
		/// Collects the LocalFolderPath of each selected media element and removes those files from
		/// the selected folder of the local PC model, but only for the shared-folder list type; in
		/// other list types, or with no selected folder, nothing happens. A null or non-ArrayList
		/// argument returns at once.
		/// </summary>
		public void COMMAND_RemoveMediaElement(Object obj)
		{
			ArrayList objectList = obj as ArrayList;

			if (objectList == null)
				return;

			// Delete
			Collection<String> removeContents = new Collection<string>();
			foreach (MediaElementViewModel item in objectList)
			{
				// 선택된 item은 모두 파일
				// Collection에 목록 저장
				removeContents.Add(item.LocalFolderPath);
			}

			if (removeContents.Count > 0)
			{
                if (ContentsMainModel.Instance.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
				{
					MyPCDMSElementModel pc = ContentsMainModel.Instance.MyPCDMSModel;
					if (pc != null && pc.SelectedFolder != null)
					{
						pc.SelectedFolder.RemoveSelectedFilesFromCurrenFolder(removeContents.ToArray());
					}					
				}
			}
		}

		ICommand cmd_RemoveContainerElement = null;
		public ICommand CMD_RemoveContainerElement
		{
			get
			{
				if (cmd_RemoveContainerElement == null)
					cmd_RemoveContainerElement = new RelayCommand((param) =>
					{
						COMMAND_RemoveContainerElement(param);
					});
				return cmd_RemoveContainerElement;
			}
		}

		/// <summary>
		/// Removes the shared folder at the container's LocalFolderPath from the local PC model; a
		/// non-container argument or a null PC model does nothing.
		/// </summary>
		public void COMMAND_RemoveContainerElement(Object obj)
		{
			ContainerElementViewModel objContainer = obj as ContainerElementViewModel;

			if (objContainer == null)
				return;

			if (ContentsMainModel.Instance.MyPCDMSModel != null)
			{
				ContentsMainModel.Instance.MyPCDMSModel.RemoveSharedFolder(objContainer.LocalFolderPath );
				
			}
		}
		#endregion

		#region + Remove selected item in My page +

		/// <summary>
		/// Removes each selected media item from both the selected playlist's MediaList and the
		/// current contents list, then asks the singleton to refresh with true and flags the
		/// playlist as changed. Non-media items are ignored, and with no selected playlist nothing
		/// is removed or flagged.
		/// </summary>
		public void RemoveSelectedContents(IList SelectedItems)
		{
			PlayListItemModel selectedPlayList = mainVM.PlayListM.SelectedPlayListItem;
			if (selectedPlayList == null)
				return;

			// 선택한 항목들 제거
			foreach (ObjectElementViewModel item in SelectedItems)
			{
				if(item.ObjectType == MediaObjectType.MEDIA)
				{
					selectedPlayList.MediaList.Remove((item as MediaElementViewModel).GetModel());
					mainVM.CurrentContentsList.Remove(item.GetModel());
				}
			}
			mainVM.RefreshContents(true);

			IsPlayListCollectionChanged = true;
		}


		/// <summary>
		/// The depth is written to the singleton directly, so this class's CurrentDepth
		/// notification is not raised. Only media items reach the shared selection; containers and
		/// dummies are dropped.
		/// </summary>
		public void SetSelectedItems(IList selectedItems, Boolean isTwoDepthDetail)
		{
			if (isTwoDepthDetail)
			{
				ContentsMainModel.Instance.CurrentDepth = EContentsDepth.TwoDepthDetail;
			}

			// 선택된 ContentsList를 set
			ArrayList selectedList = new ArrayList();
			foreach (ObjectElementViewModel item in selectedItems)
			{
				if (item.ObjectType == MediaObjectType.MEDIA)
				{
					MediaElementModel mdm = (item as MediaElementViewModel).GetModel();
					selectedList.Add(mdm);
				}
			}

			ContentsMainModel.Instance.CurrentContentsList.SelectedItems = selectedList;
		}

		/// <summary>
		/// Builds the shared selection from all members of every selected group, group by group in
		/// the order given.
		/// </summary>
		public void SetSelectedItemsFromGroup(IList selectedItems)
		{
			ArrayList selectedList = new ArrayList();
			foreach (GroupElementViewModel item in selectedItems)
			{
				IEnumerable<MediaElementModel> list = GetContentsInSelectedGroup(item.GetModel);
				
				foreach (MediaElementModel  subItem in list)
				{
					selectedList.Add(subItem);
				}
			}

			ContentsMainModel.Instance.CurrentContentsList.SelectedItems = selectedList;
		}

		/// <summary>
		/// Moves the selected items to moveIndex, which must lie in 0 to Count inclusive; with 5
		/// items, 5 passes and 6 skips the move. After a move the selected playlist's MediaList is
		/// replaced by the reordered list under a lock on it, then the singleton refreshes with
		/// false. IsPlayListCollectionChanged is set true even when the move is skipped.
		/// </summary>
		public void MoveSelectedItems(IList SelectedItems, int moveIndex)
		{

			MediaElementListModel mediaList = ContentsMainModel.Instance.CurrentContentsList;
			if (moveIndex >= 0 && moveIndex <= mediaList.Count)
			{
				MediaElementListModel selectedItemlist = new MediaElementListModel();

				foreach (MediaElementViewModel mv in SelectedItems)
				{
					selectedItemlist.Add(mv.GetModel());
				}
				mediaList.MovePlayListItems(selectedItemlist, moveIndex);

				lock (mediaList)
				{
					PlayListItemModel selectedPlayList = ContentsMainModel.Instance.PlayListM.SelectedPlayListItem;
					if (selectedPlayList != null)
					{
						selectedPlayList.MediaList.Clear();
						selectedPlayList.MediaList.AddRange(mediaList);
					}
				}
				ContentsMainModel.Instance.RefreshContents(false);
			}

			IsPlayListCollectionChanged = true;
		}




		#endregion

		#region + Sort Header +

		/// <summary>
		/// Sorts the shared current list by the column header and direction, then asks the
		/// singleton to refresh with false.
		/// </summary>
		public void SortPlayList(String columnHeader, ListSortDirection sortDirection)
		{
			mainVM.CurrentContentsList.SortCurrentItems(columnHeader, sortDirection);
			mainVM.RefreshContents(false);
		}
		#endregion


		#region + Search +
		/// <summary>
		/// Filters by title for the shared-folder and playlist lists, and by the stored condition
		/// for the main photo, video and audio lists; other list types skip filtering. The helper
		/// works on ContentsList and the shared current list.
		/// </summary>
		public void SearchContents(String searchText, String searchCondition)
		{
			// Cleared first so an earlier empty result does not linger when this search finds
			// items.
			NoSearchResult = false;
			EContentsListType _currnetListType = mainVM.CurrnetListType;
			MediaElementListModel _contentsList = mainVM.CurrentContentsList;
			EContentsDepth _currentDepth = mainVM.CurrentDepth;

			searchHelper.SearchText = searchText;
			searchHelper.SearchCondition = searchCondition;

			if (_currnetListType == EContentsListType.InMyPCShareShareFolder
				|| _currnetListType == EContentsListType.InPlayList)
			{
				searchHelper.SearchContentsByTitle(ContentsList, _contentsList);
			}
			else if (_currnetListType == EContentsListType.MainPhoto
				|| _currnetListType == EContentsListType.MainVideo
				|| _currnetListType == EContentsListType.MainAudio)
			{
				searchHelper.SearchContentsByCondition(ContentsList, _contentsList);
			}
			
			

			// Which list decides an empty result depends on depth: ContentsList at None,
			// GroupInfoList at OneDepth, and either GroupInfoList or TwoDepthContentsList being
			// empty at the two-level depths. The singleton is notified only after the flag is set.
			switch (_currentDepth)
			{
				case EContentsDepth.None:
					if (ContentsList.Count <= 0)
						NoSearchResult = true;
					break;
				case EContentsDepth.OneDepth:
					if(GroupInfoList.Count <= 0)
						NoSearchResult = true;

                    break;
				case EContentsDepth.TwoDepth:
				case EContentsDepth.TwoDepthDetail:
                    if (GroupInfoList.Count <= 0)
                        NoSearchResult = true;
					if (TwoDepthContentsList.Count <= 0)
						NoSearchResult = true;
					break;
				default:
					break;
			}

			mainVM.NotifyContentsListSearchCompleted();
		}
		#endregion


		#endregion

	}
	#endregion
}
