/*
 * Writes a device's image list as a DIDL-Lite XML file into the configured photo slide folder. The
 * constructor makes sure the folder exists. SavePhotoSlideXML deletes every .xml file already in
 * the folder, then builds a root element that declares the DIDL-Lite, dc, upnp, sec and dlna
 * namespaces. It adds one item per image through GenerateXPhotoSlideItem. Items that are not
 * images, or that fail to build, come back null and are left out, so a list with no images still
 * produces a file with an empty root.
 */
using System;
using System.Xml.Linq;
using AllShareCore.Models;
using DLNA.Media;
using Common.Util;
using System.IO;
namespace AllShareCore.Util.XMLDataConverter
{
    public class PhotoSlideListXMLConverter
    {
        // for read & save list xml
        XNamespace xmlns = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
        XNamespace xmlns_sec = "http://www.quavilor.com";
        XNamespace xmlns_dlna = "urn:schemas-dlna-org:metadata-1-0/";
        XNamespace xmlns_dc = "http://purl.org/dc/elements/1.1/";
        XNamespace xmlns_upnp = "urn:schemas-upnp-org:metadata-1-0/upnp/";
        /// <summary>
        /// Read once per instance from configuration. File paths are formed by plain concatenation,
        /// so the value needs a trailing separator for files to land inside the folder.
        /// </summary>
        string photoSlideFilePath = AllShareConfigurationData.PhotoSlideFilePath;
        public PhotoSlideListXMLConverter()
        {
            if (!Directory.Exists(photoSlideFilePath))
            {
                Directory.CreateDirectory(photoSlideFilePath);
            }

        }

        /// <summary>
        /// The list's file name, which the slideshow URL also names. Colons and path separators are
        /// replaced because they are not allowed in Windows file names, so "host:8080" becomes
        /// "host_8080.xml".
        /// </summary>
        public static string FileName(string deviceName)
        {
            return deviceName.Replace(":", "_").Replace("\\", "_").Replace("/", "_") + ".xml";
        }

        /// <summary>
        /// Only one list file exists after a save, because every other .xml file in the folder is
        /// deleted first. With the old file gone, AppendAllText creates a new file rather than
        /// extending one. Any I/O or build error is logged and no file is written, but deletions
        /// already made stay done.
        /// </summary>
        public void SavePhotoSlideXML(string deviceName, MediaElementListModel mediaList)
        {
            try
            {
                string filePath = photoSlideFilePath + FileName(deviceName);

                if (Directory.Exists(photoSlideFilePath))
                {
                    string[] files = Directory.GetFiles(photoSlideFilePath, "*.xml");
                    foreach (string file in files)
                    {
                        FileInfo fi = new FileInfo(file);
                        fi.Delete();
                    }
                }

                XElement xmlItem;
                XElement e = new XElement(xmlns + "DIDL-Lite",
                    new XAttribute("xmlns", xmlns),
                    new XAttribute(XNamespace.Xmlns + "dc", xmlns_dc),
                    new XAttribute(XNamespace.Xmlns + "upnp", xmlns_upnp),
                    new XAttribute(XNamespace.Xmlns + "sec", xmlns_sec),
                    new XAttribute(XNamespace.Xmlns + "dlna", xmlns_dlna)
                    );
                
                    foreach (MediaElementModel media in mediaList)
                    {
                        xmlItem = GenerateXPhotoSlideItem(media);

                        if (xmlItem != null)
                        {
                            e.Add(xmlItem);
                        }
                    }
               
                // XElement.ToString produces indented XML with no XML declaration.
                string xml = e.ToString();
                
                xml += " ";
                File.AppendAllText(filePath, xml);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString("PhotoSlideListXMLConverter XML Save Execption: " + ex.ToString());
            }
        }
        /// <summary>
        /// Builds one DIDL-Lite item with id, parentID, restricted set to 0, dc:title, upnp:album,
        /// a res element per non-null resource and upnp:class object.item.imageItem. Returns null
        /// for non-image media, and on any exception, which is logged.
        /// </summary>
        private XElement GenerateXPhotoSlideItem(MediaElementModel media)
        {
            try
            {
                if (media.MediaElementType != AllShare.Media.MediaType.IMAGE)
                    return null;
	       
#pragma warning disable 612
                XElement item = new XElement(XName.Get("item", xmlns.ToString()));
#pragma warning restore 612
                item.SetAttributeValue("id", media.ObjectID);
                item.SetAttributeValue("parentID", media.ObjectParentId);
                item.SetAttributeValue("restricted", "0");
                item.Add(new XElement(XName.Get("title", xmlns_dc.ToString())));
                item.Element(XName.Get("title", xmlns_dc.ToString())).Value = media.Title;

                item.Add(new XElement(XName.Get("album", xmlns_upnp.ToString())));
                // A null album becomes an empty element rather than being left out.
                if (media.Album == null)
                    item.Element(XName.Get("album", xmlns_upnp.ToString())).Value = "";
                else
                    item.Element(XName.Get("album", xmlns_upnp.ToString())).Value = media.Album;
                // Resources are loaded on demand through GetResourceList when they are not yet
                // present.
                if (media.SMPMedia.Resources == null)
                    media.GetResourceList();
                if (media.SMPMedia != null)
                {
                    foreach (Resource res in media.SMPMedia.Resources)
                    {
                        if (res != null)
                        {
#pragma warning disable 612
                            XElement resource = new XElement(XName.Get("res", xmlns.ToString()));
#pragma warning restore 612
                            item.Add(resource);
                            resource.SetAttributeValue("protocolInfo", res.ProtocolInfo);
                            // A null URL gives an empty res element that still carries its
                            // protocolInfo.
                            if (res.URL == null)
                                resource.Value = "";
                            else
                                resource.Value = res.URL;
                        }
                    }
                }
                item.Add(new XElement(XName.Get("class", xmlns_upnp.ToString())));
                item.Element(XName.Get("class", xmlns_upnp.ToString())).Value = "object.item.imageItem";

                return item;
                }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString("Save MediaElement Failed: " + ex.ToString());
                return null;
            }
        }
    }
}
