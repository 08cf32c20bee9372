/*
 * Backs the device-selection step of the connection wizard by splitting remote devices into an
 * allowed list and a denied list for the view. The constructor fills the allowed list from the
 * shared remote device list and subscribes to its added and removed events, which OnDispose
 * unsubscribes. Those handlers queue their work on the UI dispatcher and add or remove entries
 * matched by IP address and friendly name. The device's IsAllow flag chooses the list. The refresh
 * command clears denied entries, and the connect command marks the chosen device as allowed by MAC
 * address, then has the DMS helper allow it and send an alive message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using Common.Util;
using AllShare;
using AllShareCore.Util;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllShareCore.Models.Setting;
using AllShareRemote;

namespace AllShare.ViewModel.DeviceConnectionWizard
{
    public class Step4_SelectDeviceViewModel : ViewModelBase
    {
        #region member
        ObservableCollection<ConnectedDeviceViewModel> allowedList = new ObservableCollection<ConnectedDeviceViewModel>();
        public ObservableCollection<ConnectedDeviceViewModel> AllowedList
        {
            get
            {
                return allowedList;
            }
        }

        /// <summary>
        /// In this class, entries are added only when OnRemoteDeviceAdded reports a device whose
        /// IsAllow is false, and COMMAND_Refresh clears them all.
        /// </summary>
        ObservableCollection<ConnectedDeviceViewModel> deniedList = new ObservableCollection<ConnectedDeviceViewModel>();
        public ObservableCollection<ConnectedDeviceViewModel> DeniedList
        {
            get
            {
                return this.deniedList;
            }
        }
        #endregion

        #region constructor
        public Step4_SelectDeviceViewModel()
        {
            // Only allowed devices are copied here; denied devices already in the shared list do
            // not appear until an added event reports them.
            foreach (RemoteDeviceModel item in PlayerMainModel.Instance.SettingInfo.Remote.RemoteDeviceList)
            {
                if (item.IsAllow)
                {
                    this.allowedList.Add(new ConnectedDeviceViewModel(item));
                }
            }

            // These subscriptions let the shared model keep this view model reachable until
            // OnDispose removes them, so each instance needs to be disposed.
            PlayerMainModel.Instance.SettingInfo.Remote.RemoteDeviceAdded += this.OnRemoteDeviceAdded;
            PlayerMainModel.Instance.SettingInfo.Remote.RemoteDeviceRemoved += this.OnRemoteDeviceRemoved;
        }

        protected override void OnDispose()
        {
            PlayerMainModel.Instance.SettingInfo.Remote.RemoteDeviceAdded -= this.OnRemoteDeviceAdded;
            PlayerMainModel.Instance.SettingInfo.Remote.RemoteDeviceRemoved -= this.OnRemoteDeviceRemoved;
        }
        #endregion

        #region Event Handler
        public void OnRemoteDeviceAdded(object sender, RemoteDeviceModel dmc)
        {
            // Queuing the change on the application dispatcher keeps collection updates on the UI
            // thread, because a bound ObservableCollection cannot be changed from another thread;
            // the handler returns before the add happens.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    // The device's IsAllow value when the queued action runs, not when the event
                    // was raised, decides which list is used.
                    if (dmc.IsAllow)
                    {
                        lock (allowedList)
                        {
                            // A device is added only if no entry has both the same IP address and
                            // the same friendly name, so a repeated event for the same device
                            // leaves one entry; the same IP with a new name adds a second entry.
                            if (allowedList.Where(device =>
                                {
                                    return device.IPAddr.Equals(dmc.IPAddr) && device.FriendlyName.Equals(dmc.FriendlyName) ? true : false;
                                }).Count() == 0)
                                this.allowedList.Add(new ConnectedDeviceViewModel(dmc));
                        }
                    }
                    else
                    {
                        lock (deniedList)
                        {
                            if (deniedList.Where(device =>
                            {
                                return device.IPAddr.Equals(dmc.IPAddr) && device.FriendlyName.Equals(dmc.FriendlyName) ? true : false;
                            }).Count() == 0)
                                this.deniedList.Add(new ConnectedDeviceViewModel(dmc));
                        }
                    }
                }));
        }

        /// <summary>
        /// Removes every entry that matches both IP address and friendly name from the list chosen
        /// by IsAllow.
        /// </summary>
        public void OnRemoteDeviceRemoved(object sender, RemoteDeviceModel dmc)
        {

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(() =>
               {
                   // The list searched follows the device's current IsAllow, so an entry is
                   // removed only if it is in the list that matches that flag.
                   if (dmc.IsAllow)
                   {
                       lock (allowedList)
                       {
                           // Matches are collected first because removing from a collection while
                           // enumerating it with foreach throws.
                           List<ConnectedDeviceViewModel> deleteList = new List<ConnectedDeviceViewModel>();
                           foreach (var device in allowedList)
                           {
                               if (device.IPAddr.Equals(dmc.IPAddr) && device.FriendlyName.Equals(dmc.FriendlyName))
                                   deleteList.Add(device);
                           }

                           foreach (var device in deleteList)
                               allowedList.Remove(device);
                       }
                   }
                   else
                   {
                       lock (deniedList)
                       {
                           List<ConnectedDeviceViewModel> deleteList = new List<ConnectedDeviceViewModel>();
                           foreach (var device in deniedList)
                           {
                               if (device.IPAddr.Equals(dmc.IPAddr) && device.FriendlyName.Equals(dmc.FriendlyName))
                                   deleteList.Add(device);
                           }

                           foreach (var device in deleteList)
                               deniedList.Remove(device);
                       }
                   }
               }));
        }
        #endregion

        #region Command

        /// <summary>
        /// Created on first access and reused afterwards; the command parameter is ignored.
        /// </summary>
        RelayCommand cmd_Refresh = null;
        public ICommand CMD_Refresh
        {
            get
            {
                if (null == this.cmd_Refresh)
                {
                    this.cmd_Refresh = new RelayCommand((param) => COMMAND_Refresh());
                }

                return this.cmd_Refresh;
            }
        }
        public void COMMAND_Refresh()
        {
            // Drops denied devices from the shared access list, then empties the local denied
            // list, then sends an alive message.
            PlayerMainModel.Instance.SettingInfo.RemoveDeniedDeviceFromAccessList();
            this.deniedList.Clear();
            MyDMSServiceHelper.Instance.SendAlive();
        }

        RelayCommand cmd_Connect = null;
        public ICommand CMD_Connect
        {
            get
            {
                if (null == this.cmd_Connect)
                {
                    this.cmd_Connect = new RelayCommand((param) => COMMAND_Connect(param));
                }

                return this.cmd_Connect;
            }
        }

        /// <summary>
        /// Does nothing unless the parameter is a ConnectedDeviceViewModel; null or any other type
        /// is ignored without logging.
        /// </summary>
        public void COMMAND_Connect(object param)
        {
            ConnectedDeviceViewModel connectedDevice = param as ConnectedDeviceViewModel;
            if (null != connectedDevice)
            {
                DeviceInformation di;
                // Matching uses the MAC address, not the IP address and name used by the event
                // handlers. Every device in the shared list with that MAC address is set to
                // allowed and passed to the helper, and an alive message is sent for each match.
                // All of this happens while the shared list's lock is held.
                lock (PlayerMainModel.Instance.SettingInfo.Remote.RemoteDeviceList)
                {
                    foreach (RemoteDeviceModel device in PlayerMainModel.Instance.SettingInfo.Remote.RemoteDeviceList)
                    {
                        if (device.MACAddr.Equals(connectedDevice.GetModel().MACAddr))
                        {
                            device.IsAllow = true;
                            di = new DeviceInformation(device.FriendlyName, device.IPAddr, device.MACAddr, device.UserAgent, "UDN", device.IsAllow);

                            MyDMSServiceHelper.Instance.AllowDevice(di);
                            MyDMSServiceHelper.Instance.SendAlive();
                        }
                    }
                }
                // Logged even when no device in the shared list had the matching MAC address.
                AllShareLogger.OutputDebugString("Device is connected " + connectedDevice.FriendlyName);
            }
        }
        #endregion
    }
}
