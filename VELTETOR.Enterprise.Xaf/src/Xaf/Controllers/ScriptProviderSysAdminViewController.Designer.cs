namespace VELTETOR.Enterprise.Xaf.Controllers {
    partial class ScriptProviderSysAdminViewController {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.UpdateScriptCacheAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            // 
            // UpdateScriptCacheAction
            // 
            this.UpdateScriptCacheAction.Caption = "Update Script Cache";
            this.UpdateScriptCacheAction.Category = "Edit";
            this.UpdateScriptCacheAction.ConfirmationMessage = null;
            this.UpdateScriptCacheAction.Id = "UpdateScriptCacheAction";
            this.UpdateScriptCacheAction.ToolTip = null;
            this.UpdateScriptCacheAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.UpdateScriptCacheAction_Execute);
           
            // Add actions to collection
            this.Actions.Add(this.UpdateScriptCacheAction);

            // ScriptProviderSysAdminViewController
            // 
            this.TargetObjectType = typeof(VELTETOR.Enterprise.BusinessModelling.Scripting.IScriptProvider);

        }

        #endregion

        private DevExpress.ExpressApp.Actions.SimpleAction UpdateScriptCacheAction;
    }
}
