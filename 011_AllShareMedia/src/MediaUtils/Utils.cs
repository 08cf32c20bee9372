/*
 * Static helpers for media files. They classify a path by its upper-cased extension against fixed
 * lists, build a file name that doesn't collide with an existing one, format durations through the
 * Bass library, find a subtitle beside a media file, and delete files on a background thread. For
 * deletion, a RemoveFileInfo is handed to a new thread, which retries once per second up to its
 * TTL count.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using Un4seen.Bass;

namespace AllShare.Media.MediaUtils
{
    public static class Utils
    {
        private static string[] ImageSupportedTypes = new string[] {
            ".JPG", ".JPEG", ".GIF", ".PNG", ".BMP", ".WBMP",
            ".JPEG_SM", ".JPEG_SM_ICO", ".JPEG_LRG", ".JPEG_LRG_ICO", ".JPEG_MED", ".JPEG_TN" };
      
        private static string[] VideoSupportedTypes = new string[] {
            ".MP4", ".3GPP", ".3GP", ".SKM", ".K3G",
            ".AVI", ".WMV", ".ASF", ".MKV", ".DIVX", ".MPG", ".MPEG",
            ".MPEG_PS_NTSC", ".MPEG_PS_PAL"
        };


        private static string[] SoundSupportedTypes = new string[] {
            ".MP3", ".AAC", ".OGG", ".WMA", ".M4A", ".AMR", ".ASF", ".QCP", ".LPCM"
        };

        private static string[] DOCSupportedTypes = new string[] {
            ".PPT", ".PPTX", ".DOC", ".DOCX", ".XLS", ".XLSX", ".PDF", ".TXT"
        };

        public static MediaType GetMediaType(string filePath)
        {
            // The extension includes the dot, e.g. ".mp4" becomes ".MP4", so it matches the list
            // entries directly; a path with no extension gives an empty string and ends as
            // UNKNOWN.
            string ext = Path.GetExtension(filePath);
            ext = ext.ToUpper();

            // ".ASF" is in both the video and the sound lists, and video is checked first, so ASF
            // files are classed as VIDEO.
            if (VideoSupportedTypes.Contains(ext)) return MediaType.VIDEO;
            if (SoundSupportedTypes.Contains(ext)) return MediaType.AUDIO;
            if (ImageSupportedTypes.Contains(ext)) return MediaType.IMAGE;
            if (DOCSupportedTypes.Contains(ext)) return MediaType.DOC;

            return MediaType.UNKNOWN;
        }
        
        public static string GetUniFileName(string filePath)
        {
            string ext = Path.GetExtension(filePath);
            string name = RemvInvldCharForFileName(Path.GetFileNameWithoutExtension(filePath));
            string outputFolder = Path.GetDirectoryName(filePath);

            string temp = name;
            int suffixNum = 0;
            // For an existing "clip.mp4" this tries "clip0.mp4", then "clip1.mp4" and so on,
            // returning the first free name; the base name is also sanitized, so the result can
            // differ even without a collision.
            while (File.Exists(Path.Combine(outputFolder, string.Format("{0}{1}", temp, ext))))
            {
                temp = string.Format("{0}{1}", name, suffixNum++);
            }
            name = temp;

            return Path.Combine(outputFolder, string.Format("{0}{1}", name, ext));
        }

        public static string RemvInvldCharForFileName(string filename)
        {
            // Each character the platform forbids in file names becomes '_', e.g. "a:b" gives
            // "a_b" on Windows.
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                filename = filename.Replace(invalidChar, '_');
            }
            return filename;
        }

        public static string SecondToTimeString(long seconds)
        {
            TimeSpan span = TimeSpan.FromSeconds(seconds);
            // 3700 seconds has an hours part of 1, so it takes the HHMMSS format; 125 seconds
            // takes MMSS.
            if (span.Hours > 0)
                return string.Format("{0:#0.00}", Un4seen.Bass.Utils.FixTimespan(seconds, "HHMMSS"));

            return string.Format("{0:#0.00}", Un4seen.Bass.Utils.FixTimespan(seconds, "MMSS"));
        }


        public static string FindSubtitle(string strPath)
        {
            string suPath = "";
            // The dot is kept, so "movie.avi" gives "movie." and the extensions below are appended
            // directly; with no dot the index is -1 + 1 = 0 and the key is empty.
            string keyPath = strPath.Substring(0, strPath.LastIndexOf(".") + 1);
            string[] Find = { "srt", "sub", "smi", "psb", "ssa", "ass", "idx", "usf", "xss", "txt", "ssf" };

            // The first extension in list order that exists wins; an empty string means no
            // subtitle was found.
            for (int i = 0; i < Find.Length; i++)
            {
                string subExt = Find[i];
                string subPath = keyPath + subExt;
                if (File.Exists(subPath))
                {
                    suPath = subPath;
                    break;
                }

            }
            return suPath;

        }
        public static void RemoveFileAsync(string filePath)
        {
            RemoveFileAsync(filePath, 3);
        }
        public static void RemoveFileAsync(string filePath, int liveSecond)
        {
            // A TTL below 1 is raised to 1, so at least one delete attempt is made; the
            // one-argument overload gives three.
            if (liveSecond < 1)
                liveSecond = 1;

            RemoveFileInfo info = new RemoveFileInfo() { FilePath = filePath, TTL = liveSecond };
            (new Thread(new ParameterizedThreadStart(RemoveFileThreadProc))).Start(info);
        }
        private static void RemoveFileThreadProc(object arg)
        {
            if (!(arg is RemoveFileInfo))
                return;

            RemoveFileInfo info = arg as RemoveFileInfo;
            // The file is checked once, when the thread starts; if it is missing then, nothing is
            // tried.
            if (!File.Exists(info.FilePath))
                return;

            int i = 0;

            for (i = 0; i < info.TTL; i++)
            {
                try
                {
                    // A failed delete waits a second and retries; success stops the loop. After
                    // TTL failures the file stays and no error reaches the caller.
                    File.Delete(info.FilePath);
                }
                catch
                {
                    Thread.Sleep(1000);
                    continue;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Carries the path and the attempt count to the deletion thread as its single object argument.
    /// </summary>
    class RemoveFileInfo
    {
        public string FilePath;
        public int TTL;
    }
}
