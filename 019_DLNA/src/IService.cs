/*
 * Declares the service contract and the standard service identifiers. On top of GENA subscription,
 * IService adds description and control URLs, parsed action details, and sync or async action
 * invocation. ServiceIdName gives each known service a fixed number.
 */
using System;
namespace DLNA
{
    /// <summary>
    /// 定义了服务相关的接口
    /// </summary>
    public interface IService : IGenaNotifyListener
    {
        /// <summary>
        /// 响应通知事件
        /// </summary>
        event EventHandler<ActionResponseReceivedEventArgs> ActionResponseReceived;

        string ServiceType { get; }
        string ServiceID { get; }
        string ServiceURL { get; }
        string SCPDURL { get; }
        string ControlURL { get; }
        string EventSubURL { get; }
        ServiceIdName ServiceIdName { get; }
        ActionDetailInfo ActionInfo { get; }

        /// <summary>
        /// 异步调用动作
        /// </summary>
        bool InvokeActionAsync(IAction action, string userAgent, bool expect100Continue);

        /// <summary>
        /// 同步调用动作
        /// </summary>
        Action InvokeAction(IAction action, string userAgent, bool expect100Continue);
    }

    /// <summary>
    /// DLNA标准服务名称
    /// </summary>
    public enum ServiceIdName
    {
        ConnectionManager = 0,
        ContentDirectory = 1,
        PrintBasic = 2,
        PrintEnhanced = 3,
        RenderingControl = 4,
        MediaReceiverRegistrar = 5, // microsoft vendor defined
        AVTransport = 6,
        Unknown = 7,
        NoneService = 8,
        /// <summary>
        /// csds shares ContentDirectory's value 1, so both names compare equal and print as
        /// whichever name the runtime picks.
        /// </summary>
        csds = ContentDirectory
    }


}
