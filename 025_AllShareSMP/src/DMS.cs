using System.Net.NetworkInformation;
using AllShare.SMP.Native;
using Common.Util;
using AllShare.SMP.Net;

namespace AllShare.SMP
{
    /// <summary>
    /// DLNA 디바이스 클래스 입니다. 디바이스 객체를 가지고 옵니다.
    /// ServiceProvider.GetDMSList()와 같은 API로 가져올 수 있습니다.
    /// </summary>
    public class DMS : IDMS
    {
        // DMS의 이름을 뜻합니다. DMS인스턴스가 핸들을 유지하고 있는 동안에는 값이 들어옵니다.
        public string FriendlyName { get; private set; }
        // DMS의 UDN을 뜻합니다. DMS인스턴스가 핸들을 유지하고 있는 동안에는 값이 들어옵니다.
        public string DeviceUDN { get; private set; }
        // DMS의 ip주소를 뜻합니다.
        public string IPAddress { get; private set; }
        // DMS의 상세 정보 입니다.
        public DeviceDescription Desciprtion { get; private set; }

        /// <summary>
        /// DMS 인스턴스를 생성합니다.
        /// </summary>
        public DMS()
        {
            // Empty strings instead of null, so ToString and comparisons on these fields do not
            // throw.
            FriendlyName = string.Empty;
            DeviceUDN = string.Empty;
            IPAddress = string.Empty;
        }

        /// <summary>
        /// DMS 인스턴스를 생성합니다.
        /// </summary>
        /// <param name="deviceUDN">creating DMS의 UDN</param>
        /// <param name="friendlyName">creating DMS의 FriendlyName</param>
        /// <param name="ip">creating DMS의 ip주소</param>
        public DMS(string deviceUDN, string friendlyName, string ip)
        {
            // The values are stored as given. Desciprtion is left null by this constructor.
            this.DeviceUDN = deviceUDN;
            this.FriendlyName = friendlyName;
            this.IPAddress = ip;
        }

        /// <summary>
        /// DMS 인스턴스를 생성합니다.
        /// </summary>
        /// <param name="deviceUDN">creating DMS의 UDN</param>
        /// <param name="friendlyName">creating DMS의 FriendlyName</param>
        /// <param name="ip">creating DMS의 ip주소</param>
        /// <param name="descript">creating DMS의 상세정보</param>
        public DMS(string deviceUDN, string friendlyName, string ip, DeviceDescription descript)
        {
            this.DeviceUDN = deviceUDN;
            this.FriendlyName = friendlyName;
            this.IPAddress = ip;
            this.Desciprtion = descript;
        }

        public override string ToString()
        {
            // ToString returns the friendly name, so lists and combo boxes show the device name.
            return FriendlyName;
        }
    }
}
