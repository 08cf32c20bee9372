/*
 * Models one UPnP device as filled in by DeviceParser or RendererParser: its description fields,
 * its icons and the services it offers. Callers find services by their ServiceIdName through
 * IsSupport or the indexer. Each service's ActionResponseReceived is wired to
 * OnActionResponseReceived, which strips the header part of the raw response and raises this
 * device's own ActionResponseReceived. Dispose disposes the services and drops every subscriber.
 * DMR adds a DeviceID that RendererParser reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DLNA;
using DLNA.SOAP;

namespace DLNA
{
	/// <summary>
	/// UPnP Device Class
	/// </summary>
	public class Device : IDevice, IDisposable
	{
        public event EventHandler<ActionResponseReceivedEventArgs> ActionResponseReceived;

        /// <summary>
		/// 디바이스 기술 문서의 기준 URL입니다.
		/// </summary>
		public string BaseURL { get; set; }

		// 웹 이미지 주소 
		public string DeviceIcon { get; protected set; }

		public string DeviceURN { get; protected set; }

		public string EmbeddedDevices { get; protected set; }

		public long ExpirationTime { get; protected set; }

		public bool HasPresentation { get; protected set; }

		public string InterfaceToHost { get; protected set; }

		public string ModelDescription { get; protected set; }

		/// <summary>
		/// Returns ModelURL; the parsers shown read no presentationURL element.
		/// </summary>
		public string PresentationURL { get { return ModelURL; } }

		public string ProductCode { get; protected set; }

		public string ProprietaryType { get; protected set; }

		public string RemoteEndpoint { get; protected set; }

		public int Services { get { return this.ServiceList.Count; } }

		public string StandardType { get; protected set; }

		public string UserAgent { get; set; }

		#region DLNA Device Mandatory Attribute
		// 원격지.
		/// <summary>
		/// IPAddress of DLNA Enabled Device. (IP Address here means remote Device IP Address)
		/// </summary>
		public IPAddress IPAddress { get; set; }
		public int Port { get; set; }

		// <UDN>
		public string UDN { get; set; }

		// <friendlyName>
		public string FriendlyName { get; set; }

		// <deviceType>
		public string DeviceType { get; set; }

		// <manufacturer>
		public string Manufacturer { get; set; }

		// <manufacturerURL>
		public string ManufacturerURL { get; set; }

		// <modelName>
		public string ModelName { get; set; }

		// <modelURL>
		public string ModelURL { get; set; }

		// <modelNumber>
		public string ModelNumber { get; set; }

		// <serialNumber>
		public string SerialNumber { get; set; }

		// <specVersion>
		// <major>
		public string Version { get; set; }

		// DeviceDescription XML
		public string DeviceXML { get; set; }

		// <serviceList>
		public List<IService> ServiceList { get; internal set; }

		// <iconList>
		public List<Icon> IconList { get; set; }


		/// <summary>
		/// Never yields null: an unknown id gives a NoneService object, so a caller that must tell
		/// absence apart should call IsSupport first.
		/// </summary>
		public IService this[ServiceIdName name]
		{
			get
			{
				return GetService(name);
			}
		}
		#endregion

		public Device(string userAgent)
		{
			this.ServiceList = new List<IService>();
			this.IconList = new List<Icon>();

			UserAgent = userAgent;
		}

		public bool IsSupport(ServiceIdName name)
		{
			foreach (IService service in this.ServiceList)
			{
				if (service.ServiceIdName == name)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the first service whose ServiceIdName matches; any later duplicates are never
		/// reached.
		/// </summary>
		private IService GetService(ServiceIdName name)
		{
			foreach (IService service in this.ServiceList)
			{
				if (service.ServiceIdName == name)
				{
					return service;
				}
			}

			return new NoneService();
		}

        /// <summary>
        /// Rewrites e.ResponseRowData in place before passing it on, and only when someone has
        /// subscribed. The event is raised with this device as sender, not the service that called
        /// in. For "HTTP/1.1 200 OK\r\nX: 1\r\n\r\n&lt;s:Envelope/&gt;\0\0", the text after the
        /// first blank line is kept and NUL characters at both ends are trimmed, leaving
        /// "&lt;s:Envelope/&gt;". Text without a blank line is passed on unchanged.
        /// </summary>
        public void OnActionResponseReceived(object sender, ActionResponseReceivedEventArgs e)
        {
            if (ActionResponseReceived != null)
            {
                // 앞의 raw string을 제거합니다.
                if (!string.IsNullOrEmpty(e.ResponseRowData)
                    && e.ResponseRowData.Contains("\r\n\r\n"))
                {
                    // \r\n\r\n 이후에 내용이 실제 액션 결과 응답이 되겠습니다.
                    int idx = e.ResponseRowData.IndexOf("\r\n\r\n")
                        + "\r\n\r\n".Length;

                    e.ResponseRowData = e.ResponseRowData.Substring(idx)
                        .Trim(new char[] { '\0' });
                }

                ActionResponseReceived(this, e);
            }
        }

		public override string ToString()
		{
			return this.FriendlyName;
		}

        private void RemoveAllEventHandler()
        {
            if (ActionResponseReceived != null)
            {
                // GetInvocationList returns a separate array, so unsubscribing inside the loop
                // does not disturb the iteration.
                foreach (var receiver in
                    ActionResponseReceived.GetInvocationList())
                {
                    var receiverMethod =
                        (EventHandler<ActionResponseReceivedEventArgs>)
                        receiver;
                    this.ActionResponseReceived -= receiverMethod;
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Each service is disposed before the subscribers are removed; a null ServiceList skips
        /// straight to removing them.
        /// </summary>
        public void Dispose()
        {
            if(this.ServiceList != null)
            {
                foreach(IService service in this.ServiceList)
                {
                    (service as Service).Dispose();
                }
            }
            RemoveAllEventHandler();
		}

		#endregion
	}

	/// <summary>
	/// UPnP DMR(Media Renderer) 기기
	/// </summary>
	public class DMR : Device
	{
		/// <summary>
		/// RendererParser fills this from the deviceID element in the Namespace.sec namespace; it
		/// is empty when that element is missing.
		/// </summary>
		public string DeviceID { get; set; }

		public DMR(string userAgent)
			: base(userAgent)
		{
		}
	}
}
