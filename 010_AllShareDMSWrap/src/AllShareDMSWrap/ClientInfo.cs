namespace AllShareDMSWrap
{
    /// <summary>
    /// One entry of the server's access list, keyed by MAC.
    /// </summary>
    public class ClientInfo
    {
        public string MAC;
        public string IP;
        public string UserAgent;
        public bool IsAllowed;

        public ClientInfo(string mac, string ip, string userAgent, bool isAllowed)
        {
            MAC = mac;
            IP = ip;
            UserAgent = userAgent;
            IsAllowed = isAllowed;
        }
    }

    /// <summary>
    /// A backup or download task that a device started: its address, item count, whether the PC
    /// goes off afterwards, and the task element.
    /// </summary>
    public class UploadGroup
    {
        public string IPAddress;
        public int PortNum;
        public bool Off;
        public int ContentCount;
        public string Element;
    }
}
