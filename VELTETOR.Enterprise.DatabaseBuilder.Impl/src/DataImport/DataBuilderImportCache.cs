/*
 * Holds in-memory import sources keyed by string; the dictionary reference is fixed, but its
 * entries can change.
 */
using System.Collections.Generic;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport
{
    public class DataBuilderImportCache
    {
        public Dictionary<string, InMemoryImportSource> Resources { get; } = new();
    }
}
