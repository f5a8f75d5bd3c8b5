/*
 * Keeps a numeric summary property on an owner object equal to its starting value plus differences
 * taken from related source objects held in the unit of work's memory. Attribute paths and
 * criteria are parsed on first use. Each typed ExecuteOptimizedCalculation overload picks a
 * matching number calculator and calls one generic routine. That routine walks the source
 * attributes and uses GetObjects to mark each in-memory source object as connected, disconnected
 * or unchanged toward the owner. It then asks the matching diff helper for that object's
 * contribution. The starting value comes from database-prefetched metadata when the owner exists
 * and the unit of work carries optimized metadata; otherwise it comes from the owner's own change
 * store.
 */
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling {
	/// <summary>
	/// Summary-type calculated property that always asks to be recalculated on commit and sums the
	/// members named by its CalculatedSummarySource attributes into the owner's property.
	/// </summary>
	public class CalculatedSummaryInfo : CalculatedPropertyInfo {
		public override bool RecalculateOnCommit {
			get { return true; }
		}
		public override PersistentCalculationType CalculationType {
			get { return PersistentCalculationType.Summary; }
		}
		/// <summary>
		/// Never null or empty, because the constructor throws otherwise; each entry's Source and
		/// OwnerCriteriaOperator are filled in only by InitializeCalculation, so read them after
		/// InitializeIfNeeded.
		/// </summary>
		private CalculatedSummarySource[] SourceAttributes { get; }
		private bool IsInitialized { get; set; }
		internal CalculatedSummaryInfo(XpoModelProperty property, CalculatedSummarySource[] sourceAttributes) : base(property) {
			if (sourceAttributes == null || sourceAttributes.Length == 0) {
				throw new ArgumentException("Array 'sourceAttributes' must have at least one item!");
			}
			this.SourceAttributes = sourceAttributes;
		}
		private void InitializeIfNeeded() {
			if (!this.IsInitialized) {
				this.InitializeCalculation();
			}
		}
		/// <summary>
		/// Initializes first, so callers receive attributes whose Source is already parsed.
		/// </summary>
		public CalculatedSummarySource[] GetSummarySourceAttributes() {
			this.InitializeIfNeeded();
			return this.SourceAttributes;
		}
		/// <summary>
		/// Each typed overload pairs its value type with a NumberCalculator, so that the shared
		/// generic routine can add and subtract values of that type.
		/// </summary>
		internal override decimal ExecuteOptimizedCalculation(decimal actualValue, CalculatedProperty property) {
			this.InitializeIfNeeded();
			var calculator = new DecimalCalculator();
			return this.ExecuteOptimizedCalculationInternal(actualValue, calculator, property);
		}
		internal override double ExecuteOptimizedCalculation(double actualValue, CalculatedProperty property) {
			this.InitializeIfNeeded();
			var calculator = new DoubleCalculator();
			return this.ExecuteOptimizedCalculationInternal(actualValue, calculator, property);
		}
		internal override float ExecuteOptimizedCalculation(float actualValue, CalculatedProperty property) {
			this.InitializeIfNeeded();
			var calculator = new FloatCalculator();
			return this.ExecuteOptimizedCalculationInternal(actualValue, calculator, property);
		}
		internal override int ExecuteOptimizedCalculation(int actualValue, CalculatedProperty property) {
			this.InitializeIfNeeded();
			var calculator = new IntegerCalculator();
			return this.ExecuteOptimizedCalculationInternal(actualValue, calculator, property);
		}
		/// <summary>
		/// Result is the owner's initial value plus the sum of per-object differences. Example: an
		/// existing owner with no optimized metadata and an unchanged stored value of 10 starts at
		/// actualValue 10; one newly connected item whose summed member is 5 adds 5, giving 15.
		/// </summary>
		private T ExecuteOptimizedCalculationInternal<T>(T actualValue, NumberCalculator<T> valueCalculator, CalculatedProperty property) where T : struct {
			var initialValue = valueCalculator.Zero;
			var propertyDiff = valueCalculator.Zero;
			var persistentCalculator = property.Calculator;
			var uow = persistentCalculator.Owner.ElrivioUnitOfWork;
			var storage = persistentCalculator.Owner.Changes;
			// "!isNewObject" means the owner already exists in the database.
			var isNewObject = persistentCalculator.Owner.IsNewObject;
			// True only for an existing owner whose unit of work carries optimized calculation
			// metadata; it selects the on-commit diff helpers for disconnected and unchanged
			// items.
			var isCalculationOnCommit = !isNewObject && uow.OptimizedCalculationsMetadata != null;
			var isFirstAttribute = true;
			foreach (CalculatedSummarySource attribute in this.SourceAttributes) {
				var fit = true;
				// An attribute whose owner criteria the owner does not fit contributes nothing; an
				// attribute without criteria always applies.
				if (!Object.Equals(attribute.OwnerCriteriaOperator, null)) {
					fit = persistentCalculator.Owner.Fit(attribute.OwnerCriteriaOperator);
				}
				if (!fit) { continue; }
				var sourcePath = attribute.Source.GetPropertyMemberInfo();
				var objects = this.GetObjects(uow, attribute, persistentCalculator);
				// optimize - get initial value from db only when summary property is not new
				// existing items will be included in propDiff
				// so we can initial diff set to 0 for new objects
				if (!isNewObject & isFirstAttribute) {
					if (uow.OptimizedCalculationsMetadata != null) {
						initialValue = this.GetInitialValueFromExistingObjectsInFinalCalculation(uow, valueCalculator, property);
					}
					else {
						initialValue = this.GetInitialValueForSummaryPropertyFromMemory(valueCalculator, storage, this.OwnerMemberInfo.Name, actualValue);
					}
				}
				foreach (var item in objects) {
					// The item's current value of the summed member, as nullable T; the helpers
					// read a null value as zero or skip it.
					var summaryValue = (T?)sourcePath.Original.GetValue(item.Key);
					// Connected items add their whole current value, disconnected items subtract
					// their old value, and unchanged items add only the change in their own value.
					if (item.Value == ObjectConnectionType.Connected) {
						var diff = this.GetPropertyDiffForReferenceConnect(valueCalculator, persistentCalculator, item.Key, sourcePath.Original.Name, summaryValue);
						propertyDiff = valueCalculator.Add(propertyDiff, diff);
					} else if (item.Value == ObjectConnectionType.Disconected) {
						if (!isCalculationOnCommit) {
							var summaryStorage = ((IChangedProperties)item.Key)?.Changes;
							var diff = this.GetPropertyDiffForReferenceDisconnect(valueCalculator, summaryStorage, item.Key, sourcePath.Original.Name, summaryValue);
							propertyDiff = valueCalculator.Add(propertyDiff, diff);
						} else {
							var summaryStorage = ((IChangedProperties)item.Key)?.Changes;
							var diff = this.GetPropertyDiffForReferenceDisconnectOnCommit(valueCalculator, summaryStorage, sourcePath.Original.Name, summaryValue);
							propertyDiff = valueCalculator.Add(propertyDiff, diff);
						}
					} else if (item.Value == ObjectConnectionType.WithoutChange) {
						if (isCalculationOnCommit) {
							// calculation on commit - all db changes have been already flushed, so item is like connected item with calculateOnCommit = true
							var diff = this.GetPropertyDiffForReferenceConnectOnCommit(valueCalculator, persistentCalculator, item.Key, sourcePath.Original.Name, summaryValue);
							propertyDiff = valueCalculator.Add(propertyDiff, diff);
						} else {
							// uow without database at all. Item is not connected and is in memory only, or calc will be done on runtime
							var summaryStorage = ((IChangedProperties)item.Key)?.Changes;
							var diff = this.GetChangedPropertyDiffInMemory(valueCalculator, persistentCalculator, item.Key, summaryStorage, sourcePath.Original.Name, summaryValue);
							propertyDiff = valueCalculator.Add(propertyDiff, diff);
						}
					}
				}
				isFirstAttribute = false;
			}
			return valueCalculator.Add(initialValue, propertyDiff);
		}
		
		/// <summary>
		/// Maps in-memory objects of the source owner type to how their link to the owner changed;
		/// objects whose relation cannot be determined are left out. Example: for a path owner →
		/// collection (Association) → amount, firstObject stays the owner, and each collection
		/// object is classified by its back reference to the owner.
		/// </summary>
		private Dictionary<ElrivioBaseObject, ObjectConnectionType> GetObjects(IElrivioUnitOfWork uow, 
			CalculatedSummarySource attribute, 
			PersistentPropertyCalculator persistentCalculator) {

			var result = new Dictionary<ElrivioBaseObject, ObjectConnectionType>();
			var source = attribute.Source;
			// Sometimes Find uses optimization which doesn't call save - so deleted objects are included. We need to filter them manualy
			var sessionObjects = this.GetObjectsFromSession(uow, source).ToArray();
			if (sessionObjects.Length == 0) {
				return result;
			}
			SummaryPathItem firstOneToManyAssociatedMemberPathItem = null;
			SummaryPathItem lastManyImplementsInfoMemberPathItem = null;
			object firstObject = persistentCalculator.Owner;
			// Walks every path item except the last. Steps before the first association are
			// followed from the owner to reach firstObject. The variable ends up holding the last
			// association or many-to-many item seen, and the last OwnerToInfoExtender after an
			// association supplies the member that leads from a source object back to its owner.
			for (int i = 0; i < source.MemberPath.Count - 1; i++) {
				var pathItem = source.MemberPath[i];
				if (pathItem.PathType == SummaryPathType.Association || pathItem.PathType == SummaryPathType.ManyToManyAssociation) {
					firstOneToManyAssociatedMemberPathItem = pathItem;
				}
				if (firstOneToManyAssociatedMemberPathItem == null) {
					firstObject = pathItem.Original.GetValue(firstObject);
				} else if (pathItem.PathType == SummaryPathType.OwnerToInfoExtender) {
					lastManyImplementsInfoMemberPathItem = pathItem;
				}
			}
			foreach (ElrivioBaseObject obj in sessionObjects) {
				// filter all objects based on source.MemberPath[0] CriteriaOperator. Is not filtered before because could be deleted
				if (firstOneToManyAssociatedMemberPathItem != null && firstOneToManyAssociatedMemberPathItem.PathType != SummaryPathType.ManyToManyAssociation
					&& !Object.Equals(attribute.OwnerCriteriaOperator, null) && !obj.Fit(attribute.OwnerCriteriaOperator)) {
					continue;
				}
				// get owner either directly or via implements
				object objectOwner = lastManyImplementsInfoMemberPathItem == null ? obj : lastManyImplementsInfoMemberPathItem.AssociatedMember.GetValue(obj);
				if (objectOwner == null) {
					var changes = obj as IChangedProperties;
					// when property owner was deleted then objectOwner is null, we need to find owner in changes store
					if (changes != null) {
						if (changes.Changes.IsPropertyChangedIncludingNestedSessions(lastManyImplementsInfoMemberPathItem.AssociatedMember.Name, out IPropertyChange change)) {
							objectOwner = change.OldValue;
						}
					}
				}
				ObjectConnectionType? type = null;
				if (firstOneToManyAssociatedMemberPathItem.PathType == SummaryPathType.Association) {
					// DevExpress objects are one-way associated 
					if (objectOwner != null) {
						// The link is read only from the source object's reference side, through
						// GetConnectionType.
						type = this.GetConnectionType(persistentCalculator, firstObject, objectOwner, firstOneToManyAssociatedMemberPathItem);
					}

				} else if (firstOneToManyAssociatedMemberPathItem.PathType == SummaryPathType.ManyToManyAssociation) {
					// intermediate table objects are one-way associated
					// to check if change has effect on firstObject, we must be sure that object in intermediate table has opposite reference to firstObject
					Type intermediateType = firstOneToManyAssociatedMemberPathItem.OriginalManyToManyMember.IntermediateReferenceMember.Owner.Type;
					IEnumerable<ElrivioBaseObject> intermediateObjects = this.GetObjectsFromSession(persistentCalculator.Owner.ElrivioUnitOfWork, intermediateType);
					bool isInMemoryNew = false;
					bool isInMemoryDeleted = false;
					bool isOtherConnected = false;
					foreach (ElrivioBaseObject intermediateObject in intermediateObjects) {
						var oppositeReferenceObject = firstOneToManyAssociatedMemberPathItem.AssociatedManyToManyMember.IntermediateReferenceMember.GetValue(intermediateObject);
						if (oppositeReferenceObject == null) {
							var changes = intermediateObject as IChangedProperties;
							// when property owner was deleted then objectOwner is null, we need to find owner in changes store
							if (changes != null) {
								if (changes.Changes.IsPropertyChangedIncludingNestedSessions(firstOneToManyAssociatedMemberPathItem.AssociatedManyToManyMember.IntermediateReferenceMember.Name, out IPropertyChange change)) {
									oppositeReferenceObject = change.OldValue;
								}
							}
						}
						if (oppositeReferenceObject == firstObject) {
							object intermediateObjectOwner = firstOneToManyAssociatedMemberPathItem.OriginalManyToManyMember.IntermediateReferenceMember.GetValue(intermediateObject);
							if (intermediateObject.IsDeleted) {
								// A deleted intermediate object whose current reference points
								// elsewhere counts only when its change store shows objectOwner as
								// the old value.
								if (intermediateObjectOwner != objectOwner) {
									var changes = intermediateObject as IChangedProperties;
									if(changes == null || !changes.Changes.IsPropertyChangedIncludingNestedSessions(firstOneToManyAssociatedMemberPathItem.OriginalManyToManyMember.IntermediateReferenceMember.Name, out IPropertyChange change) 
										|| change.OldValue != objectOwner){
										continue;
									}
								}
								isInMemoryDeleted = true;
							} else if (intermediateObjectOwner == objectOwner) {
								if (intermediateObject.IsNewObject) {
									isInMemoryNew = true;
								} else {
									isOtherConnected = true;
								}
							}
						}
						if (isInMemoryDeleted) {
							if (isInMemoryNew || isOtherConnected) {
								type = ObjectConnectionType.WithoutChange;
							} else {
								type = ObjectConnectionType.Disconected;
							}
						} else if (isInMemoryNew) {
							if (isOtherConnected) {
								type = ObjectConnectionType.WithoutChange;
							} else {
								type = ObjectConnectionType.Connected;
							}
						} else if (isOtherConnected) {
							type = ObjectConnectionType.WithoutChange;
						}
					}
				}
				// A null type means the object has no relation to firstObject and is not summed.
				if (type != null) {
					result[obj] = type.Value;
				}
			}
			return result;
		}
		private IEnumerable<ElrivioBaseObject> GetObjectsFromSession(IElrivioUnitOfWork uow, SummarySource source, bool getDeletedObjects = true) {
			var type = source.GetPropertyOwnerType();
			return this.GetObjectsFromSession(uow, type, getDeletedObjects);
		}
		/// <summary>
		/// Deleted objects are included by default, so removals caused by deletion still reach
		/// GetObjects; inside a nested unit of work the parent's objects are read too.
		/// </summary>
		private IEnumerable<ElrivioBaseObject> GetObjectsFromSession(IElrivioUnitOfWork uow, Type objectType, bool getDeletedObjects = true) {
			if (uow.IsNestedUnitOfWork(out IElrivioNestedUnitOfWork nestedUow)) {
				// use parent transaction, because underlying sql transaction doesn't exist because calculation is done inside context that knows it
				return nestedUow.GetObjectsFromSessionIncludingParent(objectType, getDeletedObjects);
			}
			return uow.FindObjectsInMemory(objectType, getDeletedObjects);
		}
		/// <summary>
		/// When the back reference changed, the old value is checked first, so moving away from
		/// firstObject wins and gives Disconnected; a change whose new value is firstObject gives
		/// Connected. A change between two other objects gives null. An unchanged reference that
		/// equals firstObject gives WithoutChange; otherwise the result is null.
		/// </summary>
		private ObjectConnectionType? GetConnectionType(PersistentPropertyCalculator calculator, object firstObject, object obj, SummaryPathItem pathItem) {
			ObjectConnectionType? type = null;
			var associatedMember = pathItem.AssociatedMember;
			var currentRefObject = associatedMember.GetValue(obj);
			var storage = (obj as IChangedProperties)?.Changes;
			if (storage != null && storage.IsPropertyChangedIncludingNestedSessions(associatedMember.Name, out IPropertyChange change)) {
				if (change.OldValue == firstObject) {
					type = ObjectConnectionType.Disconected;
				} else if (change.NewValue == firstObject) {
					type = ObjectConnectionType.Connected;
				}
			} else if (firstObject == currentRefObject) {
				type = ObjectConnectionType.WithoutChange;
			}
			return type;
		}
		/// <summary>
		/// Parses Path against the owner type, and OwnerCriteria into an operator, only for
		/// attributes with no Source yet; setting OwnerCriteria after that point has no effect.
		/// </summary>
		private void InitializeCalculation() {
			foreach (CalculatedSummarySource attribute in this.SourceAttributes) {
				if (attribute.Source == null) {
					attribute.Source = SummarySource.Parse(this.OwnerMemberInfo.Owner, attribute.Path);
					if (attribute.OwnerCriteria != null) {
						attribute.OwnerCriteriaOperator = DevExpress.Data.Filtering.CriteriaOperator.Parse(attribute.OwnerCriteria);
					}
				}
			}
			this.IsInitialized = true;
		}
		
		// initial value is only prefetched in persistent object processes
		private T GetInitialValueFromExistingObjectsInFinalCalculation<T>(IElrivioUnitOfWork uow, NumberCalculator<T> valueCalculator, CalculatedProperty property) where T : struct {
			T initialValue = valueCalculator.Zero;
			var persistentPropertyCalculator = property.Calculator;
			TypeCalculationValues typeValues = uow.OptimizedCalculationsMetadata.GetTypeValues(persistentPropertyCalculator.Owner.TypeInfo.Type, this.OwnerMemberInfo.Name);
			object key = persistentPropertyCalculator.Owner.ClassInfo.KeyProperty.GetValue(persistentPropertyCalculator.Owner);
			if(typeValues == null) {
				typeValues = uow.OptimizedCalculationsMetadata.AddKey(persistentPropertyCalculator.Owner, property, key);
				PersistentPropertyCalculator.PrefetchDataFromDatabase(persistentPropertyCalculator.Owner.ElrivioUnitOfWork, uow.OptimizedCalculationsMetadata);
			}
			if (typeValues.TryGetValue(key, out List<object> values)) {
				foreach (var item in values) {
					if (item is T) {
						var itemToAdd = (T)item;
						initialValue = valueCalculator.Add(initialValue, itemToAdd);
					} else {
						throw new InvalidOperationException($"Initial summary value must be of type '{typeof(T).FullName}'. Current type is '{item?.GetType().FullName}'.");
					}
				}
			}
			return initialValue;
		}
		/// <summary>
		/// Deleted items subtract as disconnected. For an existing item, a changed value
		/// contributes new minus old, for example 3 → 7 gives +4. New items always return their
		/// whole current value, which overrides the computed diff.
		/// </summary>
		private T GetChangedPropertyDiffInMemory<T>(NumberCalculator<T> valueCalculator, PersistentPropertyCalculator calculator, ElrivioBaseObject obj, 
				ModificationStore changesStore, string propertyName, T? actualValue) where T : struct {
			T diff = valueCalculator.Zero;
			if (calculator.Owner.ElrivioUnitOfWork.UnitOfWork.IsObjectMarkedDeleted(obj)) {
				diff = this.GetPropertyDiffForReferenceDisconnect(valueCalculator, changesStore, obj, propertyName, actualValue);
			} else {
				if (changesStore != null && changesStore.IsPropertyChangedIncludingNestedSessions(propertyName, out IPropertyChange change)) {
					if (obj.IsNewObject) {
						diff = change.NewValue == null ? valueCalculator.Zero : (T)change.NewValue;
					} else {
						T oldValue = change.OldValue == null ? valueCalculator.Zero : (T)change.OldValue;
						T newValue = change.NewValue == null ? valueCalculator.Zero : (T)change.NewValue;
						diff = valueCalculator.Substract(newValue, oldValue);
					}
				}
			}
			return obj.IsNewObject ? actualValue ?? valueCalculator.Zero : diff;
		}
		/// <summary>
		/// Adds the item's full current value; a null value or an item marked deleted contributes
		/// zero.
		/// </summary>
		private T GetPropertyDiffForReferenceConnect<T>(NumberCalculator<T> valueCalculator, PersistentPropertyCalculator calculator, object obj, 
				string propertyName, T? actualValue) where T : struct {
			if (actualValue != null && !calculator.Owner.ElrivioUnitOfWork.UnitOfWork.IsObjectMarkedDeleted(obj)) {
				return actualValue.Value;
			}
			return valueCalculator.Zero;
		}
		// recalculate on commit - owner's property is already changed - so we can't rely on obj modification store
		private T GetPropertyDiffForReferenceConnectOnCommit<T>(NumberCalculator<T> valueCalculator, PersistentPropertyCalculator calculator, ElrivioBaseObject obj, 
				string propertyName, T? actualValue) where T : struct {
			T diff = valueCalculator.Zero;
			// Only a changed, not-deleted item contributes, as new minus old; for example 5 → 8
			// gives +3. An unchanged item gives zero.
			if (obj.Changes.IsPropertyChangedIncludingNestedSessions(propertyName, out IPropertyChange change) && 
				!calculator.Owner.ElrivioUnitOfWork.UnitOfWork.IsObjectMarkedDeleted(obj)) {
				T newValue = change.NewValue == null ? valueCalculator.Zero : (T)change.NewValue;
				T oldValue = change.OldValue == null ? valueCalculator.Zero : (T)change.OldValue;
				diff = valueCalculator.Substract(newValue, oldValue);
			}
			return diff;
		}
		/// <summary>
		/// New items yield zero. Otherwise the old value is subtracted: the change store's old
		/// value if the member changed, else the current value. For example, an item whose value
		/// went from 5 to 8 and was then removed gives −5.
		/// </summary>
		private T GetPropertyDiffForReferenceDisconnect<T>(NumberCalculator<T> valueCalculator, ModificationStore changeStore, ElrivioBaseObject obj, 
				string propertyName, T? actualValue) where T : struct {
			if (obj.IsNewObject) {
				return valueCalculator.Zero;
			}
			T oldValue = actualValue ?? valueCalculator.Zero;
			if (changeStore != null && changeStore.IsPropertyChangedIncludingNestedSessions(propertyName, out IPropertyChange propertychange)) {
				oldValue = propertychange.OldValue == null ? valueCalculator.Zero : (T)propertychange.OldValue;
			}
			return valueCalculator.Substract(valueCalculator.Zero, oldValue);
		}
		/// <summary>
		/// Same subtraction as the in-memory disconnect, except that new items are not excluded.
		/// </summary>
		private T GetPropertyDiffForReferenceDisconnectOnCommit<T>(NumberCalculator<T> valueCalculator, ModificationStore changeStore, 
				 string propertyName, T? actualValue) where T : struct {
			T oldValue = actualValue ?? valueCalculator.Zero;
			if (changeStore != null && changeStore.IsPropertyChangedIncludingNestedSessions(propertyName, out IPropertyChange propertychange)) {
				oldValue = propertychange.OldValue == null ? valueCalculator.Zero : (T)propertychange.OldValue;
			}
			return valueCalculator.Substract(valueCalculator.Zero, oldValue);
		}
		/// <summary>
		/// If the owner's summary property changed, its old value is used when it is a T, and zero
		/// otherwise, including when it is null; an unchanged property keeps actualValue.
		/// </summary>
		private T GetInitialValueForSummaryPropertyFromMemory<T>(NumberCalculator<T> valueCalculator, ModificationStore changeStore, string targetSumPropertyName, T actualValue) where T : struct {
			var initialValue = valueCalculator.Zero;
			if (changeStore != null && changeStore.IsPropertyChangedIncludingNestedSessions(targetSumPropertyName, out IPropertyChange change)) {
				object value = change.OldValue;
				if (value is T) {
					var typedValue = (T)value;
					initialValue = typedValue;
				}
			} else {
				initialValue = actualValue;
			}
			return initialValue;
		}
	}
}
