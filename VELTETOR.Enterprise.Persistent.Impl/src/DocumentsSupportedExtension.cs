using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise;

public static class DocumentsSupportedExtension {
    /// <summary>
    /// Add document by link.
    /// </summary>
    public static Document AddDocumentFromLink(this IDocumentsSupported owner, string url, string name)
    {
        // Each Add method checks owner first, so a null owner never creates an orphan document in
        // a session.
        ElrivioArgumentException.ThrowIfNull(owner);
        Document doc = DocumentManager.CreateLink(owner.ElrivioSession, url, name);
        owner.LinkDocument(doc);
        return doc;
    }

    /// <summary>
    /// Add link to owner, from file.
    /// </summary>
    public static Document AddDocumentFromFile(this IDocumentsSupported owner, string fileName)
    {
        ElrivioArgumentException.ThrowIfNull(owner);
        Document doc = DocumentManager.CreateFromFile(owner.ElrivioSession, fileName);
        owner.LinkDocument(doc);
        return doc;
    }

    /// <summary>
    /// Create instance of Document and links it to the this owner.
    /// </summary>
    public static Document AddDocumentFromStream(this IDocumentsSupported owner, Stream stream, string fileName)
    {
        ElrivioArgumentException.ThrowIfNull(owner);
        Document doc = DocumentManager.CreateFromStream(owner.ElrivioSession, stream, fileName);
        owner.LinkDocument(doc);
        return doc;
    }

    /// <summary>
    /// Registers calculation whether the owner has any links to the document.
    /// </summary>
    public static void RegisterHasDocumentsCalculation(this IDocumentsSupported owner)
    {
        // Requests a recalculation of HasDocuments, whose value comes from the update action set
        // below.
        owner.RegisterPropertyUpdateRequest(nameof(IDocumentsSupported.HasDocuments));
    }

    /// <summary>
    /// Register calculated property update action for document link.
    /// <see cref="IDocumentsSupported.HasDocuments"/>
    /// </summary>
    public static void InitializeHasDocumentsUpdateFunction(this IDocumentsSupported owner, CalculatedProperty property)
    {
        // A null or deleted owner always reports no documents.
        property.UpdateAction = () =>
        {
            bool hasDocuments = false;
            if (!owner.IsNullOrDeleted())
            {
                // Checks unsaved links in the session first, so links added before commit count.
                hasDocuments = owner.ElrivioSession.FindObjectsInMemory<DocumentLink>().Any(x => x.GetOwner() == owner && x.Document != null);
                if (!hasDocuments)
                {
                    // Falls back to the persisted collection; links whose Document is null are
                    // ignored in both checks.
                    hasDocuments = owner.DocumentLinks.Any(x => x.Document != null);
                }
            }
            return hasDocuments;
        };
    }
}
