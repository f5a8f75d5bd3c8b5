/*
 * Describes one member value change, holding the session, the member, and the old and new values
 * for either a persistent or a non-persistent object. Both public constructors chain to a private
 * one for the shared fields. Each public constructor then sets only its own object property, so
 * the other of PersistentObject and NonPersistentObject stays null.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo
{
    public class ElrivioObjectChangeArgs
    {
        public IElrivioSession ElrivioSession { get; }
        public ElrivioBaseObject PersistentObject { get; }
        public BaseNonPersistentClass NonPersistentObject { get; }
        public ElrivioMemberInfo MemberInfo { get; }
        public object OldValue { get; }
        public object NewValue { get; }

        public ElrivioObjectChangeArgs(IElrivioSession session, ElrivioBaseObject obj, ElrivioMemberInfo memberInfo, object oldValue, object newValue) : this(session, memberInfo, oldValue, newValue)
        {
            PersistentObject = obj;
        }

        public ElrivioObjectChangeArgs(IElrivioSession session, BaseNonPersistentClass obj, ElrivioMemberInfo memberInfo, object oldValue, object newValue) : this(session, memberInfo, oldValue, newValue)
        {
            NonPersistentObject = obj;
        }

        /// <summary>
        /// Sets only the fields common to both object kinds; the calling constructor assigns the
        /// object afterwards.
        /// </summary>
        private ElrivioObjectChangeArgs(IElrivioSession session, ElrivioMemberInfo memberInfo, object oldValue, object newValue)
        {
            MemberInfo = memberInfo;
            OldValue = oldValue;
            NewValue = newValue;
            this.ElrivioSession = session;
        }
    }
}
