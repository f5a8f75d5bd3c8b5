using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.ObjectVersioning
{
    /// <summary>
    /// Objekt s verzováním.
    /// </summary>
    /// <seealso cref="VELTETOR.Enterprise.BusinessModelling.ObjectLocking.IObjectLocking" />
    public interface IObjectVersioning : IObjectLocking
    {
        /// <summary>
        /// Klonuje objekt jako poslední verzi Detailní kopie objektu.
        /// </summary>
        /// <returns>Naklonovaný objekt.</returns>
        IObjectVersioning CloneAsLatestVersion();

        /// <summary>
        /// Vrací poslední verzi objektu.
        /// </summary>
        /// <returns>Poslední verze objektu.</returns>
        IObjectVersioning GetLastVersion();

        /// <summary>
        /// Vrací první verzi objektu.
        /// </summary>
        /// <returns>První verze objektu.</returns>
        IObjectVersioning GetFirstVersion();

        /// <summary>
        /// Odkaz na předchozí verzi objektu.
        /// </summary>
        IObjectVersioning PreviousVersion { get; set; }

        /// <summary>
        /// Číslo verze objektu.
        /// </summary>
        int ObjectVersionNumber { get; set; }

        /// <summary>
        /// Odkaz na následující verzi objektu.
        /// </summary>
        IObjectVersioning NextVersion { get; set; }

        /// <summary>
        /// Aktuálně platný od.
        /// </summary>
        DateTime ValidFrom { get; set; }

        /// <summary>
        /// Id verzovací sekvence.
        /// </summary>
        Guid IdVersioningSequence { get; set; }

        /// <summary>
        /// Poslední verze objektu.
        /// </summary>
        bool IsLatestVersion { get; }

        /// <summary>
        /// První verze objetku.
        /// </summary>
        bool IsFirstVersion { get; }
    }
}
