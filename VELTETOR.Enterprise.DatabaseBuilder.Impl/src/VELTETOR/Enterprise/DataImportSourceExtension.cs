/*
 * Extension methods that check data-import sources and turn them into a workbook importer, XML
 * documents or JSON objects. A source is either a file-system path (IDataImportFileSource) or a
 * name matched against an assembly's embedded resources (IDataImportAssemblySource), and any other
 * implementation gets a NotSupportedException. The Guard methods are opt-in: the loaders only
 * check DataSource when guardBefore is true, and GetWorkbookImporter guards only assembly sources.
 * The loaders are lazy iterators, so their guards, file reads and parse errors happen during
 * enumeration, not at the call.
 */
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.Persistent.Impl.UI.Serializers;
using VELTETOR.Utils;
using System.Text.Json.Nodes;
using System.Xml;

namespace VELTETOR.Enterprise;

public static class DataImportSourceExtension
{
    public static Exception CreateNotSupportedException(this IDataImportSource source)
    {
        return new NotSupportedException("Argument 'source' must implement IDataImportFileSource or IDataImportAssemblySource interface. Source: " + source);
    }

    public static void GuardSource(this IDataImportSource source)
    {
        ElrivioArgumentException.ThrowIfNull(source);
        // An empty or whitespace-only DataSource is rejected too, even though the message only
        // says null.
        if (string.IsNullOrWhiteSpace(source.DataSource)) {
            throw new InvalidOperationException("Argument 'source.DataSource' is null!");
        }
    }

    public static void GuardAssemblySource(this IDataImportAssemblySource source)
    {
        source.GuardSource();
        if (source.Assembly == null) {
            throw new InvalidOperationException("Argument 'source.Assembly' is null!");
        }
    }

    public static WorkbookImporter GetWorkbookImporter(this IDataImportSource source, Xpo.IUnitOfWorkFactory unitOfWorkFactory)
    {
        WorkbookImporter importer = null;

        // Assembly sources are tested first, so an object implementing both interfaces is read as
        // an embedded resource here.
        if (source is IDataImportAssemblySource asm) {
            asm.GuardAssemblySource();
            var resourceName = asm.FindResourceNameByEndFromAssembly();

            // The stream is disposed as soon as the constructor returns, so the importer cannot
            // use it after construction.
            using (var stream = asm.GetResourceStream(resourceName)) {
                importer = new WorkbookImporter(unitOfWorkFactory, stream);
            }
        }
        else if (source is IDataImportFileSource fileSource) {
            // In-memory bytes take precedence over the DataSource path, and no file-existence
            // check runs on this branch.
            if (fileSource.Bytes != null) {
                importer = new WorkbookImporter(unitOfWorkFactory, fileSource.Bytes);
            }
            else {
                importer = new WorkbookImporter(unitOfWorkFactory, fileSource.DataSource);
            }
        }
        else {
            throw source.CreateNotSupportedException();
        }

        return importer;
    }

    public static string GetDataSourceFullName(this IDataImportSource importSource)
    {
        // File sources are tested first here, the reverse of GetWorkbookImporter, so an object
        // implementing both interfaces yields its path here but a resource there.
        if (importSource is IDataImportFileSource fileSource) {
            return fileSource.DataSource;
        }

        if (importSource is IDataImportAssemblySource asmSource) {
            return asmSource.FindResourceNameByEndFromAssembly();
        }

        throw importSource.CreateNotSupportedException();
    }

    #region DataImportFileSource

    public static void GuardDirectorySource(this IDataImportFileSource source)
    {
        source.GuardSource();

        if (!Directory.Exists(source.DataSource)) {
            throw new InvalidOperationException("Directory '" + source.DataSource + "' was not found!");
        }
    }

    public static void GuardFileSource(this IDataImportFileSource source)
    {
        source.GuardSource();

        if (!File.Exists(source.DataSource)) {
            throw new InvalidOperationException("File '" + source.DataSource + "' was not found!");
        }
    }

    public static IEnumerable<XmlDocument> LoadXmlDocumentsFromDirectory(this IDataImportFileSource source, bool guardBefore = false)
    {
        // Only the null or blank check runs, not the Directory.Exists check of
        // GuardDirectorySource, so a missing directory makes Directory.GetFiles throw on first
        // enumeration.
        if (guardBefore) {
            source.GuardSource();
        }

        // The search is recursive, so files in subdirectories are yielded as well, in whatever
        // order GetFiles returns them.
        var files = Directory.GetFiles(source.DataSource, "*.xml", SearchOption.AllDirectories);
        foreach (var file in files) {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            yield return doc;
        }
    }

    public static IEnumerable<JsonObject> LoadJsonObjectsFromDirectory(this IDataImportFileSource source, bool guardBefore = false)
    {
        if (guardBefore) {
            source.GuardSource();
        }

        var files = Directory.GetFiles(source.DataSource, "*.json", SearchOption.AllDirectories);
        foreach (var file in files) {
            var json = File.ReadAllText(file);
            json = StoredObjectSerializer.NormalizeJsonString(json);

            // AsObject throws when the JSON root is not an object, for example when it is an
            // array.
            yield return JsonNode.Parse(json).AsObject();
        }
    }

    #endregion

    #region DataImportAssemblySource

    public static string FindResourceNameByEndFromAssembly(this IDataImportAssemblySource source, bool throwExceptionIfNotFound = true)
    {
        // The first suffix match wins: DataSource "Data.xlsx" matches both "App.Data.xlsx" and
        // "App.OldData.xlsx", and whichever the assembly lists first is used.
        var resourceName = source.Assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(source.DataSource));

        // When throwExceptionIfNotFound is false, a missing resource is returned as null.
        if (resourceName == null && throwExceptionIfNotFound) {
            throw new InvalidOperationException("Embedded resource that ends with '" + source.DataSource + "' was not found!");
        }

        return resourceName;
    }

    public static IEnumerable<string> GetResourceNamesFromAssemblyDirectory(this IDataImportAssemblySource source, string extension)
    {
        var directoryName = source.DataSource;
        // Resource names use dots as folder separators, and the appended dot keeps "Seed" from
        // matching other folders: "Seed." matches "App.Seed.a.json" but not "App.SeedOld.a.json".
        // Because Contains is used, the folder can appear anywhere in the name.
        if (!directoryName.EndsWith('.')) {
            directoryName += '.';
        }

        return source.Assembly.GetManifestResourceNames().Where(x => x.Contains(directoryName) && x.EndsWith(extension));
    }

    public static Stream GetResourceStream(this IDataImportAssemblySource source, string resourceName)
    {
        // GetManifestResourceStream returns null when no resource has that exact name; the loaders
        // below turn that into an exception.
        return source.Assembly.GetManifestResourceStream(resourceName);
    }

    public static IEnumerable<XmlDocument> LoadXmlDocuments(this IDataImportAssemblySource source, bool guardBefore = false)
    {
        if (guardBefore) {
            source.GuardSource();
        }

        var resourceNames = source.GetResourceNamesFromAssemblyDirectory(".xml");
        foreach (var resourceName in resourceNames) {
            // Each stream stays open while its document is being consumed and is disposed when
            // enumeration moves on or the enumerator is disposed.
            using (var stream = source.GetResourceStream(resourceName)) {
                if (stream == null) {
                    throw new InvalidOperationException("stream is null for resourceName '" + resourceName + "'");
                }

                var doc = new XmlDocument();
                doc.Load(stream);
                yield return doc;
            }
        }
    }

    public static IEnumerable<JsonObject> LoadJsonObjects(this IDataImportAssemblySource source, bool guardBefore = false)
    {
        if (guardBefore) {
            source.GuardSource();
        }

        var resourceNames = source.GetResourceNamesFromAssemblyDirectory(".json");
        foreach (var resourceName in resourceNames) {
            using (var stream = source.GetResourceStream(resourceName)) {
                if (stream == null) {
                    throw new InvalidOperationException("stream is null for resourceName '" + resourceName + "'");
                }

                using (var reader = new StreamReader(stream)) {
                    var json = reader.ReadToEnd();
                    // The text is normalized the same way as in the directory loader before
                    // parsing, so file and embedded JSON are handled alike.
                    json = StoredObjectSerializer.NormalizeJsonString(json);

                    yield return JsonNode.Parse(json).AsObject();
                }
            }
        }
    }

    #endregion
}
