using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Xaf.BusinessObjects;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.ContextHelp;
using VELTETOR.Enterprise.Xaf.Code.Globalization;
using VELTETOR.Enterprise.Xaf.Code.Navigation;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xaf.Modules;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.BusinessModelling.Security;

namespace VELTETOR.Enterprise.Xaf;

/// <summary>
/// Represents an Elrivio application.
/// </summary>
public interface IElrivioXafApplication : IApplicationUriHandler, ICurrentUserProvider, IControllersProvider
{
    /// <summary>
    /// Gets the application model.
    /// </summary>
    IModelApplication Model { get; }

    /// <summary>
    /// Gets the logger.
    /// </summary>
    ILogger Logger { get; }

    /// <summary>
    /// Gets the unit of work factory for the application.
    /// </summary>
    IUnitOfWorkFactory UnitOfWorkFactory { get; }

    /// <summary>
    /// Gets or set the help manager.
    /// </summary>
    IContextHelpManager? ContextHelpManager { get; set; }

    /// <summary>
    /// Gets the application modules.
    /// </summary>
    ElrivioXafModules ElrivioModules { get; }

    /// <summary>
    /// Gets the translation options for the application.
    /// </summary>
    /// <returns>The <see cref="TranslationOptions"/></returns>
#if NETFRAMEWORK
    // .NET Framework has no default interface members: implementers supply it.
    TranslationOptions GetTranslationOptions();
#else
    TranslationOptions GetTranslationOptions()
    {
        // This default supplies a null first argument and no entries. Implementations can override
        // it to give real options.
        return new TranslationOptions(null, Array.Empty<string>());
    }
#endif
}
