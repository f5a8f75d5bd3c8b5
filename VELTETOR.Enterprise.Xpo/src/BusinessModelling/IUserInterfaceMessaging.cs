using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Objekt, který potřebuje informovat uživatele o nějaké okolnosti svého stavu.
    /// </summary>
    public interface IUserInterfaceMessaging
    {
        /// <summary>
        /// Messages the user interface should show about the object's current state; an empty
        /// sequence means there is nothing to report.
        /// </summary>
        IEnumerable<UserInterfaceMessage> GetMessages();
    }
}
