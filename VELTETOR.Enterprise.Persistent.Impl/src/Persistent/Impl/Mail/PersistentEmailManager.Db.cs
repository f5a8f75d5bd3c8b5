/*
 * Handles a failed send and writes email state straight to the database. On failure the resend
 * count is raised and the next delivery time is picked from an escalating schedule, or left empty
 * once the limit is passed. One error entry describing the outcome is logged, and the values go to
 * the shared update method. That method issues a single UPDATE for the row with the email's Id
 * through the session's data layer, so the loaded EmailMessage object's own properties are not
 * changed by it.
 */
#region Using Directives

using System;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.Emailing;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.BusinessModelling;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using VELTETOR.Utils;

#endregion

namespace VELTETOR.Enterprise.Persistent.Impl.Mail;

public partial class PersistentEmailManager
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Task ReschedulingSendingMailAfterFailureAsync(Exception ex, EmailMessage email, DateTime now)
    {
        StringBuilder sb = new();
        sb.AppendLine("Email failed to send.");

        DateTime? dateTime = null;

        // Only a local copy is incremented. The new count reaches the database through the update
        // below, not through the email object.
        short resendCount = email.ResendCount;
        resendCount++;

        // With ResendMaxCount 3, a fourth failure gives 4 > 3, so dateTime stays null and no
        // scheduled delivery date is written.
        if (resendCount > email.ResendMaxCount)
        {
            sb.AppendLine("Email is undeliverable after several attempts to send.");
        }
        else
        {
            // The attempt number picks the delay. ResendCount 0 becomes 1 and selects the
            // one-minute retry; 1 becomes 2 and selects thirty minutes.
            switch (resendCount)
            {
                case 1:
                    sb.AppendLine("The system will try to send the email message again in a minute.");
                    dateTime = now.CeilingToMinute().AddMinutes(1);
                    break;
                case 2:
                    sb.AppendLine("The system will try to send the email message again in 30 minutes.");
                    dateTime = now.CeilingToMinute().AddMinutes(30);
                    break;
                case 3:
                    sb.AppendLine("The system will try to send the email message again in a hour.");
                    dateTime = now.CeilingToHour(isCeilingIfOver: true).AddHours(1);
                    break;
                default:
                    sb.AppendLine("The system will try to send the email message again tomorrow.");
                    // Every attempt from the fourth on uses the day-based ceiling plus four hours.
                    dateTime = now.CeilingToDay(isCeilingIfOver: true).AddHours(4);
                    break;
            }
        }
        sb.AppendLine();
        sb.AppendLine("Check the SMTP client settings in the application configuration and also verify that you can send emails to recipients from an email in another domain.");

        Logger.LogError(ElrivioLogSections.EMAILS, ex, sb.ToString());

        // The state becomes LastSendingFailed and the successful-send date is cleared, so the row
        // stays eligible for LoadEmailsFromDatabase while the count is below the maximum.
        return UpdateEmailByDirectQueryAsync(email, MailMessageState.LastSendingFailed, dateSuccessfulltSent: null, scheduledDeliveryDate: dateTime, resendCount: resendCount);
    }


    [EditorBrowsable(EditorBrowsableState.Never)]
    public static async Task UpdateEmailByDirectQueryAsync(EmailMessage email, MailMessageState state, DateTime? dateSuccessfulltSent, DateTime? scheduledDeliveryDate, int resendCount)
    {
        // The statement targets the row by Id and overwrites all four columns with the given
        // values, including nulls.
        ElrivioUpdateStatement updateStatement = ElrivioUpdateStatement.Create(email.ElrivioSession.GetClassInfo<EmailMessage>())
            .WithId(email.Id, nameof(EmailMessage.Id))
            .WithProperty(nameof(EmailMessage.MailMessageState), state)
            .WithProperty(nameof(EmailMessage.DateSuccessfullySent), dateSuccessfulltSent)
            .WithProperty(nameof(EmailMessage.ScheduledDeliveryDate), scheduledDeliveryDate)
            .WithProperty(nameof(EmailMessage.ResendCount), resendCount);

        await email.ElrivioSession.DataLayer.ModifyDataAsync(updateStatement).ConfigureAwait(false);
    }
}
