using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Documentation
{
    /// <summary>
    /// The file content is held in memory as a whole byte array.
    /// </summary>
    public interface IUserDocumentationFileManager
    {
        /// <summary>
        /// Pole bytu reprezentující obsah souboru s aktuální verzí uživatelské dokumentace.
        /// </summary>
        byte[] UserDocumentationFile { get; set; }

        /// <summary>
        /// id verze uživatelské dokumentace
        /// </summary>
        int UserDocumentationVersion { get; }

        string UserDocumentationFileName { get; }

        /// <summary>
        /// Settable so that server-side download can be toggled at runtime.
        /// </summary>
        bool IsServerSideDownloadEnabled { get; set; }

        /// <summary>
        /// Flags for the two download paths.
        /// </summary>
        bool IsClientSideDownloadInProgress { get; set; }
    }
}
