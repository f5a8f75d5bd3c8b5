/*
 * A typed tree data source that holds the chosen record and a filter criterion for its
 * TreeChooser. Record and Criteria raise notifications through SetPropertyValue. The untyped
 * ITreeDataSource.Record maps onto the typed Record with a cast.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    /// <summary>
    /// T is both an ElrivioBaseObject and IHierarchySupported, so the record can be used through the
    /// untyped ITreeDataSource interface.
    /// </summary>
    public class TreeDataSource<T> : ElrivioNotifyPropertyChangedObject, ITreeDataSource
        where T : ElrivioBaseObject, IHierarchySupported
    {
        private T _record;


        public ITreeChooser TreeChooser { get; }

        public TreeDataSource(ITreeChooser treeChooser)
        {
            TreeChooser = treeChooser;
        }

        public T Record
        {
            get => _record;
            set => SetPropertyValue(nameof(Record), ref _record, value);
        }

        private CriteriaOperator _criteria;
        public CriteriaOperator Criteria
        {
            get => _criteria;
            set => SetPropertyValue(nameof(Criteria), ref _criteria, value);
        }

        /// <summary>
        /// Unlike Record and Criteria, TreeMode is a plain auto-property and raises no change
        /// notification. TreeChooser's appearance rule reads it through Tree.
        /// </summary>
        public TreeMode TreeMode { get; set; }

        IHierarchySupported ITreeDataSource.Record
        {
            get => Record;
            // A value that is not a T throws InvalidCastException, while null passes through.
            set => Record = (T)value;
        }

        public System.Type GetUnderlyingType()
        {
            return typeof(T);
        }
    }
}
