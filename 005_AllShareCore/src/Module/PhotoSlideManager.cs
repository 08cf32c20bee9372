/*
 * Starts and stops photo slideshows on DLNA players through a Windows service controlled by
 * PhotoSlideShowServiceManager. StartPhotoSlide first brings the service up with
 * InitPhotoSlideServer. It continues only when the service then reports Running and the list is
 * non-empty. It then writes the list to an XML file keyed by the device UDN and builds an HTTP URL
 * to that file from the stored slideshow address and port. Finally it queues work on the UI
 * dispatcher that finds the player by UDN and plays that URL as one media item. StopPhotoSlide
 * clears the slideshow flags at once and queues the player's Stop, and every OnSlideShow
 * assignment raises SlideShowPropertyChanged.
 */
namespace AllShareCore.Module
{
    using AllShareCore;
    using AllShareCore.Models;
    using AllShareCore.Models.Event;
    using AllShareCore.Util;
    using AllShareCore.Util.XMLDataConverter;
    using Common.Resources;
    using Common.Util;
    using DLNA.Media;
    using System;
    using System.Collections.Generic;
    using System.ServiceProcess;
    using System.Windows.Threading;
    using System.Runtime.CompilerServices;

    public class PhotoSlideManager
    {
        /// <summary>
        /// Set true by StartPhotoSlide before the list XML is saved and false by StopPhotoSlide,
        /// always through OnSlideShow so listeners are told.
        /// </summary>
        private bool onSlideShow;
        private bool isEnabledPhotoSlide = true;
        private AllShareCore.Models.MediaElementListModel _BGMList = new AllShareCore.Models.MediaElementListModel();
        private AllShareCore.Models.Event.OnMediaElementAdded PlayItemAddedEvent;
        private AllShareCore.Models.Event.OnPropertyChanged SlideShowPropertyChangedEvent;
        private AllShareCore.Util.PhotoSlideShowServiceManager photoslideServiceManager = new AllShareCore.Util.PhotoSlideShowServiceManager();
        private AllShareCore.Models.Event.OnRefreshPlayList RefreshPlayListEvent;
        private AllShareCore.Models.MediaElementListModel photoSlideList = new AllShareCore.Models.MediaElementListModel();

        public event AllShareCore.Models.Event.OnMediaElementAdded PlayItemAdded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.PlayItemAddedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.PlayItemAddedEvent -= value;
            }
        }

        public event AllShareCore.Models.Event.OnRefreshPlayList OnRefreshPlayList
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.RefreshPlayListEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.RefreshPlayListEvent -= value;
            }
        }

        public event AllShareCore.Models.Event.OnPropertyChanged SlideShowPropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.SlideShowPropertyChangedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.SlideShowPropertyChangedEvent -= value;
            }
        }

        public PhotoSlideManager()
        {
        }

        /// <summary>
        /// Wraps a URI in a DlnaMedia with a single Resource whose URL is that URI, which lets
        /// StartPhotoSlide hand the list location to Play like any media item.
        /// </summary>
        private DlnaMedia CreateDlnaMedia(string contentURI)
        {
            return new DlnaMedia { Resources = new List<Resource>() { 
            new Resource {URL = contentURI}
         } };
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Restarts the service when no slideshow address is stored, the stored one differs from
        /// this machine's address or the slide list folder changed, so the service serves on the
        /// current address and folder; otherwise a start is requested. 0x2710 is a 10000 wait passed
        /// to the service manager.
        /// </summary>
        private void InitPhotoSlideServer()
        {
            try
            {
                bool flag = false;
                string localIPAddress = NetworkManager.getLocalIPAddress();
                if (string.IsNullOrEmpty(RegistryManager.SlideShowIPAddress))
                {
                    flag = true;
                }
                // Example: stored address A and local address B set the flag. Stored A and local A
                // leave it as it was. An empty stored value was already handled just above.
                if (!(string.IsNullOrEmpty(RegistryManager.SlideShowIPAddress) || RegistryManager.SlideShowIPAddress.Equals(localIPAddress)))
                {
                    flag = true;
                }
                // The service serves the folder in SlideShowTempFolder, read when it starts: it is
                // pointed at the folder this program writes the lists to, and restarted on a change.
                string photoSlideFolder = AllShareConfigurationData.PhotoSlideFilePath;
                if (!photoSlideFolder.Equals(RegistryManager.SlideShowTempFolder))
                {
                    flag = true;
                }
                // Written on every call, and before the restart or start below, so the service
                // finds the current folder whenever it next starts.
                RegistryManager.SlideShowTempFolder = photoSlideFolder;
                // Example: flag set but service Stopped goes to startService, not restartService.
                // Flag clear and service Running also calls startService.
                if (flag && (this.photoslideServiceManager.getServiceStatus() == ServiceControllerStatus.Running))
                {
                    this.photoslideServiceManager.restartService(0x2710);
                }
                else
                {
                    this.photoslideServiceManager.startService(0x2710);
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the registry, network or service calls are only logged.
                // StartPhotoSlide then decides from the service status alone whether to continue.
                AllShareLogger.OutputDebugString(exception.ToString());
            }
        }

        private void OnPlayItemAddedEventRaise(AllShareCore.Models.MediaElementModel playItem)
        {
            if (this.PlayItemAddedEvent != null)
            {
                this.PlayItemAddedEvent(this, playItem);
            }
        }

        private void OnRefreshBGMListEventRaise()
        {
            if (this.RefreshPlayListEvent != null)
            {
                // Listeners receive the manager as sender and the BGMList object as the list.
                this.RefreshPlayListEvent(this, this.BGMList);
            }
        }

        public void SetEnabledPhotoSlide(bool _isEnabledPhotoSlide)
        {
            this.IsEnabledPhotoSlide = _isEnabledPhotoSlide;
        }

        public void StartPhotoSlide(string DeviceUDN, AllShareCore.Models.MediaElementListModel mediaList)
        {
            this.InitPhotoSlideServer();
            // Checked again after InitPhotoSlideServer because that method swallows its failures.
            // If the service is not Running, nothing changes, including OnSlideShow.
            if (this.photoslideServiceManager.getServiceStatus() == ServiceControllerStatus.Running)
            {
                this.SetEnabledPhotoSlide(true);
                // IsEnabledPhotoSlide was set true on the line above, so here only an empty
                // mediaList skips the slideshow, and OnSlideShow keeps its old value.
                if ((mediaList.Count > 0) && this.IsEnabledPhotoSlide)
                {
                    // Raised before the XML is written and before any player is contacted.
                    this.OnSlideShow = true;
                    PhotoSlideListXMLConverter converter = new PhotoSlideListXMLConverter();
                    // The list file is written before its URL goes to the player, so it exists
                    // when the player requests it.
                    converter.SavePhotoSlideXML(DeviceUDN, mediaList);
                    string photoListURI = "http://" + RegistryManager.SlideShowIPAddress + ":" + RegistryManager.SlideShowPortNumber + "/SlideShow/" + PhotoSlideListXMLConverter.FileName(DeviceUDN);
                    AllShareLogger.OutputDebugString("StartPhotoSlide() photoSlide photolist xml url: " + photoListURI);
                    // BeginInvoke queues the lookup and Play on the application's dispatcher and
                    // returns without waiting, so they run later on the dispatcher's thread.
                    // Application.Current must exist at this point.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => {
                        AllShareCore.Models.PlayerElementModel playerElementByUDN = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(DeviceUDN);
                        // A UDN with no player at that moment plays nothing, while OnSlideShow
                        // stays true.
                        if (playerElementByUDN != null)
                        {
                            DlnaMedia resource = this.CreateDlnaMedia(photoListURI);
                            playerElementByUDN.PlayControlValues.Play(new AllShareCore.Models.MediaElementModel(resource));
                            // The slideshow message is set only after Play. StopPhotoSlide clears
                            // it again.
                            playerElementByUDN.PlayControlValues.Message = Res.ASH_Player_SlideShowing;
                        }
                    }));
                }
            }
        }

        public void StopPhotoSlide(string DeviceUDN)
        {
            // Both flags are cleared synchronously and only the player Stop is queued. The next
            // StartPhotoSlide turns IsEnabledPhotoSlide back on.
            this.OnSlideShow = false;
            this.SetEnabledPhotoSlide(false);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => {
                AllShareCore.Models.PlayerElementModel playerElementByUDN = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(DeviceUDN);
                if (playerElementByUDN != null)
                {
                    // As in StartPhotoSlide, a UDN with no player is skipped without error.
                    playerElementByUDN.PlayControlValues.Stop();
                    playerElementByUDN.PlayControlValues.Message = "";
                }
            }));
        }

        /// <summary>
        /// Starts true, and the setter raises no notification.
        /// </summary>
        public bool IsEnabledPhotoSlide
        {
            get
            {
                return this.isEnabledPhotoSlide;
            }
            set
            {
                this.isEnabledPhotoSlide = value;
            }
        }

        /// <summary>
        /// Getter only. The list object is created with the manager and never reassigned here,
        /// though callers can change its contents.
        /// </summary>
        public AllShareCore.Models.MediaElementListModel BGMList
        {
            get
            {
                return this._BGMList;
            }
        }

        public AllShareCore.Models.MediaElementListModel PhotoSlideList
        {
            get
            {
                return this.photoSlideList;
            }
        }

        /// <summary>
        /// Every assignment raises SlideShowPropertyChanged, even when the value does not change.
        /// </summary>
        public bool OnSlideShow
        {
            get
            {
                return this.onSlideShow;
            }
            set
            {
                this.onSlideShow = value;
                this.NotifySlideShowPropertyChanged("OnSlideShow");
            }
        }

        /// <summary>
        /// Public so other code can raise SlideShowPropertyChanged for any property name. It does
        /// nothing without subscribers.
        /// </summary>
        public void NotifySlideShowPropertyChanged(string propertyName)
        {
            if (this.SlideShowPropertyChangedEvent != null)
            {
                this.SlideShowPropertyChangedEvent(this, propertyName);
            }
        }
    }
}
