/*
 * An activator that ignores the data accessor and always answers with the fixed value passed to
 * its constructor.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Modules
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DefaultModuleActivator : IElrivioXafModuleActivator
    {
        private readonly bool _defaultValue;

        public DefaultModuleActivator(bool defaultValue)
        {
            _defaultValue = defaultValue;
        }

        public bool IsActive(IElrivioDataAccessor accessor)
        {
            return _defaultValue;
        }
    }
}
