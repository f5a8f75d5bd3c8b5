using System.ComponentModel;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters
{
    public class ImportOptions
    {
        /// <summary>
        /// Returns a new instance on each access, so changes to it never affect other callers.
        /// </summary>
        public static ImportOptions Default => new ImportOptions();
        /// <summary>
        /// Force Update of <see cref="ISystemObject"/>. Default value is false
        /// </summary>
        [DefaultValue(false)]
        public bool ForceSystemObjects { get; set; }
        /// <summary>
        /// Default value is <see langword="false"/>
        /// </summary>
        [DefaultValue(false)]
        public bool DeleteLegacySystemObjects { get; set; }
        /// <summary>
        /// Default value is <see cref="SystemObjectImportMode.AllObjects"/>
        /// </summary>
        [DefaultValue(SystemObjectImportMode.AllObjects)]
        public SystemObjectImportMode ImportMode { get; set; }

        /// <summary>
        /// Default value is <see langword="true"/>
        /// </summary>
        [DefaultValue(true)]
        public bool TemporaryUnlockLockedObjects { get; set; }

        /// <summary>
        /// When true, collected batch errors are thrown as one exception; when false they are only
        /// kept.
        /// </summary>
        [DefaultValue(true)]
        public bool ThrowExceptionOnImportError { get; set; }

        /// <summary>
        /// Null means no extra date formats beyond the default parsing.
        /// </summary>
        [DefaultValue(null)]
        public string CustomDateTimeFormats { get; set; }

        /// <summary>
        /// Sets the same values the DefaultValue attributes declare, so the attributes and the real
        /// defaults match.
        /// </summary>
        public ImportOptions()
        {
            ForceSystemObjects = false;
            DeleteLegacySystemObjects = false;
            ImportMode = SystemObjectImportMode.AllObjects;
            TemporaryUnlockLockedObjects = true;
            ThrowExceptionOnImportError = true;
        }
    }
}
