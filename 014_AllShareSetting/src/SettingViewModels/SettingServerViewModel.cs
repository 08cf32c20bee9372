/*
 * Presents the media servers for the sharing settings page as a bindable collection of
 * DMSElementViewModel and exposes the device name held by a caller-supplied model. The constructor
 * puts the local PC's server first, appends the servers already known to the ContentsMainModel
 * singleton, and then subscribes to that singleton's add and remove events. Those events change
 * the collection through the application dispatcher. OnDispose undoes the subscriptions and
 * empties the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllShareCore.Models.Setting;
using Common.Util;

namespace AllShareSetting.SettingViewModels
{
    public class SettingServerViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared with the caller; MyDeviceName and IsChanged read it directly.
        /// </summary>
        protected SettingShareModel settingM;

        public SettingShareModel SettingShareTemp
        {
            get { return settingM; }
        }

        public String MyDeviceName
        {
            get { return settingM.MyDeviceName; }
            // Raises no change itself; the model's UIServerNameChanged event comes back through
            // ServerNameChanged.
            set
            {
                settingM.MyDeviceName = value;
                settingM.UpdateServerName();
            }
        }


        public Boolean IsChanged
        {
            get { return settingM.IsChanged; }
        }


        private ObservableCollection<DMSElementViewModel> dmsList = new ObservableCollection<DMSElementViewModel>();

        public ObservableCollection<DMSElementViewModel> DMSList
        {
            get { return dmsList; }
            set { dmsList = value; }
        }

        public SettingServerViewModel(SettingShareModel settingShareModelTemp)
        {
            settingM = settingShareModelTemp;

            // Added first so the local server sits at index 0, the same position OnDMSAdded gives
            // a newly added local server.
            DMSElementModel MyPCDMSModel = ContentsMainModel.Instance.MyPCDMSModel;
            if (null != MyPCDMSModel)
            {
                DMSElementViewModel DMSElementVM = new DMSElementViewModel(MyPCDMSModel);
                DMSList.Add(DMSElementVM);                
            }


            DMSElementViewModel tempDMSElementVM;
            foreach (DMSElementModel dmsElement in ContentsMainModel.Instance.DMSList)
            {
                tempDMSElementVM = new DMSElementViewModel(dmsElement);
                DMSList.Add(tempDMSElementVM);
            }

            // These subscriptions are on a singleton, so OnDispose must remove them or the
            // singleton keeps this view model referenced.
            ContentsMainModel.Instance.DMSList.DMSAdded += new DMSAdded(OnDMSAdded);
            ContentsMainModel.Instance.DMSList.DMSRemoved += new DMSRemoved(OnDMSRemoved);

            settingM.UIServerNameChanged += ServerNameChanged;

        }

        protected override void OnDispose()
        {
            ContentsMainModel.Instance.DMSList.DMSAdded -= new DMSAdded(OnDMSAdded);
            ContentsMainModel.Instance.DMSList.DMSRemoved -= new DMSRemoved(OnDMSRemoved);

            settingM.UIServerNameChanged -= ServerNameChanged;

            dmsList.Clear();
        }

		private void ServerNameChanged(object sender, string propertyName)
		{
            this.OnPropertyChanged(propertyName); 
		}


        private void OnDMSAdded(object sender, DMSElementModel dmsDevice)
        {
            DMSElementViewModel dmsVM = new DMSElementViewModel(dmsDevice);

            // BeginInvoke queues the change on the application dispatcher, so the bound collection
            // is changed on the UI thread whichever thread raised the event.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
              delegate()
              {
                  lock (DMSList)
                  {
                      if (dmsDevice.IsMyDMS)
                      {
                          DMSList.Insert(0, dmsVM);
                      }
                      else
                      {
                          DMSList.Add(dmsVM);
                      }

                  }
              }
            ));
        }

        private void OnDMSRemoved(object sender, DMSElementModel dmsDevice)
        {
            // This view model is built only to read DeviceUDN; removal matches by UDN because the
            // list holds different instances.
            DMSElementViewModel dmsVM = new DMSElementViewModel(dmsDevice);

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
              delegate()
              {
                  lock (DMSList)
                  {
                      foreach (DMSElementViewModel dmsVM2 in DMSList)
                      {
                          if (dmsVM2.DeviceUDN.Equals(dmsVM.DeviceUDN)) 
                          {
                              DMSList.Remove(dmsVM2);
                              // Returning right after Remove ends the foreach before its
                              // enumerator steps over the changed collection, which would throw;
                              // only the first match is removed.
                              return;
                          }
                      }
                  }
              }
            ));
        }
	}
}
