/*
 * Event data carrying the Device that was reported as having left.
 */
namespace DLNA
{
    using System;

    public class DeviceLeavedEventArgs : EventArgs
    {
        public Device Device { get; set; }

        public DeviceLeavedEventArgs(Device device)
        {
            this.Device = device;
        }
    }
}
