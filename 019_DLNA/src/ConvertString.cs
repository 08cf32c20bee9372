/*
 * Turns raw bytes into a string by giving each byte its own char with the same numeric value, so
 * 0x41 becomes 'A' and bytes above 0x7F become U+0080 to U+00FF. Service uses it to put a UTF-8
 * encoded user agent into a request header, one byte per char.
 */
namespace DLNA
{
    public class ConvertString
    {
        public static unsafe string GetString(byte[] bytes, int byteIndex, int byteCount)
        {
            fixed (byte* pbytes = bytes)
            {
                // Pins the array and offsets the pointer by byteIndex; callers must keep byteIndex
                // plus byteCount within the array, since no range is checked here.
                return GetString(pbytes + byteIndex, byteCount);
            }
        }

        internal unsafe static string GetString(byte* pBytes , int byteCount)
        {
            if (byteCount < 1)
            {
                return "";
            }

            // Allocates a string of the final length and fills its characters in place through a
            // pinned pointer.
            string s = new string('\0', byteCount);
            fixed (char* chars = s)
            {
                var pResult = (char*)(chars);
                // Copies eight bytes per pass, then the loop below copies what is left; for 11
                // bytes that is one pass of 8 and a tail of 3.
                while (byteCount >= 8)
                {
                    *pResult = (char)*pBytes;
                    *(short*)(pResult + 1) = pBytes[1];
                    *(short*)(pResult + 2) = pBytes[2];
                    *(short*)(pResult + 3) = pBytes[3];
                    *(short*)(pResult + 4) = pBytes[4];
                    *(short*)(pResult + 5) = pBytes[5];
                    *(short*)(pResult + 6) = pBytes[6];
                    *(short*)(pResult + 7) = pBytes[7];
                    pResult += 8;
                    pBytes += 8;
                    byteCount -= 8;
                }

                for (int i = 0; i < byteCount; i++)
                {
                    pResult[i] = (char)pBytes[i];
                }
            }

            return s;
        }
    }
}
