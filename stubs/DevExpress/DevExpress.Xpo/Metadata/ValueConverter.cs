// Stands in for DevExpress.Xpo.Metadata (ValueConverter), written from this project's callers.
using System;

namespace DevExpress.Xpo.Metadata
{
    /// <summary>Converts a member's value to the value kept in the data store and back.</summary>
    public abstract class ValueConverter
    {
        /// <summary>Type of the stored value.</summary>
        public abstract Type StorageType { get; }

        public abstract object ConvertToStorageType(object value);

        public abstract object ConvertFromStorageType(object value);
    }
}
