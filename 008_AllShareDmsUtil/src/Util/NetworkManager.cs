/*
 * Reads the machine's network interfaces through System.Net.NetworkInformation and keeps only the
 * Ethernet and Wi-Fi ones. Each kept interface is wrapped in a NetworkAdaptor holding its name,
 * its description, its first DNS-eligible IPv4 address and whether it is up. GetAdaptors does the
 * filtering and calls getIPAddress to pick the address for one interface. getLocalIPAddress and
 * getLocalIPAddresses build on GetAdaptors to return the first or all usable addresses.
 * ViewAllAdapterName only prints every interface to the console.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
namespace AllShareDmsUtil.Util
{

    public class NetworkManager
    {
        //Enum
        public enum AdapterType { ETHERNET = 0, WIRELESS = 1, NONE = 99 };

        //Class
        public class NetworkAdaptor
        {
            public AdapterType Type { get; set; }           // AdaptorType
            public string NetConnectionID { get; set; }     // 080 - NetConnectionID : 어댑터 배정 이름
            public string ProductName { get; set; }         // 000 - ProductName     : 어댑터 모델명(제조사) 
            public string IPAddress { get; set; }           // 001 - IPAddress       : IP주소
            public bool NetEnabled { get; set; }            // 033 - NetEnabled      : 네트워크 연결 활성화 여부 (사용가능)
            /// <summary>
            /// GetAdaptors always sets this to false.
            /// </summary>
            public bool InUse { get; set; }                 // 012 - Availability    : to be used

            public NetworkAdaptor(AdapterType type, string netID, string prodName, string ipaddr, bool enabled, bool inUse)
            {
                Type = type;
                NetConnectionID = netID;
                ProductName = prodName;
                IPAddress = ipaddr;
                NetEnabled = enabled;
                InUse = inUse;
            }
        }


        /// <summary>
        ///
        ///  실제 물리적인 Interface 목록 보는 Method
        ///  타 프로세스가 Adapter를 Proxy로 사용하고 있을 때는 목록에서 누락됨
        ///
        /// </summary>
        public static void ViewAllAdapterName()
        {
            NetworkInterface[] nets = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface ni in nets)
            {
                Console.WriteLine(string.Format("{0} : {1}", "Name", ni.Name));
                Console.WriteLine(string.Format("{0} : {1}", "Description", ni.Description));
                Console.WriteLine(string.Format("{0} : {1}", "Id", ni.Id));
                Console.WriteLine(string.Format("{0} : {1}", "Type", ni.NetworkInterfaceType));
                Console.WriteLine(string.Format("{0} : {1}", "Status", ni.OperationalStatus));
                Console.WriteLine("=====================================================================");
            }
        }


        public static ArrayList GetAdaptors()
        {
            ArrayList list = new ArrayList();
            NetworkInterface[] nets = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface net in nets)
            {
                // Each interface is handled in its own try, so one that throws is skipped and the
                // rest are still listed.
                try
                {
                    #region type check
                    AdapterType type = AdapterType.NONE;
                    // The Ethernet variants map to ETHERNET and 802.11 maps to WIRELESS; every
                    // other type, such as loopback or tunnel, stays NONE and is dropped.
                    switch (net.NetworkInterfaceType)
                    {
                        case NetworkInterfaceType.Ethernet:
                        case NetworkInterfaceType.Ethernet3Megabit:
                        case NetworkInterfaceType.FastEthernetFx:
                        case NetworkInterfaceType.FastEthernetT:
                        case NetworkInterfaceType.GigabitEthernet:
                            type = AdapterType.ETHERNET;
                            break;
                        case NetworkInterfaceType.Wireless80211:
                            type = AdapterType.WIRELESS;
                            break;
                    }
                    #endregion

                    if (type != AdapterType.NONE)
                    {
                        // Stays "" for an interface without IPv4 support; getIPAddress may instead
                        // return null, and callers check for both.
                        string addr = "";
                        if (net.Supports(NetworkInterfaceComponent.IPv4))
                        {
                            IPInterfaceProperties properties = net.GetIPProperties();
                            addr = getIPAddress(properties);
                        }
                        // NetEnabled is true only when the operational status is Up.
                        list.Add(new NetworkAdaptor(type, net.Name, net.Description, addr, net.OperationalStatus == OperationalStatus.Up ? true : false, false));
                    }
                }
                catch
                {
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first unicast address that is both DNS-eligible and IPv4, skipping IPv6
        /// entries, and null when none qualifies or the collection is null.
        /// </summary>
        public static string getIPAddress(IPInterfaceProperties properties)
        {
            UnicastIPAddressInformationCollection UnicastIPInfoCol = properties.UnicastAddresses;

            if (UnicastIPInfoCol != null)
            {
                foreach (UnicastIPAddressInformation UnicatIPInfo in UnicastIPInfoCol)
                {
                    //IPv4만 리턴 : isDnsElgible이 true 먼저 리턴!
                    if (UnicatIPInfo.IsDnsEligible && UnicatIPInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        //IPv4
                        return UnicatIPInfo.Address.ToString();
                    }
                }
               
                return null;
            }
            return null;
        }

        /// <summary>
        /// Walks the adapters in the order GetAllNetworkInterfaces gives them and returns the first
        /// one that is up with a non-empty address. For example, a disconnected Wi-Fi adapter
        /// listed before a connected Ethernet one yields the Ethernet address. It returns "" when
        /// none qualifies.
        /// </summary>
        public static string getLocalIPAddress()
        {
            ArrayList list = GetAdaptors();

            foreach (NetworkAdaptor NA in list)
            {
                if (NA.NetEnabled == true && NA.IPAddress != null && NA.IPAddress != "")
                {
                    return NA.IPAddress;
                }
            }
            return "";

        }

        /// <summary>
        /// Same filter as getLocalIPAddress but keeps every match; the list is empty when no
        /// adapter qualifies.
        /// </summary>
        public static ArrayList getLocalIPAddresses()
        {
            ArrayList list = new ArrayList();
            ArrayList adaptors = GetAdaptors();

            foreach (NetworkAdaptor NA in adaptors)
            {
                if (NA.NetEnabled == true && NA.IPAddress != null && NA.IPAddress != "")
                {
                    list.Add(NA.IPAddress);
                }
            }
            return list;
        }
    }
}
