/*
 * Backs a sharing setup screen by cloning the incoming share settings and handing that clone to a
 * nested SettingMyPCShareViewModel, so both view models read and write one private copy. Two
 * commands are created lazily on first access; one of them opens a modal popup for media folders.
 */
using System.Windows.Input;

using AllShareCore.Models.Setting;
using AllShareCore.Util;
using Common.Util;
using System.Windows;
using System.Windows.Controls;
using UI.Dialogs;
using System.Windows.Forms;
using UI.ViewUtil;
namespace AllShareSetting.SettingViewModels {
	public class FirstMyPCShareSettingViewModel : ViewModelBase {
		private SettingShareModel settingM;
		private SettingMyPCShareViewModel myPCShareVM;

		public SettingShareModel SettingShareTemp {
			get {
				return settingM;
			}
		}
		public SettingMyPCShareViewModel MyPCShareVM {
			get {
				return myPCShareVM;
			}
		}

		public bool IsSharedFolderExists {
			get {
				return settingM.IsSharedFolderExists;
			}
		}
		public FirstMyPCShareSettingViewModel(SettingShareModel settingShareModelTemp) {
			// Edits made here and through MyPCShareVM land on this clone, not on the model the
			// caller passed in.
			settingM = (SettingShareModel)settingShareModelTemp.Clone();
			myPCShareVM = new SettingMyPCShareViewModel(settingM);
			
		}
		
		protected override void OnDispose() {


		}
		#region Command
		private RelayCommand cmd_AddSharedFolder;
		public ICommand CMD_AddSharedFolder {
			get {
				if (cmd_AddSharedFolder == null) {
					// Built once on first read of the property, so every binding gets the same
					// command instance.
					cmd_AddSharedFolder = new RelayCommand(param => COMMAND_AddSharedFolder());
				}

				return cmd_AddSharedFolder;
			}
		}
		public void COMMAND_AddSharedFolder()
		{
		}
		#endregion Command
				
		#region Command
		private RelayCommand cmd_GetKiesMediaFolders;
		public ICommand CMD_GetKiesMediaFolders {
			get {
				if (cmd_GetKiesMediaFolders == null) {
					cmd_GetKiesMediaFolders = new RelayCommand(param => COMMAND_GetKiesMediaFolders());
				}

				return cmd_GetKiesMediaFolders;
			}
		}
		public void COMMAND_GetKiesMediaFolders()
		{
			// ShowDialog blocks until the popup closes; its result is not used.
			ModalWindowFrame popup = new ModalWindowFrame(UI.ViewUtil.POPUPTYPE.KIES_MEDIA_FOLDER, new ShowKiesDefaultFolderPopupViewModel(), new ShowKiesDefaultFolderPopup());
			popup.ShowDialog();
		}
		#endregion Command
	}
}
