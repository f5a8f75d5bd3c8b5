/*
 * Lets string properties be edited and opened as links in a hyperlink edit control. The string
 * editor base asks this class for a repository item and a control, and gets the hyperlink types
 * for both. SetupRepositoryItem sets the item to open on a single click and to use standard text
 * entry. It also sends each OpenLink event to ProcessUtils.OpenUrl.
 */
using System;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.Xaf.Win.Controls.HyperLinkEditControl;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors {
    [PropertyEditor(typeof(string), "ELRIVIO UriPropertyEditor", false)]
    public class UriPropertyEditor : StringPropertyEditor {
        /// <summary>
        /// Holds the control made by CreateControlCore and stays null until then; Control returns
        /// this field.
        /// </summary>
        ElrivioHyperLinkEditControl? hyperlinkEditCore;
        public UriPropertyEditor(Type objectType, IModelMemberViewItem info) : base(objectType, info) { }

        public ElrivioHyperLinkEditControl? Control => hyperlinkEditCore;
        protected override RepositoryItem CreateRepositoryItem() {
            var result = new RepositoryItemElrivioHyperLinkEditControl();
            // The registration is applied to the repository item here and again to the created
            // control in OnControlCreated.
            VELTETOR.Enterprise.EditorExtensions.RegisterSelectTextOnEnter(result);
            return result;
        }
        protected override object CreateControlCore() {
            hyperlinkEditCore = new ElrivioHyperLinkEditControl();
            return hyperlinkEditCore;
        }
        protected override void SetupRepositoryItem(RepositoryItem item) {
            base.SetupRepositoryItem(item);
            RepositoryItemElrivioHyperLinkEditControl properties = (RepositoryItemElrivioHyperLinkEditControl)item;
            properties.SingleClick = true;
            properties.TextEditStyle = TextEditStyles.Standard;
            // The item's OpenLink event is routed to HyperLinkProperties_OpenLink, which opens the
            // link itself.
            properties.OpenLink += HyperLinkProperties_OpenLink;
        }

        private void HyperLinkProperties_OpenLink(object? sender, OpenLinkEventArgs e) {
            var link = e.EditValue;
            // A null edit value opens nothing; any other value is turned into text by
            // interpolation before it is passed on.
            if(link == null)
                return;
            ProcessUtils.OpenUrl($"{link}", false);
        }

        protected override void OnControlCreated() {
            base.OnControlCreated();
            // Control is read after base.OnControlCreated, so the registration targets the control
            // built by CreateControlCore.
            Enterprise.EditorExtensions.RegisterSelectTextOnEnter(Control);
        }
    }
}
