/*
 * Builds an HTML mail with a sender, recipients, importance and a CSV attachment, then checks it
 * two ways. First it is saved as an .eml file and read back with MimeKit. Then it is sent through
 * the SMTP client factory to a one-session SMTP server run on the loopback address. That server
 * logs every command line and the text between DATA and the closing dot. It hands both to the test
 * through a TaskCompletionSource once the session ends.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using MimeKit;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Emailing;
using Xunit;
using MailMessage = VELTETOR.Enterprise.Emailing.MailMessage;
using MailPriority = VELTETOR.Enterprise.BusinessModelling.MailPriority;

// Mono (net48) can crash when test classes load assemblies at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.Base.Tests;

public class MailTests
{
    private static MailMessage BuildMail()
    {
        var mail = MailMessage.CreateHtml("Monthly report", "<p>See the <b>attachment</b>.</p>");
        mail.SetFromAddress("reports@example.com", "Reports");
        mail.AddToRecipient("jan.novak@example.com", "Jan Novák");
        // Same address as the line above apart from letter case, and without a display name; the
        // saved and sent mail must list it once.
        mail.AddToRecipient("JAN.NOVAK@example.com");
        mail.AddCopyRecipient("boss@example.com");
        mail.Importance = MailImportance.High;
        mail.AddAttachment("report.csv", Encoding.UTF8.GetBytes("a;b\n1;2\n"));
        return mail;
    }

    [Fact]
    public void Mail_is_built_and_saved_as_eml()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
        try
        {
            BuildMail().Save(path);

            var saved = MimeMessage.Load(path);
            Assert.Equal("Monthly report", saved.Subject);
            Assert.Equal("Reports", saved.From.Mailboxes.Single().Name);
            // The same address twice (case differs) is one recipient.
            Assert.Equal("jan.novak@example.com", saved.To.Mailboxes.Single().Address);
            Assert.Equal("boss@example.com", saved.Cc.Mailboxes.Single().Address);
            Assert.Equal(MessageImportance.High, saved.Importance);
            Assert.Contains("<b>attachment</b>", saved.HtmlBody);
            var attachment = (MimePart)saved.Attachments.Single();
            Assert.Equal("report.csv", attachment.FileName);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void Undefined_priority_is_not_supported()
    {
        var mail = BuildMail();
        // A value outside the enum's defined members; saving must throw before anything reaches
        // the file, as the next assertion checks.
        mail.Priority = (MailPriority)42;
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");

        Assert.Throws<NotSupportedException>(() => mail.Save(path));
        Assert.False(File.Exists(path));
    }

    [Fact]
    public async Task Send_without_connect_is_refused()
    {
        using var client = SmtpClientFactory.CreateSmtpClient(SmtpOptions.CreateUnauthorizedOptions("127.0.0.1", 25));
        // The client was never connected, so sending is refused with InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => client.SendAsync(BuildMail()));
    }

    [Fact]
    public async Task Mail_is_sent_through_smtp_client_to_local_listener()
    {
        using var server = new TinySmtpServer();
        var options = SmtpOptions.CreateUnauthorizedOptions("127.0.0.1", server.Port);
        // A ten-second limit for the client, matching the wait on the server's result below.
        options.Timeout = TimeSpan.FromSeconds(10);

        // The client is disposed before the server's result is awaited; the server publishes its
        // record only when it reads QUIT or the connection closes.
        using (var client = SmtpClientFactory.CreateSmtpClient(options))
        {
            await client.ConnectAsync();
            await client.SendAsync(BuildMail());
        }

        var received = await server.Received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Contains("RCPT TO:<jan.novak@example.com>", received.Commands);
        Assert.Contains("RCPT TO:<boss@example.com>", received.Commands);
        // The server advertises CHUNKING, yet the message must arrive through DATA, not BDAT
        // chunks.
        Assert.DoesNotContain(received.Commands, c => c.StartsWith("BDAT"));
        Assert.Contains("Subject: Monthly report", received.Data);
    }

    /// <summary>
    /// Answers one SMTP session on 127.0.0.1 and records its commands and message data.
    /// </summary>
    private sealed class TinySmtpServer : IDisposable
    {
        private readonly TcpListener listener = new(IPAddress.Loopback, 0);

        /// <summary>
        /// Valid only after Start, which the constructor calls; port 0 in the field makes the
        /// system assign one.
        /// </summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public TaskCompletionSource<(List<string> Commands, string Data)> Received { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public TinySmtpServer()
        {
            listener.Start();
            _ = Task.Run(ServeAsync);
        }

        private async Task ServeAsync()
        {
            try
            {
                // Only one connection is accepted; later clients are not served.
                using var tcp = await listener.AcceptTcpClientAsync();
                using var stream = tcp.GetStream();
                using var reader = new StreamReader(stream, Encoding.ASCII);
                // SMTP lines end with CR LF; AutoFlush sends each reply at once so the client is
                // not left waiting for it.
                using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                var commands = new List<string>();
                var data = new StringBuilder();
                await writer.WriteLineAsync("220 localhost ready");
                string? line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    commands.Add(line);
                    // The verb is the text before the first space, upper-cased, so lower-case
                    // commands match too.
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "EHLO")
                    {
                        await writer.WriteLineAsync("250-localhost");
                        // A hyphen after the code marks a continued multi-line reply; the space on
                        // the last line ends it.
                        await writer.WriteLineAsync("250 CHUNKING");
                    }
                    else if (verb == "DATA")
                    {
                        await writer.WriteLineAsync("354 go ahead");
                        // A line holding only a dot ends the message, and end of stream also stops
                        // the loop; other lines are stored exactly as received.
                        while ((line = await reader.ReadLineAsync()) != null && line != ".")
                        {
                            data.AppendLine(line);
                        }
                        await writer.WriteLineAsync("250 queued");
                    }
                    else if (verb == "QUIT")
                    {
                        await writer.WriteLineAsync("221 bye");
                        break;
                    }
                    else
                    {
                        await writer.WriteLineAsync("250 ok");
                    }
                }
                // Reached on QUIT or when the client closes the connection.
                Received.TrySetResult((commands, data.ToString()));
            }
            catch (Exception ex)
            {
                // Also reached when Dispose stops the listener before any client connects, so the
                // awaiting test sees the exception.
                Received.TrySetException(ex);
            }
        }

        public void Dispose() => listener.Stop();
    }
}
