/*
 * Chooses between UTF-8 and Encoding.Default, the system ANSI code page on .NET Framework, for a
 * file. The whole file is read into memory. UTF-8 is returned when the file starts with the UTF-8
 * byte order mark or when a strict UTF-8 decoder accepts every byte; otherwise the default
 * encoding is returned.
 */
using System;
using System.Text;
using System.IO;
using Gurock.SmartInspect;

namespace Melmevan.FileIO
{
    public class FileEncodingHelper
    {
        public static Encoding GuessFileEncoding(string filePath)
        {
            var eval = Encoding.Default;
            byte[] buffer;
            using (var fs = new FileStream( FilePath.GetAbsolutePath( filePath), FileMode.Open, FileAccess.Read))
            {
                buffer = new byte[fs.Length];
                fs.Read(buffer, 0, (int)fs.Length);
            }
            // Plain ASCII content passes the strict decode, so a pure ASCII file is reported as
            // UTF-8.
            if (CheckBom(buffer) || TryDecodeUsingUtf8(buffer))
            {
                eval = Encoding.UTF8;
            }
            SiAuto.Main.LogDebug(string.Format("The guessed encoding of the file {0} is {1}", filePath, eval));
            return eval;
        }

        private static bool CheckBom(byte[] fileTextBytes)
        {
            return (fileTextBytes.Length >= 3
                    && fileTextBytes[0] == 0xEF
                    && fileTextBytes[1] == 0xBB
                    && fileTextBytes[2] == 0xBF);
        }

        private static bool TryDecodeUsingUtf8(byte[] fileTextBytes)
        {
            // The second argument makes invalid bytes throw DecoderFallbackException, which
            // derives from ArgumentException and so is caught below.
            var utf8Encoding = new UTF8Encoding(false, true);
            var decoder = utf8Encoding.GetDecoder();
            var eval = true;
            // UTF-8 never yields more chars than bytes, so an output buffer as long as the input
            // is always large enough.
            var output = new char[fileTextBytes.Length];
            try
            {
                decoder.GetChars(
                    fileTextBytes,
                    0,
                    fileTextBytes.Length,
                    output,
                    0,
                    true);
            }
            catch (ArgumentException)
            {
                eval = false;
            }
            return eval;
        }
    }

}
