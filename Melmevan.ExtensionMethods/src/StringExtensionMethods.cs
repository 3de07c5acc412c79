using System;
using System.IO;
using System.Linq;
using System.Text;
using Gurock.SmartInspect;

namespace Melmevan.ExtensionMethods
{
    /// <summary>
    /// Extension methods for the String class
    /// </summary>
    public static class StringExtensionMethods
    {
        /// <summary>
        /// Is the given string an Ascii string?
        /// </summary>
        /// <param name="str">The string to inspect</param>
        /// <returns>True if all the chars in the string are a part of the Ascii character set, 
        /// returns false otherwise</returns>
        public static bool IsAscii(this String str)
        {
            // Any char above 127 is outside ASCII; an empty string counts as ASCII.
            return !str.Any(ch => ch > 127);
        }

        /// <summary>
        /// Converts the string to a stream
        /// </summary>
        /// <param name="str">String to be converted</param>
        /// <param name="encoding">The encoding used for the stream</param>
        /// <returns></returns>
        public static MemoryStream ToStream(this string str, Encoding encoding)
        {
            MemoryStream stream = new MemoryStream();
            // The writer is flushed but not disposed, since disposing it would also close the
            // returned stream.
            StreamWriter sw = new StreamWriter(stream, encoding);
            sw.Write(str);
            sw.Flush();
            // Rewinding lets the caller read from the start; some encodings write a byte-order
            // mark before the text.
            stream.Position = 0;
            return stream;
        }


        /// <summary>
        /// Tries to convert a string to an enum
        /// </summary>
        /// <typeparam name="TEnum">Enum type</typeparam>
        /// <param name="valueToParse">String to be converted</param>
        /// <param name="ignoreCase">Ignore the case of all characters</param>
        /// <returns>The converted enum</returns>
        /// <exception cref="ArgumentException">Thrown, if the value cannot be converted</exception>
        public static TEnum ParseToEnum<TEnum>(this string valueToParse, bool ignoreCase = true) where TEnum : struct
        {
            // TryParse also accepts numeric strings, including numbers that match no named member.
            if (!Enum.TryParse(valueToParse, ignoreCase, out TEnum b))
            {
                throw new ArgumentException($"Not possible to convert '{valueToParse}' to enum of type {typeof(TEnum)}");
            }

            return b;
        }

        /// <summary>
        /// Tries to convert a string to an enum
        /// </summary>
        /// <typeparam name="TEnum">Enum type</typeparam>
        /// <param name="valueToParse">String to be converted</param>
        /// <param name="ignoreCase">Ignore the case of all characters</param>
        /// <param name="defaultValue">Is returned on error</param>
        /// <returns>The converted enum, or the given defaultValue parameter, if the string is invalid</returns>
        public static TEnum ParseToEnum<TEnum>(this string valueToParse, bool ignoreCase, TEnum defaultValue)
            where TEnum : struct
        {
            TEnum b = defaultValue;
            try
            {
                // Only ArgumentException is caught, which is what the overload above throws when
                // parsing fails.
                b = valueToParse.ParseToEnum<TEnum>(ignoreCase);
            }
            catch (ArgumentException e)
            {
                // Failure is logged through SmartInspect and then defaultValue is returned.
                SiAuto.Main.LogException($"Not possible to convert '{valueToParse}' to enum of type {defaultValue.GetType()}", e);
            }

            return b;
        }
    }
}
