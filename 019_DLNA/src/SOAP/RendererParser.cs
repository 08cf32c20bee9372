/*
 * Parses a description the same way as DeviceParser.ParseDevDesc, but produces a DMR and also
 * reads its deviceID from the Namespace.sec namespace. Missing root or device elements give a bare
 * DMR with only the user agent. Otherwise the description fields, icons and services are filled
 * in, URLs are resolved through Util.AppendURL, and every service is wired to the DMR's
 * OnActionResponseReceived.
 */
namespace DLNA.SOAP
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    public static class RendererParser
	{
		public static DMR ParseDevDesc(XDocument xml, Uri descriptionXML, string userAgent)
		{
			string deviceAddress = descriptionXML.Host;
			string devicePort = descriptionXML.Port.ToString();
			string baseURL = Util.ExtractBaseURL(descriptionXML);
			string rootURL = Util.ExtractRootURL(descriptionXML);

			string schemaNamespace = Namespace.device.NamespaceName;
			// This namespace is used only for the deviceID lookup below.
			string schemaNamespaceSEC = Namespace.sec.NamespaceName;
			XElement xroot = xml.Element(XName.Get("root", schemaNamespace));
			if (xroot == null)
			{
				return new DMR(userAgent);
			}
			DMR device = new DMR(userAgent);
			// Throws FormatException when the description URL's host is a name rather than a
			// literal IP address.
			device.IPAddress = System.Net.IPAddress.Parse(deviceAddress);
            // Holds the description URL text, not the XML document itself.
            device.DeviceXML = descriptionXML.ToString();
            device.BaseURL = baseURL;
			XElement xSpecVersion = xroot.Element(XName.Get("specVersion", schemaNamespace));
			if (xSpecVersion != null)
			{
				string major = Util.TryGetValue(xSpecVersion.Element(XName.Get("major", schemaNamespace)));
				string minor = Util.TryGetValue(xSpecVersion.Element(XName.Get("minor", schemaNamespace)));
				device.Version = major + "." + minor;
			}

			XElement xdevice = xroot.Element(XName.Get("device", schemaNamespace));
			if (xdevice == null)
			{
				// A fresh DMR is returned, so the address and version set above are lost.
				return new DMR(userAgent);
			}
			device.UDN = Util.TryGetValue(xdevice.Element(XName.Get("UDN", schemaNamespace)));
			device.FriendlyName = Util.TryGetValue(xdevice.Element(XName.Get("friendlyName", schemaNamespace)));
			device.DeviceType = Util.TryGetValue(xdevice.Element(XName.Get("deviceType", schemaNamespace)));
			device.Manufacturer = Util.TryGetValue(xdevice.Element(XName.Get("manufacturer", schemaNamespace)));
			device.ManufacturerURL = Util.TryGetValue(xdevice.Element(XName.Get("manufacturerURL", schemaNamespace)));
			device.ModelName = Util.TryGetValue(xdevice.Element(XName.Get("modelName", schemaNamespace)));
			device.ModelURL = Util.TryGetValue(xdevice.Element(XName.Get("modelURL", schemaNamespace)));
			device.SerialNumber = Util.TryGetValue(xdevice.Element(XName.Get("serialNumber", schemaNamespace)));

			// Empty string when the element is missing or sits in another namespace.
			device.DeviceID = Util.TryGetValue(xdevice.Element(XName.Get("deviceID", schemaNamespaceSEC)));

			List<Icon> iconList = new List<Icon>();

			var iconElements = xdevice.Descendants(XName.Get("icon", schemaNamespace));
			Icon icon;
			string relativeURL;
			foreach (var xicon in iconElements)
			{
				icon = new Icon();
				icon.MimeType = Util.TryGetValue(xicon.Element(XName.Get("mimetype", schemaNamespace)));

				// TryParse writes 0 into the field when the text is empty or not a number, for
				// example "48px".
				int.TryParse(Util.TryGetValue(xicon.Element(XName.Get("width", schemaNamespace))), out icon.Width);
				int.TryParse(Util.TryGetValue(xicon.Element(XName.Get("height", schemaNamespace))), out icon.Height);
				int.TryParse(Util.TryGetValue(xicon.Element(XName.Get("depth", schemaNamespace))), out icon.Depth);

				relativeURL = Util.TryGetValue(xicon.Element(XName.Get("url", schemaNamespace)));
				// A url of "/icon.png" becomes rootURL plus that path, while "icon.png" becomes
				// baseURL plus it.
				icon.URL = Util.AppendURL(rootURL, baseURL, relativeURL);

				iconList.Add(icon);
			}

			List<IService> serviceList = new List<IService>();

			// Searching the whole document picks up the services of embedded devices as well, all
			// stamped with this device's UDN.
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
			// Routes each service's ActionResponseReceived to this DMR; without this call, action
			// results raised by these services would not pass through the DMR.
			DeviceParser.AddServiceEventHandler(device, serviceList);

			device.IconList = iconList;
			device.ServiceList = serviceList;

			return device;
		}
	}
}
