// Stands in for DevExpress.Xpo.Helpers.XPPropertyDescriptor (the property descriptor of a persistent member, as data
// controllers and binding see it), written from this project's callers: 027's grid filter reads the member it describes.
using System;
using System.ComponentModel;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo.Helpers
{
    /// <summary>A property descriptor that reads and writes a member of a persistent class.</summary>
    public class XPPropertyDescriptor : PropertyDescriptor
    {
        public XPPropertyDescriptor(XPMemberInfo memberInfo)
            : base(memberInfo.Name, null)
        {
            MemberInfo = memberInfo;
        }

        public XPMemberInfo MemberInfo { get; }

        public override Type ComponentType => MemberInfo.Owner?.ClassType;

        public override bool IsReadOnly => MemberInfo.IsReadOnly;

        public override Type PropertyType => MemberInfo.MemberType;

        public override string DisplayName => MemberInfo.DisplayName;

        public override object GetValue(object component) => component == null ? null : MemberInfo.GetValue(component);

        public override void SetValue(object component, object value)
        {
            MemberInfo.SetValue(component, value);
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool CanResetValue(object component) => false;

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component) => false;
    }
}
