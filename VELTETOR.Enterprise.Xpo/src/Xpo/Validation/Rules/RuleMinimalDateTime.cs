using DevExpress.Persistent.Validation;
using System;

namespace VELTETOR.Enterprise.Xpo.Validation.Rules
{
    /// <summary>
    /// Rule Minimal DateTime.
    /// </summary>
    /// <remarks>
    /// Given property (DateTime or Nullable DateTime) can not have the default value of DateTime.MinValue.
    /// </remarks>
    public class RuleMinimalDateTime : RulePropertyValue<object>
    {
        #region Private Fields
        /// <summary>
        /// True only for DateTime?; decides whether a missing value counts as empty or as MinValue.
        /// </summary>
        private bool IsNullable { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleMinimalDateTime" /> class.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        public RuleMinimalDateTime(RulePropertyValueProperties properties)
            : base(properties)
        {
            // The rule is rejected at construction when the member is missing or not
            // DateTime/DateTime?, so IsValueValid can cast without further checks.
            if (TargetMember == null)
            {
                throw new InvalidOperationException($"Member '{properties.TargetPropertyName}' was not found in the type {properties.TargetType}");
            }

            if (TargetMember.MemberType != typeof(DateTime) && TargetMember.MemberType != typeof(DateTime?))
            {
                throw new InvalidOperationException($"RuleMinimalDateTime is applicable only for DateTime properties! Member: {TargetMember.Name}, Type: {properties.TargetType}");
            }

            IsNullable = TargetMember.MemberType == typeof(DateTime?);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Determines whether the specified value is valid.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="errorMessageTemplate">The error message template.</param>
        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            // The cast works for both member types: a boxed DateTime unboxes into DateTime?, and
            // null gives an empty value.
            return ValidateValue((DateTime?)value, out errorMessageTemplate);
        }

        public bool ValidateValue(DateTime? value, out string errorMessageTemplate)
        {
            // For a non-nullable member, null is treated as MinValue and fails. For a nullable
            // member, null passes; only an explicit MinValue is rejected.
            if(!value.HasValue && !IsNullable)
                value = DateTime.MinValue;

            if (value != null && value.Value == DateTime.MinValue)
            {
                errorMessageTemplate = $"DateTime value == DateTime.MinValue! Member: {TargetMember.Name}, Type: {Properties.TargetType}";
                return false;
            }

            errorMessageTemplate = null;
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Attribute form of RuleMinimalDateTime; it only supplies the rule and properties types to the
    /// validation system.
    /// </summary>
    public sealed class RuleMinimalDateTimeAttribute : RuleBaseAttribute
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleMinimalDateTimeAttribute"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="targetContextIDs">Contexts used to indicates in which views the rule will be used. A null string indicates that the rule will be used in any view.</param>
        public RuleMinimalDateTimeAttribute(string id, string targetContextIDs) : base(id, targetContextIDs)
        {
        }
        #endregion

        #region Protected Methods
        protected override Type RuleType
        {
            get { return typeof(RuleMinimalDateTime); }
        }

        protected override Type PropertiesType
        {
            get { return typeof(RulePropertyValueProperties); }
        }
        #endregion
    }
}
