/*
 * Versioned, disposable update script: it runs against an ADO wrapper and then registers upgrade
 * actions for later processing.
 */
using System;
using VELTETOR.Data;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;
using VELTETOR.Utils.IO;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;

public interface IUpdateScript : IDisposable
{
    Version Version { get; }

    void Execute(IAdoWrapper adoWrapper, IStandardOutput output);

    void RegisterUpgradeActions(UpgradeActionRegister data);
}
