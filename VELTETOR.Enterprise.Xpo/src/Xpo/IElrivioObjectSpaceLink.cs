using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// EAP extension object space interface.
    /// </summary>
    public interface IElrivioObjectSpaceLink : IObjectSpaceLink
    {
        /// <summary>
        /// Object space.
        /// </summary>
        new IElrivioObjectSpace ObjectSpace { get; set; }
    }

    /// <summary>
    /// Gives access to the session the object belongs to.
    /// </summary>
    public interface IElrivioSessionProvider
    {
        IElrivioSession ElrivioSession { get; }
    }
}
