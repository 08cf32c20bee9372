/*
 * Contract for device discovery: a Discover call, a UserAgent string, and events for devices found
 * and lost.
 */
using System;

namespace DLNA.Controller
{
    interface IDeviceObserver
    {
        event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        event EventHandler<DeviceLeavedEventArgs> DeviceLeaved;

        string UserAgent { get; set; }

        bool Discover();
    }
}
