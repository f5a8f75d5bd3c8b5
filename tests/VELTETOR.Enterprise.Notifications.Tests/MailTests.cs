/*
 * Checks the mail sending path from end to end. The test writes SMTP settings into the stored
 * configuration and queues two waiting messages. It then builds the e-mail manager from that
 * configuration and sends whatever the manager loads from the database. A small in-process SMTP
 * listener on the loopback address accepts those connections, records every command line and the
 * message data, and refuses any line that names one chosen address. Fresh units of work then read
 * the messages back to check the states the manager left on them.
 */
using DevExpress.Xpo;
using System.Net;
using System.Net.Sockets;
using System.Text;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.Mail;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.Notifications.Tests;

[Collection(AppDatabaseCollection.Name)]
public class MailTests(AppDatabase database)
{
    private readonly IUnitOfWorkFactory factory = database.Factory;

    /// <summary>
    /// The queued e-mails are sent, as the task server's mail job sends them, to the SMTP server of the
    /// configuration; a sent one is marked sent, one the server refuses is marked failed and rescheduled.
    /// </summary>
    [Fact]
    public async Task Queued_emails_are_sent_and_marked_sent_or_failed()
    {
        // Created before the configuration is written, because its port is only known once the
        // listener has started. Every line that contains the refused address gets a 550 answer, so
        // the RCPT TO for that address is rejected.
        using var server = new TinySmtpServer(refused: "bounce@example.com");
        using (var uow = factory.CreateUnitOfWork())
        {
            var setup = SystemSetup.GetConfiguration(uow);
            setup.Mail_IsEnabled = true;
            setup.Mail_HostName = "127.0.0.1";
            setup.Mail_Port = server.Port;
            // Authentication and TLS are switched off because the listener only speaks plain SMTP
            // and never negotiates either.
            setup.Mail_UseAuthentication = false;
            setup.Mail_SecureSocketOptions = ElrivioSecureSocketOptions.None;
            setup.Mail_OutgoingMailAddress = "bomes@example.com";
            setup.SetMail_Timeout(TimeSpan.FromSeconds(10));
            uow.CommitChanges();
        }

        int sentId, failedId;
        using (var uow = factory.CreateUnitOfWork())
        {
            var sent = new EmailMessage(uow.Session) { To = "jan@example.com", Subject = "Shift report", Body = "All lines running", MailMessageState = MailMessageState.Waiting };
            var failed = new EmailMessage(uow.Session) { To = "bounce@example.com", Subject = "Bounced", Body = "x", MailMessageState = MailMessageState.Waiting };
            // Only the ids are kept after the commit. Each later session loads its own copy of the
            // messages by these ids.
            uow.CommitChanges();
            (sentId, failedId) = (sent.Id, failed.Id);
        }

        // The manager is built from the stored configuration, and it loads the waiting messages
        // through this same session.
        using (var session = factory.CreateSession())
        {
            using var manager = await PersistentEmailManager.CraeteFromConfigurationAsync(session);
            var queued = await manager.LoadEmailsFromDatabase(session).ToArrayAsync();
            // The sent and the refused message go out in one batch. The failed message must still
            // get its state below, so the batch has to carry on past the 550 answer.
            Assert.Contains(queued, x => x.Id == sentId);
            await manager.SendAllAsync(queued);
        }

        // The envelope sender is the configured outgoing address; neither message sets a sender of
        // its own.
        Assert.Contains("MAIL FROM:<bomes@example.com>", server.Commands);
        Assert.Contains("Subject: Shift report", server.Data.ToString());
        using var reading = factory.CreateUnitOfWork();
        var sentMail = reading.Query<EmailMessage>().Single(x => x.Id == sentId);
        Assert.Equal(MailMessageState.SuccessfullySent, sentMail.MailMessageState);
        Assert.NotNull(sentMail.DateSuccessfullySent);
        var failedMail = reading.Query<EmailMessage>().Single(x => x.Id == failedId);
        // The refused message is expected to be marked failed with one resend counted, a delivery
        // date later than now and no sent date. Comparing a tuple checks the state and the count
        // in one assertion.
        Assert.Equal((MailMessageState.LastSendingFailed, (short)1), (failedMail.MailMessageState, failedMail.ResendCount));
        Assert.True(failedMail.ScheduledDeliveryDate > DateTime.Now);
        Assert.Null(failedMail.DateSuccessfullySent);
    }

    /// <summary>
    /// Answers SMTP sessions on 127.0.0.1, refusing one recipient, and records the commands and the message data.
    /// </summary>
    private sealed class TinySmtpServer : IDisposable
    {
        /// <summary>
        /// Port 0 asks the operating system for any free port on the loopback interface; Port reads
        /// the one it chose.
        /// </summary>
        private readonly TcpListener listener = new(IPAddress.Loopback, 0);
        private readonly string refused;

        public TinySmtpServer(string refused)
        {
            this.refused = refused;
            listener.Start();
            // The accept loop runs in the background and is never awaited. Its while loop has no
            // exit, so it ends only by an exception, as when Dispose stops the listener.
            _ = Task.Run(ServeAsync);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public List<string> Commands { get; } = new();

        public StringBuilder Data { get; } = new();

        /// <summary>
        /// Serves one connection at a time. It greets with 220 and answers each line until the
        /// client sends QUIT or closes. Only then does it accept the next connection.
        /// </summary>
        private async Task ServeAsync()
        {
            // The handlers sit outside the accept loop, so any exception they catch ends the whole
            // server, not just the current connection.
            try
            {
                while (true)
                {
                    using var tcp = await listener.AcceptTcpClientAsync();
                    using var stream = tcp.GetStream();
                    using var reader = new StreamReader(stream, Encoding.ASCII);
                    // SMTP lines end in CRLF. AutoFlush sends each reply at once, so the client is
                    // never left waiting on a buffered answer.
                    using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    await writer.WriteLineAsync("220 localhost ready");
                    string? line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        // Every line outside DATA is recorded, including EHLO, MAIL FROM and RCPT
                        // TO. Data lines are appended under the same lock.
                        lock (Commands) Commands.Add(line);
                        // The verb is the text before the first space, upper-cased, so 'MAIL
                        // FROM:<a>' gives 'MAIL' and 'ehlo' is treated like 'EHLO'.
                        var verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "DATA")
                        {
                            await writer.WriteLineAsync("354 go ahead");
                            // Message lines are collected up to the lone '.' terminator, which is
                            // not kept.
                            while ((line = await reader.ReadLineAsync()) != null && line != ".")
                                lock (Commands) Data.AppendLine(line);
                            await writer.WriteLineAsync("250 queued");
                        }
                        else if (verb == "QUIT")
                        {
                            await writer.WriteLineAsync("221 bye");
                            break;
                        }
                        else
                        {
                            await writer.WriteLineAsync(line.Contains(refused) ? "550 no such user" : verb == "EHLO" ? "250 localhost" : "250 ok");
                        }
                    }
                }
            }
            catch (Exception) when (!listener.Server.IsBound)
            {
                // stopped
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// Stopping the listener makes the pending accept throw, and that ends ServeAsync through
        /// one of its handlers.
        /// </summary>
        public void Dispose() => listener.Stop();
    }
}
