/*
 * Build returns the entity; GetDraft is internal, so only this assembly can call it.
 */
namespace VELTETOR.Enterprise.Xpo.Model.Core
{
    public interface IEntityBuilder
    {
        XpoModelEntity Build();

        internal XpoModelEntity GetDraft();
    }
}
