/*
 * Default lookup editor for Document members that adds an open-document button and replaces the
 * dropdown with a document chooser. CreateEditorButtons builds the button, tags it and inserts it
 * ahead of the open-object button. The availability override shows the button only when it can be
 * used, and the click override recognises it by tag and passes other tags to the base. Opening the
 * popup is cancelled; instead the chooser runs in a nested object space, and a single chosen
 * document is copied back into the editor.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Code.DMS;
using VELTETOR.Enterprise.Xaf.Win.Code.DMS;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using System.ComponentModel;
using System;


#nullable enable
namespace VELTETOR.Enterprise.Xaf.Win.Editors {
    [PropertyEditor(typeof(Document), true)]
    public class DocumentLookupPropertyEditor : ElrivioLookupPropertyEditor {
        /// <summary>
        /// Tag that marks the open-document button, compared in ProcessEditorButtonClick to route
        /// its clicks.
        /// </summary>
        private const string OPEN_DOCUMENT_BUTTON_TAG = "OpenDMSDocument";


        private DevExpress.XtraEditors.Controls.EditorButton OpenDocumentButton { get; set; }
        public DocumentLookupPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) {
        }

        protected override void CreateEditorButtons(ElrivioLookupEdit lookupEdit) {
            base.CreateEditorButtons(lookupEdit);

            DevExpress.ExpressApp.Utils.ImageInfo imageInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Action_OpenDocument");

            new EditorButtonImageOptions().AssignSmallImage(imageInfo);

            OpenDocumentButton = new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Editors_DocumentLookupPropertyEditor_SetRepositoryItemReadOnly_OpenCaption);
            OpenDocumentButton.ImageOptions.AssignImage(imageInfo, 14);
            // Keeps the button's font family but sets 10 point underlined text.
            OpenDocumentButton.Appearance.Font = new System.Drawing.Font(OpenDocumentButton.Appearance.Font.FontFamily, 10, System.Drawing.FontStyle.Underline);
            OpenDocumentButton.Tag = OPEN_DOCUMENT_BUTTON_TAG;

            // Inserting at the open-object button's index places the new button just before it and
            // moves that button one place right.
            int indexOpenObjectButton = lookupEdit.Properties.Buttons.IndexOf(OpenObjectButton);
            lookupEdit.Properties.Buttons.Insert(indexOpenObjectButton, OpenDocumentButton);

            if (DropDownButton is not null) {
                // Make the Choose button appear clickable
                DropDownButton.Kind = ButtonPredefines.Combo;
            }
        }

        protected override void UpdateEditorButtonsAvailabilityCore(ElrivioLookupEdit lookupEdit) {

            if (OpenDocumentButton is not null) {
                // Enabled only when the current value is a Document, an object space exists and
                // the user may read that document. Visible copies Enabled, so the button is hidden
                // rather than greyed. Nothing happens before the button exists.
                OpenDocumentButton.Enabled = (lookupEdit is not null) && lookupEdit.EditValue is Document document && ObjectSpace != null
                    && PermissionHelper.HasReadPermission(ObjectSpace, document);
                OpenDocumentButton.Visible = OpenDocumentButton.Enabled;
            }
        }

        protected override void ProcessEditorButtonClick(ElrivioLookupEdit lookupEdit, DevExpress.XtraEditors.Controls.EditorButton button, string buttonTag) {

            if (buttonTag == OPEN_DOCUMENT_BUTTON_TAG) {
                var document = lookupEdit.EditValue as Document;
                if (document is not null) {
                    DmsXafHelperWin.OpenDocument(document, XafApplication);
                }
            } else {
                base.ProcessEditorButtonClick(lookupEdit, button, buttonTag);
            }
        }
        protected override void OnQueryPopUp(CancelEventArgs e) {
            // Cancelling stops the normal dropdown, and the chooser dialog takes its place.
            e.Cancel = true;
            Document? choosenDocument = null;
            using (var nestedObjectSpace = (IElrivioNestedObjectSpace)ObjectSpace.CreateNestedObjectSpace()) {
                Document[] chosenObjects = DmsXafHelperWin.OpenDocumentChooser(nestedObjectSpace, XafApplication, true);
                // Exactly one chosen document is accepted; none or several leave the value
                // unchanged.
                if (chosenObjects.Length == 1) {
                    choosenDocument = chosenObjects[0];
                    // Committing the nested space pushes its changes to the parent space, so
                    // GetObject there returns the parent's instance of the chosen document.
                    nestedObjectSpace.CommitChanges();
                    // find an object instance from not nested view (transaction)
                    choosenDocument = ObjectSpace.GetObject(choosenDocument);
                }
            }
            if (choosenDocument is not null) {
                Control.EditValue = choosenDocument;
            }
        }
    }

}

#nullable disable
