/*
 * Models a discovered device's description fields and its service list, and answers which services
 * and actions it supports. GetService scans ServiceList and falls back to a fresh Service marked
 * ServiceType.Empty. IsSupport then tests that result through Service.IsNullOrEmpty, so the lookup
 * never hands null to callers.
 */
using System.Linq;
using System.Collections.Generic;

namespace AllShare.SMP
{
    public class MediaDeviceInfo
    {
        public string UDN { get; set; }
        public string FriendlyName { get; set; }
        public string DeviceType { get; set; }
        public string Manufacturer { get; set; }
        public string ManufacturerURL { get; set; }
        public string ModelName { get; set; }
        public string ModelNumber { get; set; }
        public string ModelURL { get; set; }
        public string SerialNumber { get; set; }
        public string X_DLNADOC { get; set; }
        public string MagicPacketWakeSupported { get; set; }
        public string BaseURL { get; set; }
        public string DeviceID { get; set; }
        public List<Icon> IconList { get; set; }
        public List<Service> ServiceList { get; set; }

        public MediaDeviceInfo()
        {
            // Every string starts empty rather than null, and both lists start empty, so readers
            // can use them before a description is parsed.
            UDN = string.Empty;
            FriendlyName = string.Empty;
            DeviceType = string.Empty;
            Manufacturer = string.Empty;
            ManufacturerURL = string.Empty;
            ModelName = string.Empty;
            ModelNumber = string.Empty;
            ModelURL = string.Empty;
            SerialNumber = string.Empty;
            X_DLNADOC = string.Empty;
            MagicPacketWakeSupported = string.Empty;
            BaseURL = string.Empty;
            DeviceID = string.Empty;

            IconList = new List<Icon>();
            ServiceList = new List<Service>();
        }

        /// <summary>
        /// Get the service of device
        /// </summary>
        /// <param name="type"> The kind of services which is the device's properties </param>
        /// <returns> The service of the device. If it is empty, return Service.EmptyService. </returns>
        public Service GetService(ServiceType type)
        {
            // Returns the first match in list order; if two services share a type, later ones are
            // never reached. Assigning null to ServiceList makes this loop throw.
            foreach (var serv in ServiceList)
            {
                if (serv.ServiceType == type)
                    return serv;
            }

            // A new object on each call, so compare with Service.IsNullOrEmpty rather than by
            // reference.
            return Service.EmptyService;
        }

        public bool IsSupport(ServiceType type)
        {
            return Service.IsNullOrEmpty(GetService(type)) == false;
        }
    }

    public class Service
    {
        public ServiceType ServiceType;
        public string ServiceTypeString;
        public string ServiceID;
        public string ControlURL;
        public string EventSubURL;
        public string SCPDURL;

        public List<ServiceActions> Actions { get; internal set; }

        public static Service EmptyService
        {
            get
            {
                return new Service() { ServiceType = ServiceType.Empty };
            }
        }

        public static bool IsNullOrEmpty(Service service)
        {
            // Treats null and the Empty sentinel alike, so a missed lookup and an unset reference
            // both read as unsupported.
            return service == null || service.ServiceType == ServiceType.Empty;
        }

        public bool IsSupport(ServiceActions action)
        {
            // Actions has an internal setter and no initial value, so a service whose actions were
            // never filled reports no support.
            if (Actions == null)
                return false;
            return Actions.Contains(action);
        }

    }
}
