/*
 * Formats a length in seconds as mm:ss, or as hh:mm:ss once the hours part is above zero: 125
 * gives "02:05" and 3725 gives "01:02:05".
 */
using System;

namespace AllShareCore.Util
{
    public class DurationConverter
    {
        public static string SetDurationStringFromDuration(long nDuration)
        {
            TimeSpan ts = TimeSpan.FromSeconds(nDuration);
            if (ts.Hours > 0)
            {
                return String.Format("{0,2:00}:{1,2:00}:{2,2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            }
            return String.Format("{0,2:00}:{1,2:00}", ts.Minutes, ts.Seconds);
        }	
    }
}
