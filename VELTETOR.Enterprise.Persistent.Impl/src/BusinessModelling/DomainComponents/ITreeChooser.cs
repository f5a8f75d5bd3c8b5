using DevExpress.Data.Filtering;
using System;
using System.ComponentModel;
using VELTETOR.Enterprise.BusinessModelling.Hierarchy;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    /// <summary>
    /// Picks a hierarchy record from a tree data source.
    /// </summary>
    public interface ITreeChooser
    {
        IHierarchySupported Record { get; set; }

        /// <summary>
        /// The tree data source shown to the user.
        /// </summary>
        ITreeDataSource Tree { get; }

        Type GetRecordType();

        /// <summary>
        /// Hidden from IntelliSense; the chooser's own tree calls this to report the selection
        /// count.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void UpdateSelectedRecordCount(int count);

        /// <summary>
        /// Limits the records offered.
        /// </summary>
        CriteriaOperator LookupCriteria { get; set; }

        CriteriaOperator StaticIsValidCriteria { get; set; }
    }

    /// <summary>
    /// Raises change notifications so the bound chooser can react.
    /// </summary>
    public interface ITreeDataSource : INotifyPropertyChanged
    {
        ITreeChooser TreeChooser { get; }

        CriteriaOperator Criteria { get; set; }

        IHierarchySupported Record { get; set; }

        /// <summary>
        /// Changing the mode may change whether filtering works.
        /// </summary>
        TreeMode TreeMode { get; set; }

        Type GetUnderlyingType();
    }

    /// <summary>
    /// Byte-backed; Show is 0 and is the default.
    /// </summary>
    public enum TreeMode : byte 
    {
        Show, // Allows only showing the tree. Filtering does not work
        SingleSelect, // Allows filtering the tree and the records and allows selecting only one record
        MultiSelect, // Allows filtering tree and records and allows selecting multiple records
        Select,
        MultiNodeSelect,
        Choose,
        Move,
        SelectSubset,
        SingleObject
    }
}
