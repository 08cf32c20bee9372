using System.Collections.Generic;
using System.Net;

namespace DLNA
{
    /// <summary>
    /// 定义设备的基本接口
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// 设备IP
        /// </summary>
        IPAddress IPAddress { get;}

        /// <summary>
        /// 设备监听端口
        /// </summary>
        int Port { get;}
      
        /// <summary>
        /// UDN
        /// </summary>
        string UDN { get;}

        /// <summary>
        /// 显示名称
        /// </summary>
        string FriendlyName { get;}

        /// <summary>
        /// 设备类型
        /// </summary>
        string DeviceType { get;}

        /// <summary>
        /// 设备生产厂商
        /// </summary>
        string Manufacturer { get;}
        
        string ManufacturerURL { get; }

        /// <summary>
        /// 设备型号名称
        /// </summary>
        string ModelName { get;}

        string ModelURL { get; }

        /// <summary>
        /// 序列号
        /// </summary>
        string SerialNumber { get;}

        /// <summary>
        /// UPnP版本
        /// </summary>
        string Version { get;}

        /// <summary>
        /// 设备描述XML原文
        /// </summary>
        string DeviceXML { get;}

        /// <summary>
        /// 服务列表
        /// </summary>
        List<IService> ServiceList { get;}

        /// <summary>
        /// 显示图标列表
        /// </summary>
        List<Icon> IconList { get;}

        /// <summary>
        /// Looks up a service by its standard name. Use IsSupport to check whether the device
        /// offers it.
        /// </summary>
        IService this[ServiceIdName name] { get;}

        bool IsSupport(ServiceIdName name);
       
    }

    
}
