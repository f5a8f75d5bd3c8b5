/*
 * Runs immediate validation for a WinForms list view whose editor wraps a GridControl with a
 * GridView or a TreeList. Whether it applies depends on the lookup popup flag, the view's edit
 * rights and the ImmediateValidationAttribute on the bound collection member; that check also
 * records server mode. Row or node validation, data source changes and the object space's
 * RulesValidated event trigger validation in the "Save" context. Buffered mode, a missing
 * attribute or server mode validate the changed objects, and direct client mode validates every
 * row. Failing results are highlighted, and a deferred action can bring a hidden nested list view
 * into view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraLayout;

using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Validation;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Utils;

using Control = System.Windows.Forms.Control;


namespace VELTETOR.Enterprise.Xaf.Win.Code.Validation
{
    /// <summary>
    /// Stellt die sofortige Validierung für eine <see cref="DevExpress.ExpressApp.ListView"/> bereit.
    /// </summary>
    public class ImmediateValidationListView : ImmediateValidation
    {      
        /// <summary>
        /// Die <see cref="DevExpress.ExpressApp.ListView"/> für die das Event-Handling aktiviert oder deaktiviert werden kann.
        /// </summary>
        public ListView ListView
        {
            get;
            private set;
        }

        /// <summary>
        /// True when the frame's template is a lookup popup. Such views are never set up for
        /// immediate validation, and ValidateInternal does nothing for them.
        /// </summary>
        public bool IsLookup
        {
            get;
        }

        /// <summary>
        /// Read from the collection member the view is bound to, and null when there is no such
        /// member or it carries no attribute. Null is treated like Buffered mode when choosing what
        /// to validate and how to react to RulesValidated.
        /// </summary>
        private ImmediateValidationAttribute ImmediateValidationAttribute
        {
            get;
            set;
        }

        /// <summary>
        /// Liefert ob der Validator für eine List-View im ServerMode arbeitet und validiert dann dann die Instanzen ohne Culling (diese validiert alle Änderungen im ServerMode nur bei Commit)
        /// </summary>
        public bool IsServerMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ImmediateValidationListView"/> Klasse.
        /// </summary>
        /// <param name="listView">Die <see cref="DevExpress.ExpressApp.ListView"/> für die die Validierung aktiviert wird.</param>
        public ImmediateValidationListView(ListView listView, Frame frame) : base(listView)
        {
            ElrivioArgumentException.ThrowIfNull(listView, "listView");
            ElrivioArgumentException.ThrowIfNull(frame, "frame");
            ListView = listView;

            IsLookup = frame.Template is ILookupPopupFrameTemplate;

            ConstructorCompleted();
        }

        /// <summary>
        /// Prüft, ob eine Validation aktiviert werden soll.
        /// </summary>
        protected override bool CheckIfViewIsForImmediateValidation() {
            // Example: a view bound to an aggregated collection with no attribute and AllowEdit
            // false is validated. A view whose collection attribute is disabled is validated only
            // when AllowEdit is true, which is also the only condition for unbound views.
            var isForImmediateValidation = false;
            if (!IsLookup) {
                // IsServerMode is assigned only here; ValidateInternal and
                // Control_DataSourceChanged read it later.
                IsServerMode = ListView.Model.DataAccessMode != CollectionSourceDataAccessMode.Client;   
                var pcs = ListView.CollectionSource as PropertyCollectionSource;
                // Überprüfen, ob die ListView an einer Collection hängt
                if (!string.IsNullOrWhiteSpace(pcs?.MemberInfo.Name)) {
                    ImmediateValidationAttribute = pcs.MemberInfo.FindAttribute<ImmediateValidationAttribute>();
                    if (ImmediateValidationAttribute == null || ImmediateValidationAttribute.IsEnabled) {
                        if ((ListView.AllowEdit || pcs.MemberInfo.IsAggregated)) {
                            isForImmediateValidation = true;
                        }
                    } else { // Wenn das OB einen Listview deaktiviert hat und an einer Collection hängt, dann immer validiern
                        if (ListView.AllowEdit) { 
                            isForImmediateValidation = true;
                        }
                    }
                } else { // Listview ist nicht an einer Collection gebunden
                    if (ListView.AllowEdit) { 
                        isForImmediateValidation = true;
                    }
                }
            }
            return isForImmediateValidation;
        }

        protected override void HandleOnControlsCreatedInternal()
        {
            var registerWinEvents = false;
            // Grid events are hooked only when the focused view is a GridView, while tree lists
            // are hooked directly. When neither is found, the validator disables itself because it
            // has no row-level trigger.
            if (ListView.GetListEditorWrapper() is IGridLikeListEditorWrapper gridLikeWrapper) {
                // GridView

                if (gridLikeWrapper.Control is GridControl gridControl) {
                    if (gridControl.FocusedView is GridView gridView) {
                        gridControl.DataSourceChanged += Control_DataSourceChanged;
                        gridView.ValidateRow += GridView_ValidateRow;
                        registerWinEvents = true;
                    }
                }

                // TreeList

                if (gridLikeWrapper.Control is TreeList treeList) {
                    treeList.DataSourceChanged += Control_DataSourceChanged;
                    treeList.ValidateNode += TreeList_ValidateNode;
                    registerWinEvents = true;
                }
            }
            if (!registerWinEvents) {
                IsEnabled = registerWinEvents;
            }
            // Only direct mode validates all rows right after the controls exist.
            if (ImmediateValidationAttribute != null && ImmediateValidationAttribute.Mode == ImmediateValidationMode.Direct) {
                Validate("Save");
            }
        }
        
        protected override void HandleOnActivatedEventInternal()
        {
            // RulesValidated is the only object space event used here; grid and tree events are
            // added when the controls are created.
            if (ObjectSpace != null) {
                ObjectSpace.RulesValidated += AdvancedUnitOfWork_Validated;
            }
        }

        /// <summary>
        /// Deaktiviert das Event-Handling.
        /// </summary>
        protected override void HandleOnDeactivatedInternal()
        {
            // Unhooks the same grid or tree events that HandleOnControlsCreatedInternal added,
            // then RulesValidated, and drops the reference to the list view.
            if (ListView.GetListEditorWrapper() is IGridLikeListEditorWrapper gridLikeWrapper) {
                // GridView
                if (gridLikeWrapper.Control is GridControl gridControl) {
                    if (gridControl.FocusedView is GridView gridView) {
                        gridControl.DataSourceChanged -= Control_DataSourceChanged;
                        gridView.ValidateRow -= GridView_ValidateRow;
                    }
                }
                // TreeList
                if (gridLikeWrapper.Control is TreeList treeList) {
                    treeList.DataSourceChanged -= Control_DataSourceChanged;
                    treeList.ValidateNode -= TreeList_ValidateNode;
                }
            }

            if (ObjectSpace != null)
            {
                ObjectSpace.RulesValidated -= AdvancedUnitOfWork_Validated;
            }

            ListView = null;
        }

        /// <summary>
        /// Holds the row being validated only while GridView_ValidateRow runs, so ValidateInternal
        /// adds it to the targets.
        /// </summary>
        private object CurrentObjectToValidate
        {
            get;
            set;
        }

        /// <summary>
        /// Validiert die geänderten bzw. angezeigten Objekte der ListView.
        /// </summary>
        protected override void ValidateInternal(string validationContext) 
        {
            if (ObjectSpace != null && !ListView.IsDisposed && !IsLookup) {
                var validateObjects = new List<object>();

                // Example: in buffered mode, with two changed objects and a row being validated
                // that is not one of them, three objects are passed; outside row validation only
                // the two are passed.
                if (CurrentObjectToValidate != null) {
                    validateObjects.Add(CurrentObjectToValidate);
                }
                // Buffered mode, a missing attribute or server mode validate the unit of work's
                // changed objects, so a server-mode data source is never enumerated. Direct mode
                // in client mode validates every item of the grid's or tree's data source.
                if (ImmediateValidationAttribute == null || ImmediateValidationAttribute.Mode == ImmediateValidationMode.Buffered || IsServerMode) {
                    validateObjects.AddRange(ObjectSpace.ElrivioUnitOfWork.GetChangedObjects());
                } else {
                    if (ListView.GetListEditorWrapper() is IGridLikeListEditorWrapper gridLikeWrapper) {
                        if (gridLikeWrapper.Control is GridControl gridControl) {
                            if (gridControl.FocusedView is GridView gridView) {
                                if (gridView.GridControl?.DataSource is IEnumerable enumerable) {
                                    validateObjects.AddRange(enumerable.OfType<object>());
                                }
                            }
                        }
                        if (gridLikeWrapper.Control is TreeList treeList) {
                            if (treeList.DataSource is IEnumerable enumerable) {
                                validateObjects.AddRange(enumerable.OfType<object>());
                            }
                        }
                    }
                }
                if (validateObjects.Count > 0) {
                    ObjectSpace.ElrivioUnitOfWork.ValidateTargetObjects(validateObjects, validationContext, false, false, false, ValidationResultType.SimpleMessage);
                }
            }
        }

        private void TreeList_ValidateNode(object sender, ValidateNodeEventArgs e)
        {
            Validate("Save");
        }

        /// <summary>
        /// Direct mode in client mode revalidates when a non-null data source arrives; in every
        /// other case, including a removed data source, old highlights are cleared. The return
        /// keeps a grid sender from reaching the tree list check.
        /// </summary>
        private void Control_DataSourceChanged(object sender, System.EventArgs e)
        {
            if (sender is GridControl gridControl) {
                if (gridControl.DataSource != null && !IsServerMode && ImmediateValidationAttribute?.Mode == ImmediateValidationMode.Direct) {
                    Validate("Save");
                } else {
                    ListView.ClearValidationResult();
                }
                return;
            }
            if (sender is TreeList treeList) {
                if (treeList.DataSource != null && !IsServerMode && ImmediateValidationAttribute?.Mode == ImmediateValidationMode.Direct) {
                    Validate("Save");
                } else {
                    ListView.ClearValidationResult();
                }
            }
        }

        private void GridView_ValidateRow(object sender, ValidateRowEventArgs e)
        {
            if (e.Row != null && ListView != null && !ListView.IsDisposed)
            {
                // The finally block resets the row even when Validate throws, so a later
                // validation does not include a stale row.
                try {
                    CurrentObjectToValidate = e.Row;
                    Validate("Save");
                } finally {
                    CurrentObjectToValidate = null;
                }
            }
        }
        
        /// <summary>
        /// In buffered mode or with no attribute, a Manual run is highlighted here; in direct mode
        /// the view starts its own validation of all rows instead. A BeforeTransactionCommit run is
        /// handled only while this validator is validating.
        /// </summary>
        private void AdvancedUnitOfWork_Validated(object sender, SessionValidatedArgs e)
        {
            if (e.Trigger == ValidationRequestTrigger.Manual) {
                if (ImmediateValidationAttribute == null || ImmediateValidationAttribute.Mode == ImmediateValidationMode.Buffered) {
                    ListView.HighlightValidationResult(e.Result);
                    RegisterFocusErrorsAction(e);
                } else {
                    Validate("Save");
                }
            } else if (e.Trigger == ValidationRequestTrigger.BeforeTransactionCommit && IsValidating) {
                ListView.HighlightValidationResult(e.Result);
                RegisterFocusErrorsAction(e);
            }
        }

        private void RegisterFocusErrorsAction(SessionValidatedArgs e) {
            // Does nothing unless the result has errors, no earlier action has shown them and the
            // list control exists. Only error results whose target is the view's object type or a
            // subtype of it count.
            if (!e.VisibleRulesHandled && e.Result.ValidationOutcome == ValidationOutcome.Error && ListView != null && ListView.IsControlCreated) {
                if (ListView.Control is Control listViewControl) {
                    if (e.Result.Results.Any(x => x.ValidationOutcome == ValidationOutcome.Error && ListView.ObjectTypeInfo.Type.IsAssignableFrom(x.Target.GetType()))) {
                        // A visible list control already shows its highlights, so the args are
                        // only marked handled.
                        if (listViewControl.Visible) {
                            e.VisibleRulesHandled = true;
                        } else {
                            var found = false;
                            var currentControl = listViewControl;
                            while (!found && currentControl.Parent != null) {
                                currentControl = currentControl.Parent;
                                if (currentControl is LayoutControl parentLayoutControl) {
                                    // Walks up from the list control to the nearest parent
                                    // implementing INestedFrameTemplate; that control is the item
                                    // brought into view and focused.
                                    var nestedFrameTemplate = listViewControl;
                                    while (nestedFrameTemplate != null && nestedFrameTemplate is not INestedFrameTemplate) {
                                        nestedFrameTemplate = nestedFrameTemplate.Parent;
                                    }
                                    if (nestedFrameTemplate != null) {
                                        // Runs later and does nothing if an earlier action already
                                        // handled the visible rules. ListViewValidationIndex gives
                                        // it its order slot.
                                        var action = new ValidatedAction((innerArgs) => {
                                            if (!innerArgs.VisibleRulesHandled) {
                                                parentLayoutControl.SuspendLayout();
                                                parentLayoutControl.BeginUpdate();
                                                var item = parentLayoutControl.GetItemByControl(nestedFrameTemplate);
                                                parentLayoutControl.FocusHelper.PlaceItemIntoView(item);
                                                nestedFrameTemplate.Focus();
                                                parentLayoutControl.EndUpdate();
                                                parentLayoutControl.ResumeLayout();
                                                innerArgs.VisibleRulesHandled = true;
                                            }
                                        }) {
                                            OrderIndex = ImmediateValidation.ListViewValidationIndex
                                        };
                                        e.RegisterAction(action);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
