/*
 * Defines FunctionNodeInput, a ProcessingFlowInput stored in its parent's table, with a Code, a
 * Priority, a floating window in hours and a ForcePrecedingValue flag. Validation keeps Code
 * unique per InputToNode whenever Code is not empty. Appearance rules hide the window and flag for
 * Push flows and show priority-1 rows in bold in list views. Changing InputToNode or
 * ProcessingFlow recalculates Priority and Code, and changing any of the four own settings
 * registers monitoring-board versioning.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using ModelDefaultAttribute = DevExpress.ExpressApp.Model.ModelDefaultAttribute;

namespace VELTETOR.BOMES.Persistent;

[AppearanceRule(
    "CA: Hiden items in Push flow",
    AppearanceItemType.ViewItem,
    Criteria = "ProcessingFlow.FlowType = 'Push'",
    TargetItems = "AggregationLevel, FloatingWindow, ForcePrecedingValue",
    Context = "DetailView",
    Visibility = ViewItemVisibility.Hide
)]
[AppearanceRule(
    "CA: Main TransformationInput in bold",
    AppearanceItemType.ViewItem,
    Criteria = "Priority=1",
    FontStyle = DevExpress.Drawing.DXFontStyle.Bold,
	Context = "ListView",
    TargetItems = "*")]
[RuleCombinationOfPropertiesIsUnique(
    "VR_FunctionNodeInput_Code_must_be_unique_in_relation_to_ProcessingNode_acting_as_input",
    DefaultContexts.Save,
    "Code, InputToNode",
    TargetCriteria = $"Not IsNullOrEmpty({CodePropertyName})",
    ResultType = ValidationResultType.Error,
    InvertResult = false,
    SkipNullOrEmptyValues = false,
    Name = "Code must be unique in relation to ProcessingNode acting as input",
    CustomMessageTemplate = ""
)]
[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.ParentTable)]
public sealed partial class FunctionNodeInput : ProcessingFlowInput, 
	IPrioritizedProcessingFlowInput
{
	#region define persistent properties

	public const bool ForcePrecedingValueDefaultValue = true;

	public const string CodePropertyName = "Code";
	public const int CodePropertySize = 255;
	[Size(CodePropertySize)]
	public string Code
	{
		get => code;
		// The value passes through TrimToEmptyString before SetPropertyValue, so the stored value
		// and the change comparison both use the trimmed text.
		set => SetPropertyValue(CodePropertyName, ref code, value.TrimToEmptyString());
	}
	private string code = string.Empty;

    public const string FloatingWindowPropertyName = "FloatingWindow";
	/// <summary>
	/// Stored as a number of hours; FloatingWindowAsTimeSpan and SetFloatingWindow convert to and
	/// from TimeSpan.
	/// </summary>
	private double floatingWindow;
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m|s", "0h", false)]
    public double FloatingWindow {
		get => floatingWindow;
		set => SetPropertyValue(FloatingWindowPropertyName, ref floatingWindow, value);
	}

	public TimeSpan FloatingWindowAsTimeSpan()
	{
		// Example: 1.5 gives 1 h 30 min; TimeSpan.FromHours throws for NaN or values beyond the
		// TimeSpan range.
		return TimeSpan.FromHours(FloatingWindow);
	}

	public void SetFloatingWindow(TimeSpan value)
	{
		// TotalHours keeps fractions, so 90 minutes is stored as 1.5.
		FloatingWindow = value.TotalHours;
	}

	public const string ForcePrecedingValuePropertyName = "ForcePrecedingValue";
	/// <summary>
	/// ImmediatePostData makes the UI post the value as soon as it changes, so dependent view state
	/// refreshes immediately.
	/// </summary>
	[ImmediatePostData]
	public bool ForcePrecedingValue
	{
		get => forcePrecedingValue;
		set => SetPropertyValue(ForcePrecedingValuePropertyName, ref forcePrecedingValue, value);
	}
	/// <summary>
	/// The field starts false; new objects are switched to true in AfterConstructionInternal, and
	/// loaded ones take the stored value.
	/// </summary>
	private bool forcePrecedingValue;

	public const string PriorityPropertyName = "Priority";
	[ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", ""), ModelDefault("MinValue", "1")]
	public int Priority
	{
		get => priority;
		set => SetPropertyValue(PriorityPropertyName, ref priority, value);
	}
	/// <summary>
	/// Starts at 0 until UpdatePriority runs once the object is attached to a node and a flow; the
	/// UI model sets MinValue 1.
	/// </summary>
	private int priority;
	
	#endregion

	#region constructors + overrides

	public FunctionNodeInput(Session session) : base(session) { }

	protected override void AfterConstructionInternal()
	{
		base.AfterConstructionInternal();
		// Runs only for newly created objects, not loaded ones, so existing records keep their
		// stored flag.
		ForcePrecedingValue = true;
	}

	/// <summary>
	/// This and the other empty overrides only forward to the base class.
	/// </summary>
	protected override void OnLoading()
	{
		base.OnLoading();
	}

	protected override void OnLoaded()
	{
		base.OnLoaded();
	}

	#endregion

	#region event handling

	protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
	{
		base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
		OnChangedCore(memberInfo, propertyName, oldValue, newValue);
	}

	private void OnChangedCore(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue)
	{
		// Recalculation needs both references: it runs only when InputToNode or ProcessingFlow
		// changed and both are set and not deleted, so clearing either one leaves Priority and
		// Code as they are.
		if (propertyName is InputToNodePropertyName or ProcessingFlowPropertyName &&
		   !InputToNode.IsNullOrDeleted() &&
		   !ProcessingFlow.IsNullOrDeleted()
	   )
		{
			this.UpdatePriority();
			this.EnsureCode();
		}

		// Only the four properties owned by this class reach this call; changes to inherited
		// properties do not trigger it here.
		if (propertyName is FloatingWindowPropertyName or CodePropertyName or ForcePrecedingValuePropertyName or PriorityPropertyName)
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

	#endregion
}
