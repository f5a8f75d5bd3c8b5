using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Enterprise.Xaf.Logic;

namespace VELTETOR.Enterprise.Xaf;

/// <summary>
/// Module for a .NET Xaf project
/// </summary>
public interface IElrivioXafModule : IViewLogicProvider
{
    /// <summary>
    /// <inheritdoc cref="Editors.IElrivioEditorHandler" path="summary"/>
    /// </summary>
    public IElrivioEditorHandler GetEditorHandler();
}

/// <summary>
/// Handles the URI the application was started with. The getter's result is nullable, so callers
/// must handle the case where there is no start-up URI.
/// </summary>
public interface IXafApplicationUriHandler :
    IApplicationUriHandler
  , IElrivioXafApplication
  , ICurrentUserProvider
  , IControllersProvider
{
    /// <summary>
    /// Registers an <see cref="ApplicationUri"/> on application start-up.
    /// </summary>
    public void RegisterApplicationUriOnStartUp(ApplicationUri uri);

    /// <summary>
    /// Returns the <see cref="ApplicationUri"/> that started the Application.
    /// </summary>
    public ApplicationUri? GetApplicationUriOnStartUp();
}
