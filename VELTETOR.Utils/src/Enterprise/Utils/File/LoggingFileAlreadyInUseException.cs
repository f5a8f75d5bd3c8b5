namespace VELTETOR.Enterprise.Utils.File
{
    /// <summary>
    /// Exception thrown when logging is supposed to take place in a file that is already in use by another process 
    /// for instance another instance of the same application.
    /// </summary>
    public class LoggingFileAlreadyInUseException : Exception
    {
        /// <summary>
        /// The configured log path that could not be opened, so a caller can report it or choose
        /// another file.
        /// </summary>
        public string Path { get; }

        public LoggingFileAlreadyInUseException(string message, string path, Exception innerException)
            : base(message, innerException)
        {
            Path = path;
        }
    }
}
