// Stands in for DevExpress.Xpo (event arguments and delegates of DevExpress XPO), written from this project's callers.
using System;

namespace DevExpress.Xpo
{
    public delegate void ObjectChangeEventHandler(object sender, ObjectChangeEventArgs e);

    /// <summary>A member of a persistent object changed.</summary>
    public class ObjectChangeEventArgs : EventArgs
    {
        public ObjectChangeEventArgs(Session session, object obj, string propertyName, object oldValue, object newValue)
            : this(session, obj, ObjectChangeReason.PropertyChanged, propertyName, oldValue, newValue)
        {
        }

        public ObjectChangeEventArgs(Session session, object obj, ObjectChangeReason reason, string propertyName, object oldValue, object newValue)
        {
            Session = session;
            Object = obj;
            Reason = reason;
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public ObjectChangeEventArgs(object obj, string propertyName, object oldValue, object newValue)
            : this(null, obj, propertyName, oldValue, newValue)
        {
        }

        public Session Session { get; }
        public object Object { get; }
        public ObjectChangeReason Reason { get; }
        public string PropertyName { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public delegate void SessionManipulationEventHandler(object sender, SessionManipulationEventArgs e);

    /// <summary>A session begins or ends a transaction.</summary>
    public class SessionManipulationEventArgs : EventArgs
    {
        public SessionManipulationEventArgs(Session session)
        {
            Session = session;
        }

        public Session Session { get; }
    }

    public delegate void ObjectManipulationEventHandler(object sender, ObjectManipulationEventArgs e);

    /// <summary>A session saves, deletes or loads an object.</summary>
    public class ObjectManipulationEventArgs : SessionManipulationEventArgs
    {
        public ObjectManipulationEventArgs(Session session, object obj) : base(session)
        {
            Object = obj;
        }

        public object Object { get; }
    }

    /// <summary>A component asks for the session it should work in.</summary>
    public class ResolveSessionEventArgs : EventArgs
    {
        public Helpers.ISessionProvider Session { get; set; }
    }

    public delegate void ResolveSessionEventHandler(object sender, ResolveSessionEventArgs e);
}
