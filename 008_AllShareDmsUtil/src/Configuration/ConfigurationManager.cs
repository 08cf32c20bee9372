/*
 * Keeps the DMS's user settings in one in-memory XML tree. The tree is loaded from the install
 * folder when the object is built, or rebuilt with defaults when the file is missing or can't be
 * read. Setters edit the tree and then call SaveConfigurations to rewrite the whole file. Most of
 * them also push the same change to the agent or content-directory manager reached through
 * AllShareDmsManager.Instance, so the file and the running server stay in step. Client devices are
 * Device elements keyed by their MAC attribute under DeviceList, and shared folders are
 * SharingFolder elements under SharingFolders. Upload folders for audio, images and video are kept
 * in the registry instead, with a fixed download folder as fallback.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using AllShareDmsUtil.Manager;
using AllShareRemote;
using System.Text;
using Microsoft.Win32;
using AllShareDMSWrap;
using AllShareRemote.Util;

using Common.Util;

namespace AllShareDmsUtil.Configuration
{
    public class ConfigurationManager
    {
        [DllImport("shell32.dll")]
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, bool fCreate);

        /// <summary>
        /// Registry key read and written by MyAudios, MyImages and MyVideos; the hive prefix in the
        /// string is what Registry.GetValue and Registry.SetValue use to pick the root key.
        /// </summary>
        public static string DmsRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\AllShare\DMS";

        /// <summary>
        /// AllShareDmsConfiguration.xml : 사용자 설정 값
        /// </summary>
        private string configFile = "AllShareDmsConfiguration.xml";
        /// <summary>
        /// File name read by LoadExtList, resolved against AllShareDmsManager.InstallPath like the
        /// main configuration file.
        /// </summary>
        private string ExtXmlFile = "ExtList.xml";

        /// <summary>
        /// Filled in by Initialize; SaveConfigurations writes to this path, so it is empty until
        /// Initialize has run.
        /// </summary>
        private string configPath = String.Empty;
        /// <summary>
        /// Fallback for the upload-folder properties and the value of MyDocuments; Initialize
        /// creates the folder if it does not exist.
        /// </summary>
        private static string DownloadFolder = @"C:\Download";

        public static string ServiceName = "QuavilorAllShareV2.0";
        public static string DisplayName = "Quavilor AllShare PC";
        /// <summary>
        /// Server name written into a freshly created configuration, e.g. a machine named DESK01
        /// gives "[PC]DESK01".
        /// </summary>
        private string DefaultServerName = "[PC]" + System.Environment.MachineName;

        /// <summary>
        /// Root "Configurations" element that every getter and setter works on; changes reach the
        /// disk only through SaveConfigurations.
        /// </summary>
        private XElement configurations;

        //for XML lock
        private static object WriteLockObject = new object();

        /// <summary>
        /// Internal, so only code in this assembly can build it; the tree is loaded or created
        /// before the constructor returns, which every other member relies on.
        /// </summary>
        internal ConfigurationManager()
        {
            Initialize();


        }

        /// <summary>
        /// XML ROOT Load
        /// </summary>
        private void Initialize()
        {
            AllShareRemote.Util.Logger.Instance.AddLogMessage("ConfigurationManager.Initialize(ENTER)");
            
            //Special/Download 폴더를 만들어 줌
            if (!System.IO.Directory.Exists(DownloadFolder))
            {
                // Created before the configuration is loaded, so the fallback folder returned by
                // the properties already exists.
                System.IO.Directory.CreateDirectory(DownloadFolder);
            }

            // Depends on AllShareDmsManager.InstallPath being set before this object is built.
            configPath = AllShareDmsManager.InstallPath + @"\"+ configFile;

            if (!File.Exists(configPath))
            {
                // No file yet: build the default tree and write it out at once, so the next start
                // finds a file.
                CreateConfigurationXML();
            }
            else
            {
                try
                {
                    // If loading fails, the exception is logged and a default tree is created
                    // in its place.
                    configurations = XElement.Load(configPath);
                }
                catch
                {
                    AllShareRemote.Win32.LogException("[DMS][Configuration] AllShareDmsConfiguration.xml 을 읽어오는데 실패하였습니다.");
                    CreateConfigurationXML();
                
                }



            }
            AllShareRemote.Util.Logger.Instance.AddLogMessage("ConfigurationManager.Initialize(EXIT)");

        }

        /// <summary>
        /// Always returns the fixed download folder; unlike the other folders it has no registry
        /// value and no setter.
        /// </summary>
        public static string MyDocuments
        {
            get
            {
                return DownloadFolder;   

            }
        }

        /// <summary>
        /// Registry.GetValue returns DownloadFolder when the value name is absent but null when the
        /// key itself is absent, and the "as string" cast also gives null for a non-string value.
        /// Exceptions such as denied access fall back to DownloadFolder. The setter creates the key
        /// if needed and swallows every failure, so callers get no sign that a write failed.
        /// </summary>
        public static string MyAudios
        {
            get
            {

                try
                {
                    return Microsoft.Win32.Registry.GetValue(DmsRoot, "UploadAudio", DownloadFolder) as string;
                }
                catch
                {
                    return DownloadFolder;
                }
            }
            set
            {
                try
                {
                    Microsoft.Win32.Registry.SetValue(DmsRoot, "UploadAudio", value, RegistryValueKind.String);
                }
                catch { }
            }
        }

        /// <summary>
        /// Same read and write pattern as MyAudios, using the "UploadImage" value.
        /// </summary>
        public static string MyImages
        {
            get
            {
                try
                {
                    return Microsoft.Win32.Registry.GetValue(DmsRoot, "UploadImage", DownloadFolder) as string;
                }
                catch
                {
                    return DownloadFolder;
                }
            }
            set
            {
                try
                {
                    Microsoft.Win32.Registry.SetValue(DmsRoot, "UploadImage", value, RegistryValueKind.String);
                }
                catch { }
            }
        }

        /// <summary>
        /// Same read and write pattern as MyAudios, using the "UploadVideo" value.
        /// </summary>
        public static string MyVideos
        {
            get
            {
                try
                {
                    return Microsoft.Win32.Registry.GetValue(DmsRoot, "UploadVideo", DownloadFolder) as string;
                }
                catch
                {
                    return DownloadFolder;
                }
            }
            set
            {
                try
                {
                    Microsoft.Win32.Registry.SetValue(DmsRoot, "UploadVideo", value, RegistryValueKind.String);
                }
                catch { }
            }
        }

        /// <summary>
        /// XML Creator
        /// </summary>
        public void CreateConfigurationXML()
        {
            // Replaces the whole in-memory tree. Called later, it wipes every stored device,
            // shared folder and the server name as well as rewriting the file. The default tree
            // has Server/Name set to DefaultServerName, and Common with DefaultAccess "false", so
            // newly seen devices start out denied. It also holds an empty DeviceList and an empty
            // SharingFolders.
            AllShareRemote.Util.Logger.Instance.AddLogMessage("ConfigurationManager.CreateConfigurationXML(ENTER)");
            //File Not Found
            configurations = new XElement("Configurations",
                                    new XElement("Server",
                                        new XElement("Name", DefaultServerName)),
                                    new XElement("Common",
                                        new XAttribute("DefaultAccess", "false")),
                                     new XElement("DeviceList"),
                                     new XElement("SharingFolders")
                                 );
            SaveConfigurations();
            AllShareRemote.Util.Logger.Instance.AddLogMessage("ConfigurationManager.CreateConfigurationXML(EXIT)");

        }

        /// <summary>
        /// XML save
        /// </summary>
        public void SaveConfigurations()
        {


            // The lock object is static, so saves from every instance are serialized, not just
            // saves from this one.
            lock (WriteLockObject)
            {
                try
                {
                    // The old file is removed first and the current tree is then written to the
                    // same path.
                    if (File.Exists(configPath))
                    {
                        File.Delete(configPath);
                    }


                    // With no tree in memory nothing is written.
                    if (configurations != null)
                    {
                        configurations.Save(configPath);
                    }
                }
                catch
                {
                    // Any I/O or serialization error is logged and swallowed; callers are not told
                    // the save failed.
                    AllShareRemote.Win32.LogException("[DMS][Configuration] AllShareDmsConfiguration.xml 에 Write 하는데 실패하였습니다.");
                }
            }
        }

        /// <summary>
        /// Db에 sharing folder 리스트 얻어옴
        /// </summary>
        /// <returns></returns>
        public ArrayList GetSharingFolderList()
        {
            // Collects the Path attribute of every SharingFolder anywhere in the tree; an element
            // with no Path adds null, because the string cast of a missing attribute yields null.
            ArrayList SharingFolderList = new ArrayList();

            var results = from item in configurations.Descendants("SharingFolder")
                          select (string)item.Attribute("Path");
            foreach (var item in results)
            {
                SharingFolderList.Add(item);

                Console.WriteLine("Sharing Folder=" + item);

            }
            return SharingFolderList;
        }

        /// <summary>
        /// Temp Test
        /// </summary>
        /// <returns></returns>
        public ArrayList GetSharingFolderListTest()
        {
            // Returns the content-directory manager's own list rather than what the XML holds.
            ArrayList list = AllShareDmsManager.Instance.CDManager.GetContentDirectories();
            return list;
        }

        /// <summary>
        /// 폴더 추가.
        /// Config.xml에 저장하고, SharingFolder folder DB에 put하는 작업.
        /// </summary>
        /// <param name="path"></param>
        public void AddFolder(string path)
        {
            // The new element is built before the duplicate check but is only attached when the
            // path is new.
            XElement newFolderEl = new XElement("SharingFolder");
            newFolderEl.SetAttributeValue("Path", path);

            //중복 폴더 체크
            var results = from el in configurations.Elements("SharingFolders").Elements("SharingFolder")
                          where (string)el.Attribute(XName.Get("Path")) == path
                          select el;

            // The duplicate test is an exact string match, so "C:\Music" and "c:\music\" count as
            // different folders; on a match the method returns without saving or telling the
            // manager.
            if (results != null && results.Count() > 0)
            {
                return;
            }


            var sharingFolders = from el in configurations.Elements("SharingFolders")
                        select el;

            // Appends to every SharingFolders child of the root; the default tree has exactly one.
            foreach (XElement el in sharingFolders)
            {
                el.Add(newFolderEl);
            }
            // The XML is saved before the content-directory manager is told about the folder.
            SaveConfigurations();

            AllShareDmsManager.Instance.CDManager.AddContentDirectory(path);
        }
        /// <summary>
        /// 폴더 삭제
        /// Config.xml에서 삭제하고, SharingFolder folder DB에서 지우는 작업.
        /// </summary>
        /// <param name="path"></param>
        public void RemoveFolder(string path)
        {
            // Descendants matches SharingFolder elements at any depth, and Remove on the query
            // detaches every match, not just the first.
            var results = from el in configurations.Descendants("SharingFolder")
                          where (string)el.Attribute("Path") == path
                          select el;
            // The save and the manager call below run even when no element matched the path.
            results.Remove();
            SaveConfigurations();

            AllShareDmsManager.Instance.CDManager.RemoveContentDirectory(path);
        }

        /// <summary>
        /// 폴더 스캔 중지
        /// </summary>
        public bool StopScan()
        {
            return AllShareDmsManager.Instance.CDManager.StopScan();
        }

        public bool IsOnScanning()
        {
            return AllShareDmsManager.Instance.CDManager.IsOnScanning();
        }

        public bool StartScan()
        {
            // The return value is true whatever the scan call does.
            AllShareDmsManager.Instance.CDManager.ScanEntireSharingFolder();
            return true;
        }

        /// <summary>
        /// DMS 서버 이름 반환.
        /// </summary>
        /// <returns>서버 이름</returns>
        public string GetServerName()
        {
            // Returns "" when there is no Server/Name; if several Server elements carry a Name,
            // the last one wins.
            string strServerName = "";
            var results = from el in configurations.Descendants("Server")
                          select el;
            foreach (var item in results)
            {

                var elements = item.Element("Name");
                if (null != elements)
                {
                    strServerName = elements.Value;
                }
            }
            return strServerName;
        }

        /// <summary>
        /// DMS 서버 이름 설정
        /// </summary>
        /// <param name="name">서버 이름</param>
        public void SetServerName(string name)
        {
            var results = from el in configurations.Descendants("Server")
                          select el;
            // SetElementValue adds a Name child when it is missing; a null name removes the Name
            // element instead.
            foreach (XElement item in results)
            {
                item.SetElementValue("Name", name);
            }
            SaveConfigurations();

            // The agent learns the new name only after the XML has been saved.
            AllShareDmsManager.Instance.DMSAgent.SetDmsName(name);

        }

        /// <summary>
        /// Device ID 반환
        /// </summary>
        /// <returns></returns>
        public string GetDeviceID()
        {
            return AllShareDmsManager.Instance.GetDeviceID();
        }

        #region Access

        /// <summary>
        /// AccessList 정보를 가지고 옴
        /// </summary>
        public Dictionary<string, ClientInfo> AccessList
        {
            get
            {
                // Rebuilt from the XML on every read, so each access returns a new dictionary and
                // edits to it are not stored.
                return LoadAccessList();
            }
        }

        /// <summary>
        /// 클라이언트 접속시 ip, useragent(name), mac 을 넘겨서 Configuration 새로 갱신함
        /// </summary>
        /// <param name="ip">ip</param>
        /// <param name="userAgent">useragent</param>
        /// <param name="mac">mac</param>
        public void EnlistAccessedClientInDMS(string ip, string userAgent, string mac)
        {
            // Called when a client connects. A MAC that is already stored gets its IP and user
            // agent refreshed. A new MAC is recorded with the current default access right, and
            // the agent is told to allow or deny it. Either way the file is saved at the end.
            AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager EnlistAccessedClientInDMS" + " UA: " + userAgent + ", ip: " + ip + ", mac: " + mac);

            //ip 나 UA가 변경되었을 경우 변경
            XElement dl = GetDevice(mac);

            // A null user agent becomes "" so it can be stored as an attribute and compared as
            // text.
            if (string.IsNullOrEmpty(userAgent))
            {
                userAgent = "";
            }

            if (dl != null)
            {
                AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager EnlistAccessedClientInDMS Registered");

                // A stored Device must carry IP, UserAgent and Accessible attributes, since their
                // Value is read directly; the new-device branch below always writes all of them.
                bool isIPChanged = dl.Attribute("IP").Value != ip;
                // Counts as changed only when the text differs and either the stored agent lacks
                // "SEC_HHP_" or the new one has it. For example, stored "SEC_HHP_Phone/1.0" with
                // incoming "DLNADOC/1.50" differs, but the stored value has the marker and the new
                // one does not, so it is kept.
                bool isUserAgentChanged = (dl.Attribute("UserAgent").Value != userAgent) && ((dl.Attribute("UserAgent").Value.Contains("SEC_HHP_") == false) || (userAgent.Contains("SEC_HHP_") == true));

                AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager EnlistAccessedClientInDMS IsIPChanged: " + isIPChanged);
                AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager EnlistAccessedClientInDMS IsUserAgentChanged: " + isUserAgentChanged);
                AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager EnlistAccessedClientInDMS Accessible: " + dl.Attribute("Accessible").Value);

                if (isIPChanged)
                {
                    // The agent is updated before the XML attribute, keyed by MAC.
                    AllShareDmsManager.Instance.DMSAgent.UpdateIPAddress(mac, ip);
                    dl.SetAttributeValue("IP", ip);
                }

                if (isUserAgentChanged)
                {
                    AllShareDmsManager.Instance.DMSAgent.UpdateUserAgent(mac, userAgent);
                    dl.SetAttributeValue("UserAgent", userAgent);
                }
            }
            else
            {
                AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager EnlistAccessedClientInDMS Unregistered");

                // Unknown devices take the DefaultAccess value from Common, which is false in a
                // new configuration.
                bool deviceAccessRight = GetDefaultAccessRight();

                XElement device = new XElement("Device");
                device.SetAttributeValue("IP", ip);
                device.SetAttributeValue("UserAgent", userAgent);
                device.SetAttributeValue("MAC", mac);
                device.SetAttributeValue("Accessible", deviceAccessRight.ToString());

                // First() requires a DeviceList element to exist; the default tree always has one.
                configurations.Elements("DeviceList").First().Add(device);

                if (deviceAccessRight == true)
                {
                    AllShareDmsManager.Instance.DMSAgent.AllowAccess(mac, ip, userAgent);
                }
                else
                {
                    AllShareDmsManager.Instance.DMSAgent.DenyAccess(mac, ip, userAgent);
                }
            }
            // Saves in both branches, even when nothing changed.
            SaveConfigurations();
        }


        /// <summary>
        /// ip 와 userAgent mac 에 해당하는 디바이스의 접근권한 설정.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="userAgent"></param>
        /// <param name="mac"></param>
        /// <returns></returns>
        public bool AllowAccess(string ip, string userAgent, string mac)
        {
            AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager AllowAccess" + " UA: " + userAgent + ", ip: " + ip + ", mac: " + mac);

            // The agent is told before the XML is searched, so an unknown MAC is still allowed by
            // the agent. It returns false only because the MAC has no Device element. The ip and
            // userAgent values go to the agent only; the stored IP and UserAgent are not updated
            // here.
            AllShareDmsManager.Instance.DMSAgent.AllowAccess(mac, ip, userAgent);
            XElement device = GetDevice(mac);
            if (device != null)
            {
                // Stored as "True", the bool.ToString form, which bool.Parse and bool.TryParse
                // read back without regard to case.
                device.SetAttributeValue("Accessible", true.ToString());
            }
            SaveConfigurations();
            return device == null ? false : true;
        }

        /// <summary>
        /// ip 와 userAgent mac 에 해당하는 디바이스의 접근권한 설정.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="userAgent"></param>
        /// <param name="mac"></param>
        public bool DenyAccess(string ip, string userAgent, string mac)
        {
            AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager DenyAccess" + " UA: " + userAgent + ", ip: " + ip + ", mac: " + mac);

            // Mirror of AllowAccess: the agent is told first, the stored Accessible becomes
            // "False", and the result is false only for a MAC with no Device element.
            AllShareDmsManager.Instance.DMSAgent.DenyAccess(mac, ip, userAgent);
            XElement device = GetDevice(mac);
            if (device != null)
            {
                device.SetAttributeValue("Accessible", false.ToString());
            }
            SaveConfigurations();
            return device == null ? false : true;
        }

        public bool AllowAccessAll()
        {
            AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager AllowAccessAll");

            // Only the stored devices' Accessible flags change; the DefaultAccess value that
            // governs devices seen later is left as it is.
            AllShareDmsManager.Instance.DMSAgent.AllowAccessAll();
            foreach (XElement device in GetAllDeviceList())
            {
                device.SetAttributeValue("Accessible", true.ToString());
            }
            SaveConfigurations();
            return true;
        }

        public bool DenyAccessAll()
        {
            AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager DenyAccessAll");

            // Like AllowAccessAll, but every stored device becomes "False"; DefaultAccess is not
            // touched.
            AllShareDmsManager.Instance.DMSAgent.DenyAccessAll();
            foreach (XElement device in GetAllDeviceList())
            {
                device.SetAttributeValue("Accessible", false.ToString());
            }
            SaveConfigurations();
            return true;
        }

        public bool ClearAccessList()
        {
            AllShareLogger.OutputDebugString("AllShareDmsUtil.Configuration.ConfigurationiManager ClearAccessList");

            // The agent's list is cleared first, then every Device element is removed from the
            // XML; DefaultAccess, the server name and the shared folders remain.
            AllShareDmsManager.Instance.DMSAgent.ClearAccessList();

            //XML 에서 config 삭제
            GetAllDeviceList().Remove();
            SaveConfigurations();
            return true;
        }

        public IEnumerable<XElement> GetAllDeviceList()
        {
            // A deferred query, so each enumeration sees the tree as it is at that moment.
            var devices = from device in configurations.Descendants("DeviceList").Descendants("Device")
                          select device;
            return devices;
        }

        public XElement GetDevice(string mac)
        {
            // Matches the MAC as an exact, case-sensitive string, and every Device must have a MAC
            // attribute because its Value is read directly. If two Device elements share a MAC,
            // the first in document order is returned.
            var device = from d in configurations.Descendants("DeviceList").Descendants("Device")
                         where d.Attribute("MAC").Value == mac
                         select d;
            if (device.Any())
            {
                return device.First();
            }
            else
            {
                return null;
            }
        }
        public void SendDeny(string macAddress)
        {
            AllShareDmsManager.Instance.CDManager.SendDeny(macAddress);
        }

        public void SendAlive()
        {
            AllShareDmsManager.Instance.CDManager.SendAlive();
        }

        public void SendByeBye()
        {
            AllShareDmsManager.Instance.CDManager.SendByeBye();
        }

        public bool RemoveDeviceFromAccessList(List<string> macList)
        {
            // The agent receives the whole list first; each MAC is then removed from the XML and
            // the file is saved once at the end. The result is always true.
            AllShareDmsManager.Instance.DMSAgent.RemoveAccessDevice(macList);

            foreach (string mac in macList)
            {
                // GetDevice returns null for an unknown MAC, which is skipped.
                XElement device = GetDevice(mac);
                if (device != null)
                {
                    device.Remove();
                }
            }
            
            SaveConfigurations();

            return true;
        }

        internal Dictionary<string, ClientInfo> LoadAccessList()
        {
            Dictionary<string, ClientInfo> clients = new Dictionary<string, ClientInfo>();

            // Every Device must carry IP, UserAgent, MAC and Accessible, and Accessible must parse
            // as a bool ("True"/"false"), or building the list throws.
            var deviceList = from device in configurations.Descendants("DeviceList").Descendants("Device")
                             select new { IP = device.Attribute("IP").Value, UserAgent = device.Attribute("UserAgent").Value, MAC = device.Attribute("MAC").Value, Accessible = device.Attribute("Accessible").Value };

            foreach (var device in deviceList)
            {
                // Keyed by MAC, so Dictionary.Add throws on a repeated MAC.
                // EnlistAccessedClientInDMS checks for an existing MAC before adding one.
                clients.Add(device.MAC, new ClientInfo(device.MAC, device.IP, device.UserAgent, bool.Parse(device.Accessible)));
            }

            return clients;
        }

        internal ArrayList GetAccessDeviceInfo()
        {
            ArrayList deviceInfoList = new ArrayList();

            var deviceList = from device in configurations.Descendants("DeviceList").Descendants("Device")
                             select new { IP = device.Attribute("IP").Value, UserAgent = device.Attribute("UserAgent").Value, MAC = device.Attribute("MAC").Value, Accessible = device.Attribute("Accessible").Value };

            foreach (var device in deviceList)
            {
                // Same attributes as LoadAccessList, but packed as DeviceInformation with the user
                // agent first and an empty string in the fourth position.
                deviceInfoList.Add(new DeviceInformation(device.UserAgent, device.IP, device.MAC, string.Empty, bool.Parse(device.Accessible)));
            }

            return deviceInfoList;
        }
        public void SetDefaultAccessRight(bool right)
        {
            // Only devices seen after this call take the new default; stored devices keep their
            // own Accessible values.
            AllShareDmsManager.Instance.DMSAgent.SetDefaultAccessRight(right);
            var results = from el in configurations.Descendants("Common")
                          select el;
            foreach (var item in results)
            {
                // Passing the bool stores its string form, "True" or "False", which
                // GetDefaultAccessRight parses back.
                item.SetAttributeValue(XName.Get("DefaultAccess"), right);
            }
            SaveConfigurations();
        }

        /// <summary>
        /// default 접근 권한을 가져옴
        /// </summary>
        /// <returns></returns>
        public bool GetDefaultAccessRight()
        {

            // Each Common element must have a DefaultAccess attribute, since its Value is read
            // directly.
            var results = from el in configurations.Descendants("Common")
                          select el.Attribute(XName.Get("DefaultAccess")).Value;
            bool isAllowed = false;

            // The last Common wins. TryParse sets isAllowed to false on text it can't parse, so
            // "yes" reads as denied, and with no Common at all the result is false.
            foreach (string item in results)
            {
                bool.TryParse(item, out isAllowed);
            }
            return isAllowed;


        }

        /// <summary>
        /// DMS 아이콘 설정
        /// </summary>
        /// <param name="smallJpgPath">소형 JPG 파일 경로</param>
        /// <param name="largeJpgPath">대형 JPG 파일 경로</param>
        /// <param name="smallPngPath">소형 PNG 파일 경로</param>
        /// <param name="largePngPath">대형 PNG 파일 경로</param>
        public void SetIcons(string smallJpgPath, string largeJpgPath, string smallPngPath, string largePngPath)
        {
            AllShareDmsManager.Instance.DMSAgent.SetDmsIcons(smallJpgPath, largeJpgPath, smallPngPath, largePngPath);
        }

        /// <summary>
        /// 오디오 폴더 변경
        /// </summary>
        /// <param name="folder">폴더 경로</param>
        public void SetAudioFolder(string folder)
        {
            Win32.OutputDebugString(folder + " 폴더 변경###################");
            // The agent gets the folder first, then the registry value; a failed registry write is
            // swallowed, so only the agent then holds the new folder.
            AllShareDmsManager.Instance.DMSAgent.AudioFolder = folder;
            MyAudios = folder;
        }

        /// <summary>
        /// 비디오 폴더 변경
        /// </summary>
        /// <param name="folder">폴더 경로</param>
        public void SetVideoFolder(string folder)
        {
            // Same order as SetAudioFolder: agent first, then the "UploadVideo" registry value.
            AllShareDmsManager.Instance.DMSAgent.VideoFolder = folder;
            MyVideos = folder;
        }

        /// <summary>
        /// 이미지 폴더 변경
        /// </summary>
        /// <param name="folder">폴더 경로</param>
        public void SetImageFolder(string folder)
        {
            // Same order as SetAudioFolder: agent first, then the "UploadImage" registry value.
            AllShareDmsManager.Instance.DMSAgent.ImageFolder = folder;
            MyImages = folder;
        }

        /// <summary>
        /// 오디오 폴더 가져오기
        /// </summary>
        /// <returns>폴더 경로</returns>
        public string GetAudioFolder()
        {
            // The folder is read from the agent, not from the registry, and is "" when no agent
            // exists yet.
            if (AllShareDmsManager.Instance.DMSAgent == null)
            {
                return String.Empty;
            }
            return AllShareDmsManager.Instance.DMSAgent.AudioFolder;
        }

        /// <summary>
        /// 비디오 폴더 가져오기
        /// </summary>
        /// <returns>폴더 경로</returns>
        public string GetVideoFolder()
        {
            if (AllShareDmsManager.Instance.DMSAgent == null)
            {
                return String.Empty;
            }
            return AllShareDmsManager.Instance.DMSAgent.VideoFolder;
        }

        /// <summary>
        /// 이미지 폴더 가져오기
        /// </summary>
        /// <returns>폴더 경로</returns>
        public string GetImageFolder()
        {
            if (AllShareDmsManager.Instance.DMSAgent == null)
            {
                return String.Empty;
            }
            return AllShareDmsManager.Instance.DMSAgent.ImageFolder;
        }
       
        internal List<String> LoadExtList()
        {
            List<string> extList = new List<string>();

            // This local hides the field of the same name; the path points at the extensions file,
            // not at the settings file.
            String configPath = AllShareDmsManager.InstallPath + @"\"+ ExtXmlFile;
            try
            {
                XElement extXml = XElement.Load(configPath);
                
                // Each Ext element anywhere under the root adds its text content as one entry.
                foreach (XElement ext in extXml.Descendants("Ext"))
                {
                    extList.Add(ext.Value);
                }
            }
            catch (Exception) 
            {
            }

            // Any failure is swallowed, so a missing or malformed file gives an empty list.
            return extList;
        }

        #endregion
    }
}
