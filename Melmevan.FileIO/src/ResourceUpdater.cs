using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Melmevan.FileIO
{
    /// <summary>
    /// Helper methods to copy Embedded Resources to files.
    /// </summary>
    public static class ResourceUpdater
    {
        /// <summary>
        /// The standard governors.
        /// </summary>
        public enum StandardGovernors
        {
            /// <summary>
            /// Always overwrite an existing output file.
            /// </summary>
            AlwaysOverwrite,

            /// <summary>
            /// Compare the size of the embedded resource to the size of the existing output file.
            /// </summary>
            CompareLenght,

            /// <summary>
            /// Compare the content of the embedded resource to the content of the existing output file.
            /// </summary>
            CompareContent,

            /// <summary>
            /// Replace the existing output file: the same as AlwaysOverwrite.
            /// </summary>
            Replace = AlwaysOverwrite,

            /// <summary>
            /// Keep the file in the application's directory, rewriting it only when its content differs.
            /// </summary>
            ApplicationDirectory = CompareContent
        }

        /// <summary>
        /// The resource update necessary governor. The Method is Called when the output file is already present.
        /// The output file should be overwritten is the governor returns true.
        /// </summary>
        /// <param name="newResource">The new resource data.</param>
        /// <param name="pathToPresentResource">The path to present resource.</param>
        /// <returns>True is the resource is to be updated.</returns>
        public delegate bool ResourceUpdateNecessaryGovernor(byte[] newResource, string pathToPresentResource);

        /// <summary>
        /// Updates the DLL in the directory of this library using the specified standard governor.
        /// </summary>
        /// <param name="resourceData">The content of the embedded resource that is to be copied..</param>
        /// <param name="resourceFileName">Name of the resource file.</param>
        /// <param name="standardGovernor">The standard governor which decides weather the target file should be overwritten.</param>
        public static void UpdateResource(byte[] resourceData, string resourceFileName, StandardGovernors standardGovernor)
        {
            // This resolves to the folder of this library, not of the caller; the overload taking
            // only a governor uses the calling assembly's folder instead.
            string path = GetAssemblyPath();

            ResourceUpdateNecessaryGovernor governor = null;
            // CompareLenght has no case, so it leaves governor null, and the core overload then
            // treats null as a size comparison.
            switch (standardGovernor)
            {
                case StandardGovernors.AlwaysOverwrite:
                    governor = AlwaysOverwriteGovernor;
                    break;

                case StandardGovernors.CompareContent:
                    governor = CompareContentGovernor;
                    break;
            }

            UpdateResource(resourceData, resourceFileName, governor, path);
        }

        private static string GetAssemblyPath()
        {
            // CodeBase is a file URI; going through Uri.LocalPath turns it into a normal path, and
            // for shadow-copied assemblies it gives the original folder rather than the copy.
            var codeBase = Assembly.GetExecutingAssembly().CodeBase;
            var uri = new Uri(codeBase);
            var path = uri.LocalPath;
            path = Path.GetDirectoryName(path);
            return path;
        }

        /// <summary>
        /// Updates the resource in the output directory of the calling assembly.
        /// </summary>
        /// <param name="resourceData">The content of the embedded resource that is to be copied..</param>
        /// <param name="resourceFileName">Name of the resource file.</param>
        /// <param name="governor">The governor that decides weather to overwrite the target file.
        /// The Method is Called when the output file is already present.
        /// The output file should be overwritten is the governor returns true.
        /// If the governor is null, the file is overwritten when its size differs.</param>
        public static void UpdateResource(byte[] resourceData, string resourceFileName, ResourceUpdateNecessaryGovernor governor)
        {
            // GetCallingAssembly must be called directly in this public method; moving it into a
            // helper would report this library instead of the caller.
            string outputPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            UpdateResource(resourceData, resourceFileName, governor, outputPath);
        }

        /// <summary>
        /// Updates the file with the embedded resource data.
        /// </summary>
        /// <param name="resourceData">The content of the embedded resource that is to be copied..</param>
        /// <param name="resourceFileName">Name of the resource file.</param>
        /// <param name="governor">The governor that decides weather to overwrite the target file.
        /// The Method is Called when the output file is already present.
        /// The output file should be overwritten is the governor returns true.
        /// If the governor is null, the file is overwritten when its size differs.</param>
        /// <param name="outputPath">The output path.</param>
        public static void UpdateResource(byte[] resourceData, string resourceFileName, ResourceUpdateNecessaryGovernor governor, string outputPath)
        {
            if (outputPath == null)
                throw new ArgumentNullException("outputPath");
            string fileName = Path.Combine(outputPath, resourceFileName);

            bool update;

            FileInfo fileInfo = new FileInfo(fileName);

            // The governor is asked only when the file already exists; a missing file is always
            // written.
            if (fileInfo.Exists)
            {
                if (governor != null)
                    update = governor(resourceData, fileName);
                else
                    update = fileInfo.Length != resourceData.Length;

            }
            else
            {
                update = true;
            }

            if (update)
            {
                try
                {
                    // The file name may contain subfolders, so they are created first; an existing
                    // folder is not an error.
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));

                    using (FileStream fileStream = new FileStream(fileName, FileMode.OpenOrCreate,
                        FileAccess.Write, FileShare.None))
                    {
                        // OpenOrCreate keeps any old content, so the length is set first;
                        // otherwise a shorter resource would leave the tail of the old file
                        // behind.
                        fileStream.SetLength(resourceData.Length);
                        fileStream.Seek(0, SeekOrigin.Begin);
                        fileStream.Write(resourceData, 0, resourceData.Length);
                    }
                }
                catch (Exception ex)
                {
                    // Every failure here, including a locked file, is rethrown with the resource
                    // name and the original exception kept as the inner exception.
                    throw new Exception($"while updating dll {resourceFileName}", ex);
                }

            }
        }

        private static bool AlwaysOverwriteGovernor(byte[] newResource, string pathToPresentResource)
        {
            return true;
        }

        /// <summary>
        /// Returns true as soon as the files differ. For example, a 10-byte resource and an 8-byte
        /// file hit EOF at the ninth byte; a 10-byte file with 12 bytes on disk passes the loop and
        /// then the final read finds extra data.
        /// </summary>
        private static bool CompareContentGovernor(byte[] newResource, string pathToPresentResource)
        {

            using (var existingFile =
                    new BufferedStream(File.OpenRead(pathToPresentResource)))
            {
                foreach (var b in newResource)
                {
                    var bExisting = existingFile.ReadByte();
                    if (bExisting == -1) //EOF reached
                        return true;
                    if (b != bExisting) //file content are different
                        return true;
                }

                return existingFile.ReadByte() != -1; // EOF of existing file reached
            }
        }
    }
}
