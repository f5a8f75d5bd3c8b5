/*
 * Validation result for one persistent member, using the member name as its id, name and caption,
 * and the owning class's full name as target type.
 */
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Validation.Errors;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class PropertyValidationResult : ApplicationValidationResult
    {
        protected override string ObjectName { get; }

        protected override string ObjectCaption { get; }
        protected override string TargetType { get; }

        public XPMemberInfo MemberInfo { get; }

        /// <summary>
        /// Unlike the sibling results, nothing is checked here, so a null member passes "None" to
        /// the base and then fails on the Owner access.
        /// </summary>
        public PropertyValidationResult(XPMemberInfo memberInfo)
            : base(memberInfo?.Name)
        {
            this.MemberInfo = memberInfo;
            this.TargetType = memberInfo.Owner.ClassType?.FullName;
            this.ObjectName = memberInfo.Name;
            this.ObjectCaption = memberInfo.Name;
        }

    }
}
