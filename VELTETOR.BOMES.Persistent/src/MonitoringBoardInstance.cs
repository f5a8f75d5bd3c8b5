/*
 * Persistent monitoring-board object whose UI rules highlight Version when it is lower than the
 * linked board's Version, disable every view item except the listed settings, and reject saves
 * that repeat the same board, service and version. A new instance creates its own info record. A
 * change of board or version asks the affected info records to recalculate DeployedVersion.
 * Deleting an instance detaches its info. Most lifecycle overrides only forward to the base class.
 */
using System;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent;

[MapInheritance(MapInheritanceType.ParentTable)]
[ModelDefault("AllowNew", "False")]
[ModelDefault("IsVisibleInDashboards", "True")]
[DeferredDeletion(true)]
[AppearanceRule("CA Newer version of board is available but not deployed",
    AppearanceItemType.ViewItem, TargetItems = nameof(Version),
    Criteria = nameof(Version) + " < " + nameof(MonitoringBoard) + "." + nameof(Version), BackColor = "#FCC96A",
    FontColor = "Black")]
[AppearanceRule("CA Only defined properties are enabled",
    AppearanceItemType.ViewItem,
    TargetItems =  "*, EnableDiagnosticOnStartup, DiagnosticDataCleanInterval, " +
                   "Description, MonitoringBoardStartupType",
    Enabled = DefaultBoolean.False)]
[RuleCombinationOfPropertiesIsUnique("VR_MonitoringBoardInstance_Code_must_be_unique_within_monitoring_service",
    DefaultContexts.Save, nameof(MonitoringBoard) + ", " + nameof(MonitoringService) + ", " + nameof(Version))]
public sealed partial class MonitoringBoardInstance : BaseMonitoringBoard
{
    
    /// <summary>
    /// Used by the builder's Constructor delegate.
    /// </summary>
    public MonitoringBoardInstance(Session session) : base(session)
    {
    }

    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        // The info is created only for newly constructed objects; loaded ones get theirs from the
        // database. The property setter also points the info back to this instance.
        MonitoringBoardInstanceInfo = new MonitoringBoardInstanceInfo(Session);
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        // The base handling runs first, then the DeployedVersion bookkeeping, on every property
        // change.
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// DeployedVersion compares Version with the board's Version: no board gives None, lower gives
    /// Outdated, otherwise Latest. For example, version 2 against board version 3 is Outdated.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // DeployedVersion of the Board
        if (propertyName == MonitoringBoardPropertyName
            || propertyName == VersionPropertyName)
        {
            BaseMonitoringBoardInfo?.RegisterPropertyUpdateRequest(nameof(DeployedVersion));
            // Only a board reassignment passes a board as oldValue; a Version change passes a
            // number and skips this. The previous board's info is refreshed because it loses this
            // instance.
            if (oldValue is MonitoringBoard old)
            {
                old.BaseMonitoringBoardInfo?.RegisterPropertyUpdateRequest(nameof(DeployedVersion));
            }

            MonitoringBoard?.BaseMonitoringBoardInfo?.RegisterPropertyUpdateRequest(nameof(DeployedVersion));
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
        // Setting null runs the setter, which clears the old info's MonitoringBoardInstance when
        // it still points here.
        MonitoringBoardInstanceInfo = null;
    }

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel()
    {
        base.CheckModel();
    }
}
