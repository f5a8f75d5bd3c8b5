using VELTETOR.Data;
using VELTETOR.Utils.IO;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;

/// <summary>
/// Called only after every script's Execute has finished. Re-running after a failure can hit tables
/// that a failed DDL step never created, so later statements must not assume them.
/// </summary>
public interface IUpdateScriptAfterSchemaUpdate : IUpdateScript
{
    /// <summary>
    /// V dané metodě lze spustit update sql skripty (delete, update, insert). Aktualizace schématu proběhla dříve, než se byla tato metoda volána. Když provádí jen
    /// DDL, ale dojde k chybě ve schématu, tak pak program skončí s chybou a může se volat program znovu, ale když se byli i DDL skripty ve skriptu (ty havarované) a
    /// třeba to je delete na tabulce kterou chybný DDL smazal (když byl name case sensitive, a spadnul na tom), pak když může dojít k chybě
    /// (v tabulce delete byl DDL skript napsaný case sensitive a nebyl spuštěn, kvuli tomu to spadlo, ale ted ta tabulka neexistuje, a nebude existovat)
    /// </summary>
    void AfterUpdateSchema(IAdoWrapper adoWrapper, IStandardOutput output);
}
