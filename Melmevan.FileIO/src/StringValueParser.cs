using System;
using System.Globalization;

namespace Melmevan.FileIO
{
    /// <summary>
    /// Parses text using one format provider. Overloads without a default throw FormatException,
    /// and overloads with a default record whether the default was used.
    /// </summary>
    public class StringValueParser
    {
        private readonly IFormatProvider _format;
        private bool _isDefaultValueTakenInLastOperation;

        public StringValueParser()
        {
            // The invariant culture always reads "." as the decimal separator, whatever culture
            // the machine uses.
            _format = NumberFormatInfo.InvariantInfo;
            IsDefaultValueTakenInLastOperation = false;
        }

        public StringValueParser(IFormatProvider format)
        {
            _format = format;
            IsDefaultValueTakenInLastOperation = false;
        }

        /// <summary>
        /// This is set only by the overloads that take a default; the throwing overloads leave the
        /// earlier value as it was. One instance shared across threads can therefore report another
        /// call's result.
        /// </summary>
        public bool IsDefaultValueTakenInLastOperation
        {
            get => _isDefaultValueTakenInLastOperation;
            private set => _isDefaultValueTakenInLastOperation = value;
        }

        /// <summary>
        /// Parses a byte value and throws an exception if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <returns>the parsed value</returns>
        public byte ToByte(string strValue)
        {
            byte val;
            if (TryParseByte(strValue, out val)) return val;
            throw new FormatException("Could not convert " + strValue + " to byte");
        }

        /// <summary>
        /// Parses a byte value and returns a default value if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the parsed value, or the default value</returns>
        public byte ToByte(string strValue, byte defaultValue)
        {
            IsDefaultValueTakenInLastOperation = false;

            byte val;
            if (!TryParseByte(strValue, out val))
            {
                val = defaultValue;
                IsDefaultValueTakenInLastOperation = true;
            }

            return val;
        }

        /// <summary>
        /// Parses a ushort value and throws an exception if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <returns>the parsed value</returns>
        public ushort ToUshort(string strValue)
        {
            ushort val;
            if (TryParseUshort(strValue, out val)) return val;
            throw new FormatException("Could not convert " + strValue + " to UInt16");
        }

        /// <summary>
        /// Parses a ushort value and returns a default value if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the parsed value, or the default value</returns>
        public ushort ToUshort(string strValue, ushort defaultValue)
        {
            IsDefaultValueTakenInLastOperation = false;

            ushort val;
            if (!TryParseUshort(strValue, out val))
            {
                val = defaultValue;
                IsDefaultValueTakenInLastOperation = true;
            }

            return val;
        }

        /// <summary>
        /// Parses an int value and throws an exception if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <returns>the parsed value</returns>
        public int ToInt(string strValue)
        {
            int val;
            if (TryParseInt(strValue, out val)) return val;
            throw new FormatException("Could not convert " + strValue + " to int");
        }

        /// <summary>
        /// Parses an int value and returns a default value if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the parsed value, or the default value</returns>
        public int ToInt(string strValue, int defaultValue)
        {
            IsDefaultValueTakenInLastOperation = false;

            int val;
            if (!TryParseInt(strValue, out val))
            {
                val = defaultValue;
                IsDefaultValueTakenInLastOperation = true;
            }

            return val;
        }

        /// <summary>
        /// Parses a uint value and throws an exception if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <returns>the parsed value</returns>
        public uint ToUInt(string strValue)
        {
            uint val;
            if (TryParseUint(strValue, out val)) return val;
            throw new FormatException("Could not convert " + strValue + " to UInt32");
        }

        /// <summary>
        /// Parses a uint value and returns a default value if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the parsed value, or the default value</returns>
        public uint ToUInt(string strValue, uint defaultValue)
        {
            IsDefaultValueTakenInLastOperation = false;

            uint val;
            if (!TryParseUint(strValue, out val))
            {
                val = defaultValue;
                IsDefaultValueTakenInLastOperation = true;
            }

            return val;
        }

        /// <summary>
        /// Parses a long value and throws an exception if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <returns>the parsed value</returns>
        public long ToLong(string strValue)
        {
            long val;
            if (TryParseLong(strValue, out val)) return val;
            throw new FormatException("Could not convert " + strValue + " to long");
        }

        /// <summary>
        /// Parses a long value and returns a default value if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the parsed value, or the default value</returns>
        public long ToLong(string strValue, long defaultValue)
        {
            IsDefaultValueTakenInLastOperation = false;

            long val;
            if (!TryParseLong(strValue, out val))
            {
                val = defaultValue;
                IsDefaultValueTakenInLastOperation = true;
            }

            return val;
        }

        /// <summary>
        /// Parses a float value and throws an exception if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <returns>the parsed value</returns>
        public float ToFloat(string strValue)
        {
            try
            {
                return float.Parse(strValue, NumberStyles.Float, _format);
            }
            catch (Exception ex)
            {
                throw new FormatException("Could not convert " + strValue + " to float", ex);
            }
        }

        /// <summary>
        /// Parses a float value and returns a default value if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the parsed value, or the default value</returns>
        public float ToFloat(string strValue, float defaultValue)
        {
            IsDefaultValueTakenInLastOperation = false;

            float val;
            if (!float.TryParse(strValue, NumberStyles.Float, _format, out val))
            {
                val = defaultValue;
                IsDefaultValueTakenInLastOperation = true;
            }

            return val;
        }

        /// <summary>
        /// Parses a double value and throws an exception if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <returns>the parsed value</returns>
        public double ToDouble(string strValue)
        {
            try
            {
                return double.Parse(strValue, NumberStyles.Float, _format);
            }
            catch (Exception ex)
            {
                throw new FormatException("Could not convert " + strValue + " to double", ex);
            }
        }

        /// <summary>
        /// Parses a double value and returns a default value if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the parsed value, or the default value</returns>
        public double ToDouble(string strValue, double defaultValue)
        {
            IsDefaultValueTakenInLastOperation = false;

            double val;
            if (!double.TryParse(strValue, NumberStyles.Float, _format, out val))
            {
                val = defaultValue;
                IsDefaultValueTakenInLastOperation = true;
            }

            return val;
        }

        /// <summary>
        /// Parses a TimeSpan value and throws an exception if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <returns>the parsed value</returns>
        public TimeSpan ToTimeSpan(string strValue)
        {
            try
            {
                // TimeSpan parsing here uses the current culture, not _format, unlike the numeric
                // parsers.
                return TimeSpan.Parse(strValue);
            }
            catch (Exception ex)
            {
                throw new FormatException("Could not convert " + strValue + " to time span", ex);
            }
        }

        /// <summary>
        /// Parses a TimeSpan value and returns a default value if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the parsed value, or the default value</returns>
        public TimeSpan ToTimeSpan(string strValue, TimeSpan defaultValue)
        {
            IsDefaultValueTakenInLastOperation = false;

            TimeSpan val;
            if (!TimeSpan.TryParse(strValue, out val))
            {
                val = defaultValue;
                IsDefaultValueTakenInLastOperation = true;
            }

            return val;
        }

        /// <summary>
        /// Parses a bool value and throws an exception if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <returns>the parsed value</returns>
        public bool ToBool(string strValue)
        {
            bool val;
            if (TryParseBool(strValue, out val)) return val;
            throw new FormatException("Could not convert " + strValue + " to bool");
        }

        /// <summary>
        /// Parses a bool value and returns a default value if the value is not valid
        /// </summary>
        /// <param name="strValue">the string value</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the parsed value, or the default value</returns>
        public bool ToBool(string strValue, bool defaultValue)
        {
            IsDefaultValueTakenInLastOperation = false;

            bool val;
            if (!TryParseBool(strValue, out val))
            {
                val = defaultValue;
                IsDefaultValueTakenInLastOperation = true;
            }

            return val;
        }

        /// <summary>
        /// Tries to determine the expected type and convert it.
        /// </summary>
        /// <param name="strValue">The string value.</param>
        /// <returns>The converted value. The type depends on what can be figured out from 
        /// the string.</returns>
        public object ToGuessedType(string strValue)
        {
            // The order decides the type: "5" becomes int, "5000000000" becomes long, "1.5"
            // becomes float; double is reached only for values beyond float's range. Because "1"
            // and "0" parse as numbers first, they never become bool.
            int iVal;
            if (TryParseInt(strValue, out iVal)) return iVal;
            long lVal;
            if (TryParseLong(strValue, out lVal)) return lVal;
            float fVal;
            if (float.TryParse(strValue, NumberStyles.Float, _format, out fVal)) return fVal;
            double dVal;
            if (double.TryParse(strValue, NumberStyles.Float, _format, out dVal)) return dVal;
            bool bVal;
            if (TryParseBool(strValue, out bVal)) return bVal;
            TimeSpan tsVal;
            // TimeSpan comes before DateTime, so "12:30" becomes a TimeSpan rather than a time of
            // day.
            if (TimeSpan.TryParse(strValue, out tsVal)) return tsVal;
            DateTime dtVal;
            if (DateTime.TryParse(strValue, out dtVal)) return dtVal;
            return strValue;
        }

        public bool TryParse(string strValue, Type type, out object value)
        {
            value = null;
            // Any type not listed below returns false, even if the text is valid.
            if (type == typeof(string))
            {
                // no harm done, as no parse takes place
                value = strValue;
                return true;
            }

            if (type == typeof(byte))
            {
                byte val;
                if (TryParseByte(strValue, out val))
                {
                    value = val;
                    return true;
                }
            }
            else
            if (type == typeof(UInt16))
            {
                ushort val;
                if (TryParseUshort(strValue, out val))
                {
                    value = val;
                    return true;
                }
            }
            else
            if (type == typeof(int))
            {
                Int32 val;
                if (TryParseInt(strValue, out val))
                {
                    value = val;
                    return true;
                }
            }
            else
            if (type == typeof(UInt32))
            {
                uint val;
                if (TryParseUint(strValue, out val))
                {
                    value = val;
                    return true;
                }
            }
            else
            if (type == typeof(long))
            {
                long val;
                if (TryParseLong(strValue, out val))
                {
                    value = val;
                    return true;
                }
            }
            else
            if (type == typeof(float))
            {
                float val;
                if (float.TryParse(strValue, NumberStyles.Float, _format, out val))
                {
                    value = val;
                    return true;
                }
            }
            else
            if (type == typeof(double))
            {
                double val;
                if (double.TryParse(strValue, NumberStyles.Float, _format, out val))
                {
                    value = val;
                    return true;
                }
            }
            else
            if (type == typeof(bool))
            {
                bool val;
                if (TryParseBool(strValue, out val))
                {
                    value = val;
                    return true;
                }
            }
            else
            if (type == typeof(TimeSpan))
            {
                TimeSpan val;
                if (TimeSpan.TryParse(strValue, out val))
                {
                    value = val;
                    return true;
                }
            }
            else
            if (type == typeof(DateTime))
            {
                DateTime val;
                if (DateTime.TryParse(strValue, out val))
                {
                    value = val;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts an array of strings to a typed array
        /// </summary>
        /// <param name="strTable">The string table.</param>
        /// <param name="types">The set of types for the individual columns.
        /// If null, the type will be guessed from the first row with only well defined items.</param>
        /// <returns>the converted strings</returns>
        public object[][] ToObjectTable(string[][] strTable, Type[] types)
        {
            // An empty table throws; a null table throws NullReferenceException at this line.
            if (strTable.Length == 0) throw new FormatException("No table data");

            // When types is null, the number of columns is taken from the first row, and every row
            // must then have exactly that many.
            if (types == null) types = new Type[strTable[0].Length];

            // Guessing happens only when the first entry is null; a partly filled types array
            // keeps its given entries only if the first one is set.
            if (types[0] == null)
            {
                // deduce types from first line of data
                foreach (var firstRow in strTable)
                {
                    // Rows are scanned until one has every cell filled. A cell's type can be
                    // overwritten by a later row, and a column that stays empty in every row keeps
                    // a null type.
                    bool missingValues = false;
                    for (int col = 0; col < types.Length; col++)
                    {
                        var val = firstRow[col];
                        if (string.IsNullOrEmpty(val))
                        {
                            // incomplete row -> take next row
                            missingValues = true;
                        }
                        else
                        {
                            // Guessing can give different types in different rows. For example,
                            // "1" gives int in one row, and if the next row has "2.5" the column
                            // is reset to float.
                            types[col] = ToGuessedType(val).GetType();
                        }
                    }

                    if (!missingValues)
                    {
                        // everything parsed -> stop here
                        break;
                    }
                }
            }

            // convert strings to types
            var objTable = new object[strTable.Length][];
            for (int row = 0; row < objTable.Length; row++)
            {
                if (strTable[row].Length != types.Length) throw new FormatException(
                    string.Format("Column number mismatch in row {0}: actual {1}, expected {2}", row,
                        strTable[row].Length, types.Length));
                objTable[row] = new object[types.Length];
                for (int col = 0; col < types.Length; col++)
                {
                    // An empty cell becomes null, except in string columns, where the original
                    // empty or null string is kept.
                    if (string.IsNullOrEmpty(strTable[row][col])) objTable[row][col] = types[col] == typeof(string) ? strTable[row][col] : null;
                    else if (!TryParse(strTable[row][col], types[col], out objTable[row][col]))
                        throw new FormatException(string.Format("Could not parse item[{0}][{1}] value {2} as type {3}",
                            row, col, strTable[row][col], types[col]));
                }
            }

            return objTable;
        }
        public string FromObject(object obj)
        {
            if (obj is DateTime)
            {
                // to round-trip DateTime values, use "o"
                return ((DateTime)obj).ToString("o", _format);
            }

            if (obj is IConvertible)
            {
                return ((IConvertible)obj).ToString(_format);
            }
            else
            {
                // obj must not be null; null is neither DateTime nor IConvertible, so it reaches
                // obj.ToString().
                return obj.ToString();
            }
        }

        /// <summary>
        /// Accepts "true" and "false" in any case, and also on/off, yes/no and 1/0 regardless of
        /// case.
        /// </summary>
        private bool TryParseBool(string strValue, out bool val)
        {
            val = false;
            if (!bool.TryParse(strValue, out val))
            {
                if (strValue != null) strValue = strValue.ToLower();
                if (strValue == "on" || strValue == "1" || strValue == "yes") val = true;
                else if (strValue == "off" || strValue == "0" || strValue == "no") val = false;
                else return false;
            }
            return true;
        }

        private bool TryParseByte(string strValue, out byte val)
        {
            val = 0;
            if (!byte.TryParse(strValue, NumberStyles.Integer, _format, out val))
            {
                // Plain parsing is tried first. Only a lowercase "0x" prefix is then read as hex,
                // so "0xFF" gives 255, while "0XFF" and "-0x1" fail.
                if (strValue != null && strValue.StartsWith("0x"))
                    return byte.TryParse(strValue.Substring(2), NumberStyles.AllowHexSpecifier, _format, out val);
                return false;
            }
            return true;
        }

        private bool TryParseUshort(string strValue, out ushort val)
        {
            val = 0;
            if (!ushort.TryParse(strValue, NumberStyles.Integer, _format, out val))
            {
                if (strValue != null && strValue.StartsWith("0x"))
                    return ushort.TryParse(strValue.Substring(2), NumberStyles.AllowHexSpecifier, _format, out val);
                return false;
            }
            return true;
        }

        private bool TryParseInt(string strValue, out int val)
        {
            val = 0;
            if (!int.TryParse(strValue, NumberStyles.Integer, _format, out val))
            {
                // Hex input can set the sign bit. For example, "0xFFFFFFFF" gives -1, not a range
                // failure.
                if (strValue != null && strValue.StartsWith("0x"))
                    return int.TryParse(strValue.Substring(2), NumberStyles.AllowHexSpecifier, _format, out val);
                return false;
            }
            return true;
        }

        private bool TryParseUint(string strValue, out uint val)
        {
            val = 0;
            if (!uint.TryParse(strValue, NumberStyles.Integer, _format, out val))
            {
                if (strValue != null && strValue.StartsWith("0x"))
                    return uint.TryParse(strValue.Substring(2), NumberStyles.AllowHexSpecifier, _format, out val);
                return false;
            }
            return true;
        }

        private bool TryParseLong(string strValue, out long val)
        {
            val = 0;
            if (!long.TryParse(strValue, NumberStyles.Integer, _format, out val))
            {
                // As with int, "0xFFFFFFFFFFFFFFFF" gives -1 here.
                if (strValue != null && strValue.StartsWith("0x"))
                    return long.TryParse(strValue.Substring(2), NumberStyles.AllowHexSpecifier, _format, out val);
                return false;
            }
            return true;
        }
    }
}
