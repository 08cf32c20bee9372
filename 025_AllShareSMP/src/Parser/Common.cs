/*
 * Turns a UPnP device description XML string into a DeviceDescription, with small helpers that
 * read elements or attributes as empty strings when absent, classify service type strings and
 * convert durations to seconds. ParseDevDesc reads the spec version, then the device fields, then
 * icons and services, resolving each icon and SCPD path into an absolute URL against the device's
 * host, port and base path. An empty input gives null, while unparseable XML, a missing root or a
 * missing device element give a DeviceDescription with default parts, so callers must handle both
 * outcomes.
 */
namespace AllShare.SMP.Parser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Common XML and string handle action 
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Parse device descriptor XML string
        /// </summary>
        /// <param name="doc">XML string</param>
        /// <param name="ip">Client IP</param>
        /// <param name="port">Client Port</param>
        /// <param name="basePath">device description location</param>
        /// <returns>Parsed device description</returns>
        public static DeviceDescription ParseDevDesc(string doc, string ip, string port, string basePath)
        {
            // Device Description XML is must.
            if (string.IsNullOrEmpty(doc))
            {
                Win32.OutputDebugString("DeviceDescription XML is NULL");
                // Only this case returns null; every later failure still returns a
                // DeviceDescription object.
                return null;
            }

            string Client = string.Format("{0}://{1}:{2}{3}/", Uri.UriSchemeHttp, ip, port, basePath);
            XDocument xDoc = null;

            // make XDocument from string
            try
            {
                xDoc = XDocument.Parse(doc, LoadOptions.None);
            }
            catch (Exception ex)
            {
                Win32.LogException("[UPLOAD]", ex.Message, ex.InnerException);
                // A parse failure is logged and answered with an empty description, so callers
                // cannot tell it from a document that lacks a device element.
                return new DeviceDescription(new XmlVersion(), new MediaDeviceInfo());
            }

            // set names
            string nsUpnpDevice1 = "urn:schemas-upnp-org:device-1-0";
            string nsDLNADevice1 = "urn:schemas-dlna-org:device-1-0";
            string nsWMPNSS = "urn:schemas-microsoft-com:WMPNSS-1-0";
            string nsBasicDevice = "http://www.sec.co.kr/dlna";

            // get root Element
            XElement root = xDoc.Element(XName.Get("root", nsUpnpDevice1));

            // top most element may not found
            if (root == null)
            {
                // The root must be in the UPnP device namespace; a root element in any other
                // namespace is treated as missing.
                return new DeviceDescription(new XmlVersion(), new MediaDeviceInfo());
            }

            // get XML Version
            XmlVersion xmlVersion = new XmlVersion();
            XElement specVersion = root.Element(XName.Get("specVersion", nsUpnpDevice1));
            if (specVersion != null)
            {
                // A missing or non-numeric major or minor becomes an empty string or fails
                // TryParse, which leaves the field at 0.
                int.TryParse(TryGetValue(specVersion.Element(XName.Get("major", nsUpnpDevice1))), out xmlVersion.Major);
                int.TryParse(TryGetValue(specVersion.Element(XName.Get("minor", nsUpnpDevice1))), out xmlVersion.Minor);
            }

            MediaDeviceInfo mdi = new MediaDeviceInfo();

            // root.device not found
            XElement device = root.Element(XName.Get("device", nsUpnpDevice1));
            if (device == null)
            {
                // The version parsed so far is kept, but the device info is a fresh empty
                // instance.
                return new DeviceDescription(xmlVersion, new MediaDeviceInfo());
            }

            // Each absent element becomes an empty string rather than null, so the fields can be
            // used without null checks.
            mdi.UDN = TryGetValue(device.Element(XName.Get("UDN", nsUpnpDevice1)));
            mdi.FriendlyName = TryGetValue(device.Element(XName.Get("friendlyName", nsUpnpDevice1)));
            mdi.DeviceType = TryGetValue(device.Element(XName.Get("deviceType", nsUpnpDevice1)));
            mdi.Manufacturer = TryGetValue(device.Element(XName.Get("manufacturer", nsUpnpDevice1)));
            mdi.ManufacturerURL = TryGetValue(device.Element(XName.Get("manufacturerURL", nsUpnpDevice1)));
            mdi.ModelName = TryGetValue(device.Element(XName.Get("modelName", nsUpnpDevice1)));
            mdi.ModelNumber = TryGetValue(device.Element(XName.Get("modelNumber", nsUpnpDevice1)));
            mdi.ModelURL = TryGetValue(device.Element(XName.Get("modelURL", nsUpnpDevice1)));
            mdi.SerialNumber = TryGetValue(device.Element(XName.Get("serialNumber", nsUpnpDevice1)));

            mdi.X_DLNADOC = TryGetValue(device.Element(XName.Get("X_DLNADOC", nsDLNADevice1)));

            mdi.MagicPacketWakeSupported = TryGetValue(device.Element(XName.Get("magicPacketWakeSupported", nsWMPNSS)));
            mdi.BaseURL = Client;
            mdi.DeviceID = TryGetValue(device.Element(XName.Get("deviceID", nsBasicDevice)));

            List<Icon> listIcon = new List<Icon>( );
            Icon icon = new Icon();
            Uri absolute;
            // Descendants matches icon elements at any depth below device, so icons of nested
            // devices are collected too.
            foreach (XElement icons in device.Descendants(XName.Get("icon", nsUpnpDevice1)))
            {
                icon.MimeType = TryGetValue(icons.Element(XName.Get("mimetype", nsUpnpDevice1)));
                int.TryParse(TryGetValue(icons.Element(XName.Get("width", nsUpnpDevice1))), out icon.Width);
                int.TryParse(TryGetValue(icons.Element(XName.Get("height", nsUpnpDevice1))), out icon.Height);
                int.TryParse(TryGetValue(icons.Element(XName.Get("depth", nsUpnpDevice1))), out icon.Depth);
                string path = TryGetValue(icons.Element(XName.Get("url", nsUpnpDevice1)));
                // A path starting with "/" is resolved against host and port only, a URL with a
                // scheme is kept as it is, and any other path is appended to the description base.
                if (path.StartsWith("/"))
                {
                    icon.URL = string.Format("{0}://{1}:{2}", Uri.UriSchemeHttp, ip, port) + path;
                }
                else if (Uri.TryCreate(path, UriKind.Absolute, out absolute))
                {
                    icon.URL = path;
                }
                else
                {
                    icon.URL = Client + path;
                }
                listIcon.Add(icon);
            }

            Service service;
            string tempPath;
            List<Service> listService = new List<Service>( );
            // Services are searched across the whole document, not only below device, so services
            // of every nested device are included.
            foreach (XElement services in xDoc.Descendants(XName.Get("service", nsUpnpDevice1)))
            {
                service = new Service( );
                service.ServiceTypeString = TryGetValue(services.Element(XName.Get("serviceType", nsUpnpDevice1)));
                service.ServiceType = GetServiceType(service.ServiceTypeString);
                service.ServiceID = TryGetValue(services.Element(XName.Get("serviceId", nsUpnpDevice1)));
                // ControlURL and EventSubURL are stored as written in the XML; only SCPDURL is
                // resolved into an absolute URL.
                service.ControlURL = TryGetValue(services.Element(XName.Get("controlURL", nsUpnpDevice1)));
                service.EventSubURL = TryGetValue(services.Element(XName.Get("eventSubURL", nsUpnpDevice1)));
                tempPath = TryGetValue(services.Element(XName.Get("SCPDURL", nsUpnpDevice1)));
                // An absent SCPDURL reads as an empty string, which is neither rooted nor
                // absolute, so it resolves to the bare Client base.
                if (tempPath.StartsWith( "/" ))
                {
                    service.SCPDURL = string.Format("{0}://{1}:{2}", Uri.UriSchemeHttp, ip, port) + tempPath;
                }
                else if (Uri.TryCreate(tempPath, UriKind.Absolute, out absolute))
                {
                    service.SCPDURL = tempPath;
                }
                else
                {
                    service.SCPDURL = Client + tempPath;
                }
                listService.Add(service);
            }
            mdi.IconList = listIcon;
            mdi.ServiceList = listService;

            return new DeviceDescription(xmlVersion, mdi);
        }

        /// <summary>
        /// Try pull out ServiceType from service type string
        /// </summary>
        /// <param name="serviceTypeString"> service type string</param>
        /// <returns>Service type</returns>
        internal static ServiceType GetServiceType(string serviceTypeString)
        {
            // The match is a case-insensitive substring test, and the first enum name found in the
            // order Enum.GetNames returns wins, so an enum name contained inside another can
            // shadow the longer one.
            string str = serviceTypeString.ToLower( );
            foreach (string serviceType in Enum.GetNames(typeof(ServiceType)))
            {
                if (str.Contains( serviceType.ToLower( ) ))
                {
                    // Parsing the matched name with ignoreCase turns it back into the enum value.
                    return (ServiceType)Enum.Parse(typeof(ServiceType), serviceType, true);
                }
            }

            // Returned when no enum name appears anywhere in the string, including for an empty
            // string.
            return ServiceType.Unkown;
        }
		
        /// <summary>
        /// Get paired string of XML's XDocument, XElement etc..
        /// </summary>
        /// <param name="element">XML string</param>
        /// <returns>Paired string of XML string</returns>
        internal static string TryGetValue(XElement element)
        {
            if (element == null)
            {
                // Callers chain this with string methods and TryParse, which rely on getting an
                // empty string instead of null.
                return string.Empty;
            }

            return element.Value;
        }

        /// <summary>
        /// Get attribute string from XAttribute class
        /// </summary>
        /// <param name="attribute">XML string</param>
        /// <returns>Paired string of XML string</returns>
        internal static string TryGetValue(XAttribute attribute)
        {
            if (attribute == null)
            {
                return string.Empty;
            }

            return attribute.Value;
        }

        /// <summary>
        /// Get attribute string from XML's XElement
        /// </summary>
        /// <param name="element">XML string to check in</param>
        /// <param name="xname">XML name to get</param>
        /// <returns>Attribute string or empty string</returns>
        internal static string TryGetAttributeValue(XElement element, XName xname)
        {
            if (element == null || xname == null)
            {
                // A null element or name gives an empty string instead of throwing.
                return string.Empty;
            }

            // get attribute
            XAttribute attrNameSpace = element.Attribute(xname);
            if (attrNameSpace == null)
            {
                // An absent attribute is reported as an empty string, the same as an attribute
                // whose value is empty.
                return string.Empty;
            }

            if (attrNameSpace != null)
            {
                return attrNameSpace.Value;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Convert DLNA Time-Format duration (hh:mm:ss) to seconds
        /// </summary>
        /// <param name="duration">Parsing duration string</param>
        /// <returns>Duration in seconds, 0 on failure</returns>
        internal static int DurationToInt(string duration)
        {
            try
            {
                if (string.IsNullOrEmpty(duration))
                {
                    return 0;
                }

                // The hours are the text before the first colon; with no colon IndexOf gives -1,
                // Substring throws and the catch returns 0.
                String hours = duration.Substring(0, duration.IndexOf(":"));
                // Hour counts above 24 are rejected up front and reported as 0.
                if (Convert.ToInt32(hours) > 24)
                {
                    return 0;
                }

                // The string is read as a time of day, so "01:02:03" gives 1*3600 + 2*60 + 3 =
                // 3723 seconds.
                DateTime time = DateTime.Parse(duration);

                // Casting TotalSeconds to int drops any fractional seconds.
                return (int)time.TimeOfDay.TotalSeconds;
            }
            catch
            {
                // Any parse failure is mapped to 0, so 0 stands for an empty, malformed or
                // zero-length duration alike.
                return 0;
            }
        }
    }
}
