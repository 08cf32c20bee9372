using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Common.Util;
using AllShareCore.Models;
using AllShareCore.Module;
using AllShareCore.Util.XMLDataConverter;

namespace AllShareCore.Util
{
    /// <summary>
    /// Keeps the pinned players (IsPIN), with their play lists, across runs: one
    /// "&lt;UDN&gt;_PinData.xml" per player in AllShareConfigurationData.PinDataPath. Loaded players
    /// wait in PinPlayerListM until their renderer is found again.
    /// </summary>
    public class PinDataLoader
    {
        private readonly string pinDataPath = AllShareConfigurationData.PinDataPath;

        public void LoadAllPinData()
        {
            // No folder means nothing was ever saved, so nothing is loaded.
            if (!Directory.Exists(pinDataPath)) return;

            foreach (string fileName in Directory.GetFiles(pinDataPath, "*" + AllShareConfigurationData.PinDataExtension))
            {
                // An unreadable file is logged and skipped, and the other files still load.
                try
                {
                    PlayerMainModel.Instance.PinPlayerListM.AddPlayerElement(LoadPinData(XElement.Load(fileName)));
                }
                catch (Exception e)
                {
                    AllShareLogger.OutputDebugString("PinData Loading Exception: " + fileName + " " + e.ToString());
                }
            }
        }

        /// <summary>Writes every pinned player, connected or not, in place of the files there were.</summary>
        public void SaveAllPinData()
        {
            try
            {
                // Old files are deleted first, so a player that is no longer pinned loses its
                // file.
                Directory.CreateDirectory(pinDataPath);
                foreach (string fileName in Directory.GetFiles(pinDataPath, "*" + AllShareConfigurationData.PinDataExtension))
                {
                    File.Delete(fileName);
                }

                // Players from the pinned list come first, then connected players not already in
                // that list. Contains keeps a player found in both from being written twice.
                List<PlayerElementModel> players = new List<PlayerElementModel>(PlayerMainModel.Instance.PinPlayerListM);
                foreach (PlayerElementModel player in PlayerMainModel.Instance.PlayerListM)
                {
                    if (!players.Contains(player)) players.Add(player);
                }

                foreach (PlayerElementModel player in players)
                {
                    // Only players still marked IsPIN get a file.
                    if (!player.IsPIN) continue;
                    // LoadAllPinData finds the file again only by this extension.
                    string fileName = DlnaMediaTransfer.RemvInvldCharForFileName(player.DeviceUDN) + AllShareConfigurationData.PinDataExtension;
                    SavePinData(player).Save(Path.Combine(pinDataPath, fileName));
                }
            }
            catch (Exception e)
            {
                // Any failure ends the save at that point and is only logged.
                AllShareLogger.OutputDebugString("PinData Save Exception: " + e.ToString());
            }
        }

        private static XElement SavePinData(PlayerElementModel player)
        {
            XElement xMediaList = new XElement("MediaList");
            foreach (MediaElementModel media in player.PlayList)
            {
                XElement xMediaItem = new XElement("MediaItem");
                PlayListXMLConverter.GenerateXElement(xMediaItem, media);
                xMediaList.Add(xMediaItem);
            }

            return new XElement("PinData",
                new XElement("DeviceUDN", player.DeviceUDN),
                new XElement("FriendlyName", player.FriendlyName),
                new XElement("IPAddress", player.IPAddress),
                new XElement("DeviceIconUri", player.DeviceIconUri),
                new XElement("DeviceIconUri_Large", player.DeviceIconUri_Large),
                new XElement("IsLocalPlayer", player.IsLocalPlayer),
                new XElement("LastConnectedDate", player.LastConnectedDate.ToString("s")),
                xMediaList);
        }

        private static PlayerElementModel LoadPinData(XElement xPinData)
        {
            PlayerElementModel player = new PlayerElementModel(
                PlayListXMLConverter.TryGetValue(xPinData.Element("FriendlyName")),
                PlayListXMLConverter.TryGetValue(xPinData.Element("DeviceUDN")));
            // Every player read back from a file counts as pinned.
            player.IsPIN = true;
            // A missing IPAddress becomes empty, and a missing IsLocalPlayer reads as false.
            player.IPAddress = PlayListXMLConverter.TryGetValue(xPinData.Element("IPAddress")) ?? string.Empty;
            player.IsLocalPlayer = bool.Parse(PlayListXMLConverter.TryGetValue(xPinData.Element("IsLocalPlayer")) ?? "false");
            player.LastConnectedDate = DateTimeToStringConverter.ConvertStringToDateTime(PlayListXMLConverter.TryGetValue(xPinData.Element("LastConnectedDate")));
            if (player.IsLocalPlayer)
            {
                player.PlayControlValues = new PlayerControllerModel(true);
            }

            player.DeviceIconUri = PlayListXMLConverter.TryGetValue(xPinData.Element("DeviceIconUri"));
            player.DeviceIconUri_Large = PlayListXMLConverter.TryGetValue(xPinData.Element("DeviceIconUri_Large"));
            // An icon is built only when its URI is present and not empty.
            if (!string.IsNullOrEmpty(player.DeviceIconUri))
            {
                player.DeviceIcon = new BitmapImage(new Uri(player.DeviceIconUri));
            }
            if (!string.IsNullOrEmpty(player.DeviceIconUri_Large))
            {
                player.DeviceIcon_Large = new BitmapImage(new Uri(player.DeviceIconUri_Large));
            }

            XElement xMediaList = xPinData.Element("MediaList");
            // A file without a MediaList loads with an empty play list.
            if (xMediaList != null)
            {
                foreach (XElement xMediaItem in xMediaList.Elements("MediaItem"))
                {
                    player.AddMediaElement(PlayListXMLConverter.loadMediaElement(xMediaItem));
                }
            }
            return player;
        }
    }
}
