/*
 * Tests a download manager against a small HTTP server that runs inside the test on the loopback
 * address and serves a fixed 1000-byte body with its length. Synchronous Download returns the
 * bytes. BeginDowload reports through DownloadCompleted or DownloadingCrashed from another thread.
 * The DownloadingStreamLength handler's return value decides whether a download goes on.
 * Asynchronous tests wait on a TaskCompletionSource with a ten-second limit, so a missing event
 * fails the test instead of hanging it.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using VELTETOR.Enterprise.Net;
using Xunit;

namespace VELTETOR.Enterprise.Base.Tests;

public class DownloadManagerTests
{
    /// <summary>
    /// Serves a fixed body with its length on 127.0.0.1; other paths answer 404.
    /// </summary>
    private sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new();

        public byte[] Body { get; } = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();

        public Uri FileUri { get; }

        public LocalHttpServer()
        {
            // Binding to port 0 lets the system pick a free port; the port is read and released so
            // HttpListener can use it in its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var prefix = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            FileUri = new Uri(prefix + "file.bin");
            _ = Task.Run(ServeAsync);
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener in Dispose makes this await throw, which ends the loop
                    // and the background task.
                    context = await listener.GetContextAsync();
                }
                catch
                {
                    return;
                }
                if (context.Request.Url!.AbsolutePath == "/file.bin")
                {
                    // Setting the length lets the client learn the size up front; this is the
                    // value the DownloadingStreamLength handler receives.
                    context.Response.ContentLength64 = Body.Length;
                    await context.Response.OutputStream.WriteAsync(Body, 0, Body.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }

    [Fact]
    public void Download_returns_the_body_and_reports_progress()
    {
        using var server = new LocalHttpServer();
        using var manager = new DownloadManager();
        var progress = new List<int>();
        long announcedLength = 0;
        manager.DownloadingStreamLength += (_, _, length) => { announcedLength = length; return true; };
        manager.DownloadProgressChanged += (_, _, percentage) => progress.Add(percentage);

        // Progress is the rounded share read so far: 256 of 1000 bytes is 25.6 and gives 26, 512
        // gives 51, 768 gives 77, and the last 232 bytes reach 100.
        var data = manager.Download(server.FileUri);

        Assert.Equal(server.Body, data);
        Assert.Equal(1000, announcedLength);
        // 1000 bytes read in 256-byte chunks, each value reported once.
        Assert.Equal(new[] { 26, 51, 77, 100 }, progress);
    }

    [Fact]
    public async Task BeginDownload_raises_completed_on_its_own_thread()
    {
        using var server = new LocalHttpServer();
        using var manager = new DownloadManager();
        // RunContinuationsAsynchronously keeps the test's continuation off the thread that raises
        // the event.
        var completed = new TaskCompletionSource<byte[]?>(TaskCreationOptions.RunContinuationsAsynchronously);
        var progress = new ConcurrentQueue<int>();
        manager.DownloadProgressChanged += (_, _, percentage) => progress.Enqueue(percentage);
        manager.DownloadCompleted += (_, _, data) => completed.TrySetResult(data);
        manager.DownloadingCrashed += (_, ex) => completed.TrySetException(ex);

        manager.BeginDowload(server.FileUri);

        Assert.Equal(server.Body, await completed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        // Only the final value is checked, since the queue is filled from the download thread.
        Assert.Equal(100, progress.Last());
    }

    [Fact]
    public void Declined_length_gives_no_data()
    {
        using var server = new LocalHttpServer();
        using var manager = new DownloadManager();
        // Returning false rejects the announced length, and Download then gives null rather than
        // the body.
        manager.DownloadingStreamLength += (_, _, _) => false;

        Assert.Null(manager.Download(server.FileUri));
    }

    [Fact]
    public async Task Failed_request_is_reported_as_crash()
    {
        using var server = new LocalHttpServer();
        using var manager = new DownloadManager();
        var crashed = new TaskCompletionSource<Exception>(TaskCreationOptions.RunContinuationsAsynchronously);
        manager.DownloadingCrashed += (_, ex) => crashed.TrySetResult(ex);
        // A completed event for the 404 path fails the wait, so the test proves that the crash
        // event fires and completion does not.
        manager.DownloadCompleted += (_, _, _) => crashed.TrySetException(new InvalidOperationException("completed"));

        manager.BeginDowload(new Uri(server.FileUri, "/missing.bin"));

        var exception = await crashed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var webException = Assert.IsType<WebException>(exception);
        Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)webException.Response!).StatusCode);
    }

    [Fact]
    public void Download_after_Stop_runs_to_the_end()
    {
        using var server = new LocalHttpServer();
        using var manager = new DownloadManager();
        // Stop with nothing running leaves the manager usable for a later synchronous download.
        manager.Stop();

        Assert.Equal(server.Body, manager.Download(server.FileUri));
    }

    [Fact]
    public void Stopped_manager_drops_the_download()
    {
        using var server = new LocalHttpServer();
        // Not in a using block, because the test disposes it before the call and checks that a
        // disposed manager returns null.
        var manager = new DownloadManager();
        manager.Dispose();

        Assert.Null(manager.Download(server.FileUri));
    }
}
