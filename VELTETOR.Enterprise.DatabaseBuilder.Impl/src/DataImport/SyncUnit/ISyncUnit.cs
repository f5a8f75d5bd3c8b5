using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.SyncUnit;

/// <summary>
/// Declares the imported type and the types it depends on.
/// </summary>
public interface ISyncUnit
{
    /// <summary>
    /// Zjišťuje zdali je <seealso cref="ISyncUnit"/> pro daný import aktivní <br></br>
    /// </summary>
    bool IsActive { get; }
    Type TargetType { get; }
    /// <summary>
    /// Types taken into account as dependencies.
    /// </summary>
    IEnumerable<Type> Dependencies { get; }
}
