/*
 * A persistent object that exposes the name of its last updater.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IObjectLastUpdateAuthor : IXpoPersistentObject
{
    string ObjectLastUpdateAuthorName { get; }
}
