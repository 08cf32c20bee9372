/*
 * Sets the service name SimpleSlideShowServer on the ServiceManager base when constructed.
 */
using System.ServiceProcess;

namespace AllShareCore.Util
{
    public class PhotoSlideShowServiceManager : ServiceManager
    {
        public PhotoSlideShowServiceManager()
        {
            ServiceName = "SimpleSlideShowServer";
        }
    }
}
