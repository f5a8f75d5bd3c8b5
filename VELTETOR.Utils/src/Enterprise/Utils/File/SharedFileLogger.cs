namespace VELTETOR.Enterprise.Utils.File
{
    /// <summary>
    /// FileLogger which allows writing from multiple applications to the same log-file.
    /// </summary>
    internal sealed class SharedFileLogger : FileLogger
    {
        #region Fields

        /// <summary>
        /// Created on the first write and kept for the logger's lifetime.
        /// </summary>
        private Mutex? _mutex = null;
        
        #endregion

        #region Construction

        public SharedFileLogger(FileLoggerOptions options) : base(options) { }
        
        #endregion

        #region FileLogger implementation

        protected override void WriteLineCore(string message)
        {
            //Create mutex
            var mtx = GetMutex();

            StreamWriter? writer = null;
            try
            {
                //Enter exclusive access
                try
                {
                    // Waits without a timeout, so while one process holds the mutex, every other
                    // writer to this file blocks until it is released.
                    mtx.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    //it might happen that previous owner didn't release, doesn't stop us from getting ownership
                    //since it's released anyway
                    //if we got the ownership then check if previous owner didn't close the stream
                    //well, in case string writers they flush the stream before releasing
                    //basically don't care about file consistancy, if consistancy is messed up its particularly issue of previous writer not this current one
                }

                //Create file or open existing
                writer = CreateStreamWriter();
                
                //if the file has reached its max size
                if (NeedToSwitchFiles(writer))
                {
                    // The size check and roll-over run while the mutex is held, so only one
                    // process moves the files and no other writer of this file has it open
                    // meanwhile.
                    writer.Dispose();

                    SwitchFiles();

                    //create a new file after switching
                    writer = CreateStreamWriter();
                }

                using (writer)
                {
                    writer.WriteLine(message);
                    writer.Flush();
                }

                //mark as disposed so that finally will not dispose it again
                writer = null;
            }
            finally
            {
                // A writer is still set here only when a step after opening threw. Errors while
                // closing it are swallowed so the mutex is still released.
                if (writer is not null)
                {
                    try
                    {
                        writer.Dispose();
                        writer = null;
                    }
                    catch {}
                }

                //Leave exclusive access
                mtx.ReleaseMutex();
            }
        }

        /// <summary>
        /// Gets the mutex for this logger
        /// </summary>
        /// <returns></returns>
        private Mutex GetMutex()
        {
            if (_mutex == null)
            {
                // Directory separators are replaced because a backslash in a mutex name is read as
                // a namespace prefix such as Global\ or Local\. Every logger using the same full
                // path, in any process of the same session, gets the same mutex.
                var str = OriginalFileName.Replace(Path.DirectorySeparatorChar, '|');
                _mutex = new Mutex(false, "[" + str + "]");
            }

            return _mutex;
        }

        protected override void DisposeCore()
        {
            //Clean up
            if (_mutex is not null)
            {
                // After disposal, the next write would create a new mutex through GetMutex.
                _mutex.Dispose();
                _mutex = null;
            }
        }
        
        #endregion
    }
}
