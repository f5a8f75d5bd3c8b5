/*
 * Gives an action builder access to its object space options through a read-only property.
 */
using VELTETOR.Enterprise.Xaf.Actions.Options;

namespace VELTETOR.Enterprise.Xaf.Actions.Build
{
    public interface IObjectSpaceActionOptionsOwner
    {
        /// <summary>
        /// Object space options
        /// </summary>
        public ActionOptionsObjectSpace ObjectSpaceOptions { get; }
    }
}
