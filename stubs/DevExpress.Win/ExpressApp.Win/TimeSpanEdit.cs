// Stands in for DevExpress.ExpressApp.Win.Editors' TimeSpanEdit and RepositoryItemTimeSpanEdit, written from this
// project's callers: the editor of TimeSpan members (027's time editor derives from both), a button edit holding the value.
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.ExpressApp.Win.Editors
{
    public class RepositoryItemTimeSpanEdit : RepositoryItemButtonEdit
    {
    }

    public class TimeSpanEdit : ButtonEdit
    {
        public new RepositoryItemTimeSpanEdit Properties => (RepositoryItemTimeSpanEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemTimeSpanEdit();
    }
}
