/*
 * Removes trailing fractional zeros from a decimal by round-tripping it through its
 * invariant-culture string.
 */
using System.Globalization;

namespace Melmevan.ExtensionMethods
{
    public static class DecimalExtensionMethods
    {
        public static decimal TrimEndZeros(this decimal d)
        {
            var s = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
            var sd = d.ToString(CultureInfo.InvariantCulture);
            // Whole numbers have no separator and are returned unchanged, so 100 keeps its zeros.
            if (!sd.Contains(s)) return d;

            // For example, 2.50 becomes "2.5", and 2.00 becomes "2.", which parses back as 2.
            sd = sd.TrimEnd('0');
            var result = decimal.Parse(sd, CultureInfo.InvariantCulture);
            return result;
        }
    }
}
