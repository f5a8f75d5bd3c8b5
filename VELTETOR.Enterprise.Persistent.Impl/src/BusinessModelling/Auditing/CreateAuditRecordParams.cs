/*
 * Carries the values shared by the audit records built for one commit. The user and the
 * application name are fixed at construction, and the audit code overwrites the record type, time,
 * values and target before each record.
 */
using System;
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Auditing;

public class CreateAuditRecordParams {
    public CreateAuditRecordParams(IElrivioSecurityUser user, string applicationName) {
        // A null user yields an empty user name and a null id.
        UserName = user?.UserName ?? string.Empty;
        UserId = user?.Id;
        ApplicationName = applicationName != null ? applicationName.Truncate(50) : null;
    }

    public AuditRecordType RecordType { get; set; }
    public DateTime CommitTime { get; set; }
    public long ChangeIndex { get; set; }
    public string PropertyName { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
    public IAuditingSupported OldValueObject { get; set; }
    public Guid TargetObjectId { get; set; }
    public Type TargetObjectType { get; set; }
    public string UserName { get;}
    public int? UserId { get;}
    public string Name { get; set; }
    public string ApplicationName { get;}
}
