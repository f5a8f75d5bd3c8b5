/*
 * Validates and classifies directory paths, and copies, empties and removes install folders.
 * IsValidDirectoryPath and GetTypeDirectoryPath judge the text with Path.GetFullPath and Uri
 * without touching the disk. CopyDirectory and DeleteDirectoryContents walk the real tree
 * recursively. FinishUninstallation starts a hidden cmd.exe that removes the install folder a few
 * seconds after the call returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Installer.Framework
{
    class PathTools
    {
        /// <summary>
        /// Result of GetTypeDirectoryPath; Error covers both unparsable paths and paths judged to
        /// be files.
        /// </summary>
        public enum PathType : int
        {
            Local,
            Network,
            Error
        }

        /// <summary>
        /// True only for a path that is already absolute and normalised, ignoring case and trailing
        /// separators. Example: "C:\Data\" equals its full path once both are trimmed, so it gives
        /// true; "Data" or "C:\Data\..\App" differ from their full paths and give false. A path
        /// GetFullPath rejects gives false.
        /// </summary>
        public static bool IsValidDirectoryPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                string fullPath = Path.GetFullPath(path);
                string normalizedOriginal = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string normalizedFull = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                return string.Equals(normalizedOriginal, normalizedFull, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Classifies by text alone. Examples: "\\srv\share" is UNC without an extension, so
        /// Network; "C:/Data/" becomes "C:\Data\" and ends with a separator, so Local;
        /// "C:\Data\App" has no extension, so Local; "C:\Data\App.V2" has an upper-case letter in
        /// its extension, so Local; "C:\Data\file.txt" falls through to Error.
        /// </summary>
        public static PathType GetTypeDirectoryPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return PathType.Error;
            }

            try
            {
                if (path.EndsWith('\\'))
                {
                    // Only backslashes are trimmed here; a trailing forward slash reaches
                    // GetFullPath, which keeps a separator at the end.
                    path = path.TrimEnd('\\');
                }
                // Normalizar barras diagonales
                string fullPath = Path.GetFullPath(path);

                // Verificar si es ruta de red
                Uri uri = new Uri(fullPath);
                // A UNC path with an extension is not returned here and goes on to the checks
                // below, because Uri.IsFile is also true for UNC paths.
                if (uri.IsUnc) // Ruta de red
                {
                    // Para rutas de red, asumimos que son directorios si no terminan con una extensión de archivo válida
                    string fileName = Path.GetFileName(fullPath);
                    if (!string.IsNullOrEmpty(fileName) && !Path.HasExtension(fileName))
                    {
                        return PathType.Network;
                    }
                }

                // Verificar si es ruta local válida
                if (uri.IsFile)
                {
                    string fileName = Path.GetFileName(fullPath);

                    // Si la ruta termina en barra invertida o barra diagonal, es directorio
                    if (fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ||
                        fullPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                    {
                        return PathType.Local;
                    }

                    // Verificar si tiene extensión de archivo
                    string extension = Path.GetExtension(fileName);
                    if (!string.IsNullOrEmpty(extension))
                    {
                        // Autorización para que sean directorios con extensiones
                        if (extension.Any(char.IsUpper))
                        {
                            return PathType.Local;
                        }
                    }

                    // Si no tiene extensión, es directorio
                    if (string.IsNullOrEmpty(extension))
                    {
                        return PathType.Local;
                    }
                }
            }
            catch
            {
                // Si hay error al parsear la ruta, es inválida
                return PathType.Error;
            }
            // Reached by extensions with no upper-case letter and by full paths that are not file
            // URIs.
            return PathType.Error;
        }

        /// <summary>
        /// Example: "C:\Data\App\" resolves to itself, loses its trailing separator and yields
        /// "C:\Data". Blank input throws ArgumentException, and a failure while resolving is
        /// wrapped in InvalidOperationException with the original as inner exception.
        /// </summary>
        public static string GetParentDirectoryPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException(Localization.LocalizationResource.PathTools_PathCannotBeNullOrEmpty, nameof(path));
            }

            try
            {
                // Normalize and resolve the path
                string fullPath = Path.GetFullPath(path);

                // Remove trailing directory separators
                if (fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ||
                    fullPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    // Without this trim, GetDirectoryName of "C:\Data\App\" would return
                    // "C:\Data\App" itself instead of its parent.
                    fullPath = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                }

                // Get the parent directory path
                return Path.GetDirectoryName(fullPath);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(Localization.LocalizationResource.PathTools_InvalidPathProvided, ex);
            }
        }

        /// <summary>
        /// Returns the first run of letters, digits, hyphens and dots after a double backslash
        /// anywhere in the string, so "\\srv-01\share" gives "srv-01". No match gives null, and a
        /// null path makes Regex.Match throw.
        /// </summary>
        public static string ExtractComputerNameOrIP(string path)
        {
            var pattern = @"\\\\([a-zA-Z0-9\-\.]+)";
            var match = Regex.Match(path, pattern);

            if (match.Success)
            {
                var extractedPart = match.Groups[1].Value;
                IsValidIPAddress(extractedPart);
                return extractedPart;
            }
            return null;
        }

        private static bool IsValidIPAddress(string input)
        {
            return System.Net.IPAddress.TryParse(input, out _);
        }

        /// <summary>
        /// Merges into targetDir, which may already exist, and overwrites files of the same name.
        /// Files are copied before subfolders, depth first, and any IO error stops the copy
        /// part-way.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string targetDir, Action<string> UpdateLog = null)
        {
            Directory.CreateDirectory(targetDir);

            // Copiar archivos
            foreach (var file in Directory.GetFiles(sourceDir))
            {
                string targetFile = Path.Combine(targetDir, Path.GetFileName(file));
                File.Copy(file, targetFile, true);
                UpdateLog?.Invoke($"Copy file {targetFile}");
            }

            // Copiar subdirectorios (recursivo)
            foreach (var subDir in Directory.GetDirectories(sourceDir))
            {
                string targetSubDir = Path.Combine(targetDir, Path.GetFileName(subDir));
                CopyDirectory(subDir, targetSubDir);
            }
        }

        /// <summary>
        /// Deletes each file directly in targetDir and each subfolder except one named Uninstall in
        /// any case, leaving targetDir itself; a missing folder is a no-op. Errors such as locked
        /// files propagate.
        /// </summary>
        public static void DeleteDirectoryContents(string targetDir, Action<string> UpdateLog = null)
        {
            if (!Directory.Exists(targetDir))
            {
                return;
            }

            // Delete all files
            foreach (var file in Directory.GetFiles(targetDir))
            {
                File.Delete(file);
                UpdateLog?.Invoke($"Deleted file {file}");
            }

            // Delete all subdirectories recursively
            foreach (var directory in Directory.GetDirectories(targetDir))
            {
                if (!Path.GetFileName(directory).Equals("Uninstall", StringComparison.OrdinalIgnoreCase))
                {
                    Directory.Delete(directory, true);
                    UpdateLog?.Invoke($"Deleted directory {directory}");
                }
            }
        }

        /// <summary>
        /// Starts cmd.exe hidden and returns at once without waiting. Paths containing a double
        /// quote or a percent sign return without starting anything.
        /// </summary>
        public static void FinishUninstallation(string installFolderPath)
        {
            // Characters that would break out of the quoted argument or expand variables in cmd
            if (installFolderPath != null && installFolderPath.IndexOfAny(new[] { '"', '%' }) >= 0)
            {
                return;
            }

            // CHOICE waits five seconds and then picks its default X; cd.. moves cmd to the parent
            // of the working directory it inherits, so that directory is not held if it is the
            // folder being removed; RMDIR /S /Q then deletes the whole tree quietly.
            ProcessStartInfo processStartInfo = new()
            {
                FileName = "cmd.exe",
                Arguments = $@"/C CHOICE /C X /D X /T 5 > Nul & cd.. & RMDIR /S /Q ""{installFolderPath}"" > Nul",
                UseShellExecute = false,
                Verb = "runas",
                CreateNoWindow = true
            };

            new Process() { StartInfo = processStartInfo }.Start();
        }
    }
}
