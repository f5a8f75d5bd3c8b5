/*
 * Collects source paths for a calculated sum; the owner criteria defaults to null.
 */
namespace VELTETOR.Enterprise.Xpo.Model.Core
{
    public interface ICalculatedSumBuilder
    {
        void AddSource(string path, string ownerCriteria = null);
    }
}
