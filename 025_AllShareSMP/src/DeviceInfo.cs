/*
 * Plain data holders for device addressing and event subscriptions. A SubscribeInfo pairs a device
 * UDN and service type with an event type and collects DeviceState name/value pairs.
 */
using AllShare.SMP.Native;
using System.Collections.Generic;

namespace AllShare.SMP
{
    internal class SimpleDeviceInfo
    {
        public string UDN;
        public string IPAddress;
        public string Port;
        public string BasePath;
    }

    public struct SubscribeInfo
    {
        public string DeviceUDN;
        public string ServiceType;
        public List<DeviceState> States;
        public SMP_EVENT EventType;

        public SubscribeInfo(string udn, string service, SMP_EVENT eventType)
        {
            this.DeviceUDN = udn;
            this.ServiceType = service;
            // Starts with an empty list so states can be added without a null check; a
            // default(SubscribeInfo) still has a null States.
            this.States = new List<DeviceState>();
            this.EventType = eventType;
        }
    }

    public struct DeviceState
    {
        public string  StateName;
        public string  StateValiable;
        public DeviceState(string state, string valiable)
        {
            this.StateName = state;
            this.StateValiable = valiable;
        }
    }
}
