/*
 * Sends stored EmailMessage records over SMTP and records each outcome in the database. The
 * manager is built from a mail configuration and creates one SMTP client, which connects on the
 * first send; a flag then stops later sends from reconnecting. In batch use,
 * LoadEmailsFromDatabase picks pending rows and SendAllAsync sends those whose scheduled date has
 * passed. SendAllAsync passes each failure to the rescheduling method in the other part of the
 * class. SendAsync marks a successful email as sent, and Dispose releases the client.
 */
#region Using Directives

using System;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.Emailing;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;

#endregion

namespace VELTETOR.Enterprise.Persistent.Impl.Mail;

public partial class PersistentEmailManager : IDisposable
{
    #region Properties

    public int SentEmailCount { get; set; }

    public bool IsEnabled => Configuration.IsEnabled;

    private IElrivioSmtpClient? SmtpClient { get; set; }

    public IMailConfiguration? Configuration { get; }

    private ILogger Logger { get; }

    /// <summary>
    /// Set after the first successful ConnectAsync. Because SendAllAsync and SendAsync share it,
    /// each instance connects at most once.
    /// </summary>
    private bool IsConnected { get; set; }

    #endregion

    #region Constructor(s)

    public PersistentEmailManager(IMailConfiguration configuration)
    {
        ElrivioArgumentException.ThrowIfNull(configuration, nameof(configuration));

        Logger = ElrivioLogger.Get(this);

        Configuration = configuration;

        // One client per manager. It is held until Dispose.
        SmtpClient = SmtpClientFactory.CreateSmtpClient(configuration.ToSmtpOptions());
    }

    #endregion

    #region Creation

    public static PersistentEmailManager CraeteFromConfiguration(IElrivioSession session) => new(SystemSetup.GetMailConfiguration(session));

    public static async Task<PersistentEmailManager> CraeteFromConfigurationAsync(IElrivioSession session) =>
        new(await SystemSetup.GetMailConfigurationAsync(session));

    #endregion

    #region Methods

    /// <summary>
    /// Runs before any connection attempt in both send methods, so a disabled configuration throws
    /// InvalidOperationException without touching SMTP.
    /// </summary>
    private void GuardSmtpConfiguration()
    {
        if (!Configuration.IsEnabled)
        {
            throw new InvalidOperationException("SMTP configuration is disabled! Check the System configuration!");
        }
    }

    public async Task SendAllAsync(IEnumerable<EmailMessage> emails, CancellationToken cancellationToken = default)
    {
        ElrivioArgumentException.ThrowIfNull(emails, nameof(emails));

        GuardSmtpConfiguration();

        // Copied once into an array, so the length check and the loop see the same items.
        EmailMessage[] emailMesasges = [.. emails];

        // One timestamp serves the whole batch. It decides which emails are due and is passed on
        // as the sent or failure time.
        DateTime now = DateTimeProvider.Now; // Important for read 'ScheduledDeliveryDate'
        // An empty batch never opens a connection, although the configuration guard has already
        // run.
        if (emailMesasges.Length > 0)
        {
            if (!IsConnected)
            {
                await SmtpClient.ConnectAsync(cancellationToken);
                IsConnected = true;
            }

            foreach (EmailMessage email in emailMesasges)
            {
                // Cancellation is checked before each email. Emails already sent keep their
                // updated state.
                cancellationToken.ThrowIfCancellationRequested();

                // Emails not yet due are skipped and their rows stay unchanged.
                if (IsScheduledDeliveryDateValid(email, now))
                {
                    try
                    {
                        await SendAsync(email, now, cancellationToken).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // A failed email is rescheduled and the loop continues with the next one.
                        // An exception from the rescheduling itself ends the batch.
                        await ReschedulingSendingMailAfterFailureAsync(ex, email, now).ConfigureAwait(false);
                    }
                }
            }
        }
    }

    public IQueryable<EmailMessage> LoadEmailsFromDatabase(IElrivioSession session)
    {
        // The configured batch size is clamped to 3..10000: 2 gives 3, 500 gives 500 and 20000
        // gives 10000.
        int maxEmailCountPerMailing = 3;

        if (Configuration.MaxEmailCountPerMailing > 10000)
        {
            maxEmailCountPerMailing = 10000;
        }
        else if (Configuration.MaxEmailCountPerMailing > 3)
        {
            maxEmailCountPerMailing = Configuration.MaxEmailCountPerMailing;
        }

        // Only records that are not successfully sent and were not sent more than the maximum number of times
        return session
            .Query<EmailMessage>()
            .Where(x =>
                (x.MailMessageState == MailMessageState.Waiting || x.MailMessageState == MailMessageState.LastSendingFailed) &&
                x.ResendCount < x.ResendMaxCount)
            .OrderBy(x => x.ScheduledDeliveryDate ?? x.DateInsert)
            .Take(maxEmailCountPerMailing);
    }

    /// <summary>
    /// An email with no scheduled date counts as due immediately.
    /// </summary>
    private static bool IsScheduledDeliveryDateValid(EmailMessage message, DateTime date)
    {
        return message.ScheduledDeliveryDate.HasValue
            ? message.ScheduledDeliveryDate <= date
            : true;
    }

    /// <summary>
    /// Sends e-mail message to SMTP server.
    /// </summary>
    /// <param name="email">E-mail message instance to send.</param>
    public async Task SendAsync(EmailMessage email, DateTime? now = null, CancellationToken cancellationToken = default)
    {
        ElrivioArgumentException.ThrowIfNull(email, nameof(email));

        GuardSmtpConfiguration();

        if (!IsConnected)
        {
            await SmtpClient.ConnectAsync(cancellationToken).ConfigureAwait(false);
            IsConnected = true;
        }

        // When SendAsync is called on its own, the current time becomes the recorded sent date.
        now ??= DateTimeProvider.Now;// Important for read 'ScheduledDeliveryDate'

        MailMessage message = email.ConvertToMailMessage();

        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            await SmtpClient.SendAsync(message, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            string recipients = string.Join(", ", message.To.Select(x => x.Address));
            string detilasMessage = $"Email message '{message.Subject}' has not been sent. Recipients: {recipients}";

            Logger.LogWarning(ElrivioLogSections.EMAILS, ex, detilasMessage);
            // Rethrown after the warning, so SendAllAsync can reschedule the email; a direct
            // caller gets the exception and no database update.
            throw;
        }

        // Only the state and the sent date change. The scheduled date and resend count are written
        // back as they are.
        await UpdateEmailByDirectQueryAsync(email, MailMessageState.SuccessfullySent, dateSuccessfulltSent: now, scheduledDeliveryDate: email.ScheduledDeliveryDate, resendCount: email.ResendCount).ConfigureAwait(false);
        CreateSucessLog(email);
    }

    /// <summary>
    /// Cleans up all managed and unmanaged resources held by an instance.
    /// </summary>
    public void Dispose()
    {
        // The client is set to null, so a second Dispose call does nothing.
        if (SmtpClient is not null)
        {
            SmtpClient.Dispose();
            SmtpClient = null;

            GC.SuppressFinalize(this);
        }
    }

    private void CreateSucessLog(EmailMessage mailMessage)
    {
        ElrivioArgumentException.ThrowIfNull(mailMessage, nameof(mailMessage));

        // The message string is built only when Debug logging is enabled.
        if (Logger.IsEnabled(LogLevel.Debug))
        {
            string detilasMessage = $"Email message '{mailMessage.Subject}' has been successfully sent!";
            Logger.LogDebug(ElrivioLogSections.EMAILS, detilasMessage);
        }
    }
    #endregion
}
