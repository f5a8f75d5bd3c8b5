using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persitent;

/// <summary>
/// The unit of work factory of the BOMES data layer.
/// </summary>
public class UnitOfWorkFactory : ElrivioUnitOfWorkFactoryImpl
{
    public UnitOfWorkFactory(IElrivioDataLayerFactory dataLayerFactory) : base(dataLayerFactory)
    {
    }
}
