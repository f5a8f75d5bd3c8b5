using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Interoperability
{
    /// <summary>
    /// Rozhraní pro objekty určené pro další zpracování v Inter.dll
    /// </summary>
    public interface ICollectionChangesProvider
	{
        /// <summary>
        /// Collection changes recorded on the object and handed on for further processing.
        /// </summary>
        IList<CollectionChange> CollectionChanges { get; }
    }
}
