using VELTETOR.Enterprise.Xpo;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Scripting
{
    /// <summary>
    /// Definuje celý skript (Script, event, veltetor code, Object type settings (inherited type e.g. Bill, number, activity on event etc.)
    /// </summary>
    public interface IScript : IGuidIdentifiedObject, ICodeIdentifiedEditableObject
    {
        /// <summary>
        /// Name and description used to identify the script.
        /// </summary>
        string Name { get; set; }

        string Description { get; set; }

        bool IsEnabled { get; set; }

        /// <summary>
        /// The event that runs this script. The QuartzJob value is used for scripts run by
        /// scheduled jobs.
        /// </summary>
        ScriptEvent ScriptEvent { get; set; }

        string SourceCode { get; set; }

        string References { get; set; }

        BusinessModelType ObjectType { get; set; }

        /// <summary>
        /// Position of this script among scripts registered for the same event.
        /// </summary>
        int OrderIndex { get; set; }

        /// <summary>
        /// Codes of the script components this script uses.
        /// </summary>
        IEnumerable<string> ScriptComponentsCodes { get; }
    }
}
