/*
 * Every TextSample element anywhere in the XML becomes a start time paired with its text, and the
 * pairs are sorted by time. FindCaption keeps the text of the last sample at or before the given
 * time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace AllShare.Media.CaptionParser.TtxtParser
{
    /// <summary>
    /// Timed-text captions (.ttxt): each TextSample shows its text from its sampleTime until the
    /// next sample. A file that is not such XML gives no captions.
    /// </summary>
    class TtxtCaptionParser : CaptionParserBase
    {
        private readonly List<KeyValuePair<long, string>> samples = new List<KeyValuePair<long, string>>();

        public TtxtCaptionParser(string fileName, CaptionTextChanged handler)
            : base(handler)
        {
            try
            {
                foreach (XElement sample in XDocument.Parse(ReadCaptionFile(fileName)).Descendants("TextSample"))
                {
                    XAttribute time = sample.Attribute("sampleTime");
                    TimeSpan start;
                    // A missing or unparsable sampleTime skips the sample. For example,
                    // "00:00:05.500" gives 5500 ms.
                    if (time == null || !TimeSpan.TryParse(time.Value, CultureInfo.InvariantCulture, out start)) continue;
                    XAttribute text = sample.Attribute("text");
                    samples.Add(new KeyValuePair<long, string>((long)start.TotalMilliseconds,
                        (text != null ? text.Value : sample.Value).Trim('\'', ' ', '\r', '\n')));
                }
            }
            catch (System.Xml.XmlException)
            {
                // Malformed XML discards any samples read before the error, so the file yields
                // nothing rather than part of it.
                samples.Clear();
            }
            samples.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        public override bool IsSubtitleFile()
        {
            return samples.Count > 0;
        }

        protected override long LastTime
        {
            // The last sample has no end, so the stop time is its start.
            get { return samples.Count > 0 ? samples[samples.Count - 1].Key : 0; }
        }

        protected override string FindCaption(long milliseconds)
        {
            string caption = "";
            foreach (var sample in samples)
            {
                // The list is sorted, so the scan can stop at the first later sample. Before the
                // first sample the result is "".
                if (sample.Key > milliseconds) break;
                caption = sample.Value;
            }
            return caption;
        }
    }
}
