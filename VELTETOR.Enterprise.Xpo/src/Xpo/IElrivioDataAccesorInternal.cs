namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// A data accessor that can hand out the session behind it. Every session and object space
    /// implements it; the batch and Guid lookups of <see cref="IElrivioDataAccessorExtension"/> need it.
    /// </summary>
    public interface IElrivioDataAccesorInternal : IElrivioDataAccessor, IElrivioSessionProvider
    {
    }
}
