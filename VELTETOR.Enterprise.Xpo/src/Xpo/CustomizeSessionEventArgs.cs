/*
 * Event data holding one session, set once at construction, for handlers that customize it.
 */
using System;

namespace VELTETOR.Enterprise.Xpo
{
    public class CustomizeSessionEventArgs : EventArgs
    {
        public IElrivioSession Session { get; }

        public CustomizeSessionEventArgs(IElrivioSession session)
        {
            Session = session;
        }
    }
}
