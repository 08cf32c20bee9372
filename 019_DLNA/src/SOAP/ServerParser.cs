/*
 * Builds a DMS device from a UPnP device description document. It reads the root element and its
 * device element, and returns an empty DMS when either is missing. It fills the device fields and
 * the icons, and creates a Service for each service element, with every URL passed through
 * Util.AppendURL using the root and base URLs taken from the description address. It then hooks
 * service events through DeviceParser and attaches the icon and service lists.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Net;

namespace DLNA.SOAP
{
    /// <summary>
    /// 服务器描述文档processer
    /// </summary>
    public static class ServerParser
    {
        /// <summary>
        /// 分析设备
        /// </summary>
        public static DMS ParseDevDesc(XDocument xml, Uri descriptionXML, string userAgent)
        {
            var host = descriptionXML.Host;

            var baseURL = Util.ExtractBaseURL(descriptionXML);
            var rootURL = Util.ExtractRootURL(descriptionXML);
            var ns = Namespace.device.NamespaceName;

            var root = xml.Element(XName.Get("root", ns));

            // 当无法解析设备描述XML文档时，返回一个空设备
            if (root == null)
            {
                return new DMS(userAgent);
            }

            var result = new DMS(userAgent);

            // IPAddress.Parse throws a FormatException when the description URL uses a host name
            // instead of a literal IP address.
            result.IPAddress = IPAddress.Parse(host);
            result.DeviceXML = descriptionXML.ToString();
            result.BaseURL = baseURL;

            var specVersion = root.Element(XName.Get("specVersion", ns));
            if (specVersion != null)
            {
                var major = Util.TryGetValue(specVersion.Element(XName.Get("major", ns)));
                var minor = Util.TryGetValue(specVersion.Element(XName.Get("minor", ns)));

                // For example, major 1 and minor 0 give "1.0".
                result.Version = major + "." + minor;
            }

            var device = root.Element(XName.Get("device", ns));

            // 当无法解析上层设备描述时，返回一个空设备
            if (device == null)
            {
                // Returns a fresh DMS, so the IP address, base URL and version already set on
                // result are dropped.
                return new DMS(userAgent);
            }

            result.UDN = Util.TryGetValue(device.Element(XName.Get("UDN", ns)));
            result.FriendlyName = Util.TryGetValue(device.Element(XName.Get("friendlyName", ns)));
            result.DeviceType = Util.TryGetValue(device.Element(XName.Get("deviceType", ns)));
            result.Manufacturer = Util.TryGetValue(device.Element(XName.Get("manufacturer", ns)));
            result.ManufacturerURL = Util.TryGetValue(device.Element(XName.Get("manufacturerURL", ns)));
            result.ModelName = Util.TryGetValue(device.Element(XName.Get("modelName", ns)));
            result.ModelURL = Util.TryGetValue(device.Element(XName.Get("modelURL", ns)));
            result.SerialNumber = Util.TryGetValue(device.Element(XName.Get("serialNumber", ns)));
            
            var iconList = new List<Icon>();
            // Descendants also reaches icons of any nested devices, so they all land in this one
            // list.
            foreach (var iconXml in device.Descendants(XName.Get("icon", ns)))
            {
                var icon = new Icon();
                icon.MimeType = Util.TryGetValue(iconXml.Element(XName.Get("mimetype", ns)));
                // A missing or non-numeric width, height or depth leaves that field at 0.
                int.TryParse(Util.TryGetValue(iconXml.Element(XName.Get("width", ns))), out icon.Width);
                int.TryParse(Util.TryGetValue(iconXml.Element(XName.Get("height", ns))), out icon.Height);
                int.TryParse(Util.TryGetValue(iconXml.Element(XName.Get("depth", ns))), out icon.Depth);

                var temp = Util.TryGetValue(iconXml.Element(XName.Get("url", ns)));
                icon.URL = Util.AppendURL(rootURL, baseURL, temp);

                iconList.Add(icon);
            }

            var serviceList = new List<IService>();
            // Searches the whole document, so services of embedded devices are collected too, all
            // tagged with the root device's UDN.
            foreach (var service in xml.Descendants(XName.Get("service", ns)))
            {
                string serviceType = Util.TryGetValue(service.Element(XName.Get("serviceType", ns)));
                string serviceId = Util.TryGetValue(service.Element(XName.Get("serviceId", ns)));
                string controlURL = Util.TryGetValue(service.Element(XName.Get("controlURL", ns)));
                string eventSubURL = Util.TryGetValue(service.Element(XName.Get("eventSubURL", ns)));
                string SCPDURL = Util.TryGetValue(service.Element(XName.Get("SCPDURL", ns)));

                controlURL = Util.AppendURL(rootURL, baseURL, controlURL);
                eventSubURL = Util.AppendURL(rootURL, baseURL, eventSubURL);
                SCPDURL = Util.AppendURL(rootURL, baseURL, SCPDURL);

                var newService = new Service(serviceType, serviceId, SCPDURL, controlURL, eventSubURL, baseURL, result.UDN);

                serviceList.Add(newService);
            }

            
            // Runs before the lists are assigned to result, so DeviceParser gets result while its
            // IconList and ServiceList are not yet set.
            DeviceParser.AddServiceEventHandler(result,serviceList);
            result.IconList = iconList;
            result.ServiceList = serviceList;
            return result;
        }


    }
}
