/*
 * Names message targets; All, value 0, is the default.
 */
namespace AllShareRemote.Message
{
    public enum E_DestinationType
    {
        All,
        AllShareAgent,
        AllShareMainUI
    }
}
