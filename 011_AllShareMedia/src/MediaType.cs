using System.Runtime.InteropServices;

namespace AllShare.Media
{
    /// <summary>
    /// Kind of media a player or file handles.
    /// </summary>
    public enum MediaType
    {
        UNKNOWN,
        VIDEO,
        AUDIO,
        IMAGE,
        DOC
    }

    public delegate void BufferingStateChanged(bool isBuffering);
    public delegate void CaptionTextChanged(object sender, string caption);

    public static class Win32
    {
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        public static extern int OutputDebugString(string lpOutputString);
    }
}
