/*
 * Keeps a sorted, duplicate-free set of lowercase tags and tracks how it differs from a saved
 * baseline. ActualItems holds the current tags and OriginalItems the baseline. Every mutation goes
 * through RegisterCalculationRequest, which rewrites StorageValue at once and fires the change
 * callback if the string differs. The display name and the new and removed tag lists are rebuilt
 * lazily on the next read. MarkAsSaved moves the baseline to the current state, and ResetChanges
 * moves the current state back to the baseline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;

using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Tags
{
    public class TagCollection
    {
        /// <summary>
        /// Storage strings wrap every tag in this character, for example "|blue|red|".
        /// </summary>
        public const char SEPARATOR = '|';
        public const int DB_SIZE = 2000;
        public const int MAX_COUNT = 20;
        /// <summary>
        /// This and the two fields below are caches refreshed by
        /// CalculateValuesDependingOnTagChanges only while IsRecalculationRequiested is set.
        /// </summary>
        private string internalUserFriendlyName;
        private string storageValue;
        private IReadOnlyCollection<string> newTags;
        private IReadOnlyCollection<string> removedTags;

        public IReadOnlyCollection<string> Items { get => ActualItems; }
        /// <summary>
        /// Receives the new storage string whenever StorageValue actually changes; null means
        /// nobody is notified.
        /// </summary>
        private Action<string> StorageValueChangedAction { get; }
        private string InternalUserFriendlyName
        {
            get
            {
                if (this.IsRecalculationRequiested)
                {
                    this.CalculateValuesDependingOnTagChanges();
                }
                return internalUserFriendlyName;
            }
        }
        public string StorageValue
        {
            get => storageValue;
            set
            {
                // Only a real change notifies. Because the field starts as null, the first
                // registration always fires, even with "" for an empty collection.
                if (storageValue != value)
                {
                    storageValue = value;
                    StorageValueChangedAction?.Invoke(storageValue);
                }
            }
        }
        /// <summary>
        /// Set by every mutation and by MarkAsSaved; cleared only after the cached values are
        /// rebuilt.
        /// </summary>
        private bool IsRecalculationRequiested { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SortedSet<string> ActualItems { get; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SortedSet<string> OriginalItems { get; }

        public int Count => Items.Count;
        /// <summary>
        /// Lists the tags present now but absent from the baseline, in sorted order.
        /// </summary>
        public IReadOnlyCollection<string> NewTags
        {
            get
            {
                if (this.IsRecalculationRequiested)
                {
                    this.CalculateValuesDependingOnTagChanges();
                }
                return newTags;
            }
        }
        /// <summary>
        /// Lists the tags present in the baseline but absent now, in sorted order.
        /// </summary>
        public IReadOnlyCollection<string> RemovedTags
        {
            get
            {
                if (this.IsRecalculationRequiested)
                {
                    this.CalculateValuesDependingOnTagChanges();
                }
                return removedTags;
            }
        }
        public bool HasNewTag => NewTags.Count > 0;
        public bool HasRemovedTag => RemovedTags.Count > 0;
        public bool IsChanged => HasNewTag || HasRemovedTag;


        /// <summary>
        /// Starts with empty baseline and current sets. Construction still fires the callback once
        /// with "".
        /// </summary>
        public TagCollection(Action<string> storageValueChangeAction = null) : this(Array.Empty<string>(), Enumerable.Empty<string>(), storageValueChangeAction) { }

        /// <summary>
        /// Uses the same string for baseline and current, so a fresh instance reports no changes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TagCollection(string tagStorageValue, Action<string> storageValueChangeAction = null)
            : this(ConvertStringTagCollectionToEnumerable(tagStorageValue), ConvertStringTagCollectionToEnumerable(tagStorageValue), storageValueChangeAction) { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TagCollection(string originalTagStorageValue, string actualTagStorageValue, Action<string> storageValueChangeAction = null)
            : this(ConvertStringTagCollectionToEnumerable(originalTagStorageValue), ConvertStringTagCollectionToEnumerable(actualTagStorageValue), storageValueChangeAction) { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TagCollection(IEnumerable<string> originalItems, IEnumerable<string> actualItems, Action<string> storageValueChangeAction = null)
        {
            OriginalItems = new SortedSet<string>();
            ActualItems = new SortedSet<string>();

            StorageValueChangedAction = storageValueChangeAction;

            this.Initialize(originalItems, actualItems);
        }

        /// <summary>
        /// Clears both sets before refilling, so callers must not pass either set itself as a
        /// source.
        /// </summary>
        private void Initialize(IEnumerable<string> originalItems, IEnumerable<string> shownItems)
        {
            this.OriginalItems.Clear();
            this.ActualItems.Clear();

            OriginalItems.AddRange(originalItems);
            ActualItems.AddRange(shownItems);

            this.RegisterCalculationRequest();
        }

        private void RegisterCalculationRequest()
        {
            this.IsRecalculationRequiested = true;
            this.StorageValue = this.ToStorageString();
        }

        #region Public methods

        /// <summary>
        /// Skips empty pieces, so "|a|b|" yields "a" and "b". Pieces are trimmed but not lowercased
        /// here.
        /// </summary>
        public static IEnumerable<string> ConvertStringTagCollectionToEnumerable(string tagCollectionInString)
        {
            if (!string.IsNullOrWhiteSpace(tagCollectionInString))
            {
                var tags = tagCollectionInString.Split(SEPARATOR);
                foreach (var tag in tags)
                {
                    if (tag.Length > 0)
                    {
                        yield return tag.Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Adds with no validation; only a real insertion triggers recalculation.
        /// </summary>
        internal void AddInternal(string tag)
        {
            if (ActualItems.Add(tag))
            {
                RegisterCalculationRequest();
            }
        }

        #region CanAdd

        /// <summary>
        /// Returns true only for a valid tag that is not yet present. An existing tag passes every
        /// check, leaves canAdd null and returns false without an exception. With throwException
        /// set, the first failed rule throws instead.
        /// </summary>
        internal bool CanAdd(string tag, bool throwException)
        {
            bool? canAdd = null;
            if (string.IsNullOrWhiteSpace(tag))
            {
                if (throwException)
                {
                    throw new ArgumentException("Argument 'tag' can't be null, empty or white space.");
                }

                canAdd = false;
            }
            else if (tag.Length > 98)
            {
                if (throwException)
                {
                    throw new ArgumentException("Argument 'tag' can't have leght greater than 98. Argument value: " + tag);
                }

                canAdd = false;
            }
            // The null check on canAdd skips this rule when an earlier rule already failed, so tag
            // is known to be non-blank here.
            if (!canAdd.HasValue && tag.Contains(' '))
            {
                if (throwException)
                {
                    throw new ArgumentException("The tag cannot contain a space character!");
                }

                canAdd = false;
            }
            if (!canAdd.HasValue && !ActualItems.Contains(tag))
            {
                // The limit applies only to new tags. With 20 tags, adding a 21st fails, while
                // re-adding an existing one simply returns false.
                if (Count == MAX_COUNT)
                {
                    if (throwException)
                    {
                        throw new InvalidOperationException($"Collection exceeds it's maximum size. Maximum number of tags is: {MAX_COUNT}");
                    }

                    canAdd = false;
                }
                else
                {
                    canAdd = true;
                }
            }

            return canAdd.GetValueOrDefault();
        }

        #endregion CanAdd

        internal void RemoveInternal(string tag)
        {
            if (ActualItems.Remove(tag))
            {
                RegisterCalculationRequest();
            }
        }

        /// <summary>
        /// Returns the cached tags joined by ", ", for example "blue, red", refreshing the cache
        /// first if it is stale.
        /// </summary>
        public string ToDisplayName()
        {
            return InternalUserFriendlyName;
        }

        /// <summary>
        /// Writes a leading separator once, then each tag followed by a separator. The set {blue,
        /// red} gives "|blue|red|", and an empty set gives "".
        /// </summary>
        private string ToStorageString()
        {
            if (Count > 0)
            {
                StringBuilder strBuilder = new StringBuilder();

                foreach (string item in ActualItems)
                {
                    if(strBuilder.Length == 0)
                    {
                        strBuilder.Append(SEPARATOR);
                    }
                    strBuilder.Append(item);
                    strBuilder.Append(SEPARATOR);
                }

                return strBuilder.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds new sets from the copied items, so later edits do not affect the source. The
        /// clone has no change callback.
        /// </summary>
        internal TagCollection Clone()
        {
            return new TagCollection(OriginalItems, ActualItems);
        }

        public override string ToString()
        {
            return this.StorageValue;
        }

        #region Binding to ASPxTokenBox

        #region ToBindingPropertyEditorValue

        /// <summary>
        /// For binding to PropertyEditor (ASPxTokenBox wrapper).
        /// </summary>
        public string ToBindingPropertyEditorValue()
        {
            // Converts the storage form into comma-separated text, for example "|blue|red|"
            // becomes "blue,red".
            if (StorageValue?.Length > 0)
            {
                return string.Join(',', StorageValue.Split(SEPARATOR, StringSplitOptions.RemoveEmptyEntries));
            }

            return string.Empty;
        }
        #endregion ToBindingPropertyEditorValue

        #region MergeFromBindingPropertyEditorValue

        /// <summary>
        /// Replaces the current tags with the comma-separated input, normalizing each entry. Tags
        /// are added straight to the set without CanAdd's count, length and space rules. A null or
        /// blank input leaves the collection empty.
        /// </summary>
        public void MergeFromBindingPropertyEditorValue(string value)
        {
            this.ActualItems.Clear();
            if (!string.IsNullOrWhiteSpace(value))
            {
                string tag = null;
                var newTags = value.Split(',', StringSplitOptions.RemoveEmptyEntries);
                foreach (var newTag in newTags)
                {
                    tag = TrimTagToNull(newTag);
                    if (tag != null)
                    {
                        this.ActualItems.Add(tag);
                    }
                }
            }

            this.RegisterCalculationRequest();
        }

        #endregion MergeFromBindingPropertyEditorValue

        #endregion Binding to ASPxTokenBox

        /// <summary>
        /// Returns true only if tags were actually removed, and only then updates StorageValue.
        /// </summary>
        public bool Clear()
        {
            if (this.ActualItems.Count > 0)
            {
                this.ActualItems.Clear();
                this.RegisterCalculationRequest();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Brings all three caches up to date together, then clears the flag so later reads reuse
        /// them.
        /// </summary>
        private void CalculateValuesDependingOnTagChanges()
        {
            this.internalUserFriendlyName = this.Items.Count > 0 ? String.Join(", ", this.Items) : string.Empty;
            this.newTags = this.GetNewItems();
            this.removedTags = this.GetRemovedItems();
            this.IsRecalculationRequiested = false;
        }

        #region Save

        /// <summary>
        /// Leaves StorageValue unchanged, since the current tags are untouched. After this, NewTags
        /// and RemovedTags are empty until the next edit.
        /// </summary>
        public void MarkAsSaved()
        {
            this.OriginalItems.Clear();
            this.OriginalItems.AddRange(this.ActualItems);
            this.IsRecalculationRequiested = true;
        }

        private System.Collections.ObjectModel.ReadOnlyCollection<string> GetNewItems()
        {
            if (this.OriginalItems.Count == 0 && this.ActualItems.Count == 0)
            {
                return new List<string>().AsReadOnly();
            }

            // Takes the set difference in ActualItems' sorted order. With baseline {a, b} and
            // current {b, c}, the result is [c] and GetRemovedItems gives [a].
            return ActualItems.Except(OriginalItems).ToList().AsReadOnly();
        }

        private System.Collections.ObjectModel.ReadOnlyCollection<string> GetRemovedItems()
        {
            if (OriginalItems.Count == 0 && ActualItems.Count == 0)
            {
                return new List<string>().AsReadOnly();
            }

            return OriginalItems.Except(ActualItems).ToList().AsReadOnly();
        }

        #endregion Save

        internal void ResetChanges()
        {
            // The copy to an array is needed because Initialize clears OriginalItems before
            // reading its source.
            var original = OriginalItems.ToArray();
            this.Initialize(original, original);
        }

        /// <summary>
        /// Copies this instance's current tags into the target; with clear false the two sets are
        /// merged. The target's baseline is untouched, so the copied tags appear among its NewTags.
        /// </summary>
        internal void SaveTo(TagCollection targetTags, bool clear = true)
        {
            if (clear)
            {
                targetTags.ActualItems.Clear();
            }

            foreach (var item in ActualItems)
            {
                targetTags.ActualItems.Add(item);
            }

            targetTags.RegisterCalculationRequest();
        }

        /// <summary>
        /// The mirror of SaveTo: pulls the source's current tags into this instance, optionally
        /// merging.
        /// </summary>
        internal void LoadFrom(TagCollection sourceTags, bool clear = true)
        {
            if (clear)
            {
                this.ActualItems.Clear();
            }

            foreach (var item in sourceTags.ActualItems)
            {
                this.ActualItems.Add(item);
            }
            this.RegisterCalculationRequest();
        }

        #region Add

        /// <summary>
        /// Normalizes before validating, so "Blue" is stored as "blue". An invalid tag throws,
        /// while a duplicate is silently ignored.
        /// </summary>
        public void Add(string tag)
        {
            var trimmed = TrimTagToNull(tag);
            if (CanAdd(trimmed, true))
            {
                AddInternal(trimmed);
            }
        }

        /// <summary>
        /// Adds items one at a time; if one throws, the tags added before it stay.
        /// </summary>
        public void AddRange(IEnumerable<string> tags)
        {
            if (tags == null)
            {
                return;
            }

            foreach (var item in tags)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Reads the other collection's already normalized Items and passes each through Add again.
        /// </summary>
        public void AddRange(TagCollection tagCollection)
        {
            if (tagCollection == null || tagCollection.Items.Count == 0)
            {
                return;
            }

            AddRange(tagCollection.Items);
        }

        #endregion Add

        /// <summary>
        /// Normalizes the input so it matches stored tags regardless of case. Does nothing when the
        /// collection is empty or the tag is absent.
        /// </summary>
        public void Remove(string tag)
        {
            if (this.Items.Count > 0)
            {
                var trimmed = TrimTagToNull(tag);
                if (tag != null)
                {
                    RemoveInternal(trimmed);
                }
            }
        }

        public void RemoveRange(IEnumerable<string> tags)
        {
            foreach (var item in tags)
            {
                Remove(item);
            }
        }

        /// <summary>
        /// Compares after the same normalization as Add, so "BLUE" finds "blue".
        /// </summary>
        public bool HasTag(string tag)
        {
            if (this.Items.Count > 0)
            {
                var trimmed = TrimTagToNull(tag);
                if (trimmed != null)
                {
                    return this.Items.Contains(trimmed);
                }
            }

            return false;
        }

        /// <summary>
        /// Applies TrimToNull and, when that gives a non-null result, lowercases it with invariant
        /// culture.
        /// </summary>
        private static string TrimTagToNull(string tag)
        {
            return tag.TrimToNull()?.ToLowerInvariant();
        }
        #endregion Public methods
    }
}
