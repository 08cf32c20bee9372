/*
 * XML lookup helpers that return an empty string instead of null when nothing is found.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Xml.Linq;

namespace AllShare.DLNADmrStack
{
    public static class Utility
    {
        public static string GetValue(XElement element, XName name)
        {
            // Searches every depth below element, not just direct children, and returns the first
            // match's text.
            if (element.Descendants(name).Count() > 0)
                return element.Descendants(name).First().Value;
            else
                return string.Empty;
        }
        public static string GetAttributeValue(XElement element, XName attribute)
        {
            if (element.Attribute(attribute) == null)
                return string.Empty;
            else
                return element.Attribute(attribute).Value;
        }
    }



}
