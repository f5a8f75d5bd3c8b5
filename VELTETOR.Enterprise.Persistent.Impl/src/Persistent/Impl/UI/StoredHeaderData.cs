/*
 * Holds a stored list header, with bound and unbound columns kept in two separate lists that start
 * empty.
 */
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Persistent.Impl.UI;

public class StoredHeaderData
{
    public List<StoredColumnData> Columns { get; } = new(15);
    public List<StoredColumnUnboundData> UnboundColumns { get; } = new(5);
}
