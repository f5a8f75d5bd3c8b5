/*
 * Validation result for a conditional appearance rule of a model class, identified by the rule's
 * Id, with the class's assembly-qualified type as target.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Validation.Errors;
using System;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class ModelAppearanceRuleValidationResult : ApplicationValidationResult
    {
        protected override string ObjectCaption => "Appearance Rule";

        protected override string ObjectName => Id;
        /// <summary>
        /// Yields null when the class has no type info or type, and the target line is then left
        /// out of the text.
        /// </summary>
        protected override string TargetType => ModelClass.TypeInfo?.Type?.AssemblyQualifiedName;

        public ITypeInfo TypeInfo {  get; }
        public IModelClass ModelClass {  get; }
        public IModelAppearanceRule AppearanceRule { get; }

        /// <summary>
        /// The id starts as rule.ToString() and is replaced by the rule's Id member, read through
        /// the XAF type info of the rule's runtime type. If that member exists but its value is not
        /// a string, Id becomes null.
        /// </summary>
        internal ModelAppearanceRuleValidationResult(IModelClass modelClass, IModelAppearanceRule rule)
            : base(rule.ToString())
        {
            this.AppearanceRule = rule;
            this.ModelClass = modelClass;
            this.TypeInfo = DevExpress.ExpressApp.XafTypesInfo.Instance.FindTypeInfo(rule.GetType());
            if (this.TypeInfo != null)
            {
                var idMemberInfo = this.TypeInfo.FindMember(nameof(this.Id));
                if(idMemberInfo != null)
                {
                    this.Id = idMemberInfo.GetValue(rule) as string;
                }
            }   
        }
    }
}
