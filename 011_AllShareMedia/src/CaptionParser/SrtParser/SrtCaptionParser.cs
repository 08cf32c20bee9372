/*
 * The file is split into blank-line separated blocks. In each block, the first line matching the
 * time pattern supplies the start and end, and the lines after it form the caption. The entries
 * are sorted by start time, and FindCaption returns "" when no entry covers the given time.
 */
using System;
using System.Text.RegularExpressions;

namespace AllShare.Media.CaptionParser.SrtParser
{
    /// <summary>
    /// SubRip captions (.srt): numbered blocks with a "start --> end" time line and the text.
    /// A block without a readable time line is skipped.
    /// </summary>
    class SrtCaptionParser : CaptionParserBase
    {
        private readonly SrtSyncList syncs = new SrtSyncList();

        public SrtCaptionParser(string fileName, CaptionTextChanged handler)
            : base(handler)
        {
            string text = ReadCaptionFile(fileName).Replace("\r", "");
            // The fraction may follow a comma or a dot. Hours, minutes and seconds may have any
            // number of digits.
            Regex time = new Regex(@"(\d+):(\d+):(\d+)[,.](\d+)\s*-->\s*(\d+):(\d+):(\d+)[,.](\d+)");
            foreach (string block in Regex.Split(text.Trim(), @"\n\s*\n"))
            {
                // Only the first time line in a block is used, because the loop breaks after
                // adding it.
                string[] lines = block.Trim().Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    Match match = time.Match(lines[i]);
                    if (!match.Success) continue;

                    int index;
                    // The line above the time line is taken as the cue number. It becomes 0 when
                    // that line is not a number or the time line comes first.
                    int.TryParse(i > 0 ? lines[i - 1].Trim() : "", out index);
                    string caption = string.Join("\n", lines, i + 1, lines.Length - i - 1).Trim();
                    syncs.Add(new SrtSync(index, ToMilliseconds(match, 1), ToMilliseconds(match, 5), caption));
                    break;
                }
            }
            syncs.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
        }

        private static long ToMilliseconds(Match match, int group)
        {
            // For example, 01:02:03,450 gives ((1*60+2)*60+3)*1000+450 = 3723450. The fraction is
            // added as an integer, so ",5" adds 5, not 500.
            return ((long.Parse(match.Groups[group].Value) * 60 + long.Parse(match.Groups[group + 1].Value)) * 60
                + long.Parse(match.Groups[group + 2].Value)) * 1000 + long.Parse(match.Groups[group + 3].Value);
        }

        public override bool IsSubtitleFile()
        {
            return syncs.Count > 0;
        }

        protected override long LastTime
        {
            // The stop time is the end of the cue that starts last, after the sort by start.
            get { return syncs.Count > 0 ? syncs[syncs.Count - 1].EndTime : 0; }
        }

        protected override string FindCaption(long milliseconds)
        {
            int index = syncs.FindIndexByTime(milliseconds);
            return index < 0 ? "" : syncs[index].Caption;
        }
    }
}
