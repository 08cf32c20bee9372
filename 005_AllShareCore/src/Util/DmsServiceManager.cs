/*
 * Gets the local media server's service name from the current user's registry, falling back to a
 * built-in name, and reads its UDN from the device description.
 */
using System;
using Microsoft.Win32;

namespace AllShareCore.Util
{
    public class DmsServiceManager : ServiceManager
    {
        /// <summary>
        /// Example: on a machine named OFFICE-01 this is "[PC]OFFICE-01".
        /// </summary>
        public static string DefaultServerName = "[PC]" + System.Environment.MachineName;
        AllShareCore.Util.XMLDataConverter.DmsDeviceDescription deviceDescription;

        private string udn = "";
        public string UDN { get { return udn; } }

        public DmsServiceManager()
            : base()
        {
            try
            {
                // Registry.GetValue returns the default when the value is missing and null when
                // the key is missing; the next line maps null or empty to the same built-in name.
                ServiceName = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Quavilor\\AllShareDMS", "ServiceName", "QuavilorAllShareV2.0");
                if (string.IsNullOrEmpty(ServiceName)) { ServiceName = "QuavilorAllShareV2.0"; }

                deviceDescription = new XMLDataConverter.DmsDeviceDescription();
                // If anything above throws, the exception is only logged and udn stays empty,
                // which is what lets UpdateUDN try again.
                udn = deviceDescription.GetUDN();

                Common.Util.AllShareLogger.OutputDebugString("DMS UDN = " + this.UDN);
            }
            catch (Exception ex) { Common.Util.AllShareLogger.OutputDebugString(ex.ToString()); }
        }

        public void UpdateUDN()
        {
            try
            {
                // Reloads the description only while no UDN is known, so after one success later
                // calls do nothing.
                if (string.IsNullOrEmpty(udn))
                {
                    deviceDescription = new XMLDataConverter.DmsDeviceDescription();
                    udn = deviceDescription.GetUDN();

                    Common.Util.AllShareLogger.OutputDebugString("DMS UDN = " + udn);
                }
            }
            catch (Exception ex) { Common.Util.AllShareLogger.OutputDebugString(ex.ToString()); }
        }
    }
}
