/*
 * SMI caption entries, each holding a start time, a language class and caption text, kept in a
 * list that finds the entry in effect at a playback position.
 */
using System.Collections.Generic;

namespace AllShare.Media.CaptionParser.SmiParser
{
    internal class SmiSync
    {
        public long Start { get; private set; }
        public string LanguageClass { get; private set; }
        public string Caption { get; private set; }

        public SmiSync(long start, string languageClass, string caption)
        {
            Start = start;
            LanguageClass = languageClass;
            Caption = caption;
        }
    }

    internal class SmiSyncList : List<SmiSync>
    {
        /// <summary>
        /// Assumes entries are sorted by ascending Start. It returns the exact match, otherwise the
        /// entry just before the first later start. With starts 0, 1000 and 3000, position 2000
        /// gives 1 and 5000 gives -1, as does an empty list.
        /// </summary>
        public int FindIndexByTime(long position)
        {
            for (var i = 0; i < Count; i++)
            {
                if (this[i].Start == position)
                {
                    return i;
                }
                if (this[i].Start > position)
                {
                    return i - 1;
                }
            }

            return -1;
        }
    }
}
