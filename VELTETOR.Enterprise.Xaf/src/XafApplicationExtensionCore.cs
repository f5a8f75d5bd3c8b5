/*
 * Provides application-level helpers for an XAF application that implements
 * IElrivioXafApplication. They cast to that interface, turn internal DOC# links into context help
 * URLs, dispatch application URIs, create sessions and units of work from its factory, and build a
 * catalogue of actions. HandleApplicationUri(string) runs ConvertUri first, parses the result with
 * ApplicationUri.Parse and then passes it to the application's handler. GetXafActions joins
 * controller actions with their application model entries to build XafAction records keyed by
 * action id.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Utils;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.ContextHelp;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise
{
    public static class XafApplicationExtensionCore
    {
        /// <summary>
        /// Marks an internal URI that points to a documentation page; the text after it is the page
        /// name.
        /// </summary>
        private const string DOCUMENTATION_PREFIX = "DOC#";

        public static IElrivioXafApplication ToElrivioXafApplication(this XafApplication application)
        {
            // Returns the application as IElrivioXafApplication and throws through ThrowIfNotType
            // when it does not implement that interface.
            return ElrivioArgumentException.ThrowIfNotType<IElrivioXafApplication>(application, nameof(application));
        }

        /// <summary>
        /// URIs without the prefix come back unchanged; "DOC#" alone throws. A missing
        /// ContextHelpManager also throws. When the generated URL is invalid and the application is
        /// an XafApplication, an error alert is shown, and then null is returned.
        /// </summary>
        public static string ConvertUri(IElrivioXafApplication application, string internalUri, bool showAlerterIfInvalid = false)
        {
            if (internalUri.StartsWith(DOCUMENTATION_PREFIX) == false)
            {
                return internalUri;
            }

            if (internalUri.Length == DOCUMENTATION_PREFIX.Length)
            {
                throw new InvalidOperationException("Documentation prefix DOC# must have a page name after the # character!");
            }

            // The range runs from the prefix length to the end; for "DOC#Setup" this is 4..9,
            // which gives "Setup".
            string page = internalUri[DOCUMENTATION_PREFIX.Length..internalUri.Length];

            if (application.ContextHelpManager == null)
            {
                throw new InvalidOperationException("IElrivioXafApplication.ContextHelpManager is empty! Set this property in XafApplication builder ConfigureSetup method!");
            }

            // When the model options do not implement IElrivioModelOptions, the method returns null
            // without any alert.
            if (application.Model?.Options is IElrivioModelOptions elrivioModelOptions)
            {
                ContextHelpUrl contextHelpUrl = application.ContextHelpManager.GeneratePageUrl(elrivioModelOptions, page);
                if (contextHelpUrl.IsValid)
                {
                    return contextHelpUrl.Url;
                }
                if (application is XafApplication xafApplication)
                {
                    ElrivioAlertInfo elrivioAlertInfo = ElrivioAlertInfo.CreateError(contextHelpUrl.Error.Subject, contextHelpUrl.Error.Message);
                    xafApplication.ShowAlert(elrivioAlertInfo, true);
                }
            }
            return null;
        }

        public static void HandleApplicationUri(this IElrivioXafApplication application, string uri)
        {
            // A DOC# link is resolved to its help URL here; any other URI passes through unchanged
            // before parsing.
            uri = ConvertUri(application, uri, true);
            ApplicationUri appUri = ApplicationUri.Parse(uri);
            HandleApplicationUri(application, appUri);
        }

        public static void HandleApplicationUri(this IElrivioXafApplication application, ApplicationUri uri)
        {
            ElrivioArgumentException.ThrowIfNull(application, nameof(application));

            application.HandleApplicationUri(uri);
        }

        public static IElrivioSession CreateSession(this IElrivioXafApplication application)
        {
            return application.UnitOfWorkFactory.CreateSession();
        }

        public static IElrivioUnitOfWork CreateUnitOfWork(this IElrivioXafApplication application)
        {
            return application.UnitOfWorkFactory.CreateUnitOfWork();
        }

        /// <summary>
        /// Controllers come from application.GetControllers(), and a null predicate accepts
        /// everything. Actions with no ActionDesign model entry are skipped. When an action id
        /// repeats, the last action seen replaces the earlier ones in the dictionary.
        /// </summary>
        public static Dictionary<string, XafAction> GetXafActions(this IElrivioXafApplication application,
            Func<Controller, bool> controllerPredicate = null,
            Func<ActionBase, bool> actionPredicate = null,
            IElrivioSession session = null)
        {
            var controllers = application.GetControllers();
            if (controllers == null || controllers.Count == 0)
            {
                return new Dictionary<string, XafAction>();
            }
            var xafActions = new Dictionary<string, XafAction>(100);

            controllerPredicate ??= x => true;
            actionPredicate ??= x => true;

            foreach (Controller controller in controllers.Where(controllerPredicate))
            {
                foreach (ActionBase action in controller.Actions.Where(actionPredicate))
                {
                    var modelAction = application.Model.ActionDesign.Actions[action.Id];
                    if (modelAction == null)
                    {
                        continue;
                    }
                    // Only an SVG image keeps its bytes; a raster image or an empty image name
                    // leaves Image null.
                    ImageInfo? image = string.IsNullOrWhiteSpace(modelAction.ImageName) ? null : ImageLoader.Instance.GetImageInfo(modelAction.ImageName);
                    var xafAction = new XafAction(session)
                    {
                        Image = image?.IsSvgImage == true ? image.Value.ImageBytes : null,
                        ActionId = action.Id,
                        Caption = modelAction.Caption,
                        ModuleName = action.Controller.GetType().FullName,
                        ControllerName = action.Controller.GetType().Name,
                        OriginalAction = action,
                    };
                    // An empty caption falls back to the action id, so every entry has display
                    // text.
                    if (string.IsNullOrWhiteSpace(xafAction.Caption))
                    {
                        xafAction.Caption = xafAction.ActionId;
                    }
                    xafActions[action.Id] = xafAction;
                }
            }
            return xafActions;
        }
    }
}
