/*
 * Produces a short identifying string for any object, with "NULL" or null for a missing object.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise;

public static class ObjectExtension
{
    public static string? GetObjectStringIdentification(this object obj, bool useNullValueAsString = true)
    {
        if (obj == null) { return useNullValueAsString ? "NULL" : null; }
        // Checks run in order, so an object that implements several identification interfaces
        // reports its Guid first.
        if (obj is IGuidIdentifiedObject) { return (obj as IGuidIdentifiedObject).Guid.ToString(); }
        if (obj is IIntIdentifiedObject) { return (obj as IIntIdentifiedObject).Id.ToString(); }
        if (obj is IInt64IdentifiedObject) { return (obj as IInt64IdentifiedObject).Id.ToString(); }
        if (obj is DateTime)
        {
            DateTime dt = (DateTime)obj;
            // The value is converted to UTC before formatting, so equal instants give the same
            // text.
            return dt.ToUniversalTime().ToString();
        }
        else
        {
            return obj.ToString();
        }
    }
}
