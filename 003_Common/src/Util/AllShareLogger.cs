/*
 * Declares a Win32 entry point for sending text to an attached debugger's output.
 */
namespace Common.Util
{
    using System.Runtime.InteropServices;

    public class AllShareLogger
    {
        [DllImport("kernel32", EntryPoint = "OutputDebugStringA")]
        public extern static int OutputDebugString(string lpOutputString);
    }
}
