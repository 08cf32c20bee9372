/*
 * Serializable record of a client's IP address, user agent and MAC address.
 */
using System;
using System.Text;

namespace AllShareRemote.RemoteObjects
{
    [Serializable]
    public class ClientAccessInfo
    {
        public string ip { get; set; }
        public string userAgent { get; set; }
        public string mac { get; set; }
        public ClientAccessInfo(string ip, string userAgent, string mac)
        {
            this.ip = ip;
            this.mac = mac;
            try
            {
                // A null userAgent makes GetBytes throw ArgumentNullException. The error is logged
                // and userAgent stays null, while ip and mac are already set.
                this.userAgent = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(userAgent));
            }
            catch (Exception ex)
            {
                Win32.LogException("[ClientAccessInfo]", ex.Message, ex.InnerException);
            }
        }
    }
}
