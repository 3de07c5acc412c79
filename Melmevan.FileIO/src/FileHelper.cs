/*
 * Keeps numbered backups by renaming an existing file to name(n).ext in the same folder.
 * BackupExistingFile uses the first unused number counting from 1.
 * BackupExistingFileInReverseOrder shifts the existing backups up by one so that (1) always holds
 * the newest copy. Both do nothing when the file is missing, and both log any failed rename
 * through SiAuto and then rethrow it.
 */
using System;
using System.IO;
using Gurock.SmartInspect;

namespace Melmevan.FileIO {
	/// <summary>
	/// Class for some file utilities.
	/// </summary>
	public class FileHelper {
		/// <summary>
		/// Renames the given file to a numbered backup file name.
		/// </summary>
		/// <param name="aFilename">The file path of the file to back up.</param>
		public static void BackupExistingFile(FilePath aFilename) {
			BackupExistingFile(aFilename.ToString());
		}

		/// <summary>
		/// Renames the given file to a numbered backup file name.
		/// </summary>
		/// <param name="aFilename">The file path of the file to back up.</param>
		public static void BackupExistingFile(string aFilename) {
			// Is filename existing
			if (File.Exists(aFilename)) {
				// With report(1).txt and report(2).txt present this gives 3; with only
				// report(2).txt present it gives 1, because the first gap is filled.
				int neededNumber = GetNewFilenumber(aFilename, 1);
				string newFilename = BuildFilename(aFilename, neededNumber);
				try {
					// File.Move does not overwrite, so an existing target makes it throw an
					// IOException.
					File.Move(aFilename, newFilename);
					SiAuto.Main.LogDebug("FileHelper_fw: File backed up (renamed from {0} to {1})", aFilename, newFilename);
				} catch (Exception ex) {
					SiAuto.Main.LogException("FileHelper_fw: File not backed up (renamed from " + aFilename + " to " + newFilename + ").", ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Renames the given file to the backup file name with index 1.
		/// Existing backups of the same file will be renamed with a higher index number
		/// </summary>
		/// <param name="aFilename">The file path of the file to back up.</param>
		public static void BackupExistingFileInReverseOrder(FilePath aFilename) {
			BackupExistingFileInReverseOrder(aFilename.ToString());
		}

		/// <summary>
		/// Renames the given file to the backup file name with index 1.
		/// Existing backups of the same file will be renamed with a higher index number
		/// </summary>
		/// <param name="aFilename">The file path of the file to back up.</param>
		public static void BackupExistingFileInReverseOrder(string aFilename) {
			// Is filename existing
			if (File.Exists(aFilename)) {
				try {
					// Find the first free backup index, then shift the old backups
					int lastFreeIndex = 0;
					// With a(1) and a(2) present the loop ends at lastFreeIndex 3. Backups after a
					// gap in the numbering are left untouched.
					do {
						lastFreeIndex = lastFreeIndex + 1;
					}
					while (File.Exists(BuildFilename(aFilename, lastFreeIndex)));
					// Runs downward so each move targets the name just vacated: (2) goes to (3),
					// then (1) goes to (2). Renames already done are not undone if a later move
					// fails.
					for (int i = lastFreeIndex; i > 1; i--) {
						var newFilename = BuildFilename(aFilename, i);
						var oldFilename = BuildFilename(aFilename, i - 1);
						File.Move(oldFilename, newFilename);
					}
					// rename main backup
					File.Move(aFilename, BuildFilename(aFilename, 1));

					SiAuto.Main.LogDebug("FileHelper_fw: Backup of existing file done: " + aFilename + " - The index of " + lastFreeIndex + " old backup file(s) has been shifted.");
				} catch (Exception ex) {
					SiAuto.Main.LogException("FileHelper_fw: Backup of existing file failed: " + aFilename, ex);
					throw;
				}
			}
		}

		/// <summary>
		/// For C:\data\log.txt and 2 this gives C:\data\log(2).txt. Only the last extension is
		/// split off, so a.b.c becomes a.b(2).c, and a file without an extension becomes log(2).
		/// </summary>
		private static string BuildFilename(string aOriginalFilename, int aNumber) {
			var basePath = Path.Combine(Path.GetDirectoryName(aOriginalFilename), Path.GetFileNameWithoutExtension(aOriginalFilename));
			var fileExtension = Path.GetExtension(aOriginalFilename);

			return String.Format("{0}({1}){2}", basePath, aNumber, fileExtension);
		}

		/// <summary>
		/// Recurses once for each consecutive existing backup, starting at aLastNumber, and returns
		/// the first number whose file does not exist.
		/// </summary>
		private static int GetNewFilenumber(string aOriginalFilename, int aLastNumber) {
			var newNumber = aLastNumber;
			var newFilename = BuildFilename(aOriginalFilename, aLastNumber);

			if (File.Exists(newFilename))
				newNumber = GetNewFilenumber(aOriginalFilename, aLastNumber + 1);

			return newNumber;
		}
	}
}
