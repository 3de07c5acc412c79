using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Diagnostics;
using System.Threading.Tasks;
using Gurock.SmartInspect;
using static Gurock.SmartInspect.SiAuto;

namespace Melmevan.FileIO
{
    /// <summary>
    /// Helpers for file manipulations.
    /// </summary>
    public static class FileOperationHelpers
    {
        /// <summary>
        /// This is the retry window for directory deletion and the wait for each file that is
        /// deleted during directory cleanup.
        /// </summary>
        private const int DEFAULT_TIMEOUT_MILLISECONDS = 20000;

        /// <summary>
        /// Robust delete of a file. That means there will be several attempts to delete, if the file
        /// can not be deleted immediately.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="timeoutMilliSeconds">The timeout in milli seconds. After this timeout the method gives up trying to delete the file</param>
        /// <returns>True in deletion was successful, false otherwise.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the path parameter is null.</exception>
        public static bool RobustDelete(string path, int timeoutMilliSeconds)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            // A file that is already gone counts as a success, so repeated calls are harmless.
            if (!File.Exists(path))
                return true;

            bool deleted = true;

            string filter = Path.GetFileName(path);
            string dirPath = Path.GetDirectoryName(Path.GetFullPath(path)) ?? string.Empty;
            // The watcher is set up before the delete so that a delete that Windows finishes
            // later, after the last handle closes, is still seen.
            using (AutoResetEvent autoResetEvent = new AutoResetEvent(false))
            using (FileSystemWatcher fileWatcher = new FileSystemWatcher(dirPath, filter) { EnableRaisingEvents = true })
            {
                fileWatcher.Deleted += (sender, args) => autoResetEvent.Set();
                try
                {
                    File.Delete(path);
                }
                catch (IOException ex)
                {
                    // The retry throws if it fails again, so only one failure is absorbed for each
                    // kind of exception.
                    Main.LogException($"Error deleting file {path} (IOException). This is the second approach", ex);
                    Thread.Sleep(10);
                    File.Delete(path);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Main.LogException($"Error deleting file {path} (UnauthorizedAccessException). This can happen if the file is currently in use.", ex);
                    Thread.Sleep(50);
                    File.Delete(path);
                }

                // File.Delete can return while the file still exists because another handle is
                // open; in that case wait for the watcher's Deleted event until the timeout, and
                // return false if it does not arrive.
                if (File.Exists(path))
                {
                    deleted = autoResetEvent.WaitOne(timeoutMilliSeconds);
                }
            }

            return deleted;
        }

        /// <summary>
        /// Robust recursive deletion of a directory. Will retry of directory and all its files can not successfully deleted
        /// the first time.
        /// </summary>
        /// <param name="path">The path.</param>
        public static void RobustRecursiveDeleteDirectory(string path)
        {
            if (!Directory.Exists(path))
                return;

            Stopwatch timer = new Stopwatch();
            timer.Start();
            // Each try deletes the whole tree first and, if that fails, goes entry by entry; after
            // a failure it waits 100 ms before trying again.
            while (Directory.Exists(path) && timer.ElapsedMilliseconds < DEFAULT_TIMEOUT_MILLISECONDS)
            {
                try
                {
                    Directory.Delete(path, true);
                    if (!Directory.Exists(path))
                        return;
                    RobustRecursiveDeleteDirectoryOneShot(path);
                }
                catch (Exception ex)
                {
                    Main.LogException("Failed to delete directory. Retrying...", ex);
                    Task.Delay(100).Wait();
                }
            }
            // After the timeout one last entry-by-entry attempt is made outside the try, so its
            // exception reaches the caller.
            RobustRecursiveDeleteDirectoryOneShot(path);
        }

        /// <summary>
        /// Children are deleted before files and files before the folder itself, because
        /// Directory.Delete without recursion only works on an empty folder.
        /// </summary>
        private static void RobustRecursiveDeleteDirectoryOneShot(string path)
        {
            if (!Directory.Exists(path))
                return;

            string[] childDirectories = Directory.GetDirectories(path);
            foreach (var directory in childDirectories)
            {
                // Each subfolder runs the full retry loop, so the total waiting time can be far
                // longer than one timeout.
                RobustRecursiveDeleteDirectory(directory);
            }
            string[] filesInDirectory = Directory.GetFiles(path);
            foreach (var file in filesInDirectory)
            {
                RobustDelete(file, DEFAULT_TIMEOUT_MILLISECONDS);
            }
            Directory.Delete(path);
        }

        /// <summary>
        /// Removes the read only flag from filesystem objects.
        /// </summary>
        /// <param name="fileOrDirectoryPath">The filesystem object for which write permissions are to be granted.</param>
        public static void RemoveReadOnlyRecursive(string fileOrDirectoryPath)
        {
            // Directories are handled recursively, but only the files inside lose the flag; the
            // directories themselves keep their attributes.
            if (Directory.Exists(fileOrDirectoryPath))
            {
                RemoveReadOnlyFromDirectory(fileOrDirectoryPath);
            }

            if (File.Exists(fileOrDirectoryPath))
            {
                RemoveReadOnlyFromFile(fileOrDirectoryPath);
            }
        }

        private static void RemoveReadOnlyFromDirectory(string directoryPath)
        {

            string[] childDirectories = Directory.GetDirectories(directoryPath);
            foreach (var directory in childDirectories)
            {
                RemoveReadOnlyFromDirectory(directory);
            }

            string[] filesInDirectory = Directory.GetFiles(directoryPath);
            foreach (var file in filesInDirectory)
            {
                RemoveReadOnlyFromFile(file);
            }
        }

        private static void RemoveReadOnlyFromFile(string filePath)
        {
            // This is the mask with every bit set except ReadOnly; ANDing with it clears only that
            // bit and keeps all other attributes.
            const int READ_ONLY = ~((int)FileAttributes.ReadOnly);

            var flags = File.GetAttributes(filePath);
            var newFlags = flags & (FileAttributes)READ_ONLY;
            File.SetAttributes(filePath, newFlags);
        }
    }
}
