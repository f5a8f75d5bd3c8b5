/*
 * Installs a custom SMTP client service in the shared SmtpClientFactory while the host configures
 * its services. The null check runs at once, but the swap happens only when the host builds.
 */
using VELTETOR.Enterprise.Emailing;
using VELTETOR.Utils;
using Microsoft.Extensions.Hosting;

namespace VELTETOR.Enterprise;

public static class HostBuilderExtension
{
    public static IHostBuilder UseSmtpClient(this IHostBuilder hostBuilder, ISmtpClientService smtpClientService)
    {
        ElrivioArgumentException.ThrowIfNull(smtpClientService, nameof(smtpClientService));

        return hostBuilder.ConfigureServices(
            (x, y) => { SmtpClientFactory.ChangeSmtpClientService(smtpClientService); });
    }
}
