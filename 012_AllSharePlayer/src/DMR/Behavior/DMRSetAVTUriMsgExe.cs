/*
 * Turns a native metadata pointer into a DlnaMedia list and, when executed, puts the local player
 * into DMR mode with that list as the items to play. ExtractMediaInfo reads the native string,
 * keeps it up to the closing DIDL-Lite tag, adds the sec namespace if it is absent, and parses it
 * with BrowseParse. The resulting list goes to the constructor, and Execute publishes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DLNA.Media;
using AllShareCore.Models;
using System.Runtime;
using AllShare.Media;

namespace AllSharePlayer.DMR.Behavior
{
    public class DmrSetAvtUriMsgExe : IDmrMsgExe
    {
        /// <summary>
        /// The initial empty list is always replaced by the constructor argument, which is stored
        /// by reference.
        /// </summary>
        private List<DlnaMedia> MediaList = new List<DlnaMedia>();
        public DmrSetAvtUriMsgExe(List<DlnaMedia> list)
        {
            MediaList = list;
        }

        int IDmrMsgExe.Execute()
        {
            Common.Util.AllShareLogger.OutputDebugString("DmrSetAvtUriMsgExe execute() !!!");
            // Both steps write shared singletons: the local player switches to DMR mode, and the
            // stored list becomes the callback play list. The result is 0 in every case.
            PlayerMainModel.Instance.LocalPlayerM.PlayControlValues.IsDMRMode = true;
            CallBackFunctions.PlayItems = MediaList;
            return 0;
        }

        public static List<DlnaMedia> ExtractMediaInfo(IntPtr meta)
        {
            string xml = UnicodeToUTF8(meta);
            // A null pointer, or a payload without a closing DIDL-Lite tag, arrives here as an
            // empty string and yields a new empty list without parsing.
            if (string.IsNullOrEmpty(xml))
    	    {
                return new List<DlnaMedia>();
            }
            List<DlnaMedia> parseList =
                DLNA.SOAP.BrowseParse.ResponseParse(FixXMLString(xml), string.Empty);
            return parseList;
        }

        private static string FixXMLString(string input)
        {
            System.Text.RegularExpressions.Match regexMatch =
            System.Text.RegularExpressions.Regex.Match(input,
                ".*(?<namespace>xmlns:sec)",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The regex succeeds whenever xmlns:sec appears anywhere, so the attribute is inserted
            // only when it is absent, just before the first '>' inside the opening tag.
            if (!regexMatch.Success &&
                !input.Contains("xmlns:sec="))
            {
                int index = input.IndexOf('>');
                input = input.Insert(index, " xmlns:sec=\"http://www.sec.co.kr/\"");
            }
            return input;
        }

        private static MediaType ConvertToMediaType(string mime)
        {
            if (string.IsNullOrEmpty(mime))
            {
                return MediaType.UNKNOWN;
            }

            MediaType type = MediaType.UNKNOWN;
            // Only the text before the first '/' decides: 'video/mp4' gives VIDEO, while
            // 'text/plain' or a string with no slash gives UNKNOWN.
            string major = mime.Split('/')[0];

            if (major == "audio")
            {
                type = MediaType.AUDIO;
            }
            else if (major == "video")
            {
                type = MediaType.VIDEO;
            }
            else if (major == "image")
            {
                type = MediaType.IMAGE;
            }
            else
            {
                type = MediaType.UNKNOWN;
            }

            return type;
        }

        private static string UnicodeToUTF8(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return string.Empty;
            }

            // Reads a null-terminated UTF-16 string, decodes its UTF-16 bytes again as UTF-8, and
            // removes every Environment.NewLine sequence.
            string result = Encoding.UTF8.GetString(
                Encoding.Unicode.GetBytes(System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr)))
                                .Replace(Environment.NewLine, string.Empty);

            if (result.Contains("</DIDL-Lite>"))
            {
                // Everything after the first closing DIDL-Lite tag is cut off. When the tag
                // already ends the string, the string is returned as is.
                int trimSize = result.IndexOf("</DIDL-Lite>") + "</DIDL-Lite>".Length;
                if (trimSize >= result.Length)
                {
                    return result;
                }
                else
                {
                    return result.Remove(trimSize);
                }
            }

            Common.Util.AllShareLogger.OutputDebugString("[DMR] SetAVTransportURI 실패 - 받은 XML 데이타가" +
                " </DIDL-Lite> 로 끝나지 않습니다.");
            return string.Empty;
        }

        private static string GetMimeFromMetaDataAnsi(string meta)
        {
            string mime = meta;
            if (string.IsNullOrEmpty(meta))
            {
                return mime;
            }
            string left = "protocolInfo=\"";
            int start = meta.IndexOf(left);
            // Example: protocolInfo="http-get:*:video/mp4:*" gives the substring from protocolInfo
            // up to the closing quote. That substring splits on ':' into four fields, and the
            // third is video/mp4.
            if (start > 0)
            {
                int end = meta.IndexOf("\"", start + left.Length);
                int length = end - start;
                var subString = meta.Substring(start, length);
                mime = subString.Split(':')[2];
            }
            else if (meta.StartsWith("<DIDL-Lite"))
            {
                mime = null;
            }

            return mime;
        }

        private static string GetMimeFromMetaData(string protocol)
        {
            if (string.IsNullOrEmpty(protocol))
            {
                return string.Empty;
            }

            // At least four ':'-separated fields are required. 'http-get:*:audio/mpeg:*' yields
            // 'audio/mpeg', while three fields give an empty string.
            if (protocol.Split(':').Count() > 3)
            {
                return protocol.Split(':')[2];
            }
            return string.Empty;
        }

        private long DurationToSec(string strDuration)
        {
            long duration = 0;
            if (!string.IsNullOrEmpty(strDuration))
            {
                if (strDuration.Contains("."))
                {
                    strDuration = strDuration.Substring(0, strDuration.IndexOf("."));
                }
                try
                {
                    string[] hms = strDuration.Split(':');
                    // Fields are read right to left with multipliers 1, 60 and 3600, so
                    // '1:02:03.5' becomes 3 + 120 + 3600 = 3723. A field that fails to parse ends
                    // the loop, and the sum so far is returned.
                    for (int i = 1, j = hms.Length; j > 0; --j, i *= 60)
                    {
                        duration += (Int32.Parse(hms[j - 1]) * i);
                    }
                }
                catch
                {
                }
            }
            return duration;
        }
    }
}
