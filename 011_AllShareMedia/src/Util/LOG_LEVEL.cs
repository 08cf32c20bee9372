/*
 * Log levels numbered 0 (DEBUG) to 5 (MAX) in declaration order.
 */
namespace AllShare.Media.Util
{
    public enum LOG_LEVEL
    {
        DEBUG,
        INFO,
        WARN,
        ERROR,
        FATAL,
        MAX
    }
}
