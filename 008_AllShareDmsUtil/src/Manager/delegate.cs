/*
 * Declares a delegate type for callbacks that receive one string argument.
 */
namespace AllShareDmsUtil.Manager
{
    public delegate void CreateEventHandler(string s);
}
