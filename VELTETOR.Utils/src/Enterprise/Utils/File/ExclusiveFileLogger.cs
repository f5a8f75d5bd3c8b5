namespace VELTETOR.Enterprise.Utils.File
{
    /// <summary>
    /// FileLogger which does not allow writing from multiple applications to the same log-file.
    /// </summary>
    internal sealed class ExclusiveFileLogger : FileLogger, IDisposable
    {
        #region Fields

        /// <summary>
        /// Kept open between writes so this process keeps holding the file. It is created on the
        /// first write, not in the constructor.
        /// </summary>
        private StreamWriter? _writer = null;

        #endregion

        #region Construction

        public ExclusiveFileLogger(FileLoggerOptions options) : base(options) { }

        #endregion

        #region FileLogger Implementation

        protected override void WriteLineCore(string message)
        {
            //Create file or open existing
            if (_writer == null)
            {
                _writer = CreateStreamWriter();
            }

            //if the file has reached its max size
            if (NeedToSwitchFiles(_writer))
            {
                // The writer must be closed before SwitchFiles can move the file it holds open.
                DisposeWriter();

                SwitchFiles();

                //create a new file after switching
                _writer = CreateStreamWriter();
            }

            _writer.WriteLine(message);
            // Flushed after every line so each entry is in the file even if the process ends
            // without disposing the logger.
            _writer.Flush();
        }

        /// <summary>
        /// Disposes the stream writer
        /// </summary>
        private void DisposeWriter()
        {
            if (_writer != null)
            {
                _writer.Dispose();
                _writer = null;
            }
        }

        protected override void DisposeCore()
        {
            DisposeWriter();
        }

        #endregion

    }
}
