using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace AllShareSlideShowService
{
	/// <summary>
	/// 네트워크 어댑터 관련 Util 클래스
	/// </summary>
	class NetworkManager
	{

		public static void ViewAllAdapterName()
		{
			NetworkInterface[] netInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface adapter in netInterfaces)
			{
				Console.WriteLine(string.Format("{0} : {1}", "Name", adapter.Name));
				Console.WriteLine(string.Format("{0} : {1}", "Description", adapter.Description));
				Console.WriteLine(string.Format("{0} : {1}", "Id", adapter.Id));
				Console.WriteLine(string.Format("{0} : {1}", "Type", adapter.NetworkInterfaceType));
				Console.WriteLine(string.Format("{0} : {1}", "Status", adapter.OperationalStatus));
				Console.WriteLine("=====================================================================");
			}
		}


		/// <summary>
		/// Ethernet 및 Wireless 타입의 네트워크 어댑터 목록을 반환함.
		/// 그 외 타입의 어댑터는 제외함.
		/// </summary>
		/// <returns>network adapter list</returns>
		public static ArrayList GetAdaptors()
		{
			// Only Ethernet and 802.11 adapters are listed; the order follows
			// GetAllNetworkInterfaces.
			ArrayList adapterList = new ArrayList();
			NetworkInterface[] netInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface adapter in netInterfaces)
			{
				try
				{
					// check the type of adapter.
					AdapterType _type = AdapterType.NONE;
					switch (adapter.NetworkInterfaceType)
					{
						case NetworkInterfaceType.Ethernet:
						case NetworkInterfaceType.Ethernet3Megabit:
						case NetworkInterfaceType.FastEthernetFx:
						case NetworkInterfaceType.FastEthernetT:
						case NetworkInterfaceType.GigabitEthernet:
							_type = AdapterType.ETHERNET;
							break;

						case NetworkInterfaceType.Wireless80211:
							_type = AdapterType.WIRELESS;
							break; 
					}
					// unknown adapter types to filter.
					if (_type == AdapterType.NONE)
						continue;

					// Adapters without IPv4 keep an empty address and are skipped by the local IP
					// lookups.
					string tmpIPAddress = "";

					// filter IP enabled adapter
					if (adapter.Supports(NetworkInterfaceComponent.IPv4))
					{
						IPInterfaceProperties properties = adapter.GetIPProperties();
						tmpIPAddress = NetworkManager.getIPAddress(properties);
					}

					NetworkAdaptor info = new NetworkAdaptor(_type, adapter.Name, adapter.Description, tmpIPAddress,
						(adapter.OperationalStatus == OperationalStatus.Up) ? true : false, false);
					adapterList.Add(info);
				}
				catch
				{ }

			}
			return adapterList;
		}

		public static string getIPAddress(IPInterfaceProperties properties)
		{
			UnicastIPAddressInformationCollection uniCast = properties.UnicastAddresses;
			if (uniCast != null)
			{
				foreach (UnicastIPAddressInformation uni in uniCast)
				{
					//check it is IPv4 address only.
					if ((uni.IsDnsEligible) && (uni.Address.AddressFamily == AddressFamily.InterNetwork))
					{
						return uni.Address.ToString();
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
		/// 사용 가능한 첫번째 어댑터의 IP 주소를 로컬 IP로 반환한다
		/// </summary>
		/// <returns>로컬 IP</returns>
		public static string getLocalIPAddress()
		{
			ArrayList adapterList = GetAdaptors();
			// The first usable adapter in enumeration order wins, so a machine with several
			// adapters may bind to any one of them.
			foreach (NetworkAdaptor adapter in adapterList)
			{
				if (adapter.Type != AdapterType.NONE && adapter.NetEnabled && !string.IsNullOrEmpty(adapter.IPAddress))
				{
					return adapter.IPAddress;
				}
			}
			// Empty string, not null, when nothing qualifies; callers test with IsNullOrEmpty.
			return "";
		}

		/// <summary>
		/// 로컬 디바이스의 IP주소 리스트를 반환한다
		/// </summary>
		/// <returns>로컬 IP 리스트</returns>
		public static ArrayList getLocalIPAddresses()
		{
			ArrayList resultList = new ArrayList();

			ArrayList adapterList = GetAdaptors();
			foreach (NetworkAdaptor adapter in adapterList)
			{
				if (adapter.Type != AdapterType.NONE && adapter.NetEnabled && !string.IsNullOrEmpty(adapter.IPAddress))
				{
					resultList.Add(adapter.IPAddress);
				}
			}
			return resultList;
		}

		public class NetworkAdaptor
		{
			/// <summary>
			/// Adapter의 종류
			/// </summary>
			public AdapterType Type { get; set; }

			/// <summary>
			/// Adapter 이름
			/// </summary>
			public string NetConnectionID { get; set; }

			/// <summary>
			/// Adaptor 정식 이름
			/// </summary>
			public string ProductName { get; set; }

			/// <summary>
			/// Adapter IP(v4) 주소 
			/// </summary>
			public string IPAddress { get; set; }

			/// <summary>
			/// network 사용 가능 여부
			/// </summary>
			public bool NetEnabled { get; set; }

			/// <summary>
			/// adapter 사용 중인지 여부
			/// </summary>
			public bool InUse { get; set; }

			public NetworkAdaptor(AdapterType type, string netID, string prodName, string ipaddr, Boolean enabled, Boolean inUse)
			{
				this.Type = type;
				this.NetConnectionID = netID;
				this.ProductName = prodName;
				this.IPAddress = ipaddr;
				this.NetEnabled = enabled;
				this.InUse = inUse;
			}
		}

		public enum AdapterType
		{
			ETHERNET,
			WIRELESS,
			/// <summary>
			/// NONE is set apart from the real types so the filters can test against it.
			/// </summary>
			NONE = 99
		} ;
	}
}
