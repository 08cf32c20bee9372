/*
 * Event data holding the raw text of one received service event.
 */
namespace DLNA
{
    using System;

    public class ServiceEventReceivedEventArgs : EventArgs
	{
		public string RowData { get; private set; }

		public ServiceEventReceivedEventArgs(string rowData)
		{
			this.RowData = rowData;
		}
	}
}
