/*
 * Saves the managed DMS list as one XML file per server in a configured folder and rebuilds the
 * list from those files. Saving deletes every .xml in the folder, then writes each element of
 * ContentsMainModel.Instance.ManagedDMSListM through SaveMainLibraryDMSElement. Loading parses
 * each .xml and passes the rebuilt element to the model's list through AddXMLDMSElement. An icon
 * is stored either as a pack URI or as a Base64 PNG, and on load it falls back to a default image.
 * Errors are logged and swallowed at each level, so one bad file or element does not stop the
 * others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

using AllShareCore.Models;
using Common.Util;

namespace AllShareCore.Util.XMLDataConverter
{
    /// <summary>
    /// ManagedDMSList lazy Xml conversion class.
    /// </summary>
    public class MainLibraryDMSListXMLConverter
    {
        /// <summary>
        /// Read once when the type is initialized, so later changes to the configuration value are
        /// not seen by this class.
        /// </summary>
        private static string LibraryAddedDMSListPath = AllShareConfigurationData.LibraryAddedDMSListPath;
        
        /// <summary>
        /// Loaded XML manage class.
        /// </summary>
        private Dictionary<string, XElement> xManagedDMSList = new Dictionary<string, XElement>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainLibraryDMSListXMLConverter()
        {
            // Creating the folder here means Directory.GetFiles in LoadManagedDMSList does not
            // throw because the directory is missing.
            if (!Directory.Exists(LibraryAddedDMSListPath))
            {
                Directory.CreateDirectory(LibraryAddedDMSListPath);
            }
        }

        /// <summary>
        /// Save Managed DMS List.
        /// </summary>
        public void SaveManagedDMSList()
        {
            // Remove Infomation.
            try
            {
                if (Directory.Exists(LibraryAddedDMSListPath))
                {
                    // Every existing file is deleted before anything is written, so servers
                    // removed from the list since the last save leave no stale file behind. If one
                    // delete throws, the catch below also skips writing every element.
                    string[] fileEntries = Directory.GetFiles(LibraryAddedDMSListPath, "*.xml");
                    foreach (string fileName in fileEntries)
                    {
                        FileInfo lFileInfo = new FileInfo(fileName);
                        lFileInfo.Delete();
                    }
                }

                ManagedDMSList managedDMSList = ContentsMainModel.Instance.ManagedDMSListM;
                // SaveMainLibraryDMSElement catches its own errors, so one failing element does
                // not stop the rest from being written.
                foreach (MainLibraryDMSElement dmsElement in managedDMSList)
                {
                    SaveMainLibraryDMSElement(dmsElement);
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("LibraryAddedDMS XML Save Execption: " + e.ToString());
            }
        }

        /// <summary>
        /// Load Managed DMS List.
        /// </summary>
        public void LoadManagedDMSList()
        {
            try
            {
                // Directory.GetFiles does not guarantee an order, so elements reach the model's
                // list in no fixed order.
                string[] fileEntries = Directory.GetFiles(LibraryAddedDMSListPath, "*.xml");

                foreach (string fileName in fileEntries)
                {
                    // This inner try logs and skips a malformed file while the remaining files
                    // still load. The outer catch only handles GetFiles itself failing.
                    try
                    {
                        XElement xDMSElement = XElement.Load(fileName);
                        LoadMainLibraryDMSElement(xDMSElement);
                    }
                    catch (Exception ex)
                    {
                        AllShareLogger.OutputDebugString("LibraryAddedDMS XML Loading Execption: " + ex.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("LibraryAddedDMS XML Loading Execption: " + e.ToString());
            }
        }

        /// <summary>
        /// Returns null for a missing child element instead of throwing, so a file without some
        /// fields still loads, with those fields null.
        /// </summary>
        private string TryGetValue(XElement xElement)
        {

            if (xElement != null)
            {
                return xElement.Value;
            }

            return null;
        }

        #region Save Data In XML

        /// <summary>
        /// Writes one element to its own file. It is public and static, so a single server can be
        /// saved without rewriting the whole folder.
        /// </summary>
        public static void SaveMainLibraryDMSElement(MainLibraryDMSElement dmsElement)
        {
            // File name is the server UDN with every ':', '\' and '/' replaced by '_', because
            // Windows file names cannot contain them; "uuid:1234" becomes "uuid_1234.xml". The
            // folder path is joined without a separator, so it must already end with one.
            string strFileName = LibraryAddedDMSListPath + dmsElement.DeviceUDN.Replace(":", "_").Replace("\\", "_").Replace("/", "_") + ".xml";

            try
            {
                // If the element has no icon URI yet, it takes both the URI and the image from the
                // live DMS model with the same UDN, when such a model is found.
                DMSElementModel lDMSModel = ContentsMainModel.Instance.GetDMSElementByUDN(dmsElement.DeviceUDN);

                if (lDMSModel != null)
                {
                    if (string.IsNullOrEmpty(dmsElement.DeviceIconUri))
                    {
                        dmsElement.DeviceIconUri = lDMSModel.DeviceIconUri;
                        dmsElement.DeviceIcon = lDMSModel.DeviceIcon;
                    }
                }

                
                if (File.Exists(strFileName))
                {
                    FileInfo lFileInfo = new FileInfo(strFileName);
                    lFileInfo.Delete();
                }

                // All nine children are created empty first, so each Element(...) lookup below
                // finds a node to set instead of returning null.
                XElement lDMSElement = new XElement("LibraryAddedDMS");
                lDMSElement.Add(new XElement("DeviceUDN"));
                lDMSElement.Add(new XElement("FriendlyName"));
                lDMSElement.Add(new XElement("IPAddress"));
                lDMSElement.Add(new XElement("DeviceRefreshStatus"));
                lDMSElement.Add(new XElement("DeviceIconUri"));
                lDMSElement.Add(new XElement("DeviceIcon"));
                lDMSElement.Add(new XElement("SystemUpdateID"));
                lDMSElement.Add(new XElement("IsMyDMS"));
                lDMSElement.Add(new XElement("IsSearchSupport"));

                lDMSElement.Element("DeviceUDN").Value = dmsElement.DeviceUDN;
                lDMSElement.Element("FriendlyName").Value = dmsElement.FriendlyName;
                // The XElement.Value setter does not accept null, so a missing IP address is
                // written as an empty element.
                if (dmsElement.IPAddress == null)
                {
                    lDMSElement.Element("IPAddress").Value = "";
                }
                else
                {
                    lDMSElement.Element("IPAddress").Value = dmsElement.IPAddress;

                }
                // ONBUILDING is never written. It is saved as FAILED, so a reloaded server does
                // not appear to be in the middle of a refresh.
                if (dmsElement.DeviceRefreshStatus == EDeviceRefreshStatus.ONBUILDING)
                {
                    lDMSElement.Element("DeviceRefreshStatus").Value = EDeviceRefreshStatus.FAILED.ToString();
                }
                else
                {
                    lDMSElement.Element("DeviceRefreshStatus").Value = dmsElement.DeviceRefreshStatus.ToString();
                }
                // bool.ToString gives "True" or "False", which the loader compares without regard
                // to case.
                lDMSElement.Element("SystemUpdateID").Value = dmsElement.SystemUpdateID.ToString();
                lDMSElement.Element("IsMyDMS").Value = dmsElement.IsMyDMS.ToString();
                lDMSElement.Element("IsSearchSupport").Value = dmsElement.IsSearchSupport.ToString();

                // There are three icon cases. With no URI, both fields stay empty and the loader
                // uses the default icon. A URI containing the pack-application prefix names a
                // resource inside the application, so only the URI is stored. Any other URI, such
                // as an http one, is dropped and the image itself is stored as Base64.
                if (string.IsNullOrEmpty(dmsElement.DeviceIconUri))
                {
                    lDMSElement.Element("DeviceIconUri").Value = "";
                    lDMSElement.Element("DeviceIcon").Value = "";
                }
                else if (dmsElement.DeviceIconUri.Contains("pack://application:,"))
                {
                    lDMSElement.Element("DeviceIconUri").Value = dmsElement.DeviceIconUri;
                    lDMSElement.Element("DeviceIcon").Value = "";
                }
                else
                {
                    lDMSElement.Element("DeviceIconUri").Value = "";
                    // If DeviceIcon is null or encoding fails, ToBase64String returns "", so both
                    // icon fields end up empty.
                    lDMSElement.Element("DeviceIcon").Value = ToBase64String(dmsElement.DeviceIcon);
                }
                

                lDMSElement.Save(strFileName);

            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("SaveMainLibraryDMSElement Execption: " + e.ToString());
            }

        }
        #endregion


        #region Load Data From XML

        /// <summary>
        /// Rebuilds a MainLibraryDMSElement from one file's root element and adds it to the model's
        /// list. Any exception is logged and drops only this element.
        /// </summary>
        private void LoadMainLibraryDMSElement(XElement xManagedDMSElement)
        {
            lock (xManagedDMSList)
            {

                try
                {
                    XElement xDMSUDN = xManagedDMSElement.Element("DeviceUDN");

                    MainLibraryDMSElement managedDMS = new MainLibraryDMSElement();
                    managedDMS.DeviceUDN = TryGetValue(xManagedDMSElement.Element("DeviceUDN"));
                    managedDMS.FriendlyName = TryGetValue(xManagedDMSElement.Element("FriendlyName"));
                    managedDMS.IPAddress = TryGetValue(xManagedDMSElement.Element("IPAddress"));

                    string strDeviceRefreshStatus = TryGetValue(xManagedDMSElement.Element("DeviceRefreshStatus"));
                    managedDMS.DeviceRefreshStatus = StringToEDeviceRefreshStatus(strDeviceRefreshStatus);

                    // Convert.ToInt32 turns null into 0, so a missing SystemUpdateID loads as 0. A
                    // non-numeric value throws FormatException, and the whole element is skipped.
                    managedDMS.SystemUpdateID = Convert.ToInt32(TryGetValue(xManagedDMSElement.Element("SystemUpdateID")));

                    string strIsMyDMS = TryGetValue(xManagedDMSElement.Element("IsMyDMS"));
                    // Only empty text or "false" in any letter case gives false. Any other text
                    // counts as true, so "yes" loads as true.
                    if (string.IsNullOrEmpty(strIsMyDMS) || strIsMyDMS.ToLower().Equals("False".ToLower()))
                    {
                        managedDMS.IsMyDMS = false;
                    }
                    else
                    {
                        managedDMS.IsMyDMS = true;
                    }
                    string strIsSearchSupport = TryGetValue(xManagedDMSElement.Element("IsSearchSupport"));
                    if (string.IsNullOrEmpty(strIsSearchSupport) || strIsSearchSupport.ToLower().Equals("False".ToLower()))
                    {
                        managedDMS.IsSearchSupport = false;
                    }
                    else
                    {
                        managedDMS.IsSearchSupport = true;
                    }


                    string strDeviceIcon = TryGetValue(xManagedDMSElement.Element("DeviceIcon"));
                    managedDMS.DeviceIconUri = TryGetValue(xManagedDMSElement.Element("DeviceIconUri"));

                    // A stored Base64 image takes priority over the URI. When there is no image
                    // and the URI is neither empty nor a pack URI, DeviceIcon is not assigned
                    // here.
                    if (string.IsNullOrEmpty(strDeviceIcon))
                    {
                        if (string.IsNullOrEmpty(managedDMS.DeviceIconUri))
                        {
                            managedDMS.DeviceIcon = new BitmapImage(new Uri(AllShareConfigurationData.DMSDefaultUri));
                        }
                        else if (managedDMS.DeviceIconUri.Contains("pack://application:,"))
                        {
                            managedDMS.DeviceIcon = new BitmapImage(new Uri(managedDMS.DeviceIconUri));
                        }
                    }
                    else
                    {
                        // ToBitmapSource returns null for invalid Base64 or data that is not a
                        // PNG, and that case falls back to the default icon.
                        BitmapSource bitmap = ToBitmapSource(strDeviceIcon);

                        if (bitmap != null)
                        {
                            managedDMS.DeviceIcon = bitmap;
                        }
                        else
                        {
                            managedDMS.DeviceIcon = new BitmapImage(new Uri(AllShareConfigurationData.DMSDefaultUri));
                        }
                    }
                    // The raw XElement is recorded only after the element has been added to the
                    // model's list, and a repeated UDN overwrites the earlier entry.
                    ContentsMainModel.Instance.ManagedDMSListM.AddXMLDMSElement(managedDMS);
                    xManagedDMSList[managedDMS.DeviceUDN] = xManagedDMSElement;
                }
                catch (Exception e)
                {
                    AllShareLogger.OutputDebugString("LoadMainLibraryDMSElement XML Loading Execption: " + e.ToString());
                    return;
                }
            }
        }
        /// <summary>
        /// String Parse EDeviceStatus.
        /// </summary>
        /// <param name="strDeviceRefreshStatus"> parsing need string </param>
        /// <returns> DeviceRefreshStatus </returns>
        private EDeviceRefreshStatus StringToEDeviceRefreshStatus(string strDeviceRefreshStatus)
        {
            EDeviceRefreshStatus status = EDeviceRefreshStatus.NONE;

            try
            {
                // The match is case-sensitive and expects the exact enum names that ToString
                // writes during saving. For example, "completed" maps to NONE, and a null string
                // also reaches the default case.
                switch (strDeviceRefreshStatus)
                {
                    case "NONE":
                        status = EDeviceRefreshStatus.NONE;
                        break;
                    case "ONBUILDING":
                        status = EDeviceRefreshStatus.ONBUILDING;
                        break;
                    case "COMPLETED":
                        status = EDeviceRefreshStatus.COMPLETED;
                        break;
                    case "FAILED":
                        status = EDeviceRefreshStatus.FAILED;
                        break;
                    default:
                        status = EDeviceRefreshStatus.NONE;
                        break;
                }
            }
            catch
            {
            }
            return status;
        }

        private bool StringToBool(string str)
        {
            // Only "true" in any letter case returns true. Null, empty and every other text return
            // false.
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            else if (str.ToLower().Equals("true"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// BitmapImage To String Base64.
        /// </summary>
        /// <param name="bitmapSrc"> BitmapImage </param>
        /// <returns> Base64 string </returns>
        private static string ToBase64String(BitmapSource bitmapSrc)
        {
            try
            {
                // Encodes the image as a single-frame PNG in memory and returns its Base64 text.
                // Null input or an encoder failure yields "".
                if (bitmapSrc != null)
                {
                    MemoryStream ms = new MemoryStream();
                    BitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmapSrc));
                    encoder.Save(ms);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// String Base64 To BitmapSource.
        /// </summary>
        /// <param name="base63Str"> Base64 string </param>
        /// <returns> BitmapSource </returns>
        private BitmapSource ToBitmapSource(string base63Str)
        {
            try
            {
                // Only PNG data can be decoded, and the first frame is returned. Empty input or
                // any failure, including invalid Base64, yields null.
                if (!string.IsNullOrEmpty(base63Str))
                {
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(base63Str));

                    BitmapDecoder decoder = new PngBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);
                    return decoder.Frames[0];
                }
            }
            catch
            {
            }
            return null;
        }

        #endregion
    }
}
