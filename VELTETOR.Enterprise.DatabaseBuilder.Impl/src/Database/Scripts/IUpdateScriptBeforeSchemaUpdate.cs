using VELTETOR.Data;
using VELTETOR.Utils.IO;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;

/// <summary>
/// Called before any script's Execute, so only DDL belongs here; changing data can leave references
/// that prevent later drops.
/// </summary>
public interface IUpdateScriptBeforeSchemaUpdate : IUpdateScript
{
    /// <summary>
    /// V dané metodě lze spustit DDL sql skripty (drop tabulek, reference v tabulkách, atd.) ale bez modifikace dat v tabulkách (v případě že by byly modifikace dat, pak na nich mužou viset reference, kvuli kterým je nemožné je vymazat...)
    /// Protože v UpdateSchema se zjišťuje seznam sloupců od tabulek v DB a pokud je tabulka smazán, sloupec je vymazán, atd... tak na tyto modifikace (UpdateSchema) se nesmí volat PŘED ExecuteScripts
    /// </summary>
    void BeforeUpdateSchema(IAdoWrapper adoWrapper, IStandardOutput output);
}
