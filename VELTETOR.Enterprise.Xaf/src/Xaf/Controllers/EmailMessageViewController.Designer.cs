namespace VELTETOR.Enterprise.Xaf.Controllers
{
    partial class EmailMessageViewController
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.CancelSendingEmailAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            this.CancelSendingEmailAction.Caption = "Cancel Sending Email";
            this.CancelSendingEmailAction.Category = "Edit";
            this.CancelSendingEmailAction.ConfirmationMessage = null;
            this.CancelSendingEmailAction.Id = "CancelSendingEmailAction";
            this.CancelSendingEmailAction.SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects;
            this.CancelSendingEmailAction.ToolTip = null;
            this.CancelSendingEmailAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.CancelSendingEmailAction_Execute);
            this.CancelSendingEmailAction.Executing += CancelSendingEmailAction_Executing;
            this.Actions.Add(this.CancelSendingEmailAction);
            this.TargetObjectType = typeof(VELTETOR.Enterprise.BusinessModelling.EmailMessage);
        }

        #endregion

        private DevExpress.ExpressApp.Actions.SimpleAction CancelSendingEmailAction;
    }
}
