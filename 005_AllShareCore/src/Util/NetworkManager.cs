/*
 * Lists the machine's Ethernet and Wi-Fi adapters as NetworkAdaptor records and derives local IP
 * and MAC lists from them. GetAdaptors refreshes the local DMS UDN and looks up its model to learn
 * the address the DMS uses. It then walks every interface and keeps the wired and wireless ones,
 * recording each one's first DNS-eligible IPv4 address, dashed MAC, up state and whether that
 * address equals the DMS address. Each list helper calls GetAdaptors afresh, so every call
 * re-enumerates the interfaces and refreshes the UDN. The helpers keep only enabled adapters that
 * have a non-empty value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections;
using Common.Util;
using AllShareCore.Models;


namespace AllShareCore.Util
{
    public class NetworkManager
    {
        /// <summary>
        /// NONE marks interfaces of neither kind; GetAdaptors drops them, so every returned record
        /// is ETHERNET or WIRELESS.
        /// </summary>
        public enum AdapterType
        {
            ETHERNET = 0,
            WIRELESS = 1,
            NONE = 99
        }
        /// <summary>
        /// Plain record filled once by GetAdaptors; InUse is true when its IPv4 address string
        /// matches the local DMS model's address.
        /// </summary>
        public class NetworkAdaptor
        {
            public AdapterType Type { get; set; }
            public string NetConnectionID { get; set; }
            public string ProductName { get; set; }
            public string IPAddress { get; set; }
            public string MacAddress { get; set; }
            public bool NetEnabled { get; set; }
            public bool InUse { get; set; }
            public NetworkAdaptor(AdapterType type, string netID, string prodName, string ipaddr, string macAddress, bool enabled, bool inUse)
            {
                Type = type;
                NetConnectionID = netID;
                ProductName = prodName;
                IPAddress = ipaddr;
                MacAddress = macAddress;
                NetEnabled = enabled;
                InUse = inUse;
            }
        }
        /// <summary>
        /// Diagnostic dump of every interface to the console, with no filtering.
        /// </summary>
        public static void ViewAllAdapterName()
        {
            NetworkInterface[] netInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface nic in netInterfaces)
            {
                Console.WriteLine(string.Format("{0} : {1}", "Name", nic.Name));
                Console.WriteLine(string.Format("{0} : {1}", "Description", nic.Description));
                Console.WriteLine(string.Format("{0} : {1}", "Id", nic.Id));
                Console.WriteLine(string.Format("{0} : {1}", "Type", nic.NetworkInterfaceType));
                Console.WriteLine(string.Format("{0} : {1}", "Status", nic.OperationalStatus));
                Console.WriteLine("=====================================================================");
            }
        }
        /// <summary>
        /// Returns an ArrayList of NetworkAdaptor in the order the system reports interfaces. When
        /// no DMS model is found, InUse is false for every adapter.
        /// </summary>
        public static ArrayList GetAdaptors()
        {
            MyDMSServiceHelper.Instance.UpdateUDN();
            DMSElementModel myDMS = ContentsMainModel.Instance.GetDMSElementByUDN(MyDMSServiceHelper.Instance.GetUDN());

            ArrayList adaptorList = new ArrayList();
            NetworkInterface[] netInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface nic in netInterfaces)
            {
                try
                {

                    AdapterType type = AdapterType.NONE;
                    // Only the five Ethernet kinds and Wireless80211 are kept; loopback, tunnel
                    // and all other kinds stay NONE.
                    switch (nic.NetworkInterfaceType)
                    {
                        case NetworkInterfaceType.FastEthernetFx:
                        case NetworkInterfaceType.FastEthernetT:
                        case NetworkInterfaceType.Ethernet:
                        case NetworkInterfaceType.Ethernet3Megabit:
                        case NetworkInterfaceType.GigabitEthernet:
                            type = AdapterType.ETHERNET;
                            break;
                        case NetworkInterfaceType.Wireless80211:
                            type = AdapterType.WIRELESS;
                            break;
                        default:
                            break;
                    }

                    if (type != AdapterType.NONE)
                    {
                        string ipAddress = "";
                        // Without IPv4 support the address stays empty. With it, getIPAddress may
                        // return null when no suitable address exists.
                        if (nic.Supports(NetworkInterfaceComponent.IPv4))
                        {
                            IPInterfaceProperties ip = nic.GetIPProperties();
                            ipAddress = getIPAddress(ip);
                        }

                        // PhysicalAddress.ToString gives twelve hex digits with no separators, so
                        // 001122AABBCC becomes 00-11-22-AA-BB-CC. A shorter address makes
                        // Substring throw, and the empty catch then skips that adapter.
                        string macAddress = nic.GetPhysicalAddress().ToString();
                        macAddress = string.Format("{0}-{1}-{2}-{3}-{4}-{5}",
                            macAddress.Substring(0, 2),
                            macAddress.Substring(2, 2),
                            macAddress.Substring(4, 2),
                            macAddress.Substring(6, 2),
                            macAddress.Substring(8, 2),
                            macAddress.Substring(10, 2));

                        adaptorList.Add(new NetworkAdaptor(type,
                                                          nic.Name,
                                                          nic.Description,
                                                          ipAddress,
                                                          macAddress,
                                                          nic.OperationalStatus == OperationalStatus.Up ? true : false,
                                                          (myDMS != null && ipAddress == myDMS.IPAddress) ? true : false));
                    }
                }
                catch { }
            }
            return adaptorList;
        }




        /// <summary>
        /// Returns the first unicast address that is both DNS-eligible and IPv4, in collection
        /// order. Returns null when no address qualifies or the collection is null.
        /// </summary>
        public static string getIPAddress(IPInterfaceProperties properties)
        {
            UnicastIPAddressInformationCollection uniCollection = properties.UnicastAddresses;
            if (uniCollection != null)
            {
                foreach (UnicastIPAddressInformation uniInfo in uniCollection)
                {
                    if (uniInfo.IsDnsEligible && uniInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return uniInfo.Address.ToString();
                    }
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The first enabled adapter with an address wins, so with both Ethernet and Wi-Fi up, the
        /// result depends on enumeration order. Returns an empty string, not null, when no adapter
        /// qualifies.
        /// </summary>
        public static string getLocalIPAddress()
        {
            ArrayList adapterList = GetAdaptors();
            foreach (NetworkAdaptor adapter in adapterList)
            {
                if (adapter.Type != AdapterType.NONE
                    && adapter.NetEnabled == true
                    && !string.IsNullOrEmpty(adapter.IPAddress))
                    return adapter.IPAddress;
            }
            return "";
        }
        /// <summary>
        /// Same filter as getLocalIPAddress, but keeps every match in adapter order.
        /// </summary>
        public static ArrayList getLocalIPAddresses()
        {
            ArrayList ipList = new ArrayList();
            ArrayList adapterList = GetAdaptors();
            foreach (NetworkAdaptor adapter in adapterList)
            {
                if (adapter.Type != AdapterType.NONE
                    && adapter.NetEnabled == true
                    && !string.IsNullOrEmpty(adapter.IPAddress))
                    ipList.Add(adapter.IPAddress);
            }
            return ipList;

        }

        /// <summary>
        /// Collects the formatted MACs of enabled adapters, whether or not they have an IP address.
        /// </summary>
        public static List<string> GetLocalMacAddressList()
        {
            List<string> macList = new List<string>();
            ArrayList adapterList = GetAdaptors();
            foreach (NetworkAdaptor adapter in adapterList)
            {
                if (adapter.Type != AdapterType.NONE
                    && adapter.NetEnabled == true
                    && !string.IsNullOrEmpty(adapter.MacAddress))
                    macList.Add(adapter.MacAddress);
            }
            return macList;
        }
    }
}
