/*
 * Holds the top toolbar's search state and status values. SearchText and SearchCondition are
 * notifying fields written from a search box, and COMMAND_SearchContents passes them to the media
 * list's SearchContents. Every CurrentListChanged or LibraryPropertyChanged from ContentsMainModel
 * re-raises the property name and resets the search to empty text under All. A file-scan state
 * change refreshes IsMyDMSOnBuinding.
 */
using System.Windows;
using System.Windows.Input;

using AllShareCore.Models;
using AllShareCore.Util;

using Common.Util;


namespace AllShareContents.ViewModel
{
    public class TopToolAreaViewModel : ViewModelBase
    {
        #region Interface Property

        public bool IsUpdatedItems
        {
            get
            {
                return ContentsMainModel.Instance.IsUpdatedItems;
            }
        }

        public EContentsListType CurrnetListType
        {
            get
            {
                return this.mainModel.CurrnetListType;
            }
        }

        public string DeviceName
        {
            get
            {
                if (PlayerMainModel.Instance.SelectedPlayer != null)
                {
                    return PlayerMainModel.Instance.SelectedPlayer.FriendlyName;
                }

                return null;
            }
        }

        private string searchText;
        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                this.searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        private string searchCondition;
        public string SearchCondition
        {
            get { return searchCondition; }
            set
            {
                searchCondition = value;
                OnPropertyChanged("SearchCondition");
            }
        }

        /// <summary>
        /// True while the MyDMS file scan has not completed; OnFileScanStateChanged re-raises it.
        /// </summary>
        public bool IsMyDMSOnBuinding
        {
            get
            {
                return (!MyDMSServiceHelper.Instance.IsFileScanCompleted);
            }
        }

        #endregion

        private ContentsMainModel mainModel = ContentsMainModel.Instance;

        public TopToolAreaViewModel()
        {
            this.mainModel.CurrentListChanged += new AllShareCore.Models.Event.OnCurrentListChanged(this.OnPropertyChanged);
            this.mainModel.LibraryPropertyChanged += new AllShareCore.Models.Event.OnPropertyChanged(this.OnPropertyChanged);
            MyDMSServiceHelper.Instance.FileScanStateChanged += new MyDMSServiceHelper.OnPropertyChanged(OnFileScanStateChanged);
        }

        protected override void OnDispose()
        {
            this.mainModel.CurrentListChanged -= new AllShareCore.Models.Event.OnCurrentListChanged(this.OnPropertyChanged);
            this.mainModel.LibraryPropertyChanged -= new AllShareCore.Models.Event.OnPropertyChanged(this.OnPropertyChanged);
            MyDMSServiceHelper.Instance.FileScanStateChanged -= new MyDMSServiceHelper.OnPropertyChanged(OnFileScanStateChanged);
        }

        private RelayCommand cmd_SearchContents;

        public ICommand CMD_SearchContents
        {

            get
            {
                // Created on first access and cached, so every binding shares one command.
                return this.cmd_SearchContents ?? (this.cmd_SearchContents = new RelayCommand(param => this.COMMAND_SearchContents()));
            }
        }

        public void COMMAND_SearchContents()
        {
            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.SearchContents(this.searchText, this.searchCondition);
        }

        private RelayCommand cmd_CancelSearch;

        public ICommand CMD_CancelSearch
        {

            get
            {
                return this.cmd_CancelSearch ?? (this.cmd_CancelSearch = new RelayCommand(param => COMMAND_CancelSearch()));
            }
        }

        /// <summary>
        /// Clearing goes through the setter, so listeners are notified before the search runs with
        /// the empty text.
        /// </summary>
        public void COMMAND_CancelSearch()
        {
            this.SearchText = "";
            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.SearchContents(this.SearchText, this.SearchCondition);
        }

        /// <summary>
        /// Any list or library change re-raises its name and then resets both search fields, so a
        /// new list starts with empty text under All.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
            this.SearchText = "";
            this.SearchCondition = "All";
        }

        private void OnFileScanStateChanged(object sender, string propertyName)
        {
            OnPropertyChanged("IsMyDMSOnBuinding");
        }
    }
}
