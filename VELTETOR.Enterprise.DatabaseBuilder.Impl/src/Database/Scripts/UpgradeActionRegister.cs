/*
 * Collects what update scripts request beyond their own SQL: property recalculations per
 * persistent type, data import callbacks, actions to run after the schema update, and final
 * actions. The registration methods append in call order. Getters return the underlying lists
 * themselves; only the recalculation requests come back as a new array. UpgradeManager passes one
 * instance to each script's RegisterUpgradeActions in version order and returns it to its caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.IO;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;

public class UpgradeActionRegister
{
    /// <summary>
    /// Keyed by the resolved type info's Type, so requests for the same persistent type merge into
    /// one entry.
    /// </summary>
    private Dictionary<Type, PersistentTypeRecalculationRequest> PropertiesToRecalculate { get; }
    private List<Action<UpdateAction>> ImportUpdateActions { get; } = new();
    private List<Action<IUnitOfWorkFactory, IStandardOutput>> AfterSchemaUpdateActions { get; } = new List<Action<IUnitOfWorkFactory, IStandardOutput>>();
    /// <summary>
    /// Actions performed after processing of all scripts
    /// </summary>
    private List<Action<IUnitOfWorkFactory, IStandardOutput>> FinalActions { get; } = new List<Action<IUnitOfWorkFactory, IStandardOutput>>();

    public UpgradeActionRegister()
    {
        this.PropertiesToRecalculate = new Dictionary<Type, PersistentTypeRecalculationRequest>();
    }

    /// <summary>
    /// Informoval systém, že pro daný typ je potřeba provést přepočet property
    /// </summary>
    public void RegisterPropertyToRecalculate(Type type, string propertyName, int? batchSize = null)
    {
        var info = XpoCache.FindTypeInfo(type);
        var property = info.FindMember(propertyName, true);
        // Only members with CalculatedPropertyInfo are accepted; any other member throws and
        // nothing is recorded.
        if (property.CalculatedPropertyInfo == null)
        {
            throw new InvalidOperationException("Member '" + propertyName + "' is not calculated persistent property! Type: " + type.FullName);
        }
        if (PropertiesToRecalculate.TryGetValue(info.Type, out var r) == false)
        {
            r = new PersistentTypeRecalculationRequest(info.Type);
            PropertiesToRecalculate.Add(info.Type, r);
        }
        // The last non-null batch size wins for the type: calling with 500 and then with null
        // keeps 500.
        if (batchSize.HasValue)
        {
            r.BatchSize = batchSize.Value;
        }
        r.Properties.Add(property.Name);
    }

    public void RegisterAllPropertiesToRecalculate(Type type, int? batchSize = null)
    {
        var info = XpoCache.FindTypeInfo(type);

        if (PropertiesToRecalculate.TryGetValue(info.Type, out var r) == false)
        {
            r = new PersistentTypeRecalculationRequest(info.Type);
            PropertiesToRecalculate.Add(info.Type, r);
        }
        if (batchSize.HasValue)
        {
            r.BatchSize = batchSize.Value;
        }
        // Names registered earlier for the type stay in Properties alongside the flag.
        r.AllProperties = true;
    }

    /// <summary>
    /// Register Excel file for data importing <paramref name="updateAction"/>.
    /// </summary>
    public void RegisterImportDataFromEmbeddedResource(Action<UpdateAction> updateAction)
    {
        // Null is rejected here, so code that invokes the callbacks later needs no null checks.
        ElrivioArgumentException.ThrowIfNull(updateAction, nameof(updateAction));
        this.ImportUpdateActions.Add(updateAction);
    }
    public IReadOnlyCollection<Action<UpdateAction>> GetRegisteredDataImportActions()
    {
        return this.ImportUpdateActions;
    }

    public PersistentTypeRecalculationRequest[] GetPropertiesToRecalculate()
    {
        return this.PropertiesToRecalculate.Values.ToArray();
    }

    public void RegisterAfterSchemaUpdateAction(Action<IUnitOfWorkFactory, IStandardOutput> action)
    {
        ElrivioArgumentException.ThrowIfNull(action, nameof(action));
        AfterSchemaUpdateActions.Add(action);
    }

    public void RegisterFinalAction(Action<IUnitOfWorkFactory, IStandardOutput> action)
    {
        ElrivioArgumentException.ThrowIfNull(action, nameof(action));
        this.FinalActions.Add(action);
    }

    /// <summary>
    /// Methos returns actions which should be performed after schema update
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IEnumerable<Action<IUnitOfWorkFactory, IStandardOutput>> GetAfterSchemaUpdateActions()
    {
        return this.AfterSchemaUpdateActions;
    }

    /// <summary>
    /// Methos returns actions which should be performed after processing of all scripts
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IEnumerable<Action<IUnitOfWorkFactory, IStandardOutput>> GetFinalActions()
    {
        return this.FinalActions;
    }
}
