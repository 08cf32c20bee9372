/*
 * Holds timed caption entries and finds the entry whose start-to-end span covers a given playback
 * position.
 */
namespace AllShare.Media.CaptionParser.SrtParser
{
	using System;
	using System.Collections.Generic;

	class SrtSync
	{
		public int Index { get; private set; }
		public long StartTime { get; private set; }
		public long EndTime { get; private set; }
		public string Caption { get; private set; }

		public SrtSync(int index, long startTime, long endTime, string caption)
		{
			Index = index;
			StartTime = startTime;
			EndTime = endTime;
			Caption = caption;
		}
	}

	class SrtSyncList : List<SrtSync>
	{
		/// <summary>
		/// The scan stops at the first entry that starts after position, so entries must be sorted
		/// by StartTime. Bounds are inclusive, so 1000–2000 matches 2000. It returns -1 when no
		/// entry matches.
		/// </summary>
		public int FindIndexByTime(long position)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].StartTime <= position && this[i].EndTime >= position)
				{
					return i;
				}
				else if (this[i].StartTime > position)
				{
					break;
				}
			}

			return -1;
		}
	}
}
