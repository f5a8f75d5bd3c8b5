namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Archive and RestoreFromArchive are expected to change IsArchived, which is read-only here.
    /// </summary>
    public interface IArchivingSupported
    {
        /// <summary>
        /// Urcuje, zda objekt pochazi z archivu nebo je predmetem archivace
        /// </summary>
        bool IsArchived { get; }

        /// <summary>
        /// Presun objektu do archivu
        /// </summary>
        void Archive();

        /// <summary>
        /// Obnoveni objektu z archivu
        /// </summary>
        void RestoreFromArchive();
    }
}
