/*
 * Holds a list of items with unique Ids and one selected item, and raises property-change
 * notifications for both. The SelectedItem setter maps an incoming item to the instance in the
 * list with the same Id and throws when there is none; null clears the selection. Every property
 * change that passes through OnChanged also invokes the callback given to the constructor. List
 * edits raise an "Items" notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling.NonPersistent
{
    public class ElrivioComboBoxObject<T> : ElrivioNotifyPropertyChangedObject, IElrivioComboBoxObject
    {
        private ElrivioComboBoxItemObject<T> selectedItem;
        public ElrivioComboBoxItemObject<T> SelectedItem 
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // The stored selection is always the list's own instance, not the object passed
                // in, so a look-alike item with the same Id selects the listed one.
                ElrivioComboBoxItemObject<T> item = null;
                if (value != null)
                {
                    var selected = Items.Find(x => x.Id == value.Id);
                    if (selected == null)
                    {
                        throw new InvalidOperationException("ComboBoxItem with Id '" + value.Id + "' is not in the Items collection!");
                    }

                    item = selected;
                }

                SetPropertyValue("SelectedItem", ref selectedItem, item);
            }        
        }


        private System.Action TriggerOnChangedAction { get; }
        /// <summary>
        /// Starts with capacity 10. Membership and uniqueness rest only on Id.
        /// </summary>
        private List<ElrivioComboBoxItemObject<T>> Items { get; } = new List<ElrivioComboBoxItemObject<T>>(10);


        public ElrivioComboBoxObject(System.Action triggerOnChangedAction)
        {
            this.TriggerOnChangedAction = triggerOnChangedAction;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            TriggerOnChangedAction?.Invoke();
        }

        public IReadOnlyList<ElrivioComboBoxItemObject<T>> GetItems()
        {
            return this.Items;
        }

        /// <summary>
        /// Uses the caption as the Id, so two items with the same caption throw as duplicates.
        /// </summary>
        public ElrivioComboBoxItemObject<T> AddItem(string caption, T value, bool isSelected = false)
        {
            return AddItem(caption, caption, value, isSelected);
        }

        public ElrivioComboBoxItemObject<T> AddItem(string id, string caption, T value, bool isSelected = false)
        {
            // Ids are compared with string equality, so the comparison is case-sensitive.
            var exsting = Items.Find(x => x.Id == id);
            if (exsting != null)
            {
                throw new InvalidOperationException("Duplicate item! Item with Id '" + id + "' already exists!");
            }

            var item = new ElrivioComboBoxItemObject<T>(this, id, caption, value);
            Items.Add(item);

            // The "Items" notification is raised here only when the new item is also selected. A
            // plain add raises none.
            if (isSelected)
            {
                this.SelectedItem = item;

                //in the list is new one -> inform about the value change
                RaisePropertyChangedEvent("Items");
            }

            return item;
        }

        internal void InvokeItemsPropertyChanged()
        {
            RaisePropertyChangedEvent("Items");
        }

        public bool Remove(ElrivioComboBoxItemObject<T> obj)
        {
            if (obj == null)
            {
                return false;
            }

            return Remove(obj.Id);
        }

        /// <summary>
        /// Clears the selection before removing, so SelectedItem never points at the removed item.
        /// Returns false when the Id is not in the list.
        /// </summary>
        public bool Remove(string id)
        {
            if (this.SelectedItem?.Id == id)
            {
                this.SelectedItem = null;
            }

            var index = Items.FindIndex(x => x.Id == id);
            if (index >= 0)
            {
                Items.RemoveAt(index);
                RaisePropertyChangedEvent("Items");

                return true;
            }

            return false;
        }

        public override string ToString()
        {
            var text = this.SelectedItem?.ToString();
            return text ?? base.ToString();
        }

        /// <summary>
        /// Throws when nothing is selected. GetSelectedItemValueOrDefault is the variant that does
        /// not throw.
        /// </summary>
        public T GetSelectedItemValue()
        {
            if (this.SelectedItem == null)
            {
                throw new InvalidOperationException("Selected item is NULL!");
            }

            return this.SelectedItem.Value;
        }

        public void SelectItemByValue(T value)
        {
            // Compares with the default equality comparer on each item's value, so null values are allowed.
            // With no match, the selection becomes null.
            var item = Items.FirstOrDefault(x => EqualityComparer<T>.Default.Equals(x.Value, value));

            this.SelectedItem = item;
        }

        public T GetSelectedItemValueOrDefault(T defaultValue)
        {
            if (this.SelectedItem != null)
            {
                return this.SelectedItem.Value;
            }
            else
            {
                return defaultValue;
            }
        }

        IEnumerable<IElrivioComboBoxItemObject> IElrivioComboBoxObject.GetItems()
        {
            return this.Items;
        }

        /// <summary>
        /// In the explicit interface setter, an item of another type becomes null through the 'as'
        /// cast, which clears the selection instead of throwing.
        /// </summary>
        IElrivioComboBoxItemObject IElrivioComboBoxObject.SelectedItem 
        { 
            get
            {
                return this.SelectedItem;
            }
            set
            {
                this.SelectedItem = value as ElrivioComboBoxItemObject<T>;
            }
        }
    }
}
