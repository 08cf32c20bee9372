using System.Collections.Generic;
using DLNA.Web;
using DLNA.SOAP;
namespace DLNA
{
    /// <summary>
    /// 参数方向
    /// </summary>
    public enum Direction
    {
        In,
        Out,
        IN = In
    }

    /// <summary>
    /// 待执行的动作
    /// 根据此接口可以调用具体服务所支持的动作
    /// </summary>
    public interface IAction
    {
        /// <summary>
        /// 动作名称
        /// </summary>
        string Name { get;}

        /// <summary>
        /// 参数列表
        /// </summary>
        List<Argument> ArgumentList { get; }

        /// <summary>
        /// Looks up an argument by name.
        /// </summary>
        Argument this[string name] { get;}

    }

    
    /// <summary>
    /// 生成的DIDL-Lite文档
    /// </summary>
    public interface IBrowseResult
    {
        /// <summary>
        /// DIDL-Lite文档
        /// </summary>
        string Result { get;}

        /// <summary>
        /// 返回对象数量
        /// </summary>
        uint NumberReturned { get;}

        /// <summary>
        /// 匹配总数
        /// </summary>
        uint TotalMatches { get;}

        /// <summary>
        /// 更新ID
        /// </summary>
        uint UpdateID { get;}

    }
}
