/*
 * Tracks, for one owning persistent object, which calculated persistent properties are waiting to
 * be recalculated, and performs those recalculations. Registering a property name stores a
 * CalculatedProperty as a pending update request. That CalculatedProperty is created once and
 * cached per name. Registering also calls Save on the owner when its session does not yet list it
 * as an object to save, and runs the property's related actions. RecalculateProperty and
 * RecalculateRegisteredProperties invoke each pending entry's UpdateAction, write the result
 * through the persistent member, drop the request and raise change events.
 * GetCalculatedPropertyValue does the same from a getter, and throws if the stored field disagrees
 * with the result. Static helpers prefetch SUM aggregates for many owners with XPView queries
 * split by the parameter limit, and recalculate a whole type page by page, each page in its own
 * unit of work.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Třída řídí přepočty persistentních vlastností určitého objektu kde:
    ///     - Metoda PersistentPropertyCalculator.RegisterChangeRequestInternal je volána v setru propert, které odkazují na jiný objekt.
    ///     Skrze 'RelatedUpdateAttribute' můžeme dané vlastnosti nastavit.
    ///     - Metoda PersistentPropertyCalculator.GetCalculatedPropertyValue() je volána v getru vlastnosti v případě, kdy je vlastnost
    ///     nastavena (označena) pro update (volán PersistentPropertyCalculator.RegisterChangeRequestInternal())
    ///     
    /// Nutno mít na paměti, že zde neřešíme jednotlivé UnitOfWorky - Basesession vždy vrací stejný UnitOfWork pro každé vlákno kde se instance nachází - viz XpoCache.
    /// </summary>
    public class PersistentPropertyCalculator
    {
        /// <summary>
        /// Unit-of-work metadata key set the first time any change request is registered; its value
        /// is null, so only whether the key is present carries meaning.
        /// </summary>
        public const string PROPERTY_IS_REGISTERED_FOR_UPDATE_KEY = "PPCalculator_IsRegistered";
        
        /// <summary>
        /// Get-or-create cache of CalculatedProperty per property name, filled by
        /// GetUpdateMetadata; nothing in this class removes entries, so the actions attached to a
        /// property survive across requests.
        /// </summary>
        private Dictionary<string, CalculatedProperty> allProperties;
        /// <summary>
        /// Pending recalculations keyed by property name; its values are the same instances held in
        /// allProperties, and MarkAsCalculated removes an entry once the property has been
        /// recalculated.
        /// </summary>
        private Dictionary<string, CalculatedProperty> updateRequests;
        /// <summary>
        /// Object, which has property calculator
        /// </summary>
        public IPersistentPropertyCalculatorOwner Owner{ get; }
        internal System.Guid CurrentExectionHash { get; set; }
        /// <summary>
        /// Creates the dictionary on first access; read-only paths such as TryGetChangeRequest and
        /// IsPropertyUpdateRegistered use the raw field instead, so a plain query never allocates.
        /// </summary>
        private Dictionary<string, CalculatedProperty> AllProperties
        {
            get
            {
                if(this.allProperties == null)
                {
                    this.allProperties = new Dictionary<string, CalculatedProperty>();
                }

                return this.allProperties;
            }
        }
        
        private Dictionary<string, CalculatedProperty> UpdateRequests
        {
            get
            {
                if (this.updateRequests == null)
                {
                    this.updateRequests = new Dictionary<string, CalculatedProperty>();
                }

                return this.updateRequests;
            }
        }

        /// <summary>
        /// Names of registered properties whose CalculatedPropertyInfo.RecalculateOnCommit is set;
        /// this class adds to it but never removes from it, even after recalculation, and
        /// MergeRequestsToParent re-registers these names on a parent.
        /// </summary>
        internal HashSet<string> RegisteredOptimizedCalculations { get; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="owner">Object that owns this property calculator.</param>
        public PersistentPropertyCalculator(IPersistentPropertyCalculatorOwner owner)
        {
            // Every member dereferences Owner, so a null owner is rejected here, at construction.
            ElrivioArgumentException.ThrowIfNull(owner, "owner");
            Owner = owner;
            RegisteredOptimizedCalculations = new HashSet<string>();
        }
        
        /// <summary>
        /// Returns the value of the property, which is specified by property name.
        /// </summary>
        /// <typeparam name="T">The type of the property</typeparam>
        /// <param name="propertyName">The name of the property we want to get.</param>
        /// <param name="fieldValue">The value from <see cref="XPCustomMemberData.Value"/> we want to return.</param>
        /// <returns><paramref name="fieldValue"/> very value, if it has been calculated or recalculated value if
        /// the property has been marked as a subject of the recalculation.</returns>
        public T GetCalculatedPropertyValue<T>(string propertyName, ref T fieldValue)
        {
            // Lenient lookup that never throws: it returns null when the unit of work is missing
            // or disposed, the owner is deleted or loading, or no request is pending, and in all
            // those cases the stored field is returned unchanged.
            CalculatedProperty metadata = this.FindPropertyToRecalculate(propertyName, false, false);

            if(metadata != null)
            {
                // Recalculating writes the value into the member and clears the pending request,
                // so later reads skip straight to returning the field.
                object newValue = this.RecalculatePropertyValueInternal(metadata);
                // The comparison uses object.Equals on boxed values, so a result of a different
                // runtime type than T (decimal 5 against int 5) counts as a mismatch and throws
                // instead of being returned.
                if(!object.Equals(newValue, fieldValue))
                {
                    throw new InvalidOperationException($"An error occurred in recalculation of the property [{this.Owner.TypeInfo.Type.Name}.{propertyName}]. Field has different value ({fieldValue}) than recalculated value ({newValue}). Value is recalculated by UpdateAction assigned in the {this.Owner.TypeInfo.Type.Name}.InitializePersistentPropertyCalculations() method!");
                }
            }

            return fieldValue;
        }

        /// <summary>
        /// Recalculates the value of the given property immediately, if it is registered for recalculation
        /// (or registers it first when <paramref name="forceIfNotRegistered"/> is set).
        /// </summary>
        /// <param name="propertyName">The name of the property to recalculate.</param>
        public void RecalculateProperty(string propertyName, bool forceIfNotRegistered = false)
        {
            // Strict lookup: it throws if the unit of work is missing or disposed or the owner is
            // loading or deleted; with forceIfNotRegistered the property is registered first, so
            // it is recalculated even without a pending request.
            CalculatedProperty metadata = this.FindPropertyToRecalculate(propertyName, true, forceIfNotRegistered);

            if(metadata != null)
            {
                this.RecalculatePropertyValueInternal(metadata);
            }
        }

        public void RecalculateRegisteredProperties()
        {
            if(this.updateRequests != null)
            {
                // The ToArray snapshot is required because each recalculation removes its own
                // entry from updateRequests, and changing the live dictionary while enumerating it
                // would throw; requests added during the loop are not handled in this pass.
                foreach(CalculatedProperty value in this.updateRequests.Values.ToArray())
                {
                    this.RecalculatePropertyValueInternal(value);
                }
            }
        }

        private CalculatedProperty FindPropertyToRecalculate(string propertyName, bool throwExceptionIfDisposedOrLoading, bool forceIfNotRegistered)
        {
            // Whitespace-only names are rejected as well as null and empty ones.
            if(string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentNullException("propertyName", "Argument 'propertyName' metody 'PersistentPropertyCalculator.GetCalculatedPropertyValue' nesmí být NULL nebo prázdný řetězec.");
            }

            CalculatedProperty metadata = null;

            if(throwExceptionIfDisposedOrLoading)
            {
                if(this.Owner.ElrivioUnitOfWork == null)
                {
                    throw new InvalidOperationException("Property '" + propertyName + "' cannot be recalculated, because owner doesn't have IAdvnacedUnitOfWork!");
                }

                if(this.Owner.ElrivioUnitOfWork.IsDisposed)
                {
                    throw new InvalidOperationException("Property '" + propertyName + "' cannot be recalculated, because owner has disposed uow!");
                }

                if(this.Owner.IsLoading)
                {
                    throw new InvalidOperationException("Property '" + propertyName + "' cannot be recalculated, because owner is loading! (ElrivioBaseObject.Loading == true)");
                }

                if (this.Owner.IsDeleted)
                {
					throw new InvalidOperationException($"Property '{propertyName}' cannot be recalculated, because owner is deleted! Owner: {this.Owner}");
				}

                // A property with no pending request yields null unless the caller forces
                // registration, in which case the newly created entry is read back.
                if (!this.TryGetChangeRequest(propertyName, out metadata))
                {
                    if (forceIfNotRegistered)
                    {
                        this.RegisterChangeRequestInternal(propertyName);
                        TryGetChangeRequest(propertyName, out metadata);
                    }
                }
            }
            else
            {
                // Non-throwing branch used by getters: any unusable state simply leaves metadata
                // null, so reading a property while the object loads returns the stored field.
                if(this.Owner.ElrivioUnitOfWork != null)
                {
                    if (!this.Owner.ElrivioUnitOfWork.IsDisposed && !this.Owner.IsDeleted && !this.Owner.IsLoading)
                    {
                        this.TryGetChangeRequest(propertyName, out metadata);
                    }
                }
            }

            return metadata;
        }
        /// <summary>
        /// The order matters: the old value is read before the action runs, and the request is
        /// cleared before the change event and after-calculation actions. A handler that registers
        /// the same property again therefore creates a fresh pending request instead of having it
        /// wiped afterwards.
        /// </summary>
        private object RecalculatePropertyValueInternal(CalculatedProperty metadata)
        {
            object oldValue = metadata.CalculatedPropertyInfo.PersistentMemberInfo.GetValue(this.Owner);
            object newValue = metadata.UpdateAction.Invoke();

            metadata.CalculatedPropertyInfo.PersistentMemberInfo.SetValue(this.Owner, newValue);
            MarkAsCalculated(metadata);
            this.Owner.TriggerOnChangedEvent(metadata.PropertyName, oldValue, newValue);
            metadata.ExecuteAfterCalculationActions();

            return newValue;
        }

        /// <summary>
        /// Drops a pending request without recalculating; if the name is not pending,
        /// Dictionary.Remove just returns false.
        /// </summary>
        public void MarkAsCalculated(CalculatedProperty metadata)
        {
            ClearProperyChangeRequest(metadata.PropertyName);
        }

        /// <summary>
        /// Register a property update request.
        /// </summary>
        /// <param name="propertyName">The name of the property we want to register for recalculation.</param>
        public void RegisterPropertyUpdateRequest(string propertyName)
        {
            // Registers the request internally, then notifies the unit of work with the member
            // info, but only when the owner is an ElrivioBaseObject.
            CalculatedProperty metadata = this.RegisterChangeRequestInternal(propertyName);

            if(this.Owner.ElrivioUnitOfWork != null)
            {
                if(this.Owner is ElrivioBaseObject)
                {
                    this.Owner.ElrivioUnitOfWork.TriggerCalculatedPropertyUpdateRequested((ElrivioBaseObject)this.Owner, metadata.MemberInfo);
                }
            }
        }

        /// <summary>
        /// Loads the property metadata now and attaches an action that ExecuteRelatedUpdateActions
        /// runs each time this property is registered.
        /// </summary>
        internal void AddRelatedRecalculationsAction(string propertyName, System.Action relatedUpdateFunction)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(propertyName, "propertyName");
            ElrivioArgumentException.ThrowIfNull(relatedUpdateFunction, "relatedUpdateFunction");
            var metadata = this.GetUpdateMetadata(propertyName);
            metadata.UpdatePropertyMetadata(propertyName);
            metadata.RelatedRegistrationActions.Add(relatedUpdateFunction);
        }

        /// <summary>
        /// Attaches an action that ExecuteAfterCalculationActions runs after each recalculation of
        /// the property.
        /// </summary>
        internal void AddAfterCalculatedAction(string propertyName, System.Action afterCalculatedEvent)
        {
            var metadata = this.GetUpdateMetadata(propertyName);
            metadata.AfterCalculatedActions.Add(afterCalculatedEvent);
        }

        /// <summary>
        /// Hidden from editor completion; setters call it to flag a property as needing
        /// recalculation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal CalculatedProperty RegisterChangeRequestInternal(string propertyName)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(propertyName, "propertyName");

            if(this.Owner.ElrivioUnitOfWork == null)
            {
                throw new InvalidOperationException("Change request cannot be registered, because Owner has no AdvancedUnitOfWork.");
            }

            if(this.Owner.ElrivioUnitOfWork.IsDisposed)
            {
                throw new InvalidOperationException("Change request cannot be registered, because Owner has disposed AdvancedUnitOfWork.");
            }

            // Flags the unit of work as having had at least one change request registered.
            if (!this.Owner.ElrivioUnitOfWork.HasMetadataValue(PROPERTY_IS_REGISTERED_FOR_UPDATE_KEY))
            {
                this.Owner.ElrivioUnitOfWork.SetMetadataValue(PROPERTY_IS_REGISTERED_FOR_UPDATE_KEY, null);
            }

            // Calls Owner.Save when the session does not already list the owner among its objects
            // to save.
            if (this.Owner.ElrivioUnitOfWork.UnitOfWork.IsObjectToSave(this.Owner).Not())
            {
                this.Owner.Save();
            }

            CalculatedProperty metadata;
            // Registering an already pending name creates no new entry and does not touch the
            // optimized set, but the related actions below still run again.
            if(!this.UpdateRequests.TryGetValue(propertyName, out metadata))
            {
                metadata = this.GetUpdateMetadata(propertyName);
                this.UpdateRequests[metadata.PropertyName] = metadata;

                if(!metadata.MetadataLoaded)
                {
                    metadata.UpdatePropertyMetadata(metadata.PropertyName);
                }

                // RecalculateOnCommit properties are recorded so that
                // GetOptimizedPropertiesToRecalculate can expose them.
                if(metadata.CalculatedPropertyInfo.RecalculateOnCommit)
                {
                    if(!this.RegisteredOptimizedCalculations.Contains(metadata.PropertyName))
                    {
                        this.RegisteredOptimizedCalculations.Add(metadata.PropertyName);
                    }
                }
            }

            metadata.ExecuteRelatedUpdateActions();

            return metadata;
        }


        /// <summary>
        /// Get-or-create: a new CalculatedProperty is given a reference back to this calculator and
        /// cached under the requested name.
        /// </summary>
        private CalculatedProperty GetUpdateMetadata(string propertyName)
        {
            CalculatedProperty metadata;
            if(!this.AllProperties.TryGetValue(propertyName, out metadata))
            {
                metadata = new CalculatedProperty(this, propertyName);
                this.AllProperties[propertyName] = metadata;
            }

            return metadata;
        }

        public bool IsPropertyUpdateRegistered(string propertyName)
        {
            // Safe before any registration: with no dictionary yet, the answer is false and
            // nothing is allocated.
            return this.updateRequests?.ContainsKey(propertyName) ?? false;
        }

        private bool TryGetChangeRequest(string propertyName, out CalculatedProperty metadata)
        {
            metadata = null;

            // With no dictionary yet, this returns false and metadata stays null.
            return this.updateRequests?.TryGetValue(propertyName, out metadata) ?? false;
        }

        private void ClearProperyChangeRequest(string propertyName)
        {
            // Goes through the UpdateRequests property, so the dictionary is created if it does
            // not exist yet.
            this.UpdateRequests.Remove(propertyName);
        }

        /// <summary>
        /// Returns the live set, not a copy, so registering a property while a caller enumerates it
        /// would throw.
        /// </summary>
        internal IEnumerable<string> GetOptimizedPropertiesToRecalculate()
        {
            return this.RegisteredOptimizedCalculations;
        }
        /// <summary>
        /// Zkopíruje požadavky z nadřaného objektu do této instance
        /// </summary>
        internal void MergeRequestsFromParent(IPersistentPropertyCalculatorOwner parentObject)
        {
            // A null parent is ignored.
            if(parentObject != null)
            {
                if(parentObject.PersistentPropertyCalculator.updateRequests != null && parentObject.PersistentPropertyCalculator.updateRequests.Count > 0)
                {
                    // Each pending parent property is re-registered on this object through the
                    // public path, which also runs related actions and notifies the unit of work.
                    foreach(KeyValuePair<string, CalculatedProperty> item in parentObject.PersistentPropertyCalculator.UpdateRequests)
                    {
                        this.RegisterPropertyUpdateRequest(item.Value.PropertyName);
                    }
                }
            }
        }
        /// <summary>
        /// Zkopíruje požadavky z objektu do nadřazeného
        /// </summary>
        internal void MergeRequestsToParent(IPersistentPropertyCalculatorOwner parentObject)
        {
            // The parent's pending requests are discarded first; only this object's
            // RecalculateOnCommit names are then registered on the parent, so other pending
            // requests of this object are not carried over.
            parentObject.PersistentPropertyCalculator.updateRequests?.Clear();

            if (this.RegisteredOptimizedCalculations.Count > 0)
            {
                foreach (string propertyToUpdate in this.RegisteredOptimizedCalculations)
                {
                    parentObject.PersistentPropertyCalculator.RegisterPropertyUpdateRequest(propertyToUpdate);
                }
            }
        }

        /// <summary>
        /// Registers every member whose CalculatedPropertyInfo has an OwnerMemberInfo, using that
        /// owner member's name; each registration may save the owner and notifies the unit of work.
        /// </summary>
        public void RegisterRequestForAllProperties()
        {
            ElrivioTypeInfo typeInfo = this.Owner.TypeInfo;
            foreach(ElrivioMemberInfo member in typeInfo.GetMembers())
            {
                if(member.CalculatedPropertyInfo != null && member.CalculatedPropertyInfo.OwnerMemberInfo != null)
                {
                    this.RegisterPropertyUpdateRequest(member.CalculatedPropertyInfo.OwnerMemberInfo.Name);
                }
            }
        }

        /// <summary>
        /// For each type and calculated entry, one SUM query runs per summary source attribute; the
        /// entry's KeysToCalculate is cleared only after all its attributes have run, so the same
        /// keys are not queried again.
        /// </summary>
        internal static void PrefetchDataFromDatabase(IElrivioUnitOfWork uow, TypePropertyKeyMap map)
        {
            if(map.IsEmpty)
            {
                return;
            }

            foreach(var item in map.Types)
            {
                foreach(var calcItem in item.Value)
                {
                    var info = calcItem.Value;

                    foreach (var attribute in info.SummaryInfo.GetSummarySourceAttributes())
                    {
                        PrefetchDataFromDatabaseInternal(uow, info.SummaryInfo, attribute, info);
                    }

                    info.KeysToCalculate.Clear();
                }
            }
        }

        private static void PrefetchDataFromDatabaseInternal(IElrivioUnitOfWork uow, CalculatedSummaryInfo summaryInfo, CalculatedSummarySource attribute, TypeCalculationValues values)
        {
            // Nothing to compute; this also covers keys already consumed by an earlier call.
            if(values.KeysToCalculate.Count == 0)
            {
                return;
            }

            SummaryPath sourcePath = attribute.Source.GetPath();
            // The many-to-many intermediate type, when present, is used as the view's root;
            // otherwise the owner type of the source property is used.
            Type sourcePropertyOwnerType = sourcePath.ManyToManyType;
            if(sourcePropertyOwnerType == null)
            {
                sourcePropertyOwnerType = attribute.Source.GetPropertyOwnerType();
            }

            // For a SummaryPropertyName of Amount the expression is SUM(Amount), read back under
            // the alias SumResult.
            string masterPath = $"SUM({sourcePath.SummaryPropertyName})";
            string masterPropertyName = "SumResult";

            // Single-key path: one aggregate row filtered by equality, so no grouping column is
            // needed; if the view does not return exactly one row, no value is added for that
            // owner.
            if(values.CountToCalculate == 1)
            {
                using (XPView view = new XPView(uow.Session, sourcePropertyOwnerType))
                {
                    // Arguments are name, expression, group, fetch and sort: the sum is fetched
                    // but not grouped.
                    view.AddProperty(masterPropertyName, masterPath, false, true, DevExpress.Xpo.SortDirection.None);
                    view.TopReturnedRecords = 1;
                    object ownerKey = values.FirstKeyToCalculate();
                    view.Criteria = new BinaryOperator(sourcePath.OwnerPropertyName, ownerKey);
                    if(attribute.OwnerCriteriaOperator != null)
                    {
                        // Any attribute-level owner criteria is ANDed with the key filter.
                        view.Criteria = CriteriaOperator.And(attribute.OwnerCriteriaOperator, view.Criteria);
                    }

                    if(view.Count == 1)
                    {
                        values.AddValue(ownerKey, view[0][masterPropertyName]);
                    }
                }
            }
            else
            {

                // All keys fit in one IN list; grouping by the owner property gives one row per
                // owner, and owners with no matching source rows get no value.
                if (values.CountToCalculate <= SessionOptions.MaximumNumberOfParametersInQuery)
                {
                    using (XPView view = new XPView(uow.Session, sourcePropertyOwnerType))
                    {
                        view.AddProperty(masterPropertyName, masterPath, false, true, DevExpress.Xpo.SortDirection.None);
                        view.AddProperty("Owner", sourcePath.OwnerPropertyName, true, true, DevExpress.Xpo.SortDirection.None);
                        view.Criteria = new InOperator(sourcePath.OwnerPropertyName, values.KeysToCalculate);

                        if(attribute.OwnerCriteriaOperator != null)
                        {
                            view.Criteria = CriteriaOperator.And(attribute.OwnerCriteriaOperator, view.Criteria);
                        }

                        foreach (ViewRecord row in view)
                        {
                            values.AddValue(row["Owner"], row[masterPropertyName]);
                        }
                        return;
                    }
                }
                else
                {
                    // Too many keys for one query: if the limit were 2100, 5000 keys would run as
                    // batches of 2100, 2100 and 800, one view each.
                    foreach (var part in SplitKeysIfNeeded(values.KeysToCalculate))
                    {
                        using (XPView view = new XPView(uow.Session, sourcePropertyOwnerType))
                        {
                            view.AddProperty(masterPropertyName, masterPath, false, true, DevExpress.Xpo.SortDirection.None);
                            view.AddProperty("Owner", sourcePath.OwnerPropertyName, true, true, DevExpress.Xpo.SortDirection.None);
                            view.Criteria = new InOperator(sourcePath.OwnerPropertyName, part);

                            if (attribute.OwnerCriteriaOperator != null)
                            {
                                view.Criteria = CriteriaOperator.And(attribute.OwnerCriteriaOperator, view.Criteria);
                            }

                            foreach (ViewRecord row in view)
                            {
                                values.AddValue(row["Owner"], row[masterPropertyName]);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Rozdělí sadu klíčů do vícer dávek pokud přečísluje limit počtu parametrů
        /// </summary>
        private static IEnumerable<List<object>> SplitKeysIfNeeded(IEnumerable<object> keys)
        {
            // The same list instance is yielded and then cleared, so each batch must be used
            // before asking for the next; materialising the whole sequence would give emptied
            // lists.
            List<object> list = new List<object>();
            foreach(object key in keys)
            {
                
                list.Add(key);
                // Because the list grows by one each step, the equality check fires exactly at the
                // limit.
                if (list.Count == SessionOptions.MaximumNumberOfParametersInQuery)
                {
                    yield return list;
                    list.Clear();
                }
            }

            // Yields the leftover partial batch; an empty key set yields nothing.
            if (list.Count > 0)
            {
                yield return list;
            }

        }

        /// <summary>
        /// Unpacks a request object into the overload below.
        /// </summary>
        public static void RecalculatePersistentProperties(IUnitOfWorkFactory uowFactory, PersistentTypeRecalculationRequest request)
        {
            RecalculatePersistentProperties(uowFactory, request.ObjectType, request.Properties, request.AllProperties, request.BatchSize);
        }
        /// <summary>
        /// Bulk recalculation for every persisted object of a type: it validates the inputs, then
        /// loads objects in Id-ordered pages, registers update requests and commits each page.
        /// </summary>
        public static void RecalculatePersistentProperties(IUnitOfWorkFactory uowFactory, Type objectType, IEnumerable<string> properties, bool allProperties = false, int batchSize = 2000)
        {
            ElrivioArgumentException.ThrowIfNull(uowFactory, "uowFactory");
            ElrivioArgumentException.ThrowIfNull(objectType, "objectType");

            // The properties argument may be null only when allProperties is set; props is then
            // null and never read.
            if(allProperties.Not())
            {
                ElrivioArgumentException.ThrowIfNull(properties, 
                    "properties");
            }

            string[] props = properties?.ToArray();

            

            ElrivioTypeInfo typeInfo = XpoCache.FindTypeInfo(objectType);

            if (typeInfo.IsPersistent.Not())
            {
                throw new InvalidOperationException("Type '" + objectType.FullName + "' is not persistent!");
            }

            if (typeof(IPersistentPropertyCalculatorOwner).IsAssignableFrom(objectType).Not())
            {
                throw new InvalidOperationException("Type '" + objectType.FullName + "' does not implement the 'IPersistentPropertyCalculatorOwner' interface!");
            }

            if(allProperties.Not())
            {
                if (props.Length == 0)
                {
                    throw new InvalidOperationException("Collection 'properties' is empty!");
                }

                // Every name is checked to be a calculated persistent property before any data is
                // loaded.
                foreach (string propertyName in props)
                {
                    ElrivioMemberInfo member = typeInfo.FindMember(propertyName, true);

                    if (member.CalculatedPropertyInfo is null)
                    {
                        throw new InvalidOperationException("Member '" + propertyName + "' is not a calculated persistent property! Owner type: " + objectType.FullName);
                    }
                }
            }

            // count holds the size of the last page; the loop keeps going while a page comes back
            // full.
            int count = 0;
            int i = 0;
            do
            {
                // Each page uses its own unit of work, which is committed and disposed before the
                // next page is loaded.
                using (IElrivioUnitOfWork uow = uowFactory.CreateUnitOfWork())
                {
                    // The True criteria selects everything, and sorting by ascending Id keeps the
                    // skip/take paging stable: with batchSize 2000 and i = 2, the first 4000
                    // objects are skipped and the next 2000 loaded.
                    CriteriaOperator criteria = CriteriaOperator.Parse("True");
                    SortProperty sortById = new SortProperty("Id", DevExpress.Xpo.DB.SortingDirection.Ascending);
                    var collection = uow.GetObjects(typeInfo.XPClassInfo, criteria, new SortingCollection(new[] { sortById }), batchSize * i, batchSize, false, false);
                    IPersistentPropertyCalculatorOwner[] calculatorOwners = collection.OfType<IPersistentPropertyCalculatorOwner>().ToArray();
                    count = calculatorOwners.Length;
                    if(calculatorOwners.Length > 0)
                    {
                        foreach(var item in calculatorOwners)
                        {
                            if (allProperties)
                            {
                                item.PersistentPropertyCalculator.RegisterRequestForAllProperties();
                            }
                            else
                            {
                                foreach (string propertyName in props)
                                {
                                    // Goes through the owner's own RegisterPropertyUpdateRequest;
                                    // the commit at the end of the page persists whatever the
                                    // registrations scheduled.
                                    item.RegisterPropertyUpdateRequest(propertyName);
                                }
                            }
                        }
                    }

                    uow.CommitChanges();
                }

                i++;
            } while (count == batchSize);
        }
    }
}
