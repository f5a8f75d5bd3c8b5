/*
 * Wraps one boolean property of another object as a checkable row for a check-list UI, with the
 * row's id, name and description alongside it. Reading IsChecked goes through GetCheckValue on the
 * source object and property name, and setting it goes through SetCheckValue.
 * IsCheckedOnlyAsNonPersistent can force the row to show as checked without changing the source
 * object.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

using System.ComponentModel;

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.BusinessModelling.UI.CheckList;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    [DomainComponent]
    [TypeId("ff1a2aa3-86ac-4cec-b41d-d4bbafd14df0")]
    public class CheckObjectModificator : BaseNonPersistentClass, IStringCheckObjectModificator
    {
        [Browsable(false)]
        public string ObjectId { get; set; }

        /// <summary>
        /// When true, IsChecked reads as true whatever the source property holds; the source object
        /// is not touched.
        /// </summary>
        private bool isCheckedOnlyAsNonPersistent = false;

        [ImmediatePostData]
        [BooleanEditorOptions(GeneralCheckBoxStyle.CheckEdit)]
        public bool IsChecked 
        {
            get
            {
                // Short-circuits: while the non-persistent flag is set, GetCheckValue is not
                // called at all.
                return IsCheckedOnlyAsNonPersistent || this.GetCheckValue(SourceObject, SourcePropertyName);
            }
            set
            {
                this.SetCheckValue(value, SourceObject, SourcePropertyName);
                // Runs after the source is written, so from then on IsChecked reflects only the
                // source value.
                IsCheckedOnlyAsNonPersistent = false;
            }
        }

        [Browsable(false)]
        public bool IsCheckedOnlyAsNonPersistent
        {
            get
            {
                return isCheckedOnlyAsNonPersistent;
            }
            set
            {
                isCheckedOnlyAsNonPersistent = value;
                // Raises the change for IsChecked rather than this property, because the visible
                // IsChecked value is derived from this flag.
                OnChanged(nameof(IsChecked), false, true);
            }
        }

        public string Name { get; }
        public string Description { get; set; }

        private object SourceObject { get; }
        private string SourcePropertyName { get; }

        /// <summary>
        /// Description is not set here and stays null until assigned.
        /// </summary>
        public CheckObjectModificator(Session session, string id, string name, string sourcePropertyName, object sourceObject): base(session)
        {
            ObjectId = id;
            Name = name;
            SourceObject = sourceObject;
            SourcePropertyName = sourcePropertyName;
        }
    }
}
