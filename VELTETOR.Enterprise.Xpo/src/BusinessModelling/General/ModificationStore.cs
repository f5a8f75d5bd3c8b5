/*
 * Tracks the property edits of one object, one entry per property name, and reports which of them
 * really changed value. RegisterChange keeps the value seen at the first edit and the latest new
 * value, then marks the store dirty. Count and CountFromAllSessions recalculate lazily on their
 * next read: each entry compares its old and new value as JSON, as a decimal rounded to 8 places,
 * or with object equality. Each entry is tagged as coming from the current session or not, and the
 * queries without "IncludingNestedSessions" only see current-session changes. The two Merge
 * methods copy entries from the store of a related session and resolve persistent object
 * references through a session.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public class ModificationStore
    {
        /// <summary>
        /// Number of entries changed in the current session. It is only valid after
        /// CalculateChanges has cleared IsCalculationRequested.
        /// </summary>
        private int count;
        /// <summary>
        /// Number of changed entries, including those merged from a nested session with
        /// IsChangeFromCurrentSession false.
        /// </summary>
        private int countFromAllSessions;

        public ElrivioTypeInfo TypeInfo { get; }
        /// <summary>
        /// Reading this runs any pending recalculation, so every query method that checks Count
        /// first also sees up-to-date IsChange flags on the entries.
        /// </summary>
        public int Count
        {
            get
            {
                if (IsCalculationRequested)
                {
                    CalculateChanges();
                }

                return count;
            }
        }

        public int CountFromAllSessions
        {
            get
            {
                if (IsCalculationRequested)
                {
                    CalculateChanges();
                }

                return countFromAllSessions;
            }
        }

        private bool IsCalculationRequested { get; set; }
        /// <summary>
        /// Keyed by property name. An entry's OldValue is fixed when the entry is created, so later
        /// edits only move NewValue.
        /// </summary>
        private Dictionary<string, PropertyModification> Changes { get; }

        public ModificationStore()
        {
            Changes = new Dictionary<string, PropertyModification>();
        }

        /// <summary>
        /// Recalculates every entry and recounts. For example, take three entries: one set back to
        /// its old value, one changed here, and one changed and merged from a nested session. That
        /// gives count 1 and countFromAllSessions 2. With no entries, the counts are left as they
        /// are and only the flag is cleared.
        /// </summary>
        private void CalculateChanges()
        {
            if (Changes.Count > 0)
            {
                var countFromCurrentSession = 0;
                var countFormCurrentAndNestedSession = 0;
                foreach (var item in Changes.Values)
                {
                    // Merged nested entries have CalculationRequested false, so their copied
                    // IsChange is kept as it is.
                    item.CalculateChangeIfNessesary();
                    if (item.IsChange)
                    {
                        if (item.IsChangeFromCurrentSession)
                        {
                            countFromCurrentSession++;
                        }
                        
                        countFormCurrentAndNestedSession++;
                    }
                }

                count = countFromCurrentSession;
                this.countFromAllSessions = countFormCurrentAndNestedSession;
            }

            IsCalculationRequested = false;
        }

        /// <summary>
        /// Records one edit and returns the member's metadata, or null when the edit is ignored.
        /// Because only the first call stores oldValue, a sequence A to B to A compares A with A
        /// and reports no change.
        /// </summary>
        internal ElrivioMemberInfo RegisterChange(ElrivioTypeInfo typeInfo, IElrivioUnitOfWork uow, string propertyName, object oldValue, object newValue)
        {
            // A null unit of work means a read-only session, so edits are refused.
            if (uow == null)
            {
                throw new InvalidOperationException("Changing objects is permitted only in session of type IAdvancedUnitOfWork (AdvancedUnitOfWork)! Session can be used only for read only mode!");
            }

            if (Changes.TryGetValue(propertyName, out var modification) == false)
            {
                // JsonProperties can have names starting with #. In this case ignoring the member validation.
                var member = typeInfo.FindMember(propertyName, false);
                // Names starting with '#' get a null member, which later makes the entry count as
                // a JSON property.
                if (member == null && !(propertyName?.Length > 0 && propertyName[0] == '#'))
                {
                    // Outside the primary data layer, the deletion marker and lock field are not
                    // required to be mapped members; such edits are ignored and not recorded.
                    if (uow.IsFromPrimaryDataLayer == false)
                    {
                        if (propertyName == GCRecordField.StaticName ||
                            propertyName == "OptimisticLockField")
                        {
                            return null;
                        }
                    }

                    throw new InvalidOperationException($"Member '{propertyName}' was not found in type '{typeInfo.Type}'. Do you really have the correct value (PropertyName) in the SetPropertyValue method?");
                }

                modification = new PropertyModification(propertyName, member, oldValue);
                Changes[propertyName] = modification;
            }

            modification.NewValue = newValue;
            // Post-increment of the unit of work's counter, so each edit in that unit of work gets
            // the next index in order of change.
            modification.ChangeIndex = uow.ChangesCounter++;
            // Both the entry and the store are marked dirty. Nothing is compared until a count is
            // read.
            modification.CalculationRequested = true;
            modification.IsChangeFromCurrentSession = true;
            IsCalculationRequested = true;
            return modification.MemberInfo;
        }

        /// <summary>
        /// Drops all entries and zeroes both counts. A pending recalculation over the now empty
        /// dictionary only clears the flag.
        /// </summary>
        public void ResetChangedProperties()
        {
            this.Changes.Clear();
            this.count = 0;
            this.countFromAllSessions = 0;
        }

        public bool IsPropertyChanged(string propertyName)
        {
            return this.Count > 0
                && Changes.TryGetValue(propertyName, out PropertyModification pm)
                && pm.IsChange
                && pm.IsChangeFromCurrentSession;
        }

        /// <summary>
        /// Same test as above, but it also hands out the matching entry. The entry is null when the
        /// result is false.
        /// </summary>
        public bool IsPropertyChanged(string propertyName, out IPropertyChange change)
        {
            PropertyModification pm = null;
            var result = this.Count > 0
                && Changes.TryGetValue(propertyName, out pm)
                && pm.IsChange
                && pm.IsChangeFromCurrentSession;

            change = result ? pm : null;

            return result;
        }

        /// <summary>
        /// With no names, the result tells whether anything changed in the current session. With
        /// names, it tells whether any listed property did.
        /// </summary>
        public bool AnyPropertyChanged(params string[] propertyNames)
        {
            var result  = false;

            if (propertyNames == null || propertyNames.Length == 0)
            {
                result = this.Count > 0;
            }
            else if (this.Count > 0)
            {
                result = propertyNames.Any(x => Changes.TryGetValue(x, out PropertyModification pm) && pm.IsChange && pm.IsChangeFromCurrentSession);
            }

            return result;
        }

        /// <summary>
        /// Returns a deferred query over the live dictionary. The filter runs when the caller
        /// enumerates it, not at this call.
        /// </summary>
        public IEnumerable<IPropertyChange> GetChangedProperties()
        {
            if (this.Count > 0)
            {
                return Changes.Values.Where(x => x.IsChange && x.IsChangeFromCurrentSession);
            }
            else
            {
                return Array.Empty<IPropertyChange>();
            }
        }

        /// <summary>
        /// Unlike IsPropertyChanged, this also accepts entries merged from a nested session.
        /// </summary>
        public bool IsPropertyChangedIncludingNestedSessions(string propertyName)
        {
            return this.CountFromAllSessions > 0
                && Changes.TryGetValue(propertyName, out var pm) 
                && pm.IsChange;
        }

        public bool IsPropertyChangedIncludingNestedSessions(string propertyName, out IPropertyChange change)
        {
            PropertyModification pm = null;
            var result = CountFromAllSessions > 0
                && Changes.TryGetValue(propertyName, out pm)
                && pm.IsChange;

            change = result ? pm : null;

            return result;
        }

        public bool AnyPropertyChangedIncludingNestedSessions(params string[] propertyNames)
        {
            var result = false;

            if (propertyNames == null || propertyNames.Length == 0)
            {
                result = CountFromAllSessions > 0;
            }
            else
            {
                if (CountFromAllSessions > 0)
                {
                    result = propertyNames.Any(x => Changes.TryGetValue(x, out PropertyModification pm) && pm.IsChange);
                }
            }
            
            return result;
        }

        public IEnumerable<IPropertyChange> GetChangedPropertiesIncludingNestedSessions()
        {
            if (this.CountFromAllSessions > 0)
            {
                return Changes.Values.Where(x => x.IsChange);
            }
            else
            {
                return Array.Empty<IPropertyChange>();
            }
        }

        /// <summary>
        /// Replaces this store's content with the nested store's changed entries. Reset comes first
        /// so entries from earlier merges do not survive. All copied entries are marked as not from
        /// the current session, so count stays 0 and only countFromAllSessions is set.
        /// </summary>
        internal void MergeChangesFromNestedSession(NestedUnitOfWork nestedSession, ModificationStore storeFromNestedSession)
        {
            ElrivioArgumentException.ThrowIfNull(nestedSession, nameof(nestedSession));
    
            this.ResetChangedProperties();
            // Reading CountFromAllSessions on the nested store forces its pending recalculation
            // before its flags are copied.
            if (storeFromNestedSession != null && storeFromNestedSession.CountFromAllSessions > 0)
            {
                var countFormCurrentAndNestedSession = 0;
                foreach (var item in storeFromNestedSession.GetChangedPropertiesInternal().Values)
                {
                    object oldValue = null;
                    object newValue = null;
                    // A non-null MemberInfo is guaranteed here, because IsJsonProperty is false.
                    // References to persistent types are looked up through the nested session's
                    // Parent, while other values are copied as they are.
                    if (item.IsJsonProperty == false && item.MemberInfo.MemberTypeInfo != null && item.MemberInfo.MemberTypeInfo.IsPersistent)
                    {
                        oldValue = nestedSession.Parent.GetObjectFromUnknownType(item.OldValue);
                        newValue = nestedSession.Parent.GetObjectFromUnknownType(item.NewValue);
                    }
                    else
                    {
                        oldValue = item.OldValue;
                        newValue = item.NewValue;
                    }

                    // Entries whose old and new values both resolve to null are skipped and not
                    // counted.
                    if (oldValue != null || newValue != null)
                    {
                        if (this.Changes.TryGetValue(item.PropertyName, out var pm) == false)
                        {
                            pm = new PropertyModification(item.PropertyName, item.MemberInfo, oldValue);
                            this.Changes[item.PropertyName] = pm;
                        }

                        pm.NewValue = newValue;
                        pm.ChangeIndex = item.ChangeIndex;
                        // The nested store's IsChange result is taken over without recomputing it.
                        pm.CalculationRequested = false;
                        pm.IsChange = item.IsChange;
                        pm.IsChangeFromCurrentSession = false;
                        if (pm.IsChange)
                        {
                            countFormCurrentAndNestedSession++;
                        }
                    }
                }

                this.countFromAllSessions = countFormCurrentAndNestedSession;
            }
        }

        /// <summary>
        /// Copies the parent store's entries into this store without clearing it first. An existing
        /// entry keeps its own OldValue and takes the parent's new value. Copied entries count as
        /// current-session changes and are recomputed if the parent still had a comparison pending.
        /// </summary>
        internal void MergeChangesFromParentSession(NestedUnitOfWork nestedSession, ModificationStore storeFromParentSession)
        {
            ElrivioArgumentException.ThrowIfNull(nestedSession, nameof(nestedSession));

            if (storeFromParentSession != null && storeFromParentSession.CountFromAllSessions > 0)
            {
                var countFormCurrentAndNestedSession = 0;
                var countFromCurrentSession = 0;
                foreach (var item in storeFromParentSession.GetChangedPropertiesInternal().Values)
                {
                    object oldValue = null;
                    object newValue = null;
                    if (item.IsJsonProperty == false && item.MemberInfo.MemberTypeInfo != null && item.MemberInfo.MemberTypeInfo.IsPersistent)
                    {
                        // Unlike the nested merge, references here are resolved through the nested
                        // session itself.
                        oldValue = nestedSession.GetObjectFromUnknownType(item.OldValue);
                        newValue = nestedSession.GetObjectFromUnknownType(item.NewValue);
                    }
                    else
                    {
                        oldValue = item.OldValue;
                        newValue = item.NewValue;
                    }

                    if (oldValue != null || newValue != null)
                    {
                        if (this.Changes.TryGetValue(item.PropertyName, out var pm) == false)
                        {
                            pm = new PropertyModification(item.PropertyName, item.MemberInfo, oldValue);
                            this.Changes[item.PropertyName] = pm;
                        }

                        pm.NewValue = newValue;
                        pm.ChangeIndex = item.ChangeIndex;
                        pm.IsChange = item.IsChange;
                        pm.CalculationRequested = item.CalculationRequested;
                        pm.IsChangeFromCurrentSession = true;

                        pm.CalculateChangeIfNessesary();

                        if (pm.IsChange)
                        {
                            countFromCurrentSession++;
                            countFormCurrentAndNestedSession++;
                        }
                    }
                }

                // Both counts are overwritten with the number of entries copied in this call that
                // changed. When the parent store has no changes, nothing runs and the counts stay
                // as they were.
                this.count = countFromCurrentSession;
                this.countFromAllSessions = countFormCurrentAndNestedSession;
            }
        }
            
        /// <summary>
        /// Returns the live dictionary when there are changes, otherwise a fresh empty one, so
        /// callers can always iterate its Values.
        /// </summary>
        private Dictionary<string, PropertyModification> GetChangedPropertiesInternal()
        {
            if (this.CountFromAllSessions > 0)
            {
                return this.Changes;
            }
            else
            {
                return new Dictionary<string, PropertyModification>();
            }
        }

        /// <summary>
        /// Compares two JSON nodes. Both null means no change. A different value kind, including
        /// null against non-null, means a change. Arrays are first compared by length and then
        /// element by element, by kind and by text. Example: [1,2] against [1,3] differs at index 1
        /// and returns true.
        /// </summary>
        public static bool IsJsonChange(JsonNode oldValue, JsonNode newValue)
        {
            if (oldValue == null && newValue == null)
            {
                return false;
            }
            
            var oldProperty = oldValue?.GetValueKind();
            var newProperty = newValue?.GetValueKind();
            if (oldProperty != newProperty)
            {
                return true;
            }
            
            if (oldProperty == JsonValueKind.Array && oldValue is JsonArray oldArr && newValue is JsonArray newArr)
            {
                if (oldArr.Count != newArr.Count)
                {
                    return true;
                }
                for (int i = 0; i < oldArr.Count; i++)
                {
                    var oldElement = oldArr[i];
                    var newElement = newArr[i];
                    if (oldElement?.GetValueKind() != newElement?.GetValueKind() ||
                        oldElement?.ToString() != newElement?.ToString())
                    {
                        return true;
                    }
                }
            }
            
            // Both nodes are non-null here, because a single null would already have returned true
            // on kind. Anything else is compared by its serialized text.
            return oldValue.ToString() != newValue.ToString();
        }
    }

    /// <summary>
    /// A single tracked property edit. MemberInfo is null for '#'-named JSON properties.
    /// </summary>
    internal sealed class PropertyModification : IPropertyChange
    {
        public ElrivioMemberInfo MemberInfo { get; }
        public string PropertyName { get; }
        public object OldValue { get; }
        public object NewValue { get; set; }
        public long ChangeIndex { get; set; }
        public bool CalculationRequested { get; set; }
        public bool IsChangeFromCurrentSession { get; set; }
        public bool IsChange { get; set; }
        public bool IsJsonProperty => MemberInfo == null;
        public PropertyModification(string propertyName, ElrivioMemberInfo memberInfo, object oldValue)
        {
            this.PropertyName = propertyName;
            this.MemberInfo = memberInfo;
            this.OldValue = oldValue;
        }

        /// <summary>
        /// Computes IsChange only when an edit has requested it, then clears the request.
        /// Non-decimal values typed as object in the else branch are compared with object.Equals,
        /// which also handles nulls.
        /// </summary>
        internal void CalculateChangeIfNessesary()
        {
            if (CalculationRequested)
            {
                var calculatedWasChange = false;
                if (this.IsJsonProperty)
                {
                    calculatedWasChange = ModificationStore.IsJsonChange(OldValue as JsonNode, NewValue as JsonNode);
                }
                else if (this.MemberInfo.IsDecimal)
                {
                    // A value that is not a boxed decimal becomes null through the 'as' cast, so
                    // it takes part only in the has-value checks.
                    var oldDecimal = this.OldValue as decimal?;
                    var newDecimal = this.NewValue as decimal?;
                    if ((oldDecimal.HasValue && !newDecimal.HasValue) ||
                        (!oldDecimal.HasValue && newDecimal.HasValue))
                    {
                        calculatedWasChange = true;
                    }
                    else if (oldDecimal.HasValue && newDecimal.HasValue)
                    {
                        //decimal is stored to db with 8 decimal places
                        calculatedWasChange = Math.Round(oldDecimal.Value, 8) != Math.Round(newDecimal.Value, 8);
                    }
                }
                else
                {
                    calculatedWasChange = !object.Equals(this.OldValue, this.NewValue);
                }                

                CalculationRequested = false;
                IsChange = calculatedWasChange;
            }
        }
    }
}
