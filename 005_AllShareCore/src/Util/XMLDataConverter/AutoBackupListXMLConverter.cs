/*
 * Parses a DIDL-Lite XML string into an ArrayList of BackupElement, one per item element found
 * anywhere under the DIDL-Lite root. Each element gets its dc title, its sec-namespace
 * uploadDeviceName and uploadItemID, and its upnp class, with missing children read as empty
 * strings. Empty input, a missing root or unparsable text return an empty list. After a first
 * parse failure, one control character is rewritten and parsing is tried once more.
 */
namespace AllShareCore.Util.XMLDataConverter
{
    using Common.Util;
    using System;
    using System.Collections;
    using System.Linq;
    using System.Xml.Linq;
    
    public class AutoBackupListXMLConverter
    {
        public static ArrayList LoadAutoBackupList(string xmlstring)
        {
            ArrayList autoBackupList = new ArrayList();
            try
            {
                XDocument document;
                // Null or empty input is logged and returns the empty list without parsing.
                if (string.IsNullOrEmpty(xmlstring))
                {
                    Common.Util.AllShareLogger.OutputDebugString("AutoBackupList XML is NULL");
                    return autoBackupList;
                }
                try
                {
                    document = XDocument.Parse(xmlstring, LoadOptions.None);
                }
                catch (Exception)
                {
                    // On a first parse failure the text is copied to a char array, rewritten and
                    // parsed once more. A second failure is logged and returns a new empty list.
                    char[] chArray = xmlstring.ToCharArray();
                    int num = 0;
                    while (num < chArray.Length)
                    {
                        // Characters from 0x11 up to 0x1F are checked, but only 0x12 is replaced
                        // with a space, e.g. "a\x12b" becomes "a b". The other characters stay as
                        // they were.
                        if ((chArray[num] >= '\x0011') && (chArray[num] < ' '))
                        {
                            if (chArray[num] == '\x0012')
                            {
                                chArray[num] = ' ';
                            }
                        }
                        num++;
                    }
                    string str = new string(chArray);
                    try
                    {
                        document = XDocument.Parse(str, LoadOptions.None);
                    }
                    catch (Exception exception2)
                    {
                        Common.Util.AllShareLogger.OutputDebugString("Autobackup List Parsing Error  : " + exception2.ToString());
                        return new ArrayList();
                    }
                }
                string fw = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
                string xmlns_dc = "http://purl.org/dc/elements/1.1/";
                string xmlns_upnp = "urn:schemas-upnp-org:metadata-1-0/upnp/";
                string xmlns_sec = "http://www.sec.co.kr/";
                // The root must be DIDL-Lite in the DIDL-Lite namespace; any other root returns
                // the empty list.
                XElement element = document.Element(XName.Get("DIDL-Lite", fw));
                if (element == null)
                {
                    return autoBackupList;
                }
                // Descendants finds item elements at any depth. The query is lazy and runs only in
                // the foreach below.
                var enumerable = from item in element.Descendants(XName.Get("item", fw)) select new { Title = TryGetValue(item.Element(XName.Get("title", xmlns_dc))), UploadDeviceName = TryGetValue(item.Element(XName.Get("uploadDeviceName", xmlns_sec))), UploadItemID = TryGetValue(item.Element(XName.Get("uploadItemID", xmlns_sec))), UpnpClass = TryGetValue(item.Element(XName.Get("class", xmlns_upnp))) };
                foreach (var obj2 in enumerable)
                {
                    BackupElement element2 = new BackupElement();
                    element2.Title = obj2.Title;
                    element2.UploadDeviceName = obj2.UploadDeviceName;
                    element2.UploadItemID = obj2.UploadItemID;
                    element2.UpnpClass = obj2.UpnpClass;
                    autoBackupList.Add(element2);
                }
                // The local references are dropped and a full blocking garbage collection is
                // forced on every successful parse.
                document = null;
                enumerable = null;
                xmlstring = null;
                GC.Collect();
            }
            catch (Exception exception3)
            {
                // Any other failure returns a new empty list, so items already added are
                // discarded.
                Common.Util.AllShareLogger.OutputDebugString("Autobackup List Parsing Error  : " + exception3.ToString());
                return new ArrayList();
            }
            return autoBackupList;
        }

        /// <summary>
        /// Returns an empty string for a missing element. Otherwise it returns XElement.Value, the
        /// concatenated text of the element and its descendants.
        /// </summary>
        private static string TryGetValue(XElement element)
        {
            if (element == null)
            {
                return string.Empty;
            }
            return element.Value;
        }
    }
}
