using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.StoredComponents;

/// <summary>Базовый тип для сервисов импорта компонентов в БД из файлов, входящих в состав сборок.</summary>
public abstract class BaseImporter
{
    /// <summary>Возвращает фабрику РО.</summary>
    protected IUnitOfWorkFactory UnitOfWorkFactory { get; }

    /// <summary>Инициализирует новый экземпляр типа.</summary>
    /// <param name="uowFactory">Фабрика РО.</param>
    protected BaseImporter(IUnitOfWorkFactory uowFactory)
    {
        UnitOfWorkFactory = uowFactory;
    }

    /// <summary>Загружает определения объектов бизнес-модели из файлов внутренних ресурсов сборок,
    /// перечисленных в параметре, или из файлов в каталогах, указанных в параметре.</summary>
    /// <param name="source">Определение источника.</param>
    /// <returns>Определения объектов.</returns>
    protected IEnumerable<ImportDocument> LoadDocuments(IDataImportSource source)
    {
        // Iterator method: no source is read and an unsupported source throws only when the result
        // is first enumerated, not when this method is called.
        switch (source)
        {
            // For each source kind, all XML documents are yielded before any JSON objects, so
            // callers see that order.
            case IDataImportAssemblySource s:
                foreach (var document in s.LoadXmlDocuments(true)) yield return new ImportDocument(document);
                foreach (var document in s.LoadJsonObjects(true)) yield return new ImportDocument(document);

                break;
            case IDataImportFileSource s:
                foreach (var document in s.LoadXmlDocumentsFromDirectory(true)) yield return new ImportDocument(document);
                foreach (var document in s.LoadJsonObjectsFromDirectory(true)) yield return new ImportDocument(document);

                break;
            // Any source that is neither an assembly source nor a file source ends here, including
            // a source type added later without a case above.
            default:
                throw source.CreateNotSupportedException();
        }
    }
}
