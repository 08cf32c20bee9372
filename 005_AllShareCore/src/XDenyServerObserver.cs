/*
 * Watches SSDP broadcasts for media servers and drops any server whose alive message names one of
 * this machine's MAC addresses in an X-DENIED_MAC header. For other alive messages from unknown
 * devices, the location URL is rewritten to the sender's IP address and handed to
 * CreateDMSThreadProc on a background thread. Byebye messages remove the device through the base
 * class.
 */
using System;
using System.Linq;
using DLNA.Controller.Server;
using DLNA.Controller;
using System.Net;
using System.Threading;
using DLNA.Common;
using System.Text.RegularExpressions;
using AllShareCore.Util;

namespace AllShareCore
{
    public class XDenyServerObserver : ServerObserver
    {
        public XDenyServerObserver(string userAgent) : base(userAgent) { }

        protected override void Listenner_BroadcastReceived(object sender, BroadcastReceivedEventArgs e)
        {
            // Captures the subtype after "ssdp:", so "NTS: ssdp:byebye" gives "byebye"; a message
            // without an NTS line is ignored.
            var nts = Regex.Match(e.Message, @"nts\s*:\s*ssdp\s*:\s*(?<nts>[^\r\n]*)", RegexOptions.IgnoreCase);
            if (nts.Success)
            {
                // Greedy up to the last "::", so "USN: uuid:abc::urn:x:device:y:1" gives udn
                // "uuid:abc".
                var usn = Regex.Match(e.Message, @"usn\s*:\s*(?<udn>.*):{2}?", RegexOptions.IgnoreCase);
                //Alive message
                if (nts.Groups["nts"].Value.ToUpper().Contains("ALIVE"))
                {                   
                    var macDeny = Regex.Match(e.Message, @"X-DENIED_MAC\s*:\s*(?<mac>[^\r\n]*)", RegexOptions.IgnoreCase);
                    // This alive was sent from a deny client, check mac
                    if (macDeny.Success)
                    {
                        var macs = NetworkManager.GetLocalMacAddressList();
                        // The header value runs to the end of the line and must be found by
                        // Contains in the local MAC list.
                        if (macs.Contains(macDeny.Groups["mac"].Value))
                        {
                            // A device that denies this PC leaves the list and is not fetched again.
                            base.PreviewOnDeviceLeaved(usn.Groups["udn"].Value);
                            return;
                        }
                    }

                    // Known devices are skipped, so repeated alive messages do not start new
                    // fetches.
                    if (DeviceList.ContainsKey(usn.Groups["udn"].Value)) return;

                    var location = Regex.Match(e.Message, @"location\s*:\s*(?<location>[^\r\n]*)", RegexOptions.IgnoreCase);
                    if (location.Success)
                    {
                        try
                        {
                            Uri parsedUrl = new Uri(location.Groups["location"].Value);
                            string fixedLocation = parsedUrl.Scheme + "://" + (e.Sender as IPEndPoint).Address + ":" + parsedUrl.Port + parsedUrl.PathAndQuery;
                            // A background thread, so a slow fetch neither blocks the listener nor
                            // keeps the process alive.
                            System.Threading.Thread thread = new System.Threading.Thread(CreateDMSThreadProc) { IsBackground = true, Name = "Broadcast" };
                            thread.Start(fixedLocation);
                        }
                        catch (Exception ex)
                        {
                            Common.Util.AllShareLogger.OutputDebugString(string.Format("[DLNA] Invalid URL {0} \n{1}", ex.Message, ex.InnerException));
                        }
                    }
                }
                //Byebye message
                else if (nts.Groups["nts"].Value.ToUpper().Contains("BYE") && usn.Success)
                {
                    // Removes the device by its udn, and only when the USN line matched.
                    base.PreviewOnDeviceLeaved(usn.Groups["udn"].Value);
                }
            }
        }     
    }
}
