/*
 * Picks a caption parser for a media file by replacing the file's extension and probing for
 * caption files with the same base name. The order is .smi, .sami, .srt, then .ttxt or .txt. The
 * first match decides which parser is built and given the handler. When nothing matches, it logs
 * and returns null, so callers must check the result.
 */
using System;
using System.IO;
using AllShare.Media.Player;
using AllShare.Media.CaptionParser.SmiParser;
using AllShare.Media.Util;
using AllShare.Media.CaptionParser.SrtParser;
using AllShare.Media.CaptionParser.TtxtParser;

namespace AllShare.Media.CaptionParser
{
    class CaptionParserFactory
    {
        internal static ICaptionParser CreateCaptionParser(string fileName, CaptionTextChanged handler)
        {
            string DIRECTORY_NAME = "";
            // A null or empty name leaves the base empty, so the probes become bare names such as
            // ".smi", resolved against the current directory.
            if (!String.IsNullOrEmpty(fileName))
            {
                // strip the extension; a name without one is the base as it stands
                int extension = fileName.LastIndexOf('.');
                DIRECTORY_NAME = extension < 0 ? fileName : fileName.Substring(0, extension);
            }

            string smiFile = DIRECTORY_NAME + ".smi";
            string srtFile = DIRECTORY_NAME + ".srt";
            string imsc1File = DIRECTORY_NAME + ".ttxt";
            string imsc1FileExt = DIRECTORY_NAME + ".txt";

            // Order matters: when both movie.smi and movie.srt exist, only the SMI file is used.
            if (File.Exists(smiFile))
            {
                return new SmiCaptionParser(smiFile, handler);
            }
            else if (File.Exists(DIRECTORY_NAME + ".sami"))
            {
                smiFile = DIRECTORY_NAME + ".sami";
                return new SmiCaptionParser(smiFile, handler);
            }
            else if (File.Exists(srtFile))
            {
                return new SrtCaptionParser(srtFile, handler);
            }
            else if (File.Exists(imsc1File) || File.Exists(imsc1FileExt))
            {
                // When both exist, .ttxt wins over .txt.
                return new TtxtCaptionParser(File.Exists(imsc1File) ? imsc1File : imsc1FileExt, handler);
            }
            else
            {
                Util.THNRLogger.Log("[CAPTION PLAYER] Unsupported Caption Format - " + fileName);
                return null;
            }
        }
    }
}
