/*
 * Watches SSDP NOTIFY broadcasts for renderers and drops or admits devices based on deny headers.
 * An alive message that names one of this host's IP or MAC addresses in X-DENIED_IP or
 * X-DENIED_MAC is handled as if the device had left. Otherwise, an unknown device has its
 * description fetched on a background thread. A byebye message removes the device named in its
 * USN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLNA.Controller.Renderer;
using DLNA.Controller;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using AllShareCore.Util;

namespace AllShareCore
{
    public class XDenyRendererObserver : RendererObserver
    {
        public XDenyRendererObserver(string userAgent) : base(userAgent) { }

        protected override void Listenner_BroadcastReceived(object sender, BroadcastReceivedEventArgs e)
        {
            // The ssdp: prefix is required, so a header such as "NTS: ssdp:alive" yields "alive",
            // which is checked case-insensitively below.
            Match matchNTS = Regex.Match(e.Message, @"nts\s*:\s*ssdp\s*:\s*(?<nts>[^\r\n]*)", RegexOptions.IgnoreCase);
            if (matchNTS.Success)
            {
                // The greedy capture stops at the last "::" on the line, so "USN:
                // uuid:1234::urn:schemas-upnp-org:device:MediaRenderer:1" yields "uuid:1234".
                Match matchUDN = Regex.Match(e.Message, @"usn\s*:\s*(?<udn>.*):{2}?", RegexOptions.IgnoreCase);

                if (matchNTS.Groups["nts"].Value.ToUpper().Contains("ALIVE"))
                {
                    Match matchIP = Regex.Match(e.Message, @"X-DENIED_IP\s*:\s*(?<ip>[^\r\n]*)", RegexOptions.IgnoreCase);
                    if (matchIP.Success)
                    {
                        // The denied IP is compared as text with each address of this host, so it
                        // must be written exactly as IPAddress.ToString formats it.
                        foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
                        {
                            if (matchIP.Groups["ip"].Value == ip.ToString())
                            {
                                PreviewOnDeviceLeaved(matchUDN.Groups["udn"].Value);
                                return;
                            }
                        }
                    }

                    Match matchMAC = Regex.Match(e.Message, @"X-DENIED_MAC\s*:\s*(?<mac>[^\r\n]*)", RegexOptions.IgnoreCase);
                    if (matchMAC.Success)
                    {
                        List<String> macAddressList = NetworkManager.GetLocalMacAddressList();
                        // The MAC must match an entry of the local list exactly, including its
                        // case and separators.
                        if (macAddressList.Contains(matchMAC.Groups["mac"].Value))
                        {
                            PreviewOnDeviceLeaved(matchUDN.Groups["udn"].Value);
                            return;
                        }
                    }

                    // A device that is already listed is not fetched again on repeated alive
                    // messages.
                    if (DeviceList.ContainsKey(matchUDN.Groups["udn"].Value)) return;

                    Match matchLocation = Regex.Match(e.Message, @"location\s*:\s*(?<location>[^\r\n]*)", RegexOptions.IgnoreCase);
                    if (matchLocation.Success)
                    {
                        try
                        {
                            Uri uri = new Uri(matchLocation.Groups["location"].Value);
                            string locationUrl = uri.Scheme + "://" +
                                (e.Sender as IPEndPoint).Address.ToString() + ":" + uri.Port + uri.PathAndQuery;
                            Thread createThread = new Thread(new ParameterizedThreadStart(CreateDMRThreadProc));
                            createThread.IsBackground = true;
                            createThread.Name = "Broadcast";
                            createThread.Start(locationUrl);
                        }
                        catch (Exception) { }
                    }
                }
                else if (matchNTS.Groups["nts"].Value.ToUpper().Contains("BYE"))
                {
                    // A byebye without a USN header removes nothing.
                    if (matchUDN.Success)
                    {
                        PreviewOnDeviceLeaved(matchUDN.Groups["udn"].Value);
                    }
                }
            }
        }
    }
}
