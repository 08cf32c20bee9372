/*
 * Delegate with PlayError's signature: an HRESULT, a description and a help file as strings, and a
 * help context id.
 */
namespace QUADATO
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _IDSCDMPlayerEvents_PlayErrorEventHandler([In] int hrError, [In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.BStr)] string HelpFile, [In] uint HelpContext);
}
