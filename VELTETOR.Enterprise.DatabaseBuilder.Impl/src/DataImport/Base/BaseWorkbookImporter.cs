/*
 * Loads an XLSX workbook and imports each worksheet into persistent objects of the XPO class whose
 * type name or import alias equals the sheet name. The constructors load the workbook.
 * ImportInternal maps sheets to class infos through a lazily built name cache. When
 * HasSortedWorksheet is set, it reorders the sheets so that referenced types come first. It then
 * imports and commits each sheet in its own unit of work, raising events before and after.
 * CachedImportConfiguration keeps setup properties whose target objects were not yet imported and
 * assigns them once HandleType runs for a matching type. The remaining classes are event argument
 * carriers.
 */
using DevExpress.Spreadsheet;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base
{
    /// <summary>
    /// Base for workbook importers; a derived class calls ImportInternal and disposes the instance
    /// afterwards to release the workbook and any owned resource stream.
    /// </summary>
    public abstract class BaseWorkbookImporter : IDisposable
    {
        public event EventHandler<WorksheetArgs> WorksheetImportBegin;

        public event EventHandler<WorksheetArgs> WorksheetImportEnd;

        public event EventHandler<WorksheetBeforeCommitEventArgs> WorksheetImportBeforeCommit;

        public event EventHandler<WorksheetImporterArgs> WorksheetImporterCreated;

        /// <summary>
        /// Backing field for WorksheetClassInfoCache; it stays null until the first lookup.
        /// </summary>
        private Dictionary<string, XPClassInfo> worksheetClassInfoCache;

        public Workbook Workbook
        { get; private set; }

        /// <summary>
        /// When true, ImportInternal orders the sheets by reference dependencies instead of keeping
        /// their position in the workbook.
        /// </summary>
        public bool HasSortedWorksheet
        { get; set; } = false;

        /// <summary>
        /// Passed to every WorksheetImporter created in ImportInternal, so all sheets share one set
        /// of pending setup properties.
        /// </summary>
        public CachedImportConfiguration ImportedConfiguration { get; set; }

        /// <summary>
        /// Set only by the assembly resource constructor, which owns this stream; DisposeInternal
        /// disposes it together with the workbook.
        /// </summary>
        private Stream ResourceStream { get; set; }

        /// <summary>
        /// Replaced with a new logger at the start of each ImportInternal call.
        /// </summary>
        public DataImportLogger ImportLogger { get; set; }

        private IStandardOutput Output { get; }

        public IUnitOfWorkFactory UnitOfWorkFactory { get; }

        public bool IsDisposed { get; private set; } = false;

        public BaseWorkbookImporter(IUnitOfWorkFactory unitOfWorkFactory, string documentPath, IStandardOutput output = null)
        {
            ElrivioArgumentException.ThrowIfNull(unitOfWorkFactory, nameof(unitOfWorkFactory));

            UnitOfWorkFactory = unitOfWorkFactory;
            Workbook = new Workbook();
            // The document is always parsed as XLSX, whatever the file extension.
            Workbook.LoadDocument(documentPath, DocumentFormat.Xlsx);
            Output = output;
        }

        public BaseWorkbookImporter(IUnitOfWorkFactory unitOfWorkFactory, byte[] documentData, IStandardOutput output = null)
        {
            ElrivioArgumentException.ThrowIfNull(unitOfWorkFactory, nameof(unitOfWorkFactory));

            UnitOfWorkFactory = unitOfWorkFactory;
            Workbook = new Workbook();
            // Same as the path constructor, but the workbook is read from an in-memory byte array.
            Workbook.LoadDocument(documentData, DocumentFormat.Xlsx);
            Output = output;
        }

        public BaseWorkbookImporter(IUnitOfWorkFactory unitOfWorkFactory, Stream documentStream, IStandardOutput output = null)
        {
            ElrivioArgumentException.ThrowIfNull(unitOfWorkFactory, nameof(unitOfWorkFactory));

            UnitOfWorkFactory = unitOfWorkFactory;
            Workbook = new Workbook();
            // The caller's stream is not stored, so this class never disposes it.
            Workbook.LoadDocument(documentStream, DocumentFormat.Xlsx);
            Output = output;
        }

        public BaseWorkbookImporter(IUnitOfWorkFactory unitOfWorkFactory, Assembly assembly, string resourcePath, IStandardOutput output = null)
        {
            ElrivioArgumentException.ThrowIfNull(unitOfWorkFactory, nameof(unitOfWorkFactory));

            UnitOfWorkFactory = unitOfWorkFactory;
            // Unlike the other constructors, the stream is opened here and kept so that it can be
            // disposed later.
            ResourceStream = assembly.GetManifestResourceStream(resourcePath);
            if (ResourceStream == null)
            {
                throw new ArgumentException($"Resource {resourcePath} not found in assembly {assembly.FullName}");
            }
            Workbook = new Workbook();
            Workbook.LoadDocument(ResourceStream, DocumentFormat.Xlsx);
            Output = output;
        }

        /// <summary>
        /// Property slouzi primo k importu.
        /// Uvnitr se berou vsechny typy konkretnich objektu/tridy.
        /// Vsechny typy jsou nasledne ulozeny do Dictionary podle Type.Name a stavajici ImportAlias.
        /// </summary>
        /// <exception cref="InvalidOperationException">V pripade, ze je jmeno typu nebo ImportAlias pouzite na vice typech/objektech.</exception>
        private Dictionary<string, XPClassInfo> WorksheetClassInfoCache
        {
            // Keys are case-sensitive, because the dictionary uses the default string comparer. A
            // sheet name must therefore match a type name or alias exactly. UnitOfWorkFactory must
            // also implement ISessionFactory, otherwise the cast throws on first access.
            get
            {
                if (worksheetClassInfoCache == null)
                {
                    // Each class can be registered under two keys, its type name and its alias, so
                    // the cache may hold more entries than there are classes.
                    worksheetClassInfoCache = new(20);
                    IEnumerable<XPClassInfo> classesToImport = ((ISessionFactory)UnitOfWorkFactory).GetDataLayer().Dictionary.Classes
                        .OfType<XPClassInfo>()
                        .Where(x => x.ClassType != null && x.ClassType.Name != "IntermediateObject");
                    foreach (var item in classesToImport)
                    {
                        AddToDictionary(worksheetClassInfoCache, item.ClassType.Name, item);
                        if (item.FindAttributeInfo(typeof(ImportAliasAttribute)) is ImportAliasAttribute attribute && !string.IsNullOrWhiteSpace(attribute.Alias))
                        {
                            AddToDictionary(worksheetClassInfoCache, attribute.Alias, item);
                        }
                    }
                }

                return worksheetClassInfoCache;
            }
        }

        /// <summary>
        /// Adds one key, refusing to overwrite. A second class with the same name or alias throws
        /// and lists both full type names. An alias that equals the same class's own type name also
        /// counts as a duplicate.
        /// </summary>
        private void AddToDictionary(Dictionary<string, XPClassInfo> dictionary, string name, XPClassInfo classInfo)
        {
            if (dictionary.TryGetValue(name, out var existingValue))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("XPDictionary contains duplicit Type.Name or ImportAliasAttribute.Alias value!");
                sb.AppendLine();
                sb.AppendLine("TypeName/Alias\t\tXPClassInfo.ClassType");
                sb.AppendLine($"{name}\t\t{existingValue.ClassType.FullName}");
                sb.AppendLine($"{name}\t\t{classInfo.ClassType.FullName}");
                throw new InvalidOperationException(sb.ToString());
            }

            dictionary[name] = classInfo;
        }

        /// <summary>
        /// Import of the XLSX file.
        /// </summary>
        protected void ImportInternal(WorkbookImportOptions options)
        {
            // Runs in three passes: match sheets to classes, optionally sort them, then import
            // each sheet with its own commit.
            var logger = ElrivioLogger.Get(this);
            List<InfoWorksheet> worksheetsToImport = new List<InfoWorksheet>();
            ImportLogger = new DataImportLogger(logger, Output);

            // for CalculationCellValue in each worksheet
            Workbook.CalculateFull();

            foreach (var worksheet in Workbook.Worksheets)
            {
                InfoWorksheet infoWorksheet = null;
                // A sheet matched to a class starts at OrderByIndex 1 when sorting is enabled, so
                // only LoadDependencies decides the order. Otherwise it keeps its workbook index.
                if (WorksheetClassInfoCache.TryGetValue(worksheet.Name, out XPClassInfo classInfo))
                {
                    infoWorksheet = new InfoWorksheet()
                    {
                        ClassInfo = classInfo,
                        Worksheet = worksheet,
                        OrderByIndex = HasSortedWorksheet ? 1 : worksheet.Index
                    };
                }

                // A sheet without a matching class is skipped silently only when its name begins
                // with '_'. Any other unmatched sheet stops the import. A matched sheet is
                // imported even if its name begins with '_'.
                if (infoWorksheet is not null || !worksheet.Name.StartsWith('_'))
                {
                    if (infoWorksheet is null)
                        throw new InvalidOperationException($"Object type was not found! Worksheet name: '{worksheet.Name}'{Environment.NewLine}Use name of the existing type or add ImportAlias attribute on the class");
                    worksheetsToImport.Add(infoWorksheet);
                }
            }

            if (HasSortedWorksheet)
            {
                // Raises the index of every sheet whose class is referenced by another sheet's
                // class. Sorting by descending index then imports referenced types before the
                // sheets that point to them.
                foreach (var info in worksheetsToImport)
                {
                    LoadDependencies(info, 0, worksheetsToImport);
                }

                worksheetsToImport = worksheetsToImport.OrderByDescending(o => o.OrderByIndex).ToList();
            }

            // Each sheet is committed separately. An exception in a later sheet does not roll back
            // sheets already committed.
            foreach (var info in worksheetsToImport)
            {
                WorksheetArgs args = new WorksheetArgs(info);
                WorksheetImportBegin?.Invoke(this, args);

                using (IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
                {
                    using (WorksheetImporter worksheetImporter = new WorksheetImporter(unitOfWork, info.ClassInfo, info.Worksheet, ImportLogger))
                    {
                        // A null option means the options do not cover this sheet; the sheet is
                        // then logged and skipped, and its unit of work is disposed without a
                        // commit.
                        ImportOptions option = options.GetWorksheetImportOptions(worksheetImporter.Worksheet.Name);
                        if (option is not null)
                        {
                            WorksheetImporterCreated?.Invoke(this, new WorksheetImporterArgs(worksheetImporter));
                            worksheetImporter.ImportedConfiguration = ImportedConfiguration;
                            HashSet<ElrivioBaseObject> importedObjects = worksheetImporter.Import(option);
                            // Handlers receive the still-uncommitted unit of work and the imported
                            // objects, so changes they make there are included in the following
                            // commit.
                            WorksheetImportBeforeCommit?.Invoke(this, new WorksheetBeforeCommitEventArgs(unitOfWork, importedObjects, args.Info));
                            unitOfWork.CommitChanges();
                            WorksheetImportEnd?.Invoke(this, args);

                            // When an in-memory cache is attached, the sheet's data table is kept
                            // for later use. Setting DisableDataTableDispose stops the importer's
                            // disposal from releasing that table.
                            if (Cache != null)
                            {
                                Cache.DataTables.Add(new InMemoryImportDataTable()
                                {
                                    DataTable = worksheetImporter.DataTable,
                                    Name = worksheetImporter.Worksheet.Name,
                                    TypeInfo = worksheetImporter.TypeInfo
                                });
                                worksheetImporter.DisableDataTableDispose = true;
                            }
                        }
                        else
                        {
                            logger.LogDebug($"Import of the worksheet '{worksheetImporter.Worksheet.Name}' was skipped. WorkbookImportOptions.ImportOnlyRegisteredWorksheets = {options.ImportOnlyRegisteredWorksheets}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: A references B, and both start at 1. A is not greater than B, so B becomes 2.
        /// Sorted descending, B is imported before A. If A were already at 3, B would jump to 4,
        /// one above the sheet that references it.
        /// </summary>
        private void LoadDependencies(InfoWorksheet infoCurrent, int level, List<InfoWorksheet> infoWorksheets)
        {
            infoCurrent.ClassInfo.Members.Where(w => w.ReferenceType != null).ToList().ForEach(i =>
            {
                // Self-references are ignored, so a class pointing to its own type does not raise
                // its own index.
                var dependant = infoWorksheets.FirstOrDefault(f => f.ClassInfo == i.ReferenceType && f.ClassInfo != infoCurrent.ClassInfo);
                if (dependant != null)
                {
                    if (infoCurrent.OrderByIndex > dependant.OrderByIndex)
                        dependant.OrderByIndex = infoCurrent.OrderByIndex + 1;
                    else
                        dependant.OrderByIndex++;
                    // Stops the recursion at depth 10, which also ends cyclic references between
                    // sheets that would otherwise recurse forever. The level variable is
                    // incremented in place, so later references from the same member list see the
                    // raised value.
                    if (level < 10)
                    {
                        LoadDependencies(dependant, ++level, infoWorksheets);
                    }
                }
            });
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public InMemoryImportSource Cache { get; set; }

        /// <summary>
        /// Guarded by IsDisposed, so repeated calls release the workbook and stream only once.
        /// </summary>
        protected virtual void DisposeInternal()
        {
            if (!IsDisposed)
            {
                Workbook?.Dispose();
                Workbook = null;

                ResourceStream?.Dispose();
                ResourceStream = null;

                IsDisposed = true;
            }
        }

        public void Dispose()
        {
            DisposeInternal();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Lets a handler set SkipObject to mark a row's object to be skipped before it is imported.
    /// </summary>
    public class BeginImportObjectArgs : ImportObjectArgs
    {
        public bool SkipObject { get; set; }

        public BeginImportObjectArgs(ElrivioTypeInfo typeInfo, string idOriginal, System.Data.DataRow dataRow) : base(typeInfo, idOriginal, dataRow) { }
    }

    /// <summary>
    /// Holds setup properties, keyed by property name, that point to objects identified by
    /// IdOriginal and not yet assigned. HandleType resolves them and removes each one that was
    /// assigned.
    /// </summary>
    public class CachedImportConfiguration
    {
        private Dictionary<string, CachedImportTypeProperty> Properties { get; }

        public IUnitOfWorkFactory UnitOfWorkFactory { get; }

        public CachedImportConfiguration(IUnitOfWorkFactory unitOfWorkFactory)
        {
            Properties = new();
            UnitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Adding a property name that is already pending replaces the earlier entry, so only the
        /// last IdOriginal per property is kept.
        /// </summary>
        public void AddProperty(ElrivioTypeInfo typeInfo, string propertyName, string idOriginal)
        {
            Properties[propertyName] = new CachedImportTypeProperty(typeInfo, propertyName, idOriginal);
        }

        public CachedImportTypeProperty[] GetAllProperties()
        {
            return Properties.Values.ToArray();
        }

        /// <summary>
        /// Returns null when nothing is pending. Otherwise it returns the pending entries whose
        /// type can be assigned to the given type, which may be an empty array.
        /// </summary>
        public CachedImportTypeProperty[] GetPropertiesToImport(Type type)
        {
            if (Properties.Count > 0)
            {
                return Properties.Values.Where(x => type.IsAssignableFrom(x.TypeInfo.Type)).ToArray();
            }
            return null;
        }

        public void MarkPropertyAsSuccessfullyImported(string propertyName)
        {
            Properties.Remove(propertyName);
        }

        /// <summary>
        /// Loads in one query all objects of the type whose IdOriginal is among the pending ids.
        /// Each pending property is then set on the system setup to its matching object and removed
        /// from the pending set. Unmatched properties stay pending for a later call.
        /// </summary>
        public void HandleType(Type type)
        {
            var properties = GetPropertiesToImport(type);

            if (properties is not null && properties.Length > 0)
            {
                using (var unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
                {
                    var xpInfo = unitOfWork.GetClassInfo(type);
                    var memberInfo = xpInfo.FindMember("IdOriginal");
                    string[] ids = properties.Select(x => x.IdOriginal).ToArray();
                    var objects = unitOfWork.GetObjects(xpInfo, new DevExpress.Data.Filtering.InOperator("IdOriginal", ids), null, 0, 0, false, true).OfType<object>().ToArray();

                    var setup = SystemSetup.GetConfiguration(unitOfWork);
                    foreach (var property in properties)
                    {
                        // The comparison ignores case, so an IdOriginal of "ABC" in the data
                        // matches a pending id "abc".
                        var obj = objects.FirstOrDefault(x =>
                            (memberInfo.GetValue(x)?.ToString().ToLowerInvariant()).Equals(property.IdOriginal, StringComparison.InvariantCultureIgnoreCase));
                        if (obj is not null)
                        {
                            setup.ClassInfo.FindMember(property.PropertyName).SetValue(setup, obj);
                            MarkPropertyAsSuccessfullyImported(property.PropertyName);
                        }
                    }

                    // The setup assignments become persistent only through this commit in the
                    // method's own unit of work.
                    unitOfWork.CommitChanges();
                }
            }
        }
    }

    public class CachedImportTypeProperty
    {
        public string IdOriginal { get; }

        public ElrivioTypeInfo TypeInfo { get; }

        public string PropertyName { get; }

        public CachedImportTypeProperty(ElrivioTypeInfo typeInfo, string propertyName, string idOriginal)
        {
            TypeInfo = typeInfo;
            PropertyName = propertyName;
            IdOriginal = idOriginal;
        }
    }

    /// <summary>
    /// Handlers may replace Value to change what is written to the member for the row's object.
    /// </summary>
    public class CustomizeObjectPropertyValueArgs : ImportObjectArgs
    {
        public ElrivioMemberInfo MemberInfo { get; }

        public object Value { get; set; }

        public CustomizeObjectPropertyValueArgs(ElrivioMemberInfo memberInfo, object value, ElrivioTypeInfo elrivioTypeInfo, string idOriginal, System.Data.DataRow dataRow) : base(elrivioTypeInfo, idOriginal, dataRow)
        {
            MemberInfo = memberInfo;
            Value = value;
        }
    }

    /// <summary>
    /// ClassInfo is derived from TypeInfo on each access, so it changes when TypeInfo is
    /// reassigned.
    /// </summary>
    public class DataTableArgs : EventArgs
    {
        public System.Data.DataTable DataTable { get; set; }

        public DevExpress.Xpo.Metadata.XPClassInfo ClassInfo => TypeInfo.XPClassInfo;

        public ElrivioTypeInfo TypeInfo { get; set; }

        public DataTableArgs(ElrivioTypeInfo typeInfo, System.Data.DataTable dataTable)
        {
            TypeInfo = typeInfo;
            DataTable = dataTable;
        }
    }

    public class EndImportObjectArgs : ImportObjectArgs
    {
        public ElrivioBaseObject Obj { get; }

        public EndImportObjectArgs(ElrivioTypeInfo typeInfo, ElrivioBaseObject obj, string idOriginal, System.Data.DataRow dataRow) : base(typeInfo, idOriginal, dataRow)
        {
            Obj = obj;
        }
    }

    public class ImporterErrorArgs : EventArgs
    {
        public string Messsage { get; }

        public ImporterErrorArgs(string message)
        {
            Messsage = message;
        }
    }

    public class ImportObjectArgs : EventArgs
    {
        public DevExpress.Xpo.Metadata.XPClassInfo ClassInfo => TypeInfo.XPClassInfo;

        public ElrivioTypeInfo TypeInfo { get; }

        public string IdOriginal { get; }

        public System.Data.DataRow DataRow { get; }

        public ImportObjectArgs(ElrivioTypeInfo elrivioTypeInfo, string idOriginal, System.Data.DataRow dataRow)
        {
            TypeInfo = elrivioTypeInfo;
            IdOriginal = idOriginal;
            DataRow = dataRow;
        }
    }

    /// <summary>
    /// Pairs a sheet with its target class. OrderByIndex is the sort key that ImportInternal and
    /// LoadDependencies adjust.
    /// </summary>
    public class InfoWorksheet
    {
        public Worksheet Worksheet { get; set; }

        public DevExpress.Xpo.Metadata.XPClassInfo ClassInfo { get; set; }

        public int OrderByIndex { get; set; }
    }

    public class WorksheetArgs : EventArgs
    {
        public InfoWorksheet Info { get; }

        public WorksheetArgs(InfoWorksheet info)
        {
            Info = info;
        }
    }

    /// <summary>
    /// Carries the imported objects together with the unit of work that is about to be committed.
    /// </summary>
    public class WorksheetBeforeCommitEventArgs : WorksheetArgs
    {
        public HashSet<ElrivioBaseObject> ImportedObjects { get; }

        public IElrivioUnitOfWork UnitOfWork { get; }

        public WorksheetBeforeCommitEventArgs(IElrivioUnitOfWork uow, HashSet<ElrivioBaseObject> objects, InfoWorksheet info) : base(info)
        {
            ImportedObjects = [];
            UnitOfWork = uow;
            ImportedObjects = objects;
            // A null object set is replaced by an empty one, so handlers can enumerate
            // ImportedObjects without checking for null.
            if (ImportedObjects == null)
                ImportedObjects = [];
        }
    }

    /// <summary>
    /// Raised right after a sheet importer is created and before its import runs, so subscribers
    /// can set it up first.
    /// </summary>
    public class WorksheetImporterArgs : EventArgs
    {
        public WorksheetImporter Importer { get; }

        public WorksheetImporterArgs(WorksheetImporter importer)
        {
            Importer = importer;
        }
    }
}
