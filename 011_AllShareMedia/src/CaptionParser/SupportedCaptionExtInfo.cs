/*
 * Checks a caption file extension against the fixed set SMI, SRT, TTXT and TXT, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AllShare.Media.CaptionParser
{
    public static class SupportedCaptionExtInfo
    {
        private static List<string> captionExts = new List<string>() { 
            "SMI",
            "SRT",
            "TTXT",
            "TXT"
        };

        /// <summary>
        /// The extension is upper-cased first, so "srt" matches, while ".srt" with a dot does not.
        /// </summary>
        public static bool isSupport(string captionExt) {

            return captionExts.Contains(captionExt.ToUpper());
        }
    }
}
