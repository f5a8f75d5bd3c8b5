/*
 * Exposes read-only computed members of Tag: the insert and update timestamps, read straight from
 * the persisted fields that the save hook fills, and IdOriginal, a key text built from Group and
 * Name.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling;

public sealed partial class Tag
{
    #region Computed Fields

    #region DateInsert

    /// <summary>Gets the DateInsert value.</summary>
    [NonCloneable]
    [PersistentAlias("dateInsert")]
    [ReadOnlyPersistentProperty]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(visible: false)]
    [ElrivioVisibleInListView(visible: false)]
    [ElrivioVisibleInLookupListView(visible: false)]
    public DateTime DateInsert => dateInsert;

    #endregion

    #region DateUpdate

    /// <summary>Gets the DateUpdate value.</summary>
    [NonCloneable]
    [PersistentAlias("dateUpdate")]
    [ReadOnlyPersistentProperty]
    [IgnoreSystemObjectValidation]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(visible: false)]
    [ElrivioVisibleInListView(visible: false)]
    [ElrivioVisibleInLookupListView(visible: false)]
    [LockingDisabled]
    public DateTime DateUpdate => dateUpdate;

    #endregion

    #region IdOriginal

    /// <summary>
    /// The alias lets XPO criteria and sorting evaluate the same concatenation in the database,
    /// matching the getter below.
    /// </summary>
    [PersistentAlias("CONCAT([Group], '_', [Name])")]
    [Browsable(false)]
    public string IdOriginal
    {
        get => Group + "_" + Name;
        // Assignments are discarded and the value is always rebuilt from Group and Name, e.g.
        // Group "colors" and Name "dark-red" give "colors_dark-red".
        set { }
    }

    #endregion

    #endregion Computed Fields
}
