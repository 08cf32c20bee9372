using AllShareCore.Util.ObjectConverter;

namespace AllShareCore.Module
{
    // dest type
    internal enum DestType { Local, UDN, URL, Unknown }
}
