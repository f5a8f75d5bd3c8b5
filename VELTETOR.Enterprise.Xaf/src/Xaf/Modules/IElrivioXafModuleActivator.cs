/*
 * Decides from a data accessor whether a module is active.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Modules;

public interface IElrivioXafModuleActivator
{
    bool IsActive(IElrivioDataAccessor accessor);
}
