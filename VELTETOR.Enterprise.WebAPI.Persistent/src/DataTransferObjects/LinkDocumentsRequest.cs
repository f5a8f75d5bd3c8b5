namespace VELTETOR.Enterprise.WebAPI.Persistent.DataTransferObjects;

/// <summary>
/// Body of document/Link and document/Unlink: the owner (type name and identifier) and the ids of
/// the documents to link to it or unlink from it.
/// </summary>
public class LinkDocumentsRequest
{
    public string OwnerId { get; set; }
    public string OwnerType { get; set; }
    public int[] DocumentRefIds { get; set; }
}
