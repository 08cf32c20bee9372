/*
 * Lists the friendly names of DirectShow devices in the audio renderer and video input categories.
 * Each category is enumerated on its first access. The resulting array is then cached in a static
 * field for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DSFramework = AllShare.Media.DirectShow.MediaPlayers;

namespace AllShare.Media.DirectShow.Controls
{
    public class MultimediaUtil
    {
        private static string[] m_audioRendererNames;
        private static string[] m_videoInputNames;

        public static string[] AudioRendererNames
        {
            get
            {
                // The array is filled once and never refreshed, so devices attached after the
                // first read are not listed.
                if (m_audioRendererNames == null)
                {
                    m_audioRendererNames = GetDeviceNames(DSFramework.FilterCategory.AudioRendererCategory);
                }
                return m_audioRendererNames;
            }
        }

        public static string[] VideoInputNames
        {
            get
            {
                if (m_videoInputNames == null)
                {
                    m_videoInputNames = GetDeviceNames(DSFramework.FilterCategory.VideoInputDevice);
                }
                return m_videoInputNames;
            }
        }

        /// <summary>
        /// Names keep the order returned by GetDevicesOfCat. The result is an empty array when the
        /// category has no devices.
        /// </summary>
        private static string[] GetDeviceNames(Guid deviceCategory)
        {
            var names = new List<string>();
            var devices = DSFramework.DsDevice.GetDevicesOfCat(deviceCategory);
            foreach (var device in devices)
            {
                names.Add(device.Name);
            }
            return names.ToArray();
        }
    }
}
