/*
 * Validation result for a model rule object whose type is known only at run time. The constructor
 * reads the rule's Id, criteria, target type, target property and comma-separated property lists
 * by member name through XAF type info. It stores them so callers can check them against the
 * target type.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo.DB.Helpers;
using VELTETOR.Enterprise.Validation.Errors;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class ModelRuleValidationResult : ApplicationValidationResult
    {
        /// <summary>
        /// Single comma separator shared by both property-list splits.
        /// </summary>
        internal static readonly string[] separator = new string[] {","};

        protected override string TargetType { get; }
        protected override string ObjectCaption => "Model Rule";

        protected override string ObjectName => null;
        public ITypeInfo TypeInfo { get; }
        public string Criteria { get; }
        public string TargetCriteria { get; }
        public string TargetPropretyName { get; }
        public List<string> UsedProperties { get; }
        public List<string> TargetProperties { get; }


        /// <summary>
        /// The placeholder id "ModelRuleBase" is replaced by the rule's Id member value. That value
        /// is null when the member is missing or not a string.
        /// </summary>
        internal ModelRuleValidationResult(Object modelRuleBase)
            : base("ModelRuleBase")
        {
            this.TypeInfo = DevExpress.ExpressApp.XafTypesInfo.Instance.FindTypeInfo(modelRuleBase.GetType());
            this.Id = this.TypeInfo.FindMember(nameof(this.Id))?.GetValue(modelRuleBase)as string;
            this.Criteria = this.TypeInfo.FindMember(nameof(this.Criteria))?.GetValue(modelRuleBase) as string;
            this.TargetCriteria = this.TypeInfo.FindMember(nameof(this.TargetCriteria))?.GetValue(modelRuleBase) as string;

            // The target type is read as a Type and kept only as its full name, which is what the
            // text output prints.
            var type = this.TypeInfo.FindMember(nameof(this.TargetType))?.GetValue(modelRuleBase) as Type;
            this.TargetType = type?.FullName;
            // Looked up by literal name because this class's property name differs from the rule
            // member's name, so nameof would not match.
            this.TargetPropretyName = this.TypeInfo.FindMember("TargetPropertyName")?.GetValue(modelRuleBase) as string;
            // For example, "Name, ,Age" splits into "Name", " " and "Age". The whitespace-only
            // entry is dropped by the check below, leaving two properties. A missing or blank
            // value leaves the list empty rather than null.
            var usedProperties = this.TypeInfo.FindMember(nameof(this.UsedProperties))?.GetValue(modelRuleBase) as string;
            this.UsedProperties = new List<string>();
            if (!string.IsNullOrWhiteSpace(usedProperties))
            {
                foreach (var property in usedProperties.Split(separator, StringSplitOptions.RemoveEmptyEntries))
                {
                    var trimmedProperty = StringUtils.TrimToNull(property);
                    if (!string.IsNullOrWhiteSpace(trimmedProperty))
                    {

                        this.UsedProperties.Add(trimmedProperty);
                    }
                }
            }
            // Parsed the same way as the used properties, so TargetProperties is also never null.
            var targetProperties = this.TypeInfo.FindMember(nameof(this.TargetProperties))?.GetValue(modelRuleBase) as string;
            this.TargetProperties = new List<string>();
            if (!string.IsNullOrWhiteSpace(targetProperties))
            {
                foreach (var property in targetProperties.Split(separator, StringSplitOptions.RemoveEmptyEntries))
                {
                    var trimmedProperty = StringUtils.TrimToNull(property);
                    if (!string.IsNullOrWhiteSpace(trimmedProperty))
                    {

                        this.TargetProperties.Add(trimmedProperty);
                    }
                }
            }
        }

    }
}
