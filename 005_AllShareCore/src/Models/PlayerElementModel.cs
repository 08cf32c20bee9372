/*
 * Models one DLNA media renderer (a DMR) together with its play list and the index of the item
 * being played. The DMR constructor copies the renderer's name, UDN and address, loads default
 * icons and listens for action responses. RegisterRenderControlPoint later swaps in the device's
 * own icons, and CheckIsPhotoSlideSupport sends a GetProtocolInfo request whose reply comes back
 * through renderer_ActionResponseReceived. The play list methods add, remove, move and sort items
 * and keep PlayIndex pointing at the current media. The navigation methods step PlayIndex using
 * the shuffle and repeat settings held in PlayControlValues, and most of them lock on the play
 * list object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media.Imaging;

using Common.Util;

using DLNA;
using DLNA.Controller;


using DBUtil;

using AllShareCore.Models.Event;

namespace AllShareCore.Models
{
    /// <summary>
    /// PlayerElementModel
    /// 모든 플레이어에 대한 기본 데이터 모델
    /// </summary>
    public class PlayerElementModel : IDisposable
    {
        /// <summary>
        /// Set only by the DMR constructor and cleared by Dispose; RegisterRenderControlPoint and
        /// CheckIsPhotoSlideSupport dereference it, so they need an instance built from a DMR.
        /// </summary>
        public DMR renderer;

        /// <summary>
        /// Field initializers run before this body, so _playControlValues already exists when the
        /// DeviceUDN setter copies the UDN into it.
        /// </summary>
        public PlayerElementModel( DMR renderer )
        {
            this.renderer = renderer;
            renderer.ActionResponseReceived += new System.EventHandler<DLNA.ActionResponseReceivedEventArgs>( renderer_ActionResponseReceived );
            FriendlyName = renderer.FriendlyName;
            DeviceUDN = renderer.UDN;
            IPAddress = renderer.IPAddress.ToString();
            // The tooltip is the friendly name, a line break, then the IP address in parentheses.
            StrToolTip = renderer.FriendlyName + "\n(" + renderer.IPAddress + ")";

            // If the configured default URI can't be parsed or loaded, the error is only written
            // to the console and the icons stay null.
            try
            {
                DeviceIcon = new BitmapImage(new Uri(AllShareConfigurationData.DMRDefaultUri));
                DeviceIcon_Large = new BitmapImage(new Uri(AllShareConfigurationData.DMRDefaultUri_Large));
            }
            catch (Exception err)
            {
                Console.WriteLine(err.ToString());
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Removing a newly built delegate still unsubscribes, because delegate equality compares
        /// target and method. Nulling renderer makes a second call skip the renderer block; each
        /// play list item is then disposed before the list itself.
        /// </summary>
        public void Dispose()
        {
            if (renderer != null)
            {
                renderer.ActionResponseReceived -= new System.EventHandler<DLNA.ActionResponseReceivedEventArgs>( renderer_ActionResponseReceived );
                renderer.Dispose();
                renderer = null;
            }

            PlayControlValues.Dispose();
            foreach (MediaElementModel item in playList)
            {
                item.Dispose();
            }
            playList.Dispose();
            playList.Clear();
        }

        #endregion

        /// <summary>
        /// Errors are only logged. Only GetProtocolInfo is handled; index 1 is its second output
        /// argument, which in the UPnP ConnectionManager action is the Sink protocol list, and
        /// replies with fewer than two arguments are ignored.
        /// </summary>
        void renderer_ActionResponseReceived(object sender, DLNA.ActionResponseReceivedEventArgs e)
        {
            if (e.Error != null)
            {
                AllShare.Media.Win32.OutputDebugString(e.Error.Message);
                return;
            }

            switch (e.ActionName)
            {
                case "GetProtocolInfo":
                    if (e.Response.ArgumentList.Count >= 2)
                        OnProtocolInfoReceived(e.Response.ArgumentList[1].Value);
                    break;
            }
        }

        #region EventHandler

        /// <summary>
        /// The add and remove accessors lock on the instance, but the raising code reads this field
        /// directly without that lock.
        /// </summary>
        event System.EventHandler<PlayListItemValueChangedEventArgs> playListItemValueChanged;
        public event System.EventHandler<PlayListItemValueChangedEventArgs> PlayListItemValueChanged
        {
            add
            {
                lock (this)
                {
                    playListItemValueChanged += value;
                }
            }
            remove
            {
                lock (this)
                {
                    playListItemValueChanged -= value;
                }
            }
        }

        event OnMediaElementAdded playItemAdded;
        public event OnMediaElementAdded PlayItemAdded
        {
            add
            {
                lock (this)
                {
                    playItemAdded += value;
                }
            }
            remove
            {
                lock (this)
                {
                    playItemAdded -= value;
                }
            }
        }

        event OnMediaListAdded playItemsAdded;
        public event OnMediaListAdded PlayItemsAdded
        {
            add
            {
                lock (this)
                {
                    playItemsAdded += value;
                }
            }
            remove
            {
                lock (this)
                {
                    playItemsAdded -= value;
                }
            }
        }

        /// <summary>
        /// RemovePlayListItems raises this with a null item when it clears the whole list, so
        /// handlers must accept null as "everything removed".
        /// </summary>
        event OnMediaElementRemoved playItemRemoved;
        public event OnMediaElementRemoved PlayItemRemoved
        {
            add
            {
                lock (this)
                {
                    playItemRemoved += value;
                }
            }
            remove
            {
                lock (this)
                {
                    playItemRemoved -= value;
                }
            }
        }

        #endregion

        #region Api

        /// <summary>
        /// Each added item takes the next value under the play list lock; it is never reset, not
        /// even when the list is cleared, so IDs stay distinct for this instance's lifetime.
        /// </summary>
        private int newPlayListID = 0;

        public bool IsSelectedPlayer
        {
            get { return isSelectedPlayer; }
            set { isSelectedPlayer = value; }
        }
        private bool isSelectedPlayer = false;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
        private bool isEnabled = false;

        public bool IsLocalPlayer
        {
            get { return isLocalPlayer; }
            set { isLocalPlayer = value; }
        }
        private bool isLocalPlayer = false;

        public bool IsUserUpdated
        {
            get { return isUserUpdated; }
            set { isUserUpdated = value; }
        }
        private bool isUserUpdated = false;

        public bool IsPIN
        {
            get { return isPIN; }
            set { isPIN = value; }
        }
        private bool isPIN = false;

        /// <summary>
        /// The change event fires on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsPhotoSlideSupport
        {
            get { return isPhotoSlideSupport; }
            set
            {
                isPhotoSlideSupport = value;
                NotifyPhotoSlideEnabledChanged("IsPhotoSlideSupport");
            }
        }
        private bool isPhotoSlideSupport = false;

        public bool HasDeviceID
        {
            get { return hasDeviceID; }
            set { hasDeviceID = value; }
        }
        private bool hasDeviceID = false;

        /// <summary>
        /// Raises PlayerConnectionStatusChanged on every assignment, with or without a real change.
        /// </summary>
        public bool IsConnectedPlayer
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                NotifyPlayerConnectionStatusChanged("IsConnectedPlayer");
            }
        }
        private bool isConnected = false;

        public bool HasInfo
        {
            get { return hasInfo; }
            set { hasInfo = value; }
        }
        private bool hasInfo = true;

        /// <summary>
        /// Subscribers receive the name "NAME", not "FriendlyName", and must match on that string.
        /// </summary>
        public string FriendlyName
        {
            get { return friendlyName; }
            set
            {
                friendlyName = value;
                NotifyPropertyChanged("NAME");
            }
        }
        private string friendlyName;

        public string StrToolTip
        {
            get { return strToolTip; }
            set { strToolTip = value; }
        }
        private string strToolTip;

        /// <summary>
        /// Keeps the controller model's UDN in step with this player's UDN.
        /// </summary>
        public string DeviceUDN
        {
            get
            {
                return udn;
            }
            set
            {
                udn = value;
                _playControlValues.DeviceUDN = value;
            }
        }
        private string udn;

        public string IPAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }
        private string ipAddress;

        public string DeviceIconUri
        {
            get { return deviceIconUri; }
            set { deviceIconUri = value; }
        }
        private string deviceIconUri;

        public string DeviceIconUri_Large
        {
            get { return deviceIconUri_Large; }
            set { deviceIconUri_Large = value; }
        }
        private string deviceIconUri_Large;

        /// <summary>
        /// A frozen WPF image can be read from threads other than the one that created it.
        /// Assigning null stores null, then throws on CanFreeze; the exception is caught and
        /// logged, so no change notification is sent.
        /// </summary>
        public BitmapSource DeviceIcon
        {
            get { return deviceIcon; }
            set
            {
                try
                {
                    deviceIcon = value;
                    if (deviceIcon.CanFreeze)
                        deviceIcon.Freeze();
                    NotifyPropertyChanged("DeviceIcon");
                }
                catch (System.Exception err)
                {
                    Console.WriteLine(err.ToString());
                }
            }
         }
        private System.Windows.Media.Imaging.BitmapSource deviceIcon;

        public BitmapSource DeviceIcon_Large
        {
            get { return deviceIcon_Large; }
            set {
                try
                {
                    deviceIcon_Large = value;
                    if (deviceIcon_Large.CanFreeze)
                        deviceIcon_Large.Freeze();
                    NotifyPropertyChanged("DeviceIcon_Large");
                }
                catch (System.Exception err)
                {
                    Console.WriteLine(err.ToString());
                }
            }
        }
        private System.Windows.Media.Imaging.BitmapSource deviceIcon_Large;

        /// <summary>
        /// Unlike the other two icons, this setter raises no change notification.
        /// </summary>
        public BitmapSource DeviceIcon_MouseOver
        {
            get { return deviceIcon_MouseOver; }
            set {
                try
                {
                    deviceIcon_MouseOver = value;
                    if (deviceIcon_MouseOver.CanFreeze)
                        deviceIcon_MouseOver.Freeze();
                }
                catch (System.Exception err)
                {
                    Console.WriteLine(err.ToString());
                }
            }
         }
        private System.Windows.Media.Imaging.BitmapSource deviceIcon_MouseOver;

        public PlayerControllerModel PlayControlValues
        {
            set
            {
                _playControlValues = value;
            }
            get
            {
                return _playControlValues;
            }
        }
        private PlayerControllerModel _playControlValues = new PlayerControllerModel();

        public MediaElementListModel PlayList
        {
            set
            {
                playList = value;
            }
            get
            {
                return playList;
            }
        }
        private MediaElementListModel playList = new MediaElementListModel();

        /// <summary>
        /// Index into the play list. It can become -1 when IndexOf misses; some callers range-check
        /// it and others index the list directly.
        /// </summary>
        public int PlayIndex { set; get; }

        public DeviceDetailInfoModel DeviceDetail
        {
            set { detailInfo = value; }
            get { return detailInfo; }
        }
        private DeviceDetailInfoModel detailInfo = null;

        public DateTime LastConnectedDate { get; set; }

        /// <summary>
        /// Makes the next successful add skip the PlayItemAdded event and is cleared inside that
        /// add. A duplicate item returns early before the reset, so the flag stays set until an add
        /// gets through.
        /// </summary>
        private bool OnAddedToOtherPlayer = false;

        /// <summary>
        /// Builds a player without a renderer: no response subscription and no default icons. The
        /// DeviceUDN setter still writes through to the controller model.
        /// </summary>
        public PlayerElementModel(string name, string udn)
        {
            FriendlyName = name;
            DeviceUDN = udn;
        }

        #region Functions

        /// <summary>
        /// DeviceDetail is created first because the small-icon callback writes into
        /// DeviceDetail.DeviceIcon. Nothing else happens when the renderer reports no icons.
        /// </summary>
        public void RegisterRenderControlPoint()
        {
            DeviceDetail = new DeviceDetailInfoModel(this);

            if (renderer.IconList.Count > 0)
            {
                // Both URIs start from the last listed icon, then PNG icons override them and
                // later matches win. Example: [png 48, png 120, jpeg 48] starts both on the jpeg,
                // then sets small to the 48-pixel png and large to the 120-pixel png. Widths from
                // 49 to 120 count as large.
                DeviceIconUri_Large = DeviceIconUri = renderer.IconList[renderer.IconList.Count - 1].URL;
            
                foreach (var icon in renderer.IconList)
                {
                    if (icon.MimeType == "image/png")
                    {
                        if (icon.Width <= 48)
                        {
                            DeviceIconUri = icon.URL;

                        }
                        else if (icon.Width <= 120)
                        {
                            DeviceIconUri_Large = icon.URL;
                        }
                    }
                }
                // Get Large Icon
               
                try {
                   var largeUri = new Uri(DeviceIconUri_Large);
                    // The Uri is built before BeginInvoke, so a malformed URI throws here and is
                    // swallowed. Errors inside the queued delegate run later, on the dispatcher,
                    // outside this try.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (System.Action)delegate()
                    {
                       DeviceIcon_Large = new BitmapImage(largeUri);
                    });

                } catch (System.Exception)
                {
                }

             // Get Small Icon
              
                try {
                    var smallUri = new Uri(DeviceIconUri);
                     
                    // Loading waits for ContextIdle priority; the same bitmap is assigned to both
                    // the list icon and the detail model.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (System.Action)delegate()
                    {
                        // Set List Icon
                        DeviceIcon = DeviceDetail.DeviceIcon = new BitmapImage(smallUri);
                    });
                } catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// The request is only sent while support is not yet known, and each such call sends
        /// another one. The answer arrives asynchronously in renderer_ActionResponseReceived.
        /// </summary>
        public void CheckIsPhotoSlideSupport()
        {
            if (IsPhotoSlideSupport == false)
            {
                ConnectionManager.GetProtocolInfoAsync(renderer);
                
            }
        }

        /// <summary>
        /// A plain substring test on the protocol list. The flag is only ever turned on, and the
        /// setter runs through the application dispatcher, so its change event is raised there.
        /// </summary>
        void OnProtocolInfoReceived(string result)
        {
            if (result.Contains("SEC.COM_DIDLSIMAGE=1"))
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                                    (System.Action)(delegate()
                                                                    {
                                                                        IsPhotoSlideSupport = true;
                                                                    }));
               
            }
        }

        /// <summary>
        /// The current item is taken from PlayIndex before anything is removed, so the index can be
        /// repaired afterwards. Any exception is only logged, which can leave the list partly
        /// changed.
        /// </summary>
        public void RemovePlayListItems(MediaElementListModel Items, bool bAllDelete)
        {
            MediaElementModel curMedia = null;
            if (PlayIndex >= 0 && PlayIndex < PlayList.Count)
                curMedia = PlayList[PlayIndex];

            try
            {
                // Set when the item at PlayIndex is among those removed; a playing or paused item
                // is ejected from the media player first.
                bool bReplay = false;
                if (curMedia != null)
                {
                    foreach (MediaElementModel item in Items)
                    {
                        if (curMedia.Equals(item))
                        {
                            bReplay = true;

                            if (PlayControlValues.PlayState != AllShare.Media.Player.PlayerState.STOPPED)
                                PlayControlValues.CurrentMediaPlayer.Eject();
                        }
                    }
                }

                // Clearing everything ignores what Items contains (Items is only used for the
                // replay check above), disposes every item and raises one removal event with a
                // null item.
                if (bAllDelete)
                {
                    lock (playList)
                    {
                        foreach (MediaElementModel item in playList)
                            item.Dispose();
                        playList.Clear();
                    }

                    if (playItemRemoved != null)
                    {
                        playItemRemoved(this, null);
                    }
                }
                else
                {
                    foreach (MediaElementModel item in Items)
                    {
                        RemoveMediaElement(item);
                    }
                }

                // Once the list is empty, the index and current media are reset and any thumbnail
                // loading for the old items is stopped.
                if (playList.Count == 0)
                {
                    PlayIndex = 0;
                    PlayControlValues.ResetCurrentMedia();

                    // Cancel Thumbnail Loading

                    ContentsMainModel.Instance.AbortLoadThumbnailThread();
                }
                else
                {
                    // If the removed media was CurrentMedia, IndexOf gives -1 and the forward step
                    // in SetPlayIndexByMode lands on index 0, so the search starts from the top of
                    // the list.
                    if (bReplay)
                    {
                        MediaElementModel item = GetNextItemByMode(false);

                        if (item == null)
                        {
                            PlayIndex = 0;
                            PlayControlValues.ResetCurrentMedia();
                        }
                        else
                        {
                            PlayControlValues.NotifySelectedMediaChanged(item);
                        }
                    }
                    else
                    {
                        // The playing item survived, so PlayIndex follows it to its new position
                        // after the removals shifted the list.
                        if (curMedia != null)
                            PlayIndex = playList.IndexOf(curMedia);
                    }
                }
            }
            catch (Exception err)
            {
                AllShareLogger.OutputDebugString(err.Message);
            }
        }


      

        /// <summary>
        /// PlayIndex must be in range here, because it is used without a check. The current item is
        /// found again after the move so the index follows it, and the refresh is raised while
        /// still holding the lock.
        /// </summary>
        public void MovePlayListItems(MediaElementListModel selectedItems, int startIndex)
        {
            MediaElementModel curMedia;

            lock (playList)
            {
                curMedia = PlayList[PlayIndex];

                PlayList.MovePlayListItems(selectedItems, startIndex);

                if (curMedia != null)
                    PlayIndex = playList.IndexOf(curMedia);

                PlayerMainModel.Instance.RefreshPlayListEventRaise();
            }
        }

        /// <summary>
        /// Sorting reorders the list, so SetPlayIndex recomputes the index from the current media.
        /// </summary>
        public void SortPlayList(string header, ListSortDirection sortDirection)
        {
            PlayList.SortCurrentItems(header, sortDirection);
            SetPlayIndex();

            PlayerMainModel.Instance.RefreshPlayListEventRaise();
        }

        /// <summary>
        /// Only media that is actually PLAYING keeps its position; paused, stopped or missing
        /// current media puts the index back to 0.
        /// </summary>
        public void SetPlayIndex()
        {
            MediaElementModel item = PlayControlValues.CurrentMedia;

            if (item != null && item.PlayState == AllShare.Media.Player.PlayerState.PLAYING)
            {
                PlayIndex = playList.GetPlayIndex(item); 
            }
            else
            {
                PlayIndex = 0;
            }
        }

        /// <summary>
        /// Ignores shuffle and repeat and wraps around the list, skipping items that can't play.
        /// Example: [A (can't play), B, C] with C current gives 3, wraps to 0, skips A and returns
        /// B. At most Count positions are tried; if none can play, PlayIndex becomes 0 and null is
        /// returned.
        /// </summary>
        public MediaElementModel GetNextItem()
        {
            lock (playList)
            {

                int count = PlayList.Count;

                if (count == 0) return null;
                MediaElementModel curItem = PlayControlValues.CurrentMedia;
                PlayIndex = PlayList.IndexOf(curItem);

                PlayIndex++;
                for (int i = 0; i < PlayList.Count; i++)
                {
                    if (PlayIndex >= PlayList.Count)
                    {
                        PlayIndex = 0; // ListView에서 항목 다음에 항목이 없을 경우 첫번째 재생 대상이 됨.
                    }
                    else if (PlayIndex < 0)
                    {
                        PlayIndex = PlayList.Count - 1;
                    }

                    // Exclude Invalid Items
                    if (PlayList[PlayIndex].CanPlay)
                        return PlayList[PlayIndex];

                    PlayIndex++;
                }

                PlayIndex = 0;
                return null;
            }
        }

        /// <summary>
        /// Mirror of GetNextItem. If the current media is not in the list, IndexOf gives -1, the
        /// decrement gives -2, and the wrap moves it to the last index.
        /// </summary>
        public MediaElementModel GetPrevItem()
        {
            lock (playList)
            {
              
                int count = PlayList.Count;

                if (count == 0) return null;

                MediaElementModel curItem = PlayControlValues.CurrentMedia;
                PlayIndex = PlayList.IndexOf(curItem);

                PlayIndex--;
                for (int i = 0; i < PlayList.Count; i++)
                {
                    if (PlayIndex >= PlayList.Count)
                        PlayIndex = 0;   // ListView에서 항목 다음에 항목이 없을 경우 첫번째 재생 대상이 됨.
                    else if (PlayIndex < 0)
                        PlayIndex = PlayList.Count - 1;

                    if (PlayList[PlayIndex].CanPlay)
                        return PlayList[PlayIndex];

                    PlayIndex--;
                }

                PlayIndex = 0;
                return null;
            }
        }

        /// <summary>
        /// Callers hold the play list lock. Returns whether PlayIndex now points at a playable
        /// item; forward selects next versus previous, and byPlayOver marks an automatic advance at
        /// the end of a track.
        /// </summary>
        bool SetPlayIndexByMode(bool forward, bool byPlayOver)
        {
            int count = PlayList.Count;

            // Shuffle draws up to Count random indices, with repeats allowed, so it can miss a
            // playable item and return false. RepeatOne at the end of a track falls through to the
            // repeat check instead, keeping the same item.
            if (PlayControlValues.ShufflePlayIndex)
            {
                if (PlayControlValues.RepeatMode != ERepeatMode.RepeatOne || byPlayOver == false)
                {
                    var t = new Random(System.DateTime.Now.Millisecond);
                    for (int i = 0; i < playList.Count; i++)
                    {
                        PlayIndex = t.Next(0, playList.Count);

                        if (playList[PlayIndex].CanPlay)
                            return true;
                    }
                    return false;
                }
            }

            // RepeatOne on an automatic advance keeps the index; -1 here means there is no current
            // item, so it fails.
            if ((byPlayOver && PlayControlValues.RepeatMode == ERepeatMode.RepeatOne))
            {
                if (PlayIndex >= 0 && playList[PlayIndex].CanPlay)
                    return true;
                return false;
            }

            // Steps one position at a time with wrap-around, trying each position at most once.
            // Example: with 3 items, forward from 2 goes to 0, and backward from 0 or -1 goes to
            // 2.
            for (int i = 0; i < playList.Count; i++)
            {
                if (forward)
                {
                    if (PlayIndex < count - 1)
                        PlayIndex++;
                    else
                        PlayIndex = 0;
                }
                else
                {
                    if (PlayIndex <= 0)
                        PlayIndex = count - 1;
                    else
                        PlayIndex--;
                }

                if (playList[PlayIndex].CanPlay)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Used when a track finishes by itself, so the end-of-list rule in GetNextItemByMode
        /// applies.
        /// </summary>
        public MediaElementModel GetNextItemByPlayOver()
        {
            return GetNextItemByMode(true);
        }

        /// <summary>
        /// Used for a user's next command, which wraps without ending the play list.
        /// </summary>
        public MediaElementModel GetNextItemByPlayerControl()
        {
            return GetNextItemByMode(false);
        }

        /// <summary>
        /// PlayIndex is resynced to CurrentMedia only when there is one; otherwise the stored index
        /// is the starting point. A failed step resets the index to 0 and returns null.
        /// </summary>
        private MediaElementModel GetNextItemByMode(bool byPlayOver)
        {
            lock (playList)
            {
                if (playList.Count == 0) 
                    return null;

                MediaElementModel curItem = PlayControlValues.CurrentMedia;
                if (curItem != null)
                {
                    PlayIndex = PlayList.IndexOf(curItem);
                }

                int beforeMovingIndex = PlayIndex;
                bool result = SetPlayIndexByMode(true, byPlayOver); // Check

                if (result == false)
                {
                    PlayIndex = 0;
                    return null;
                }

                // Without shuffle and with RepeatNone, an automatic step that didn't move forward
                // means it wrapped. Example: 3 items at index 2 step to 0, and 0 <= 2, so the
                // first item is selected for display, PlayListFinished is set and null is
                // returned. A one-item list always ends this way.
                if (byPlayOver && !PlayControlValues.ShufflePlayIndex && PlayControlValues.RepeatMode == ERepeatMode.RepeatNone && PlayIndex <= beforeMovingIndex)
                {
                    PlayControlValues.NotifySelectedMediaChanged(PlayList[PlayIndex]);
                    PlayControlValues.PlayListFinished = true;
                    return null;
                }

                return playList[PlayIndex];
            }
        }

        /// <summary>
        /// Always passes byPlayOver false, so shuffle stays random even under RepeatOne, and there
        /// is no end-of-list stop.
        /// </summary>
        public MediaElementModel GetPrevItemByMode()
        {
            lock (playList)
            {
                if (playList.Count == 0)
                    return null;

                MediaElementModel curItem = PlayControlValues.CurrentMedia;
                if (curItem != null)
                {
                    PlayIndex = PlayList.IndexOf(curItem);
                }

                bool result = SetPlayIndexByMode(false, false); // Check

                if (result == false)
                {
                    PlayIndex = 0;
                    return null;
                }

                return playList[PlayIndex];
            }
        }

        /// <summary>
        /// Returns the item at PlayIndex if it can play; otherwise it moves on by the user-control
        /// rules, which first resync the index to CurrentMedia. A negative index gives null, and an
        /// index past the end is not checked.
        /// </summary>
        public MediaElementModel GetValidItem()
        {
            lock (playList)
            {
                if (playList.Count == 0) return null;
                if (PlayIndex >= 0)
                {
                    MediaElementModel curItem = PlayList[PlayIndex];
                    if (curItem.CanPlay)
                        return curItem;

                    // Exclude Invalid Items
                    return GetNextItemByMode(false);
                }
                return null;
            }
        }

        /// <summary>
        /// With RepeatNone, next is allowed only before the last index; for example 3 items at
        /// index 2 gives false. Every other repeat mode allows it. Playability and shuffle are not
        /// considered.
        /// </summary>
        public bool IsNextEnabled()
        {
            bool infoChanged = false;

            // repeat
            if (PlayControlValues.RepeatMode == ERepeatMode.RepeatNone)
            {
                if (PlayIndex + 1 < PlayList.Count)
                {
                    infoChanged = true;
                }
            }
            else
            {
                // 무한반복일 경우는 play button이 clickable 함.
                infoChanged = true;
            }

            return infoChanged;
        }

        /// <summary>
        /// With RepeatNone, previous is disabled only at index 0 or below.
        /// </summary>
        public bool IsPrevEnabled()
        {
            bool infoChanged = false;

            // repeat
            if (PlayControlValues.RepeatMode == ERepeatMode.RepeatNone)
            {
                if (PlayIndex - 1 >= 0)
                {
                    infoChanged = true;
                }
            }
            else
            {
                // 무한반복일 경우는 play button이 clickable 함.
                infoChanged = true;
            }

          return infoChanged;
        }

        /// <summary>
        /// The flag is set on this instance when targetPlayer is not the selected player, which
        /// hides the added event for the item added next. PlayerMainModel must have a selected
        /// player.
        /// </summary>
        public void AddMediaElement(MediaElementModel playItemM, PlayerElementModel targetPlayer)
        {
            if( PlayerMainModel.Instance.SelectedPlayer.DeviceUDN.Equals( targetPlayer.DeviceUDN ) == false )
                OnAddedToOtherPlayer = true;

            AddMediaElement(playItemM);
        }

        /// <summary>
        /// A null item throws; an item the list already reports as existing is ignored without an
        /// event. Images take their display duration from the general PlayingTime setting.
        /// </summary>
        public void AddMediaElement(MediaElementModel playItemM)
        {
            if (playItemM == null)
            {
                throw new ArgumentNullException("playItemM");
            }
            if (playList.Exist(playItemM))
            {
                return;
            }

            if (playItemM.MediaElementType == AllShare.Media.MediaType.IMAGE)
            {
                playItemM.Duration = PlayerMainModel.Instance.SettingInfo.General.PlayingTime;
            }

            lock (playList)
            {
                playItemM.CheckIsConnected();
                playItemM.PlayItemID = newPlayListID++;

                playList.Add(playItemM);

                // Notify that the play list has been added.
                if (playItemAdded != null && OnAddedToOtherPlayer == false )
                {
                    playItemAdded(this, playItemM);
                }
                OnAddedToOtherPlayer = false;
            }
        }

        /// <summary>
        /// An empty list does nothing, not even the batch event. PlayItemAdded fires for each item,
        /// and PlayItemsAdded then receives the whole argument, including any duplicates that were
        /// skipped.
        /// </summary>
        public void AddMediaList(MediaElementListModel playItems)
        {
            if (playItems.Count == 0)
            {
                return;
            }

            foreach (var item in playItems)
            {
                AddMediaElement(item);
            }

            // At index 0 the first playable item is selected, falling back to the first entry, so
            // a freshly filled list shows a current media.
            if (PlayIndex == 0)
            {
                MediaElementModel item = GetValidItem();

                if (item != null)
                    PlayControlValues.NotifySelectedMediaChanged(item);
                else if (PlayList.Count > 0)
                    PlayControlValues.NotifySelectedMediaChanged(PlayList[0]);
            }

            if (playItemsAdded != null)
            {
                playItemsAdded(this, playItems);
            }
        }

        /// <summary>
        /// Handlers see the item before it is disposed. PlayIndex is not adjusted here, and the
        /// event and Dispose run whatever Remove returns.
        /// </summary>
        public void RemoveMediaElement(MediaElementModel playItemM)
        {
            if (playItemM == null)
            {
                throw new ArgumentNullException("playItemM");
            }

            lock (playList)
            {
                playList.Remove(playItemM);

                // Notify that the play list has been removed.
                if (playItemRemoved != null)
                {
                    playItemRemoved(this, playItemM);
                }

                playItemM.Dispose();
            }
        }

        /// <summary>
        /// Items from the reconnected server are rechecked and given the new file location. Outside
        /// contents mode, thumbnails are reloaded for a separate list holding the same items.
        /// </summary>
        public void DMSConnected(string deviceUDN, string fileLocation)
        {
            foreach (MediaElementModel item in PlayList)
            {
                if( item.DeviceUDN == deviceUDN )
                {
                    item.CheckIsConnected();
                    item.FileLocation = fileLocation;
                }
            }

            if (ContentsMainModel.Instance.IsContentsMode == false && PlayList.Count > 0)
            {
                MediaElementListModel targetMediaItems = new MediaElementListModel();
                targetMediaItems.AddRange(this.PlayList);
                ContentsMainModel.Instance.LoadThumbnailsFromMainLibrary(targetMediaItems);
            }            
        }

        /// <summary>
        /// Only marks the matching items as disconnected; their file locations are kept.
        /// </summary>
        public void DMSDisconnected( string deviceUDN )
        {
            foreach (MediaElementModel item in PlayList)
            {
                if (item.DeviceUDN == deviceUDN)
                {
                    item.IsConnected = false;
                }
            }
        }

        /// <summary>
        /// When reloadThumbnail is true, each thumbnail is cleared before the reload. An empty list
        /// stops the loader instead.
        /// </summary>
        public void RefreshPlayList(bool reloadThumbnail)
        {
            foreach (MediaElementModel item in PlayList)
            {
                item.CheckIsConnected();

                if (reloadThumbnail == true)
                    item.Thumbnail = null;
            }

            if (PlayList.Count > 0)
            {
                MediaElementListModel targetMediaItems = new MediaElementListModel();
                targetMediaItems.AddRange(this.PlayList);
                ContentsMainModel.Instance.LoadThumbnailsFromMainLibrary(targetMediaItems);
            }
            else
            {
                ContentsMainModel.Instance.AbortLoadThumbnailThread();
            }
        }

        /// <summary>
        /// The event argument wraps the changed item and is built only when there is a subscriber.
        /// </summary>
        public void NotifyPlayListItemValueChanged(MediaElementModel playItem)
        {
            if (playListItemValueChanged != null)
            {
                PlayListItemValueChangedEventArgs e = new PlayListItemValueChangedEventArgs(playItem);
                playListItemValueChanged(this, e);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Uses the OnPropertyChanged delegate with a plain string name; this class does not
        /// implement INotifyPropertyChanged.
        /// </summary>
        public event OnPropertyChanged PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }

        /// <summary>
        /// Properties / Event - Photo Slide Support Flagof the Player
        /// </summary>
        public event OnPropertyChanged PhotoSlideEnabledChanged;

        /// <summary>
        /// Notify - Photo Slide Support Flagof the Player
        /// </summary>
        public void NotifyPhotoSlideEnabledChanged(string propertyName)
        {
            if (PhotoSlideEnabledChanged != null)
            {
                PhotoSlideEnabledChanged(this, propertyName);
            }
        }
        /// <summary>
        /// Raised from the IsConnectedPlayer setter with the name "IsConnectedPlayer".
        /// </summary>
        public event OnPropertyChanged PlayerConnectionStatusChanged;

        public void NotifyPlayerConnectionStatusChanged(string propertyName)
        {
            if (PlayerConnectionStatusChanged != null)
            {
                PlayerConnectionStatusChanged(this, propertyName);
            }
        }

        #endregion

        #endregion
    }
}
