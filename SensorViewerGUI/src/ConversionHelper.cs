/*
 * Hexadecimal text for the register and EEPROM boxes: "0x" followed by a fixed number of digits.
 */
using System;
using System.Globalization;

namespace SensorViewer
{
    public static class ConversionHelper
    {
        /// <summary>
        /// For example 26 with 4 digits gives "0x001A".
        /// </summary>
        public static string IntToHexStr(int aValue, int aNbrOfDigits)
        {
            return "0x" + aValue.ToString("X" + aNbrOfDigits.ToString());
        }

        /// <summary>
        /// Accepts the text with or without the "0x" prefix, e.g. "0x001A" or "1a" give 26.
        /// </summary>
        public static int HexStrToInt(string aHexStr)
        {
            string lDigits = aHexStr.Trim();
            if (lDigits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                lDigits = lDigits.Substring(2);
            return int.Parse(lDigits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
