using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using Nini.Config;
using Gurock.SmartInspect;

namespace Melmevan.FileIO {
    /// <summary>
    /// class that maintains a cache of configuration values. Wrapper for Nini Library.
    /// </summary>
    public class ConfigStore
    {
        private IniConfigSource _configSource;
        private readonly StringValueParser _parser;

        /// <summary>
        /// The wrapped ConfigSource.
        /// </summary>
        public IniConfigSource ConfigSource
        {
            get { return _configSource; }
        }

        /// <summary>
        /// Create new ConfigStore
        /// </summary>
        public ConfigStore()
        {
            // Clear must run first: it creates the source that every other member dereferences.
            Clear(); // initialize defaults
            _parser = new StringValueParser();
        }

        /// <summary>
        /// resets the configuration to defaults.
        /// </summary>
        public void Clear()
        {
            _configSource = new IniConfigSource();
            _configSource.CaseSensitive = false;
        }

        /// <summary>
        /// reads one or more ini files in the application directory.
        /// </summary>
        public void Read(params string[] filePaths)
        {
            // Paths resolve against the directory of this assembly's code base, not the current
            // working directory.
            var assemblyDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            ReadFiles(filePaths, assemblyDir, false);
        }

        /// <summary>
        /// reads one or more ini files from a base directory.
        /// </summary>
        public void Read(DirectoryInfo directoryInfo, params string[] filePaths)
        {
            ReadFiles(filePaths, directoryInfo.FullName, false);
        }

        /// <summary>
        /// reads an ini file relative to a base directory.
        /// </summary>
        public void Read(string filePath, DirectoryInfo directoryInfo)
        {
            var filePaths = new[] {filePath};
            ReadFiles(filePaths, directoryInfo.FullName, false);
        }

        /// <summary>
        /// reads textual ini data from textreader.
        /// </summary>
        public void Read(TextReader reader)
        {
            _configSource.Load(reader);
        }

        /// <summary>
        /// reads textual ini-data from a stream.
        /// </summary>
        public void Read(Stream stream)
        {
            _configSource.Load(stream);
        }

        /// <summary>
        /// merges recursively one or more ini files from the application directory.
        /// </summary>
        public void Merge(params string[] filePaths)
        {
            var assemblyDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            ReadFiles(filePaths, assemblyDir, true);
        }

        /// <summary>
        /// expands values containing references to other keys.
        /// </summary>
        public void ExpandKeyValues()
        {
            _configSource.ExpandKeyValues();
        }

        /// <inheritdoc />
        public override String ToString()
        {
            return _configSource.ToString();
        }


        /// <inheritdoc />
        public override bool Equals(Object obj)
        {
            // 1. Usual suspects
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var configStore = obj as ConfigStore;
            return Equals(configStore);
        }


        public bool Equals(ConfigStore configStore)
        {
            // A null configStore argument throws here rather than returning false.
            if (_configSource == null)
            {
                if (configStore._configSource == null)
                    return true;

                return false;
            }

            // Compares section names, option names and values by membership only. Order is
            // ignored; value lists must match in count and contain each other's values.
            var enumerateSections = EnumerateSections().ToArray();
            var enumerateSections1 = configStore.EnumerateSections().ToArray();

            // 2. number of sections
            if (enumerateSections.Count() != enumerateSections1.Count()) return false;

            // 3. sections
            if (enumerateSections.Any(section => !enumerateSections1.Contains(section))) return false;

            foreach (var section in enumerateSections)
            {
                var options = GetOptions(section);
                var options1 = configStore.GetOptions(section);

                // 4. number of options
                if (options.Count() != options1.Count()) return false;

                // 5. options
                if (options.Any(option => !options1.Contains(option))) return false;

                foreach (var option in options)
                {
                    var strings = GetStrings(section, option);
                    var strings1 = configStore.GetStrings(section, option);

                    // 6. values
                    if (strings.Length != strings1.Length) return false;
                    if (strings.Any(s => !strings1.Contains(s)) || strings1.Any(s => !strings.Contains(s))) return false;
                }
            }

            return true;
        }


        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes the section count, which stores that compare equal always share.
            if (_configSource != null)
                return EnumerateSections().Count();

            return 0;
        }


        /// <summary>
        /// Enumerates the sections of the configuration.
        /// </summary>
        public IEnumerable<string> EnumerateSections()
        {
            foreach (IConfig config in _configSource.Configs)
            {
                string sectionName = config.Name;
                yield return sectionName;
            }
        }

        /// <summary>
        /// Returns the sections of the configuration.
        /// </summary>
        public string[] GetSections()
        {
            var enumerateSections = new List<string>(EnumerateSections());

            return enumerateSections.ToArray();
        }

        /// <summary>
        /// Returns the options within the specified section.
        /// </summary>
        public string[] GetOptions(string section)
        {
            IConfig sectionConfig = _configSource.Configs[section];
            return (sectionConfig != null) ? sectionConfig.GetKeys() : new string[0];
        }

        /// <summary>
        /// Returns all values within the specified section.
        /// </summary>
        public string[] GetValues(string section)
        {
            IConfig sectionConfig = _configSource.Configs[section];
            return (sectionConfig != null) ? sectionConfig.GetValues() : new string[0];
        }

        /// <summary>
        /// Returns all values within the specified section filtered by the name of the option.
        /// </summary>
        public string[] GetValues(string section, Regex filter)
        {
            string[] keys = GetOptions(section);

            return (from key in keys where filter.IsMatch(key) select Get(section, key)).ToArray();
        }

        /// <summary>
        /// Returns true if the given section exists.
        /// </summary>
        public bool HasSection(string section)
        {
            return (_configSource.Configs[section] != null);
        }

        /// <summary>
        /// Returns true if the given option exists within the specified section.
        /// </summary>
        public bool HasOption(string section, string option)
        {
            if (HasSection(section))
            {
                return _configSource.Configs[section].Contains(option);
            }

            return false;
        }

        /// <summary>
        /// Returns the option value. If the value does not exist or is empty an empty string is returned.
        /// </summary>
        public string Get(string section, string option)
        {
            // Section and option lookups ignore case because Clear sets CaseSensitive to false.
            // Values are trimmed and HTML-decoded, so "&amp;" is returned as "&". A missing option
            // returns null, not an empty string.
            IConfig sectionConfig = _configSource.Configs[section];
            string ret = (sectionConfig != null) ? sectionConfig.Get(option) : null;

            if (!String.IsNullOrEmpty(ret))
            {
                ret = ret.Trim();
                ret = HttpUtility.HtmlDecode(ret);
            }

            return ret;
        }

        /// <summary>
        /// Returns the option value. If the value does not exist or is empty a FormatException is escalated.
        /// </summary>
        public string GetMandatoryValue(string section, string option)
        {
            EnsureOptionPresent(section, option);
            var value = Get(section, option);
            return value;
        }

        /// <summary>
        /// Ensures the option is defined. If not an exception is thrown.
        /// </summary>
        /// <exception cref="ArgumentException">thrown if the option is not defined.</exception>
        public void EnsureOptionPresent(string section, string option)
        {
            var value = Get(section, option);
            // Only a missing option (null) fails here; an option present with an empty value
            // passes.
            if (value == null)
            {
                throw new ArgumentException(string.Format("Missing mandatory option [{0}].{1}", section, option));
            }
        }

        /// <summary>
        /// Returns the option value. If the value does not exist or is empty the passed default value will be returned instead.
        /// </summary>
        public string Get(string section, string option, string defaultValue)
        {
            // A present but empty value returns "", not the default.
            string ret = Get(section, option);

            if (ret == null)
            {
                ret = defaultValue;
            }

            return ret;
        }

        /// <summary>
        /// Converts the option value to a byte.
        /// </summary>
        public byte GetByte(string section, string option)
        {
            try
            {
                return _parser.ToByte(Get(section, option));
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to a byte.
        /// </summary>
        public byte GetByte(string section, string option, byte defaultValue)
        {
            return _parser.ToByte(Get(section, option), defaultValue);
        }

        /// <summary>
        /// Converts the option value to an ushort.
        /// </summary>
        public ushort GetUshort(string section, string option)
        {
            try
            {
                return _parser.ToUshort(Get(section, option));
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to an ushort.
        /// </summary>
        public ushort GetUshort(string section, string option, byte defaultValue)
        {
            return _parser.ToUshort(Get(section, option), defaultValue);
        }

        /// <summary>
        /// Converts the option value to an int.
        /// </summary>
        public int GetInt(string section, string option)
        {
            try
            {
                return _parser.ToInt(Get(section, option));
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to an int.
        /// </summary>
        public int GetInt(string section, string option, int defaultValue)
        {
            return _parser.ToInt(Get(section, option), defaultValue);
        }

        /// <summary>
        /// Converts the option value to an uint.
        /// </summary>
        public uint GetUint(string section, string option)
        {
            try
            {
                return _parser.ToUInt(Get(section, option));
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to an uint.
        /// </summary>
        public uint GetUint(string section, string option, uint defaultValue)
        {
            return _parser.ToUInt(Get(section, option), defaultValue);
        }

        /// <summary>
        /// Converts the option value to a long.
        /// </summary>
        public long GetLong(string section, string option)
        {
            try
            {
                return _parser.ToLong(Get(section, option));
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to a long.
        /// </summary>
        public long GetLong(string section, string option, long defaultValue)
        {
            return _parser.ToLong(Get(section, option), defaultValue);
        }

        /// <summary>
        /// Converts the option value to a boolean.
        /// </summary>
        public bool GetBool(string section, string option)
        {
            try
            {
                return _parser.ToBool(Get(section, option));
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to a boolean.
        /// </summary>
        public bool GetBool(string section, string option, bool defaultValue)
        {
            return _parser.ToBool(Get(section, option), defaultValue);
        }

        /// <summary>
        /// Converts the option value to a float.
        /// </summary>
        public float GetFloat(string section, string option)
        {
            try
            {
                return _parser.ToFloat(Get(section, option));
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to a float.
        /// </summary>
        public float GetFloat(string section, string option, float defaultValue)
        {
            return _parser.ToFloat(Get(section, option), defaultValue);
        }

        /// <summary>
        /// Converts the option value to a double.
        /// </summary>
        public double GetDouble(string section, string option)
        {
            try
            {
                return _parser.ToDouble(Get(section, option));
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to a double.
        /// </summary>
        public double GetDouble(string section, string option, double defaultValue)
        {
            return _parser.ToDouble(Get(section, option), defaultValue);
        }

        /// <summary>
        /// Converts the option value to a TimeSpan.
        /// </summary>
        public TimeSpan GetTimeSpan(string section, string option)
        {
            try
            {
                return _parser.ToTimeSpan(Get(section, option));
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }



        /// <summary>
        /// Converts the option value to the wanted TEnum.
        /// </summary>
        public TEnum GetEnum<TEnum>(string section, string option, bool ignoreCase = false) where TEnum : struct, IConvertible
        {
            //https://msdn.microsoft.com/de-ch/library/system.enum.parse(v=vs.110).aspx
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            try
            {
                var value = Get(section, option);
                // A missing option passes null to Enum.Parse, which fails and is reported as a
                // FormatException.
                return (TEnum)Enum.Parse(typeof(TEnum), value, ignoreCase);
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to the wanted TEnum.
        /// </summary>
        public object GetEnum(Type tEnum, string section, string option, bool ignoreCase = false)
        {
            // https://msdn.microsoft.com/de-ch/library/system.enum.parse(v=vs.110).aspx
            if (!tEnum.IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            try
            {
                var value = Get(section, option);
                // Enum.Parse already returns a boxed value of tEnum; ChangeType keeps that type.
                return Convert.ChangeType(Enum.Parse(tEnum, value, ignoreCase), tEnum);
            }
            catch (Exception ex)
            {
                throw new FormatException(String.Format("while parsing [{0}].{1}: {2}", section, option, ex.Message), ex);
            }
        }

        /// <summary>
        /// Converts the option value to a TimeSpan.
        /// </summary>
        public TimeSpan GetTimeSpan(string section, string option, TimeSpan defaultValue)
        {
            return _parser.ToTimeSpan(Get(section, option), defaultValue);
        }

        /// <summary>
        /// Converts the option value to an array of strings by splitting it on the comma character. Do not use it if you need a comma within a string itself. In this case escape it with a backslash or split it manually with the GetValues function.
        /// </summary>
        public string[] GetStrings(string section, string option)
        {
            // Reads the raw value itself rather than through Get, so no HTML decoding is applied
            // to list elements.
            IConfig sectionConfig = _configSource.Configs[section];

            var txt = (sectionConfig != null) ? sectionConfig.Get(option) : null;
            if (!string.IsNullOrEmpty(txt))
            {
                txt = txt.Trim();

                // ungültige Listen
                if (txt.StartsWith("{") && txt.IndexOf(',') != -1)
                {
                    txt = txt.Trim('{', '}', '\'', ' ');

                    // Elemente haben Komma (mit '\' escaped)
                    if (txt.Contains("\\,"))
                    {
                        // Splits only on commas not preceded by a backslash; "a\,b,c" gives "a,b"
                        // and "c".
                        var splitted = Regex.Split(txt, "(?<!\\\\)\\,");
                        for (int i = 0; i < splitted.Length; i++)
                        {
                            splitted[i] = splitted[i].Replace("\\,", ",").Trim('\'', ' ');
                        }

                        return splitted;
                    }
                    else   // einfache Liste
                    {
                        var splitted = txt.Split(',');
                        for (int i = 0; i < splitted.Length; i++)
                        {
                            splitted[i] = splitted[i].Trim('\'', ' ');
                        }

                        return splitted;
                    }
                }
                else
                {
                    // Elemente haben Komma (mit '\' escaped)
                    if (txt.Contains("\\,"))
                    {
                        var splitted = Regex.Split(txt, "(?<!\\\\)\\,");
                        for (int i = 0; i < splitted.Length; i++)
                        {
                            splitted[i] = splitted[i].Replace("\\,", ",").Trim();
                        }

                        return splitted;
                    }
                    else   // einfache Liste
                    {
                        var splitted = txt.Split(',');
                        for (int i = 0; i < splitted.Length; i++)
                        {
                            splitted[i] = splitted[i].Trim();
                        }

                        return splitted;
                    }
                }
            }

            // A missing section, missing option or empty value all yield an empty array, never
            // null.
            return new string[0];
        }

        /// <summary>
        /// Mimics a csv-table by collecting option names with a common prefix as rows, then splitting each line by a comma into columns. Sorts the options by option names after the prefix.
        /// </summary>
        public string[][] GetStringTable(string section, string prefix)
        {
            List<string> options = new List<string>();
            string[] option = GetOptions(section);
            foreach (string item in option)
            {
                if (item.StartsWith(prefix))
                {
                    options.Add(item);
                }
            }

            options.Sort(new PrefixNumberComparer(prefix));

            string[][] ret = new string[options.Count][];
            int j = 0;
            foreach (string item in options)
            {
                ret[j++] = GetStrings(section, item);
            }

            return ret;
        }

        /// <summary>
        /// Similar to GetStringTable, but converts the columns to the given types.
        /// </summary>
        public object[][] GetObjectTable(string section, string prefix, Type[] types)
        {
            return _parser.ToObjectTable(GetStringTable(section, prefix), types);
        }

        /// <summary>
        /// Converts a csv-table into a datatable.
        /// </summary>
        public DataTable GetDataTable(string section, string prefix)
        {
            return GetDataTable(section, prefix, false);
        }

        /// <summary>
        /// Converts a csv-table into a datatable.
        /// </summary>
        public DataTable GetDataTable(string section, string prefix, bool allowExploded)
        {
            DataTable dataTable = null;

            if (allowExploded)
            {
                string[] options = GetOptions(section);
                object[] value = new object[options.Length];
                // Exploded form applies only when no option starts with prefix: each option
                // becomes a column, typed by guessing from its value, in a single row. Otherwise,
                // or when allowExploded is false, the prefixed table form is used.
                if (!options.Any(o => o.StartsWith(prefix)))
                {
                    dataTable = new DataTable(section);
                    for (int i = 0; i < options.Length; i++)
                    {
                        value[i] = this._parser.ToGuessedType(Get(section, options[i]));
                        DataColumn dataColumn = new DataColumn
                        {
                            DataType = value[i].GetType(),
                            ColumnName = options[i]
                        };
                        dataTable.Columns.Add(dataColumn);
                    }

                    DataRow dataRow = dataTable.NewRow();
                    for (int j = 0; j < value.Length; j++)
                    {
                        dataRow[j] = (value[j] ?? DBNull.Value);
                    }

                    dataTable.Rows.Add(dataRow);
                }
            }

            if (dataTable == null)
            {
                dataTable = GetDataTable(section, prefix, null,null);
            }

            return dataTable;
        }

        /// <summary>
        /// Converts a csv-table into a datatable.
        /// </summary>
        public DataTable GetDataTable(string section, string prefix, Type[] types, string[] headers)
        {
            string[][] table = GetStringTable(section, prefix);
            // An empty table is an error, not an empty DataTable, because the column count is
            // taken from the first row.
            if (table.Length == 0)
            {
                throw new FormatException(
                  String.Format("No table data. Section={0}, Prefix={1}", section, prefix));
            }

            if (types == null)
            {
                // Without types, an array of null types sized by the first row is passed to the
                // parser.
                types = new Type[table[0].Length];
            }

            object[][] objTable;
            try
            {
                objTable = this._parser.ToObjectTable(table, types);
            }
            catch (Exception ex)
            {
                throw new FormatException(
                  String.Format("while parsing table {1} in [{0}]: {2}",
                                section,
                                prefix, ex.Message), ex);
            }

            // Header lookup order: explicit argument, then a Headers option, then the first option
            // whose name starts with "//", else generated names f0, f1, ...
            if (headers == null)
            {
                if (HasOption(section, "Headers"))
                {
                    headers = GetStrings(section, "Headers");

                    for (int i = 0; i < headers.Length; i++)
                    {
                        headers[i] = headers[i].Trim();
                    }
                }
                else
                {
                    foreach (var option in GetOptions(section))
                    {
                        if (option.StartsWith("//"))
                        {
                            headers = GetStrings(section, option);
                            break;
                        }
                    }
                } 
            }

            if (headers == null)
            {
                headers = new string[objTable[0].Length];
                for (int i = 0; i < headers.Length; ++i)
                {
                    headers[i] = String.Format("f{0}", i);
                }
            }
            else if (headers.Length != objTable[0].Length)
            {
                throw new FormatException(string.Format(
                  "while parsing table {1} in [{0}]: number of columns {2}, expected {3}", section, prefix, objTable[0].Length, headers.Length));
            }

            // Now that we have the data & the headers, we can create the DataTable.
            DataTable dataTable = new DataTable(section);
            for (int c = 0; c < headers.Length; c++)
            {
                var dataColumn = new DataColumn();
                dataColumn.DataType = types[c];
                dataColumn.ColumnName = headers[c];
                dataTable.Columns.Add(dataColumn);
            }

            foreach (var objs in objTable)
            {
                DataRow dataRow = dataTable.NewRow();
                for (int r = 0; r < headers.Length; r++)
                {
                    dataRow[r] = objs[r] ?? DBNull.Value;
                }

                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// Sets the value of an existing option.
        /// </summary>
        public void Set(string section, string option, string value)
        {
            IConfig sectionConfig = _configSource.Configs[section];
            if (sectionConfig != null)
            {
                sectionConfig.Set(option, value);
            }
        }

        /// <summary>
        /// Reads a value from an optional subsection. If the option is not present in the subsection the value from the main section is returned. The optional subsection names allow for user specific section of the main section. 
        /// </summary>
        /// <param name="section">Name of the Main Section</param>
        /// <param name="subSection">Name of the sub Section; e.g. username</param>
        /// <param name="option"> Option in the main section</param>
        /// <param name="defaultValue">default value if option cannot be found</param>
        public T GetFallbackValue<T>(string section, string subSection, string option, T defaultValue) where T : IConvertible
        {
            // The default is rendered invariantly so it round-trips through the Convert.ChangeType
            // call below. A null default becomes "", which then fails conversion for non-string
            // types unless a section supplies a value.
            string ret;
            if (defaultValue == null)
            {
                ret = string.Empty;
            }
            else
            {
                ret = defaultValue.ToString(CultureInfo.InvariantCulture);
            }

            if (HasSection(section))
            {
                ret = Get(section, option, ret);
            }

            bool subSectionFound = false;
            // The subsection is named "section.subSection" and is read after the main section, so
            // its value wins. If it lacks the option, the value from the main section or the
            // default carries through.
            if (HasSection(section + "." + subSection))
            {
                ret = Get(section + "." + subSection, option, ret);
                subSectionFound = true;
            }

            T retVal;
            try
            {
                // Convert.ChangeType uses the invariant culture, matching how the default was
                // written.
                retVal = (T)Convert.ChangeType(ret.Trim(), typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                var section1 = subSectionFound ? section + "." + subSection : section;
                var error = string.Format("GetFallbackValue: Invalid value in the configuration for option [{0}].{1}: {2}", section1, option, ret);
                SiAuto.Main.LogException(error, ex);
                throw new FormatException(error, ex);
            }

            return retVal;
        }

        /// <summary>
        /// Sets a complete table in csv format.
        /// </summary>
        public void Set(string section, string prefix, DataTable table)
        {
            // The section is created first because Set(string, string, string) silently ignores
            // missing sections.
            if (!HasSection(section))
            {
                AddSection(section);
            }

            string[] headers = new string[table.Columns.Count];
            for (int c = 0; c < headers.Length; ++c)
            {
                headers[c] = table.Columns[c].ColumnName;
            }
            // Headers are written under "Headers", which GetDataTable reads back. Rows are named
            // prefix0, prefix1, ...; stale rows beyond the new count are not removed.
            this.Set(section, "Headers", String.Join(",", headers));

            string[] row = new string[table.Columns.Count];
            for (int r = 0; r < table.Rows.Count; ++r)
            {
                for (int c = 0; c < row.Length; ++c)
                {
                    row[c] = _parser.FromObject(table.Rows[r][c]);
                }
                Set(section, prefix + r, String.Join(",", row));
            }
        }

        /// <summary>
        /// Sets the value of an existing option.
        /// </summary>
        public void Set(string section, string option, object value)
        {
            Set(section, option, _parser.FromObject(value));
        }

        /// <summary>
        /// Sets the value of an existing option.
        /// </summary>
        public void SetHex(string section, string option, long value)
        {
            // Writes lowercase hex with a 0x prefix; 255 becomes "0x ff" without the space, i.e.
            // "0xff". Negative values use two's-complement digits.
            Set(section, option, "0x" + value.ToString("x"));
        }

        /// <summary>
        /// Removes an option from the configuration
        /// </summary>
        public void RemoveOption(string section, string option)
        {
            IConfig sectionConfig = _configSource.Configs[section];
            if (sectionConfig != null)
            {
                sectionConfig.Remove(option);
            }
        }

        /// <summary>
        /// Adds a new section to the configuration
        /// </summary>
        public void AddSection(string section)
        {
            _configSource.AddConfig(section);
        }

        /// <summary>
        /// Removes a section from the configuration
        /// </summary>
        public void RemoveSection(string section)
        {
            ConfigCollection configCollection = _configSource.Configs;
            IConfig sectionConfig = configCollection[section];
            if (sectionConfig != null)
            {
                configCollection.Remove(sectionConfig);
            }
        }

        /// <summary>
        /// Save the current configuration to file.
        /// </summary>
        public void Save(string path)
        {
            _configSource.Save(path);
        }

        /// <summary>
        /// Save the current configuration to the path it was loaded from.
        /// </summary>
        public void Save()
        {
            _configSource.Save();
        }

        /// <summary>
        /// Save the current configuration to the given stream.
        /// </summary>
        public void Save(Stream stream)
        {
            _configSource.Save(stream);
        }

        /// <summary>
        /// Save the current configuration to the given TextWriter.
        /// </summary>
        public void Save(TextWriter writer)
        {
            _configSource.Save(writer);
        }

        /// <summary>
        /// merges this ConfigStore with another one
        /// </summary>
        /// <param name="storeToAdd"></param>
        public void Add(ConfigStore storeToAdd)
        {
            SiAuto.Main.LogWarning("Two ConfigStores are merged");

            // Merging adds the other store's sections and keys to this one.
            this._configSource.Merge(storeToAdd.ConfigSource);
        }

        /// <summary>
        /// Loads or merges each path in turn; relative paths are resolved against baseDir. A
        /// missing file throws FileNotFoundException, so files read before it stay loaded and
        /// includes are not processed. In read mode only the first existing file replaces the
        /// current source via Load; every later file is merged on top of it.
        /// </summary>
        private void ReadFiles(IEnumerable<string> filePaths, string baseDir, bool merge)
        {
            string firstFileName = null;
            foreach (string filePath in filePaths)
            {
                String absoluteFilePath = Path.IsPathRooted(filePath) ? filePath : Path.Combine(baseDir, filePath);

                if (File.Exists(absoluteFilePath))
                {
                    try
                    {
                        // Load here resets the source to this file, so a second Read call discards
                        // earlier settings unless merge is true.
                        if ((firstFileName == null) && !merge)
                        {
                            SiAuto.Main.LogDebug(String.Format(CultureInfo.InvariantCulture, @"ConfigStore.ReadFiles(): loading '{0}'.", absoluteFilePath));
                            _configSource.Load(absoluteFilePath);
                        }
                        else
                        {
                            SiAuto.Main.LogDebug(String.Format(CultureInfo.InvariantCulture, @"ConfigStore.ReadFiles(): merging '{0}'.", absoluteFilePath));
                            this._configSource.Merge(new IniConfigSource(absoluteFilePath));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Wraps any load or parse failure so the caller sees which file failed;
                        // the inner exception is kept.
                        throw new FormatException(
                          string.Format("beim Lesen der Datei {0}: {1}", absoluteFilePath, ex.Message), ex);
                    }
                    if (firstFileName == null)
                    {
                        firstFileName = absoluteFilePath;
                    }
                }
                else
                {
                    throw new FileNotFoundException(string.Format("INI-file {0} not found",
                      absoluteFilePath));
                }
            }

            // Includes are resolved only after a plain read, relative to the directory of the
            // first file. Merged files, including the included ones themselves, never trigger
            // another include pass, so includes do not nest.
            if ((firstFileName != null) && !merge)
            {
                this.HandleIncludes(Path.GetDirectoryName(firstFileName));
            }
        }

        /// <summary>
        /// Every option in the Includes section is taken as a file path, ordered by the number
        /// after "File", so File2 comes before File10. Included files are merged, and later ones
        /// override earlier ones.
        /// </summary>
        private void HandleIncludes(string baseDir)
        {
            if (this.HasSection("Includes"))
            {
                List<String> files = new List<string>(this.GetOptions("Includes"));
                files.Sort(new PrefixNumberComparer("File"));
                List<string> allFiles = new List<string>();
                foreach (string item in files)
                {
                    allFiles.Add(this.Get("Includes", item));
                }

                ReadFiles(allFiles, baseDir, true);
            }
        }

        private class PrefixNumberComparer : IComparer<string>
        {
            private readonly string _prefix;

            public PrefixNumberComparer(string prefix)
            {
                this._prefix = prefix;
            }

            /// <summary>
            /// Nulls sort first. When both names are longer than the prefix and the rest parses as
            /// an int, they compare numerically: "Row2" &lt; "Row10". Otherwise the comparison
            /// falls back to culture-sensitive string order, so mixed names can sort
            /// inconsistently.
            /// </summary>
            public int Compare(string lhs, string rhs)
            {
                if (lhs == null)
                {
                    return ((rhs == null) ? 0 : (-1));
                }
                else if (rhs == null)
                {
                    return 1;
                }
                else
                {
                    int left, right;
                    // The prefix is not checked, only its length is skipped; callers pass names
                    // that already start with it.
                    if ((lhs.Length > this._prefix.Length) &&
                        (rhs.Length > this._prefix.Length) &&
                        Int32.TryParse(lhs.Substring(this._prefix.Length), out left) &&
                        Int32.TryParse(rhs.Substring(this._prefix.Length), out right))
                    {
                        return left.CompareTo(right);
                    }
                    else
                    {
                        return lhs.CompareTo(rhs);
                    }
                }
            }
        }
    }
}
