using System;

namespace UI.ViewUtil
{
    /// <summary>
    /// Log levels in rising order: a message is written when its level is at or below the
    /// logger's level.
    /// </summary>
    public enum LogLevel
    {
        ERROR,
        ALL,
    }

    public interface ILog
    {
        void Log(LogLevel level, string message);
        void Log(LogLevel level, string format, params object[] args);
        void Log(LogLevel level, Exception e);
        void Log(LogLevel level, string message, Exception e);
    }
}
