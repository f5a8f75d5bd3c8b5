using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Utils;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    /// <summary>
    /// Contains the actions applicable to a data object that implements the IObjectUrl interface.
    /// </summary>
    /// <seealso cref="IObjectUrl"/>
    /// <seealso cref="VELTETOR.Enterprise.BusinessModelling.General.IObjectUrl"/>
    public partial class ObjectUrlViewController : ElrivioViewController
    {
        /// <summary>
        /// An action that opens the URL specified by the <see cref="IObjectUrl.Url"/> member in a web browser.
        /// </summary>
        public ElrivioSimpleAction OpenUrlInWebBrowserAction { get; private set; }

        /// <summary>
        /// Initializes the controller
        /// </summary>
        public ObjectUrlViewController() => TargetObjectType = typeof(IObjectUrl);

        /// <inheritdoc/>
        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);
            // The criteria keep the action unavailable while the record has no URL. The
            // confirmation is asked before anything is started.
            OpenUrlInWebBrowserAction = factory.CreateSimpleAction("OpenUrlInWebBrowser", SecurityMode.None)
                                               .SetCaption("Open URL")
                                               .SetCategory("View")
                                               .SetConfirmationMessage("Do you really want to open URL of selected record in web browser?")
                                               .SetSingleSelectionDependency()
                                               .SetCriteria("Url is not null", "Url is empty")
                                               .OnExecute(OpenUrlInWebBrowserActionOnExecute)
                                               .Build();
        }

        [GeneratedRegex("((file|gopher|news|nntp|telnet|http|ftp|https|ftps|sftp)://)+(([a-zA-Z0-9\\._-]+\\.[a-zA-Z]{2,15})|([0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}))(/[a-zA-Z0-9\\&amp;%_\\./-~-]*)?",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline, "cs-CZ")]
        private static partial Regex CreateRegex();

        /// <inheritdoc/>
        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            base.UpdateActionAvailability(changeInvoker);

            object[] selectedObjects = GetSelectedObjects().ToArray();

            // The read permission check only means something for a single record, because the
            // action requires exactly one selected record.
            if (selectedObjects.Length == 1)
            {
                OpenUrlInWebBrowserAction.Enabled[ActionManager.INSUFFICIENT_PERMISSIONS] = PermissionHelper.HasReadPermission(ObjectSpace, selectedObjects[0]);
            }
            else
            {
                // With no selection or several selected records, the selection dependency already
                // disables the action, so the permission flag is reset rather than left over from
                // an earlier record.
                OpenUrlInWebBrowserAction.Enabled[ActionManager.INSUFFICIENT_PERMISSIONS] = true;
            }
        }

        private void OpenUrlInWebBrowserActionOnExecute(SimpleExecuteContext context)
        {
            // A record without a URL, or with only whitespace, is skipped without any message.
            if (GetCurrentObject() is IObjectUrl objectWithUrl && !string.IsNullOrWhiteSpace(objectWithUrl.Url))
            {
                // The match must begin at the first character and cover the whole string, or the
                // whole string must be a well-formed URL (a port, query or fragment the pattern
                // does not cover). Otherwise a valid URL followed by other text would pass and the
                // whole string would be handed to the shell.
                if (CreateRegex().Match(objectWithUrl.Url) is { Success: true, Index: 0 } urlMatch
                    && (urlMatch.Length == objectWithUrl.Url.Length || Uri.IsWellFormedUriString(objectWithUrl.Url, UriKind.Absolute)))
                {
                    // The URL is opened through the operating system shell, which picks the
                    // program registered for its protocol.
                    ProcessUtils.StartWithShell(objectWithUrl.Url);
                }
                else
                {
                    throw new InvalidOperationException("The selected object does not have a valid URL set. It must start with the protocol name - for example 'http' and continue ': //'");
                }
            }
        }
    }

}
