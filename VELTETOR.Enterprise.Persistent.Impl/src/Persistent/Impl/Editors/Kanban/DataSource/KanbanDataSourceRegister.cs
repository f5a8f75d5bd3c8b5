/*
 * Maps list view identifiers to Kanban data source types. Each successful lookup builds a new
 * instance through Activator, so callers never share a data source.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.DataSource;

using System;
using System.Collections.Generic;

/// <summary>
/// Registers Kanban data sources.
/// </summary>
public static class KanbanDataSourceRegister
{
    private static Dictionary<string, Type> RegisteredDataSources { get; }

    static KanbanDataSourceRegister()
    {
        RegisteredDataSources = new();
    }

    public static bool TryGetKanbanDataSource(string listViewId, out IKanbanDataSource dataSource)
    {
        if (RegisteredDataSources.TryGetValue(listViewId, out Type type))
        {
            // The type needs a public parameterless constructor. A type that does not implement
            // IKanbanDataSource gives a null dataSource while true is still returned.
            dataSource = Activator.CreateInstance(type) as IKanbanDataSource;
            return true;
        }
        dataSource = null;
        return false;
    }

    public static void Register(string listViewId, Type dataSource)
    {
        // Registering the same id again replaces the earlier type instead of throwing.
        RegisteredDataSources[listViewId] = dataSource;
    }
}
