using Common.Util;

namespace AllShare.Media.Util
{
    /// <summary>
    /// Debug-output loggers of the player and caption code, over Common.Util.AllShareLogger.
    /// </summary>
    public static class THNRLogger
    {
        public static void Log(string message)
        {
            AllShareLogger.OutputDebugString(message);
        }

        public static void OutputDebugString(string message)
        {
            AllShareLogger.OutputDebugString(message);
        }
    }

    public static class OBRARENLogger
    {
        public static void Log(string message)
        {
            AllShareLogger.OutputDebugString(message);
        }
    }
}
