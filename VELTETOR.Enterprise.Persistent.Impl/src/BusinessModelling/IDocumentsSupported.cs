/*
 * An object identified by a Guid that owns aggregated document links under the Owner association,
 * and links or unlinks documents from a given document provider.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

public interface IDocumentsSupported : IGuidIdentifiedObject, IPersistentPropertyCalculatorOwner
{
    bool HasDocuments { get; }

    [Association("Owner", typeof(DocumentLink))]
    [Aggregated]
    IEnumerable<DocumentLink> DocumentLinks { get; }

    DocumentLink LinkDocument(IDocumentProvider documentProvider);

    void UnlinkDocument(IDocumentProvider documentProvider);
}
