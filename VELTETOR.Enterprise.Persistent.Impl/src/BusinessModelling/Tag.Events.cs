/*
 * Hooks Tag into the object lifecycle. Construction stamps Guid, and a change to Name swaps spaces
 * for hyphens. Each save stamps DateUpdate, and the first save also stamps DateInsert. The other
 * overrides only defer to the base class.
 */
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.BusinessModelling;

public sealed partial class Tag
{
    #region Overrides

    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        // Set after the base setup, so the value goes through the Guid setter and its change
        // tracking on the fresh object.
        Guid = ElrivioObjectMetadata.SessionIdentificator;
    }

    #endregion Overrides

    #region Events

    #region OnLoading

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    #endregion OnLoading

    #region OnLoaded

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    #endregion OnLoaded

    #region OnChanged

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue)
    {
        // The Name setter has already lowercased the text, so "Dark Red" arrives as "dark red" and
        // becomes "dark-red". The reassignment runs the setter again, and a repeat pass through
        // this check finds no space and stops.
        if (propertyName == NamePropertyName && !string.IsNullOrWhiteSpace(Name) && Name.Contains(' '))
        {
            Name = Name.Replace(' ', '-');
        }
    }

    #endregion OnChanged

    #region OnSaving

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        // One timestamp serves both fields, so DateInsert and DateUpdate are equal after the first
        // save, and later saves move only DateUpdate.
        DateTime currentDateAndTime = DateTimeProvider.Now;
        if (IsNewObject)
        {
            SetPropertyValue(DateInsertPropertyName, ref dateInsert, currentDateAndTime);
        }
        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, currentDateAndTime);
    }

    #endregion OnSaving

    #region OnSaved

    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
    }

    #endregion OnSaved

    #region OnDeleting

    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
    }

    #endregion OnDeleting

    #region OnDeleted

    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }

    #endregion OnDeleted

    #endregion Events

    #region Persistent Calculations

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    #endregion Persistent Calculations

    #region Check Model

    protected override void CheckModel()
    {
        base.CheckModel();
    }

    #endregion
}
