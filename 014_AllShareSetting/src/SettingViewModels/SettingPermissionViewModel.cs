/*
 * These view models back a device permission settings page and a device edit popup.
 * SettingPermissionViewModel exposes the flags of one shared SettingPermissionModel and copies the
 * model's remote devices into an observable list of DeviceViewModel wrappers. It then keeps that
 * list in step through the model's add, remove and clear events, each of which is queued onto the
 * UI dispatcher. DeviceViewModel forwards one RemoteDeviceModel's values and re-raises its change
 * notifications. DeviceSettingEditPopupViewModel edits a working copy of a DMS element and writes
 * it back to the real element only on confirm.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllShareCore.Models.Setting;
using Common.Util;
using System.Windows;
using System.Windows.Threading;

namespace AllShareSetting.SettingViewModels
{
	public class SettingPermissionViewModel : ViewModelBase
	{
		#region DataContainer SettingRemoteModel

		/// <summary>
		/// Shared model that every property and command of this view model reads from or writes to;
		/// no value is cached here.
		/// </summary>
		SettingPermissionModel settingM;
		public SettingPermissionModel SettingRemoteTemp
		{
			get
			{
				return settingM;
			}
		}
		#endregion

		/// <summary>
		/// Read live from the model on each get, and never raised here by name.
		/// </summary>
		public bool IsChanged
		{
			get
			{
				return settingM.IsChanged;
			}
		}

		public bool IsAllowRemotePlay
		{
			get
			{
				return settingM.IsAllowRemotePlay;
			}
			set
			{
				settingM.IsAllowRemotePlay = value;
				OnPropertyChanged("IsAllowRemotePlay");
			}
		}

		/// <summary>
		/// Backed by the model's IsAskSlidePopupChecked, but the notification uses this view
		/// model's own property name.
		/// </summary>
		public bool IsAskPopupAlwaysWhenPlayRequest
		{
			get
			{
				return settingM.IsAskSlidePopupChecked;
			}
			set
			{
				settingM.IsAskSlidePopupChecked = value;
				OnPropertyChanged("IsAskPopupAlwaysWhenPlayRequest");
			}
		}

		public bool IsDefalutAccessAllow
		{
			get
			{
				return settingM.IsDefalutAccessAllow;
			}
			set
			{
				settingM.IsDefalutAccessAllow = value;
				OnPropertyChanged("IsDefalutAccessAllow");
			}
		}

		public bool IsServerOn
		{
			get
			{
				return settingM.IsServerOn;
			}
		}

		private ObservableCollection<DeviceViewModel> remoteDeviceList = new ObservableCollection<DeviceViewModel>();
		public ObservableCollection<DeviceViewModel> RemoteDeviceList
		{
			get
			{
				return remoteDeviceList;
			}
			set
			{
				remoteDeviceList = value;
				OnPropertyChanged("RemoteDeviceList");
			}
		}

		/// <summary>
		/// Initialize fills the list before any model events are subscribed, so the first fill
		/// raises no event handling here. The RemoteDeviceManager values go through the setters,
		/// which write into the model and notify the view. IsChanged is cleared last, so the model
		/// starts out unchanged after those values are copied in.
		/// </summary>
		public SettingPermissionViewModel(SettingPermissionModel settingRemoteModelTemp)
		{
			settingM = settingRemoteModelTemp;
			Initialize();

			IsAllowRemotePlay = RegistryManager.IsAllowRemotePlay;
			IsAskPopupAlwaysWhenPlayRequest = RegistryManager.IsAskPopupChecked;
			IsDefalutAccessAllow = RegistryManager.IsDefalutAccessAllow;

			settingM.RemoteDeviceAdded += new RemoteDeviceAdded(OnRemoteDeviceAdded);
			settingM.RemoteDeviceRemoved += new RemoteDeviceRemoved(OnRemoteDeviceRemoved);
			settingM.AllRemoteDevicesRemoved += new AllRemoteDevicesRemoved(OnAllRemoteDevicesRemoved);
			// Model property changes are re-raised on this view model under the same names,
			// through the private handler below.
			settingM.PropertyChanged += new OnPropertyChanged(OnPropertyChanged);
			settingM.IsChanged = false;
		}

		/// <summary>
		/// Clears the list before refilling it, so a repeated call does not duplicate entries.
		/// Event subscriptions live in the constructor, not here, so calling this again does not
		/// subscribe twice. It ends by resetting IsChanged.
		/// </summary>
		public void Initialize()
		{
			settingM.RefreshRemoteDeviceList();
            RemoteDeviceList.Clear();
			foreach (RemoteDeviceModel item in settingM.RemoteDeviceList)
			{
				RemoteDeviceList.Add(new DeviceViewModel(item));
			}
			settingM.IsChanged = false;
		}

		public void OnRemoteDeviceAdded(object sender, RemoteDeviceModel remoteDevice)
		{
			// BeginInvoke queues the add and returns at once, so a collection bound to the view is
			// only changed on the UI thread. Queued adds, removes and clears at the same priority
			// run in the order they were posted.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
													   new System.Action(
														   delegate
														   {
															   lock (RemoteDeviceList)
															{
																RemoteDeviceList.Add(new DeviceViewModel(remoteDevice));
															}
														   }));	
		}

		/// <summary>
		/// This is queued on the UI thread in the same way as the add. The entry removed is the
		/// one whose wrapped model is the model passed in.
		/// </summary>
		public void OnRemoteDeviceRemoved(object sender, RemoteDeviceModel remoteDevice)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
											new System.Action(
												delegate
												{
													lock (RemoteDeviceList)
													{
														// The loop walks from the end and stops at the first
														// match, so if two entries wrap the same model, only
														// the later one goes. With no match, the list is
														// left unchanged.
														for (int i = RemoteDeviceList.Count - 1; i >= 0; i--)
														{
															if (RemoteDeviceList[i].GetModel == remoteDevice)
															{
																RemoteDeviceList.RemoveAt(i);
																break;
															}
														}
													}
												}));				
		}

		public void OnAllRemoteDevicesRemoved(object sender)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
											new System.Action(
												delegate
												{
													lock (RemoteDeviceList)
													{
														RemoteDeviceList.Clear();
													}
												}));					
		}

		/// <summary>
		/// Model events can arrive off the UI thread, so the notification is queued on the
		/// dispatcher before the base single-argument OnPropertyChanged runs.
		/// </summary>
		private void OnPropertyChanged(object sender, string propertyName)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
											new System.Action(
												delegate
												{
													OnPropertyChanged(propertyName);
												}));			
			
		}

		// Buttons

		#region Remove All Device

		private RelayCommand cmd_RemoveAllRemoteDevice;
		/// <summary>
		/// Created on first get and reused afterwards, so bindings always see the same command
		/// instance.
		/// </summary>
		public ICommand CMD_RemoveAllRemoteDevice
		{
			get
			{
				if (cmd_RemoveAllRemoteDevice == null)
				{
					cmd_RemoveAllRemoteDevice = new RelayCommand(param => this.COMMAND_RemoveAllRemoteDevice());
				}

				return cmd_RemoveAllRemoteDevice;
			}
		}
		/// <summary>
		/// The list shown in the view is not touched here. It changes only when the model raises
		/// the removal events handled above.
		/// </summary>
		public void COMMAND_RemoveAllRemoteDevice()
		{
			settingM.RemoveAllRemoteDevice();
		}
		#endregion

		#region Remove Device

		/// <summary>
		/// The argument must be a RemoteDeviceModel; null or any other type, including a
		/// DeviceViewModel, is silently ignored.
		/// </summary>
		public void COMMAND_RemoveRemoteDevice(object obj)
		{
			RemoteDeviceModel temp = obj as RemoteDeviceModel;
			if (temp != null)
			{
				settingM.RemoveRemoteDevice(temp);
			}
		}
		#endregion

		#region Allow All Device

		private RelayCommand cmd_AllowAllRemoteDevice;
		public ICommand CMD_AllowAllRemoteDevice
		{
			get
			{
				if (cmd_AllowAllRemoteDevice == null)
				{
					cmd_AllowAllRemoteDevice = new RelayCommand(param => this.COMMAND_AllowAllRemoteDevice());
				}

				return cmd_AllowAllRemoteDevice;
			}
		}
		/// <summary>
		/// Sets each model's IsAllow directly, not through the wrappers. The wrappers refresh only
		/// if the model raises PropertyChanged, since each one listens to its model. The model's
		/// AllowAll flag is set, and the model is marked changed.
		/// </summary>
		public void COMMAND_AllowAllRemoteDevice()
		{
			foreach (RemoteDeviceModel temp in settingM.RemoteDeviceList)
			{
				temp.IsAllow = true;
			}
			settingM.AllowAll = true;
			settingM.IsChanged = true;
		}
		#endregion

		#region Deny All Device

		private RelayCommand cmd_DenyAllRemoteDevice;
		public ICommand CMD_DenyAllRemoteDevice
		{
			get
			{
				if (cmd_DenyAllRemoteDevice == null)
				{
					cmd_DenyAllRemoteDevice = new RelayCommand(param => this.COMMAND_DenyAllRemoteDevice());
				}

				return cmd_DenyAllRemoteDevice;
			}
		}
		/// <summary>
		/// Mirrors allow-all with IsAllow false and the DenyAll flag. AllowAll is not cleared here.
		/// </summary>
		public void COMMAND_DenyAllRemoteDevice()
		{
			foreach (RemoteDeviceModel temp in settingM.RemoteDeviceList)
			{
				temp.IsAllow = false;
			}
			settingM.DenyAll = true;
			settingM.IsChanged = true;
		}
		#endregion
	}

	public class DeviceViewModel : ViewModelBase
	{
		RemoteDeviceModel remoteDeviceM;
		public RemoteDeviceModel GetModel
		{
			get
			{
				return remoteDeviceM;
			}
		}

		public string FriendlyName
		{
			get
			{
				return remoteDeviceM.FriendlyName;
			}
			set
			{
				remoteDeviceM.FriendlyName = value;
				OnPropertyChanged("FriendlyName");
			}
		}
		public string DeviceUDN
		{
			get
			{
				return remoteDeviceM.DeviceUDN;
			}
		}
		public bool IsNew
		{
			get
			{
				return remoteDeviceM.IsNew;
			}
		}
		public string IPAddress
		{
			get
			{
				return remoteDeviceM.IPAddr;
			}
		}
		public bool IsAllow
		{
			get
			{
				return remoteDeviceM.IsAllow;
			}
			set
			{
				remoteDeviceM.IsAllow = value;
				OnPropertyChanged("IsAllow");
			}
		}
		public System.Windows.Media.Imaging.BitmapSource DeviceIcon
		{
			get
			{
				return remoteDeviceM.DeviceIcon;
			}
		}

		/// <summary>
		/// Subscribes to the model, so its changes are re-raised on this wrapper synchronously, on
		/// whatever thread the model raises them.
		/// </summary>
		public DeviceViewModel(RemoteDeviceModel remoteDeviceM)
		{
			this.remoteDeviceM = remoteDeviceM;
			remoteDeviceM.PropertyChanged += new OnPropertyChanged(OnRemoteDevicePropertyChanged);
		}

		/// <summary>
		/// Builds its own model and does not subscribe to it, so changes only notify through this
		/// wrapper's setters.
		/// </summary>
		public DeviceViewModel(string name, string ip, bool flag)
		{
			remoteDeviceM = new RemoteDeviceModel();
			remoteDeviceM.FriendlyName = name;
			remoteDeviceM.IPAddr = ip;
			remoteDeviceM.IsAllow = flag;
		}

		/// <summary>
		/// It is called when a property of the remote device model changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyName"></param>
		private void OnRemoteDevicePropertyChanged(object sender, string propertyName)
		{
			OnPropertyChanged(propertyName);
		}
	}

	public class DeviceSettingEditPopupViewModel : ViewModelBase
	{
		/// <summary>
		/// selectedDeviceElement is the real element; tempDeviceElement is the working copy that
		/// the popup's bindings edit.
		/// </summary>
		DMSElementModel selectedDeviceElement;
		DMSElementModel tempDeviceElement;

		public string FriendlyName
		{
			get
			{
				return tempDeviceElement.FriendlyName;
			}
			set
			{
				tempDeviceElement.FriendlyName = value;
				OnPropertyChanged("FriendlyName");
			}
		}

		public string IPAddress
		{
			get
			{
				return tempDeviceElement.IPAddress;
			}
			set
			{
				tempDeviceElement.IPAddress = value;
				OnPropertyChanged("IPAddress");
			}
		}

		ObservableCollection<string> defaultIconList = new ObservableCollection<string>();
		public ObservableCollection<string> DefaultIconList
		{
			get
			{
				return defaultIconList;
			}
		}

		/// <summary>
		/// The copy starts from the selected device's server, then takes its IP and name through
		/// the setters. The icon list is filled in the same order as DefaultDeviceIconUri.
		/// </summary>
		public DeviceSettingEditPopupViewModel(DMSElementViewModel selectedDevice)
		{
			tempDeviceElement = new DMSElementModel(selectedDevice.GetServer());
			this.IPAddress = selectedDevice.IPAddress;
			this.FriendlyName = selectedDevice.FriendlyName;

			selectedDeviceElement = selectedDevice.GetModel;

			foreach (string iconPath in AllShareConfigurationData.DefaultDeviceIconUri)
			{
				defaultIconList.Add(iconPath);
			}
		}

		private RelayCommand cmd_Confirm;

		public ICommand CMD_Confirm
		{
			get
			{
				if (cmd_Confirm == null)
				{
					cmd_Confirm = new RelayCommand(param => this.COMMAND_Confirm(param));
				}

				return cmd_Confirm;
			}
		}
		/// <summary>
		/// Name and IP are written back even when no icon is chosen. A null or non-string parameter
		/// returns right after that, leaving the icons unchanged.
		/// </summary>
		public void COMMAND_Confirm(object param)
		{
			string temp = param as string;

			selectedDeviceElement.FriendlyName = tempDeviceElement.FriendlyName;
			selectedDeviceElement.IPAddress = tempDeviceElement.IPAddress;

			if (temp == null)
			{
				return;
			}
			// The chosen icon's position selects the large icon at the same position. For example,
			// the third default icon gives index 2, and so DefaultDeviceIconUri_Large[2].
			int index = defaultIconList.IndexOf(temp);
			selectedDeviceElement.DeviceIconUri = temp;
			selectedDeviceElement.DeviceIconUri_Large = AllShareConfigurationData.DefaultDeviceIconUri_Large[index];

			// The bitmaps are created in a queued UI-thread action after the URIs have already
			// been set.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
				new System.Action(
					delegate
					{
						selectedDeviceElement.DeviceIcon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(selectedDeviceElement.DeviceIconUri));
						selectedDeviceElement.DeviceIcon_Large = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(selectedDeviceElement.DeviceIconUri_Large));
					}));
		}

		private RelayCommand cmd_Cancel;
		public ICommand CMD_Cancel
		{
			get
			{
				if (cmd_Cancel == null)
				{
					cmd_Cancel = new RelayCommand(param => this.COMMAND_Cancel());
				}

				return cmd_Cancel;
			}
		}
		/// <summary>
		/// Does nothing, so edits to the working copy are dropped and the selected element keeps
		/// its values.
		/// </summary>
		public void COMMAND_Cancel()
		{
		}
	}
}
