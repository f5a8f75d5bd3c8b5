using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Odkaz na obecnou domenovou entitu
    /// </summary>
    public interface IElrivioLinkedObject
    {
        /// <summary>
        /// Typ (finální <see cref="Type" />) odkazované dominové entity
        /// </summary>
        Type LinkedObjectType { get; }

        /// <summary>
        /// Id = PK odkazovaného objektu v databázi
        /// </summary>
        object LinkedObjectId { get; }
    }
}
