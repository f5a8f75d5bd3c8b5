/*
 * Persistent objects holding custom properties in a JSON object; the schema variant also exposes
 * its schema and raises an event when that schema changes.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface ICustomPropertiesSupported : IXpoPersistentObject
{
    [ExpandObjectMembers(ExpandObjectMembers.Never)]
    XpoJsonObject CustomProperties { get; }
}

public interface ICustomPropertiesWithSchema : ICustomPropertiesSupported
{
    event EventHandler SchemaChanged;

    CustomPropertySchema Schema { get; }
}
