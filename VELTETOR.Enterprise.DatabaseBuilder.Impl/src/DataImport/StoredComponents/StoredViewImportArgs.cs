/*
 * Event arguments for the stored-view import. They carry the name being imported and then either
 * the resulting StoredView or, for the clean-up event, the views to delete.
 */
using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.StoredComponents;

public class StoredViewImportArgs : EventArgs
{
    //--------------------
    // Properties
    //--------------------
    public string Name { get; }

    /// <summary>
    /// The setters are internal, so only code in this assembly fills these in.
    /// </summary>
    public VELTETOR.Enterprise.BusinessModelling.StoredView? StoredView { get; internal set; }
    public System.Collections.Generic.ICollection<VELTETOR.Enterprise.BusinessModelling.StoredView>? ObjectsToDelete { get; internal set; }

    public StoredViewImportArgs(string name)
    {
        this.Name = name;
    }
}
