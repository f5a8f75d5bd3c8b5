/*
 * A persistent link from an owning object to a Document, with an annotation and an optional origin
 * object id and type; it is itself a document provider.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IDocumentLink : IDocumentProvider
{
    string GetOwnerPropertyName();
    IDocumentsSupported GetOwner();

    [Size(DocumentLink.AnnotationPropertySize)]
    string Annotation { get; set; }

    Guid? OriginObjectId { get; set; }

    BusinessModelType OriginObjectType { get; set; }

    Document Document { get; set; }
}
