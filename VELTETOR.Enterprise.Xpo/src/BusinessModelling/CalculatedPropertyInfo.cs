using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.BusinessModelling {
	/// <summary>
	/// Describes one persistent calculated property of a type: the public property, the backing field
	/// that stores its value and how the value is recalculated. Built once per property by the model
	/// builder and shared by every object of the type.
	/// </summary>
	public class CalculatedPropertyInfo {
		/// <summary>
		/// Plain calculated properties are recalculated when a change request is registered, not on
		/// commit.
		/// </summary>
		public virtual bool RecalculateOnCommit {
			get { return false; }
		}
		public virtual PersistentCalculationType CalculationType {
			get { return PersistentCalculationType.Default; }
		}
		/// <summary>
		/// The public property; its name is the name under which change requests are registered.
		/// </summary>
		public ElrivioMemberInfo OwnerMemberInfo { get; }
		/// <summary>
		/// The backing field that holds the stored value of the property.
		/// </summary>
		public ElrivioMemberInfo PersistentMemberInfo { get; }
		internal CalculatedPropertyInfo(XpoModelProperty property) {
			this.OwnerMemberInfo = property.MemberInfo;
			this.PersistentMemberInfo = property.MemberInfo.FieldMember ?? property.MemberInfo;
		}
		/// <summary>
		/// A property configured as a calculated sum gets a <see cref="CalculatedSummaryInfo"/>, any
		/// other calculated property a plain info whose value comes from the owner's update action.
		/// </summary>
		internal static CalculatedPropertyInfo Create(XpoModelProperty property) {
			if (property.IsCalculatedSum) {
				return new CalculatedSummaryInfo(property, property.CalculationSummarySources);
			}
			return new CalculatedPropertyInfo(property);
		}
		internal virtual decimal ExecuteOptimizedCalculation(decimal actualValue, CalculatedProperty property) {
			throw this.CreateNotOptimizedException();
		}
		internal virtual double ExecuteOptimizedCalculation(double actualValue, CalculatedProperty property) {
			throw this.CreateNotOptimizedException();
		}
		internal virtual float ExecuteOptimizedCalculation(float actualValue, CalculatedProperty property) {
			throw this.CreateNotOptimizedException();
		}
		internal virtual int ExecuteOptimizedCalculation(int actualValue, CalculatedProperty property) {
			throw this.CreateNotOptimizedException();
		}
		/// <summary>
		/// Runs the optimized calculation for the numeric type of the backing field; a null stored
		/// value starts from zero.
		/// </summary>
		internal object ExecuteOptimizedCalculation(object actualValue, CalculatedProperty property) {
			Type valueType = Nullable.GetUnderlyingType(this.PersistentMemberInfo.MemberType) ?? this.PersistentMemberInfo.MemberType;
			if (valueType == typeof(decimal)) {
				return this.ExecuteOptimizedCalculation((decimal)(actualValue ?? 0m), property);
			}
			if (valueType == typeof(double)) {
				return this.ExecuteOptimizedCalculation((double)(actualValue ?? 0d), property);
			}
			if (valueType == typeof(float)) {
				return this.ExecuteOptimizedCalculation((float)(actualValue ?? 0f), property);
			}
			if (valueType == typeof(int)) {
				return this.ExecuteOptimizedCalculation((int)(actualValue ?? 0), property);
			}
			throw new NotSupportedException($"Calculated property '{this.OwnerMemberInfo.Owner.FullName}.{this.OwnerMemberInfo.Name}' has unsupported type '{valueType.FullName}'. Supported types: decimal, double, float, int.");
		}
		private Exception CreateNotOptimizedException() {
			return new InvalidOperationException($"Calculated property '{this.OwnerMemberInfo.Owner.FullName}.{this.OwnerMemberInfo.Name}' has no optimized calculation.");
		}
	}
}
