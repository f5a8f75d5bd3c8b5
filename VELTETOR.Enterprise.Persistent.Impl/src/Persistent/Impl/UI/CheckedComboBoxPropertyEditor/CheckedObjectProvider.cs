/*
 * Loads checkable items for one property of an owner object and keeps a semicolon-joined string of
 * the checked item ids in PropertyFromStorage in step with their check states. Items come from the
 * owner's GetItemsInComboBox. Each loaded item's PropertyChanged is hooked, so an item change
 * rewrites the stored string and raises OnChanged. ReloadCheckedItems restores check states from
 * the stored string, or from the member's CheckedProviderOptionsAttribute when the owner is new or
 * not persistent. ForceSavePropertyFromStorageToDb, fixed at construction, suppresses Reset, that
 * restoring step and non-forced rewrites of the stored string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor;

[TypeId("0fe6f7af-c284-40e3-9257-108f94bd0fa9")]
public class CheckedObjectProvider : BaseNonPersistentClass
{
	/// <summary>
	/// Filled lazily by the MemberInfo getter and replaceable through its setter.
	/// </summary>
	private IMemberInfo memberInfo;
	private List<CheckedListEditorObject> items;
	public IMemberInfo MemberInfo
	{
		get
		{
			// Resolves the member named PropertyName on the owner's runtime type, so Owner and
			// PropertyName must be set first. A null result is not cached and is looked up again
			// on the next read.
			if (memberInfo == null)
			{
				var ti = DevExpress.ExpressApp.XafTypesInfo.Instance.FindTypeInfo(Owner.GetType());
				if (ti != null)
					memberInfo = ti.FindMember(PropertyName);
			}
			return memberInfo;
		}
		set => memberInfo = value;
	}
	public IPersistentCheckedListEditorSupported Owner { get; set; }

	public bool ForceSavePropertyFromStorageToDb { get; private set; }

	public IReadOnlyCollection<CheckedListEditorObject> Items => items;

	public string PropertyFromStorage { get; set; }

	/// <summary>
	/// While false, item changes do not rewrite PropertyFromStorage unless the write is forced.
	/// </summary>
	public bool IsInitialized { get; set; }

	public string PropertyName { get; set; }

	protected override bool IsSessionRequiredInConstructor => false;

	#region Ctor
	public CheckedObjectProvider()
		: base((IElrivioSession)null)
	{
		items = new List<CheckedListEditorObject>();
		IsInitialized = false;
	}

	public CheckedObjectProvider(Session session, bool forceSavePropertyFromStorageToDb = false)
		: base(session)
	{
		items = new List<CheckedListEditorObject>();
		IsInitialized = false;
		ForceSavePropertyFromStorageToDb = forceSavePropertyFromStorageToDb;
	}
	#endregion Ctor


	public void Reset()
	{
		if (!ForceSavePropertyFromStorageToDb)
		{
			ReloadCheckedItems();
			ResetRequested?.Invoke(this, new EventArgs());
		}
	}
	private void LoadCheckedListEditorObjects()
	{
		List<CheckedListEditorObject> newItems = Owner.GetItemsInComboBox(PropertyName);

		if (items != null)
		{
			// Old items are unhooked before the list is replaced, so discarded items can no longer
			// rewrite the stored string.
			foreach (CheckedListEditorObject obj in items)
			{
				obj.PropertyChanged -= obj_PropertyChanged;
			}
		}

		if (newItems != null)
		{
			items = newItems;
			foreach (CheckedListEditorObject obj in items)
			{
				obj.PropertyChanged += obj_PropertyChanged;
			}
		}
		else
		{
			// A null list from the owner becomes an empty list, so Items is never null after
			// loading.
			items = new List<CheckedListEditorObject>();
		}
	}
	public void ReloadCheckedItems()
	{
		LoadCheckedListEditorObjects();

		if (!ForceSavePropertyFromStorageToDb)
		{
			var attr = MemberInfo.FindAttribute<CheckedProviderOptionsAttribute>();

			// A new persistent owner takes the attribute defaults. An existing one with a
			// non-blank stored string restores states from it, and one with a blank string keeps
			// the states the owner supplied. A non-persistent owner always takes the attribute
			// defaults.
			if (Owner is IPersistentObjectBase)
			{
				if (((IPersistentObjectBase)Owner).IsNewObject)
				{
					CheckAllItemsByAttribute();
				}
				else if (!string.IsNullOrWhiteSpace(PropertyFromStorage))
				{
					// Example: stored "A;B" checks items with Id "A" or "B" and unchecks "C".
					// Matching is exact, so "A; B" gives " B" and does not match "B".
					List<string> checkedCodes = PropertyFromStorage.Split(';').ToList();
					foreach (CheckedListEditorObject obj in Items.ToArray())
					{
						obj.IsChecked = checkedCodes.Contains(obj.Id);
					}
				}
			}
			else
			{
				CheckAllItemsByAttribute();
			}

		}
	}

	/// <summary>
	/// Without the attribute every item is unchecked. The storage write is forced, so it happens
	/// even before IsInitialized is set.
	/// </summary>
	private void CheckAllItemsByAttribute()
	{
		var options = MemberInfo.FindAttribute<CheckedProviderOptionsAttribute>();
		bool checkAllOnLoad = options != null && options.CheckAllItemsOnLoad;
		foreach (CheckedListEditorObject obj in Items.ToArray())
		{
			obj.IsChecked = checkAllOnLoad;
		}
		SetStoragePropertyValue(true);
	}



	public override string ToString()
	{
		return string.Join(", ", Items.Where(x => x.IsChecked).Select(x => x.Id)).TrimToNull();
	}
	public string ToStringWithNames()
	{
		return string.Join(", ", Items.Where(x => x.IsChecked).Select(x => x.DisplayName)).TrimToNull();
	}
	/// <summary>
	/// Providers are equal when their checked-id text matches. The ids keep item order, so ids A
	/// and B checked gives "A, B".
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj is CheckedObjectProvider)
		{
			return this.ToString() == ((CheckedObjectProvider)obj).ToString();
		}
		else
		{
			return base.Equals(obj);
		}
	}
	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
	/// <summary>
	/// Example: A checked, B unchecked, C checked gives "A;C". With nothing checked the result is
	/// an empty string, not null.
	/// </summary>
	private void SetStoragePropertyValue(bool force = false)
	{
		if (force || IsInitialized && !ForceSavePropertyFromStorageToDb)
		{
			string newStoredValue = null;
			if (Items != null)
			{
				newStoredValue = String.Join(";", Items.Where(x => x.IsChecked).Select(x => x.Id));
			}
			if (PropertyFromStorage != newStoredValue)
			{
				PropertyFromStorage = newStoredValue;
			}
		}
	}
	/// <summary>
	/// Any item property change, not only IsChecked, rewrites storage and is reported under the
	/// item's property name.
	/// </summary>
	private void obj_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		SetStoragePropertyValue();
		OnChanged(e.PropertyName);
	}

	/// <summary>
	/// Throws ArgumentException for an unknown id. The notifying setter makes the change reach
	/// obj_PropertyChanged.
	/// </summary>
	public void CheckItem(string id, bool isChecked)
	{
		CheckedListEditorObject itemToCheck = Items.FirstOrDefault(x => x.Id == id);
		if (itemToCheck != null)
		{
			itemToCheck.SetCheckedWithNotifyPropertyChanged(isChecked);
		}
		else
		{
			throw new ArgumentException(string.Format("Item with Id='{0}' does not exists in collection 'CheckedListEditorObjects'", id));
		}
	}


	public void UpdateOwner()
	{
		if (Owner != null && MemberInfo != null)
		{
			// Re-fetches the owner into this provider's session. Assigning null before this makes
			// the final assignment a real change even if the member already held this provider.
			Owner = Session.GetObjectFromUnknownType<IPersistentCheckedListEditorSupported>(Owner);
			MemberInfo.SetValue(Owner, null);
			MemberInfo.SetValue(Owner, this);
		}
	}

	public CheckedObjectProvider Clone(Session session)
	{
		// The copy is built with ForceSavePropertyFromStorageToDb false, whatever this instance
		// holds.
		CheckedObjectProvider newOne = new CheckedObjectProvider(session);

		newOne.PropertyName = PropertyName;
		newOne.Owner = session.GetObjectFromUnknownType<IPersistentCheckedListEditorSupported>(Owner);
		newOne.LoadCheckedListEditorObjects();
		if (!string.IsNullOrWhiteSpace(PropertyFromStorage))
		{
			var checkedCodes = PropertyFromStorage.Split(';').ToList();
			// IsInitialized is still false on the copy here, so setting states does not rewrite
			// its stored string before that string is copied below.
			foreach (CheckedListEditorObject obj in newOne.Items.ToArray())
			{
				obj.IsChecked = checkedCodes.Contains(obj.Id);
			}
		}
		newOne.PropertyFromStorage = PropertyFromStorage;
		newOne.IsInitialized = true;
		return newOne;
	}

	public bool IsChecked(string code)
	{
		var isChecked = Items.Any(x => x.Id == code && x.IsChecked);
		// Falls back to the stored string when no loaded item with that id is checked. Example: no
		// item "X" but stored "X;Y" gives true.
		if (!isChecked && !string.IsNullOrWhiteSpace(code) && !string.IsNullOrWhiteSpace(PropertyFromStorage))
			isChecked = PropertyFromStorage.Split(';').Contains(code);
		return isChecked;
	}

	public List<string> GetCheckedIds()
	{
		var checkedCodes = new List<string>();
		// Reads the stored string, not the items. A blank string gives an empty list.
		if (!string.IsNullOrWhiteSpace(PropertyFromStorage))
			checkedCodes = PropertyFromStorage.Split(';').ToList()
				;
		return checkedCodes;
	}

	public CheckedListEditorObject[] GetCheckedItems()
	{
		return Items.Where(x => x.IsChecked).ToArray();
	}
	public T[] GetCheckedItemValues<T>()
	{
		// Cast throws InvalidCastException if a checked item's Object is not a T.
		return Items.Where(x => x.IsChecked).Select(x => x.Object).Cast<T>().ToArray();
	}

	public event EventHandler ResetRequested;
}
