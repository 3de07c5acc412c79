/*
 * Turns possibly relative paths into absolute ones. Environment variables are expanded first; a
 * relative result is then combined with the given base directory, or with the directory of the
 * assembly containing this class when no base is given. A FilePath instance resolves its path once
 * at construction and returns it from ToString.
 */
using System;
using System.IO;
using System.Reflection;

namespace Melmevan.FileIO {

    /// <summary>
	/// Class which provides methods for path handling tasks.
	/// </summary>
	public class FilePath
    {

		/// <summary>
		/// Gives the absolute path for a relative path.
		/// </summary>
		/// <param name="aPath">The path which should be expanded</param>
		/// <returns>The expanded path which is relative to the executing assembly</returns>
		public static string GetAbsolutePath(string aPath) {
			return GetAbsolutePath(aPath, GetAssemblyPath());
		}

		/// <summary>
		/// Gives the assembly path.
		/// </summary>
		/// <returns>The assembly path</returns>
		public static string GetAssemblyPath() {
			// CodeBase is a file URI; LocalPath turns it into a local file path, and its directory
			// is returned.
			var codeBase = Assembly.GetExecutingAssembly().CodeBase;
			var uri = new Uri(codeBase);

			codeBase = uri.LocalPath;
			codeBase = Path.GetDirectoryName(codeBase);

			return codeBase;
		}

		/// <summary>
		/// Gives the absolute path for a relative path.
		/// </summary>
		/// <param name="aPath">The path which should be expanded</param>
		/// <param name="aRelativeToDirectory">The directory which is used as basepath.</param>
		/// <returns>The expanded path which is relative to the specified basepath directory.</returns>
		public static string GetAbsolutePath(string aPath, string aRelativeToDirectory) {
			// Expansion comes before the rooted check, so "%TEMP%\x" counts as absolute once the
			// variable is replaced.
			string path = Environment.ExpandEnvironmentVariables(aPath);

			if (!Path.IsPathRooted(path)) {
				if (!String.IsNullOrEmpty(aRelativeToDirectory))
					path = Path.Combine(aRelativeToDirectory, path);
			}

			// Also catches a relative base directory: base "cfg" with "a.ini" first gives
			// "cfg\a.ini" and then the assembly directory plus "cfg\a.ini".
			if (!Path.IsPathRooted(path))
				path = Path.Combine(GetAssemblyPath(), path);

			return path;
		}

	private readonly string _RootedFilePath;

	public FilePath(string aFilePath) {
	    // Resolved once, relative to the assembly directory; later changes to environment
	    // variables do not affect the stored path.
	    _RootedFilePath = GetAbsolutePath(aFilePath);
	}

		/// <summary>
		/// Gives the path as string.
		/// </summary>
		/// <returns>The absolute path as string.</returns>
		public override string ToString() {
	    return _RootedFilePath;
	}
    }
}
