/*
 * Reads two XML files under the DMS install folder: the server's device description, from which
 * the UDN is taken, and an extension list, from which the supported file extensions of one media
 * type are collected. Both readers log failures and fall back to an empty result instead of
 * throwing.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Common.Util;
namespace AllShareCore.Util.XMLDataConverter
{
    public class DmsDeviceDescription
    {
        private XElement Root = null;
        private string XmlPath = "";

        /// <summary>
        /// If the file is missing or fails to load, Root stays null and GetUDN returns an empty
        /// string.
        /// </summary>
        public DmsDeviceDescription()
        {
            XmlPath = RegistryManager.DMSInstallPath + @"\xml\DMS\DeviceDescription.xml";
            try
            {
                if (File.Exists(XmlPath))
                {
                    Root = XElement.Load(XmlPath);
                    Root.Descendants();
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("Exception at DmsDeviceDescription:" + e.ToString());
            }
        }

        public string GetUDN()
        {
            string UDN = "";
            if (Root != null)
            {
                    // The UDN is looked up with no namespace, then in the UPnP device namespace,
                    // then in a third namespace. Each match overwrites the previous value, so the
                    // last match of the last search that finds one wins.
                    IEnumerable<XElement> Elements_1 = Root.Descendants( XName.Get("UDN" ));
                    foreach ( XElement element in Elements_1 )
                    {
                        UDN = element.Value;
                    }

                    IEnumerable<XElement> Elements_2 = Root.Descendants(XName.Get( "UDN", "urn:schemas-upnp-org:device-1-0"));
                    foreach (XElement element in Elements_2)
                    {
                        UDN = element.Value;
                    }

                    IEnumerable<XElement> Elements_3 = Root.Descendants(XName.Get( "UDN", "http://www.sec.co.kr/dlna" ));
                    foreach (XElement element in Elements_3)
                    {
                        UDN = element.Value;
                    }
            }
            if (String.IsNullOrEmpty(UDN))
                AllShareLogger.OutputDebugString("UDN in DeviceDescription.xml is NULL");
            return UDN;
        }
    }

    public class SupportedFormatParser
    {
        public static ArrayList GetSupportedFormatList( AllShare.Media.MediaType mediaType )
        {
            try
            {
                string targetPath = RegistryManager.DMSInstallPath + @"\ExtList.xml";

                ArrayList retList = new ArrayList();

                string mediaTypeStr = mediaType.ToString();

                if ( !File.Exists( targetPath ) )
                {
                    return retList;
                }

                // Upper-casing the whole document text before parsing makes every element name and
                // EXT value upper case. mediaType.ToString() is therefore compared against
                // upper-case names, and the returned extensions are upper case.
                XElement root = XElement.Parse( XElement.Load( targetPath ).ToString().ToUpper() );

                if (root == null)
                {
                    return retList;
                }

                XElement typeElement = root.Element(XName.Get(mediaTypeStr));
                // A missing type element leaves typeElement null, so this throws and the catch
                // returns an empty list.
                var list = from item in typeElement.Descendants(XName.Get("EXT")) select new { SupportedFormat = TryGetValue( item ) };
                foreach ( var format in list )
                {
                    retList. Add( format. SupportedFormat );
                }

                list = null;

                targetPath = null;
                GC.Collect();

                return retList;
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("SupportedFormat List Parsing Error  : " + e.ToString());
                return new ArrayList();
            }
        }

        private static string TryGetValue(XElement element)
        {
            return element == null ? string.Empty : element.Value;
        }
    }
}
