/*
 * Finds the configuration directory by probing a list of base directories for one of three pointer
 * ini files and reading the directory named inside the first one found. Both public overloads lead
 * into one private search. The parameterless overload demands that a pointer file exists. The
 * overload taking a default directory instead falls back to the first existing base directory and
 * then to the given name. Any non-empty result is made a full path and logged.
 */
using Melmevan.Redistributables.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gurock.SmartInspect;

namespace Melmevan.FileIO
{
    public static class ConfigDirectoryFinder
    {
        /// <summary>
        /// Names a pointer file and the section and entry inside it that hold the configuration
        /// directory.
        /// </summary>
        private class SourceConfig
        { 
            public string FileName;
            public string Section;
            public string Entry;
        }


        private static readonly string[] DEFAULT_DIRECTORY_LIST = new string[] { "ini", "ConfigFiles" };

        /// <summary>
        /// Within each base directory these files are tried top to bottom, and the first existing
        /// one wins.
        /// </summary>
        private static readonly List<SourceConfig> SOURCE_CONFIGS = new List<SourceConfig>()
        { 
            new SourceConfig()
            { 
                FileName = "Source.ini", 
                Section = "SourceDir", 
                Entry = "SourceDir" 
            },
            new SourceConfig()
            { 
                FileName = "ConfigSource.ini", 
                Section = "ConfigSource", 
                Entry = "Directory" 
            },
            new SourceConfig()
            {
                FileName = "IsmecaEndtestConfigPath.ini",
                Section = "IniFiles",
                Entry = "Path"
            }
        };

        public static string GetConfigPath()
        {
            return GetConfigPath(null, true);
        }

        public static string GetConfigPath(string aDefaultDirectory)
        {
            return GetConfigPath(aDefaultDirectory, false);
        }

        private static string GetConfigPath(string aDefaultDirectory, bool aSourceFileIsRequired)
        {
            bool configFileFound = false;
            string configPath = null;

            List<string> defaultDirectoryList = new List<string>();
            List<string> sourceFileList = new List<string>();

            if (!string.IsNullOrEmpty(aDefaultDirectory))
            {
                defaultDirectoryList.Add(aDefaultDirectory);
            }

            // The caller's directory is probed first, then the built-in ones; Contains compares
            // strings exactly, so a differently cased duplicate is probed twice.
            foreach (string defaultDirectory in DEFAULT_DIRECTORY_LIST)
            {
                if (!defaultDirectoryList.Contains(defaultDirectory))
                {
                    defaultDirectoryList.Add(defaultDirectory);
                }
            }

            foreach (string defaultDirectory in defaultDirectoryList)
            {
                foreach (SourceConfig sourceConfig in SOURCE_CONFIGS)
                {
                    // Relative base directories resolve against the process's current working
                    // directory.
                    string configFile = Path.Combine(defaultDirectory, sourceConfig.FileName);

                    if (File.Exists(configFile))
                    {
                        // source file has been found
                        configFileFound = true;
                        ConfigStore configStore = new ConfigStore();
                        configStore.Read(new string[] { configFile });

                        configPath = FilePath.GetAbsolutePath(configStore.Get(sourceConfig.Section, sourceConfig.Entry, aDefaultDirectory));

                        // A pointer file that names an empty or missing directory ends the search
                        // with an exception, and later pointer files are not tried.
                        if (string.IsNullOrEmpty(configPath) || !Directory.Exists(configPath))
                        {
                            throw new DirectoryNotFoundException(string.Format("The configuration directory {0} not found.", configPath));
                        }

                        SiAuto.Main.LogDebug(string.Format("Found config file {0}", configFile));

                        // This stops the search; the remaining default folders are not searched.
                        break;
                    }
                    else if (!sourceFileList.Contains(configFile))
                    {
                        // Paths that did not exist are collected only to list them in the error
                        // below.
                        sourceFileList.Add(configFile);
                    }
                }

                if (configFileFound)
                {
                    break;
                }
            }

            if (aSourceFileIsRequired && !configFileFound)
            {
                throw new InvalidValueException(string.Format("No configuration source found. Tried following files: {0}",
                                                              string.Join(", ", sourceFileList)));
            }

            // With no pointer file, GetConfigPath("cfg") returns "ini" if only that directory
            // exists; if no listed directory exists, it returns "cfg" even though it is missing.
            string path = configFileFound ? configPath : defaultDirectoryList.FirstOrDefault(Directory.Exists) ?? aDefaultDirectory;
            // Null and empty values pass through unchanged, so the default-directory overload
            // returns null when given null and nothing is found.
            path = string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path);
            SiAuto.Main.LogDebug(path == null ? "No configuration path found" : string.Format("Configuration path is {0}", path));

            return path;
        }
    }
}
