namespace VELTETOR.Enterprise.WebAPI.Persistent.DataTransferObjects;

/// <summary>
/// Answer of the document upload routes: which document was created or changed, and whether its
/// content arrived.
/// </summary>
public class DocumentUploadStatus
{
    public int DocumentId { get; set; }
    public Guid DocumentGuid { get; set; }
    public bool IsDocumentCreated { get; set; }
    public bool IsContentUploaded { get; set; }
    public bool AnyErrorOccurred { get; set; }
    public string Message { get; set; }
}
