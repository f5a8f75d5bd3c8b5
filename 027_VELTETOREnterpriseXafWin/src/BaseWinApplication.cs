using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Code.ContextHelp;
using VELTETOR.Enterprise.Xaf.Code.Globalization;
using VELTETOR.Enterprise.Xaf.Modules;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xaf.Win;

/// <summary>
/// The WinForms XAF application of the platform: a <see cref="WinApplication"/> that is an
/// <see cref="IElrivioXafApplication"/>. Its object spaces come from the <see cref="UnitOfWorkFactory"/> the launcher
/// sets from the data layer; the application link it was started with is kept until the main window handles it.
/// </summary>
public class BaseWinApplication : WinApplication, IXafApplicationUriHandler
{
    private ApplicationUri? _applicationUriOnStartUp;

    /// <inheritdoc />
    public ILogger Logger { get; } = ElrivioLogger.Get(typeof(BaseWinApplication));

    /// <inheritdoc />
    public IUnitOfWorkFactory UnitOfWorkFactory { get; set; }

    /// <inheritdoc />
    public IContextHelpManager? ContextHelpManager { get; set; }

    /// <inheritdoc />
    public ElrivioXafModules ElrivioModules { get; } = new ElrivioXafModules();

    /// <inheritdoc />
    public TranslationOptions GetTranslationOptions() => new TranslationOptions(null, Array.Empty<string>());

    /// <inheritdoc />
    public IElrivioSecurityUser GetCurrentUserFromSecurity() => UnitOfWorkFactory?.GetCurrentUserFromSecurity();

    /// <inheritdoc />
    public IReadOnlyCollection<Controller> GetControllers() => (MainWindow?.Controllers ?? Enumerable.Empty<Controller>()).ToList();

    /// <inheritdoc />
    public void RegisterApplicationUriOnStartUp(ApplicationUri uri) => _applicationUriOnStartUp = uri;

    /// <inheritdoc />
    public ApplicationUri? GetApplicationUriOnStartUp() => _applicationUriOnStartUp;

    /// <summary>
    /// Handles an application link: before the main window exists it is kept as the start-up link.
    /// </summary>
    public virtual void HandleApplicationUri(ApplicationUri applicationUri)
    {
        if (MainWindow == null)
        {
            RegisterApplicationUriOnStartUp(applicationUri);
            return;
        }

        Logger.LogDebug($"Application uri {applicationUri} ({applicationUri?.OperationType})");
    }

    /// <summary>
    /// Object spaces are made over the application's unit of work factory.
    /// </summary>
    protected override void CreateDefaultObjectSpaceProvider(CreateCustomObjectSpaceProviderEventArgs args)
    {
        args.ObjectSpaceProviders.Add(ElrivioObjectSpaceProvider.Create(UnitOfWorkFactory, args.ConnectionString, null));
    }
}
