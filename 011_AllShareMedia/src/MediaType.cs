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

        /// <summary>
        /// Logs the message with the file, method and line of the caller.
        /// </summary>
        public static void LogException(string message)
        {
            var frame = new System.Diagnostics.StackFrame(1, true);
            OutputDebugString(string.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}]",
                message, frame.GetFileName(), frame.GetMethod(), frame.GetFileLineNumber()));
        }
    }
}
