/*
 * Provides the local network details a listener needs: a free TCP port and a local IPv4 address.
 * GetIdleTCPPort collects the ports of active TCP connections and listeners, then walks them in
 * ascending order to find a gap at or above the requested minimum. GetLocalIPAddress takes the
 * first suitable address of a running Ethernet or Wi-Fi interface and falls back to loopback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DLNA.Web
{
    public class NetworkUtility
    {
        /// <summary>
        /// Serializes port searches within this process; nothing here reserves the port that is
        /// returned.
        /// </summary>
        private static object IdlePortLock = new Object();

        /// <summary>
        /// minimum부터 검색해서 비어있는 TCP포트를 찾아서 반환합니다. 적합한 포트를 찾지 못하면 Exception을 던집니다.
        /// </summary>
        public static int GetIdleTCPPort(int minimum)
        {
            // Accepts 1 to 65535; anything else throws a plain Exception.
            if (0 >= minimum || minimum > 65535)
            {
                throw new Exception();
            }

            lock (IdlePortLock)
            {
                List<int> occupiedPortList = new List<int>();

                TcpConnectionInformation[] tcpConnectionInformationArray =
                    IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections();

                foreach (TcpConnectionInformation tcpConnectionInformation in tcpConnectionInformationArray)
                {
                    occupiedPortList.Add(tcpConnectionInformation.LocalEndPoint.Port);
                }

                IPEndPoint[] tcpListeners =
                    IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
                foreach (IPEndPoint ipEndPoint in tcpListeners)
                {
                    occupiedPortList.Add(ipEndPoint.Port);
                }

                // With no occupied ports at all, minimum is returned directly.
                if (occupiedPortList.Count <= 0)
                {
                    return minimum;
                }

                occupiedPortList.Sort();

                // Remove duplicate values
                occupiedPortList = occupiedPortList.Distinct().ToList();

                // Worked example with minimum 5000 and occupied ports 80, 5000, 5001, 6000.
                // idlePort starts at 80 and becomes 81 after port 80. It becomes 5001 after port
                // 5000, since 81 is still below the minimum, and 5002 after matching 5001. Because
                // 5002 differs from 6000, 5002 is returned.
                int idlePort = occupiedPortList[0];
                foreach (int port in occupiedPortList)
                {
                    if (idlePort > 65535)
                    {
                        throw new Exception();
                    }

                    if (idlePort < minimum)
                    {
                        idlePort = port + 1;
                    }
                    else if (idlePort == port)
                    {
                        idlePort++;
                    }
                    else
                    {
                        return idlePort;
                    }
                }

                // When every occupied port is below minimum, as with 80 and 443 for minimum 5000,
                // the loop ends at 444 and minimum is used instead.
                if (idlePort < minimum)
                {
                    idlePort = minimum;
                }

                // A search that ran past the top port number throws.
                if (idlePort <= 65535)
                {
                    return idlePort;
                }

                throw new Exception();
            }
        }

        /// <summary>
        /// 사용가능한 로컬 IP주소를 반환합니다.
        /// </summary>
        public static IPAddress GetLocalIPAddress()
        {
            NetworkInterface[] nics =
                NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface nic in nics)
            {
                bool isTargetInterface = false;

                // Any exception while inspecting an interface skips it and moves on to the next
                // one.
                try
                {
                    // Only the wired Ethernet variants listed and Wireless80211 interfaces are
                    // considered; loopback, tunnel and other types fall to the default branch.
                    switch (nic.NetworkInterfaceType)
                    {
                        case NetworkInterfaceType.Ethernet:
                        case NetworkInterfaceType.Ethernet3Megabit:
                        case NetworkInterfaceType.FastEthernetT:
                        case NetworkInterfaceType.FastEthernetFx:
                        case NetworkInterfaceType.GigabitEthernet:
                        case NetworkInterfaceType.Wireless80211:
                            isTargetInterface = true;
                            break;
                        default:
                            break;
                    }

                    if (isTargetInterface)
                    {
                        if (nic.OperationalStatus == OperationalStatus.Up
                            && nic.Supports(NetworkInterfaceComponent.IPv4))
                        {
                            IPInterfaceProperties properties =
                                nic.GetIPProperties();
                            if (properties.UnicastAddresses != null)
                            {
                                foreach (UnicastIPAddressInformation
                                    information in properties.UnicastAddresses)
                                {
                                    // Takes the first IPv4 unicast address marked DNS-eligible on
                                    // the first matching interface, in the order the system lists
                                    // them.
                                    if (information.IsDnsEligible &&
                                        information.Address.AddressFamily ==
                                        AddressFamily.InterNetwork)
                                    {
                                        return information.Address;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // Reached when no interface qualifies, giving 127.0.0.1.
            return IPAddress.Loopback;
        }
    }
}
