using System;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Templates;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers {
    public partial class ElrivioWinWindowTemplateController {
        private IObjectSpace _messagesObjectSpace;

        /// <summary>
        /// Recalculates the window's status bar messages (server, language and the details of the active view).
        /// </summary>
        public void UpdateWindowStatusMessage() {
            UpdateWindowStatusMessages();
        }

        /// <summary>
        /// Shows the ribbon messages of the record the view works with: the deleted-record notice when it has been deleted,
        /// otherwise the messages an <see cref="IUserInterfaceMessaging"/> record reports. With removeOnly the view is no longer
        /// followed; with registerCommitted the messages are shown again after each commit of the view's object space.
        /// </summary>
        private void UpdateRibbonMessages(IRibbonFormTemplate template, DevExpress.ExpressApp.View view, Boolean removeOnly, Boolean registerCommitted) {
            if (_messagesObjectSpace != null) {
                _messagesObjectSpace.Committed -= MessagesObjectSpace_Committed;
                _messagesObjectSpace = null;
            }
            if (removeOnly || (view == null)) {
                return;
            }
            if (registerCommitted && (view.ObjectSpace != null)) {
                _messagesObjectSpace = view.ObjectSpace;
                _messagesObjectSpace.Committed += MessagesObjectSpace_Committed;
            }
            object currentObject = (view as DetailView)?.CurrentObject;
            if (currentObject is ElrivioBaseObject baseObject && baseObject.IsDeleted) {
                ShowDeletedObjectMessage(template, baseObject);
            }
            else if (currentObject is IUserInterfaceMessaging messaging) {
                foreach (UserInterfaceMessage message in messaging.GetMessages()) {
                    ShowRibbonMessage(template, message);
                }
            }
        }

        private void MessagesObjectSpace_Committed(object sender, EventArgs e) {
            if ((_activeView != null) && (Frame?.Template is IRibbonFormTemplate template)) {
                UpdateRibbonMessages(template, _activeView, false, true);
            }
        }
    }
}
