/*
 * Turns a session snapshot into AuditRecord objects created in the same unit of work.
 * HandleAuditing walks deleted objects first, then saved ones, and skips types and objects that
 * are not auditable. It fills one shared CreateAuditRecordParams instance, resets its fields for
 * each object, and hands it to CreateRecord. After each record, CreateAggregatedRecords follows
 * the type's audit-aggregated members recursively and writes a matching record for each aggregated
 * object. A set passed through that walk keeps an object from being recorded twice for one change.
 * GetValueOrBlob converts property values into the strings stored as the old and new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Services;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.BusinessModelling.Auditing;

public class AuditManager : IAuditingService {
    private const string BlobValue = "BLOB";
    /// <summary>
    /// Stored in place of the real value of any member that has a security value converter.
    /// </summary>
    public const string PasswordValue = "*****";

    public string ApplicationName { get; set; }

    public AuditManager() => ApplicationName = AppConfigManager.GetApplicationName();

    public virtual void HandleAuditing(SessionSnapshot snapshot) {
        // Read once, so every record produced from this snapshot carries the same commit time.
        var commitTime = DateTimeProvider.Now;
        // This one params instance keeps the current user and the application name for all
        // records, and every other field is overwritten for each object or each change.
        var createAuditRecordParams = new CreateAuditRecordParams(snapshot.ElrivioUnitOfWork.GetAuditableCurrentUserFromSecurity(), ApplicationName);
        var alreadyAuditedObjects = new HashSet<ElrivioBaseObject>(100);
        foreach (var organizedObjectsByType in snapshot.PersistentObjectsToDelete.Values) {
            if (organizedObjectsByType.TypeInfo == null || !organizedObjectsByType.TypeInfo.IsAuditable) {
                continue;
            }
            foreach (var obj in organizedObjectsByType) {
                if (!(obj is IAuditingSupported auditableObj)) {
                    continue;
                }
                // Cleared for each object, and below for each change, so the duplicate guard
                // covers only one aggregation walk.
                alreadyAuditedObjects.Clear();
                createAuditRecordParams.RecordType = AuditRecordType.Delete;
                createAuditRecordParams.CommitTime = commitTime;
                createAuditRecordParams.ChangeIndex = 0;
                createAuditRecordParams.Name = obj.ElrivioObjectMetadata.GetAuditableName();
                createAuditRecordParams.TargetObjectType = auditableObj.ClassInfo.ClassType;
                createAuditRecordParams.TargetObjectId = auditableObj.Guid;
                createAuditRecordParams.OldValueObject = auditableObj;
                createAuditRecordParams.NewValue = null;
                createAuditRecordParams.OldValue = null;
                createAuditRecordParams.PropertyName = null;
                CreateRecord(snapshot.ElrivioUnitOfWork, obj, createAuditRecordParams);
                CreateAggregatedRecords(snapshot.ElrivioUnitOfWork, organizedObjectsByType.TypeInfo, obj, createAuditRecordParams, alreadyAuditedObjects);
            }
        }
        foreach (var organizedObjectsByType in snapshot.PersistentObjectsToSave.Values) {
            if (organizedObjectsByType.TypeInfo == null || !organizedObjectsByType.TypeInfo.IsAuditable) {
                continue;
            }
            foreach (var obj in organizedObjectsByType) {
                if (!(obj is IAuditingSupported auditableObj)) {
                    continue;
                }
                alreadyAuditedObjects.Clear();
                createAuditRecordParams.CommitTime = commitTime;
                createAuditRecordParams.ChangeIndex = 0;
                createAuditRecordParams.Name = obj.ElrivioObjectMetadata.GetAuditableName();
                createAuditRecordParams.TargetObjectType = auditableObj.ClassInfo.ClassType;
                createAuditRecordParams.TargetObjectId = auditableObj.Guid;
                createAuditRecordParams.PropertyName = null;
                createAuditRecordParams.OldValue = null;
                createAuditRecordParams.NewValue = null;
                // A new object gets a single Create record and no per-property Change records. Its
                // aggregated objects then get Create records whose NewValue is the owner's
                // auditable name.
                if (obj.IsNewObject) {
                    createAuditRecordParams.RecordType = AuditRecordType.Create;
                    CreateRecord(snapshot.ElrivioUnitOfWork, obj, createAuditRecordParams);
                    createAuditRecordParams.NewValue = createAuditRecordParams.Name;
                    CreateAggregatedRecords(snapshot.ElrivioUnitOfWork, organizedObjectsByType.TypeInfo, obj, createAuditRecordParams, alreadyAuditedObjects);
                    continue;
                }
                var changes = auditableObj.Changes;
                // Objects with no tracked changes in any session, nested sessions included,
                // produce no records.
                if (changes == null || changes.CountFromAllSessions <= 0) {
                    continue;
                }
                foreach (var change in changes.GetChangedPropertiesIncludingNestedSessions()) {
                    alreadyAuditedObjects.Clear();
                    if (change.MemberInfo == null || !change.MemberInfo.IsAuditable) {
                        continue;
                    }
                    createAuditRecordParams.RecordType = AuditRecordType.Change;
                    createAuditRecordParams.OldValue = GetValueOrBlob(change.OldValue, change.MemberInfo);
                    createAuditRecordParams.NewValue = GetValueOrBlob(change.NewValue, change.MemberInfo);
                    // Replaces the 0 set above with the change's own index.
                    createAuditRecordParams.ChangeIndex = change.ChangeIndex;
                    createAuditRecordParams.PropertyName = change.PropertyName;
                    CreateRecord(snapshot.ElrivioUnitOfWork, obj, createAuditRecordParams);
                    CreateAggregatedRecords(snapshot.ElrivioUnitOfWork, organizedObjectsByType.TypeInfo, obj, createAuditRecordParams, alreadyAuditedObjects);
                }
            }
        }
    }

    /// <summary>
    /// Masking takes precedence, so even a null value of a secured member is stored as *****.
    /// Otherwise floats, doubles and decimals keep up to eight decimals with trailing zeros
    /// dropped, formatted in the current culture: 2.50 becomes "2.5" and 3.0 becomes "3". Business
    /// objects are stored by their auditable name, byte arrays and images become BLOB, and a
    /// DateTime is converted to UTC and written with the invariant "G" pattern after a "UTC:"
    /// prefix.
    /// </summary>
    private static string GetValueOrBlob(object value, ElrivioMemberInfo memberInfo) {
        if (memberInfo.HasSecurityValueConverter) {
            return PasswordValue;
        }
        string? result = value switch {
            string strValue => strValue,
            // 0.######## should do just fine for our needs
            double or float or decimal => $"{value:0.########}",
            VELTETOR.Enterprise.Xpo.BusinessModelType businessModelType => businessModelType.GetFullName(),
            ElrivioBaseObject obj => obj.ElrivioObjectMetadata.GetAuditableName(),
            byte[] or System.Drawing.Image => BlobValue,
            DateTime dateTime => "UTC:" + dateTime.ToUniversalTime().ToString("G", System.Globalization.CultureInfo.InvariantCulture),
            _ when value != null => value.ToString(),
            _ => null
        };
        // Text longer than 2000 characters is replaced by BLOB, and null stays null.
        if (result != null && result.Length > 2000) {
            result = BlobValue;
        }
        return result;
    }

    /// <summary>
    /// Walks only objects that track changes through IChangedProperties. For each audit-aggregated
    /// member, the member's current value is used; when that value is null, the old value of a
    /// recorded change to that member is used instead, so an aggregated object that was just
    /// detached is still audited. Each aggregated object gets a record built from the same params,
    /// and then its own aggregated members are walked using the member's type info. The shared set
    /// stops repeats and cycles.
    /// </summary>
    static void CreateAggregatedRecords(IElrivioUnitOfWork uow, ElrivioTypeInfo typeInfo, ElrivioBaseObject source, CreateAuditRecordParams recordParams, HashSet<ElrivioBaseObject> alreadyAuditedObjects) {
        if (!(source is IChangedProperties changedProperties)) {
            return;
        }
        var changes = changedProperties.Changes;
        var membersToAuditAggregated = typeInfo.GetAuditAggregatedMembers();
        // The list pattern matches only a non-null list with at least one element.
        if (membersToAuditAggregated is [_, ..]) {
            foreach (var member in membersToAuditAggregated) {
                ElrivioBaseObject aggregatedObj = member.GetValue(source) as ElrivioBaseObject;
                if (aggregatedObj == null && changes != null) {
                    IPropertyChange aggregatedObjChanges;
                    if (changes.IsPropertyChangedIncludingNestedSessions(member.Source.Name, out aggregatedObjChanges)) {
                        aggregatedObj = aggregatedObjChanges.OldValue as ElrivioBaseObject;
                    }
                }
                if (aggregatedObj == null || alreadyAuditedObjects.Contains(aggregatedObj)) {
                    continue;
                }
                alreadyAuditedObjects.Add(aggregatedObj);
                // Create and delete records carry no property name, so the aggregated record takes
                // the associated member's name instead. The caller's value is restored before
                // recursing, so deeper levels start from it again.
                var orgPropName = recordParams.PropertyName;
                if (string.IsNullOrWhiteSpace(orgPropName) && member.AssociatedMemberInfo != null) {
                    recordParams.PropertyName = member.AssociatedMemberInfo.Source.Name;
                }
                CreateRecord(uow, aggregatedObj, recordParams);
                recordParams.PropertyName = orgPropName;
                CreateAggregatedRecords(uow, member.MemberTypeInfo, aggregatedObj, recordParams, alreadyAuditedObjects);
            }
        }
    }
    /// <summary>
    /// Builds an AuditRecord in the unit of work's XPO UnitOfWork from the params and the object it
    /// is written for. The record is marked IsMain when that object has the target's Guid and type;
    /// otherwise the target's id and type are stored on the record. A property name is stored as
    /// "type|name", using the target type when it is set and the owner type otherwise, and it is
    /// empty when the params carry none.
    /// </summary>
    static void CreateRecord(
        IElrivioUnitOfWork uow,
        ElrivioBaseObject sourceObject,
        CreateAuditRecordParams recordParams) {
        var record = new AuditRecord(uow.UnitOfWork) {
            Name = recordParams.Name,
            DateCommited = recordParams.CommitTime,
            ChangeIndex = recordParams.ChangeIndex,
            AuditRecordType = recordParams.RecordType,
            OldValue = recordParams.OldValue,
            NewValue = recordParams.NewValue,
            UserId = recordParams.UserId,
            UserName = recordParams.UserName,
            ApplicationName = recordParams.ApplicationName,
            OwnerType = sourceObject.ToBusinessModelType()
        };
        if (sourceObject is IGuidIdentifiedObject auditableSupported) {
            record.OwnerId = auditableSupported.Guid;
        }
        if (record.OwnerId != recordParams.TargetObjectId || record.GetOwnerType() != recordParams.TargetObjectType) {
            record.TargetObjectId = recordParams.TargetObjectId;
            record.TargetObjectType = recordParams.TargetObjectType.ToBusinessModelType();
        } else {
            record.IsMain = true;
        }
        if (string.IsNullOrWhiteSpace(recordParams.PropertyName)) {
            record.PropertyName = string.Empty;
        } else {
            record.PropertyName = $"{record.TargetObjectType ?? record.OwnerType}|{recordParams.PropertyName}";
        }
        if (sourceObject != null) {
            // The owner name comes from the object's metadata auditable name.
            record.OwnerName = sourceObject.ElrivioObjectMetadata.GetAuditableName();
        } else if (sourceObject is INamedObject namedObject) {
            record.OwnerName = namedObject.Name?.Truncate(500);
        } else if (sourceObject is IAuditableNameSupported auditableNameSupported) { 
            record.OwnerName = 
                string.IsNullOrWhiteSpace(auditableNameSupported.AuditableName) || auditableNameSupported.AuditableName.Contains("IsNewObject") 
                    ? sourceObject.ToString()?.Truncate(500) 
                    : auditableNameSupported.AuditableName.Truncate(500);
        } else {
            record.OwnerName = sourceObject.ToString()?.Truncate(500);
        }
    }

}
