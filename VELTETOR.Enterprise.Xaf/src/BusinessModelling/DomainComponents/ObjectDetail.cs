/*
 * Builds a read-only summary of one persistent object for display. InitializeObject resolves the
 * object and fills each text property from whichever optional interfaces or members the object
 * has. Where a capability is absent, it writes a localized not-applicable marker and leaves the
 * matching hidden Applicable flag false. GetTitle, GetObjectOwner and both criteria properties
 * read the same stored object, so they depend on InitializeObject having run first. The audit and
 * workflow collections are never read directly: their rows come from server-mode sources filtered
 * by the criteria properties, which match records on the object's identity and business model
 * type.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.Localization;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// Represents a non-persistent non-editable detail of a persistent object.
/// </summary>
[DomainComponent]
[TypeId("d6cd2977-101e-4dd2-a2fd-7f05f32e8416")]
[RemoveXafView(RemoveViewType.All)]
public class ObjectDetail : BaseNonPersistentClass
{
    /// <summary>
    /// The object every property describes. It is null until InitializeObject runs, and GetTitle,
    /// GetObjectOwner and the two criteria properties all read it.
    /// </summary>
    private ElrivioBaseObject _object;
    /// <summary>
    /// Rebuilt from the localization resource on every read, so the marker follows the current
    /// resource text wrapped in two dashes on each side.
    /// </summary>
    private static string NOT_APPLICABLE => "--" + LocalizationResource.NotApplicable + "--";

    [Browsable(false)]
    public string? Title { get; private set; }

    public string? DateInsert { get; private set; }

    public string? DateUpdate { get; private set; }

    public string? DateCreated { get; private set; }

    public string? IdOriginal { get; private set; }

    public string? ObjectId { get; private set; }

    public string? ObjectGuid { get; private set; }

    public string? ObjectOwner { get; private set; }

    public string? ObjectLastUpdateAuthor { get; private set; }

    public string? CreatedBy { get; private set; }

    public string? Description { get; private set; }

    public string? Tags { get; private set; }

    /// <summary>
    /// These four flags come from the type info, not the instance. IsAuditingSupported and
    /// IsWorkflowSupported are also the conditions of the appearance rules on the audit and
    /// workflow collections.
    /// </summary>
    public bool IsAuditingSupported { get; private set; }

    public bool IsNotificationSupported { get; private set; }

    public bool IsWorkflowSupported { get; private set; }

    public bool IsCustomPropertiesSupported { get; private set; }

    /// <summary>
    /// The hidden flags record which capabilities the object has. Each stays false unless
    /// InitializeObject or GetObjectOwner finds the matching interface or member, so a view can
    /// tell a real value from the not-applicable marker.
    /// </summary>
    [Browsable(false)]
    public bool DateInsertApplicable { get; private set; }

    [Browsable(false)]
    public bool DateUpdateApplicable { get; private set; }

    [Browsable(false)]
    public bool DateCreatedApplicable { get; private set; }

    [Browsable(false)]
    public bool IdOriginalApplicable { get; private set; }

    [Browsable(false)]
    public bool CreatedByApplicable { get; private set; }

    [Browsable(false)]
    public bool ObjectGuidApplicable { get; private set; }

    [Browsable(false)]
    public bool TagsApplicable { get; private set; }

    [Browsable(false)]
    public bool ObjectOwnerApplicable { get; private set; }

    [Browsable(false)]
    public bool ObjectLastUpdateAuthorApplicable { get; private set; }

    [Browsable(false)]
    public bool DescriptionApplicable { get; private set; }

    /// <summary>
    /// Internal, so instances are created only inside this assembly. No property is filled until
    /// InitializeObject is called.
    /// </summary>
    internal ObjectDetail(IElrivioSession session) : base(session)
    {
    }

    /// <summary>
    /// Initializes the object.
    /// </summary>
    /// <param name="baseObject">The described object.</param>
    public void InitializeObject(ElrivioBaseObject baseObject)
    {
        // A null argument is rejected before any field is assigned, so a failed call leaves the
        // detail unchanged.
        ElrivioArgumentException.ThrowIfNull(baseObject, nameof(baseObject));

        // Every later step reads from the instance returned by ElrivioSession.GetObject, not from
        // the argument passed in.
        _object = ElrivioSession.GetObject(baseObject);
        // Must come after the assignment above, because GetTitle reads _object.
        Title = GetTitle();

        if (_object is IDateInsert dateInsert)
        {
            DateInsertApplicable = true;
            // The "G" pattern uses the current culture's short date and long time. DateUpdate and
            // DateCreated are formatted the same way.
            DateInsert = dateInsert.DateInsert.ToString("G");
        }
        else
        {
            DateInsert = NOT_APPLICABLE;
        }

        if (_object is IDateUpdate dateUpdate)
        {
            DateUpdateApplicable = true;
            DateUpdate = dateUpdate.DateUpdate.ToString("G");
        }
        else
        {
            DateUpdate = NOT_APPLICABLE;
        }

        if (_object is IDateCreated dateCreated)
        {
            DateCreatedApplicable = true;
            DateCreated = dateCreated.DateCreated.ToString("G");
        }
        else
        {
            DateCreated = NOT_APPLICABLE;
        }

        if (_object is IIdOriginalSupported originalIdSupported)
        {
            IdOriginalApplicable = true;
            IdOriginal = originalIdSupported.IdOriginal;
        }
        else
        {
            IdOriginal = NOT_APPLICABLE;
        }

        if (_object is ICreatedBy createdBy)
        {
            CreatedByApplicable = true;
            // Null when no creator is set, even though CreatedByApplicable is true. A null here
            // means a missing value, not the not-applicable marker.
            CreatedBy = createdBy.CreatedBy?.Name;
        }
        else
        {
            CreatedBy = NOT_APPLICABLE;
        }

        if (_object is IGuidIdentifiedObject guidObject)
        {
            ObjectGuidApplicable = true;
            ObjectGuid = guidObject.Guid.ToString();
        }
        else
        {
            ObjectGuid = NOT_APPLICABLE;
        }

        if (_object is ITaggingSupported taggingSupported)
        {
            TagsApplicable = true;
            Tags = taggingSupported.Tags.ToDisplayName();
        }
        else
        {
            Tags = NOT_APPLICABLE;
        }

        // Reads the primary key through the XPO class metadata, so it works for any key type. A
        // null key value gives a null ObjectId.
        ObjectId = _object.ClassInfo.KeyProperty.GetValue(_object)?.ToString();
        // GetObjectOwner also sets ObjectOwnerApplicable as a side effect.
        ObjectOwner = GetObjectOwner();

        if (_object is IObjectLastUpdateAuthor lastUpdateAuthor)
        {
            ObjectLastUpdateAuthorApplicable = true;
            ObjectLastUpdateAuthor = lastUpdateAuthor.ObjectLastUpdateAuthorName?.ToString();
        }
        else
        {
            ObjectLastUpdateAuthor = NOT_APPLICABLE;
        }

        IsAuditingSupported = _object.TypeInfo.IsAuditable;
        IsNotificationSupported = _object.TypeInfo.IsNotificationRelevant;
        IsWorkflowSupported = _object.TypeInfo.Implements<IWorkflowSupported>();
        IsCustomPropertiesSupported = _object.TypeInfo.Implements<ICustomPropertiesSupported>();

        // Finds a member literally named Description on the type info rather than through an
        // interface. A non-string value ends up as null.
        var description = _object.TypeInfo.FindMember("Description");
        if (description != null)
        {
            DescriptionApplicable = true;
            Description = description.GetValue(_object) as string;
        }
        else
        {
            Description = NOT_APPLICABLE;
        }
    }

    /// <summary>
    /// Tries IObjectUserOwner first, then IObjectOwner. The flag is set true up front so each
    /// return that finds an owner interface keeps it; only the fall-through resets it and returns
    /// the marker.
    /// </summary>
    private string GetObjectOwner()
    {
        ObjectOwnerApplicable = true;

        if (_object is IObjectUserOwner userOwner)
        {
            return userOwner.ObjectOwner?.Name;
        }

        if (_object is IObjectOwner objectOwner)
        {
            if (objectOwner.ObjectOwnerId.HasValue)
            {
                // With an owner id, the name is looked up among the permission users. If no user
                // matches or the name is blank, the stored ObjectOwnerName is used instead.
                var user = Session.Query<PermissionPolicyUser>()
                    .Where(x => x.Id == objectOwner.ObjectOwnerId.Value)
                    .Select(x => x.Name)
                    .FirstOrDefault();

                if (string.IsNullOrWhiteSpace(user))
                {
                    user = objectOwner.ObjectOwnerName?.ToString();
                }

                return user;
            }

            return objectOwner.ObjectOwnerName?.ToString();
        }

        ObjectOwnerApplicable = false;
        return NOT_APPLICABLE;
    }

    /// <summary>
    /// Takes the name from the auditable name, else INamedObject.Name, else ToString, and appends
    /// the translated class name. For example, an object named Main of a class translated as
    /// Warehouse gives "Main - Warehouse". Needs InitializeObject first.
    /// </summary>
    public string GetTitle()
    {
        string type = XpoCache.FindTranslation(_object.ClassInfo.ClassType);

        string name =
            _object is IAuditingSupported ai ? ai.GetAuditableName() :
            _object is INamedObject no ? no.Name :
            _object.ToString();

        return name + " - " + type;
    }

    #region Audit Records
    /// <summary>
    /// The getter always throws. XAF takes the rows from a server-mode collection source filtered
    /// by AuditRecordsCriteriaProperty, so this property only defines the view item. The appearance
    /// rule targets the item when IsAuditingSupported is false and keeps it shown.
    /// </summary>
    [XPServerCollectionSourceCriteriaProperty("AuditRecordsCriteriaProperty")]
    [Appearance("DisabledAuditRecords", TargetItems = nameof(AuditRecords), Visibility = ViewItemVisibility.Show, Criteria = "IsAuditingSupported=False")]
    public XPCollection<AuditRecord> AuditRecords
    {
        get
        {
            throw new InvalidOperationException("Collection ObjectDetail.AuditRecords is only placeholder for the XAF application that must use the server mode!");
        }
    }

    [Browsable(false)]
    public CriteriaOperator AuditRecordsCriteriaProperty
    {
        get
        {
            // Matches audit records on the object's Guid and business model type. Objects without
            // auditing get an always-false criterion, so the list is empty.
            return _object is IAuditingSupported ai
                ? CriteriaOperator.Parse($"{nameof(AuditRecord.OwnerId)} = ? AND {nameof(AuditRecord.OwnerType)} = ?", ai.Guid, ai.ToBusinessModelType())
                : CriteriaOperator.Parse("False");
        }
    }
    #endregion

    #region Workflow History
    /// <summary>
    /// Both workflow collections force server data access and share WorkflowCriteriaProperty. Like
    /// AuditRecords, their getters throw if read directly.
    /// </summary>
    [ModelDefault("DataAccessMode", "Server")]
    [XPServerCollectionSourceCriteriaProperty("WorkflowCriteriaProperty")]
    [Appearance("DisableWorkflowTransitionRecords", TargetItems = nameof(WorkflowTransitionRecords), Visibility = ViewItemVisibility.Show, Criteria = "IsWorkflowSupported=False")]
    public XPCollection<WorkflowTransitionRecord> WorkflowTransitionRecords
    {
        get
        {
            throw new InvalidOperationException($"Collection {nameof(ObjectDetail)}.{nameof(WorkflowTransitionRecords)} is only placeholder for the XAF application that must use the server mode!");
        }
    }

    [ModelDefault("DataAccessMode", "Server")]
    [XPServerCollectionSourceCriteriaProperty("WorkflowCriteriaProperty")]
    [Appearance("DisableWorkflowStatusOverviews", TargetItems = nameof(WorkflowStatusOverviews), Visibility = ViewItemVisibility.Show, Criteria = "IsWorkflowSupported=False")]
    public XPCollection<WorkflowStatusOverview> WorkflowStatusOverviews
    {
        get
        {
            throw new InvalidOperationException($"Collection {nameof(ObjectDetail)}.{nameof(WorkflowStatusOverviews)} is only placeholder for the XAF application that must use the server mode!");
        }
    }

    [Browsable(false)]
    public CriteriaOperator WorkflowCriteriaProperty
    {
        get
        {
            // Unlike the audit filter, this one matches on the object's Id, not a Guid. Objects
            // without workflow support get an always-false criterion.
            return _object is IWorkflowSupported ws
                ? CriteriaOperator.Parse($"{nameof(WorkflowTransitionRecord.OwnerId)} = ? AND {nameof(WorkflowTransitionRecord.OwnerType)} = ?", ws.Id, ws.ToBusinessModelType())
                : CriteriaOperator.Parse("False");
        }
    }
    #endregion
}
