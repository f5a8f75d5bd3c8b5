namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Request to import or export data of one source object.
/// </summary>
public class ImportExportRequest
{
    /// <summary>
    /// The object whose data is imported or exported.
    /// </summary>
    public IXpoPersistentObject SourceObject { get; set; }

    /// <summary>
    /// Guid of the source object, kept beside <see cref="SourceObjectType"/> to find it again.
    /// </summary>
    public Guid? SourceObjectGuid { get; set; }

    public BusinessModelType SourceObjectType { get; set; }
}
