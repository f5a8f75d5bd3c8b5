/*
 * Immutable holder for a log file's full name, its rollover version number and its directory;
 * FileLogger uses version 0 for the live file.
 */
namespace VELTETOR.Enterprise.Utils.File
{
    /// <summary>
    /// Container for a file with version
    /// </summary>
    public class FileInfoWithVersion
    {
        public int Version { get;  }

        public string FileName { get; }

        public string DirecotryName { get; }

        public FileInfoWithVersion(string fileName, int version, string directoryName)
        {
            FileName = fileName;
            Version = version;
            DirecotryName = directoryName;
        }
    }
}
