/*
 * Holds the activator that decides whether a module is active; the activator starts as a
 * DefaultModuleActivator built with false.
 */
namespace VELTETOR.Enterprise.Xaf.Modules.ApplicationBuilder
{
    public class ElrivioXafModuleOptions
    {
        private IElrivioXafModuleActivator _activator = new DefaultModuleActivator(false);

        /// <summary>
        /// Default activator false
        /// </summary>
        public IElrivioXafModuleActivator Activator
        {
            get
            {
                return _activator;
            }
            set
            {
                // Assigning null restores a default activator that returns false, so Activator is
                // never null.
                _activator = value ?? new DefaultModuleActivator(false);
            }
        }
    }
}
