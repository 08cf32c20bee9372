/*
 * Turns a CreateObject Action answer into a CreateObjectResponse. It takes the ObjectID
 * out-argument when present, then the attributes and dc/upnp fields of the first DIDL-Lite item in
 * Result, then the importUri and protocolInfo of that item's res element. A null answer, a missing
 * Result or a missing item returns early and leaves the remaining properties unset.
 */
using System.Linq;
using System.Xml.Linq;

namespace DLNA.SOAP
{
    /// <summary>
    /// Reads a CreateObject answer: the new object's id and the DIDL-Lite item of its Result,
    /// whose res@importUri is where the upload goes.
    /// </summary>
    public static class CreateObjectParser
    {
        public static CreateObjectResponse ResponseParser(Action response)
        {
            var result = new CreateObjectResponse();
            // A null answer or one without Result gives an empty response, even when an ObjectID
            // argument is present.
            if (response == null || response["Result"] == null)
            {
                return result;
            }
            if (response["ObjectID"] != null)
            {
                result.ObjectID = response["ObjectID"].Value;
            }

            // XDocument.Parse throws on a Result that is not well-formed XML, and nothing in this
            // method catches that exception.
            var didl = XDocument.Parse(response["Result"].Value);
            var item = didl.Descendants(Namespace.DIDL_Lite + "item").FirstOrDefault();
            if (item == null)
            {
                return result;
            }

            // The item's id attribute is used only when the ObjectID argument was missing or
            // empty.
            if (string.IsNullOrEmpty(result.ObjectID))
            {
                result.ObjectID = Util.TryGetValue(item.Attribute("id"));
            }
            result.ParentID = Util.TryGetValue(item.Attribute("parentID"));
            result.Restricted = Util.TryGetValue(item.Attribute("restricted"));
            result.DlnaManaged = Util.TryGetValue(item.Attribute(Namespace.dlna + "dlnaManaged"));
            result.Title = Util.TryGetValue(item.Element(Namespace.dc + "title"));
            result.Date = Util.TryGetValue(item.Element(Namespace.dc + "date"));
            result.Genre = Util.TryGetValue(item.Element(Namespace.upnp + "genre"));
            result.Album = Util.TryGetValue(item.Element(Namespace.upnp + "album"));
            result.Creator = Util.TryGetValue(item.Element(Namespace.dc + "creator"));
            result.AlbumArtURI = Util.TryGetValue(item.Element(Namespace.upnp + "albumArtURI"));
            result.Artist = Util.TryGetValue(item.Element(Namespace.upnp + "artist"));
            result.Class = Util.TryGetValue(item.Element(Namespace.upnp + "class"));

            // Only the first res child is read, so an item with several resources reports just the
            // first importUri and protocolInfo.
            var res = item.Element(Namespace.DIDL_Lite + "res");
            result.ImportURI = Util.TryGetAttributeValue(res, "importUri");
            result.ProtocolInfo = Util.TryGetAttributeValue(res, "protocolInfo");
            return result;
        }
    }
}
