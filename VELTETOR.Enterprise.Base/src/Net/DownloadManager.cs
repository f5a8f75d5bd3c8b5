using VELTETOR.Utils;
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace VELTETOR.Enterprise.Net
{
    /// <summary>
    /// Allows download of file from URL.
    /// </summary>
    public class DownloadManager : IDisposable
    {
        #region Constructor, destructor and dispose methods

        /// <summary>
        /// Guards isPaused and isStopped, which the caller's thread writes and the download loop
        /// reads.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        public DownloadManager()
        {
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~DownloadManager()
        {
            // The finalizer goes through the public Dispose, so it only raises the stop flag.
            Dispose();
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        /// <param name="isDisposingManagedResourcesEnabled">if set to <c>true</c> to also dispose managed resources.</param>
        protected virtual void Dispose(bool isDisposingManagedResourcesEnabled)
        {
            // Sets the stop flag for good; after Stop alone a new download clears it again.
            isDisposed = true;
            Stop();
        }

        #endregion

        #region Events

        /// <summary>
        /// Download has been completed
        /// </summary>
        public event DownloadCompletedHandler? DownloadCompleted;

        /// <summary>
        /// Download progress has been changed
        /// </summary>
        public event DownloadProgressChangedHandler? DownloadProgressChanged;

        /// <summary>
        /// The length of the stream to download is known
        /// </summary>
        public event DownloadingStreamLengthHandler? DownloadingStreamLength;

        /// <summary>
        /// A downloading crash has been encountered
        /// </summary>
        public event DownloadingCrashedHandler? DownloadingCrashed;

        #endregion

        #region Properties

        /// <summary>
        /// Last percentage reported. It starts at 0 and is never reset, so a 0% report is never
        /// raised and a second download skips whichever value matches the previous one.
        /// </summary>
        private int tmpPreviousPercentage;

        private bool isPaused;

        private bool isStopped;

        private bool isDisposed;

        #endregion

        #region Protected methods

        /// <summary>
        /// Event raiser for DownloadProgressChanged
        /// </summary>
        /// <param name="uri">The uri of the downloaded data</param>
        /// <param name="percentage">The percentage</param>
        protected virtual void OnDownloadProgressChanged(Uri uri, int percentage)
        {
            // Raise only when the value changes. For a 1000-byte body read in 256-byte chunks this
            // gives 26, 51, 77, 100; the final zero-length read gives 100 again and is suppressed.
            if ((DownloadProgressChanged != null) && (tmpPreviousPercentage != percentage))
            {
                DownloadProgressChanged(this, uri, percentage);
                tmpPreviousPercentage = percentage;
            }
        }

        /// <summary>
        /// Event raiser for DownloadCompleted
        /// </summary>
        /// <param name="uri">The uri of the downloaded data</param>
        /// <param name="data">The downloaded data</param>
        protected virtual void OnDownloadCompleted(Uri uri, byte[]? data)
        {
            if (DownloadCompleted != null)
            {
                DownloadCompleted(this, uri, data);
            }
        }

        /// <summary>
        /// Event raiser for DownloadingStreamLength
        /// </summary>
        /// <param name="uri">The uri of the downloaded data</param>
        /// <param name="downloadingStreamLength">The stream lenght downloaded</param>
        protected virtual bool OnDownloadingStreamLength(Uri uri, long downloadingStreamLength)
        {
            // With no handler the download goes ahead. A handler returning false skips the read:
            // BeginDowload then raises no completion, and Download returns null.
            bool result = true;
            if (DownloadingStreamLength != null)
            {
                result = DownloadingStreamLength(this, uri, downloadingStreamLength);
            }
            return result;
        }

        /// <summary>
        /// Event raiser for DownloadingCrashed
        /// </summary>
        /// <param name="ex">The encountered exception</param>
        protected virtual void OnDownloadingCrashed(Exception ex)
        {
            if (DownloadingCrashed != null)
            {
                DownloadingCrashed(this, ex);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Pause the asynchron progression of a download.
        /// </summary>
        public void Pause()
        {
            lock (lockObject)
            {
                isPaused = true;
            }
        }

        /// <summary>
        /// Stop the asynchron progression of a download.
        /// </summary>
        public void Stop()
        {
            lock (lockObject)
            {
                isStopped = true;
            }
        }

        /// <summary>
        /// Resume the asynchron progression of a download.
        /// </summary>
        public void Resume()
        {
            lock (lockObject)
            {
                isPaused = false;
            }
        }

        /// <summary>
        /// Starts the asynchron progression of a download.
        /// </summary>
        /// <param name="uri">Uri from which data will be downloaded.</param>
        public void BeginDowload(Uri uri)
        {
            lock (lockObject)
            {
                isStopped = isDisposed;
            }
            Thread t = new Thread(new ThreadStart(delegate
                {
                    try
                    {
                        bool isDownloadSucceed = false;

                        byte[]? data = null;
                        // A failed request throws here and is reported through DownloadingCrashed.
                        WebResponse webResp = GetWebRequest(uri).GetResponse();
                        using (MemoryStream memStrm = new MemoryStream())
                        {
                            using (Stream respStrm = webResp.GetResponseStream())
                            {
                                // ContentLength is -1 when the server sends no length, and then no
                                // progress is reported.
                                long lenRespStrm = webResp.ContentLength;

                                if (OnDownloadingStreamLength(uri, lenRespStrm) == true)
                                {
                                    long cur = 0;
                                    byte[] buf = new byte[256];
                                    // Starts at 1 so the loop runs at least once. It ends when
                                    // Read returns 0 at end of stream, after writing zero bytes on
                                    // that pass.
                                    int len = 1;
                                    while (len > 0)
                                    {
                                        len = respStrm.Read(buf, 0, buf.Length);
                                        memStrm.Write(buf, 0, len);
                                        cur += len;

                                        // share the process CPU while downloading the stream
                                        while (true)
                                        {
                                            // A shutting-down process ends the thread with no
                                            // completion or crash event.
                                            if (ProcessUtils.IsProcessShuttingDown)
                                            {
                                                return;
                                            }

                                            lock(lockObject)
                                            {
                                                // Stopping returns from the thread delegate, so the
                                                // bytes read so far are dropped and no event is
                                                // raised.
                                                if (isStopped)
                                                {
                                                    return;
                                                }

                                                if (isPaused)
                                                {
                                                    // Sleeps while holding lockObject, so a Pause,
                                                    // Resume or Stop call can wait up to 100 ms. The
                                                    // lock is released before the next check.
                                                    Thread.Sleep(100);
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }

                                        memStrm.Flush();
                                        if (lenRespStrm > 0)
                                        {
                                            // Math.Round on decimal rounds to even by default, so
                                            // 12.5% reports 12.
                                            OnDownloadProgressChanged(uri, (int)Math.Round(((decimal)cur * 100) / lenRespStrm, 0));
                                        }
                                    }
                                    // Reached only after end of stream, never after a stop or
                                    // shutdown return.
                                    isDownloadSucceed = true;
                                    data = memStrm.ToArray();
                                }
                            }
                        }
                        // Completion is raised after both streams are disposed, with the bytes
                        // already copied into data.
                        if (isDownloadSucceed)
                        {
                            OnDownloadCompleted(uri, data);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions thrown by event handlers land here too, because all handlers
                        // run on this thread.
                        OnDownloadingCrashed(ex);
                    }
                }));
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // the download ends.
            t.Start();
        }

        /// <summary>
        /// Get the web request out of URI
        /// </summary>
        /// <param name="uri">Uri from which data will be downloaded.</param>
        private WebRequest GetWebRequest(Uri uri)
        {
            WebRequest webReq = WebRequest.Create(uri);
            // No proxy: the request connects directly and ignores any default proxy setting.
            webReq.Proxy = null;
            return webReq;
        }

        /// <summary>
        /// Downloads data from the Uri that you specify
        /// </summary>
        /// <param name="uri">Uri from which data will be downloaded.</param>
        public byte[]? Download(Uri uri)
        {
            // Runs on the caller's thread and raises events synchronously, so Pause and Stop only
            // take effect when called from another thread. The process-shutdown check in
            // BeginDowload is not made here.
            byte[]? result = null;
            lock (lockObject)
            {
                isStopped = isDisposed;
            }
            WebResponse webResp = GetWebRequest(uri).GetResponse();
            using (MemoryStream memStrm = new MemoryStream())
            {
                using (Stream respStrm = webResp.GetResponseStream())
                {
                    long lenRespStrm = webResp.ContentLength;
                    if (OnDownloadingStreamLength(uri, lenRespStrm) == true)
                    {
                        long cur = 0;
                        byte[] buf = new byte[256];
                        int len = 1;
                        while (len > 0)
                        {
                            len = respStrm.Read(buf, 0, buf.Length);
                            memStrm.Write(buf, 0, len);
                            cur += len;

                            // share the process CPU while downloading the stream
                            while (true)
                            {
                                lock (lockObject)
                                {
                                    if (isStopped)
                                    {
                                        // A stop returns null and discards the bytes read so far.
                                        return result;
                                    }

                                    if (isPaused)
                                    {
                                        Thread.Sleep(100);
                                        // Re-enters the wait loop. The lock is released between
                                        // passes so Resume can get in.
                                        continue;
                                    }
                                    break;
                                }
                            }

                            memStrm.Flush();
                            if (lenRespStrm > 0)
                            {
                                OnDownloadProgressChanged(uri, (int)Math.Round(((decimal)cur * 100) / lenRespStrm, 0));
                            }
                        }
                        // Stays null when the length handler declines the download.
                        result = memStrm.ToArray();
                    }
                }
            }
            return result;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// DownloadCompleted event handler
        /// </summary>
        public delegate void DownloadCompletedHandler(object sender, Uri uri, byte[]? data);

        /// <summary>
        /// DownloadProgressChanged event handler
        /// </summary>
        public delegate void DownloadProgressChangedHandler(object sender, Uri uri, int percentage);

        /// <summary>
        /// DownloadingCrashed event handler
        /// </summary>
        public delegate void DownloadingCrashedHandler(object sender, Exception ex);

        /// <summary>
        /// DownloadingStreamLength event handler
        /// </summary>
        public delegate bool DownloadingStreamLengthHandler(object sender, Uri uri, long downloadingStreamLength);

        #endregion
    }
}
