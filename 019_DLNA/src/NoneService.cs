using System;
using System.Xml.Linq;
using System.Collections.Generic;

namespace DLNA
{

    /// <summary>
    /// 不支持任何操作的空服务
    /// </summary>
    public class NoneService : IService
    {
        public string ServiceType { get; private set; }
        public string ServiceID { get; private set; }
        public string ServiceURL { get; private set; }

        public string SCPDURL { get; private set; }
        public string ControlURL { get; private set; }
        public string EventSubURL { get; private set; }

        public bool IsSubscribed { get { return false; } }

        public ServiceIdName ServiceIdName
        {
            get { return ServiceIdName.NoneService; }
        }

        public event EventHandler<ActionResponseReceivedEventArgs> ActionResponseReceived;
        public event EventHandler<SubscribedEventArgs> SubscribedToEvents;
        public event EventHandler<UnSubscribedEventArgs> UnSubscribedToEvents;
        public event EventHandler<ServiceEventReceivedEventArgs> EventReceived;

        public ActionDetailInfo ActionInfo
        {
            // Every read builds a fresh empty ActionDetailInfo instead of returning null.
            get { return new ActionDetailInfo(); }
        }
        public bool InvokeAction(XDocument envelope) { return false; }
        public bool SubscribeAsync() { return false; }
        public bool UnSubscribeAsync() { return false; }
        public bool Subscribe() { return false; }
        public bool UnSubscribe() { return false; }
        public void Dispose() { }

        public bool InvokeActionAsync(IAction action, string userAgent, bool expect100Continue) { return false; }
        /// <summary>
        /// Returns an Action named None with an empty argument list instead of null, so callers can
        /// read the result without a null check.
        /// </summary>
        public Action InvokeAction(IAction action, string userAgent, bool expect100Continue) { return new Action("None", new List<Argument>()); }

    }
}
