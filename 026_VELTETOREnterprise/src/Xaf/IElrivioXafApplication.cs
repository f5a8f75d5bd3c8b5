using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Xaf.Api;
using VELTETOR.Enterprise.Xaf.BusinessObjects;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.Collections;
using VELTETOR.Enterprise.Xaf.Code.ContextHelp;
using VELTETOR.Enterprise.Xaf.Code.Dashboard;
using VELTETOR.Enterprise.Xaf.Code.Globalization;
using VELTETOR.Enterprise.Xaf.Code.Navigation;
using VELTETOR.Enterprise.Xaf.Code.Wizard;
using VELTETOR.Enterprise.Xaf.Help;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xaf.Logging;
using VELTETOR.Enterprise.Xaf.Model;
using VELTETOR.Enterprise.Xaf.Modules;
using VELTETOR.Enterprise.Xaf.Resource;
using VELTETOR.Enterprise.Xaf.Security.Impl;
using VELTETOR.Enterprise.Xaf.Security.Ui;
using VELTETOR.Enterprise.Xaf.Ui;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.ObjectFinder.Core.Impl;
using VELTETOR.Enterprise.ObjectFinder.Core.Interface;
using VELTETOR.Enterprise.ObjectFinder.UI.Action;
using VELTETOR.Enterprise.ObjectFinder.UI.Dialog;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xaf.Audit.Dialog;
using VELTETOR.Enterprise.Xaf.Notification;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Wizard.Change;
using VELTETOR.Enterprise.Xaf.Audit;
using VELTETOR.Enterprise.Xaf.Mcp;
using VELTETOR.Enterprise.Xaf.Notes;
using VELTETOR.Enterprise.Xaf.Office;
using VELTETOR.Enterprise.Xaf.Profiling;
using VELTETOR.Enterprise.Xaf.Tag;
using VELTETOR.Enterprise.Xaf.Telemetry;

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
    TranslationOptions GetTranslationOptions()
    {
        // This default supplies a null first argument and no entries. Implementations can override
        // it to give real options.
        return new TranslationOptions(null, Array.Empty<string>());
    }
}
