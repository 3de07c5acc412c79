/*
 * Builds Nini IniConfigSource objects from files, from a string or from a single path. ParseFiles
 * resolves every path through FilePath, logs it, loads the first file and merges each further file
 * into it in order; the returned object is the source created for the first file.
 */
using System;
using System.IO;
using Gurock.SmartInspect;
using Nini.Config;

namespace Melmevan.FileIO {
/// <summary>
/// Provides methods to read the config ini file.
/// </summary>
	public static class NINIConfigReader {

		/// <summary>
		/// Parses a given file or a set of files with respect to order.
		/// </summary>
		/// <param name="aSource">The ini file which should serve as target.</param>
		/// <returns>An IConfigSource object with the ini file as source.</returns>
		public static IniConfigSource ParseFiles(params string[] aSource) {
  		// An empty argument list leaves paths empty, so reading paths[0] below throws
  		// IndexOutOfRangeException.
  		var paths = new FilePath[aSource.Length];
			for (int i = 0; i < aSource.Length; i++) {
  				paths[i] = new FilePath(aSource[i]);
  				SiAuto.Main.LogMessage("Used ini-File for configuration -> " + paths[i]);
			}
		// The first file will be the one used for chache updating. This is not nice.
			var source = new IniConfigSource(paths[0].ToString());
			for (int i = 1; i < aSource.Length; i++) {
				source.Merge(new IniConfigSource(paths[i].ToString()));
			}

			return source;
		}

		/// <summary>
		/// Parses the given ini-file's source string.
		/// </summary>
		/// <param name="aString">The inifile's source string.</param>
		/// <returns>An IConfigSource object with the given string as source.</returns>
		public static IniConfigSource Parse(string aString) {
			// Null or empty text gives an empty source instead of being handed to the reader.
			if (String.IsNullOrEmpty(aString))
				return new IniConfigSource();
			return new IniConfigSource(new StringReader(aString));
		}

		/// <summary>
		/// Determines whereather the given configsource is a valid configsource.
		/// </summary>
		/// <param name="aConfigSource">The configsource path which should be validated.</param>
		/// <returns>The validated configsource or null if the configsource isn't valid</returns>
		public static IConfigSource ValidSource(string aConfigSource) {
			// Any exception, for example from a missing or unreadable file, becomes null. The path
			// is passed as given, without FilePath resolution.
			try {
				return new IniConfigSource(aConfigSource);
			} catch (Exception) {
				return null;
			}
		}
	}
}
