/*
 * Outgoing SMTP mail settings: host, port, secure socket mode, authentication credentials, sender
 * address, timeout, and attachment and per-mailing limits, which can be turned into an
 * ISmtpOptions object.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Emailing;
using VELTETOR.Enterprise.Xpo;

public interface IMailConfiguration : IXpoPersistentObject
{
    [Size(255)]
    string HostName { get; set; }

    bool IsEnabled { get; set; }

    /// <summary>
    /// Read-only here, so unlike the other limits it cannot be set directly.
    /// </summary>
    long MaxAllAttachmentsSize { get; }

    int MaxAttachmentCount { get; set; }

    long MaxAttachmentSize { get; set; }

    int MaxEmailCountPerMailing { get; set; }

    [Nullifier]
    [Size(GeneralObject.EmailAddressSize)]
    string OutgoingMailAddress { get; set; }

    [Size(255)]
    string Password { get; set; }

    int Port { get; set; }

    /// <summary>
    /// Stored as a double with a one-minute null-value default correction; the TimeSpan pair below
    /// converts it.
    /// </summary>
    [NullValueDefaultCorrection(NewDateTimePreciseDurationSpan.OneMinute)]
    double Timeout { get; set; }

    TimeSpan TimeoutAsTimeSpan();
    void SetTimeout(TimeSpan value);

    bool UseAuthentication { get; set; }

    [Size(GeneralObject.EmailAddressSize)]
    string UserName { get; set; }

    ElrivioSecureSocketOptions SecureSocketOptions { get; set; }

    #region --- methods ---

    ISmtpOptions ToSmtpOptions();

    #endregion
}
