// Stands in for DevExpress.Xpo (enumerations and small value types of DevExpress XPO), written from this project's callers.
using System;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpo
{
    /// <summary>Whether a query sees the session's unsaved changes (InTransaction) or only what is stored (BeforeTransaction).</summary>
    public enum PersistentCriteriaEvaluationBehavior
    {
        BeforeTransaction,
        InTransaction
    }

    /// <summary>Whether sessions check the optimistic locking field on update.</summary>
    public enum LockingOption
    {
        None,
        Optimistic
    }

    /// <summary>Sort order of a view property.</summary>
    public enum SortDirection
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>Why an object raised its Changed event.</summary>
    public enum ObjectChangeReason
    {
        PropertyChanged,
        Reset,
        BeginEdit,
        EndEdit,
        CancelEdit
    }

    /// <summary>Sorts by a property path or expression.</summary>
    public class SortProperty
    {
        public SortProperty() { }

        public SortProperty(string propertyName, SortingDirection direction) : this(CriteriaOperator.Parse(propertyName), direction) { }

        public SortProperty(CriteriaOperator property, SortingDirection direction)
        {
            Property = property;
            Direction = direction;
        }

        public CriteriaOperator Property { get; set; }

        public string PropertyName
        {
            get => Property?.ToString();
            set => Property = CriteriaOperator.Parse(value);
        }

        public SortingDirection Direction { get; set; }

        public override string ToString() => $"{Property} {Direction}";
    }

    /// <summary>A list of sort properties, applied in order.</summary>
    public class SortingCollection : System.Collections.Generic.List<SortProperty>
    {
        public SortingCollection() { }

        public SortingCollection(params SortProperty[] sortProperties) : base(sortProperties ?? Array.Empty<SortProperty>()) { }

        public SortingCollection(object owner, params SortProperty[] sortProperties) : this(sortProperties) { }
    }

    /// <summary>Counts of a purge of deleted records.</summary>
    public class PurgeResult
    {
        public PurgeResult(int processed, int purged, int nonPurged, int referencedByNonDeletedObjects)
        {
            Processed = processed;
            Purged = purged;
            NonPurged = nonPurged;
            ReferencedByNonDeletedObjects = referencedByNonDeletedObjects;
        }

        public int Processed { get; }
        public int Purged { get; }
        public int NonPurged { get; }
        public int ReferencedByNonDeletedObjects { get; }

        public override string ToString() => $"Processed: {Processed}, Purged: {Purged}, NonPurged: {NonPurged}, Referenced: {ReferencedByNonDeletedObjects}";
    }
}
