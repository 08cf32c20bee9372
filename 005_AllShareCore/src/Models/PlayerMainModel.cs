/*
 * Holds the one shared player model: it watches the network for renderer devices, keeps the
 * connected-player list and the pinned-player list in step with them, and tracks which player is
 * selected. Discovery and departure callbacks from the renderer observer run under a private lock,
 * so they can't interleave with each other or with a list refresh. Initialize must run after
 * Instance is first created; it loads pinned data and then builds or revives the entry for the
 * local computer. The selected player starts as a shared placeholder, and every assignment to it
 * raises the selection-changed event. Dispose clears all subscribers and shuts down the observer.
 */
using System;
using System.Collections.Generic;
using AllShareCore.Models.Event;
using System.Windows.Media.Imaging;
using System.Collections;
using System.Net;
using System.Windows;
using System.Windows.Media.Effects;

using DLNA;
using DLNA.Controller;
using DLNA.Controller.Renderer;
using System.Net.NetworkInformation;
using Common.Util;
using Common.Resources;
using Common;
using AllShare;
using AllShare.Media.Player;
using AllShareCore.Util;
using AllShareCore.Util.MediaLisInfoProvider;
namespace AllShareCore.Models
{
    public sealed class PlayerMainModel : IDisposable
    {
        #region LocalPlayer
        /// <summary>
        /// Fixed UDN for the local computer's entry; Initialize looks it up among pinned players
        /// and gives it to the local renderer description.
        /// </summary>
        public const string LocalUDN = "udn:localplayer";
        public PlayerControllerModel MiniPlayerControllerM;


        /// <summary>
        /// Private, so only Instance can construct it; the observer starts with a user-agent string
        /// whose device segment SetRendrerControllerName can later replace.
        /// </summary>
        private PlayerMainModel()
        {
            RendererController = new XDenyRendererObserver("DLNADOC/1.50 SEC_HHP_[PC]ALLSHARE/1.0  MS-DeviceCaps/1024");
            RendererController.DeviceDiscovered += new EventHandler<DeviceDiscoveredEventArgs>(RendererController_DeviceDiscovered);
            RendererController.DeviceLeaved += new EventHandler<DeviceLeavedEventArgs>(RendererController_DeviceLeaved);
        }



        /// <summary>
        /// Runs when a renderer leaves; a UDN that isn't in the connected list is ignored, and a
        /// known one is removed from both lists.
        /// </summary>
        private void RendererController_DeviceLeaved(object sender, DLNA.DeviceLeavedEventArgs e)
        {
            DMR renderer = (DMR)e.Device;
            PlayerElementModel playerElementModel;

            lock (xlock)
            {

                playerElementModel = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(renderer.UDN);
                if (playerElementModel == null)
                {
                    return;
                }

                AllShareLogger.OutputDebugString("[DMR] " + renderer.FriendlyName + ":" + renderer.UDN + " left");
                // A bookmark is saved only when the device is neither stopped nor paused, so
                // playback can be resumed later.
                if (playerElementModel.PlayControlValues.PlayState != PlayerState.STOPPED && playerElementModel.PlayControlValues.PlayState != PlayerState.PAUSED)
                {
                    playerElementModel.PlayControlValues.SetBookmarkToCurrentDevice();
                }

                // Dispose runs before the element is flagged as disconnected and before it is
                // removed from the pinned and connected lists.
                playerElementModel.Dispose();
                playerElementModel.IsConnectedPlayer = false;
                
                PinPlayerListM.RemovePlayerElement(playerElementModel);
                PlayerListM.RemovePlayerElement(playerElementModel);

            }

        }
        /// <summary>
        /// Guards the discovery, departure and refresh paths, which all change the player lists.
        /// </summary>
        private object xlock = new object();
        public PlayerScreenMediaListInfoProvider MediaListInfoProvider = new PlayerScreenMediaListInfoProvider();
        private AllShareCore.Models.Setting.SettingInformation settingInfo = new AllShareCore.Models.Setting.SettingInformation();
        public AllShareCore.Models.Setting.SettingInformation SettingInfo
        {
            get
            {
                return this.settingInfo;
            }
            set
            {
                this.settingInfo = value;
            }
        }
        /// <summary>The photo slideshow's lists and state, shared by the player views.</summary>
        public PhotoSlideModel PhotoSlideM { get; } = new PhotoSlideModel();
        #region Player & PIN Player List
        /// <summary>
        /// The connected list holds live players; the pinned list is searched to revive a known
        /// device when it reappears.
        /// </summary>
        private PlayerListModel playerList = new PlayerListModel();
        public PlayerListModel PlayerListM { get { return playerList; } }
        private PinPlayerListModel pinPlayerList = new PinPlayerListModel();
        public PinPlayerListModel PinPlayerListM { get { return pinPlayerList; } }
        #endregion
        #region Selected Player

        /// <summary>
        /// Starts as the shared placeholder, so SelectedPlayer is never null before a real player
        /// is chosen.
        /// </summary>
        private PlayerElementModel selectedPlayer = DummyPlayer;
        public PlayerElementModel SelectedPlayer
        {
            get { return selectedPlayer; }
            // Copies the new player's UDN into its play controls and then notifies subscribers, so
            // every assignment, even the same player again, raises the event.
            set
            {
                selectedPlayer = value;
                selectedPlayer.PlayControlValues.DeviceUDN = value.DeviceUDN;
                NotifySelectedPlayerChanged();

            }
        }
        #endregion
        // 거부 기기 리스트
        private ArrayList DeniedDMCList = new ArrayList();
        // 승인 기기 리스트
        private ArrayList AllowedDMCList = new ArrayList();
        #region LocalPlayerM
        /// <summary>
        /// Set only by Initialize and null until it runs.
        /// </summary>
        public PlayerElementModel LocalPlayerM { get; private set; }
        #endregion

        #region Instance
        private static PlayerMainModel instance = null;
        public static PlayerMainModel Instance
        {
            get
            {
                // Each read takes the lock; only the first read creates the instance, so
                // concurrent first reads still share one object.
                lock (typeof(PlayerMainModel))
                {
                    if (instance == null) { instance = new PlayerMainModel(); }
                    return instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// Placeholder with empty name and UDN, used as the selection when no real player is
        /// chosen.
        /// </summary>
        public static PlayerElementModel DummyPlayer = new PlayerElementModel(string.Empty, string.Empty);
        #endregion

        #region Initialize
        /// <summary>
        /// Pinned data must be loaded first, because the lookup on the local UDN below reads the
        /// pinned list.
        /// </summary>
        public void Initialize()
        {
            PinDataLoader pinDataLoader = new PinDataLoader();
            pinDataLoader.LoadAllPinData();

            DMR renderer = new DMR(string.Empty);
            renderer.FriendlyName = Res.ASH_Common_MyComputer;
            renderer.DeviceType = "1";
            renderer.Manufacturer = "Quavilor Electronics Co., Ltd";
            renderer.ModelName = "Quavilor AllShare PC S/W Player";
            renderer.ModelNumber = "2.0";
            renderer.ModelURL = "http://www.quavilor.example/sec";
            renderer.UDN = LocalUDN;
            
            // A pinned local entry is reused; only when none exists is a new one created, flagged
            // as local and pinned, with its icons and local play controls.
            LocalPlayerM = PlayerMainModel.Instance.PinPlayerListM.GetPlayerElementByUDN(LocalUDN);

            if (LocalPlayerM == null)
            {
				LocalPlayerM = new PlayerElementModel(Res.ASH_Common_MyComputer, LocalUDN);
                LocalPlayerM.IsLocalPlayer = true;
                LocalPlayerM.IsPIN = true;

                //MyPC 아이콘
                LocalPlayerM.DeviceIconUri = Common.Util.AllShareConfigurationData.LocalPlayerUri;

                // MyPC 아이콘 Large
                LocalPlayerM.DeviceIconUri_Large = Common.Util.AllShareConfigurationData.LocalPlayerUri_Large;

                LocalPlayerM.DeviceIcon = new BitmapImage(new Uri(LocalPlayerM.DeviceIconUri));
                LocalPlayerM.DeviceIcon_Large = new BitmapImage(new Uri(LocalPlayerM.DeviceIconUri_Large));
                LocalPlayerM.PlayControlValues = new PlayerControllerModel(true);
            }
            // These fields are refreshed on every run, whether the entry was reused or newly
            // created.
            LocalPlayerM.renderer = renderer;
            LocalPlayerM.FriendlyName = Res.ASH_Common_MyComputer;
            LocalPlayerM.LastConnectedDate = System.DateTime.Now;
            #region WifiTest
            LocalPlayerM.IPAddress = NetworkManager.getLocalIPAddress();
            #endregion
            // The tooltip is the display name, a line break, then the IP address in parentheses.
            LocalPlayerM.StrToolTip = Res.ASH_Common_MyComputer + "\n(" + LocalPlayerM.IPAddress + ")";
           
            LocalPlayerM.DeviceDetail = new DeviceDetailInfoModel(LocalPlayerM);
            LocalPlayerM.IsPhotoSlideSupport = false;
            // In mini-player mode the local entry is added to the connected list at once and
            // becomes the selection if the current one isn't marked as selected.
            if (RegistryManager.IsMiniPlayerMode)
            {
                LocalPlayerM.IsConnectedPlayer = true;
                this.PlayerListM.AddPlayerElement(LocalPlayerM);
                if (PlayerMainModel.Instance.SelectedPlayer.IsSelectedPlayer == false)
                {
                    PlayerListM.SetLocalPlayerAsSelectedPlayer();
                }
            }
        }
        #endregion Initialize





        #region Event Notification
        //SelectedPlayer Changed Event
        private event Models.Event.OnSelectedPlayerChanged OnSelectedPlayerChangedInit;

        /// <summary>
        /// Outside code can subscribe and unsubscribe, but only NotifySelectedPlayerChanged can
        /// raise the private event.
        /// </summary>
        public event OnSelectedPlayerChanged SelectedPlayerChangedInit
        {
            add { this.OnSelectedPlayerChangedInit += value; }
            remove { this.OnSelectedPlayerChangedInit -= value; }
        }

        public void NotifySelectedPlayerChanged()
        {
            // With no subscribers the delegate is null and nothing is raised.
            if (this.OnSelectedPlayerChangedInit != null)
                this.OnSelectedPlayerChangedInit(this, this.SelectedPlayer);
        }

        //Refresh PlayList Event
        private event Models.Event.OnRefreshPlayList OnRefreshPlayListInit;

        public event OnRefreshPlayList RefreshPlayList
        {
            add { this.OnRefreshPlayListInit += value; }
            remove { this.OnRefreshPlayListInit -= value; }
        }


        public void RefreshPlayListEventRaise()
        {
            // Passes the playlist of whichever player is currently selected.
            if (this.OnRefreshPlayListInit != null)
                this.OnRefreshPlayListInit(this, selectedPlayer.PlayList);
        }

        //Remote Access Request Event
        private event Models.Event.OnRemoteAccessRequested OnRemoteAccessRequestedInit;

        public event OnRemoteAccessRequested RemoteAccessRequested
        {
            add { this.OnRemoteAccessRequestedInit += value; }
            remove { this.OnRemoteAccessRequestedInit -= value; }
        }

        public void NotifyRemoteAccessRequested(string Ip, string userAgent)
        {
            // Access requests share the delegate type with play requests but have no title, so an
            // empty string is passed in its place.
            if (this.OnRemoteAccessRequestedInit != null)
                this.OnRemoteAccessRequestedInit(Ip, userAgent, string.Empty);
        }

        private event Models.Event.OnRemoteAccessRequested OnRemotePlayRequestedInit;

        public event OnRemoteAccessRequested RemotePlayRequested
        {
            add { this.OnRemotePlayRequestedInit += value; }
            remove { this.OnRemotePlayRequestedInit -= value; }
        }

        public void NotifyRemotePlayRequested(string Ip, string userAgent, string title)
        {
            if (this.OnRemotePlayRequestedInit != null)
                this.OnRemotePlayRequestedInit(Ip, userAgent, title);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Detaching with freshly created delegates works because delegates compare equal by target
        /// and method; the observer is disposed only after its handlers are removed.
        /// </summary>
        public void Dispose()
        {
            OnSelectedPlayerChangedInit = null;
            OnRefreshPlayListInit = null;
            OnRemoteAccessRequestedInit = null;
            OnRemotePlayRequestedInit = null;

            RendererController.DeviceDiscovered -= new EventHandler<DeviceDiscoveredEventArgs>(RendererController_DeviceDiscovered);
            RendererController.DeviceLeaved -= new EventHandler<DeviceLeavedEventArgs>(RendererController_DeviceLeaved);
            RendererController.Dispose();
        }
        #endregion

        #region RendererController
        private RendererObserver RendererController;

        /// <summary>
        /// Time of the last list refresh that went ahead, used by RefreshRendererList to throttle
        /// repeated calls.
        /// </summary>
        DateTime lastRefreshTime = DateTime.MinValue;

        /// <summary>
        /// Handles a discovered renderer in one of three ways: it updates a connected entry whose
        /// IP has changed, revives a pinned entry, or adds a brand-new player.
        /// </summary>
        private void RendererController_DeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {

            DMR renderer = (DMR)e.Device;

            lock (xlock)
            {
                // Devices without the RenderingControl service can't be driven as players and are
                // skipped.
                if (renderer.IsSupport(ServiceIdName.RenderingControl) == false)
                {
                    return;
                }


                // This application's own renderer is logged but never listed as a remote player.
                if (AllShareMainModel.Instance.MyPlayer != null && AllShareMainModel.Instance.MyPlayer.DeviceUDN.Equals(renderer.UDN))
                {
                    AllShareLogger.OutputDebugString("[My DMR] " + renderer.FriendlyName + ":" + renderer.UDN + " discovered");
                    return;
                }

                PlayerElementModel existElementM = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(renderer.UDN);
                if (existElementM != null && existElementM.DeviceUDN.Equals(renderer.UDN))
                {
                    // The same UDN at the same IP is a repeat announcement, so nothing changes; a
                    // new IP makes the entry point at the new renderer and re-registers its
                    // control point.
                    if (existElementM.IPAddress.Equals(renderer.IPAddress.ToString())) return;

                    existElementM.IPAddress = renderer.IPAddress.ToString();
                    existElementM.FriendlyName = renderer.FriendlyName;
                    existElementM.StrToolTip = renderer.FriendlyName + "\n(" + renderer.IPAddress + ")";
                    existElementM.renderer = renderer;
                    existElementM.RegisterRenderControlPoint();
                    existElementM.HasDeviceID = !string.IsNullOrEmpty(renderer.DeviceID);
                }
                else
                {
                    AllShareLogger.OutputDebugString("[DMR] " + renderer.FriendlyName + ":" + renderer.UDN + " discovered");

                    existElementM = PlayerMainModel.Instance.PinPlayerListM.GetPlayerElementByUDN(renderer.UDN);
                    if (existElementM != null && existElementM.DeviceUDN.Equals(renderer.UDN)) // Find in PinPlayerListM and make it alive.
                    {

                        if (!existElementM.IPAddress.Equals(renderer.IPAddress.ToString()))
                            existElementM.IPAddress = renderer.IPAddress.ToString();

                        // A revived pinned player gets fresh play controls and a play index of 0,
                        // and is connected but not selected before it joins the connected list.
                        existElementM.PlayControlValues = new PlayerControllerModel();
                        existElementM.IsSelectedPlayer = false;
                        existElementM.IsConnectedPlayer = true;
                        existElementM.LastConnectedDate = System.DateTime.Now;
                        existElementM.FriendlyName = renderer.FriendlyName;
                        existElementM.StrToolTip = renderer.FriendlyName + "\n(" + renderer.IPAddress + ")";
                        existElementM.renderer = renderer;
                        existElementM.RegisterRenderControlPoint();
                        existElementM.CheckIsPhotoSlideSupport();
                        existElementM.HasDeviceID = !string.IsNullOrEmpty(renderer.DeviceID);
                        existElementM.PlayIndex = 0;
                        PlayerListM.AddPlayerElement(existElementM);
                    }
                    else  // alive new Player
                    {
                        // If building a new element throws, the error goes to the console and the
                        // device isn't added.
                        try
                        {
                            existElementM = new PlayerElementModel(renderer);
                            existElementM.IsConnectedPlayer = true;
                            existElementM.LastConnectedDate = System.DateTime.Now;
                            existElementM.RegisterRenderControlPoint();
                            existElementM.CheckIsPhotoSlideSupport();
                            PlayerListM.AddPlayerElement(existElementM);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("IconUri Set Error: " + ex.ToString());
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Clears and rebuilds the list under the lock, then starts a fresh discovery outside it.
        /// </summary>
        public void RefreshRendererList()
        {
            lock (xlock)
            {
                DateTime now = DateTime.Now;
                // Skips calls that arrive less than five seconds after the last refresh within the
                // same hour and minute: with a last refresh at 10:15:20, a call at 10:15:23
                // returns early and one at 10:15:26 goes ahead.
                if (now.Hour == lastRefreshTime.Hour && now.Minute == lastRefreshTime.Minute && now.Second < lastRefreshTime.Second + 5) return;

                lastRefreshTime = now;

                PlayerListM.RefreshPlayerList();
            }
            // Discovery runs outside the lock, so the discovery callbacks it triggers can take the
            // lock themselves.
            RendererController.Discover();
        }

        public void SetLocalPlayerAsSelectedPlayer()
        {
            PlayerListM.SetLocalPlayerAsSelectedPlayer();
        }

        /// <summary>
        /// Puts the given name in place of the bracketed segment used at construction, keeping the
        /// rest of the user-agent string unchanged.
        /// </summary>
        public void SetRendrerControllerName(string DMSName)
        {
            RendererController.UserAgent = string.Format("DLNADOC/1.50 SEC_HHP_{0}/1.0  MS-DeviceCaps/1024", DMSName);
        }

        /// <summary>
        /// Returns an empty string when no observer exists.
        /// </summary>
        public string GetUserAgent()
        {
            if (RendererController != null)
                return RendererController.UserAgent;
            return string.Empty;
        }

        /// <summary>
        /// Goes through the setter, so the placeholder's UDN is copied and the selection-changed
        /// event is raised.
        /// </summary>
        internal void InitSelectedPlayer()
        {
            this.SelectedPlayer = PlayerMainModel.DummyPlayer;
        }
        #endregion RendererController
    }
}
