/*
 * Formats a byte count as a whole number with a unit from B up to TB.
 */
using System;

namespace AllShareCore.Util 
{
    /// <summary>
    /// Name : FileSizeConverter
    /// Explain : 파일 사이즈를 사람이 이해하기 쉬운 문장으로 바꾸는 Converter이다.
    /// </summary>
    public class FileSizeConverter
    {
        public static string DoubleToString(double Filesize)
        {
            if (Filesize == 0) return "0B";
            
            foreach (string strExt in EXT)
            {
                // Dividing by 1024 per step, 3000 becomes 2.9296875 at KB and returns "3KB";
                // values reaching TB stay in TB however large, and negatives stay in B.
                if (Filesize < 1024 || EXT[EXT.Length - 1].Equals(strExt))
                {
                    // Math.Round uses banker's rounding, so 1536 bytes (1.5 KB) gives "2KB" and
                    // 2560 bytes (2.5 KB) also gives "2KB".
                    return Math.Round(Filesize, 0).ToString() + strExt;
                }
                Filesize /= 1024;
            }

            return string.Format("0{0}", EXT[0]);
        }

        private static readonly string[] EXT = new string[5] { "B", "KB", "MB", "GB", "TB" };  
    }

}
