/*
 * Contracts for sending mail. ISmtpClientService.Create builds a disposable IElrivioSmtpClient
 * from ISmtpOptions, which carry host, port, socket options, a nullable timeout that may be left
 * unset, a UseAuthentication flag and credentials. The client can connect, send a MailMessage
 * asynchronously with optional cancellation, or save a message to a file path.
 */
using VELTETOR.Enterprise.BusinessModelling;
using MailKit;

namespace VELTETOR.Enterprise.Emailing
{
    public interface IElrivioSmtpClient : IDisposable
    {
        Task ConnectAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task SendAsync(MailMessage email, CancellationToken cancellationToken = default(CancellationToken));
        void Save(MailMessage email, string filePath);
    }

    public interface ISmtpClientService
    {
        IElrivioSmtpClient Create(ISmtpOptions options);
    }

    public interface ISmtpOptions
    {
        string HostName { get; set; }
        string Password { get; set; }
        int Port { get; set; }
        ElrivioSecureSocketOptions SocketOptions { get; set; }
        TimeSpan? Timeout { get; set; }
        bool UseAuthentication { get; set; }
        string UserName { get; set; }
    }
}
