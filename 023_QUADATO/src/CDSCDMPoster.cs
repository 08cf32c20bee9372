namespace QUADATO
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The interface that `new CDSCDMPoster()` creates through its coclass; it shares the
    /// IDSCDMPoster interface ID.
    /// </summary>
    [ComImport, Guid("41A6BF85-550A-442B-B861-84EFDBD7A7FC"), CoClass(typeof(CDSCDMPosterClass))]
    public interface CDSCDMPoster : IDSCDMPoster
    {
    }
}
