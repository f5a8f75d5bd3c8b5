using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.BusinessModelling;

public sealed partial class Tag
{
    #region Properties

    #region Group

    [Size(GroupPropertySize)]
    public string Group
    {
        get => group;
        // The incoming value is lowercased with ToLowerInvariant before TrimToEmptyString, so a
        // null value throws instead of being stored.
        set => SetPropertyValue(GroupPropertyName, ref group, value.ToLowerInvariant().TrimToEmptyString());
    }

    #endregion

    #region Guid

    /// <summary>Gets or sets the Guid value.</summary>
    [NonCloneable]
    [ElrivioVisibleInDetailView(visible: false)]
    [ElrivioVisibleInListView(visible: false)]
    [ElrivioVisibleInLookupListView(visible: false)]
    [Indexed(Unique = true)]
    public Guid Guid
    {
        get => guid;
        set => SetPropertyValue(GuidPropertyName, ref guid, value);
    }

    #endregion

    #region Id

    /// <summary>Gets or sets the Id value.</summary>
    [Key(autoGenerate: true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(visible: false)]
    [ElrivioVisibleInListView(visible: false)]
    [ElrivioVisibleInLookupListView(visible: false)]
    public int Id
    {
        get => id;
        // Writes the field directly and bypasses SetPropertyValue, so no change notification is
        // raised, and XPO fills the key on insert.
        set => id = value;
    }

    #endregion

    #region Name

    /// <summary>
    /// Saving fails validation when Name is empty.
    /// </summary>
    [RuleRequiredField("VR_Tag_Name_RequiredField", DefaultContexts.Save, Name = "RequiredField", CustomMessageTemplate = "")]
    [Size(NamePropertySize)]
    public string Name
    {
        get => name;
        set => SetPropertyValue(NamePropertyName, ref name, value.ToLowerInvariant().TrimToEmptyString());
    }

    #endregion

    #endregion Properties
}
