/*
 * Parses the server's version XML and picks between the common entry and the ko-KR regional entry
 * by comparing their versions. It stores the winner as ServerVersion and ServerURL and builds
 * UpdateXMLURL from that URL. The public CheckVersion then compares a local version against the
 * chosen ServerVersion field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AllShare.XML
{
    public class VersionInfoXml
    {
        private XElement Root;

        public string ServerVersion;
        public string ServerURL;
        public string UpdateXMLURL;

        public VERSION_RESULT VersionResult;

        /// <summary>
        /// A malformed document makes XElement.Parse throw out of the constructor.
        /// </summary>
        public VersionInfoXml(string xml)
        {
            Initialize(xml);
        }

        private void Initialize(string xml)
        {
            Root = XElement.Parse(xml);
            IEnumerable<XElement> elements = null;

            string version = "";
            string versionByRegion = "";
            string url = "";
            string urlByRegion = "";

            // If several CommonVersion elements exist, the loop leaves the last one's values. A
            // missing child converts to null.
            elements = from el in Root.Descendants("CommonVersion")
                       select el;

            foreach (XElement el in elements)
            {
                version = (string)el.Element("Version");
                url = (string)el.Element("Url");
            }

            // Only Region elements whose code attribute is "ko-KR" are read. As above, the last
            // match wins.
            elements = from el in Root.Descendants("Region")
                       where (string)el.Attribute("code") == "ko-KR"
                       select el;

            foreach (XElement el in elements)
            {
                versionByRegion = (string)el.Element("Version");
                urlByRegion = (string)el.Element("Url");
            }

            VERSION_RESULT result;
            // Any exception in the comparison, such as a part that Version cannot parse, is
            // treated as FAIL.
            try { result = CheckVersion(version, versionByRegion); } catch { result = VERSION_RESULT.FAIL; }//서버버전 2개끼리비교후 결과

            if (result == VERSION_RESULT.EQUALS) //2개 버전 같음 : common참조
            {
                ServerVersion = version;
                ServerURL = url;
            }
            else if (result == VERSION_RESULT.LESS_THAN) //현지화버전이 최신임. (현지화참조)
            {
                ServerVersion = versionByRegion;
                ServerURL = urlByRegion;
            }
            else if (result == VERSION_RESULT.GREATER_THAN)  //common버전이 최신임(commom참조)
            {
                ServerVersion = version;
                ServerURL = url;
            }
            else //버전체크 실패
            {
                if (!string.IsNullOrEmpty(version))
                {
                    ServerVersion = version;
                    ServerURL = url;
                }
                else if (!string.IsNullOrEmpty(versionByRegion))
                {
                    ServerVersion = versionByRegion;
                    ServerURL = urlByRegion;
                }
            }

            // Concatenating a null ServerURL gives just "/MS_Update_Main.xml".
            UpdateXMLURL = ServerURL + "/MS_Update_Main.xml";
        }

        private VERSION_RESULT CheckVersion(string version1, string version2)
        {
            if (string.IsNullOrEmpty(version1) || string.IsNullOrEmpty(version2))
            {
                return VERSION_RESULT.FAIL;
            }

            Version v1 = null;
            Version v2 = null;
            string build1 = null;
            string build2 = null;

            char[] split = { '.' };
            string[] split1 = version1.Split(split);
            string[] split2 = version2.Split(split);

            if (split1.Length >= 5)
            {
                v1 = new Version(version1.Substring(0, version1.LastIndexOf(".")));
                build1 = version1.Remove(0, version1.LastIndexOf("."));
            }
            else
            {
                v1 = new Version(version1);
            }

            if (split2.Length >= 5)
            {
                v2 = new Version(version2.Substring(0, version2.LastIndexOf(".")));
                build2 = version2.Remove(0, version2.LastIndexOf("."));
            }
            else
            {
                v2 = new Version(version2);
            }

            if (v1 > v2)
            {
                return VERSION_RESULT.GREATER_THAN;
            }
            else if (v1 == v2)
            {
                if (string.IsNullOrEmpty(build1) && string.IsNullOrEmpty(build2))
                {
                    return VERSION_RESULT.EQUALS;
                }
                else if (string.IsNullOrEmpty(build1) && !string.IsNullOrEmpty(build2))
                {
                    return VERSION_RESULT.LESS_THAN;
                }
                else if (!string.IsNullOrEmpty(build1) && string.IsNullOrEmpty(build2))
                {
                    return VERSION_RESULT.GREATER_THAN;
                }
                else
                {
                    int b1, b2;
                    // Both builds drop their leading dot. If both parse as integers they are
                    // compared numerically, so ".10" beats ".9"; otherwise they fall back to
                    // string comparison.
                    int compare = int.TryParse(build1.Substring(1), out b1) && int.TryParse(build2.Substring(1), out b2) ? b1.CompareTo(b2) : build1.CompareTo(build2);
                    if (compare == 0)
                    {
                        return VERSION_RESULT.EQUALS;
                    }
                    else if (compare > 0)
                    {
                        return VERSION_RESULT.GREATER_THAN;
                    }
                    else if (compare < 0)
                    {
                        return VERSION_RESULT.LESS_THAN;
                    }
                    else
                    {
                        return VERSION_RESULT.FAIL;
                    }
                }
            }
            else if (v1 < v2)
            {
                return VERSION_RESULT.LESS_THAN;
            }
            else
            {
                return VERSION_RESULT.FAIL;
            }
        }

        public VERSION_RESULT CheckVersion(string LocalVersion)
        {
            try
            {
                if (string.IsNullOrEmpty(LocalVersion) || string.IsNullOrEmpty(ServerVersion))
                {
                    return VERSION_RESULT.FAIL;
                }

                LocalVersion = LocalVersion.Replace('_', '.');
                ServerVersion = ServerVersion.Replace('_', '.');
                char[] split = { '.' };
                string[] LocalVersionSplit = LocalVersion.Split(split);
                string[] ServerVersionSplit = ServerVersion.Split(split);
                if (LocalVersionSplit.Length != 5 || ServerVersionSplit.Length != 5)
                {
                    return VERSION_RESULT.FAIL;
                }

                int i, local, serv;
                for (i = 0; i < 5; i++)
                {
                    local = 0;
                    serv = 0;
                    int.TryParse(LocalVersionSplit[i], out local);
                    int.TryParse(ServerVersionSplit[i], out serv);
                    if (local > serv)
                    {
                        return VERSION_RESULT.GREATER_THAN;
                    }
                    else if (local < serv)
                    {
                        return VERSION_RESULT.LESS_THAN;
                    }
                }

                return VERSION_RESULT.EQUALS;
            }
            catch
            {
                return VERSION_RESULT.FAIL;
            }
        }
    }
}
