/*
 * Stores the settings of a sink processing node that hands the values pushed into it to
 * NotificationNodeExecutor, together with the node's notification template. The node accepts from
 * 1 to 255 inputs and has no outputs. The template is checked in two places: a save-time
 * required-field rule that reports only a warning, and GetBrokenBoardRules, which tells an empty
 * template from a deleted one. Changing the template registers a monitoring board version. The
 * JSON methods store the template by its Code.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Notifications;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using System;
using System.ComponentModel;
using System.Text.Json.Nodes;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup;
using VELTETOR.BOMES.Persistent.Localization;

namespace VELTETOR.BOMES.Persistent;

[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed class NotificationNode : ProcessingNode, IProcessingNodeRuleSet
{
    #region Notifiation Template

    public const string NotificationTemplatePropertyName = "NotificationTemplate";

    /// <summary>
    /// Nullable, because the node may be saved without a template; the missing template is then
    /// reported by the rules rather than by an exception.
    /// </summary>
    private MonitoringNotificationTemplate? notificationTemplate;

    /// <summary>
    /// The required-field rule runs in the Save context with ResultType Warning, so an empty
    /// template is reported as a warning rather than an error. Null values are not skipped, so the
    /// rule also runs when the field is empty.
    /// </summary>
    [RuleRequiredField("VR_NotificationNode_NotificationTemplate___warning_", "Save", ResultType = ValidationResultType.Warning, InvertResult = false, SkipNullOrEmptyValues = false, Name = " (warning)", CustomMessageTemplate = "")]
    [ImmediatePostData]
    [Association("NotificationNodes-NotificationTemplate")]
    public MonitoringNotificationTemplate? NotificationTemplate
    {
        get => notificationTemplate;
        set => SetPropertyValue(NotificationTemplatePropertyName, ref notificationTemplate, value);
    }
    #endregion Notifiation Template

    #region Run-time

    /// <inheritdoc/>
    protected override Task PushCoreAsync(PushContext context,
                                          CancellationToken cancellationToken = default)
    {
        // Delegates the whole push to NotificationNodeExecutor. The template is passed exactly as
        // stored, so it can be null or deleted here; those states are reported by
        // GetBrokenBoardRules, not checked in this method.
        return NotificationNodeExecutor.PushCoreAsync(pushContext: context,
                                                      template: NotificationTemplate,
                                                      cancellationToken);
    }

    /// <summary>
    /// The four push and pull permissions come from NotificationNodeDetail; the counts below are
    /// fixed here.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => NotificationNodeDetail.CanPullFromSourceNode;
    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => NotificationNodeDetail.CanSourcePushToThisNode;
    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => NotificationNodeDetail.CanTargetPullFromThisNode;
    bool IProcessingNodeRuleSet.CanPushToTargetNode => NotificationNodeDetail.CanPushToTargetNode;
    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
    /// <summary>
    /// At least one input is required, and a byte allows at most 255.
    /// </summary>
    byte IProcessingNodeRuleSet.MinInputCount => 1;
    byte IProcessingNodeRuleSet.MaxInputCount => 255;
    /// <summary>
    /// A minimum and maximum of zero outputs make this node an end point of the flow.
    /// </summary>
    byte IProcessingNodeRuleSet.MinOutputCount => 0;
    byte IProcessingNodeRuleSet.MaxOutputCount => 0;

    /// <summary>
    /// Reference to the template's key, aliased in persistence to NotificationTemplate.Id, hidden
    /// in the UI and not copied when cloning.
    /// </summary>
    [RefId]
    [NonCloneable]
    [PersistentAlias(NotificationTemplatePropertyName + ".Id")]
    [Browsable(false)]
    public int? NotificationTemplateRefId
    {
        get => NotificationTemplate?.Id;
        set
        {
            // Ignored while loading, because the template reference is loaded through its own
            // property.
            if (IsLoading)
                return;
            // Null clears the template. Any other key must match a MonitoringNotificationTemplate
            // in the session, otherwise an InvalidOperationException with the type and key is
            // thrown.
            if (value is null)
                NotificationTemplate = null;
            else
                NotificationTemplate = ElrivioSession.GetObjectByKey<MonitoringNotificationTemplate>(value.Value)
                                       ?? throw new InvalidOperationException(message: $"The record of type '{nameof(MonitoringNotificationTemplate)}' with the key '{value}' was not found!");
        }
    }

    #endregion Run-time

    #region JSON

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);
        // Finds the template again by the Code that ToJsonObject writes, within the current
        // session.
        NotificationTemplate = JsonExportHelper.FindDataSourceByCode<MonitoringNotificationTemplate>(ElrivioSession, jsonNode, NotificationTemplatePropertyName);
    }

    public override JsonObject ToJsonObject()
    {
        var jsonObject = base.ToJsonObject();
        // Written as the template Code, or null when no template is set.
        jsonObject[NotificationTemplatePropertyName] = NotificationTemplate?.Code;
        return jsonObject;
    }

    #endregion JSON

    #region Rules

    /// <summary>
    /// Adds one template rule on top of the base rules. Because of the else-if, a node reports
    /// either the empty-template message or the deleted-template message, never both. Each message
    /// is a localized format string filled with the translated property caption.
    /// </summary>
    public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
    {
        var brokenRules = base.GetBrokenBoardRules();

        if (NotificationTemplate == null)
        {
            var propertyCaption = XpoCache.FindTranslation(this.TypeInfo.Type, NotificationTemplatePropertyName);
            brokenRules.Add(new(item: this,
                                message: string.Format(LocalizationResource.NotificationNode_CannotBeEmpty, propertyCaption)));
        }
        else if (NotificationTemplate.IsDeleted)
        {
            var propertyCaption = XpoCache.FindTranslation(this.TypeInfo.Type, NotificationTemplatePropertyName);
            brokenRules.Add(new(item: this,
                                message: string.Format(LocalizationResource.NotificationNode_CannotBeDeleted, propertyCaption)));
        }

        return brokenRules;
    }

    #endregion Rules

    #region Persistent

    public NotificationNode(Session session) : base(session)
    { }

    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo,
                                              string propertyName,
                                              object? oldValue,
                                              object? newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(ElrivioMemberInfo memberInfo,
                               string propertyName,
                               object? oldValue,
                               object? newValue)
    {
        // Only a template change registers a monitoring board version here.
        if (propertyName == NotificationTemplatePropertyName)
        {
            this.TryRegisterMonitoringBoardVersioning();
        }
    }

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
    }

    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
    }

    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel()
    {
        base.CheckModel();
    }

    #endregion Persistent

    #region PXC

    /// <summary>
    /// Declares the entity as a child of ProcessingNode with a fixed TypeId and deferred deletion.
    /// The template is registered as a nullable aggregated member with the same association name as
    /// the property attribute. Its getter and setter go through the public property.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        IPropertyBuilder memberInfo;

        var entityBuilder = modelBuilder.Entity<NotificationNode>()
                                        .Parent(modelBuilder.Entity<ProcessingNode>())
                                        .MapInheritance(MapInheritanceType.ParentTable)
                                        .DeferredDeletion(true)
                                        .OptimisticLocking(true)
                                        .IsAuditable(true)
                                        .IsNotifiable(true)
                                        .TypeId(new Guid("87be2ad8-e714-4962-98a6-30e88961c89f"));

        entityBuilder.Constructor(x => new NotificationNode(x.Session));

        memberInfo = entityBuilder.Property<MonitoringNotificationTemplate?>(NotificationTemplatePropertyName).MemberType(ElrivioMemberType.Aggregated)
                                  .Association("NotificationNodes-NotificationTemplate")
                                  .Getter(x => x.NotificationTemplate)
                                  .Setter((obj, value) => obj.NotificationTemplate = value)
                                  .IsAuditable(true)
                                  .IsNotifiable(true);
    }

    #endregion PXC
}
