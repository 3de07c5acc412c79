/*
 * Formats a DateTime as a culture-independent round-trip string using the standard "O" format
 * specifier.
 */
using System.Globalization;

namespace Melmevan.ExtensionMethods
{
    public static class DateTimeExtensionMethods
    {
        public static string ToIsoDateTimeString(this System.DateTime dateTime)
        {
            return dateTime.ToString("O", CultureInfo.InvariantCulture);
        }
    }
}
