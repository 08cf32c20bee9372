// Stand-in for WMI (System.Management) event watching, compiled into AllShareDmsUtil (008): under Mono
// ManagementEventWatcher.Start throws NotImplementedException, which stopped the service start. It keeps
// the handlers; no power-management events arrive on these machines, so none is raised.
using System.Collections.Generic;

namespace System.Management
{
    internal class WqlEventQuery
    {
        public WqlEventQuery(string eventClassName)
        {
        }
    }

    internal class PropertyData
    {
        public object Value;
    }

    internal class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();

        public PropertyData this[string name]
        {
            get { return properties[name]; }
        }
    }

    internal class ManagementBaseObject
    {
        public PropertyDataCollection Properties = new PropertyDataCollection();
    }

    internal class EventArrivedEventArgs : EventArgs
    {
        public ManagementBaseObject NewEvent;
    }

    internal delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    internal class ManagementEventWatcher
    {
        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(WqlEventQuery query)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}

namespace System.Management.Instrumentation
{
}
