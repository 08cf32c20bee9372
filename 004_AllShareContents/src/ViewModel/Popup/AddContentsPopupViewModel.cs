/*
 * Backs the add-contents popup. It takes the contents, library and toolbar view models from the
 * ContentsMainViewModel singleton, then disposes and clears the media list's elements, groups and
 * second-level entries before use. While alive it forwards the model's current-list change notices
 * and tracks whether the current list has any selection. Confirm adds playable copies of the
 * selected media to the selected player and requests their thumbnails, while cancel stops the
 * thumbnail loading thread. OnDispose detaches both handlers and repeats the clearing.
 */
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;
using System.Collections;
using System.Windows.Input;

namespace AllShareContents.ViewModel.Popup
{
    public class AddContentsPopupViewModel : ViewModelBase
    {
        #region Field

        /// <summary>
        /// Backing field for ExistSelectedContents, set from the current list's selection change
        /// events.
        /// </summary>
        bool existSelectedContents = false;

        ContentsListViewModel _ContentListVM;
        LibraryViewModel _LibraryVM;
        TopToolAreaViewModel _topToolAreaVM;

        RelayCommand cmd_AddContentsPopupConfirm;
        RelayCommand cmd_AddContentsPopupCancel;
        #endregion Field


        #region Property
        /// <summary>
        /// Read through from the model on each get; change notice arrives via the
        /// CurrentListChanged forwarding set up in the constructor.
        /// </summary>
        public EContentsListType CurrnetListType
        {
            get
            {
                return ContentsMainModel.Instance.CurrnetListType;
            }
        }
        
        public bool IsSharedFolderExists
        {
            get { return PlayerMainModel.Instance.SettingInfo.Share.IsSharedFolderExists; }
        }
        /// <summary>
        /// 선택된 항목이 하나라도 있는지 검사
        /// </summary>
        public bool ExistSelectedContents
        {
            get { return this.existSelectedContents; }
            set
            {
                // Equal values return early, so bindings are notified only on a real change.
                if (this.existSelectedContents == value)
                    return;

                this.existSelectedContents = value;
                OnPropertyChanged("ExistSelectedContents");
            }
        }
        #region ContentsListVM
        /// <summary>
        /// Contets ViewModel을 담당
        /// </summary>
        public ContentsListViewModel ContentListVM
        {
            get { return this._ContentListVM; }
            set
            {
                _ContentListVM = value;
                OnPropertyChanged("ContentListVM");
            }
        }
        #endregion ContentsListVM

        #region LibraryVM
        /// <summary>
        /// Library ViewModel을 담당
        /// </summary>
        public LibraryViewModel LibraryVM
        {
            get { return this._LibraryVM; }
            set
            {
                this._LibraryVM = value;
                OnPropertyChanged("LibraryVM");
            }
        }
        #endregion LibraryVM

        #region TopToolAreaVM
        /// <summary>
        /// TopToolArea ViewModel을 담당
        /// </summary>
        public TopToolAreaViewModel TopToolAreaVM
        {
            get { return this._topToolAreaVM; }
            set
            {
                this._topToolAreaVM = value;
                OnPropertyChanged("TopToolAreaVM");
            }
        }
        #endregion TopToolAreaVM
        #endregion Property

        #region Constructor
        public AddContentsPopupViewModel()
        {
            // 각 ViewModel들을 정의해준다.
            ContentListVM = ContentsMainViewModel.Instance.ContentListVM;
            LibraryVM = ContentsMainViewModel.Instance.LibraryVM;
            TopToolAreaVM = ContentsMainViewModel.Instance.TopToolAreaVM;

            #region 이전에 사용한 Container/ Media Element들은 Dispose 하고 Contents List는  비우고 시작한다.
            // Each element is disposed through the concrete type chosen by its ObjectType. An
            // element with any other type is not disposed here, but the Clear below still removes
            // it.
            foreach (ObjectElementViewModel contentsElement in ContentListVM.MediaListVM.ContentsList)
            {
                switch (contentsElement.ObjectType)
                {
                    case MediaObjectType.CONTAINER:
                        ((ContainerElementViewModel)contentsElement).Dispose();
                        break;
                    case MediaObjectType.MEDIA:
                        ((MediaElementViewModel)contentsElement).Dispose();
                        break;
                    case MediaObjectType.DUMMY:
                        ((DummyElementViewModel)contentsElement).Dispose();
                        break;
                }
            }

            // Only the Clear runs under the list's lock; the disposal loop above does not take it.
            lock (ContentListVM.MediaListVM.ContentsList)
            {
                ContentListVM.MediaListVM.ContentsList.Clear(); 
            }

            // Group entries and second-level entries are released the same way, so nothing from
            // the previous listing remains in the shared lists.
            foreach (GroupElementViewModel group in ContentListVM.MediaListVM.GroupInfoList)
            {
                group.Dispose();
            }
            ContentListVM.MediaListVM.GroupInfoList.Clear();

            foreach (MediaElementViewModel twoDepth in ContentListVM.MediaListVM.TwoDepthContentsList)
            {
                twoDepth.Dispose();
            }
            ContentListVM.MediaListVM.TwoDepthContentsList.Clear();
            #endregion 이전에 사용한 Container/ Media Element들은 Dispose 하고 Contents List는  비우고 시작한다.

            // The OnPropertyChanged(object, string) overload matches the model's event signature,
            // so the names the model reports are raised on this ViewModel unchanged.
            ContentsMainModel.Instance.CurrentListChanged += new OnCurrentListChanged(OnPropertyChanged);
            // The handler is attached to the list object that CurrentContentsList returns at
            // construction.
            ContentsMainModel.Instance.CurrentContentsList.OnSelectionChanged += new OnMediaElementListSelectionChanged(OnSelectionChanged);
        }

        protected override void OnDispose()
        {
            // Removal targets the list object that CurrentContentsList returns at dispose time.
            ContentsMainModel.Instance.CurrentListChanged -= new OnCurrentListChanged(OnPropertyChanged);
            ContentsMainModel.Instance.CurrentContentsList.OnSelectionChanged -= new OnMediaElementListSelectionChanged(OnSelectionChanged);

            foreach (ObjectElementViewModel contentsElement in ContentListVM.MediaListVM.ContentsList)
            {
                switch (contentsElement.ObjectType)
                {
                    case MediaObjectType.CONTAINER:
                        ((ContainerElementViewModel)contentsElement).Dispose();
                        break;
                    case MediaObjectType.MEDIA:
                        ((MediaElementViewModel)contentsElement).Dispose();
                        break;
                    case MediaObjectType.DUMMY:
                        ((DummyElementViewModel)contentsElement).Dispose();
                        break;
                }
            }
            ContentListVM.MediaListVM.ContentsList.Clear();

            foreach (GroupElementViewModel group in ContentListVM.MediaListVM.GroupInfoList)
            {
                group.Dispose();
            }
            ContentListVM.MediaListVM.GroupInfoList.Clear();

            foreach (MediaElementViewModel twoDepth in ContentListVM.MediaListVM.TwoDepthContentsList)
            {
                twoDepth.Dispose();
            }
            ContentListVM.MediaListVM.TwoDepthContentsList.Clear();
        }

        #endregion Constructor

        #region 선택된 항목이 있는지 체크하는 메소드
        /// <summary>
        /// Adapts the model's two-argument event to the base class notifier; the sender is not
        /// used.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// 현재 리스트의 Selected List가 변경되면 발생하는 Event
        /// </summary>
        /// <param name="sender"></param>
        void OnSelectionChanged(object sender)
        {
            // Example: selections of 0, then 2, then 3 items give false, true, true, so bindings
            // are notified only once, at the change to 2.
            MediaElementListModel model = sender as MediaElementListModel;
            if (model.SelectedItems.Count > 0)
            {
                ExistSelectedContents = true;
            }
            else
            {
                ExistSelectedContents = false;
            }
        }
        #endregion 선택된 항목이 있는지 체크하는 메소드

       
        #region Commands
        public ICommand CMD_AddContentsPopupConfirm
        {
            // The command parameter is passed on, but the handler does not use it.
            get { return cmd_AddContentsPopupConfirm ?? (cmd_AddContentsPopupConfirm = new RelayCommand(param => this.COMMAND_AddContentsPopupConfirm(param))); }
        }

        private void COMMAND_AddContentsPopupConfirm(object param)
        {
            PlayerElementModel SelectedPlayer = PlayerMainModel.Instance.SelectedPlayer;
            // The foreach casts every item of this ArrayList to MediaElementModel, so the
            // selection must hold only that type.
            ArrayList SelectedList = ContentsMainModel.Instance.CurrentContentsList.SelectedItems;
            MediaElementListModel mediaList = new MediaElementListModel();

            foreach (MediaElementModel media in SelectedList)
            {
                // Items that cannot play are skipped: with five selected and two unplayable, three
                // are added. The player receives clones rather than the library's own instances,
                // and if nothing is playable it still receives an empty list.
                if (media.CanPlay)
                {
                    MediaElementModel cloneObj = media.Clone();
                    mediaList.Add(cloneObj);
                }
            }

            SelectedPlayer.AddMediaList(mediaList);

            //Thumbnail Default Image 로드  
            ContentsMainModel.Instance.LoadThumbnailsFromMainLibrary(mediaList);
        }

        public ICommand CMD_AddContentsPopupCancel
        {
            get { return cmd_AddContentsPopupCancel ?? (cmd_AddContentsPopupCancel = new RelayCommand(param => this.COMMAND_AddContentsPopupCancel())); }
        }

        private void COMMAND_AddContentsPopupCancel()
        {
            // Cancel adds nothing; it only stops any thumbnail loading that may be running.
            ContentsMainModel.Instance.AbortLoadThumbnailThread();
        }
        #endregion Commands
    }
}
