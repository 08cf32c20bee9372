/*
 * Formats a player's duration and current playing time as text with the BASS library's
 * FixTimespan. It uses an hours-minutes-seconds layout when the hour component is above zero and a
 * minutes-seconds layout otherwise.
 */
using System;

namespace AllShare.Media.Player
{
    public static class ExtensionMethods
    {
        public static string GetDurationToString ( this IAVPlayer player )
        {
            // Example: 3725 seconds has an hour component of 1 and uses HHMMSS, while 245 seconds
            // has 0 and uses MMSS.
            if ( TimeSpan.FromSeconds ( player.Duration ).Hours > 0 )
            {
                return string.Format ( "{0:#0.00}" , Un4seen.Bass.Utils.FixTimespan ( player.Duration , "HHMMSS" ) );
            }
            else
            {
                return string.Format ( "{0:#0.00}" , Un4seen.Bass.Utils.FixTimespan ( player.Duration , "MMSS" ) );
            }
        }

        public static string GetPositionToString ( this IAVPlayer player )
        {
            if ( TimeSpan.FromSeconds ( player.GetCurrentPlayingTime() ).Hours > 0 )
            {
                return string.Format ( "{0:#0.00}" , Un4seen.Bass.Utils.FixTimespan ( player.GetCurrentPlayingTime() , "HHMMSS" ) );
            }
            else
            {
                return string.Format ( "{0:#0.00}" , Un4seen.Bass.Utils.FixTimespan ( player.GetCurrentPlayingTime() , "MMSS" ) );
            }
        }
    }
}
