/*
 * A root object with naming support that adds an editable description text.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

public interface IElrivioApplicationObject : IElrivioRootObject, INamingSupported
{
    string Description { get; set; }
}
