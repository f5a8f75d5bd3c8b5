/*
 * Carries an object and one of its member descriptors to handlers of a calculated-property update
 * request; both are fixed at construction.
 */
using VELTETOR.Enterprise.BusinessModelling;
using System;

namespace VELTETOR.Enterprise.Xpo
{
    public class CalculatedPropertyUpdateRequestedArgs : EventArgs
    {
        public ElrivioMemberInfo MemberInfo { get; }
        public ElrivioBaseObject Object { get; }

        public CalculatedPropertyUpdateRequestedArgs(ElrivioBaseObject @object, ElrivioMemberInfo memberInfo)
        {
            this.Object = @object;
            this.MemberInfo = memberInfo;
        }
    }
}
