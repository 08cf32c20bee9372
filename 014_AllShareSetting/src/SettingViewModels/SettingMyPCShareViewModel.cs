/*
 * Presents local sharing settings held in a SettingShareModel that the caller owns and may share
 * with other view models. The constructor refreshes the model and copies its shared-folder list
 * into an observable list. It then keeps that list in step through the model's folder-added and
 * folder-removed events. Model property changes are re-raised as this view model's own, and
 * file-scan state changes from the MyDMSServiceHelper singleton trigger a shared-folder check. On
 * a first execution it also sets the device name and adds three default media folders. OnDispose
 * detaches each handler the constructor attached.
 */
using System;

using AllShareCore.Models.Setting;
using AllShareCore.Util;
using Common.Util;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
namespace AllShareSetting.SettingViewModels {
	public class SettingMyPCShareViewModel : ViewModelBase {
		protected SettingShareModel settingM;
		public SettingShareModel SettingShareTemp {
			get {
				return settingM;
			}
		}

		public bool IsChanged {
			get {
				return settingM.IsChanged;
			}
		}

		public bool IsKiesInstalled {
			get {
				return settingM.IsKiesInstalled;
			}
		}

		public bool IsShareMyContents {
			get {
				return settingM.IsShareMyContents;
			}
		}
		/// <summary>
		/// On a first execution this reports true whatever the model's own IsServerOn flag holds.
		/// </summary>
		public bool IsServerOn {
			get {
				if (settingM.IsFirstAllShareExecution) {
					return true;
				}
				return settingM.IsServerOn;
			}

		}

		public bool IsReady {
			get { //true == isEnable, false == ! isEnable
				return MyDMSServiceHelper.Instance.IsFileScanCompleted;
			}
			set {
				OnPropertyChanged("IsEnable");
			}
		}
		public bool OnMyDMSStateChanging {
			get {
				return settingM.OnMyDMSStateChanging;
			}
		}
		//[$ENHC-130406-02]+
		public string MyDMSName {
			get {
				return settingM.MyDeviceName;
			}
			set {
				settingM.MyDeviceName = value;
				OnPropertyChanged("MyDMSName");
			}
		}

		public string IPAddress {
			get {
				return settingM.IPAddress;
			}
			set {
				settingM.IPAddress = value;
				OnPropertyChanged("IPAddress");
			}
		}

		private ObservableCollection<string> shareFolderList = new ObservableCollection<string>();
		public ObservableCollection<string> ShareFolderList {
			get {
				return shareFolderList;
			}
			set {
				shareFolderList = value;
				OnPropertyChanged("ShareFolderList");
			}
		}
		public SettingMyPCShareViewModel(SettingShareModel settingShareModelTemp) {
			settingM = settingShareModelTemp;
			
			// Cleared before Initialize so the screen starts with no state change in progress.
			settingM.OnMyDMSStateChanging = false;
			Initialize();
			// Attached after Initialize has copied the current list, so only later model changes
			// reach ShareFolderList through these handlers.
			settingM.SettingFolderAdded += OnSettingFolderAdded;
			settingM.SettingFolderRemoved += OnSettingFolderRemoved;
			MyDMSServiceHelper.Instance.FileScanStateChanged += OnFileScanStateChanged;

			if (settingM.IsFirstAllShareExecution) {
				//init shared folder list for first execution
				//[ENHC-130405-01]+
				if (RegistryManager.ServerFriendlyName.Contains("[PC]")){
					// Strips the leading tag, so a friendly name of "[PC]Desk" gives the device
					// name "Desk".
					settingM.MyDeviceName = RegistryManager.ServerFriendlyName.Substring("[PC]".Length);
				}
				
				settingM.SetServerName(settingM.MyDeviceName);
				settingM.AddSharedFolder(AllShareConfigurationData.MyVideos);
				settingM.AddSharedFolder(AllShareConfigurationData.MyPictures);
				settingM.AddSharedFolder(AllShareConfigurationData.MyMusics);
			}

			// Subscribed last, so the model changes made above in the constructor are not
			// forwarded as property changes.
			settingM.PropertyChanged += OnPropertyChanged;
		}

		/// <summary>
		/// Pulls the local IP address and server name into the model, refreshes the model's folder
		/// list and rebuilds ShareFolderList from it, so the bound list holds exactly the model's
		/// entries.
		/// </summary>
		public void Initialize() {
			//refresh modeldata
			settingM.IPAddress = NetworkManager.getLocalIPAddress();
			settingM.MyDeviceName = settingM.GetServerName();
			settingM.RefreshSharedFolderList();
			ShareFolderList.Clear();
			foreach (string folderName in settingM.ShareFolderList) {
				ShareFolderList.Add(folderName);
			}
			// Reset last so that the refresh itself does not count as an edit.
			settingM.IsChanged = false;
		}

		protected override void OnDispose() {
			ShareFolderList.Clear();
			settingM.SettingFolderAdded -= OnSettingFolderAdded;
			settingM.SettingFolderRemoved -= OnSettingFolderRemoved;
			MyDMSServiceHelper.Instance.FileScanStateChanged -= OnFileScanStateChanged;
			settingM.PropertyChanged -= OnPropertyChanged;
        }

		#region EventHandler

		public void OnSettingFolderAdded(object sender, string folderName) {
			ShareFolderList.Add(folderName);
		}
		public void OnSettingFolderRemoved(object sender, string folderName) {
			// Removes the first equal string; a name not in the list leaves it unchanged.
			ShareFolderList.Remove(folderName);
		}

		protected void OnPropertyChanged(object sender, string propertyName) {
			//change여부는 별도로 해준다.
			OnPropertyChanged(propertyName);
		}

		/// <summary>
		/// The property name is ignored; any scan state change leads to a shared-folder check.
		/// </summary>
		private void OnFileScanStateChanged(object sender, string propertyName) {
			settingM.CheckSharedFolderUpdated();
		}


		#endregion EventHandler
	}
}
