using System;
using System.Net;
using System.Collections.Generic;

namespace DLNA
{
	// <device>
	public interface IDevice
	{
		// **************************************************
		// Mandatory attributes

		// <specVersion>
		// <major>
		string Version { get; set; }

		// <deviceType>
		string DeviceType { get; set; }

		// <friendlyName>
		string FriendlyName { get; set; }

		// <manufacturer>
		string Manufacturer { get; set; }

		// <modelName>
		string ModelName { get; set; }

		// <UDN> uuid:UUID
		string UDN { get; set; }

		// List for <serviceList> node
		List<IService> ServiceList { get; }

		// <serviceType>
		IService this[ServiceIdName name] { get; }

		/// <summary>
		/// 서비스 검색
		/// </summary>
		bool IsSupport(ServiceIdName name);

		/// <summary>
		/// Raised by the device when one of its services receives an action response.
		/// </summary>
		event EventHandler<ActionResponseReceivedEventArgs> ActionResponseReceived;

		/// <summary>
		/// Handler attached to each service event; it strips the HTTP headers and re-raises the
		/// event from the device.
		/// </summary>
		void OnActionResponseReceived(
			object sender, ActionResponseReceivedEventArgs e);
		// **************************************************

		// **************************************************
		// Optional Attributes

		// <modelDescription>
		string ModelDescription { get; }

		// <presentationURL>
		string PresentationURL { get; }

		// <iconList>
		List<Icon> IconList { get; }

		// **************************************************



		// **************************************************
		// Additional attributes((DLNA 기준)

		// 원격지.
		IPAddress IPAddress { get; set; }
		/// <summary>
		/// Remote port of the device.
		/// </summary>
		int Port { get; set; }

		// <modelNumber>
		string ModelNumber { get; set; }

		// <serialNumber>
		string SerialNumber { get; set; }

		// <modelURL>
		string ModelURL { get; set; }

		// <manufacturerURL>
		string ManufacturerURL { get; set; }

		// Service count
		int Services { get; }

		// DeviceDescription XML
		string DeviceXML { get; set; }

		// Base Url
		string BaseURL { get; set; }
		// **************************************************
	}
}
