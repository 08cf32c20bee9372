/*
 * Event data carrying the Device that was reported as discovered.
 */
namespace DLNA
{
    using System;

    public class DeviceDiscoveredEventArgs : EventArgs
    {
        public Device Device { get; set; }

        public DeviceDiscoveredEventArgs(Device device)
        {
            this.Device = device;
        }
    }
}
