/*
 * Turns native browse records into managed objects: a Media is built from one BROWSE_INFO plus the
 * device UDN, copying its fields, mapping the object type and converting its resource array into
 * DetailInfo entries. DetailInfo copies one RESOURCE_INFO, and CreateList maps a whole array, so
 * every Media gets a list object of its own. Both constructors are internal, so code outside the
 * assembly receives these objects rather than building them.
 */
using System;
using System.Collections.Generic;
using FENLEVEL.Thunder.MediaPlatform.Native;

namespace FENLEVEL.Thunder.MediaPlatform
{
    /// <summary>
    /// 用于浏览接口返回的Item
    /// </summary>
    public class Media
    {
        public string DeviceUDN;

        /// <summary>
        /// ID
        /// </summary>
        public string ObjectId;

        /// <summary>
        /// ID所属
        /// </summary>
        public string ObjectParentId;

        /// <summary>
        /// 展示名
        /// </summary>
        public string Title;

        /// <summary>
        /// 类型
        /// </summary>
        public ObjectType Type;

        /// <summary>
        /// 长度
        /// </summary>
        public int Duration;

        /// <summary>
        /// 子目录个数
        /// </summary>
        public int ChildCount;

        /// <summary>
        /// 其它详细信息
        /// </summary>
        public List<DetailInfo> DetailInfoList;

        internal Media(string udn, BROWSE_INFO browse_info)
        {
            DeviceUDN = udn;
            ObjectId = browse_info.pObjectId;
            ObjectParentId = browse_info.pObjectParentId;
            Title = browse_info.pTitle;

            // Only raw codes 0 through 4 are cast to ObjectType; any other code from the native
            // side, such as -1 or 7, becomes Unknown instead of an arbitrary cast.
            if (0 <= browse_info.nObjectType && browse_info.nObjectType <= 4)
            {
                Type = (ObjectType)browse_info.nObjectType;
            }
            else
            {
                Type = ObjectType.Unknown;
            }

            Duration = browse_info.duration;
            ChildCount = browse_info.nChildCount;
            DetailInfoList = DetailInfo.CreateList(browse_info.plstURI);

        }

        public override string ToString()
        {
            return Title;
        }


    }

    public class DetailInfo
    {
        /// <summary>
        /// 资源URI
        /// </summary>
        public string URI;
        /// <summary>
        /// 传输协议
        /// </summary>
        public string Transport;
        /// <summary>
        /// Mime类型
        /// </summary>
        public string Mimetype;
        /// <summary>
        /// 文件大小
        /// </summary>
        public string Size;
        /// <summary>
        /// 分辨率
        /// </summary>
        public string Resolution;
        /// <summary>
        /// 播放长度
        /// </summary>
        public int Duration;
        /// <summary>
        /// ProtocolInfo第四字段
        /// </summary>
        public string FourthField; 

        internal DetailInfo(RESOURCE_INFO info)
        {
            URI = info.pURI;
            Transport = info.pTransport;
            Size = info.pSize;
            Mimetype = info.pMimetype;
            Duration = info.nDuration;
            FourthField = info.p4thField; 
        }

        /// <summary>
        /// Keeps the array's order: element i becomes list entry i.
        /// </summary>
        internal static List<DetailInfo> CreateList(RESOURCE_INFO[] info)
        {
            List<DetailInfo> container = new List<DetailInfo>();

            // A null array yields an empty list rather than null, so callers can iterate
            // DetailInfoList without checking it.
            if (info == null)
            {
                return container;
            }

            foreach (var item in info)
            {
                container.Add(new DetailInfo(item));
            }
            return container;
        }
    }
}
