/*
 * Only the part before <BODY is parsed as the header, and only the part after it is searched for
 * SYNC elements. Each SYNC becomes an entry with its start time, paragraph class and plain-text
 * caption, and the entries are sorted by start. FindCaption returns the caption of the SYNC in
 * effect, so a SYNC whose text is only &nbsp; clears the screen.
 */
using System;
using System.Text.RegularExpressions;

namespace AllShare.Media.CaptionParser.SmiParser
{
    /// <summary>
    /// SAMI captions (.smi/.sami): the header names the language classes, each SYNC starts the
    /// text of its paragraph class; the first language class of the header is shown.
    /// </summary>
    class SmiCaptionParser : CaptionParserBase
    {
        private readonly SmiSyncList syncs = new SmiSyncList();

        public SmiCaptionParser(string fileName, CaptionTextChanged handler)
            : base(handler)
        {
            string text = ReadCaptionFile(fileName);
            // If there is no <BODY, the whole text is treated as header and an empty string is
            // searched for SYNCs, so the file reports IsSubtitleFile false.
            int body = text.IndexOf("<BODY", StringComparison.OrdinalIgnoreCase);
            SmiHeader header = SmiHeader.Parse(body < 0 ? text : text.Substring(0, body));
            string firstClass = header.LanguageClasses.Count > 0 ? header.LanguageClasses[0].ClassName : null;

            // Each SYNC body runs up to the next SYNC, the closing BODY or the end of the text,
            // and the Start value may be quoted or not.
            Regex sync = new Regex(@"<\s*SYNC\s+[^>]*?Start\s*=\s*""?(?<start>\d+)""?[^>]*>(?<body>.*?)(?=<\s*SYNC\b|<\s*/\s*BODY|$)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in sync.Matches(body < 0 ? "" : text.Substring(body)))
            {
                SmiParagraphTag paragraph = ParseParagraph(match.Groups["body"].Value);
                string languageClass = paragraph == null ? null : paragraph.Value;
                // A SYNC is kept if the header names no classes, if its paragraph has no Class, or
                // if its Class matches the first header class ignoring case. Only the other
                // language classes are dropped.
                if (firstClass != null && languageClass != null &&
                    !languageClass.Equals(firstClass, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                syncs.Add(new SmiSync(long.Parse(match.Groups["start"].Value), languageClass, ToCaption(match.Groups["body"].Value)));
            }
            syncs.Sort((a, b) => a.Start.CompareTo(b.Start));
        }

        private static SmiParagraphTag ParseParagraph(string body)
        {
            Match match = Regex.Match(body, @"<\s*P\s+[^>]*?Class\s*=\s*""?(?<class>[\w-]+)""?", RegexOptions.IgnoreCase);
            return match.Success ? new SmiParagraphTag("Class", match.Groups["class"].Value) : null;
        }

        private static string ToCaption(string body)
        {
            // For example, "Hi<br>there&nbsp;<b>x</b>" becomes "Hi\nthere x". Line breaks become
            // \n first, so they survive the stripping of all other tags.
            string text = Regex.Replace(body, @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = text.Replace("&nbsp;", " ").Replace("\r", "");
            text = System.Net.WebUtility.HtmlDecode(text);
            // Spaces and blank lines around each line break collapse to a single \n, so "a  \n \n
            // b" becomes "a\nb".
            return Regex.Replace(text.Trim(), @"[ \t]*\n[ \t\n]*", "\n");
        }

        public override bool IsSubtitleFile()
        {
            return syncs.Count > 0;
        }

        protected override long LastTime
        {
            get { return syncs.Count > 0 ? syncs[syncs.Count - 1].Start : 0; }
        }

        protected override string FindCaption(long milliseconds)
        {
            int index = syncs.FindIndexByTime(milliseconds);
            // Past the last SYNC the last caption stays on screen. LastTime is that SYNC's start,
            // since SAMI gives no end times.
            if (index < 0 && syncs.Count > 0 && milliseconds > syncs[syncs.Count - 1].Start)
            {
                index = syncs.Count - 1;
            }
            return index < 0 ? "" : syncs[index].Caption;
        }
    }
}
