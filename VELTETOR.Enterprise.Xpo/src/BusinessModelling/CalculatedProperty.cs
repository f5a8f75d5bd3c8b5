using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling {
	/// <summary>
	/// A calculated property of one object inside its <see cref="PersistentPropertyCalculator"/>: the
	/// property metadata, the action that computes the new value and the actions that run when the
	/// property is registered for an update or after it is calculated.
	/// </summary>
	public class CalculatedProperty {
		/// <summary>
		/// The calculator of the object that owns the property.
		/// </summary>
		public PersistentPropertyCalculator Calculator { get; }
		public string PropertyName { get; private set; }
		/// <summary>
		/// The public property; set when the metadata is loaded.
		/// </summary>
		public ElrivioMemberInfo MemberInfo { get; private set; }
		public CalculatedPropertyInfo CalculatedPropertyInfo { get; private set; }
		/// <summary>
		/// Computes the new value. The owner assigns it in
		/// <see cref="IPersistentPropertyCalculatorOwner.InitializePersistentPropertyCalculations"/>;
		/// a calculated sum gets its optimized calculation.
		/// </summary>
		public Func<object> UpdateAction { get; set; }
		public bool MetadataLoaded { get; private set; }
		public List<Action> RelatedRegistrationActions { get; }
		internal List<Action> AfterCalculatedActions { get; }
		internal CalculatedProperty(PersistentPropertyCalculator calculator, string propertyName) {
			this.Calculator = calculator;
			this.PropertyName = propertyName;
			this.RelatedRegistrationActions = new List<Action>();
			this.AfterCalculatedActions = new List<Action>();
		}
		/// <summary>
		/// Loads the member metadata once and lets the owner assign the update action. The property
		/// must be declared as a calculated property in the model.
		/// </summary>
		internal void UpdatePropertyMetadata(string propertyName) {
			if (this.MetadataLoaded) {
				return;
			}
			ElrivioTypeInfo typeInfo = this.Calculator.Owner.TypeInfo;
			ElrivioMemberInfo member = typeInfo.FindMember(propertyName, false);
			if (member == null || member.CalculatedPropertyInfo == null) {
				throw new InvalidOperationException($"Property '{propertyName}' is not a calculated persistent property! Owner type: {typeInfo.Type.FullName}");
			}
			this.PropertyName = propertyName;
			this.MemberInfo = member;
			this.CalculatedPropertyInfo = member.CalculatedPropertyInfo;
			this.MetadataLoaded = true;
			if (this.CalculatedPropertyInfo is CalculatedSummaryInfo summaryInfo) {
				this.UpdateAction = () => summaryInfo.ExecuteOptimizedCalculation(summaryInfo.PersistentMemberInfo.GetValue(this.Calculator.Owner), this);
			}
			this.Calculator.Owner.InitializePersistentPropertyCalculations(this);
			if (this.UpdateAction == null) {
				throw new InvalidOperationException($"Calculated property '{typeInfo.Type.Name}.{propertyName}' has no UpdateAction. Assign it in {typeInfo.Type.Name}.InitializePersistentPropertyCalculations().");
			}
		}
		internal void ExecuteRelatedUpdateActions() {
			foreach (Action action in this.RelatedRegistrationActions) {
				action();
			}
		}
		internal void ExecuteAfterCalculationActions() {
			foreach (Action action in this.AfterCalculatedActions) {
				action();
			}
		}
	}
}
