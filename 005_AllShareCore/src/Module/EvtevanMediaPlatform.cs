/*
 * Process-wide wrapper around the media platform singleton that follows media servers and
 * renderers joining and leaving the network. InitSMP must run first: it takes
 * MediaPlatform.Instance and subscribes the handlers, and until then every member that reaches the
 * platform throws a NullReferenceException. StartSMP then starts the platform under a friendly
 * name, and Dispose unsubscribes, stops and disposes it. The discovery handlers post their list
 * changes to the WPF dispatcher. ContentsMainModel's server list and PlayerMainModel's player and
 * pinned-player lists are therefore changed on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using Common.Util;

using AllShareCore.Models;

using AllShare.SMP;

namespace AllShareCore.Module
{
    public class EvtevanMediaPlatform : IDisposable
    {
        /// <summary>
        /// Static and null until InitSMP runs; the single instance reads it.
        /// </summary>
        private static MediaPlatform SMP = null;

        private static EvtevanMediaPlatform instance = null;

        /// <summary>
        /// Set the first time Instance builds the object and never cleared here, so it tells
        /// whether the singleton was ever created.
        /// </summary>
        public static bool IsObjectCreated;

        public MediaServCtrlPnt ServerControlPoint
        {
            get { return SMP.ServerControlPoint; }
        }

        public MediaRndrCtrlPnt RenderControlPoint
        {
            get { return SMP.RenderControlPoint; }
        }

        public static EvtevanMediaPlatform Instance
        {
            get
            {
                // Locking on the type object ensures that concurrent first calls create only one
                // instance.
                lock (typeof(EvtevanMediaPlatform))
                {
                    if (instance == null)
                    {
                        instance = new EvtevanMediaPlatform();
                        IsObjectCreated = true;
                    }
                    return instance;
                }
            }
        }

        public void InitSMP()
        {
            // Each call adds the handlers again, so a second call makes every event run its
            // handler twice.
            SMP = MediaPlatform.Instance;

            SMP.RenderControlPoint.OnMediaRendererAdded += RenderControlPoint_OnMediaRendererAdded;
            SMP.RenderControlPoint.OnMediaRendererRemoved += RenderControlPoint_OnMediaRendererRemoved;
            SMP.RenderControlPoint.OnPositionInfoReceived += new PositionInfoReceived(RenderControlPoint_OnPositionInfoReceived);
            SMP.RenderControlPoint.OnProtocolInfoReceived += new ProtocolInfoReceived(RenderControlPoint_OnProtocolInfoReceived);
            SMP.ServerControlPoint.OnMediaServerAdded += ServerControlPoint_OnMediaServerAdded;
            SMP.ServerControlPoint.OnMediaServerRemoved += ServerControlPoint_OnMediaServerRemoved;
            SMP.ServerControlPoint.OnBrowseCompleted += new BrowseComplete(ServerControlPoint_OnBrowseCompleted);
        }

        public void StartSMP(string friendlyName)
        {
            SMP.Start(friendlyName);
        }

        private void StopSMP()
        {
            SMP.Stop();
        }

        /// <summary>
        /// These wrappers pass only renderer.DeviceUDN to the render control point and return its
        /// bool unchanged. GetDeviceInfoAsync issues a device subscription rather than a direct
        /// query.
        /// </summary>
        public bool GetPlayPositionAsync(IDMR renderer)
        {
            return SMP.RenderControlPoint.GetPositionInfoAsync(renderer.DeviceUDN);
        }

        public bool GetDeviceInfoAsync(IDMR renderer)
        {
            return SMP.RenderControlPoint.SubscribeDevice(renderer.DeviceUDN);
        }

        public bool GetProtocolInfoAsync(IDMR renderer)
        {
            return SMP.RenderControlPoint.GetProtocolInfo(renderer.DeviceUDN);
        }

        /// <summary>
        /// SMP.MediaPlatform.InjectMedia: 플레이리스트를 생성할 명령
        /// </summary>
        /// <param name="renderer"></param>
        /// <param name="media"></param>
        /// <returns></returns>
        public bool InjectMediaAsync(IDMR renderer, SMPMedia media)
        {
            // The platform takes the media first and the UDN second.
            return SMP.RenderControlPoint.InjectMediaAsync(media, renderer.DeviceUDN);
        }

        /// <summary>
        /// SMP.MediaPlatform.PlayMediaAsync: Play 명령
        /// </summary>
        /// <param name="renderUDN"></param>
        /// <returns></returns>
        public bool PlayMediaAsync(string renderUDN)
        {
            return SMP.RenderControlPoint.PlayMediaAsync(renderUDN);
        }

        #region EventHandlers

        private void ServerControlPoint_OnBrowseCompleted(BrowseResponse result)
        {
        }

        void RenderControlPoint_OnPositionInfoReceived(PositionInfo info)
        {
        }

        void RenderControlPoint_OnProtocolInfoReceived(ProtocolInfo info)
        {
        }

        private void ServerControlPoint_OnMediaServerRemoved(IDMS server)
        {
            // The lookup runs on the calling thread. A server not in the list is ignored, and the
            // element found is removed later on the UI thread.
            DMSElementModel dmsElement = ContentsMainModel.Instance.DMSList.GetDMSElementByUDN(server.DeviceUDN);

            if (dmsElement == null)
                return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                ContentsMainModel.Instance.DMSList.RemoveDMSElement(dmsElement);
            }));
        }

        private void ServerControlPoint_OnMediaServerAdded(IDMS server)
        {
            DMSElementModel dmsElement = new DMSElementModel(server);

            try
            {
                // The element is built on the calling thread but enters the list only when the
                // dispatcher runs this Background-priority item. Until then, a removal for the
                // same UDN finds nothing and is ignored.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                {
                    ContentsMainModel.Instance.DMSList.AddDMSElement(dmsElement);
                }));
            }
            catch (Exception e)
            {
                // Catches only failures to post the work item. An exception inside the queued
                // action is raised later on the dispatcher thread, not here.
                Console.WriteLine("IconUri Set Error: " + e.ToString());

            }
        }

        private void RenderControlPoint_OnMediaRendererRemoved(IDMR server)
        {
            // Only players found in PlayerListM are handled. The element is also removed from the
            // pinned list, so a disconnected pinned player leaves both lists.
            PlayerElementModel playerElement = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(server.DeviceUDN);
            if (playerElement == null)
                return;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {

                playerElement.IsConnectedPlayer = false;
                PlayerMainModel.Instance.PinPlayerListM.RemovePlayerElement(playerElement);
                PlayerMainModel.Instance.PlayerListM.RemovePlayerElement(playerElement);
            }));
        }

	    private void RenderControlPoint_OnMediaRendererAdded(IDMR renderer)
	    {
            // The program's own renderer is logged and never added to a list.
            if (AllShareMainModel.Instance.MyPlayer != null && AllShareMainModel.Instance.MyPlayer.DeviceUDN.Equals(renderer.DeviceUDN))
            {
                AllShareLogger.OutputDebugString("[My DMR] " + renderer.FriendlyName + ":" + renderer.DeviceUDN + " is added");
                return;
            }

            PlayerElementModel playerElement;

            playerElement = PlayerMainModel.Instance.PinPlayerListM.GetPlayerElementByUDN(renderer.DeviceUDN);
            // A pinned entry is reused only when both UDN and IP match. Its fields are refreshed,
            // and it is marked connected but not selected before it joins PlayerListM.
            if (playerElement != null && playerElement.DeviceUDN == renderer.DeviceUDN && playerElement.IPAddress == renderer.IPAddress)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                {
                    playerElement.IsSelectedPlayer = false;
                    playerElement.IsConnectedPlayer = true;
                    playerElement.LastConnectedDate = DateTime.Now;
                    playerElement.Desciprtion = renderer.Desciprtion;
                    playerElement.FriendlyName = renderer.FriendlyName;
                    playerElement.StrToolTip = renderer.FriendlyName + "\n(" + renderer.IPAddress + ")";
                    playerElement.RegisterRenderControlPoint();
                    playerElement.CheckIsPhotoSlideSupport();

                    PlayerMainModel.Instance.PlayerListM.AddPlayerElement(playerElement);
                }));
            }
            else // IPAddress가 변경된 경우, 기존 PinPlayer 중 UDN이 동일한 Player가 있을 수 있음
            {
                // Otherwise a fresh element is built from the renderer, including when a pinned
                // entry has the same UDN but a new IP; that pinned entry is left as it is.
                playerElement = new PlayerElementModel(renderer);

                try
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                    {
                        playerElement.IsConnectedPlayer = true;
                        playerElement.LastConnectedDate = DateTime.Now;
                        // On both paths, RegisterRenderControlPoint and CheckIsPhotoSlideSupport
                        // run before the element is added to PlayerListM.
                        playerElement.RegisterRenderControlPoint();
                        playerElement.CheckIsPhotoSlideSupport();

                        PlayerMainModel.Instance.PlayerListM.AddPlayerElement(playerElement);
                    }));
                }
                catch (Exception e)
                {
                    Console.WriteLine("IconUri Set Error: " + e.ToString());

                }
            }
        }
        #endregion

        /// <summary>
        /// New delegates remove the handlers because delegates for the same method and target
        /// compare equal. SMP must be non-null here, so InitSMP must have run. The handlers are
        /// detached before Stop, so no discovery event reaches them during shutdown.
        /// </summary>
        public void Dispose()
        {
            SMP.RenderControlPoint.OnMediaRendererAdded -= RenderControlPoint_OnMediaRendererAdded;
            SMP.RenderControlPoint.OnMediaRendererRemoved -= RenderControlPoint_OnMediaRendererRemoved;
            SMP.RenderControlPoint.OnPositionInfoReceived -= new PositionInfoReceived(RenderControlPoint_OnPositionInfoReceived);
            SMP.RenderControlPoint.OnProtocolInfoReceived -= new ProtocolInfoReceived(RenderControlPoint_OnProtocolInfoReceived);
            SMP.ServerControlPoint.OnMediaServerAdded -= ServerControlPoint_OnMediaServerAdded;
            SMP.ServerControlPoint.OnMediaServerRemoved -= ServerControlPoint_OnMediaServerRemoved;
            SMP.ServerControlPoint.OnBrowseCompleted -= new BrowseComplete(ServerControlPoint_OnBrowseCompleted);
            StopSMP();
            SMP.Dispose();
        }
    }
}
