/*
 * Turns a user-agent string into a short device name, and returns an empty string for null or
 * empty input. Two protocol tokens are stripped, then a string holding the Windows 6.1 token is
 * replaced by a fixed player name. After trimming, strings carrying the SEC_HHP_ marker are cut to
 * the text after the marker, up to the first slash.
 */
using System;
using System.Linq;

namespace Common.Util
{
    public class DeviceNameExtractor
    {
        public static string GetDeviceNameFromUserAgent(string userAgent)
        {
            if (string.IsNullOrEmpty(userAgent))
            {
                return "";
            }

            if (userAgent.Contains("DLNADOC/1.50"))
            {
                userAgent = userAgent.Replace("DLNADOC/1.50", "");
            }

            if (userAgent.Contains("MS-DeviceCaps/1024"))
            {
                userAgent = userAgent.Replace("MS-DeviceCaps/1024", "");
            }

            if (userAgent.Contains("Microsoft-Windows/6.1"))
            {
                // The whole string is replaced here, so the SEC_HHP_ branch below never applies to
                // it.
                userAgent = "Windows-Media-Player";
            }

            userAgent = userAgent.Trim();

            if (userAgent.Contains("SEC_HHP_") == true)
            {
                int i;

                // Example: "x SEC_HHP_Phone/1.0" becomes "SEC_HHP_Phone/1.0", then "Phone/1.0",
                // then "Phone".
                if (userAgent.StartsWith("SEC_HHP_") == false)
                {
                    i = userAgent.IndexOf("SEC_HHP_");
                    userAgent = userAgent.Substring(i, userAgent.Length - i);
                }

                userAgent = userAgent.Replace("SEC_HHP_", "");

                int j = userAgent.IndexOf("/");
                if (j != -1)
                {
                    userAgent = userAgent.Substring(0, j);
                }

                return userAgent;
            }

            // Strings without the marker come back with only the token removal and trimming
            // applied.
            return userAgent;
        }
    }
}
