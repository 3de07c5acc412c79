/*
 * Reads typed settings from INI configuration through the Nini library and builds one
 * configuration source out of several INI files. SectionExists and KeyExists feed
 * KeyExistsInSection, whose out-parameter overload hands the found section to the KeyTo* readers.
 * Each reader returns the caller's default when the source is null, the section or key is missing,
 * or the conversion throws. The two MergeFiles overloads load the first file as the base and merge
 * each later file that exists into it, logging and skipping missing ones. The class holds no
 * fields, so calls share no state and need no order.
 */
using Gurock.SmartInspect;
using Nini.Config;
using System;
using System.IO;
using System.Resources;
using static Gurock.SmartInspect.SiAuto;

namespace Melmevan.FileIO
{
    /// <summary>
    /// The second argument false makes use of this class a compiler warning, not an error, so
    /// existing callers still build.
    /// </summary>
    [Obsolete("Use Melmevan.FileIO.ConfigStore instead", false)]
    public static class NINIHelper
    {
        public static bool KeyExists(IConfig aSection, string aKeyName)
        {
            bool result = false;

            // A null section gives false instead of an exception, so a lookup result can be passed
            // straight in.
            if (aSection != null)
                result = aSection.Contains(aKeyName);
            return result;
        }

        public static bool SectionExists(IConfigSource aSource, string aSectionName)
        {
            bool result = false;

            // An unknown section is recognised by the Configs indexer returning null.
            if (aSource != null)
                result = (aSource.Configs[aSectionName] != null) ? true : false;
            return result;
        }

        public static bool KeyExistsInSection(IConfigSource aSource, string aSectionName, string aKeyName)
        {
            bool result = false;
            // SectionExists has already ruled out a null source, so the indexer below is only
            // reached with a non-null source.
            if (SectionExists(aSource, aSectionName))
            {
                IConfig section = aSource.Configs[aSectionName];
                result = KeyExists(section, aKeyName);
            }
            return result;
        }

        /// <summary>
        /// The section is returned through the out parameter so callers avoid a second lookup. It
        /// is null when the section is missing, but it is set when the section exists and only the
        /// key is absent.
        /// </summary>
        public static bool KeyExistsInSection(IConfigSource aSource, string aSectionName, string aKeyName, out IConfig aSection)
        {
            bool result = false;
            aSection = null;
            if (SectionExists(aSource, aSectionName))
            {
                aSection = aSource.Configs[aSectionName];
                result = KeyExists(aSection, aKeyName);
            }

            return result;
        }

        public static int KeyToInt(IConfigSource aSource, string aSectionName, string aKeyName, int aDefault)
        {
            // Starts at the default, so a missing section or key returns aDefault without calling
            // GetInt.
            int result = aDefault;
            IConfig section;
            if (KeyExistsInSection(aSource, aSectionName, aKeyName, out section))
            {
                // Any exception thrown by the conversion is swallowed and aDefault is returned
                // instead.
                try
                {
                    result = section.GetInt(aKeyName, aDefault);
                }
                catch (Exception)
                {
                    result = aDefault;
                }
            }
            return result;
        }

        public static long KeyToLong(IConfigSource aSource, string aSectionName, string aKeyName, long aDefault)
        {
            // Same flow as KeyToInt, for 64-bit values read with GetLong.
            long result = aDefault;
            IConfig section;
            if (KeyExistsInSection(aSource, aSectionName, aKeyName, out section))
            {
                try
                {
                    result = section.GetLong(aKeyName, aDefault);
                }
                catch (Exception)
                {
                    result = aDefault;
                }
            }
            return result;
        }

        public static bool KeyToBool(IConfigSource aSource, string aSectionName, string aKeyName, bool aDefault)
        {
            bool result = aDefault;
            IConfig section;
            // The key is already known to exist here, so the default passed to GetBoolean only
            // matters inside Nini; a failed conversion still ends in aDefault through the catch.
            if (KeyExistsInSection(aSource, aSectionName, aKeyName, out section))
            {
                try
                {
                    result = section.GetBoolean(aKeyName, aDefault);
                }
                catch (Exception)
                {
                    result = aDefault;
                }
            }
            return result;
        }

        public static string KeyToString(IConfigSource aSource, string aSectionName, string aKeyName, string aDefault)
        {
            string result = aDefault;
            IConfig section;
            // For strings the catch covers only exceptions from the lookup itself, since no number
            // conversion takes place.
            if (KeyExistsInSection(aSource, aSectionName, aKeyName, out section))
            {
                try
                {
                    result = section.GetString(aKeyName, aDefault);
                }
                catch (Exception)
                {
                    result = aDefault;
                }
            }
            return result;
        }

        public static double KeyToDouble(IConfigSource aSource, string aSectionName, string aKeyName, double aDefault)
        {
            double result = aDefault;
            IConfig section;
            if (KeyExistsInSection(aSource, aSectionName, aKeyName, out section))
            {
                try
                {
                    result = section.GetDouble(aKeyName, aDefault);
                }
                catch (Exception)
                {
                    result = aDefault;
                }
            }
            return result;
        }

        public static float KeyToFloat(IConfigSource aSource, string aSectionName, string aKeyName, float aDefault)
        {
            float result = aDefault;
            IConfig section;
            if (KeyExistsInSection(aSource, aSectionName, aKeyName, out section))
            {
                try
                {
                    result = section.GetFloat(aKeyName, aDefault);
                }
                catch (Exception)
                {
                    result = aDefault;
                }
            }
            return result;
        }
        public static IConfigSource MergeFiles(params string[] aFilenames)
        {
            IConfigSource result = null;
            // A null or empty list returns null rather than an empty source.
            if (aFilenames != null && aFilenames.Length > 0)
            {
                // Create better Path to each File
                FilePath[] filenames = new FilePath[aFilenames.Length];
                for (int i = 0; i < aFilenames.Length; i++)
                {
                    filenames[i] = new FilePath(aFilenames[i]);
                    Main.LogMessage("Used ini-File for configuration -> " + filenames[i]);
                }
                // The first file becomes the base without an existence check, unlike every later
                // file, which is checked before merging.
                result = new IniConfigSource(filenames[0].ToString());
                // Later files are merged one by one in the order given, starting from the second.
                for (int i = 1; i < filenames.Length; i++)
                {
                    // Is File present?
                    if (File.Exists(filenames[i].ToString()))
                        // Merge
                        result.Merge(new IniConfigSource(filenames[i].ToString()));
                    else
                        Main.LogError("NINIHelper.MergeFiles(): IniFile {0} not found", filenames[i].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Relative names are resolved against directoryInfo; rooted names are used as given.
        /// </summary>
        public static IConfigSource MergeFiles(DirectoryInfo directoryInfo, params string[] aFilenames)
        {
            IConfigSource result = null;
            if (aFilenames != null && aFilenames.Length > 0)
            {
                // Create better Path to each File
                FileInfo[] filenames = new FileInfo[aFilenames.Length];

                for (int i = 0; i < aFilenames.Length; i++)
                {
                    if (!Path.IsPathRooted(aFilenames[i]))
                    {
                        // Joined with a backslash, so a directory named cfg and the name app.ini
                        // give cfg\app.ini. directoryInfo is only dereferenced for relative names.
                        filenames[i] = new FileInfo(directoryInfo.FullName + @"\" + aFilenames[i]);
                    }
                    else
                    {
                        filenames[i] = new FileInfo(aFilenames[i]);
                    }
                    Main.LogMessage("Used ini-File for configuration -> " + filenames[i].FullName);
                }
                // As in the other overload, the base file is loaded without checking Exists.
                result = new IniConfigSource(filenames[0].FullName);
                for (int i = 1; i < filenames.Length; i++)
                {
                    // Is File present?
                    if (filenames[i].Exists)
                    {
                        // Merge
                        result.Merge(new IniConfigSource(filenames[i].FullName));
                    }
                    else
                    {
                        // A missing later file is logged and skipped, so merging carries on with
                        // the remaining files.
                        Main.LogError("NINIHelper.MergeFiles(): IniFile {0} not found", filenames[i].FullName);
                    }
                }
            }
            return result;
        }
    }
}
