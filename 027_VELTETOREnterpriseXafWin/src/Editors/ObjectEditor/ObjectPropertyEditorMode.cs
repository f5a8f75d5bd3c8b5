using DevExpress.ExpressApp.Win.Editors;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.ObjectEditor
{
    public enum ObjectPropertyEditorMode
    {
        /// <summary>
        /// Standard behavior, including inline editors.
        /// </summary>
        Default,

        OneToOneAggregation,
        OneToOneAssociation,
        InfoExtender
    }

}
