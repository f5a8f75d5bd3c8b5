using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Data
{
    /// <summary>
    /// Rozhrani pro vykonavani posunu dat z jedne verze na druhou.
    /// </summary>
    public interface IVersionDiffScript
    {
        /// <summary>
        /// The target version of the script.
        /// </summary>
        Version Version { get; }
        void Execute();
    }
}
