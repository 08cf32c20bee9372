/*
 * Wraps a FolderElementModel as a container entry in a contents list, exposing its ID, name,
 * device UDN and local path through the shared ObjectElementViewModel members. When
 * IsParentContainer is set, the entry poses as the parent-folder item by reporting the configured
 * parent folder name as its title. The browse command asks the wrapped model to refresh its
 * contents.
 */
using System;
using System.Windows.Input;
using Common.Util;
using AllShareCore.Models;

namespace AllShareContents.ViewModel.ContentsListViewModels
{
    public class ContainerElementViewModel : ObjectElementViewModel
    {
        #region field & properties.
        private readonly FolderElementModel _folderModel;
        /// <summary>
        /// Set by the code that builds the list; when true, Title returns the parent folder name
        /// instead of the model's folder name.
        /// </summary>
        public bool IsParentContainer;
        #endregion

        #region properties
        public FolderElementModel GetModel
        {
            get { return _folderModel; }
        }

        public override string LocalFolderPath
        {
            get
            {
                if (GetModel != null)
                    return GetModel.LocalFolderPath;

                return string.Empty;
            }
        }

        public override string ObjectID
        {
            get { return _folderModel.FolderID; }
        }

        public override string Title
        {
            get
            {
                // The parent-folder check comes before the null check, so a parent entry gets its
                // title even without a model.
                if (IsParentContainer)
                {
                    return AllShareConfigurationData.ParantFolderName;
                }
                else
                {
                    if (_folderModel == null)
                        return null;

                    return _folderModel.FolderName;
                }
            }
        }

        public override string DeviceUDN
        {
            get
            {
                if (_folderModel == null)
                    return null;

                return _folderModel.DeviceUDN;
            }
        }

        public override MediaObjectType ObjectType
        {
            get { return MediaObjectType.CONTAINER; }
        }

        public override bool IsParentFolder
        {
            get
            {
                // Parent detection compares titles, so a real folder whose name equals
                // ParantFolderName is also reported as a parent folder.
                if (this.Title.Equals(AllShareConfigurationData.ParantFolderName))
                    return true;
                else
                    return false;
            }
        }
        #endregion

        #region Constructor.

        public ContainerElementViewModel(FolderElementModel fm)
        {
            _folderModel = fm;
        }
        #endregion

        #region Event command list
        RelayCommand cmd_BrowseContainer = null;
        #endregion

        #region Single folder looking
        public ICommand CMD_BrowseContainer
        {
            get
            {
                // Created on first access and then reused, so every binding gets the same command
                // instance; the command parameter is ignored.
                if (cmd_BrowseContainer == null)
                    cmd_BrowseContainer = new RelayCommand((param) => COMMAND_BrowseContainer());
                return cmd_BrowseContainer;
            }
        }

        public void COMMAND_BrowseContainer()
        {
            // Browsing delegates to the wrapped model, which reloads the folder's contents for the
            // contents list.
            _folderModel.UpdateContentsFromContentsList();
        }
        #endregion
    }
}
