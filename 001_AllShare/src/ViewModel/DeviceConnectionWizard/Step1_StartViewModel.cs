/*
 * Drives the first wizard step: it waits until the local PC's DMS model exists, then marks it
 * running and ends the loading state. If the model is already present at construction, it is
 * reported at once. Otherwise a one-shot timer polls every 2000 ms and requests a DMS list refresh
 * on each tick, and the MyPCDMSAdded event can also report the model. Next is enabled only while
 * the DMS is running and loading has finished. OnDispose drops the event subscription and releases
 * the timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Timers;

using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;

namespace AllShare.ViewModel.DeviceConnectionWizard
{
    public class Step1_StartViewModel : ViewModelBase
    {
        public bool isMyDMSRunning = false;
        public bool IsMyDMSRunning
        {
            get
            {
                return isMyDMSRunning;
            }
            set
            {
                if (isMyDMSRunning == value)
                    return;

                isMyDMSRunning = value;
                OnPropertyChanged("IsMyDMSRunning");
            }
        }

        public bool isLoading = true;
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value)
                    return;

                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public bool IsNextEnable
        {
            get { return IsMyDMSRunning && !IsLoading; }
        }
        

        private int discoveryInterval = 2000;
        private System.Timers.Timer discoveryTimer = new System.Timers.Timer();
        private int tryCount = 0;

        public Step1_StartViewModel()
        {
            if(ContentsMainModel.Instance.MyPCDMSModel != null)
            {
                OnDMSConnected(true);
            }
            else
            {
                discoveryTimer.Elapsed += new ElapsedEventHandler(DiscoveryTimer_Elapsed);
                // With AutoReset false, each tick fires once and the handler restarts the timer
                // itself.
                discoveryTimer.AutoReset = false;
                discoveryTimer.Interval = discoveryInterval;
                discoveryTimer.Start();
            }
               
            ContentsMainModel.Instance.MyPCDMSAdded += new AllShareCore.Models.Event.OnPropertyChanged(OnMyPCDMSAdded);
        }

        
        protected override void OnDispose()
        {
            ContentsMainModel.Instance.MyPCDMSAdded -= new AllShareCore.Models.Event.OnPropertyChanged(OnMyPCDMSAdded);
            if(discoveryTimer != null)
            {
                discoveryTimer.Stop();
                discoveryTimer.Close();
                discoveryTimer.Dispose();
            }
        }

        public void OnMyPCDMSAdded(Object sender, string propertyName)
        {
            OnDMSConnected(true);
        }

        private void OnDMSConnected(bool isConnected)
        {            
            this.IsMyDMSRunning = isConnected;

            // Timer ticks arrive on a thread-pool thread, so the loading flag and the IsNextEnable
            // notification are posted to the UI dispatcher; IsNextEnable has no setter and is
            // refreshed only by this notification.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                IsLoading = false;
                OnPropertyChanged("IsNextEnable");
            }));

            if (isConnected)
                StopDiscovery();
            return;         
        }

        private void DiscoveryTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {            
            if (ContentsMainModel.Instance.MyPCDMSModel == null)
            {
                tryCount++;
                // Only the fifth failed tick reports failure, about 10 seconds (5 x 2000 ms) after
                // start. Polling continues afterwards, and tryCount keeps counting past 5, so
                // failure is not reported again.
                if(tryCount == 5)
                {
                    OnDMSConnected(false);
                }

                ContentsMainModel.Instance.RefreshDmsList(false);
                discoveryTimer.Interval = discoveryInterval;
                discoveryTimer.Start();
            }
            else
            {
                // Reports a model found by polling, unless it was already reported through the
                // event or an earlier tick.
                if (!this.isMyDMSRunning)
                {
                    OnDMSConnected(true);
                }
            }
        }

        /// <summary>
        /// Stops and closes the timer but does not dispose it; OnDispose does that. Resetting
        /// tryCount means a later restart would again allow five failed ticks before failure is
        /// reported.
        /// </summary>
        private void StopDiscovery()
        {
            if (discoveryTimer != null)
            {
                discoveryTimer.Stop();
                discoveryTimer.Close();
            }

            tryCount = 0;
        }

        
    }    
}
