/*
 * Media server device type that passes its user agent to the Device base unchanged.
 */
namespace DLNA
{
    public class DMS : Device
    {
        public DMS(string userAgent)
            : base(userAgent)
        {
        }
    }
}
