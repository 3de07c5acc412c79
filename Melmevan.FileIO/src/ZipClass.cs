using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Gurock.SmartInspect;

namespace Melmevan.FileIO {
    /// <summary>
    /// Zipping and unzipping files
    /// </summary>
    public class ZipClass {
        /// <summary>
        /// Zip a file (or several) to a zip-file (using .NET 4.5 or better)
        /// </summary>
        /// <remarks>
        /// The target directory must exist. If there is an existing zip-file at the specified target name, this zip-file is deleted first.
        /// The input file(s) must exist. The .NET trunks the path and adds just the filename(s) to the zip-file.
        /// When there is more than one input file, all of them are put in one zip-file. 
        /// </remarks>
        /// <param name="aInputFile">File to be zipped</param>
        /// <param name="aTargetFile">Zip-file that is created</param>
        public static void ZipFile( string aInputFile, string aTargetFile ) {
            string[] l = new string[] { aInputFile };
            ZipFiles( l, aTargetFile );
        }

        /// <summary>
        /// Zip all files in a directory to a zip-file (using .NET 4.5 or better)
        /// </summary>
        /// <remarks>
        /// If there are directories in the input dir, they are ignored. Also files in sub directories are not considered!
        /// The target directory must exist. If there is an existing zip-file at the specified target name, this zip-file is deleted first.
        /// The input directory must exist.
        /// </remarks>
        /// <param name="aInputDir">Directory containing files to zip</param>
        /// <param name="aTargetFile">Zip-file that is created</param>
        public static void ZipDirectory( string aInputDir, string aTargetFile ) {
            if( !Directory.Exists( aInputDir ) ) {
                SiAuto.Main.LogError( "ZipClass_fw.ZipDirectory: The input directory for zipping does not exist" );
                throw new ArgumentException( "The input directory for zipping does not exist", "aInputDir" );
            }
            string[] l = Directory.GetFiles( aInputDir );
            ZipFiles( l, aTargetFile );
        }

        /// <summary>
        /// Zip several files to a zip-file (using .NET 4.5 or better)
        /// </summary>
        /// <remarks>
        /// The target directory must exist. If there is an existing zip-file at the specified target name, this zip-file is deleted first.
        /// The input files must exist. Zip just the filename without path (.NET does this automatically).
        /// </remarks>
        /// <param name="aFilenames">Files to zip</param>
        /// <param name="aTargetFile">Zip-file that is created</param>
        public static void ZipFiles( string[] aFilenames, string aTargetFile ) {
            CheckPath( aTargetFile );
            // The archive is opened in Create mode, which needs a new file, so an existing file is
            // removed first and a warning is logged.
            DeleteTargetFileIfExists( aTargetFile );

            using( ZipArchive archive = System.IO.Compression.ZipFile.Open( aTargetFile, ZipArchiveMode.Create ) ) {
                for( int i = 0; i < aFilenames.Length; i++ ) {
                    // A null entry name means only the file name is used, so two input files with
                    // the same name in different folders give two entries with the same name.
                    AddFileToArchive( aFilenames[i], null, archive, aTargetFile );
                } /* for */
            }
        }

        /// <summary>
        /// Zip a directory with files and subdirectories
        /// </summary>
        /// <param name="aInputDir">Directory with all files to zip</param>
        /// <param name="aTargetFile">Zip-file that is created</param>
        public static void ZipDirectoryRecursive( string aInputDir, string aTargetFile ) {
            CheckPath( aTargetFile );
            DeleteTargetFileIfExists( aTargetFile );
            // Collects all files of the whole tree before the archive is opened, so empty
            // subfolders get no entry in the zip.
            string[] fileNames = Directory.GetFiles( aInputDir, "*.*", SearchOption.AllDirectories );

            // The entry name is the path relative to the input dir, e.g. "C:\in\sub\f.txt" with
            // input "C:\in" gives "sub\f.txt". The input dir is made absolute and given exactly one
            // trailing separator before its length is cut off.
            string baseDir = Path.GetFullPath( aInputDir ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;

            using( ZipArchive archive = System.IO.Compression.ZipFile.Open( aTargetFile, ZipArchiveMode.Create ) ) {
                for( int i = 0; i < fileNames.Length; i++ ) {
                    FileInfo f = new FileInfo( fileNames[i] );
                    string entryName = f.FullName.Substring( baseDir.Length );
                    AddFileToArchive( fileNames[i], entryName, archive, aTargetFile );
                } /* for */
            }
        }

        /// <summary>
        /// Add a file to an archive of a zip-file
        /// </summary>
        /// <param name="aFilepath"></param>
        /// <param name="aEntryName">Name of the entry that is used in the zip-file. If "" the name of aFilenamepath is used.</param>
        /// <param name="aArchive"></param>
        /// <param name="aTargetFile"></param>
        private static void AddFileToArchive( string aFilepath, string aEntryName, ZipArchive aArchive, string aTargetFile ) {
            // A missing input file is only logged as a warning and skipped; the archive is still
            // written without it.
            if( File.Exists( aFilepath ) ) {
                string name = aEntryName;
                if( string.IsNullOrEmpty( name ) ) {
                    FileInfo fi = new FileInfo( aFilepath );
                    name = fi.Name;
                }

                // Add entry (file in zip-file) to archive.
                try {
                    aArchive.CreateEntryFromFile( aFilepath, name, CompressionLevel.Optimal );
                }
                catch( Exception e ) {
                    SiAuto.Main.LogException( "ZipClass_fw.ZipFiles: An error occurred during zipping of " + aFilepath + " to zip-file " + aTargetFile, e );
                    // Rethrown after logging; the archive disposed by the caller's using block
                    // then holds only the entries added so far.
                    throw;
                }
            }
            else {
                SiAuto.Main.LogWarning( "ZipClass_fw.ZipFiles: The input file " + aFilepath + " that should be zipped, does not exist." );
            }
        }

        /// <summary>
        /// Check whether target file exists. Then delete it and log a warning.
        /// </summary>
        /// <param name="aFilePath"></param>
        private static void DeleteTargetFileIfExists( string aFilePath ) {
            if( File.Exists( aFilePath ) ) {
                SiAuto.Main.LogWarning( "ZipClass_fw.DeleteTargetFileIfExists: The zip-file {0} exists already. It is overwritten by the new zip-file.", aFilePath );
                File.Delete( aFilePath );
            }
        }

        /// <summary>
        /// check whether path (to zip-file) is valid. Raises and logs an error if not.
        /// </summary>
        /// <param name="aPath"></param>
        private static void CheckPath( string aPath ) {
            // A null path throws a NullReferenceException here, before any check. A path with no
            // directory part gives a null or empty dir name, which fails Directory.Exists and is
            // reported as invalid.
            bool ok = ( aPath.Length != 0 );
            if( ok ) {
                string dirName = Path.GetDirectoryName( aPath );
                ok = Directory.Exists( dirName );
            }
            if( !ok ) {
                SiAuto.Main.LogError( "ZipClass_fw.CheckPath: The specified output path " + aPath + " is not valid." );
                throw new ArgumentException( "The specified output path " + aPath + " is not valid.", "aPath" );
            }
        }

        /// <summary>
        /// Unzip a file to a specified directory
        /// </summary>
        /// <param name="aZipFile">File path of zip-file</param>
        /// <param name="aOutputDirectory">Output directory</param>
        /// <returns>Absolute file names of unzipped file(s)</returns>
        public static string[] UnzipFile( string aZipFile, string aOutputDirectory ) {
            if( !Directory.Exists( aOutputDirectory ) ) {
                // Only the parent of the output directory has to exist; one level is created here,
                // and deeper missing levels are rejected by CheckPath.
                CheckPath( aOutputDirectory );
                Directory.CreateDirectory( aOutputDirectory );
            }

            // Wraps the name in FilePath first; the converted string, not the original argument,
            // is the one that is checked and opened.
            string zipFilePath = new FilePath( aZipFile ).ToString();
            if( !File.Exists( zipFilePath ) ) {
                SiAuto.Main.LogError( "ZipClass_fw.UnzipFile: The input zip-file " + zipFilePath + " does not exist." );
                throw new Exception( "The input zip-file " + zipFilePath + " does not exist." );
            }

            string[] filenames = WriteUnzipFiles( zipFilePath, aOutputDirectory );
            return filenames;
        }

        /// <summary>
        /// Extracts all files of an archive
        /// </summary>
        /// <param name="aZipFile">File path of zip-file</param>
        /// <param name="aOutputDirectory">Output directory</param>
        /// <returns>Filenames of unzipped files</returns>
        private static string[] WriteUnzipFiles( string aZipFile, string aOutputDirectory ) {
            List<string> filenames = new List<string>();

            using( ZipArchive archive = System.IO.Compression.ZipFile.OpenRead( aZipFile ) ) {
                string fullTargetname;

                foreach( ZipArchiveEntry entry in archive.Entries ) {
                    try {
                        fullTargetname = WriteUnzipFile( entry, aOutputDirectory );
                        if( !string.IsNullOrEmpty( fullTargetname ) )
                            filenames.Add( fullTargetname );
                    }
                    catch( Exception e ) {
                        SiAuto.Main.LogException( "ZipClass_fw.WriteUnzipFiles: Error during unzipping of " + entry.FullName, e );
                        // Stops at the first failing entry; the files already extracted stay on
                        // disk, and their names are not returned.
                        throw;
                    }
                } /* foreach entry */
            } /* using archive */

            return filenames.ToArray();
        }

        /// <summary>
        /// Write file of an archive (zip-file) to file
        /// </summary>
        /// <param name="aEntry">Zip-file entry</param>
        /// <param name="aOutputDirectory">Output directory</param>
        /// <returns>Filename of written file</returns>
        private static string WriteUnzipFile( ZipArchiveEntry aEntry, string aOutputDirectory ) {
            // Directory entries end with a separator, so their file name is empty and nothing is
            // extracted for them; the null that is returned is then skipped by the caller.
            string fileName = Path.GetFileName( aEntry.FullName );
            string targetfilename = null;

            // Do not extract a directory entry (these entries have an empty filename).
            if( !string.IsNullOrEmpty( fileName ) ) {
                // Ratio is compressed size over original size, e.g. 300 of 1000 bytes gives
                // "30.0%". An empty entry divides by zero and prints as NaN, with no exception
                // thrown.
                SiAuto.Main.LogDebug( "ZipClass_fw.UnzipFile: File name: {0}, file size: {1}, compression ratio: {2}",
                    aEntry.Name, aEntry.Length, ((double)aEntry.CompressedLength / (double)aEntry.Length).ToString( "0.0%" ) );

                string targetdir = aOutputDirectory;
                // Keeps the folder layout of the archive: an entry "a\b\c.txt" goes to
                // "<output>\a\b\c.txt".
                string zipinternalDir = Path.GetDirectoryName( aEntry.FullName );
                if( !string.IsNullOrEmpty( zipinternalDir ) ) {
                    targetdir = Path.Combine( targetdir, zipinternalDir );
                }

                targetfilename = Path.Combine( targetdir, fileName );

                // GetFullPath resolves ".." segments in the entry name, so an entry such as
                // "..\x.txt" ends up outside the output directory; the prefix test below rejects
                // it before anything is created or written.
                string baseDir = Path.GetFullPath( aOutputDirectory );
                // A trailing separator is needed so that an output dir "C:\out" does not accept a
                // resolved target "C:\outside\x.txt", which shares the bare prefix.
                if( !baseDir.EndsWith( Path.DirectorySeparatorChar.ToString() ) && !baseDir.EndsWith( Path.AltDirectorySeparatorChar.ToString() ) ) {
                    baseDir += Path.DirectorySeparatorChar;
                }
                string fullTargetPath = Path.GetFullPath( targetfilename );
                // Compared case-insensitively, so "C:\Out\" and "c:\out\a.txt" match.
                if( !fullTargetPath.StartsWith( baseDir, StringComparison.OrdinalIgnoreCase ) ) {
                    SiAuto.Main.LogError( "ZipClass_fw.UnzipFile: The entry " + aEntry.FullName + " lies outside of the output directory " + aOutputDirectory + "." );
                    throw new IOException( "The entry " + aEntry.FullName + " lies outside of the output directory " + aOutputDirectory + "." );
                }

                if( !string.IsNullOrEmpty( zipinternalDir ) ) {
                    if( !Directory.Exists( targetdir ) ) {
                        Directory.CreateDirectory( targetdir );
                    }
                }
                if( File.Exists( targetfilename ) ) {
                    SiAuto.Main.LogWarning( "ZipClass_fw.UnzipFile: The file {0} exists already, it is overwritten.", targetfilename );
                    // ExtractToFile without the overwrite flag throws when the file exists, so the
                    // old file is deleted first.
                    File.Delete( targetfilename );
                }

                aEntry.ExtractToFile( targetfilename );
            }

            return targetfilename;
        }

        /// <summary>
        /// Zip a file and write to stream
        /// </summary>
        public static void ZipFileToStream( string aInputFile, System.IO.Stream aStream ) {
            // leaveOpen is true so the caller's stream stays usable after the archive is disposed,
            // which writes the central directory into it.
            using( ZipArchive archive = new ZipArchive( aStream, ZipArchiveMode.Create, true ) ) {
                // The empty target name only appears in log text.
                AddFileToArchive( aInputFile, null, archive, string.Empty );
            }
        }

        /// <summary>
        /// The caller owns the returned archive and must call CloseArchive; the zip in the stream
        /// is incomplete until that happens, and the stream itself stays open.
        /// </summary>
        public static System.IO.Compression.ZipArchive CreateZipArchive( System.IO.Stream aStream ) {
            return new ZipArchive( aStream, ZipArchiveMode.Create, true );
        }

        public static void AddContentToArchive( System.IO.Compression.ZipArchive aArchive, System.IO.Stream aContent, string aFilename ) {
            try {
                // Each call adds a new entry, even when the name repeats, so one archive can hold
                // duplicate names.
                ZipArchiveEntry entry = aArchive.CreateEntry( aFilename );
                using( System.IO.Stream stream = entry.Open() ) {
                    // Rewinds the content stream, so it must be seekable; the whole content is
                    // copied from the start each time, whatever its current position.
                    aContent.Position = 0;
                    aContent.CopyTo( stream );
                }
            }
            catch( Exception e ) {
                SiAuto.Main.LogException( "ZipClass_fw.AddContentToArchive: An error occurred adding content of " + aFilename, e );
                throw;
            }
        }

        public static void CloseArchive( System.IO.Compression.ZipArchive aArchive ) {
            if( aArchive != null ) {
                aArchive.Dispose();
            }
        }
    }
}
