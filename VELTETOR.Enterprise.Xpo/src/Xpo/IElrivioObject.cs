/*
 * Session-providing object that also exposes its ElrivioTypeInfo.
 */
namespace VELTETOR.Enterprise.Xpo
{
    public interface IElrivioObject : IElrivioSessionProvider
    {
        ElrivioTypeInfo TypeInfo { get; }
    }
}
