/*
 * Backs a dialog that collects a name and a filter criterion for a new data set over SystemType.
 * The criterion is entered either in a visual editor or as text. EditorType chooses which of the
 * two fields is required on save. The class-level RuleCriteria also requires CriteriaValid to be
 * true, which parses whichever field is active against SystemType. After a successful save,
 * callers read the criterion through GetCriteria, which uses the same EditorType selection.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise;
using DevExpress.ExpressApp.Model.Core;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent, TypeId("212b7fa7-673f-4969-afbf-6a03bf1ad3cd")]
    [AppearanceRule("NewDataSetDialog_CriteriaVisual_Visibility", Criteria = "EditorType <> 0", Visibility = ViewItemVisibility.Show, TargetItems = "CriteriaVisual")]
    [AppearanceRule("NewDataSetDialog_CriteriaText_Visibility", Criteria = "EditorType <> 1", Visibility = ViewItemVisibility.Show, TargetItems = "CriteriaText")]
    [RuleCriteria("NewDataSetDialog_ValidCriteria", DefaultContexts.Save, "CriteriaValid = true", CustomMessageTemplate = "Criteria must be valid!", UsedProperties = "CriteriaVisual, CriteriaText")]
    [RemoveXafView(RemoveViewType.DetailView)]
    public class NewDataSetDialog : BaseNonPersistentClass {
        private bool saveAsNewObject;
        private NewDataSetEditorType editorType;
        private string name;
        private string criteriaVisual;
        private string criteriaText;

        /// <summary>
        /// The type that the criteria refer to. It is used both by the visual editor's
        /// CriteriaOptions and by CalculateCriteriaValid, so it has to be set before either one
        /// runs.
        /// </summary>
        [Browsable(false)]
        public Type SystemType { get; set; }
        [ImmediatePostData]
        public bool SaveAsNewObject {
            get => saveAsNewObject;
            set => SetPropertyValue(nameof(SaveAsNewObject), ref saveAsNewObject, value);
        }

        [ImmediatePostData]
        public NewDataSetEditorType EditorType {
            get => editorType;
            set => SetPropertyValue(nameof(EditorType), ref editorType, value);
        }

        [RuleRequiredField("NewDataSetDialog_Name_Required", DefaultContexts.Save)]
        public string Name {
            get => name;
            set => SetPropertyValue(nameof(Name), ref name, value);
        }

        [DevExpress.ExpressApp.Editors.CriteriaOptions(nameof(SystemType)), Size(SizeAttribute.Unlimited), EditorAlias("CriteriaPropertyEditor"), ImmediatePostData]
        [RuleRequiredField("NewDataSetDialog_FilterEditor_Required", DefaultContexts.Save, TargetCriteria = "EditorType = 0")]
        public string CriteriaVisual {
            get => criteriaVisual;
            set => SetPropertyValue(nameof(CriteriaVisual), ref criteriaVisual, value);
        }

        [Size(SizeAttribute.Unlimited)]
        [RuleRequiredField("NewDataSetDialog_FilterText_Required", DefaultContexts.Save, TargetCriteria = "EditorType = 1")]
        public string CriteriaText {
            get => criteriaText;
            set => SetPropertyValue(nameof(CriteriaText), ref criteriaText, value);
        }
        [Browsable(false)]
        public bool CriteriaValid { get => CalculateCriteriaValid(); }

        public NewDataSetDialog(IElrivioSession session) : base(session) { }

        /// <summary>
        /// An empty or whitespace criterion counts as valid, so a blank field fails only through
        /// the EditorType-specific required rule and not through this criteria rule.
        /// </summary>
        private bool CalculateCriteriaValid() {
            string? criteria = null;
            if (EditorType == NewDataSetEditorType.Text) {
                if (string.IsNullOrWhiteSpace(CriteriaText))
                    return true;
                criteria = CriteriaText;
            } else if (EditorType == NewDataSetEditorType.Visual) {
                if (string.IsNullOrWhiteSpace(CriteriaVisual))
                    return true;
                criteria = CriteriaVisual;
            } else throw ElrivioNotSupportedException.Create(EditorType);
            // Only the active field is checked. For example, with EditorType Text, a broken
            // CriteriaVisual value does not affect the result.
            return ElrivioSession.Session.ValidateCriteria(SystemType, criteria, false).IsValid;
        }

        /// <summary>
        /// Any EditorType other than Text returns CriteriaVisual. The result can be null or empty
        /// when the active field was left blank.
        /// </summary>
        internal string? GetCriteria() {
            if (EditorType == NewDataSetEditorType.Text)
                return CriteriaText;
            return CriteriaVisual;
        }
    }
}
