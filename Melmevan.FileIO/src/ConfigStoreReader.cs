/*
 * Wraps a ConfigStore with lookup methods that do not throw for missing or malformed entries. Each
 * TryGet variant returns false, leaves a default or null out value and appends a message to an
 * error list, which the caller can read or join after a batch of lookups. The constructor first
 * makes sure a [path] section holds "local" and "app" entries and then calls ExpandKeyValues on
 * the store, so every later read sees the store after that call. Most typed getters go through the
 * generic TryGet, which checks the section and the option before calling the store's read function
 * inside a try/catch. Every path accepted by the file-path lookups is also recorded in
 * InvolvedFilePaths, next to the files passed to CreateFromFiles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Gurock.SmartInspect;

namespace Melmevan.FileIO
{

    public class ConfigStoreReader
    {
        /// <summary>
        /// Option names inside the [path] section: "local" is filled from [IniFiles] Path and "app"
        /// from the executing assembly's directory, in each case only when the option is absent.
        /// </summary>
        private const string KeyLocal = "local";
        private const string KeyApp = "app";
        private const string SecPath = "path";

        /// <summary>
        /// Section and option that give the ini-file location; ConfigureConfigStore turns this
        /// value into the absolute [path] local entry.
        /// </summary>
        private const string SecIni ="IniFiles";
        private const string KeyInipath ="Path";

        private readonly ConfigStore _store;
        /// <summary>
        /// Messages pile up across all lookups; this class only ever adds to the list and never
        /// clears it.
        /// </summary>
        private readonly List<string> _errors;
        /// <summary>
        /// Starts with the files given to CreateFromFiles and then grows with every path accepted
        /// by TryGetFilePath or TryGetFilePaths; duplicates are kept.
        /// </summary>
        private readonly List<string> _involvedFilePaths;

        public ConfigStore Store
        {
            get { return _store; }
        }

        public IReadOnlyList<string> Errors
        {
            // AsReadOnly wraps the live list, so a view taken earlier also shows errors added
            // later.
            get { return _errors.AsReadOnly(); }
        }

        public string StringifiedErrors
        {
            // Gives an empty string when no error has been recorded.
            get { return string.Join("\n", Errors); }
        }

        public IReadOnlyList<string> InvolvedFilePaths
        {
            get { return _involvedFilePaths.AsReadOnly();  }
        }

        public static ConfigStoreReader CreateFromFiles( params string[] filePaths)
        {
            var cs = ConfigStoreFactory.ParseFiles(filePaths);
            var cr = new ConfigStoreReader(cs);
            // The paths are stored as passed, possibly relative, after the constructor has already
            // configured the store.
            cr._involvedFilePaths.AddRange(filePaths);
            return cr;
        }

        /// <summary>
        /// The store is configured before the lists are created, so ConfigureConfigStore must not
        /// call AddError: _errors is still null at that point, which is why it logs through SiAuto
        /// instead.
        /// </summary>
        public ConfigStoreReader(ConfigStore store)
        {
            _store = store;
            ConfigureConfigStore(_store);
            _errors = new List<string>();
            _involvedFilePaths = new List<string>();
        }

        /// <summary>
        /// Changes the given store in place and never overwrites existing [path] entries. When
        /// neither [path] local nor [IniFiles] Path is present, the problem is only logged and no
        /// error is recorded.
        /// </summary>
        protected void ConfigureConfigStore(ConfigStore aStore)
        {
            if (!aStore.HasSection(SecPath))
                aStore.AddSection(SecPath);
            if (!aStore.HasOption(SecPath, KeyLocal))
            {
                if (!aStore.HasOption(SecIni, KeyInipath))
                {
                    var msg = string.Format("ConfigStoreReader.ConfigureConfigStore: The local path for the ini-files should be declared in section [{0}] under key '{1}'.", SecIni, KeyInipath);
                    SiAuto.Main.LogMessage(msg);
                }
                else
                {
                    // A relative value is resolved against the directory of the assembly
                    // containing FilePath; for example "conf" with that directory at D:\app
                    // becomes D:\app\conf.
                    aStore.Set(SecPath, KeyLocal, FilePath.GetAbsolutePath(aStore.Get(SecIni, KeyInipath)));
                }
            }
             
            if (!aStore.HasOption(SecPath, KeyApp))
                aStore.Set(SecPath, KeyApp, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            // Runs last, so the [path] entries added above already exist when the store expands
            // its values.
            aStore.ExpandKeyValues();
        }

        public bool TryGetString(string sectionName, string optionName, out string value)
        {
            return TryGet(sectionName, optionName, (section, option) => _store.Get(section, option), out value);
        }

        public bool TryGetStrings(string sectionName, string optionName, out string[] value)
        {
            return TryGet(sectionName, optionName, (section, option) => _store.GetStrings(section, option), out value);
        }

        /// <summary>
        /// Reads the option as text and parses it separately, so a bad value yields an error that
        /// lists every allowed member name instead of a bare parse message.
        /// </summary>
        public bool TryGetEnum<TEnum>(string sectionName, string optionName, out TEnum value) where TEnum : struct
        {
            string s;
            var r = TryGet(sectionName, optionName, (section, option) => _store.Get(section, option), out s);
            if (r)
            {
                // Enum.TryParse here is case-sensitive and also accepts numeric text, so "7"
                // succeeds even when no member has the value 7.
                bool b = Enum.TryParse<TEnum>(s, out value);
                if (!b)
                    AddError(string.Format("Invalid value in section {0}, option {1}: {2}.", sectionName, optionName, s) + Environment.NewLine + "It must be one of: " + string.Join(", ", Enum.GetNames(typeof(TEnum))));
                return b;
            }
            else
            {
                // A missing section or option has already been recorded by TryGet, so no second
                // message is added here.
                value = default(TEnum);
                return false;
            }
        }

        public bool TryGetDouble(string sectionName, string optionName, out double value)
        {
            return TryGet(sectionName, optionName, (section, option) => _store.GetDouble(section, option), out value);
        }


        public bool TryGetTimeSpan(string sectionName, string optionName, out TimeSpan value)
        {
            return TryGet(sectionName, optionName, (section, option) => _store.GetTimeSpan(section, option), out value);
        }

        public bool TryGetFloat(string sectionName, string optionName, out float value)
        {
            return TryGet(sectionName, optionName, (section, option) => _store.GetFloat(section, option), out  value);
        }

        public bool TryGetByte(string sectionName, string optionName, out byte value)
        {
            return TryGet(sectionName, optionName, (section, option) => _store.GetByte(section, option), out value);
        }

        public bool TryGetInt(string sectionName, string optionName, out int value)
        {
            return TryGet(sectionName, optionName, (section, option) => _store.GetInt(section, option), out value);
        }

        public bool TryGetLong(string sectionName, string optionName, out long value)
        {
            return TryGet(sectionName, optionName, (section, option) => _store.GetLong(section, option), out value);
        }

        public bool TryGetBool(string sectionName, string optionName, out bool value)
        {
            return TryGet(sectionName, optionName, (section, option) => _store.GetBool(section, option), out value);
        }

        /// <summary>
        /// The out table starts as an empty DataTable, so callers get an empty table, never null,
        /// when the section is missing or the store throws. Store exceptions become error messages.
        /// </summary>
        public bool TryGetDataTable(string sectionName, string prefixName, Type[] types, string[] headers, out DataTable value)
        {
            var eval = false;
            value = new DataTable();
            if (!_store.HasSection(sectionName))
            {
                AddError(string.Format("Missing section '{0}'. Cannot read table {1} from section {0} ", sectionName, prefixName));
                return false;
            }
            try
            {
                value = _store.GetDataTable(sectionName, prefixName, types, headers);
                eval = true;
            }
            catch (Exception ex)
            {
                AddError(ex.Message);
            }
            return eval;
        }

        /// <summary>
        /// Same flow as the overload above, but leaves column types and headers to the store's own
        /// GetDataTable overload.
        /// </summary>
        public bool TryGetDataTable(string sectionName, string prefixName, out DataTable value)
        {
            var eval = false;
            value = new DataTable();
            if (!_store.HasSection(sectionName))
            {
                AddError(string.Format("Missing section '{0}'. Cannot read table {1} from section {0} ", sectionName, prefixName));
                return false;
            }
            try
            {
                value = _store.GetDataTable(sectionName, prefixName);
                eval = true;
            }
            catch (Exception ex)
            {
                AddError(ex.Message);
            }
            return eval;
        }

        /// <summary>
        /// On failure the out value is null. With doCheckExists true, an existing directory is
        /// accepted as well as a file; a relative path is checked against the process's current
        /// directory, because it is not made absolute here.
        /// </summary>
        public bool TryGetFilePath(string sectionName, string optionName, out string value, bool doCheckExists= true)
        {
            value = null;
            string p;
            var r = TryGet(sectionName, optionName, (section, option) => _store.Get(section, option), out p);
            if (r)
            {
                if (!doCheckExists || Directory.Exists(p) || File.Exists(p))
                {
                    value = p;
                    // Only paths that pass the check, or that were not checked, are added to
                    // InvolvedFilePaths.
                    _involvedFilePaths.Add(p);
                }
                else
                {
                    AddError(string.Format("File '{2}' does not exist. Cannot read file path from option {1} in section {0}.", sectionName, optionName,p));
                    r = false;
                }
            }
            return r;
        }

        /// <summary>
        /// Splits the option on commas and drops empty entries without trimming them, so
        /// "a.ini,,b.ini" gives {"a.ini", "b.ini"} while "a.ini, b.ini" keeps the leading space in
        /// " b.ini". Unlike TryGetFilePath, only files count as existing here.
        /// </summary>
        public bool TryGetFilePaths(string sectionName, string optionName, out string[] value, bool doCheckExists = true)
        {
            value = null;
            string p;
            var r = TryGet(sectionName, optionName, (section, option) => _store.Get(section, option), out p);
            if (r)
            {
                var ss = p.Split(new char[]{ ','}, StringSplitOptions.RemoveEmptyEntries);
                if (doCheckExists)
                {
                    // Checks every entry instead of stopping at the first miss, so each missing
                    // file gets its own error message.
                    foreach (var s in ss)
                    {
                        if (!File.Exists(s))
                        {
                            AddError(string.Format("File '{2}' does not exist. Cannot read file path from option {1} in section {0}.", sectionName, optionName, s));
                            r = false;
                        }
                    }

                }
                // If any entry is missing, the out value stays null and none of the paths is
                // recorded.
                if (r)
                {
                    value = ss;
                    _involvedFilePaths.AddRange(ss);
                }
            }
            return r;
        }

        /// <summary>
        /// Reads options receiving names of sections containing values
        /// Example:
        /// [section=Exporters]
        /// DataTableA = ExportA ; This is a section with name ExportA
        /// DataTableB = ExportB ; This is a section with name ExportB
        /// Resulting in a list of strings { ExportA, ExportB }
        /// </summary>
        /// <param name="sectionName">The section containing the options referring to sections containing the values</param>
        /// <param name="optionName">The name of the option</param>
        /// <param name="value">The resulting list of section names containing values</param>
        public bool TryGetSectionList(string sectionName, string optionName, out IList<string> value)
        {
            value = null;
            string p;
            var r = TryGet(sectionName, optionName, (section, option) => _store.Get(section, option), out p);
            if (r)
            {
                // Unlike TryGetFilePaths, empty pieces are kept and then trimmed, so "A, ,B"
                // produces an empty name that is checked against the store like any other.
                var sss = p.Split(new[] { ',' });
                var ss = sss.Select(s => s.Trim()).ToArray();
                foreach (var s in ss)
                {
                    if (!_store.HasSection(s))
                    {
                        AddError(string.Format("Section '{2}' does not exist. Cannot reference it " +
                                               " from option {1} in section {0}.", sectionName, optionName, s));
                        r = false;
                    }
                }
                if (r)
                {
                    // The out value is the trimmed array itself, exposed as an IList.
                    value = ss;
                }
            }
            return r;
        }

        /// <summary>
        /// The option's value must name an existing section. It is not trimmed, unlike the names
        /// returned by TryGetSectionList.
        /// </summary>
        public bool TryGetSection(string sectionName, string optionName, out string value)
        {
            value = null;
            string p;
            var r = TryGet(sectionName, optionName, (section, option) => _store.Get(section, option), out p);
            if (r)
            {
                if (!_store.HasSection(p))
                {
                    AddError(string.Format("Section '{2}' does not exist. Cannot reference it " +
                                           " from option {1} in section {0}.", sectionName, optionName, p));
                    r = false;
                }
                else
                {
                    value = p;
                }
            }
            return r;
        }

        /// <summary>
        /// Only the section's presence is checked, and there is no try/catch, so an exception from
        /// GetValues reaches the caller.
        /// </summary>
        public bool TryGetValueList(string sectionName, out string[] values)
        {
            var eval = false;
            values = null;
            if (_store.HasSection(sectionName))
            {
                values = _store.GetValues(sectionName);
                eval = true;
            }
            else
            {
                AddError(string.Format("Missing section '{0}'. Cannot read value list from section {0}", sectionName));
            }
            return eval;
        }

        /// <summary>
        /// Returns option names, not values, whose names start with the prefix. The comparison is
        /// the culture-sensitive, case-sensitive string.StartsWith, and an empty prefix returns
        /// every option.
        /// </summary>
        public bool TryGetOptionList(string sectionName, string optionPrefix, out string[] values)
        {
            var eval = false;
            values = null;
            if (_store.HasSection(sectionName))
            {
                var os = _store.GetOptions(sectionName);
                values = os.Where(s => s.StartsWith(optionPrefix)).ToArray();
                eval = true;
            }
            else
            {
                AddError(string.Format("Missing section '{0}'. Cannot read value list from section {0}", sectionName));
            }
            return eval;
        }

        /// <summary>
        /// Shared lookup path: the section is checked first, then the option, and only then is
        /// readFunction called. Conversion failures thrown by the store therefore become error
        /// messages carrying ex.Message. On any failure the out value is default(TOut): 0, false or
        /// null.
        /// </summary>
        protected bool TryGet<TOut>(string sectionName, string optionName, Func<string,string,TOut> readFunction, out TOut value)
        {
            var eval = false;
            value = default(TOut);
            if (_store.HasSection(sectionName))
            {
                if (_store.HasOption(sectionName, optionName))
                {
                    try
                    {
                        value = readFunction(sectionName, optionName);
                        eval = true;
                    }
                    catch (Exception ex)
                    {
                        AddError(ex.Message);
                    }
                }
                else
                {
                    // Names the expected type through typeof(TOut).Name; for TryGetInt on option
                    // Port in section Net this reads "Missing option 'Port'. Cannot read option
                    // Port from section Net and expected type Int32".
                    AddError(string.Format("Missing option '{1}'. Cannot read option {1} from section {0} " +
                                           "and expected type {2}", sectionName, optionName,typeof(TOut).Name));
                }   
            }
            else
            {
                AddError(string.Format("Missing section '{0}'. Cannot read option {1} from section {0} " + 
                                       "and expected type {2}", sectionName, optionName, typeof(TOut).Name));
            }
            return eval;
        }


        /// <summary>
        /// Public so callers can put their own validation messages into the same list that Errors
        /// and StringifiedErrors report.
        /// </summary>
        public void AddError(string error)
        {
            _errors.Add(error);
        }

    }
}
