/*
 * Turns an X_GetFeatureList action reply into a list of Feature objects, each carrying a name, a
 * version and its container id/type pairs. The public overload takes the value of the reply's
 * first argument and passes that XML string to the private parser. The private parser logs and
 * returns an empty list when the XML is missing or fails to parse. Every empty or failed case
 * yields an empty list rather than null.
 */
using DLNA.Controller.Server;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DLNA.SOAP
{
    public static class XGetFeatureListParser
    {
        #region Response Parser

        public static List<Feature> ResponseParse(DLNA.Action response)
        {
            if (response.ArgumentList.Count <= 0)
            {
                return new List<Feature>();
            }

            // Only the first argument is read; any further arguments are ignored.
            var contents = response.ArgumentList[0].Value;
            if (string.IsNullOrEmpty(contents))
            {
                return new List<Feature>();
            }
            return ResponseParse(contents);
        }

        #endregion

        #region Internal

        private static List<Feature> ResponseParse(string doc)
        {
            List<Feature> results = new List<Feature>();
            if (string.IsNullOrEmpty(doc))
            {
                Win32.LogMessage("XGetFeatureList Response XML is NULL");
                return results;
            }

            XDocument xml = null;
            try
            {
                // A space is inserted before every xmlns and after a quote that directly precedes
                // xsi:, so attributes written with no whitespace between them still parse; for
                // example "a"xmlns:x becomes "a" xmlns:x. The extra spaces this adds elsewhere are
                // harmless to the parser.
                xml = XDocument.Parse(doc.Replace("xmlns", " xmlns").Replace("\"xsi:", "\" xsi:"));
            }
            catch (System.Exception e)
            {
                Win32.LogException("[Parsing]", e.Message, e.InnerException);
                return results;
            }
            var xmlns = Namespace.avs.NamespaceName;
            // The root element must be Features in the avs namespace; a root with any other name
            // gives an empty list.
            var features = xml.Element(XName.Get("Features", xmlns));
            if (features == null)
            {
                return results;
            }

            // Feature elements match at any depth below the root, and container elements match at
            // any depth inside each feature.
            var features_list = features.Descendants(XName.Get("Feature", xmlns))
                                        .Select(item =>
                                        new
                                        {
                                            Name = Util.TryGetValue(item.Attribute(XName.Get("name"))),
                                            Version = Util.TryGetValue(item.Attribute(XName.Get("version"))),
                                            Containers = item.Descendants(XName.Get("container", xmlns))
                                                             .Select(container => 
                                                                     new Container 
                                                                     { 
                                                                         ID = Util.TryGetValue(container.Attribute(XName.Get("id"))),
                                                                         Type = Util.TryGetValue(container.Attribute(XName.Get("type")))
                                                                     })
                                        });
            foreach (var feature in features_list)
            {
                Feature item = new Feature();
                item.Name = feature.Name;
                item.Version = feature.Version;
                // Copying into a List runs the lazy container query once and stores its results
                // with the feature.
                item.Containers = new List<Container>(feature.Containers);
                results.Add(item);
            }
            return results;
        }

        #endregion
    }
}
