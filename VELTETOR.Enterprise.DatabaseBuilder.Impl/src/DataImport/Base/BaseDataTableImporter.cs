/*
 * Maps the columns of a DataTable onto members of a persistent XPO type and turns each row into a
 * new or an existing object in the session. Import first builds the column map and, in Prefetch,
 * loads two sets of objects into caches keyed by lower-cased import value: the existing objects
 * whose key appears in the table, and every object named by a reference, collection or document
 * column. It then walks the rows, converts each cell according to its column type and assigns it
 * through SetValue, which raises the localisation and customisation events. Problems are either
 * only logged (OnlyAnalysis) or collected in an ImportInfoContext that is checked at fixed points.
 * Rows whose parent in the same table is not known yet are copied to a side table and replayed by
 * PostImportTreeTable.
 */
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Metadata;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.IO;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base;

/// <summary>
/// Base for table importers; a subclass supplies DataTable. The caches, the column map and the
/// batch key all live on the instance, so Import, PostImportTreeTable and
/// GetKeyInRowErrorImportTreeTable work on shared state. Dispose also releases the DataTable unless
/// DisableDataTableDispose is set.
/// </summary>
public abstract class BaseDataTableImporter : IDisposable
{
    /// <summary>
    /// Referenced objects per CLR type, filled by Prefetch and read by GetObject. The inner keys
    /// are lower-cased import-member values. The dictionary is never cleared, so a later Import
    /// call (for example the tree replay) reuses and extends the maps already loaded.
    /// </summary>
    private readonly Dictionary<Type, ImportObjectCacheMap> RelationsCache = new();
    /// <summary>
    /// Separator for list cells such as collection, document and tag values, e.g. "a;b;c".
    /// </summary>
    private static readonly char[] separator = new[] { ';' };
    /// <summary>
    /// Backing store for Columns; null until FillColumnMap runs, and rebuilt on every Prefetch.
    /// </summary>
    private Dictionary<string, ImportColumn> _columns;
    /// <summary>
    /// Member used to match rows with stored objects. Prefetch resets it from
    /// ImportPropertyAttribute on the type, or back to "IdOriginal" when the attribute is absent.
    /// </summary>
    private string ImportPropertyName { get; set; } = "IdOriginal";

    /// <summary>
    /// Raised once per Import call, before any row is read; DataTableImportEnd is raised at the
    /// very end with the same args instance.
    /// </summary>
    public event EventHandler<DataTableArgs> DataTableImportBegin;
    public event EventHandler<DataTableArgs> DataTableImportEnd;
    /// <summary>
    /// Raised per row after the system-object filters; a handler can set SkipObject to leave the
    /// row out entirely.
    /// </summary>
    public event EventHandler<BeginImportObjectArgs> ObjectImportBegin;
    public event EventHandler<EndImportObjectArgs> ObjectImportEnd;
    /// <summary>
    /// Raised from SetValue only for localizable members, before CustomizeObjectPropertyValue; the
    /// handler's Value replaces the value being assigned.
    /// </summary>
    public event EventHandler<CustomizeObjectPropertyValueArgs> LocalizeObjectPropertyValue;
    internal event EventHandler<CustomizeObjectPropertyValueArgs> CustomizeObjectPropertyValue;
    /// <summary>
    /// Random per-instance key attached to log entries, so IsError counts only this importer's
    /// entries even when the logger is shared.
    /// </summary>
    private Guid KeyImportBath { get; set; }
    /// <summary>
    /// True while PostImportTreeTable replays deferred rows. GetObject then stops copying rows to
    /// RowErrorImportTreeTable, which at that point is the very table being enumerated.
    /// </summary>
    private bool IsPostImportTreeTable { get; set; }
    /// <summary>
    /// Side table holding rows whose self-referencing parent could not be resolved. It is either
    /// passed in or cloned from DataTable's schema in FillColumnMap.
    /// </summary>
    private DataTable RowErrorImportTreeTable { get; set; }
    /// <summary>
    /// Set by Prefetch. It stays null when the key column is missing and OnlyAnalysis is on, and
    /// Import then returns an empty set.
    /// </summary>
    private ImportMainObjectCacheMap MainCache { get; set; }
    public bool IsDisposed { get; private set; }
    public ElrivioTypeInfo TypeInfo { get; private set; }
    public IElrivioSession Session { get; private set; }
    public DataImportLogger ImportLogger { get; private set; }
    public abstract DataTable DataTable { get; protected set; }
    /// <summary>
    /// When true, problems are logged and the import goes on; when false, most are added to the
    /// context and raised later, and some are thrown at once.
    /// </summary>
    public bool OnlyAnalysis { get; set; }
    /// <summary>
    /// When true and the session is an IElrivioUnitOfWork, each imported object is validated
    /// against the "Save" rules right after its columns are set.
    /// </summary>
    public bool ValidationImportObject { get; set; }
    /// <summary>
    /// Only DEBUG adds the start and end info entries in Import.
    /// </summary>
    public TypeLogLevel LogLevel { get; set; }

    /// <summary>
    /// True when the logger holds an Error or ErrorValidated entry tagged with this instance's
    /// KeyImportBath; false when there is no logger.
    /// </summary>
    public bool IsError
    {
        get
        {
            return ImportLogger != null &&
                   ImportLogger.Logs.Any(a => a.KeyImportBath == KeyImportBath &&
                                              (a.TypeMessage == TypesMessage.Error ||
                                               a.TypeMessage == TypesMessage.ErrorValidated));
        }
    }

    /// <summary>
    /// Set by FillColumnMap when a column maps to a member whose type info is the imported type
    /// itself, i.e. a parent link inside the same table.
    /// </summary>
    public bool IsTreeTable { get; private set; }

    /// <summary>
    /// Column map keyed by the DataTable column name. The lazy path builds it with a throw-away
    /// context, so mapping errors found here are not raised; Prefetch rebuilds it with the import's
    /// own context.
    /// </summary>
    public Dictionary<string, ImportColumn> Columns
    {
        get
        {
            if (_columns == null)
            {
                var context = new ImportInfoContext(TypeInfo, DataTable);
                FillColumnMap(context);
            }

            return _columns;
        }
    }

    public CachedImportConfiguration ImportedConfiguration { get; set; }

    /// <summary>
    /// Resolves the ElrivioTypeInfo from the class type through XpoCache and continues as the
    /// type-info constructor does; Init assigns TypeInfo again.
    /// </summary>
    public BaseDataTableImporter(IElrivioSession session, XPClassInfo classInfo,
        DataImportLogger importLogger = null, DataTable rowErrorImportTreeTable = null, IStandardOutput output = null)
    {
        ElrivioArgumentException.ThrowIfNull(session, nameof(session));
        ElrivioArgumentException.ThrowIfNull(classInfo, nameof(classInfo));

        var typeInfo = TypeInfo = XpoCache.FindTypeInfo(classInfo.ClassType);
        Init(session, typeInfo, importLogger, rowErrorImportTreeTable, output);
    }

    /// <summary>
    /// Both session and typeInfo are required; the logger, the side table and the output are
    /// optional.
    /// </summary>
    public BaseDataTableImporter(
        IElrivioSession session,
        ElrivioTypeInfo typeInfo,
        DataImportLogger importLogger = null,
        DataTable rowErrorImportTreeTable = null,
        IStandardOutput output = null)
    {
        ElrivioArgumentException.ThrowIfNull(session, nameof(session));
        ElrivioArgumentException.ThrowIfNull(typeInfo, nameof(typeInfo));

        Init(session, typeInfo, importLogger, rowErrorImportTreeTable, output);
    }

    /// <summary>
    /// Shared constructor body. It rejects non-persistent types, since later steps need XPClassInfo
    /// for queries, key access and object creation.
    /// </summary>
    private void Init(
        IElrivioSession session,
        ElrivioTypeInfo typeInfo,
        DataImportLogger importLogger,
        DataTable rowErrorImportTreeTable,
        IStandardOutput output)
    {
        if (typeInfo.XPClassInfo == null)
        {
            throw new InvalidOperationException(
                $"ElrivioTypeInfo must have a XPClassInfo! It looks like type '{typeInfo}' is not persistent!");
        }

        Session = session;
        TypeInfo = typeInfo;
        // New batch key for each importer, so log entries from different importers on one logger
        // stay apart.
        KeyImportBath = Guid.NewGuid();
        RowErrorImportTreeTable = rowErrorImportTreeTable;

        // Rows copied into the side table may carry nulls in any column, so every column is made
        // nullable first.
        if (RowErrorImportTreeTable != null)
        {
            foreach (DataColumn col in RowErrorImportTreeTable.Columns)
            {
                col.AllowDBNull = true;
            }
        }

        // Without a supplied logger, a private one is created over the class logger and the
        // optional output.
        if (importLogger == null)
        {
            ImportLogger = new DataImportLogger(ElrivioLogger.Get(this), output);
        }
        else
        {
            ImportLogger = importLogger;
        }
    }

    /// <summary>
    /// Reads a cell and tells whether it should be imported. Null, DBNull and blank strings give
    /// false, so the member keeps its current value. The literal "{null}" (any case) gives true
    /// with value null, which explicitly clears the member. Every other value, including non-string
    /// types, is returned unchanged with true.
    /// </summary>
    public static bool IsValidImportValue(DataRow dataRow, string key, out object value)
    {
        if (dataRow == null)
        {
            throw new ArgumentNullException(nameof(dataRow), $"Argument '{nameof(dataRow)}' can not be NULL.");
        }

        if (string.IsNullOrWhiteSpace(key))
        {
            throw new ArgumentNullException(nameof(key), $"Argument '{nameof(key)}' can not be NULL or whitespace.");
        }

        // The DataRow indexer throws when the table has no column named key.
        value = dataRow[key];

        switch (value)
        {
            case null:
            case DBNull:
                {
                    return false;
                }
            case string valueString:
                {
                    if (string.IsNullOrWhiteSpace(valueString))
                    {
                        return false;
                    }

                    // Example: a cell "{NULL}" returns true with value null, while a cell "  "
                    // returns false.
                    if (valueString.Equals("{null}", StringComparison.InvariantCultureIgnoreCase))
                    {
                        value = null;
                    }

                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// Prepares an import: it builds the column map, checks the key column and loads the main and
    /// related objects into the caches in batched IN queries. It must run before the row loop,
    /// because the loop and GetObject read only the caches and never query per row.
    /// </summary>
    private void Prefetch(ImportOptions importOptions, ImportInfoContext context)
    {
        // Rebuilt with the import context so that unknown members and bad column names join the
        // batch errors.
        FillColumnMap(context);
        ImportPropertyName = TypeInfo.FindAttribute<ImportPropertyAttribute>()?.PropertyName ?? "IdOriginal";

        // The key column is looked up by its exact name first and then by its upper-cased name,
        // e.g. "IdOriginal" then "IDORIGINAL".
        if (!Columns.TryGetValue(ImportPropertyName, out var importMemberColumn) &&
            !Columns.TryGetValue(ImportPropertyName.ToUpperInvariant(), out importMemberColumn))
        {
            var customErrorMessage =
                "Data table doesn't have '" + ImportPropertyName + "' column. Table or Type: " +
                GetDataTableName();
            // In analysis mode a missing key column ends preparation at once, leaving MainCache
            // null.
            if (!OnlyAnalysis)
            {
                context.AddError(customErrorMessage);
            }
            else
            {
                ImportLogger.LogError(customErrorMessage);
                return;
            }
        }

        // First checkpoint: errors collected so far, including those from FillColumnMap, are
        // passed to ThrowExceptionIfContainsError before any object is loaded.
        context.ThrowExceptionIfContainsError(importOptions);

        // The cache remembers the actual column name, which Import later uses to read each row's
        // key.
        MainCache = new ImportMainObjectCacheMap(importMemberColumn.Name, TypeInfo);

        // Special columns are recognised by their lower-cased name regardless of how they are
        // written in the table.
        foreach (var column in Columns.Values)
        {
            var columnNameLower = column.Name?.ToLowerInvariant();
            switch (columnNameLower)
            {
                case "issystemobject":
                    MainCache.IsSystemObjectColumn = column;
                    continue;
                case "_mode":
                    MainCache.ImportModeColumn = column;
                    continue;
            }
        }

        // Collects the distinct key values of the table. The comparison is exact here, while the
        // cache below lower-cases its keys.
        var idOriginals = new HashSet<string>();
        if (importMemberColumn != null)
        {
            for (int i = 0; i < DataTable.Rows.Count; i++)
            {
                var row = DataTable.Rows[i];
                // Values are trimmed and blank ones become null, so a cell of spaces counts as
                // empty.
                var value = row[importMemberColumn.Name]?.ToString().TrimToNull();
                if (value == null)
                {
                    var customErrorMessage =
                        $"Row with index '{i}' has empty '{ImportPropertyName}' value! Table or Type: {GetDataTableName()}";
                    ImportLogger.LogError(customErrorMessage);
                    if (!OnlyAnalysis)
                    {
                        context.AddError(customErrorMessage);
                    }
                }
                else
                {
                    // HashSet.Add returns false for a value seen before, which marks a duplicate
                    // row; e.g. keys "A","B","A" report "A" once, on the third row.
                    var added = idOriginals.Add(value);
                    if (!added)
                    {
                        var customErrorMessage =
                            $"Duplicit rows with {ImportPropertyName} '{value}'! Table or Type: {GetDataTableName()}";
                        context.AddError(customErrorMessage);
                        ImportLogger.LogError(customErrorMessage);
                    }
                }
            }

            // Empty or duplicate keys stop a real import here, with all collected messages joined
            // by blank lines into one exception.
            if (context.ErrorsInBatch.Count > 0 && !OnlyAnalysis)
            {
                var sb = new StringBuilder();
                foreach (var error in context.ErrorsInBatch)
                {
                    sb.AppendLine(error.Message);
                    sb.AppendLine();
                }

                throw new InvalidOperationException(sb.ToString());
            }

            // Keys are queried in slices of 1450. The do-while runs its body at least once; e.g.
            // 3000 keys give queries at skip 0, 1450 and 2900.
            int skip = 0;
            const int take = 1450;
            do
            {
                var oper = new InOperator(MainCache.ImportMember.Name, idOriginals.Skip(skip).Take(take));
                var objects = Session.GetObjects(TypeInfo.XPClassInfo, oper, null, 0, 0)
                    .OfType<ElrivioBaseObject>();
                foreach (var obj in objects)
                {
                    // Stored lower-cased, because Import looks objects up with
                    // idOriginal.ToLowerInvariant().
                    var key = MainCache.ImportMember.GetValue(obj).ToString().ToLowerInvariant();
                    MainCache.Objects[key] = obj;
                }

                skip += take;
            } while (skip < idOriginals.Count);
        }

        // Groups mapped columns by the referenced type (or the element type of a list) so that
        // each related type is loaded with one set of queries, however many columns point to it.
        var columns = Columns.Values.Where(x => x.MemberInfo != null)
            .Where(i => i.MemberInfo.MemberTypeInfo != null ||
                        (i.MemberInfo.IsList && i.MemberInfo.ListElementTypeInfo != null))
            .GroupBy(i => i.MemberInfo.MemberTypeInfo ?? i.MemberInfo.ListElementTypeInfo);
        foreach (var colGroup in columns)
        {
            // Business model type and JSON columns hold values rather than references to stored
            // objects, so nothing is fetched for them.
            if (colGroup.Key.Type == typeof(BusinessModelType))
            {
                continue;
            }

            if (colGroup.Key.Type == typeof(XpoJsonObject))
            {
                continue;
            }

            // Gathers every non-blank value of this type's columns across all rows; list cells are
            // split on ';' and their parts added one by one.
            var objectIdOriginals = new HashSet<string>();
            foreach (var dataRow in DataTable.Rows.Cast<DataRow>())
            {
                foreach (var dataColumnInfo in colGroup)
                {
                    var value = dataRow[dataColumnInfo.Name]?.ToString().TrimToNull();
                    if (value == null)
                    {
                        continue;
                    }

                    if (dataColumnInfo.Type == ColumnType.XPCollection ||
                        dataColumnInfo.Type == ColumnType.Documents)
                    {
                        // Kept in their original case here; the cache keys below are lower-cased
                        // after loading.
                        objectIdOriginals.AddRange(GetCollectionValues(value, false));
                    }
                    else
                    {
                        objectIdOriginals.Add(value);
                    }
                }
            }

            // Document links are stored as Document objects, so they are fetched as Document. This
            // matches GetObject, where the Documents column looks them up with CurrentColumnType
            // typeof(Document).
            var typeInfo = colGroup.Key;
            if (typeof(IDocumentLink).IsAssignableFrom(typeInfo.Type))
            {
                typeInfo = ElrivioTypesInfo.Instance.FindTypeInfo<Document>();
            }

            int skip = 0;
            const int take = 1450;
            do
            {
                // An existing map for the type is reused, so types shared by several groups or by
                // an earlier Import call accumulate in one map.
                if (!RelationsCache.TryGetValue(typeInfo.Type, out var cache))
                {
                    cache = new ImportObjectCacheMap(typeInfo);
                    RelationsCache[typeInfo.Type] = cache;
                }

                var oper = new InOperator(cache.ImportMember.Name, objectIdOriginals.Skip(skip).Take(
                    take));
                var objects = Session.GetObjects(typeInfo.XPClassInfo, oper, null, 0, 0)
                    .OfType<ElrivioBaseObject>().ToArray();
                if (objects.Length != 0)
                {
                    foreach (var obj in objects)
                    {
                        // The key comes from the loaded object's import member, lower-cased, so
                        // lookups by lower-cased cell values match whatever case the database
                        // stores.
                        var key = cache.ImportMember.GetValue(obj).ToString();
                        cache.Objects[key.ToLowerInvariant()] = obj;
                    }
                }

                skip += take;
            } while (skip < objectIdOriginals.Count);
        }
    }

    /// <summary>
    /// Name used in error messages: the table name when set, otherwise the short CLR type name.
    /// </summary>
    private string GetDataTableName()
    {
        if (!string.IsNullOrWhiteSpace(DataTable.TableName))
        {
            return DataTable.TableName;
        }

        return TypeInfo.Type.Name;
    }

    /// <summary>
    /// Lists the key values of the deferred rows as one string, each distinct value followed by a
    /// comma, e.g. rows "A","B","A" give "A,B,". It reads MainCache, so an Import call must have
    /// run first.
    /// </summary>
    public string GetKeyInRowErrorImportTreeTable()
    {
        var strings = new HashSet<string>();
        foreach (DataRow row in RowErrorImportTreeTable.Rows)
        {
            var rowIdOriginal = row[MainCache.IdOriginalSourceColumnName].ToString();
            strings.Add(rowIdOriginal);
        }

        var sb = new StringBuilder();
        strings.ForEach(f => { sb.Append(f).Append(','); });
        return sb.ToString();
    }

    /// <summary>
    /// Runs Import with default ImportOptions.
    /// </summary>
    public virtual HashSet<ElrivioBaseObject> Import()
    {
        var importOptions = new ImportOptions();
        return Import(importOptions);
    }

    /// <summary>
    /// Imports every row of DataTable and returns the objects created or updated. The order is
    /// fixed: Prefetch fills the caches, the rows are processed, the collected errors are checked,
    /// and then legacy system objects are deleted. Objects are created in the session; nothing here
    /// commits them.
    /// </summary>
    public virtual HashSet<ElrivioBaseObject> Import(ImportOptions importOptions)
    {
        if (LogLevel == TypeLogLevel.DEBUG)
        {
            ImportLogger.LogInfo(
                $"Start TableImporter for {TypeInfo}. RowCount: {DataTable.Rows.Count}", KeyImportBath);
        }

        DataTableArgs dataTableArgs = new DataTableArgs(TypeInfo, DataTable);
        DataTableImportBegin?.Invoke(this, dataTableArgs);
        var objs = new HashSet<ElrivioBaseObject>();
        // Name of the XPO key property, used to refuse key changes on objects that are already
        // stored.
        var keyName = TypeInfo.XPClassInfo.KeyProperty.Name;
        var context = new ImportInfoContext(TypeInfo, DataTable);

        // A null MainCache means preparation stopped early in analysis mode; nothing is imported.
        Prefetch(importOptions, context);
        if (MainCache == null)
        {
            return objs;
        }

        // The unlock applies to the whole unit of work, not just to the objects of this table.
        if (importOptions.TemporaryUnlockLockedObjects)
        {
            if (Session is IElrivioUnitOfWork identity)
            {
                identity.SetAllObjectsAsTemporaryUnlocked();
            }
        }

        // Lower-cased keys of the rows treated as system objects in this run;
        // DeleteLegacySystemObjects keeps exactly these.
        var systemObjectIdOriginals = new HashSet<string>();

        foreach (var dataRow in DataTable.Rows.Cast<DataRow>())
        {
            // The key of the current row, also stored on the context so that error messages and
            // events can name the row.
            var idOriginal = dataRow.GetFieldValue<string>(MainCache.IdOriginalSourceColumnName)?.TrimToNull();
            context.CurrentIdOriginalValue = idOriginal;
            bool? isSystemObject = null;

            // ForceSystemObjects wins over the IsSystemObject column; otherwise a non-blank cell
            // is converted to bool, and a blank one leaves the flag unknown (null).
            if (importOptions.ForceSystemObjects)
            {
                isSystemObject = true;
            }
            else if (MainCache.IsSystemObjectColumn != null)
            {
                var importedValue = dataRow[MainCache.IsSystemObjectColumn.Name]
                    ?.ToString()?.TrimToNull();
                if (importedValue != null)
                {
                    isSystemObject =
                        DefaultConverter.ToBoolean(importedValue);
                }
            }

            // Only an explicit false is skipped in this mode and only an explicit true in
            // UserObjects mode; rows with an unknown flag pass both filters.
            if (importOptions.ImportMode == SystemObjectImportMode.AllOrganisationObjects &&
                isSystemObject == false)
            {
                continue;
            }

            if (importOptions.ImportMode == SystemObjectImportMode.UserObjects &&
                isSystemObject == true)
            {
                continue;
            }
            var beginArgs = new BeginImportObjectArgs(TypeInfo, idOriginal, dataRow);
            ObjectImportBegin?.Invoke(this, beginArgs);
            if (beginArgs.SkipObject)
            {
                continue;       // Skip object and go to next one.
            }
            // A per-row mode column can restrict the row to inserting or to updating. A blank or
            // unknown value is recorded as an error, but the row still goes on in Default mode.
            var importMode = ImportMode.Default;
            if (MainCache.ImportModeColumn != null)
            {
                var importModeValue = dataRow.GetFieldValue<string>(MainCache.ImportModeColumn.Name)?.TrimToNull()
                    ?.ToLowerInvariant();
                switch (importModeValue)
                {
                    case null:
                        {
                            var customErrorMessage =
                                $"Import mode column ({MainCache.ImportModeColumn.Name}) has no value! Values can be: DEFAULT, INSERT, UPDATE";
                            customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage);
                            context.AddError(customErrorMessage);
                            ImportLogger.LogError(customErrorMessage);
                            break;
                        }
                    case "insert":
                        importMode = ImportMode.Insert;
                        break;
                    case "update":
                        importMode = ImportMode.Update;
                        break;
                    case "default":
                        break;
                    default:
                        {
                            var customErrorMessage =
                                $"Import mode column ({MainCache.ImportModeColumn.Name}) has invalid value! Current value: {importModeValue}, Values can be: DEFAULT, INSERT, UPDATE";
                            customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage);
                            context.AddError(customErrorMessage);
                            ImportLogger.LogError(customErrorMessage);
                            break;
                        }
                }
            }

            // Rows without a key were already reported by Prefetch and are skipped.
            if (idOriginal == null)
            {
                continue;
            }

            // Lookup in the prefetched main objects; keys there are lower-cased.
            if (!MainCache.Objects.TryGetValue(idOriginal.ToLowerInvariant(), out ElrivioBaseObject obj))
            {
                // Update mode never creates objects; a row whose key is unknown is ignored.
                if (importMode == ImportMode.Update)
                {
                    continue;
                }

                // Ordinary types are created empty. A Document is created from a file named in the
                // _FILEPATH column, which is not mapped to any member because it starts with '_'.
                if (TypeInfo.Type != typeof(Document))
                {
                    obj = TypeInfo.XPClassInfo.CreateNewObject(Session.Session) as ElrivioBaseObject;
                }
                else
                {
                    DataColumn docCol = DataTable.Columns.OfType<DataColumn>().FirstOrDefault(x =>
                        x.ColumnName.Equals("_FILEPATH", StringComparison.InvariantCultureIgnoreCase));
                    if (docCol == null)
                    {
                        string errorMessage = "Document worksheet does not have _FilePath column!";
                        if (!OnlyAnalysis)
                        {
                            throw new InvalidOperationException(errorMessage);
                        }

                        ImportLogger.LogError(errorMessage);
                        continue;
                    }

                    var filePath = dataRow.GetFieldValue<string>(docCol.ColumnName)?.TrimToNull();
                    if (filePath == null)
                    {
                        string errorMessage = $"Document with IdOriginal '{idOriginal}' has empty _FilePath column!";
                        if (!OnlyAnalysis)
                        {
                            throw new InvalidOperationException(errorMessage);
                        }

                        ImportLogger.LogError(errorMessage);
                        continue;
                    }

                    // The current directory is switched to the executable's folder so that
                    // relative file paths resolve from there, and the finally block restores it
                    // even when creation throws.
                    var workingDirectory = Path.GetDirectoryName(Environment.ProcessPath);
                    var currentDirectory = Directory.GetCurrentDirectory();
                    try
                    {
                        Directory.SetCurrentDirectory(workingDirectory);
                        obj = DocumentManager.CreateFromFile(Session, filePath);
                    }
                    finally
                    {
                        Directory.SetCurrentDirectory(currentDirectory);
                    }
                }

                // New objects join the main cache at once, so later rows of the same table can
                // reference them through GetObject. Only references to rows further down still
                // miss and may be deferred.
                MainCache.Objects[idOriginal.ToLowerInvariant()] = obj;
            }
            else
            {
                // Insert mode never touches existing objects.
                if (importMode == ImportMode.Insert)
                {
                    continue;
                }
            }

            objs.Add(obj);

            // When the row says nothing about system status, an object implementing ISystemObject
            // supplies its own flag, provided MainCache.IsSystemObject is set.
            if (!isSystemObject.HasValue)
            {
                if (MainCache.IsSystemObject)
                {
                    if (obj is ISystemObject systemObject)
                    {
                        isSystemObject = systemObject.IsSystemObject;
                    }
                }
            }

            if (isSystemObject == true)
            {
                systemObjectIdOriginals.Add(idOriginal.ToLowerInvariant());
            }
            // Assigns each mapped column of the row to the object or to the object reached through
            // a dotted column.
            foreach (var col in Columns.Values)
            {
                // Columns flagged SkipOnUpdate are written only when the object is new.
                if (!obj.IsNewObject && col.SkipOnUpdate)
                {
                    continue;
                }

                // Persistent alias members are calculated, so they are not assigned;
                // CustomPropertiesJson is the one alias that is still imported.
                if (col.MemberInfo?.IsPersistentAlias == true && col.MemberInfo.Name != "CustomPropertiesJson")
                {
                    continue;
                }

                // Blank cells leave the member unchanged; "{null}" arrives here as a null value.
                if (!IsValidImportValue(dataRow, col.Name, out object value))
                {
                    continue;
                }

                // Set before any conversion so that error messages name the column being imported.
                context.CurrentColumn = col;

                var member = col.MemberInfo;
                ElrivioBaseObject currentObj = obj;
                // Dotted columns such as "Address.City" write to the object held in the first
                // member; when that member is empty the cell cannot be applied.
                if (col.DirectAssociationInfo != null)
                {
                    currentObj = col.DirectAssociationInfo.GetValue(obj) as ElrivioBaseObject;
                    if (currentObj == null)
                    {
                        var customErrorMessage =
                            "Direct association is NULL! Column: " + col.Name;
                        customErrorMessage =
                            ComposeCurrentContextExceptionMessage(context, customErrorMessage);
                        ImportLogger.LogError(customErrorMessage);
                        if (OnlyAnalysis)
                        {
                            continue;
                        } 
                        context.AddError(customErrorMessage);
                        continue;
                    }
                }

                // The stored key of an existing object must not change; the comparison is on the
                // string forms of the cell and the current key.
                if (col.Name == keyName && currentObj.IsNewObject == false &&
                    Equals(value.ToString(),
                        TypeInfo.XPClassInfo.KeyProperty.GetValue(currentObj).ToString()) == false)
                {
                    var customErrorMessage = $"It is not possible to change " +
                                             $"key property ({TypeInfo.XPClassInfo.KeyProperty.Name}) on object already " +
                                             $"persisted in database. Current value in database: {TypeInfo.XPClassInfo.KeyProperty.Name}=" +
                                             $"'{value}' is about to be changed to {TypeInfo.XPClassInfo.KeyProperty.Name}=" +
                                             $"'{TypeInfo.XPClassInfo.KeyProperty.GetValue(currentObj)}'.";
                    ImportLogger.LogError(customErrorMessage);
                    if (!OnlyAnalysis)
                    {
                        context.AddError(customErrorMessage);
                    }

                    continue;
                }

                // Null when the target cannot hold custom JSON properties; the '#' columns check
                // this below.
                var customPropObj = currentObj as ICustomPropertiesSupported;
                switch (col.Type)
                {
                    // Undefined and String columns either sanitise JSON text or convert the cell
                    // to the member's underlying type through GetFieldValue.
                    case ColumnType.Undefined:
                    case ColumnType.String:
                        try
                        {
                            object stringValue = null;
                            if (value != null)
                            {
                                if (col.IsStringJsonColumn)
                                {
                                    stringValue = XpoJsonObject.SanitizeJsonStringToString(value.ToString());
                                }
                                else
                                {
                                    stringValue = dataRow.GetFieldValue(member.UnderlyingMemberType, col.Name);
                                }
                            }

                            SetValue(member, currentObj, stringValue, col, context, dataRow);
                        }
                        catch (FormatException ex)
                        {
                            context.CurrentColumnType = member.MemberType;
                            var customErrorMessage = $"Vstupní řetězec '{value}' nemá správný formát.";
                            customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage, ex);
                            ImportLogger.LogError(customErrorMessage, KeyImportBath,
                                TypesError.ConvertValueError, context.MainTypeInfo.Type);
                            if (!OnlyAnalysis)
                            {
                                context.AddError(customErrorMessage);
                            }

                            break;
                        }
                        catch (InputDataProcessingException ex)
                        {
                            context.CurrentColumnType = member.MemberType;
                            var customErrorMessage = $"Vstupní řetězec '{value}' nemá správný formát.";
                            customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage, ex);
                            ImportLogger.LogError(customErrorMessage, KeyImportBath,
                                TypesError.ConvertValueError, context.MainTypeInfo.Type);
                            if (!OnlyAnalysis)
                            {
                                context.AddError(customErrorMessage);
                            }

                            break;
                        }
                        catch (Exception e)
                        {
                            if (e.Source == "NetTopologySuite")
                            {
                                context.CurrentColumnType = member.MemberType;
                                var customErrorMessage = $"Vstupní řetězec '{value}' nemá správný formát.";
                                customErrorMessage =
                                    ComposeCurrentContextExceptionMessage(context, customErrorMessage, e);
                                ImportLogger.LogError(customErrorMessage, KeyImportBath,
                                    TypesError.ConvertValueError, context.MainTypeInfo.Type);
                                if (!OnlyAnalysis)
                                {
                                    context.AddError(customErrorMessage);
                                }

                                break;
                            }

                            throw;
                        }

                        break;
                    // Parsing rules are in GetDateTimeValue, including the optional formats from
                    // ImportOptions.CustomDateTimeFormats.
                    case ColumnType.DateTime:
                        try
                        {
                            var val = GetDateTimeValue(value, col.MemberInfo, importOptions.CustomDateTimeFormats);
                            SetValue(member, currentObj, val, col, context, dataRow);
                        }
                        catch (FormatException ex)
                        {
                            context.CurrentColumnType = member.MemberType;
                            var customErrorMessage = $"Vstupní řetězec '{value}' nemá správný formát.";
                            customErrorMessage =
                                ComposeCurrentContextExceptionMessage(context, customErrorMessage, ex);
                            ImportLogger.LogError(customErrorMessage, KeyImportBath,
                                TypesError.ConvertValueError, context.MainTypeInfo.Type);
                            if (!OnlyAnalysis)
                            {
                                context.AddError(customErrorMessage);
                            }

                            break;
                        }
                        catch (InputDataProcessingException ex)
                        {
                            context.CurrentColumnType = member.MemberType;
                            var customErrorMessage = $"Vstupní řetězec '{value}' nemá správný formát.";
                            customErrorMessage =
                                ComposeCurrentContextExceptionMessage(context, customErrorMessage, ex);
                            ImportLogger.LogError(customErrorMessage, KeyImportBath,
                                TypesError.ConvertValueError, context.MainTypeInfo.Type);
                            if (!OnlyAnalysis)
                            {
                                context.AddError(customErrorMessage);
                            }

                            break;
                        }
                        catch (Exception e)
                        {
                            if (e.Source == "NetTopologySuite")
                            {
                                context.CurrentColumnType = member.MemberType;
                                var customErrorMessage = $"Vstupní řetězec '{value}' nemá správný formát.";
                                customErrorMessage =
                                    ComposeCurrentContextExceptionMessage(context, customErrorMessage, e);
                                ImportLogger.LogError(customErrorMessage, KeyImportBath,
                                    TypesError.ConvertValueError, context.MainTypeInfo.Type);
                                if (!OnlyAnalysis)
                                {
                                    context.AddError(customErrorMessage);
                                }

                                break;
                            }

                            throw;
                        }

                        break;
                    // Collection columns list keys separated by ';'. A {null} value cannot empty a
                    // collection and is reported instead.
                    case ColumnType.XPCollection:
                        if (value == null)
                        {
                            var customErrorMessage =
                                "Import of the XPCollection with the {null} value is not supported!";
                            customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage);
                            ImportLogger.LogError(customErrorMessage);
                            if (OnlyAnalysis)
                            {
                                break;
                            }

                            context.AddError(customErrorMessage);
                            break;
                        }

                        var p = col.MemberInfo.AssociatedMemberInfo;

                        // Lower-cased, because the related caches use lower-cased keys.
                        HashSet<string> idOriginalValues =
                            GetCollectionValues(dataRow.GetFieldValue<string>(col.Name), true);

                        // When the opposite end of the association is a single reference
                        // (one-to-many), each child is linked by setting its reference to this
                        // object instead of adding it to the list.
                        if (p != null && p.IsList == false && member.IsList &&
                            member.ListElementTypeInfo != null)
                        {
                            foreach (var idOriginalValue in idOriginalValues)
                            {
                                context.CurrentColumnType = member.ListElementTypeInfo.Type;
                                var prop = GetObject(dataRow, idOriginalValue, context);
                                if (prop != null)
                                {
                                    p.SetValue(prop, currentObj);
                                }
                            }

                            break;
                        }

                        // A non-list member without a many-to-many alias has no collection to
                        // fill, so the cell is ignored.
                        if (member.ManyToManyAliasAttribute == null && member.IsList == false)
                        {
                            break;
                        }

                        // Items are only added; existing members of the collection are never
                        // removed.
                        var collection = (IList)member.GetValue(currentObj);
                        foreach (var idOriginalValue in idOriginalValues)
                        {
                            context.CurrentColumnType = member.ListElementTypeInfo.Type;
                            var prop = GetObject(dataRow, idOriginalValue, context);
                            if (prop != null)
                            {
                                collection.Add(prop);
                            }
                        }

                        break;
                    // A blank or {null} reference clears the member; otherwise the key is
                    // lower-cased and resolved from the caches.
                    case ColumnType.XPReference:
                        var propertyValue = value == null
                            ? null
                            : dataRow.GetFieldValue<string>(col.Name).TrimToNull();
                        if (propertyValue == null)
                        {
                            SetValue(member, currentObj, null, col, context, dataRow);
                            break;
                        }

                        propertyValue = propertyValue.ToLowerInvariant();
                        context.CurrentColumnType = member.MemberTypeInfo.Type;
                        ElrivioBaseObject referencedObject = GetObject(dataRow, propertyValue, context);
                        // An unresolved reference leaves the member unchanged; GetObject has
                        // already logged it or deferred the row.
                        if (referencedObject == null)
                        {
                            break;
                        }

                        SetValue(member, currentObj, referencedObject, col, context, dataRow);

                        break;

                    // Null is allowed only when the member type is nullable; otherwise it is an
                    // error and the member is not changed.
                    case ColumnType.Enum:
                        if (value == null)
                        {
                            if (!TypeUtils.IsNullable(col.MemberInfo.MemberType))
                            {
                                var customErrorMessage = "Null value is not allowed for a non nullable property.";
                                customErrorMessage =
                                    ComposeCurrentContextExceptionMessage(context, customErrorMessage);
                                ImportLogger.LogError(customErrorMessage, KeyImportBath,
                                    TypesError.Unknown, context.MainTypeInfo.Type);
                                if (OnlyAnalysis)
                                {
                                    break;
                                }

                                context.AddError(customErrorMessage);
                                break;
                            }

                            SetValue(member, currentObj, null, col, context, dataRow);
                            break;
                        }

                        try
                        {
                            // Converted to the underlying type, so a nullable enum receives its
                            // base enum value.
                            var enumValue = DefaultConverter.ToEnum(value, col.MemberInfo.UnderlyingMemberType);
                            SetValue(member, currentObj, enumValue, col, context, dataRow);
                        }
                        catch (Exception e)
                        {
                            var customErrorMessage =
                                $"Value '{value}' is not a valid enum value! Type: {context.MainTypeInfo.FullName}, Member: {context.CurrentColumn.MemberInfo.Name}";
                            customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage, e);
                            ImportLogger.LogError(customErrorMessage);
                            if (OnlyAnalysis)
                            {
                                break;
                            }

                            context.AddError(customErrorMessage);
                        }

                        break;
                    // The cell holds a type name; an unknown name is reported by
                    // GetTypeFromObjectNotNull and the member is left unchanged.
                    case ColumnType.Type:
                        if (value == null)
                        {
                            SetValue(member, currentObj, null, col, context, dataRow);
                        }
                        else
                        {
                            var typeVal = GetTypeFromObjectNotNull(value, context);
                            if (typeVal == null)
                            {
                                break;
                            }

                            SetValue(member, currentObj, typeVal, col, context, dataRow);
                        }

                        break;
                    // The name is resolved like a Type column and then turned into a
                    // BusinessModelType.
                    case ColumnType.BusinessModelType:
                        if (value == null)
                        {
                            SetValue(member, currentObj, null, col, context, dataRow);
                        }
                        else
                        {
                            var typeVal = GetModelTypeFromObjectNotNull(value, context);
                            SetValue(member, currentObj, typeVal, col, context, dataRow);
                        }

                        break;
                    // The JSON object already held by the member is modified in place: null clears
                    // its values and a string replaces them.
                    case ColumnType.XpoJsonObject:
                        var json = member.GetValue(currentObj) as XpoJsonObject;
                        if (value is null)
                        {
                            json.ClearValues();
                            break;
                        }

                        if (value is string jsonString)
                        {
                            json.ReplaceValues(jsonString);
                            break;
                        }

                        const string noJsonMsg = "Only string values are supported for the XpoJsonObject column!";
                        var errMsg = ComposeCurrentContextExceptionMessage(context, noJsonMsg);
                        if (!OnlyAnalysis)
                        {
                            throw new InvalidOperationException(errMsg);
                        }

                        ImportLogger.LogError(errMsg);
                        break;
                    // Columns starting with '#' write custom JSON properties instead of mapped
                    // members.
                    case ColumnType.JsonCustomProperty:
                    {
                        if (customPropObj is null)
                        {
                            if (OnlyAnalysis)
                            {
                                ImportLogger.LogError(
                                    "To use custom json property starting with # the object must implement ICustomPropertiesSupported. Current object type: " +
                                    currentObj.GetType().FullName);
                                break;
                            }
                            else
                            {
                                throw new InvalidOperationException(
                                    "To use custom json property starting with # the object must implement ICustomPropertiesSupported. Current object type: " +
                                    currentObj.GetType().FullName);
                            }
                        }

                        // Surrounding double quotes are stripped and the rest is trimmed, e.g. "\"
                        // abc \"" becomes "abc"; an empty result becomes a JSON null.
                        if (value is string sValue && sValue.Length > 1)
                        {
                            if (sValue[0] == '"' && sValue[^1] == '"')
                            {
                                sValue = sValue[1..^1];
                            }

                            value = sValue.TrimToNull();
                        }
                        else if (string.IsNullOrWhiteSpace(value?.ToString()))
                        {
                            value = null;
                        }

                        // The value is wrapped as a JSON value under the property name taken from
                        // the column.
                        JsonValue jsonVal = JsonValue.Create(value);
                        customPropObj.SetCustomValue(col.JsonCustomPropertyName, jsonVal);

                        break;
                    }
                    // Binary cells can be raw bytes, a "[Base64]"-prefixed string, or a path to a
                    // file whose contents are loaded.
                    case ColumnType.ByteArray:
                        if (value == null)
                        {
                            SetValue(member, currentObj, null, col, context, dataRow);
                            break;
                        }

                        byte[] byteVal = null;
                        if (value is byte[] bytes)
                        {
                            byteVal = bytes;
                        }
                        else if (value is string valueString)
                        {
                            valueString = valueString.TrimToNull();

                            if (valueString != null && valueString.StartsWith(@"[Base64]"))
                            {
                                try
                                {
                                    // The slice drops the eight characters of the "[Base64]"
                                    // prefix before decoding.
                                    byteVal = Convert.FromBase64String(valueString[8..]);
                                }
                                catch (FormatException ex)
                                {
                                    string messageError = ComposeCurrentContextExceptionMessage(context,
                                        "Binary data is invalid.", ex);
                                    ImportLogger.LogError(messageError, KeyImportBath,
                                        TypesError.NotImportBinaryData, context.MainTypeInfo.Type);
                                    if (!OnlyAnalysis)
                                    {
                                        context.AddError(messageError);
                                    }

                                    break;
                                }
                            }
                            else if (valueString != null)
                            {
                                // Relative paths resolve against the process's current directory.
                                string path = Path.GetFullPath(valueString);
                                if (File.Exists(path))
                                {
                                    try
                                    {
                                        byteVal = File.ReadAllBytes(path);
                                    }
                                    catch (Exception ex)
                                    {
                                        var messageError =
                                            $"Binary data is not loaded (Path='{path}'){Environment.NewLine}{ex.ToFullString()}";
                                        messageError =
                                            ComposeCurrentContextExceptionMessage(context, messageError, null);
                                        ImportLogger.LogError(messageError, KeyImportBath,
                                            TypesError.NotImportBinaryData,
                                            context.MainTypeInfo.Type);
                                        if (!OnlyAnalysis)
                                        {
                                            context.AddError(messageError);
                                        }

                                        break;
                                    }
                                }
                                else
                                {
                                    var messageError = $"File for binary data was not found (Path='{path}')";
                                    messageError =
                                        ComposeCurrentContextExceptionMessage(context, messageError, null);
                                    ImportLogger.LogError(messageError, KeyImportBath,
                                        TypesError.NotImportBinaryData,
                                        context.MainTypeInfo.Type);
                                    if (OnlyAnalysis)
                                    {
                                        break;
                                    }

                                    context.AddError(messageError);
                                    break;
                                }
                            }
                        }

                        // Reached with the decoded or loaded bytes; a value of any other type
                        // leaves byteVal null.
                        SetValue(member, currentObj, byteVal, col, context, dataRow);
                        break;
                    // Strings holding a number are parsed as double after the decimal separator is
                    // corrected and converted by the column's TimeSpanConverter; other values are
                    // converted by the extension method.
                    case ColumnType.TimeSpan:
                    {
                        if (value == null)
                        {
                            SetValue(member, currentObj, null, col, context, dataRow);
                            break;
                        }

                        TimeSpan? timeSpanValue = null;
                        if (value is string stringValue &&
                            double.TryParse(
                                StringUtils.CorrectNumberDecimalSeparator(stringValue), out var doubleValue))
                        {
                            timeSpanValue = DefaultConverter.GetTimeSpanFromNotNulLValue(doubleValue, col.TimeSpanConverter);
                        }
                        else
                        {
                            timeSpanValue = value.GetTimeSpanFromNotNulLValue(col.TimeSpanConverter);
                        }

                        if (timeSpanValue == null)
                        {
                            SetValue(member, currentObj, null, col, context, dataRow);
                            break;
                        }

                        // A TimeSpan member receives the TimeSpan; a double member receives it
                        // converted back through the same converter; any other member type is an
                        // error.
                        if (col.MemberInfo.UnderlyingMemberType == typeof(TimeSpan))
                        {
                            SetValue(member, currentObj, timeSpanValue.Value, col, context, dataRow);
                            break;
                        }

                        if (col.MemberInfo.UnderlyingMemberType == typeof(double))
                        {
                            double timeSpanValueAsDouble =
                                col.TimeSpanConverter.ConvertTimeSpanToDouble(timeSpanValue.Value);
                            SetValue(member, currentObj, timeSpanValueAsDouble, col, context, dataRow);
                            break;
                        }


                        string messageError =
                            $"MemberType '{member.MemberType}' is not supported with the TimeSpanOptionsAttribute!";


                        messageError =
                            ComposeCurrentContextExceptionMessage(context, messageError, null);
                        ImportLogger.LogError(messageError);
                        if (OnlyAnalysis)
                        {
                            break;
                        }

                        context.AddError(messageError);
                        break;
                    }
                    // Links existing documents, listed by key separated by ';', to an object
                    // implementing IDocumentsSupported; a {null} value cannot remove links.
                    case ColumnType.Documents:
                    {
                        if (value == null)
                        {
                            var customErrorMessage =
                                "Import of the Document collection with the {null} value is not supported!";
                            customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage);
                            ImportLogger.LogError(customErrorMessage);
                            if (OnlyAnalysis)
                            {
                                break;
                            }

                            context.AddError(customErrorMessage);
                            break;
                        }

                        HashSet<string> documentIdOriginals =
                            GetCollectionValues(dataRow.GetFieldValue<string>(col.Name), true);

                        // Matches the type under which Prefetch cached document links.
                        context.CurrentColumnType = typeof(Document);
                        var documentLinks = obj as IDocumentsSupported;
                        if (documentLinks == null)
                        {
                            throw new InvalidOperationException("Type '" + obj.ClassInfo.ClassType.FullName +
                                                                "' does not implement the IDocumentsSupported interface! Document cannot be created!");
                        }
                        foreach (var idOriginalValue in documentIdOriginals)
                        {
                            // throwException is false, so GetObject stays silent and this loop
                            // reports missing documents itself.
                            var doc = GetObject(dataRow, idOriginalValue, context, false) as Document;
                            if (doc == null)
                            {
                                var customErrorMessage = "Document with IdOriginal '" + idOriginalValue + "' was not found!";
                                customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage);
                                ImportLogger.LogError(customErrorMessage, KeyImportBath, TypesError.NotFoundObject, MainCache.Type);
                                if (!OnlyAnalysis)                                   
                                {
                                    context.AddError(customErrorMessage, true);
                                }
                            }
                            else
                            {
                                documentLinks.LinkDocument(doc);
                            }
                        }
                        break;
                    }
                    default:
                        {
                            var customErrorMessage = "Enum value '" + col.Type.ToString() + "' is not supported!";
                            customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage);
                            ImportLogger.LogError(customErrorMessage);
                            if (!OnlyAnalysis)
                            {
                                context.AddError(customErrorMessage);
                            }

                            break;
                        }
                }
            }

            // Extra system objects import

            if (importOptions.ForceSystemObjects && MainCache.IsSystemObject)
            {
                // Forced system objects are flagged after all columns are set, so a cell value in
                // that column does not override the flag.
                MainCache.IsSystemObjectMember.SetValue(obj, true);
            }

            // Validation failures are logged as ErrorValidated, which IsError counts; the object
            // stays in the result set.
            if (ValidationImportObject)
            {
                if (Session is IElrivioUnitOfWork unitOfWork)
                {
                    RuleSetValidationResult rulesResult = unitOfWork.ValidateTargetObjects(
                            new ElrivioBaseObject[] { obj }, "Save",
                            false, true, true);

                    if (rulesResult.State == DevExpress.Persistent.Validation.ValidationState.Invalid)
                    {
                        var sb = new StringBuilder();
                        sb.AppendFormat("Row type {1}, Row {2}:{0}: ",
                            idOriginal == null ? "N/A" : idOriginal, TypeInfo.Type.Name, ImportPropertyName);
                        rulesResult.Results.ForEach(f =>
                        {
                            sb.Append(f.ErrorMessage).Append("; ");
                        });
                        ImportLogger.LogErrorValidated(sb.ToString(), KeyImportBath);
                    }
                }
            }

            // Raised for every row that produced an object, after validation.
            var beginArgsEnd = new EndImportObjectArgs(TypeInfo, obj, idOriginal, dataRow);
            ObjectImportEnd?.Invoke(this, beginArgsEnd);
        }

        // Second checkpoint: errors collected during the row loop are passed to
        // ThrowExceptionIfContainsError before anything is deleted.
        context.ThrowExceptionIfContainsError(importOptions, false);
        
        // Deleting legacy objects needs the set of every system key of the import, so it is
        // skipped when UserObjects mode left out the system rows.
        if (MainCache.IsSystemObject && importOptions.DeleteLegacySystemObjects)
        {
            if (importOptions.ImportMode != SystemObjectImportMode.UserObjects)
            {
                DeleteLegacySystemObjects(Session, systemObjectIdOriginals);
            }
        }

        if (LogLevel == TypeLogLevel.DEBUG)
        {
            ImportLogger.LogInfo($"End Import. RowCount: {DataTable.Rows.Count}", KeyImportBath);
        }

        DataTableImportEnd?.Invoke(this, dataTableArgs);

        return objs;
    }

    /// <summary>
    /// Converts a cell to DateTime. Null is allowed only for nullable members, and DateTime values
    /// pass through. Without custom formats the text is tried with the "cs" culture and then "en";
    /// custom formats are ';'-separated patterns parsed exactly with the invariant culture, e.g.
    /// "dd.MM.yyyy;yyyy-MM-dd" tries both patterns. When nothing matches, DateTime.Parse with the
    /// invariant culture either succeeds or throws a FormatException, which Import reports.
    /// </summary>
    private DateTime? GetDateTimeValue(object obj, ElrivioMemberInfo memberInfo, string customDateTimeFormats)
    {
        if (obj is null)
        {
            if (memberInfo.IsNullable)
            {
                return null;
            }

            throw new InputDataProcessingException("Null can not be converted to non-nullable type " +
                                                   memberInfo.MemberType.Name + ".");
        }

        if (obj is DateTime d)
        {
            return d;
        }

        string val = obj.ToString();
        if (string.IsNullOrWhiteSpace(customDateTimeFormats))
        {
            if (DateTime.TryParse(val, CultureInfo.GetCultureInfo("cs"), DateTimeStyles.AssumeLocal, out var dt))
            {
                return dt;
            }

            if (DateTime.TryParse(val, CultureInfo.GetCultureInfo("en"), DateTimeStyles.AssumeLocal,
                    out dt))
            {
                return dt;
            }
        }
        else
        {
            var formats = customDateTimeFormats.Split(';');
            if (DateTime.TryParseExact(val, formats, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeLocal, out var dt))
            {
                return dt;
            }
        }

        return DateTime.Parse(val, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
    }

    /// <summary>
    /// Final step of every assignment. Line breaks are normalised in string columns, the
    /// localisation and customisation handlers may replace the value, Tags are merged through
    /// ITaggingSupported, and everything else is set on the member.
    /// </summary>
    private void SetValue(ElrivioMemberInfo member, object currentObject, object value,
        ImportColumn columnInfo, ImportInfoContext currentContext, DataRow row)
    {
        if (columnInfo.Type == ColumnType.String && value is string strVal)
        {
            if (strVal.Contains('\n'))
            {
                // Normalises all line breaks to Environment.NewLine; e.g. "a\r\nb" becomes "a\nb"
                // and then "a" + NewLine + "b".
                value = strVal.Replace("\n\r", "\n").Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            }
        }

        if (LocalizeObjectPropertyValue != null && columnInfo.MemberInfo.IsLocalizable)
        {
            var e = new CustomizeObjectPropertyValueArgs(columnInfo.MemberInfo, value, TypeInfo,
                currentContext.CurrentIdOriginalValue, row);
            LocalizeObjectPropertyValue(this, e);
            value = e.Value;
        }

        // The internal customisation runs after localisation and sees the value the localisation
        // handler produced.
        if (CustomizeObjectPropertyValue != null)
        {
            var e = new CustomizeObjectPropertyValueArgs(columnInfo.MemberInfo, value, TypeInfo,
                currentContext.CurrentIdOriginalValue, row);
            CustomizeObjectPropertyValue(this, e);
            value = e.Value;
        }

        // Tags are added to the existing ones, never replaced; a null value adds nothing and the
        // member is not set.
        if (member.Name == nameof(ITaggingSupported.Tags))
        {
            var taggable = currentObject as ITaggingSupported;
            if (taggable != null)
            {
                if (value is not null)
                {
                    var tags = GetCollectionValues(value.ToString(), true);
                    if (tags != null)
                    {
                        taggable.AddTags(tags);
                    }
                }

                return;
            }
        }

        member.SetValue(currentObject, value);
    }

    /// <summary>
    /// Builds a message with the context's operation info. The import form is "Error: msg", a line
    /// break, then the info; analysis mode puts the info first and then "Message: msg". An empty
    /// message returns only the info, and an inner exception is appended in full on a new line.
    /// </summary>
    private string ComposeCurrentContextExceptionMessage(ImportInfoContext context, string customErrorMessage,
        Exception innerException = null)
    {
        if (string.IsNullOrEmpty(customErrorMessage))
        {
            return context.GetOperationInfo(OnlyAnalysis);
        }

        string message = null;
        if (!OnlyAnalysis)
        {
            message = "Error: " + customErrorMessage + Environment.NewLine +
                      context.GetOperationInfo(OnlyAnalysis);
        }
        else
        {
            message = $"{context.GetOperationInfo(OnlyAnalysis)} " +
                      $"Message: {customErrorMessage}";
        }

        if (innerException == null)
        {
            return message;
        }

        return message + Environment.NewLine +
               innerException.ToFullString();
    }

    /// <summary>
    /// Deletes stored system objects of this type whose import key was not among this import's
    /// system rows. For example, with stored system keys a, b, c and imported system rows a and b,
    /// only c is deleted. Only key and import member are read through an XPView, and objects with a
    /// null import value are kept.
    /// </summary>
    private void DeleteLegacySystemObjects(IElrivioSession session, HashSet<string> systemObjectIdOriginals)
    {
        var objectsKey = new List<object>();
        using (var xpView = new XPView(session.Session, TypeInfo.XPClassInfo))
        {
            var propIDOriginal = MainCache.ImportMember.Name;
            var propKeyName = TypeInfo.XPClassInfo.KeyProperty.Name;
            xpView.AddProperty(propKeyName, propKeyName, false, true, SortDirection.None);
            xpView.AddProperty(propIDOriginal, propIDOriginal, false, true, SortDirection.None);
            // The IsSystemObject filter is applied only when the class has that member; otherwise
            // every stored object of the type is checked.
            if (TypeInfo.XPClassInfo.FindMember(nameof(ISystemObject.IsSystemObject)) != null)
            {
                xpView.Criteria = CriteriaOperator.Parse("IsSystemObject = ?", true);
            }

            foreach (ViewRecord item in xpView)
            {
                var propIDOriginalValue = item[propIDOriginal]?.ToString()?.ToLowerInvariant();
                if (propIDOriginalValue != null)
                {
                    if (!systemObjectIdOriginals.Contains(propIDOriginalValue))
                    {
                        var key = item[propKeyName];
                        objectsKey.Add(key);
                    }
                }
            }
        }

        if (objectsKey.Count > 0)
        {
            // The collected keys are loaded as objects and deleted through the session; the array
            // copy lets deletion proceed outside the loaded collection's enumeration.
            var legacySystemObjects = session.Session.GetObjectsByKey(TypeInfo.XPClassInfo, objectsKey, false);
            foreach (var obj in legacySystemObjects.OfType<object>().ToArray())
            {
                session.Delete(obj);
            }
        }
    }

    /// <summary>
    /// Replays the rows deferred because their parent row came later in the table. The side table
    /// becomes DataTable and Import runs again with deferral switched off, so every parent created
    /// by the first pass can now be found. Without deferred rows nothing happens.
    /// </summary>
    public void PostImportTreeTable(ImportOptions importOptions,
        DataTable rowErrorImportTreeTable = null)
    {
        if (rowErrorImportTreeTable != null)
        {
            RowErrorImportTreeTable = rowErrorImportTreeTable;
        }

        if (RowErrorImportTreeTable != null && RowErrorImportTreeTable.Rows.Count > 0)
        {
            // Uses the protected setter of the abstract DataTable, so the replay sees only the
            // deferred rows.
            DataTable = RowErrorImportTreeTable;
            IsPostImportTreeTable = true;
            Import(importOptions);
        }
    }

    /// <summary>
    /// Resolves a type name through XpoCache, first as a full name and then by name against the
    /// session's data layer. An unknown name is logged (and collected outside analysis) and null is
    /// returned.
    /// </summary>
    private Type GetTypeFromObjectNotNull(object obj, ImportInfoContext context)
    {
        Type result = null;
        var str = obj.ToString().TrimToNull();
        if (str != null)
        {
            var ti = XpoCache.FindTypeInfo(str, false);
            if (ti == null)
            {
                ti = XpoCache.FindTypeByName(str, Session.DataLayer);
                if (ti != null)
                {
                    result = ti.Type;
                }
                else
                {
                    var customErrorMessage =
                        "Value '" + str + "' is not a valid type FullName!";
                    customErrorMessage = ComposeCurrentContextExceptionMessage(context, customErrorMessage);
                    ImportLogger.LogError(customErrorMessage);
                    if (!OnlyAnalysis)
                    {
                        context.AddError(customErrorMessage);
                    }
                }
            }
            else
            {
                result = ti.Type;
            }
        }

        return result;
    }

    /// <summary>
    /// Resolves the type as GetTypeFromObjectNotNull does and converts it with ToBusinessModelType.
    /// </summary>
    private BusinessModelType GetModelTypeFromObjectNotNull(object obj, ImportInfoContext context)
    {
        return GetTypeFromObjectNotNull(obj, context).ToBusinessModelType();
    }

    private bool IsImported(DataColumn dataColumn)
    {
        if (dataColumn == null)
        {
            string errorMessage = $"Argument '{nameof(dataColumn)}' can not be NULL.";
            throw new ArgumentNullException(nameof(dataColumn), errorMessage);
        }

        return IsImported(dataColumn.ColumnName);
    }

    /// <summary>
    /// Columns whose trimmed name starts with '_' are control columns, such as _FILEPATH, and are
    /// never mapped to members.
    /// </summary>
    private bool IsImported(string columnName)
    {
        if (columnName == null)
        {
            string errorMessage = $"Argument '{nameof(columnName)}' can not be NULL.";
            throw new ArgumentNullException(nameof(columnName), errorMessage);
        }

        return !columnName.Trim().StartsWith('_');
    }

    /// <summary>
    /// Rebuilds the column map. A plain column name matches a member of the type; "Documents" maps
    /// to the document links; a name starting with '#' is a custom JSON property; "Ref.Member"
    /// writes to a member of the referenced object. More than one dot, or an unknown member, is an
    /// error.
    /// </summary>
    private void FillColumnMap(ImportInfoContext context)
    {
        // Assigned first so that the Columns getter used below returns this dictionary instead of
        // calling FillColumnMap again.
        _columns = new Dictionary<string, ImportColumn>();

        // Renames imported DataTable columns in place by removing " (2)", so "Name (2)" is mapped
        // and read as "Name".
        DataTable.Columns.OfType<DataColumn>().Where(x => IsImported(x))
            .ForEach(f => f.ColumnName = f.ColumnName.Replace(" (2)", ""));

        // Plain dictionary lookup that returns null instead of throwing for a missing name.
        ElrivioMemberInfo findMember(Dictionary<string, ElrivioMemberInfo> dic, string name)
        {
            if (dic.TryGetValue(name, out var em))
            {
                return em;
            }

            return null;
        }

        // Upper-cased indexes give case-insensitive fallbacks after the exact FindMember lookup,
        // with public members tried before non-public ones.
        var publicMembers = new Dictionary<string, ElrivioMemberInfo>();
        var privateMembers = new Dictionary<string, ElrivioMemberInfo>();
        foreach (var member in TypeInfo.GetMembers())
        {
            if (member.Source.IsPublic)
            {
                publicMembers[member.Name.ToUpperInvariant()] = member;
            }
            else
            {
                privateMembers[member.Name.ToUpperInvariant()] = member;
            }
        }

        foreach (var column in DataTable.Columns.OfType<DataColumn>().Where(x => IsImported(x)))
        {
            var columnName = column.ColumnName.Trim();
            var count = columnName.Count(x => x == '.');

            if (columnName.StartsWith('#'))
            {
                // Keyed by the original column name, which is how the row loop reads cells; the
                // trimmed name, '#' included, goes to ImportColumn.
                Columns[column.ColumnName] = new ImportColumn(columnName, null, null, ColumnType.JsonCustomProperty);
            }
            else if (count == 0)
            {
                ElrivioMemberInfo memberInfo = null;
                // The Documents column is special only for types implementing IDocumentsSupported;
                // for other types it is looked up as an ordinary member.
                if (columnName.Equals("Documents", StringComparison.InvariantCultureIgnoreCase) &&
                    typeof(IDocumentsSupported).IsAssignableFrom(TypeInfo.Type))
                {
                    var documentLinksMI = TypeInfo.FindMember(nameof(IDocumentsSupported.DocumentLinks)) ??
                                          findMember(publicMembers, nameof(IDocumentsSupported.DocumentLinks).ToUpperInvariant()) ??
                                          findMember(privateMembers, nameof(IDocumentsSupported.DocumentLinks).ToUpperInvariant());
                    if (documentLinksMI != null)
                    {
                        memberInfo = documentLinksMI;
                        Columns[column.ColumnName] = ImportColumn.CreateDocumentsColumn(memberInfo);
                    }
                }
                else
                {
                    memberInfo = TypeInfo.FindMember(columnName) ?? findMember(publicMembers, columnName.ToUpperInvariant()) ??
                                  findMember(privateMembers, columnName.ToUpperInvariant());
                    if (memberInfo != null)
                    {
                        Columns[column.ColumnName] = new ImportColumn(columnName, memberInfo);
                    }
                }

                // Unknown members are collected as errors for a real import and logged in analysis
                // mode; the column is left out of the map either way.
                if (memberInfo == null)
                {
                    var customErrorMessage = $"Member '{columnName}' was not found in the type {TypeInfo.Type}";
                    if (!OnlyAnalysis)
                    {
                        context.AddError(customErrorMessage);
                    }
                    else
                    {
                        ImportLogger.LogError(customErrorMessage, KeyImportBath,
                            TypesError.NotFoundXPClassInfo);
                    }

                    continue;
                }

                // A member referencing the imported type itself marks a tree table, and the side
                // table for deferred rows is created from DataTable's schema if none was given.
                if (memberInfo.MemberTypeInfo == TypeInfo)
                {
                    IsTreeTable = true;
                    RowErrorImportTreeTable ??= DataTable.Clone();
                    {
                        foreach (DataColumn col in RowErrorImportTreeTable.Columns)
                        {
                            col.AllowDBNull = true;
                        }
                    }
                }
            }
            else if (count == 1)
            {
                // Splits e.g. "Owner.Name" into the reference member "Owner" and the member "Name"
                // of the referenced type.
                int dotIndex = columnName.IndexOf('.');
                string memberNameType = columnName.Substring(0, dotIndex);
                string memberName = columnName.Substring(dotIndex + 1);

                ElrivioMemberInfo referenceMemberInfo = TypeInfo.FindMember(memberNameType) ??
                                                    findMember(publicMembers, memberNameType.ToUpperInvariant()) ??
                                                    findMember(privateMembers, memberNameType.ToUpperInvariant());
                ElrivioMemberInfo memberInfo = null;
                if (referenceMemberInfo != null)
                {
                    // Same lookup order as for plain columns: exact match first, then public and
                    // non-public members compared without case.
                    memberInfo = referenceMemberInfo.MemberTypeInfo.FindMember(memberName) ??
                                 referenceMemberInfo.MemberTypeInfo.GetMembers().Where(x => x.Source.IsPublic)
                                     .FirstOrDefault(x => x.Name.Equals(memberName, StringComparison.InvariantCultureIgnoreCase)) ??
                                 referenceMemberInfo.MemberTypeInfo.GetMembers().Where(x => !x.Source.IsPublic)
                                     .FirstOrDefault(x => x.Name.Equals(memberName, StringComparison.InvariantCultureIgnoreCase));
                }

                if (referenceMemberInfo == null || memberInfo == null)
                {
                    var customErrorMessage = $"Member '{columnName}' was not found in the type {TypeInfo.Type}";
                    if (!OnlyAnalysis)
                    {
                        context.AddError(customErrorMessage);
                    }
                    else
                    {
                        ImportLogger.LogError(customErrorMessage, KeyImportBath,
                            TypesError.NotFoundXPClassInfo);
                    }

                    continue;
                }

                Columns[column.ColumnName] = new ImportColumn(columnName, memberInfo)
                { DirectAssociationInfo = referenceMemberInfo };
            }
            else
            {
                var customErrorMessage =
                    "Maximum number of '.' in column name is 1. Current column name: " + column.ColumnName;
                if (!OnlyAnalysis)
                {
                    context.AddError(customErrorMessage);
                }
                else
                {
                    ImportLogger.LogError(customErrorMessage, KeyImportBath,
                        TypesError.Unknown);
                }
            }
        }
    }

    /// <summary>
    /// Resolves a key to a cached object of context.CurrentColumnType, which must be set
    /// beforehand. References to the imported type (or a base of it) are looked up in MainCache and
    /// then in RelationsCache; other types only in RelationsCache. No database query is made here.
    /// </summary>
    private ElrivioBaseObject GetObject(DataRow row, string importMemberValue, ImportInfoContext currentContext,
        bool throwException = true)
    {
        ElrivioArgumentException.ThrowIfNull(currentContext, nameof(currentContext));
        ElrivioArgumentException.ThrowIfNull(currentContext.CurrentColumnType, nameof(currentContext.CurrentColumnType));
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(importMemberValue, nameof(importMemberValue));

        // The key is trimmed but not lower-cased; callers pass lower-cased values to match the
        // cache keys.
        importMemberValue = importMemberValue.Trim();

        ElrivioBaseObject obj = null;
        if (currentContext.CurrentColumnType.IsAssignableFrom(TypeInfo.Type))
        {
            if (!MainCache.Objects.TryGetValue(importMemberValue, out obj))
            {
                if (RelationsCache.TryGetValue(currentContext.CurrentColumnType,
                        out ImportObjectCacheMap cachedTypeMap))
                {
                    cachedTypeMap.Objects.TryGetValue(importMemberValue, out obj);
                }
                // In the first pass of a tree table, a missing parent is usually a row further
                // down. The whole row is copied for PostImportTreeTable and only a warning is
                // logged; outside analysis it is also added to the context with the extra flag set
                // to true.
                if (obj == null && IsTreeTable && !IsPostImportTreeTable)
                {
                    // If its self referencing row - store row for post processing in RowErrorImportTreeTable
                    DataRow newRow = RowErrorImportTreeTable.NewRow();
                    newRow.ItemArray = (row.ItemArray.Clone() as object[]);
                    RowErrorImportTreeTable.Rows.Add(newRow);
                    if (throwException)
                    {
                        var customErrorMessage =
                            $"Object was not found ({ImportPropertyName}='{importMemberValue}'), Parent object";

                        customErrorMessage =
                            ComposeCurrentContextExceptionMessage(currentContext, customErrorMessage);
                        ImportLogger.LogWarning(customErrorMessage, KeyImportBath,
                            TypesError.NotFoundParentObject);
                        if (!OnlyAnalysis)
                        {
                            currentContext.AddError(customErrorMessage, true);                            
                        }
                    }
                }
            }
        }
        else
        {
            // References to other types must have been prefetched; a miss is reported unless the
            // main type is SystemSetup or the caller suppressed errors.
            if (RelationsCache.TryGetValue(currentContext.CurrentColumnType, out var cache) &&
                cache.Objects.TryGetValue(importMemberValue, out var fetchedObj))
            {
                obj = fetchedObj;
            }
            else
            {
                if (!typeof(SystemSetup).IsAssignableFrom(currentContext.MainTypeInfo.Type) &&
                    throwException)
                {
                    var memberName = cache?.ImportMember.Name ?? ImportPropertyName;
                    var customErrorMessage = $"Object was not found! ({memberName}='{importMemberValue}')";
                    customErrorMessage = ComposeCurrentContextExceptionMessage(currentContext, customErrorMessage);
                    ImportLogger.LogError(customErrorMessage, KeyImportBath,
                        TypesError.NotFoundObject, MainCache.Type);

                    if (!OnlyAnalysis)
                    {
                        currentContext.AddError(customErrorMessage, true);
                    }
                }
            }
        }

        return obj;
    }

    /// <summary>
    /// Splits a ';'-separated cell into distinct trimmed non-empty values. For example " A; b;;a "
    /// gives {"a","b"} with toLower and {"A","b","a"} without it.
    /// </summary>
    private static HashSet<string> GetCollectionValues(string collectionValues, bool toLower)
    {
        var idOriginalValues = new HashSet<string>();
        if (!string.IsNullOrWhiteSpace(collectionValues))
        {
            var items = collectionValues.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in items)
            {
                var str = item.TrimToNull();
                if (str != null)
                {
                    if (toLower == true)
                    {
                        str = str.ToLowerInvariant();
                    }

                    idOriginalValues.Add(str);
                }
            }
        }

        return idOriginalValues;
    }

    /// <summary>
    /// Idempotent cleanup: the DataTable is disposed unless DisableDataTableDispose is set, and it
    /// is always detached from the importer.
    /// </summary>
    protected virtual void DisposeInternal()
    {
        if (IsDisposed)
        {
            return;
        }

        if (!DisableDataTableDispose)
        {
            DataTable?.Dispose();
        }
        DataTable = null;

        IsDisposed = true;
    }

    /// <summary>
    /// Finalisation is suppressed after cleanup.
    /// </summary>
    public void Dispose()
    {
        DisposeInternal();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Set when the DataTable is owned elsewhere, so that disposing the importer leaves it usable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal bool DisableDataTableDispose { get; set; }
}
