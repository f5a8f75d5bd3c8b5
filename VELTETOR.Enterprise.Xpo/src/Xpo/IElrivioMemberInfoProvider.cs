/*
 * Exposes an ElrivioMemberInfo through a single read-only property.
 */
namespace VELTETOR.Enterprise.Xpo
{
    public interface IElrivioMemberInfoProvider
    {
        ElrivioMemberInfo ElrivioMemberInfo { get; }
    }
}
