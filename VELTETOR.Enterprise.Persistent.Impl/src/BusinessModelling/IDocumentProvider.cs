/*
 * A persistent object that hands out a Document through one read-only property.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IDocumentProvider : IXpoPersistentObject
{
    Document ProvidedDocument { get; }
}
