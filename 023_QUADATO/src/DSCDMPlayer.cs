namespace QUADATO
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The interface that `new DSCDMPlayer()` creates through its coclass; it shares the
    /// IDSCDMPlayer interface ID and carries the player events.
    /// </summary>
    [ComImport, Guid("38801A34-45D9-4259-BE6E-DAD83F27FA5A"), CoClass(typeof(DSCDMPlayerClass))]
    public interface DSCDMPlayer : IDSCDMPlayer, _IDSCDMPlayerEvents_Event
    {
    }
}
