using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Services;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise;

/// <summary>
/// Extensions for AuditableObject.
/// </summary>
public static class AuditingSupportedExtension {
    /// <summary>
    /// Fallback order: object metadata, then a non-blank AuditableName, then a Name other than
    /// blank or "?", then ToString().
    /// </summary>
    public static string GetAuditableName(this IAuditingSupported auditedObject) {
        ElrivioArgumentException.ThrowIfNull(auditedObject);
        if (auditedObject is ElrivioBaseObject elrivioBaseObject) {
            return elrivioBaseObject.ElrivioObjectMetadata.GetAuditableName();
        }
        if (auditedObject is IAuditableNameSupported auditableObject && !string.IsNullOrWhiteSpace(auditableObject.AuditableName)) {
            return auditableObject.AuditableName;
        }
        if (auditedObject is INamedObject namedObject && (!string.IsNullOrWhiteSpace(namedObject.Name) && namedObject.Name != "?")) {
            return namedObject.Name;
        }
        return auditedObject.ToString();
    }

    /// <summary>
    /// Get query for all audit records for audit owner.
    /// </summary>
    /// <returns>Query that can be used for LINQ queries.</returns>
    public static IQueryable<AuditRecord> GetAuditRecords(this IAuditingSupported auditedObject)
    {
        // Both owner Guid and business-model type must match, since two classes could in theory
        // share a Guid; the query runs only when enumerated.
        return auditedObject.ElrivioSession.Query<AuditRecord>().Where(x => x.OwnerId == auditedObject.Guid && x.OwnerType == auditedObject.ClassInfo.ClassType.ToBusinessModelType());
    }

    /// <summary>
    /// Enable auditing and assign AuditManager.
    /// </summary>
    public static void EnableAuditing(this IUnitOfWorkFactory unitOfWorkFactory)
    {
        // Uses the built-in AuditManager; the generic overload below lets callers supply another
        // IAuditingService with a parameterless constructor.
        unitOfWorkFactory.EnableAuditing(new BusinessModelling.Auditing.AuditManager());
    }

    /// <summary>
    /// Enable auditing and assign AuditManager.
    /// </summary>
    public static void EnableAuditing<T>(this IUnitOfWorkFactory unitOfWorkFactory) where T : IAuditingService, new()
    {
        unitOfWorkFactory.EnableAuditing(new T());
    }
}
