/*
 * Imports a workbook into the database through BaseWorkbookImporter. The base receives the
 * document as a path, a byte array, a stream, or an assembly with a resource path. Each
 * constructor only forwards its source to the base. Every Import overload ends in ImportInternal
 * with a WorkbookImportOptions: either a default one, the caller's own, or one converted from
 * general ImportOptions.
 */
using System.IO;
using System.Reflection;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.IO;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport
{
    /// <summary>
    /// Represents a class that imports a workbook.
    /// </summary>
    public class WorkbookImporter : BaseWorkbookImporter
    {
        #region constructor
        public WorkbookImporter(IUnitOfWorkFactory unitOfWorkFactory,
                                string documentPath,
                                IStandardOutput output = null)
            : base(unitOfWorkFactory, documentPath, output)
        {
        }

        public WorkbookImporter(IUnitOfWorkFactory unitOfWorkFactory,
                                byte[] documentData,
                                IStandardOutput output = null)
       : base(unitOfWorkFactory, documentData, output)
        {
        }

        public WorkbookImporter(IUnitOfWorkFactory unitOfWorkFactory,
                                Stream documentStream,
                                IStandardOutput output = null)
            : base(unitOfWorkFactory, documentStream, output)
        {
        }

        public WorkbookImporter(IUnitOfWorkFactory unitOfWorkFactory,
                                Assembly assembly,
                                string resourcePath,
                                IStandardOutput output = null)
            : base(unitOfWorkFactory, assembly, resourcePath, output)
        {
        }
        #endregion
        /// <summary>
        /// This overload runs with a newly constructed WorkbookImportOptions, that is, with its
        /// default settings.
        /// </summary>
        public void Import()
        {
            Import(new WorkbookImportOptions());
        }

        public void Import(WorkbookImportOptions options)
        {
            ImportInternal(options);
        }

        /// <summary>
        /// The given options are applied to a fresh WorkbookImportOptions through
        /// ChangeDefaultOptions, and that new object, not options itself, goes to ImportInternal.
        /// </summary>
        public void Import(ImportOptions options)
        {
            // conversion is required, because WorkbookContentImporter uses WorkbookImportOptions to store additional options.
            var newOptions = new WorkbookImportOptions();

            newOptions.ChangeDefaultOptions(options);
            ImportInternal(newOptions);
        }
    }
}
