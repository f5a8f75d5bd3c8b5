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
        InfoExtender,

        /// <summary>
        /// The editor keeps its own buttons; no object buttons are created.
        /// </summary>
        NoObjectStorage,
        None = NoObjectStorage
    }

}
