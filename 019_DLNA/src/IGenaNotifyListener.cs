/*
 * Contract for GENA event subscription on a service: sync and async subscribe and unsubscribe
 * calls that return bool, a subscription flag, and three notification events.
 */
using System;
namespace DLNA
{
    /// <summary>
    /// 定义了有关GENA通知相关的接口
    /// </summary>
    public interface IGenaNotifyListener
    {
        event EventHandler<SubscribedEventArgs> SubscribedToEvents;

        event EventHandler<UnSubscribedEventArgs> UnSubscribedToEvents;

        event EventHandler<ServiceEventReceivedEventArgs> EventReceived;

        bool IsSubscribed { get; }

        bool SubscribeAsync();

        bool Subscribe();

        bool UnSubscribeAsync();

        bool UnSubscribe();
    }

    
}
