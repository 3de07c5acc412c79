using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melmevan.ExtensionMethods
{
    /// <summary>
    /// This class contains extension methods for <see cref="Stream"/> and <see cref="byte"/>[].
    /// </summary>
    public static class StreamExtensionMethods
    {
        /// <summary>
        /// Converts a string to a <see cref="Stream"/> (of type <see cref="MemoryStream"/>).
        /// </summary>
        /// <param name="s">The string to be converted.</param>
        /// <returns>The given string as a stream.</returns>
        public static Stream StringToStream(this string s)
        {
            MemoryStream stream = new MemoryStream();
            byte[] buffer = Encoding.UTF8.GetBytes(s);
            stream.Write(buffer, 0, buffer.Length);
            // Rewinding lets callers read the written bytes from the start.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Converts a <see cref="Stream"/> to a string.
        /// </summary>
        /// <param name="input">The stream to convert.</param>
        /// <returns>The stream as a string.</returns>
        public static string StreamToString(this Stream input)
        {
            // Reading always starts at the beginning regardless of the current position, so the
            // stream must be seekable.
            input.Seek(0, SeekOrigin.Begin);
            
            List<byte> bytes = new List<byte>();
            for (int i = input.ReadByte(); i >= 0; i = input.ReadByte())
            {
                bytes.Add((byte) i);
            }

            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        
        /// <summary>
        /// Converts a <see cref="byte"/>[] to a <see cref="Stream"/> (of type <see cref="MemoryStream"/>).
        /// </summary>
        /// <param name="bytes">The <see cref="byte"/>[] to be converted.</param>
        /// <returns>The given <see cref="byte"/>[] as a stream.</returns>
        public static Stream ByteArrayToStream(this byte[] bytes)
        {
            MemoryStream stream = new MemoryStream();
            // Rewinding after writing lets callers read the written bytes from the start.
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Converts a <see cref="Stream"/> to a <see cref="byte"/>[].
        /// </summary>
        /// <param name="input">The stream to convert.</param>
        /// <returns>The stream as a <see cref="byte"/>[].</returns>
        public static byte[] StreamToByteArray(this Stream input)
        {
            using (var ms = new MemoryStream())
            {
                // Rewinds first so the whole stream is copied, not only what lies after the
                // current position.
                input.Seek(0, SeekOrigin.Begin);
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
