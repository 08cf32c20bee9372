/*
 * Null-tolerant XML readers and URL helpers shared by the description parsers. Missing elements or
 * attributes read as empty strings, durations convert to seconds, and relative URLs are resolved
 * against a description's root or directory.
 */
namespace DLNA.SOAP
{
    using System;
    using System.Xml.Linq;

    public class Util
	{
		public static string TryGetValue(XElement element)
		{
			if (element == null)
			{
				return string.Empty;
			}

			return element.Value;
		}

		public static string TryGetValue(XAttribute attribute)
		{
			if (attribute == null)
			{
				return string.Empty;
			}

			return attribute.Value;
		}

		public static string TryGetAttributeValue(XElement element, XName xname)
		{
			if (element == null || xname == null)
			{
				return string.Empty;
			}

			XAttribute attribute = element.Attribute(xname);
			if (attribute == null)
			{
				return string.Empty;
			}

			if (attribute != null)
			{
				return attribute.Value;
			}

			return string.Empty;
		}

		/// <summary>
		/// Parses "h:mm:ss" or a plain number of seconds: "01:02:03" gives 3723 and "90" gives 90.
		/// An hour part above 24, as in "25:00:00", gives 0, and so does null, empty or any text
		/// that fails to parse.
		/// </summary>
		public static int DurationToInt(string duration)
		{
			try
			{
				if (string.IsNullOrEmpty(duration))
				{
					return 0;
				}

				int idx = duration.IndexOf(":");
				if (idx >= 0)
				{
					string sub = duration.Substring(0, idx);
					if (Convert.ToInt32(sub) > 24)
					{
						return 0;
					}

					DateTime dd = DateTime.Parse(duration);
					return (int)dd.TimeOfDay.TotalSeconds;
				}
				else
				{
					return Convert.ToInt32(duration);
				}
			}
			catch
			{
				return 0;
			}
		}

		// http://192.168.0.38:8888/description.xml 주소일 경우 = http://192.168.0.38:8888/

		public static string AppendURL(
			string rootURL, string baseURL, string path)
		{
			// Absolute paths resolve against the scheme and authority, relative ones against the
			// description's directory; URLs with a scheme are returned as they are; a null path throws.
			if (path.StartsWith("/"))
			{
				return rootURL + path;
			}
			else
			{
				Uri absolute;
				if (Uri.TryCreate(path, UriKind.Absolute, out absolute))
				{
					return path;
				}

				return baseURL + path;
			}
		}

		public static string ExtractBaseURL(Uri url)
		{
			string path = url.ToString();
			if (path.EndsWith("/"))
			{
				return path;
			}
			else
			{
				int lastIdx = path.LastIndexOf('/');
				if (lastIdx < 0)
				{
					return url.ToString() + "/";
				}
				else
				{
					return path.Remove(lastIdx + 1);
				}
			}
		}

		public static string ExtractRootURL(Uri url)
		{
			// Has no trailing slash, so AppendURL can join it with a path that starts with '/'.
			return string.Format("{0}://{1}", url.Scheme, url.Authority);
		}
	}
}
