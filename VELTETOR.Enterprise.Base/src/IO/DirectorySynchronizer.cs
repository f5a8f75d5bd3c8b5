using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;

namespace VELTETOR.Enterprise.IO
{
    #region DirectorySynchronizer

    /// <summary>
    /// Helper class for directory synchronization.
    /// </summary>
    public class DirectorySynchronizer
    {
        #region Properties

        /// <summary>
        /// Logger instance for this component.
        /// </summary>
        private ILogger Logger { get; }

        #endregion

        #region .ctor()

        /// <summary>
        /// Constructor of the component.
        /// </summary>
        public DirectorySynchronizer()
        {
            Logger = ElrivioLogger.Get<DirectorySynchronizer>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Synchronizes content of source directory with destinationDirectory.
        /// </summary>
        /// <param name="sourceDirectory">Source directory contains latest files.</param>
        /// <param name="destinationDirectory">The directory contains older files.</param>
        public void Synchronize(string sourceDirectory, string destinationDirectory)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(sourceDirectory, nameof(sourceDirectory));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(destinationDirectory, nameof(destinationDirectory));

            DirectoryInfo source = new DirectoryInfo(sourceDirectory);
            DirectoryInfo destination = new DirectoryInfo(destinationDirectory);

            Synchronize(source, destination);
        }

        /// <summary>
        /// Synchronizes content of source directory with destinationDirectory.
        /// </summary>
        /// <param name="source">Source directory contains latest files.</param>
        /// <param name="destination">The directory contains older files.</param>
        public void Synchronize(DirectoryInfo source, DirectoryInfo destination)
        {
            // Both arguments go into the log line before the null checks, so they use the
            // null-conditional operator; otherwise a null argument would throw a
            // NullReferenceException instead of the argument exception.
            Logger.LogDebug($"Synchronize directories. Source: {source?.FullName}, Destination: {destination?.FullName}");
            ElrivioArgumentException.ThrowIfNull(source, nameof(source));
            ElrivioArgumentException.ThrowIfNull(destination, nameof(destination));

            // A fresh destination has nothing to prune. Only an existing one is cleaned of entries
            // that are missing from the source.
            if (!Directory.Exists(destination.FullName))
            {
                Logger.LogDebug("Destination directory doesn't exists, creating directory. Path: " + destination.FullName);
                Directory.CreateDirectory(destination.FullName);
            }
            else
            {
                // Extras are deleted before copying, so a name that exists in both trees is never
                // removed after it has been copied.
                DeleteExtraFilesFromDestination(source, destination);
                // Extra directories are deleted recursively, together with everything inside them.
                DeleteExtraDirectoriesFromDestination(source, destination);
            }

            // Files at this level are copied before the method recurses, so the whole tree is
            // mirrored depth-first.
            foreach (FileInfo file in source.GetFiles())
            {
                Synchronize(file, destination);
            }

            foreach (DirectoryInfo subDirectory in source.GetDirectories())
            {
                // CreateSubdirectory is a no-op for a folder that already exists, so this works
                // for both new and existing targets.
                var subDirectoryTarget = destination.CreateSubdirectory(subDirectory.Name);
                Synchronize(subDirectory, subDirectoryTarget);
            }
        }

        /// <summary>
        /// Synchronizes source file with destination directory.
        /// </summary>
        /// <param name="sourceFile">Source file which will be synchronized with destination directory.</param>
        /// <param name="destinationDirectory">The directory contains older files.</param>
        /// <returns>Returns true if file was synchronized otherwhise false (for example file was not synchronized because has same version as file in destination directory).</returns>
        public bool SynchronizeFile(string sourceFile, string destinationDirectory)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(sourceFile, nameof(sourceFile));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(destinationDirectory, nameof(destinationDirectory));

            FileInfo source = new FileInfo(sourceFile);
            DirectoryInfo destination = new DirectoryInfo(destinationDirectory);
            return Synchronize(source, destination);
        }

        /// <summary>
        /// Synchronizes source file with destination directory.
        /// </summary>
        /// <param name="source">Source file which will be synchronized with destination directory.</param>
        /// <param name="destination">The directory contains older files.</param>
        /// <returns>Returns true if file was synchronized otherwhise false (for example file was not synchronized because has same version as file in destination directory).</returns>
        public bool Synchronize(FileInfo source, DirectoryInfo destination)
        {
            Logger.LogDebug($"Synchronize file. File source: {source?.FullName}, Directory destination: {destination?.FullName}");
            ElrivioArgumentException.ThrowIfNull(source, nameof(source));
            ElrivioArgumentException.ThrowIfNull(destination, nameof(destination));

            // The target keeps the source file name inside the destination folder. An existing
            // file of that name is overwritten only when the source is newer.
            string destinationFilePath = Path.Combine(destination.FullName, source.Name);
            bool fileSynchronized = false;
            // If the destination file exists and has the same or a higher version, no copy is made
            // and the method returns false.
            if (!File.Exists(destinationFilePath) || IsSourceNewest(source, new FileInfo(destinationFilePath)))
            {
                Logger.LogDebug($"Copying file '{source.FullName}' to '{destinationFilePath}'.");
                source.CopyTo(destinationFilePath, true);
                fileSynchronized = true;
            }
            else
            {
                Logger.LogDebug($"Copying file '{source.FullName}' to '{destinationFilePath}' skipped (same version as source).");
            }
            return fileSynchronized;
        }

        /// <summary>
        /// Deletes extra files not existing in the source directory.
        /// </summary>
        /// <param name="source">Source directory.</param>
        /// <param name="destination">Destination directory.</param>
        public void DeleteExtraFilesFromDestination(DirectoryInfo source, DirectoryInfo destination)
        {
            ElrivioArgumentException.ThrowIfNull(source, nameof(source));
            ElrivioArgumentException.ThrowIfNull(destination, nameof(destination));

            // This is a deferred sequence, so source.GetFiles() runs again for every destination
            // file that is tested. Name matching uses ordinal, case-sensitive comparison.
            var sourceFileNameCollection = source.GetFiles().Select(i => i.Name);
            var extraFiles = destination.GetFiles().Where(i => !sourceFileNameCollection.Contains(i.Name)).ToList();

            Logger.LogDebug($"Extra directories to delete: {extraFiles.Count}");
            while (extraFiles.Count > 0)
            {
                Logger.LogDebug("Deleting extra file. Path: " + extraFiles[0].FullName);
                extraFiles[0].Delete();
                extraFiles.RemoveAt(0);
            }
            extraFiles.Clear();
            extraFiles = null;
        }

        /// <summary>
        /// Deletes extra directories not existing in the source directory.
        /// </summary>
        /// <param name="source">Source directory.</param>
        /// <param name="destination">Destination directory.</param>
        public void DeleteExtraDirectoriesFromDestination(DirectoryInfo source, DirectoryInfo destination)
        {
            ElrivioArgumentException.ThrowIfNull(source, nameof(source));
            ElrivioArgumentException.ThrowIfNull(destination, nameof(destination));

            var sourceDirectoryNameCollection = source.GetDirectories().Select(i => i.Name);
            // Name matching is ordinal and case-sensitive. On a case-insensitive file system, a
            // folder that differs from the source only in case is still treated as extra and
            // deleted.
            var extraDirs = destination.GetDirectories().Where(i => !sourceDirectoryNameCollection.Contains(i.Name)).ToList();

            Logger.LogDebug($"Extra directories to delete: {extraDirs.Count}");
            while (extraDirs.Count > 0)
            {
                Logger.LogDebug("Deleting extra directory. Path: " + extraDirs[0].FullName);
                extraDirs[0].Delete(true);
                extraDirs.RemoveAt(0);
            }
            extraDirs.Clear();
            extraDirs = null;
        }

        /// <summary>
        /// Determines whether the source file is newer than the destination file (by file version, or by last write time when a version is missing).
        /// </summary>
        /// <param name="source">Source file.</param>
        /// <param name="destination">Destination file.</param>
        /// <returns>Returns true if the source file is newer or the destination file doesn't exist.</returns>
        public static bool IsSourceNewest(FileInfo source, FileInfo destination)
        {
            ElrivioArgumentException.ThrowIfNull(source, nameof(source));
            ElrivioArgumentException.ThrowIfNull(destination, nameof(destination));

            if (!source.Exists)
            {
                // A missing source is an error. A missing destination is not, and means the source
                // should be copied.
                throw new FileNotFoundException("Source file '" + source.FullName + "' not found !");
            }

            if (!destination.Exists)
            {
                return true;
            }

            string sourceFileVersion = FileVersionInfo.GetVersionInfo(source.FullName).FileVersion;
            string destinationFileVersion = FileVersionInfo.GetVersionInfo(destination.FullName).FileVersion;
            // Versions are compared only when both files carry a version resource, for example two
            // assemblies. If either lacks one, the comparison falls back to the last write time.
            if (sourceFileVersion != null && destinationFileVersion != null)
            {
                // Only a strictly greater version counts as newer. Equal versions return false,
                // even if the timestamps differ.
                return VersionUtils.CompareVersions(sourceFileVersion, destinationFileVersion) >= 1;
            }
            else
            {
                // LastWriteTime is local time. A tie returns false, so the file is not copied.
                return source.LastWriteTime > destination.LastWriteTime;
            }
        }

        /// <summary>
        /// Returns directory structure with all files.
        /// </summary>
        /// <param name="directory">Directory to enumerate.</param>
        /// <returns>Returns directory structure with all files.</returns>
        public static Dictionary<string, List<FileInfo>> GetMetadataCollection(string directory)
        {
            // Keys are the names of the immediate subdirectories only. Files in the root folder
            // and in deeper levels are not included.
            var retValue = new Dictionary<string, List<FileInfo>>();
            var dirInfo = new DirectoryInfo(directory);
            foreach (var dir in dirInfo.GetDirectories())
            {
                retValue.Add(dir.Name, new List<FileInfo>());

                foreach (var file in dir.GetFiles())
                {
                    retValue[dir.Name].Add(file);
                }
            }

            return retValue;
        }

        #endregion
    }

    #endregion
}
