/*
 * Read-only record of one property change: member metadata, property name, old and new values, and
 * a long change index.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IPropertyChange
    {
        ElrivioMemberInfo MemberInfo { get; }
        string PropertyName { get; }
        object OldValue { get; }
        object NewValue { get; }
        long ChangeIndex { get; }
    }
}
