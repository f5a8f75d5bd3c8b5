using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.Xaf.Win.Editors.DateAndTime;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    /// <summary>
    /// Registered as the default editor for DateTime members, so it replaces the base editor's
    /// controls with the Elrivio date-time controls.
    /// </summary>
    [PropertyEditor(typeof(DateTime), true)]
    public class DateTimePropertyEditor : DateTimeWithoutActualButtonPropertyEditor
    {
        public DateTimePropertyEditor(Type objectType, IModelMemberViewItem info) : base(objectType, info)
        {
        }

        protected override object CreateControlCore()
        {
            return new ElrivioDateTimeEdit();
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new ElrivioRepositoryItemDateTimeEdit();
        }

        protected override void OnControlCreated()
        {
            base.OnControlCreated();
        }
    }
}
