/*
 * Gives an action builder access to its general action options through a read-only property.
 */
using VELTETOR.Enterprise.Xaf.Actions.Options;

namespace VELTETOR.Enterprise.Xaf.Actions.Build
{
    public interface IGeneralActionOptionsOwner
    {
        /// <summary>
        /// General options
        /// </summary>
        ActionOptionsGeneral GeneralOptions { get; }
    }
}
