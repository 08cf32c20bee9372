/*
 * Builds a Device from a device description document and the URL it was fetched from. It reads the
 * root, specVersion and device elements in the UPnP device namespace and copies the description
 * fields. It then collects icons and services, resolving every URL through Util.AppendURL against
 * the description's root and directory. Finally each service's ActionResponseReceived is routed to
 * the device's OnActionResponseReceived, so action results reach the device's subscribers.
 */
namespace DLNA.SOAP
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    public static class DeviceParser
	{
		public static Device ParseDevDesc(XDocument xml, Uri descriptionXML, string userAgent)
		{
			string deviceAddress = descriptionXML.Host;
			string devicePort = descriptionXML.Port.ToString();
			string baseURL = Util.ExtractBaseURL(descriptionXML);
			string rootURL = Util.ExtractRootURL(descriptionXML);

			string schemaNamespace = Namespace.device.NamespaceName;
			XElement xroot = xml.Element(XName.Get("root", schemaNamespace));
			// Without a root element the result is a bare Device holding only the user agent, with
			// no address, fields or services.
			if (xroot == null)
			{
				return new Device(userAgent);
			}
			Device device = new Device(userAgent);
			// IPAddress.Parse throws FormatException when the description URL uses a host name
			// instead of a literal IP address.
			device.IPAddress = System.Net.IPAddress.Parse(deviceAddress);
			// Stores the text of the description URL, not the contents of the document.
			device.DeviceXML = descriptionXML.ToString();
			device.BaseURL = baseURL;
			XElement xSpecVersion = xroot.Element(XName.Get("specVersion", schemaNamespace));
			if (xSpecVersion != null)
			{
				string major = Util.TryGetValue(xSpecVersion.Element(XName.Get("major", schemaNamespace)));
				string minor = Util.TryGetValue(xSpecVersion.Element(XName.Get("minor", schemaNamespace)));
				// A major of 1 and minor of 0 give "1.0"; missing elements give empty parts, such
				// as "." when both are absent.
				device.Version = major + "." + minor;
			}

			XElement xdevice = xroot.Element(XName.Get("device", schemaNamespace));
			if (xdevice == null)
			{
				// Returns a fresh Device, discarding the address and version already set above.
				return new Device(userAgent);
			}
			// Util.TryGetValue turns missing elements into empty strings, never null.
			device.UDN = Util.TryGetValue(xdevice.Element(XName.Get("UDN", schemaNamespace)));
			device.FriendlyName = Util.TryGetValue(xdevice.Element(XName.Get("friendlyName", schemaNamespace)));
			device.DeviceType = Util.TryGetValue(xdevice.Element(XName.Get("deviceType", schemaNamespace)));
			device.Manufacturer = Util.TryGetValue(xdevice.Element(XName.Get("manufacturer", schemaNamespace)));
			device.ManufacturerURL = Util.TryGetValue(xdevice.Element(XName.Get("manufacturerURL", schemaNamespace)));
			device.ModelName = Util.TryGetValue(xdevice.Element(XName.Get("modelName", schemaNamespace)));
			device.ModelURL = Util.TryGetValue(xdevice.Element(XName.Get("modelURL", schemaNamespace)));
			device.SerialNumber = Util.TryGetValue(xdevice.Element(XName.Get("serialNumber", schemaNamespace)));

			List<Icon> iconList = new List<Icon>();

			// Descendants also finds the icon elements of embedded devices under this device.
			var iconElements = xdevice.Descendants(XName.Get("icon", schemaNamespace));
			Icon icon;
			string relativeURL;
			foreach (var xicon in iconElements)
			{
				icon = new Icon();
				icon.MimeType = Util.TryGetValue(xicon.Element(XName.Get("mimetype", schemaNamespace)));

				int.TryParse(Util.TryGetValue(xicon.Element(XName.Get("width", schemaNamespace))), out icon.Width);
				int.TryParse(Util.TryGetValue(xicon.Element(XName.Get("height", schemaNamespace))), out icon.Height);
				int.TryParse(Util.TryGetValue(xicon.Element(XName.Get("depth", schemaNamespace))), out icon.Depth);

				relativeURL = Util.TryGetValue(xicon.Element(XName.Get("url", schemaNamespace)));
				icon.URL = Util.AppendURL(rootURL, baseURL, relativeURL);

				iconList.Add(icon);
			}

			List<IService> serviceList = new List<IService>();

			// Services are collected from the whole document, so services of embedded devices land
			// in this device's list too, each tagged with the root device's UDN.
			var serviceElements = xml.Descendants(XName.Get("service", schemaNamespace));

			foreach (var xService in serviceElements)
			{
				string serviceType = Util.TryGetValue(xService.Element(XName.Get("serviceType", schemaNamespace)));
				string serviceID = Util.TryGetValue(xService.Element(XName.Get("serviceId", schemaNamespace)));
				string controlURL = Util.TryGetValue(xService.Element(XName.Get("controlURL", schemaNamespace)));
				string eventSubURL = Util.TryGetValue(xService.Element(XName.Get("eventSubURL", schemaNamespace)));
				string SCPDURL = Util.TryGetValue(xService.Element(XName.Get("SCPDURL", schemaNamespace)));

				controlURL = Util.AppendURL(rootURL, baseURL, controlURL);
				eventSubURL = Util.AppendURL(rootURL, baseURL, eventSubURL);
				SCPDURL = Util.AppendURL(rootURL, baseURL, SCPDURL);

				Service service = new Service(serviceType, serviceID, SCPDURL, controlURL, eventSubURL, baseURL, device.UDN);
				serviceList.Add(service);
			}

			// Wires each service to this device before the list is assigned to it.
			AddServiceEventHandler(device, serviceList);

			device.IconList = iconList;
			device.ServiceList = serviceList;

			return device;
		}

		/// <summary>
		/// A null list is ignored. Event subscriptions add up, so calling this twice for the same
		/// device and list delivers every response to OnActionResponseReceived twice.
		/// </summary>
		internal static void AddServiceEventHandler(Device device, List<IService> serviceList)
		{
			if (serviceList != null)
			{
				foreach (IService service in serviceList)
				{
					service.ActionResponseReceived +=
						device.OnActionResponseReceived;
				}
			}
		}
	}
}
