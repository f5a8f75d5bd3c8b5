/*
 * Source of data import that also exposes the assembly it comes from.
 */
using System.Reflection;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;

public interface IDataImportAssemblySource : IDataImportSource
{
    public Assembly Assembly { get; }
}
