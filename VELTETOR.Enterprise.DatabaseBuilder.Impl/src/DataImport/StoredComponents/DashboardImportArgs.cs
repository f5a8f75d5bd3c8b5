using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.StoredComponents;

/// <summary>Аргументы события, вызываемого для возможности внесения замены в импортируемые
/// определения дашбордов.</summary>
public class DashboardImportArgs : EventArgs
{
    /// <summary>Возвращает имя дашборда.</summary>
    public string Name { get; }

    /// <summary>Возвращает или задает определение дашборда.</summary>
    public DashboardData? DashboardData { get; internal set; }

    /// <summary>Возвращает или задает определения дашбордов, которые следует найти в хранилище и удалить.</summary>
    public ICollection<DashboardData>? ObjectsToDelete { get; internal set; }

    /// <summary>Инициализирует новый экземпляр типа.</summary>
    /// <param name="name">Имя дашборда импортированного представления.</param>
    public DashboardImportArgs(string name)
    {
        // Both DashboardData and ObjectsToDelete start as null and can be assigned only within
        // this assembly. Handlers outside it can change the contents of the collection but cannot
        // replace it.
        Name = name;
    }
}
