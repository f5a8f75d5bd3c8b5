/*
 * Base for the file loggers. The constructor validates the path, creates its directory and records
 * the live file as version 0, and WriteLine runs the subclass's WriteLineCore under a lock.
 * Subclasses call CreateStreamWriter to open the file for appending, NeedToSwitchFiles to test the
 * size limit and SwitchFiles to roll numbered copies before reopening. Dispose runs DisposeCore
 * and marks the object disposed, and the finalizer calls the same Dispose.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Utils.File
{
    /// <summary>
    /// Abstract base class for file loggers.
    /// </summary>
    internal abstract class FileLogger : IDisposable
    {
        #region Fields
        
        /// <summary>
        /// Reference to the file-info-with-version of the log file.
        /// </summary>
        internal FileInfoWithVersion File { get; private set; }
        protected string OriginalFileName { get; }
        /// <summary>
        /// Static, so writes from every FileLogger in the process are serialized, not only those of
        /// one instance.
        /// </summary>
        protected static readonly object _lock = new object();
        #endregion

        public FileLoggerOptions Options { get; }

        #region Construction

        public FileLogger(FileLoggerOptions options)
        {
            if (string.IsNullOrWhiteSpace(options.Path))
                throw new InvalidOperationException("Path for the logging is Empty!");
            FileInfo? file = null;
            try
            {
                file = new FileInfo(options.Path);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Path '" + options.Path + "' is not valid!", ex);
            }

            Options = options;

            // Missing parent directories are created here so that the first append does not fail.
            if (file.Directory is not null && !file.Directory.Exists)
                file.Directory.Create();

            //Use original file name to compose all rolled file version names
            OriginalFileName = file.FullName;
            File = new FileInfoWithVersion(file.FullName, 0, Path.GetDirectoryName(file.FullName) ?? string.Empty);
        }

        ~FileLogger()
        {
            Dispose();
        }

        #endregion

        public void WriteLine(string message)
        {
            lock (_lock)
            {
                WriteLineCore(message);
            }
        }

        protected abstract void WriteLineCore(string message);

        #region Protected
        
        /// <summary>
        /// Indicates whether the log file has reached its max size and must be switched out
        /// </summary>
        /// <param name="writer">The current stream writer</param>
        protected bool NeedToSwitchFiles(StreamWriter writer)
        {
            // Checked before each write, so a file is rolled on the first write after it grows
            // past the limit and may exceed the limit by the last line written.
            return writer.BaseStream.Length > Options.MaxFileSizeInBytes;
        }

        /// <summary>
        /// Performs a roll-over of the output file, using the specified versioning scheme
        /// </summary>
        protected void SwitchFiles()
        {
            // Zero or negative MaxRollingFiles keeps no copies: the live file is emptied in place.
            if (Options.MaxRollingFiles <= 0)
            {
                System.IO.File.WriteAllText(File.FileName, string.Empty);
                return;
            }

            List<FileInfoWithVersion> submissionFiles = [];

            var orgFile = new FileInfo(File.FileName);


            if (orgFile.Directory == null)
                throw new InvalidOperationException("File '" + orgFile.FullName + "' does not have a directory in its path!");

            // Only siblings named '<name>.<integer>' count as rolled copies; other suffixes are
            // ignored.
            foreach (var f in orgFile.Directory.GetFiles(orgFile.Name + ".*", SearchOption.TopDirectoryOnly))
            {
                var trimmedString = f.Name.TrimStart(orgFile.Name + ".").TrimToNull();

                if (!string.IsNullOrWhiteSpace(trimmedString) && int.TryParse(trimmedString, out int version))
                    submissionFiles.Add(new FileInfoWithVersion(f.FullName, version, orgFile.Directory.FullName));
            }

            var orderedFiles = submissionFiles.OrderBy(x => x.Version).ToArray();

            var maxFile = Options.MaxRollingFiles - 1;

            // Going from the highest version down frees each target name before it is used. With
            // MaxRollingFiles 3 and copies .1, .2 and .3, the copy .3 (index 2) is deleted, .2
            // becomes .3 and .1 becomes .2, and the live file then becomes .1. Gaps are closed
            // because the new number comes from the position, not from the old version.
            for (var i = orderedFiles.Length - 1; i >= 0; i--)
            {
                var file = orderedFiles[i];
                if (i < maxFile)
                {
                    System.IO.File.Move(file.FileName, Path.Combine(orgFile.Directory.FullName, $"{File.FileName}.{i + 2}"));
                }
                else
                {
                    System.IO.File.Delete(file.FileName);
                }
            }

            System.IO.File.Move(File.FileName, Path.Combine(orgFile.Directory.FullName, File.FileName + ".1"));
            System.IO.File.WriteAllText(File.FileName, string.Empty);
        }

        /// <summary>
        /// Supplies a new stream writer which appends to the log file
        /// </summary>
        protected StreamWriter CreateStreamWriter()
        {
            try
            {
                // FileShare.Read lets other processes read the file but not open it for writing
                // while this writer is open.
                return new StreamWriter(new FileStream(Options.Path, FileMode.Append, FileAccess.Write, FileShare.Read));
            }
            catch (IOException ioe)
            {
                // An IOException whose HResult has 32 in its low 16 bits becomes a
                // LoggingFileAlreadyInUseException carrying the path; any other IOException is
                // rethrown unchanged.
                if ((ioe.HResult & 0x0000FFFF) == 32) //0x00000020
                    throw new LoggingFileAlreadyInUseException("File already in use. " + Options.Path, Options.Path, ioe);

                throw;
            }
        }
        
        #endregion

        #region IDisposable

        /// <summary>
        /// Indicates whether this object has already been disposed
        /// </summary>
        public bool IsDisposed { get; private set; } = false;

        public void Dispose()
        {
            DisposeCore();
            IsDisposed = true;

            GC.SuppressFinalize(this);
        }

        protected abstract void DisposeCore();

        #endregion
    }
}
