/*
 * Contract for objects that accept text messages through one method.
 */
namespace AllShareRemote.Util
{
    public interface ILogger
    {
        void EnqueueMessage(string msg);
    }
}
