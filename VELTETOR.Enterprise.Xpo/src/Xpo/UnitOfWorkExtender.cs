/*
 * Validates the objects a unit of work is about to save or delete, and checks changes to system
 * objects. The public entry points build a SessionSnapshot and hand it to ValidateInternal, which
 * works in this order: collect objects per type (optionally with aggregated members), run every
 * non-unique rule per object, register deletions for unique rules, run code-extended checks, then
 * evaluate unique rules. Unique rules are checked first among the pending objects themselves and
 * then against stored rows through batched XPView queries, with objects being deleted excluded. A
 * process-wide lock serializes every validation run, and rule cleanup always runs in a finally
 * block.
 */
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo.Data.Filtering;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Localization;
using VELTETOR.Enterprise.Xpo.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.Xpo {
  /// <summary>
  /// Extends the session extender with validation for an IElrivioUnitOfWorkExecution; its methods
  /// are internal or private and run on behalf of that unit of work.
  /// </summary>
  internal class UnitOfWorkExtender: SessionExtender {
    #region Members
    /// <summary>
    /// Static, so one lock is shared by every instance in the process, and validation runs of
    /// different units of work never overlap.
    /// </summary>
    private static readonly object _validationLock = new object();
    #endregion Members

    #region Local Properties
    /// <summary>
    /// The same object given to the base constructor, kept with its specific interface so that
    /// ObjectSpace, snapshot creation and the SessionValidated event are reachable.
    /// </summary>
    private IElrivioUnitOfWorkExecution ElrivioUnitOfWork { get; set; }

    internal ITagService TagService { get; set; }
    #endregion Local Properties

    #region Constructor
    public UnitOfWorkExtender(IElrivioUnitOfWorkExecution uow, IElrivioSecurityUser currentUser) : base(uow, currentUser) {
      ElrivioUnitOfWork = uow;
    }
    #endregion Constructor

    #region Local Methods

    #region ValidateInternal
    /// <summary>
    /// Rules receive ElrivioUnitOfWork.ObjectSpace in NeedToValidateRule and Validate, so
    /// validation can't proceed without one; this throws InvalidOperationException with setup hints
    /// instead.
    /// </summary>
    private void GuardObjectSpaceForValidation() {
      if (ElrivioUnitOfWork.ObjectSpace == null) {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"Session ({ElrivioUnitOfWork}) doesn't have assigned ObjectSpace. Current object can't be validated.");
        sb.AppendLine();
        sb.AppendLine(" - Outside of XAF => just call the BaseDataLayerFactory.CreateUnitOfWork() method");
        sb.AppendLine(" - In XAF => you must register custom object space provider, which is using AdvancedObjectSpace");
        throw new InvalidOperationException(sb.ToString());
      }
    }

    /// <summary>
    /// Returns the combined result, or throws when throwExceptionIfInvalid is set, the outcome is
    /// Error and no SessionValidated handler marked the args as handled; includeAggregatedObjects
    /// pulls in members flagged for commit validation, and includeCheckModel enables
    /// ICodeExtendedValidation callbacks.
    /// </summary>
    private RuleSetValidationResult ValidateInternal(SessionSnapshot sessionSnapshot, ValidationRequestTrigger trigger,
                                                     string validationContextString, bool throwExceptionIfInvalid, bool includeAggregatedObjects,
                                                     bool includeCheckModel, ValidationResultType minimalValidationResultType) {
      // The guard runs inside the lock, so a missing ObjectSpace throws before any rule state is
      // touched.
      lock (_validationLock) {
        GuardObjectSpaceForValidation();
        var validationContext = new ValidationContextIdentifier(validationContextString, minimalValidationResultType);
        // Objects to validate per CLR type, merged from the saved objects and their aggregated
        // members; a type appears only once, so later sources append to the existing collection.
        var infoToValidate = new Dictionary<Type, PersistentObjectCollection>();
        var infoToValidateInDictionary = new Dictionary<Type, NonPersistentObjectCollection>();
        var result = new RuleSetValidationResult();
        // A HashSet, so an object reached through several collections runs its code-extended
        // validation only once.
        var codeExtendedList = new HashSet<ICodeExtendedValidation>();
        // One context per unique rule gathers every object the rule must check across all saved
        // types, so each rule is evaluated once against the database.
        var uniqueRuleValidationContextDictionary = new Dictionary<ValidationUniqueRule, UniqueRuleValidationContext>();
        var dataObjectsValidationResults = new List<RuleSetValidationResultItem>();
        try {
          if (sessionSnapshot.PersistentObjectsToSave.Count > 0) {
            foreach (PersistentObjectCollection poc in sessionSnapshot.PersistentObjectsToSave.Values.Where(x => x.Count > 0)) {
              ElrivioTypeInfo modelObjectType = poc.TypeInfo;
              foreach (ElrivioBaseObject obj in poc) {
                if (obj is ICodeExtendedValidation cev) {
                  // In a nested snapshot only objects that report nested validation as enabled
                  // take part; the same test is repeated for every rule further down.
                  if (!sessionSnapshot.IsNested || cev.IsNestedValidationEnabled()) {
                    codeExtendedList.Add(cev);
                  }
                }
              }
              if (includeAggregatedObjects) {
                ElrivioMemberInfo[] attributesToValidateOnCommit = modelObjectType.GetExtraMembersToValidateOnCommit();
                if (attributesToValidateOnCommit != null && attributesToValidateOnCommit.Length > 0) {
                  foreach (ElrivioMemberInfo attribute in attributesToValidateOnCommit) {
                    bool exists = false;
                    // For list members the element type is the key, for single references the
                    // member type; items collected here are validated later with that type's
                    // rules.
                    Type memberType = attribute.IsList ? attribute.ListElementTypeInfo.Type : attribute.MemberType;
                    // When the type is already collected, items are appended to the existing
                    // collection and exists stops it from being stored again below.
                    if (infoToValidate.TryGetValue(memberType, out var memberPersistentObjectCollection)) {
                      exists = true;
                    }
                    if (attribute.Source.IsList) {
                      ElrivioTypeInfo localModelObjectType = attribute.ListElementTypeInfo;
                      XPClassInfo localXPClassInfo = poc.TypeInfo.XPClassInfo;
                      // Prefetches the list member for all objects of this collection in one call
                      // before the loop reads each list.
                      SessionExtension.PreFetch(sessionSnapshot.ElrivioUnitOfWork, localXPClassInfo, poc, new[] { attribute.Source.Name });
                      foreach (ElrivioBaseObject obj in poc) {
                        IEnumerable<ElrivioBaseObject> list = attribute.GetValue(obj) as IEnumerable<ElrivioBaseObject>;
                        if (list != null) {
                          // Items already marked deleted are skipped, as they won't be saved.
                          foreach (ElrivioBaseObject item in list.Where(x => !x.IsDeleted)) {
                            if (memberPersistentObjectCollection == null) {
                              memberPersistentObjectCollection = new PersistentObjectCollection(attribute.ListElementTypeInfo);
                            }
                            memberPersistentObjectCollection.Add(item);
                          }
                        }
                      }
                    } else {
                      ElrivioTypeInfo localModelObjectType = attribute.MemberTypeInfo;
                      foreach (ElrivioBaseObject obj in poc) {
                        ElrivioBaseObject boundedObject = attribute.GetValue(obj) as ElrivioBaseObject;
                        if (boundedObject != null && !boundedObject.IsDeleted) {
                          if (memberPersistentObjectCollection == null) {
                            memberPersistentObjectCollection = new PersistentObjectCollection(attribute.MemberTypeInfo);
                          }
                          memberPersistentObjectCollection.Add(boundedObject);
                        }
                      }
                    }
                    // Stored only when new and non-empty; a member whose values are all null or
                    // deleted adds nothing.
                    if (!exists && memberPersistentObjectCollection != null) {
                      infoToValidate[memberType] = memberPersistentObjectCollection;
                    }
                  }
                }
              }
              // Types without rules are still scanned above for code-extended validation and
              // aggregated members, but their own objects are not queued.
              if (modelObjectType.ValidationRules.Length > 0) {
                if (!infoToValidate.TryGetValue(modelObjectType.Source.Type, out var entityPersistentObjects)) {
                  entityPersistentObjects = new PersistentObjectCollection(modelObjectType);
                  infoToValidate[modelObjectType.Source.Type] = entityPersistentObjects;
                }
                // The saved objects join any aggregated objects of the same type collected
                // earlier, so the loop below can also see those aggregated objects.
                entityPersistentObjects.AddRange(poc);
                // Unique rules are not run per object; objects are only registered in the rule's
                // context here and checked in bulk after all other rules.
                foreach (ValidationRule rule in modelObjectType.ValidationRules) {
                  if (rule.RuleType == ValidationRuleType.RuleUnique) {
                    ValidationUniqueRule uniqueRule = rule as ValidationUniqueRule;
                    if (uniqueRule != null) {
                      if (!uniqueRuleValidationContextDictionary.TryGetValue(uniqueRule, out var uniqueRuleValidationContext)) {
                        uniqueRuleValidationContext = new UniqueRuleValidationContext(validationContext, uniqueRule);
                        uniqueRuleValidationContextDictionary.Add(uniqueRule, uniqueRuleValidationContext);
                      }
                      foreach (ElrivioBaseObject obj in entityPersistentObjects) {
                        if (sessionSnapshot.IsNested) {
                          INestedValidation nestedValidation = obj;
                          if (nestedValidation != null && !nestedValidation.IsNestedValidationEnabled()) {
                            continue;
                          }
                        }
                        // Only objects the rule applies to in this context are registered for the
                        // uniqueness check.
                        if (uniqueRule.NeedToValidateRule(ElrivioUnitOfWork.ObjectSpace, obj, obj.ClassInfo.ClassType, validationContext)) {
                          uniqueRuleValidationContext.AddPersistentObjectToValidate(uniqueRule.TargetTypeInfo, obj);
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          // Second pass: every non-unique rule of each collected type runs on each of its objects;
          // ValidateRuleInternal returns null for rules that don't apply or were skipped.
          foreach (PersistentObjectCollection targetObjects in infoToValidate.Values) {
            foreach (ValidationRule rule in targetObjects.TypeInfo.ValidationRules) {
              if (rule.RuleType != ValidationRuleType.RuleUnique) {
                foreach (ElrivioBaseObject obj in targetObjects) {
                  if (sessionSnapshot.IsNested) {
                    INestedValidation nestedValidation = obj;
                    if (nestedValidation != null && !nestedValidation.IsNestedValidationEnabled()) {
                      continue;
                    }
                  }
                  RuleSetValidationResultItem itemResult = ValidateRuleInternal(obj.ClassInfo.ClassType, obj, validationContext, rule);
                  if (itemResult != null) {
                    dataObjectsValidationResults.Add(itemResult);
                  }
                }
              }
            }
          }
          // Non-persistent objects follow the same steps with these differences: no prefetch, no
          // deleted-item filter, list members without element type info are skipped, and no
          // unique-rule contexts are built.
          if (sessionSnapshot.NonPersistentObjectsToSave.Count > 0) {
            foreach (NonPersistentObjectCollection ncoc in sessionSnapshot.NonPersistentObjectsToSave.Values.Where(x => x.Count > 0)) {
              ElrivioTypeInfo modelObjectType = ncoc.TypeInfo;
              foreach (object obj in ncoc) {
                if (obj is ICodeExtendedValidation cev) {
                  if (!sessionSnapshot.IsNested || cev.IsNestedValidationEnabled()) {
                    codeExtendedList.Add(cev);
                  }
                }
              }
              if (includeAggregatedObjects) {
                ElrivioMemberInfo[] attributesToValidateOnCommit = modelObjectType.GetExtraMembersToValidateOnCommit();
                if (attributesToValidateOnCommit != null && attributesToValidateOnCommit.Length > 0) {
                  foreach (ElrivioMemberInfo attribute in attributesToValidateOnCommit) {
                    Type memberType = attribute.MemberType;
                    if (attribute.IsList) {
                      if (attribute.ListElementTypeInfo == null) {
                        continue;
                      }
                      memberType = attribute.ListElementTypeInfo.Type;
                    }
                    bool exists = false;
                    if (infoToValidateInDictionary.TryGetValue(memberType, out var memberNonPersistentObjectCollection)) {
                      exists = true;
                    }
                    if (attribute.Source.IsList) {
                      ElrivioTypeInfo localModelObjectType = attribute.ListElementTypeInfo;
                      foreach (object obj in ncoc) {
                        IEnumerable<object> list = attribute.GetValue(obj) as IEnumerable<object>;
                        if (list != null) {
                          foreach (object item in list) {
                            if (memberNonPersistentObjectCollection == null) {
                              memberNonPersistentObjectCollection = new NonPersistentObjectCollection(attribute.ListElementTypeInfo);
                            }
                            memberNonPersistentObjectCollection.Add(item);
                          }
                        }
                      }
                    } else {
                      ElrivioTypeInfo localModelObjectType = attribute.MemberTypeInfo;
                      foreach (object obj in ncoc) {
                        var value = attribute.GetValue(obj);
                        if (value != null) {
                          if (memberNonPersistentObjectCollection == null) {
                            memberNonPersistentObjectCollection = new NonPersistentObjectCollection(attribute.MemberTypeInfo);
                          }
                          memberNonPersistentObjectCollection.Add(value);
                        }
                      }
                    }
                    if (!exists && memberNonPersistentObjectCollection != null) {
                      infoToValidateInDictionary[memberType] = memberNonPersistentObjectCollection;
                    }
                  }
                }
              }
              if (modelObjectType.ValidationRules.Length > 0) {
                if (!infoToValidateInDictionary.TryGetValue(modelObjectType.Source.Type, out var nonPersistentObjects)) {
                  nonPersistentObjects = new NonPersistentObjectCollection(modelObjectType);
                  infoToValidateInDictionary[modelObjectType.Source.Type] = nonPersistentObjects;
                }
                nonPersistentObjects.AddRange(ncoc);
              }
            }
          }
          if (infoToValidateInDictionary.Count > 0) {
            foreach (NonPersistentObjectCollection objectsToValidate in infoToValidateInDictionary.Values) {
              foreach (ValidationRule rule in objectsToValidate.TypeInfo.ValidationRules) {
                if (rule.RuleType != ValidationRuleType.RuleUnique) {
                  foreach (object obj in objectsToValidate) {
                    if (sessionSnapshot.IsNested) {
                      INestedValidation nestedValidation = obj as INestedValidation;
                      if (nestedValidation != null && !nestedValidation.IsNestedValidationEnabled()) {
                        continue;
                      }
                    }
                    // The rule target type comes from the collection's type info, since
                    // non-persistent objects have no XPO ClassInfo.
                    RuleSetValidationResultItem itemResult = ValidateRuleInternal(objectsToValidate.TypeInfo.Source.Type, obj, validationContext, rule);
                    if (itemResult != null) {
                      dataObjectsValidationResults.Add(itemResult);
                    }
                  }
                }
              }
            }
          }
          // Keeps items whose outcome is Information or higher by enum value; the same threshold
          // is used for unique-rule results.
          if (dataObjectsValidationResults.Count > 0) {
            AddResultItems(result, dataObjectsValidationResults, ValidationOutcome.Information);
          }
          // Deleted objects are registered only for unique rules that already have a context from
          // saved objects; with nothing saved for a rule, its deletions are ignored.
          if (sessionSnapshot.PersistentObjectsToDelete.Count > 0) {
            foreach (PersistentObjectCollection pocList in sessionSnapshot.PersistentObjectsToDelete.Values) {
              if (pocList.Count > 0 && pocList.TypeInfo.ValidationRules.Length > 0) {
                foreach (ValidationRule rule in pocList.TypeInfo.ValidationRules) {
                  if (rule.RuleType == ValidationRuleType.RuleUnique &&
                      rule is ValidationUniqueRule uniqueRule &&
                      uniqueRuleValidationContextDictionary.TryGetValue(uniqueRule, out var uniqueRuleValidationContext)) {
                    foreach (ElrivioBaseObject obj in pocList) {
                      uniqueRuleValidationContext.AddPersistentObjectToDelete(rule.TargetTypeInfo, obj);
                    }
                  }
                }
              }
            }
          }
          // Runs after the per-object rules but before the unique checks, so it is skipped when
          // those rules already produced an error; unique-rule errors don't prevent it.
          if (includeCheckModel && result.ValidationOutcome != ValidationOutcome.Error && codeExtendedList.Count > 0) {
            foreach (ICodeExtendedValidation cev in codeExtendedList) {
              cev.ExecuteCodeExtendedValidation();
            }
          }
          // A context uses its flat object list when it has one, otherwise its per-type
          // dictionary, one check per type with that type's deletions.
          if (uniqueRuleValidationContextDictionary != null && uniqueRuleValidationContextDictionary.Count > 0) {
            foreach (UniqueRuleValidationContext uniqueRuleValidationContext in uniqueRuleValidationContextDictionary.Values) {
              if (uniqueRuleValidationContext.ObjectsToValidateCount > 0) {
                if (HasUniqueRuleObjectsToValidate(uniqueRuleValidationContext.Rule, uniqueRuleValidationContext.ObjectsToValidate)) {
                  Type uniqueTargetEntityType = uniqueRuleValidationContext.Rule.TargetTypeInfo.Source.Type;
                  ReadOnlyCollection<RuleSetValidationResultItem> uniqueRuleValidationResults = ValidateUniqueRule(uniqueRuleValidationContext,
                      uniqueTargetEntityType, uniqueRuleValidationContext.ObjectsToValidate, uniqueRuleValidationContext.ObjectsToDelete);
                  if (uniqueRuleValidationResults != null) {
                    AddResultItems(result, uniqueRuleValidationResults, ValidationOutcome.Information);
                    // The first unique rule that reports results ends the loop over all contexts,
                    // so later unique rules are not evaluated in this run.
                    break;
                  }
                }
              } else {
                if (uniqueRuleValidationContext.ObjectsToValidateInDictionaryCount > 0) {
                  foreach (KeyValuePair<Type, List<ElrivioBaseObject>> kvp in uniqueRuleValidationContext.ObjectsToValidateInDictionary) {
                    if (HasUniqueRuleObjectsToValidate(uniqueRuleValidationContext.Rule, kvp.Value)) {
                      List<ElrivioBaseObject> objectsToDelete = null;
                      // A type with nothing to delete gets an empty list, so every stored row of
                      // that type counts as a possible duplicate.
                      if (!uniqueRuleValidationContext.ObjectsToDeleteInDictionary.TryGetValue(kvp.Key, out objectsToDelete)) {
                        objectsToDelete = new List<ElrivioBaseObject>();
                      }
                      ReadOnlyCollection<RuleSetValidationResultItem> uniqueRuleValidationResults = ValidateUniqueRule(uniqueRuleValidationContext,
                          kvp.Key, kvp.Value, objectsToDelete);
                      if (uniqueRuleValidationResults != null) {
                        AddResultItems(result, uniqueRuleValidationResults, ValidationOutcome.Information);
                        // This break leaves only the loop over types of the current context; the
                        // remaining contexts are still checked.
                        break;
                      }
                    }
                  }
                }
              }
            }
          }
        } finally {
          // Cleanup also runs when validation throws; a rule can get CleanupAfterValidation from
          // several of these loops when its type appears in more than one set.
          foreach (var poc in sessionSnapshot.PersistentObjectsToSave.Values) {
            foreach (ValidationRule rule in poc.TypeInfo.ValidationRules) {
              rule.CleanupAfterValidation();
            }
          }
          foreach (var validatedObjects in infoToValidate.Values) {
            foreach (ValidationRule rule in validatedObjects.TypeInfo.ValidationRules) {
              rule.CleanupAfterValidation();
            }
          }
          foreach (var validatedNonPersistentObjects in infoToValidateInDictionary.Values) {
            foreach (ValidationRule rule in validatedNonPersistentObjects.TypeInfo.ValidationRules) {
              rule.CleanupAfterValidation();
            }
          }
          if (uniqueRuleValidationContextDictionary != null) {
            foreach (ValidationUniqueRule rule in uniqueRuleValidationContextDictionary.Keys) {
              rule.CleanupAfterValidation();
            }
            // The contexts hold object lists, so they are cleared once their rules are cleaned up.
            uniqueRuleValidationContextDictionary.Clear();
          }
        }

        // Handlers see the result before any throw; setting Handled on the args suppresses the
        // exception below.
        using (SessionValidatedArgs args = new SessionValidatedArgs(result, trigger)) {
          ElrivioUnitOfWork.TriggerSessionValidatedEvent(args);
          args.ExecuteRegisteredActions();
          if (!args.Handled && throwExceptionIfInvalid && result.ValidationOutcome == ValidationOutcome.Error) {
            // For targets whose name property is a persistent alias, the current name is cached on
            // the object before the throw.
            foreach (RuleSetValidationResultItem item in result.Results) {
              ElrivioBaseObject obj = item.Target as ElrivioBaseObject;
              if (obj != null && obj.TypeInfo.NameProperty != null && obj.TypeInfo.NameProperty.IsPersistentAlias) {
                obj.ElrivioObjectMetadata.SetCachedNamedAlias(obj.TypeInfo.NameProperty.GetValue(obj) as string);
              }
            }
            // A configured producer supplies the exception thrown for the result; otherwise an
            // ExtendedValidationException carries it.
            if (SessionOptions.HasCustomValidationExceptionProducer) {
              throw SessionOptions.CustomValidationExceptionProducer(result);
            } else {
              throw new ExtendedValidationException(result);
            }
          }
        }
        // Reached for valid results and for invalid ones when throwing is off or the event was
        // handled.
        return result;
      }
    }

    /// <summary>
    /// Compares by the enum's integer values, e.g. with Information as the minimum, items below
    /// Information are dropped.
    /// </summary>
    private void AddResultItems(RuleSetValidationResult result, IEnumerable<RuleSetValidationResultItem> items, ValidationOutcome minimalValidationOutcome) {
      result.AddResults(items.Where(x => (int)x.ValidationOutcome >= (int)minimalValidationOutcome));
    }

    /// <summary>
    /// Validates only the given objects, through a snapshot built from them, and reports the Custom
    /// trigger to SessionValidated handlers.
    /// </summary>
    internal RuleSetValidationResult ValidateTargetObjects(IEnumerable<object> targetObjects, string validationContext, bool throwExceptionIfInvalid, bool includeAggregatedObjects,
        bool includeCheckModel, ValidationResultType minimalValidationResultType) {
      SessionSnapshot snapshot = SessionSnapshot.Create(ElrivioUnitOfWork, targetObjects);
      return ValidateInternal(snapshot, ValidationRequestTrigger.Custom, validationContext, throwExceptionIfInvalid, includeAggregatedObjects, includeCheckModel, minimalValidationResultType);
    }

    /// <summary>
    /// Builds a snapshot of the whole unit of work; in this signature includeCheckModel comes
    /// before includeAggregatedObjects, and they are passed on in ValidateInternal's order.
    /// </summary>
    internal RuleSetValidationResult ValidatePersistentObjectsToSave(string validationContext, bool throwExceptionIfInvalid, bool includeCheckModel, bool includeAggregatedObjects,
        ValidationResultType minimalValidationResultType) {
      SessionSnapshot snapshot = SessionSnapshot.Create(ElrivioUnitOfWork);
      return ValidateInternal(snapshot, ValidationRequestTrigger.Custom, validationContext, throwExceptionIfInvalid, includeAggregatedObjects, includeCheckModel, minimalValidationResultType);
    }

    /// <summary>
    /// Commit validation always throws on error and includes aggregated members and code-extended
    /// checks, with Error as the minimal result type.
    /// </summary>
    internal void ValidatePersistentObjectsOnCommit(SessionSnapshot snapshot, string validationContext) {
      ValidateInternal(snapshot, ValidationRequestTrigger.Commit, validationContext, true, true, true, ValidationResultType.Error);
    }
    #endregion ValidateInternal

    #region UniqueValidation
    /// <summary>
    /// True when the rule has target members and at least one object is new or changed one of them;
    /// an empty or null list yields false.
    /// </summary>
    private bool HasUniqueRuleObjectsToValidate(ValidationUniqueRule rule, List<ElrivioBaseObject> objectsToSave) {
      bool hasUniqueRuleObjectsToValidate = false;
      if (rule.TargetMembers != null && rule.TargetMembers.Length > 0 && objectsToSave != null && objectsToSave.Count > 0) {
        for (int i = 0; i < objectsToSave.Count; i++) {
          var obj = objectsToSave[i];
          if (IsMarkedForUniqueValidation(rule, obj)) {
            hasUniqueRuleObjectsToValidate = true;
            // Setting i to Count ends the loop at the first match.
            i = objectsToSave.Count;
          }
        }
      }
      return hasUniqueRuleObjectsToValidate;
    }

    /// <summary>
    /// New objects always need the check; existing ones only when they implement IChangedProperties
    /// and report a change to a target member, nested sessions included.
    /// </summary>
    private bool IsMarkedForUniqueValidation(ValidationUniqueRule rule, ElrivioBaseObject obj) {
      bool isMarkedToValidate = false;
      if (obj.IsNewObject) {
        isMarkedToValidate = true;
      } else {
        if (rule.TargetMembers.Length > 0) {
          if (obj is IChangedProperties changedHolder) {
            isMarkedToValidate = changedHolder.Changes.AnyPropertyChangedIncludingNestedSessions(rule.TargetMembers.Select(x => x.Source.Name).ToArray());
          }
        }
      }
      return isMarkedToValidate;
    }

    /// <summary>
    /// Two phases: duplicates among the pending objects, then duplicates against stored rows.
    /// Returns the first phase's items on error, otherwise the second's on error, otherwise null.
    /// </summary>
    private ReadOnlyCollection<RuleSetValidationResultItem> ValidateUniqueRule(UniqueRuleValidationContext validationContext, Type targetType, List<ElrivioBaseObject> objectsToSave, List<ElrivioBaseObject> objectsToDelete) {
      // Cleared first because the per-type loop in ValidateInternal calls this repeatedly with the
      // same context.
      validationContext.ValueMetadataDictionary.Clear();
      List<CriteriaOperatorBatch> ramDatabaseOperandList = new List<CriteriaOperatorBatch>();
      List<RuleSetValidationResultItem> resultList = new List<RuleSetValidationResultItem>();

      #region CurrentUnitOfWork (Current Operations)
      var result = ValidateAgainstCurrentUnitOfWork(validationContext.Rule, validationContext, objectsToSave, targetType, out var resultBatch);
      if (result.ValidationOutcome == ValidationOutcome.Error) {
        return result.Results;
      }
      // The batches from the in-memory phase hold one criteria piece per distinct value
      // combination and become the database filters.
      ramDatabaseOperandList.AddRange(resultBatch);
      #endregion CurrentUnitOfWork (Current Operations)

      #region Communication with database
      result = ValidateAgainstDatabase(validationContext.ContextIdentifier, validationContext, validationContext.Rule, targetType, ramDatabaseOperandList, objectsToDelete);
      if (result.ValidationOutcome == ValidationOutcome.Error) {
        return result.Results;
      }
      #endregion Communication with database

      return null;
    }

    #region ValidateAgainstCurrentUnitOfWork
    /// <summary>
    /// For each object, each target member yields a string id, a display name and a criteria piece.
    /// Single-member rules produce bare operands for an IN list; multi-member rules produce one
    /// equality per member, ANDed per object. Example: a rule on Code and Country with Code "A1"
    /// and a stored Country with key 7 gives ids ["A1","7"] and Code = 'A1' AND Country.&lt;key&gt;
    /// = 7.
    /// </summary>
    private RuleSetValidationResult ValidateAgainstCurrentUnitOfWork(ValidationUniqueRule rule, UniqueRuleValidationContext validationContext, List<ElrivioBaseObject> objectsToSave, Type targetType,
        out IEnumerable<CriteriaOperatorBatch> resultBatch) {
      RuleSetValidationResult result = new RuleSetValidationResult();
      bool containsNullFlag = false;
      foreach (ElrivioBaseObject objectToSave in objectsToSave) {
        UniqueRuleValueMetadata metadata = new UniqueRuleValueMetadata(objectToSave);
        List<CriteriaOperator> innerCOList = new List<CriteriaOperator>();
        bool singlePropertyRule = rule.TargetMembers.Length == 1;
        foreach (ElrivioMemberInfo mi in rule.TargetMembers) {
          object value = mi.GetValue(objectToSave);
          string objectId = null;
          string valueName = null;
          CriteriaOperator co = null;
          if (value == null) {
            // A null in a single-member rule adds no operand; containsNullFlag makes the database
            // query add an IS NULL test instead.
            if (!singlePropertyRule) {
              co = CriteriaOperator.Parse(string.Format("{0} IS NULL", mi.Source.Name));
            }
            objectId = "NULL";
            valueName = objectId;
            containsNullFlag |= singlePropertyRule;
          } else if (mi.MemberTypeInfo != null) {
            if (mi.MemberTypeInfo.IsPersistent) {
              ElrivioBaseObject bo = value as ElrivioBaseObject;
              if (bo == null) {
                throw new InvalidOperationException("Every persistent object must inherit from ElrivioBaseObject!");
              }
              // A referenced object that isn't stored yet can't match stored rows, so it is
              // identified by its session identifier and adds no criteria piece.
              if (bo.IsNewObject) {
                objectId = bo.ElrivioObjectMetadata.SessionIdentificator.ToString();
              } else {
                string propertyName = mi.Name + "." + bo.ClassInfo.KeyProperty.Name;
                object objectKeyValue = bo.ClassInfo.KeyProperty.GetValue(value);
                if (singlePropertyRule) {
                  co = new OperandValue(objectKeyValue);
                } else {
                  co = new BinaryOperator(propertyName, objectKeyValue);
                }
                objectId = objectKeyValue.ToString();
              }
            } else {
              // Values of BusinessModelType are compared by Key and shown by their translation.
              BusinessModelType businessType = value as BusinessModelType;
              if (businessType != null) {
                objectId = businessType.Key.ToString();
                valueName = businessType.GetTranslation();
                if (singlePropertyRule) {
                  co = new OperandValue(businessType.Key);
                } else {
                  co = new BinaryOperator(mi.Name, businessType.Key);
                }
              }
            }
          } else {
            // The criteria piece uses the original DateTime, while the id uses its UTC string.
            if (value is DateTime) {
              DateTime dateTimeValue = (DateTime)value;
              DateTime dateTimeValueUtc = dateTimeValue.ToUniversalTime();
              if (singlePropertyRule) {
                co = new OperandValue(dateTimeValue);
              } else {
                co = new BinaryOperator(mi.Source.Name, dateTimeValue);
              }
              objectId = dateTimeValueUtc.ToString();
            } else {
              if (singlePropertyRule) {
                co = new OperandValue(value);
              } else {
                co = new BinaryOperator(mi.Source.Name, value);
              }
              objectId = value.ToString();
              valueName = objectId;
            }
          }
          if (co != null) {
            innerCOList.Add(co);
          }
          // Values that match none of the branches above, such as non-persistent references other
          // than BusinessModelType, get a generic string id.
          if (objectId == null) {
            objectId = ObjectExtension.GetObjectStringIdentification(value, true);
          }
          // A null value already has "NULL" as its name here, so ToString is only called on
          // non-null values.
          if (valueName == null) {
            valueName = value.ToString();
          }
          metadata.PropertyValues.Add(objectId);
          metadata.PropertyUserFriendlyValueNames.Add(valueName);
        }
        if (metadata.PropertyValues.Count > 0) {
          string identificator = metadata.GetPropertyValueIdentificator();
          // A second pending object with the same value combination is a duplicate; the error is
          // written once per combination, attached to the later object, while a custom message
          // template is filled from the first object.
          if (validationContext.ValueMetadataDictionary.TryGetValue(identificator, out UniqueRuleValueMetadata checkMetadata)) {
            //non-unique values already exists
            UniqueRuleValueMetadata nonUniqueMetadata = checkMetadata;
            if (!nonUniqueMetadata.IsResultWritten) {
              string message = rule.OriginalRule.Properties.CustomMessageTemplate;
              if (!string.IsNullOrWhiteSpace(message)) {
                message = RuleBase.GetValidationResultMessage(message, rule.OriginalRule, nonUniqueMetadata.TargetObject);
              } else {
                message = string.Format(LocalizationResource.PropertiesMustBeUniqueProperties0Values1,
                                        string.Join(", ", rule.TargetMembers.Select(x => XpoCache.FindTranslation(x.Owner.Source.Type, x.Source.Name))),
                                        string.Join(", ", nonUniqueMetadata.PropertyUserFriendlyValueNames));
              }
              // A new RuleUniqueValue with Save context and Error result type carries the message;
              // an identical message already in the result is not added again.
              if (!result.Results.Any(x => x.ErrorMessage == message)) {
                DevExpress.Persistent.Validation.RuleUniqueValue uniqueRule = new RuleUniqueValue(rule.OriginalRule.Id, ContextIdentifier.Save, targetType);
                uniqueRule.Properties.ResultType = ValidationResultType.Error;
                result.AddResult(new RuleSetValidationResultItem(objectToSave, ContextIdentifier.Save, uniqueRule, new RuleValidationResult(uniqueRule, ValidationState.Invalid, message)));
              } //avoid double error message generation
              nonUniqueMetadata.IsResultWritten = true;
            }
          } else {
            // Only the first object with a combination contributes criteria; with no pieces, as
            // for a null in a single-member rule, CriteriaOperator stays null and is left out of
            // the batches.
            if (innerCOList.Count == 1) {
              metadata.CriteriaOperator = innerCOList[0];
            } else if (innerCOList.Count > 1) {
              metadata.CriteriaOperator = CriteriaOperator.And(innerCOList);
            }
            validationContext.ValueMetadataDictionary[identificator] = metadata;
          }
        }
      }
      // Mit wenigen Parameter geht MSSQL besser um. Wenn aber nur 2300 Parameter verwendet werden dürfen, dann ist dies der bessere Wert.
      // https://github.com/DevExpress/XPO/pull/1174/files
      int maximumNumberOfParametersInQuery = 1800;
      // SessionOptions can only lower the limit, never raise it.
      if (SessionOptions.MaximumNumberOfParametersInQuery < maximumNumberOfParametersInQuery) {
        maximumNumberOfParametersInQuery = SessionOptions.MaximumNumberOfParametersInQuery;
      }
      // Each object uses one parameter per target member, e.g. 1800 with 7 members gives
      // ceil(257.14) = 258 objects per batch.
      int batchSize = (int)Math.Ceiling((float)maximumNumberOfParametersInQuery / rule.TargetMembers.Length);
      resultBatch = CriteriaOperatorBatch.CreateCriteriaOperatorBatch(validationContext.ValueMetadataDictionary.Values.Where(x => x.CriteriaOperator != null).Select(x => x.CriteriaOperator),
                    batchSize, containsNullFlag);
      return result;
    }
    #endregion ValidateAgainstCurrentUnitOfWork

    #region ValidateAgainstDatabase
    /// <summary>
    /// Runs one XPView query per batch on the target type, combines the batch filter with the
    /// rule's own target criteria, and reports rows whose values match a pending object other than
    /// the row itself.
    /// </summary>
    private RuleSetValidationResult ValidateAgainstDatabase(ValidationContextIdentifier validationContextIdentifier, UniqueRuleValidationContext validationContext, ValidationUniqueRule rule,
        Type targetType, IEnumerable<CriteriaOperatorBatch> operatorBatchList, IEnumerable<ElrivioBaseObject> deletedObjects) {
      RuleSetValidationResult result = new RuleSetValidationResult();
      string keyPropertyName = rule.TargetTypeInfo.Source.KeyMember.Name;
      // Keys of objects being deleted in this unit of work, as strings; rows with these keys are
      // ignored because they are going away.
      HashSet<string> deletedObjectsSet = deletedObjects != null ? new HashSet<string>(deletedObjects.Select(x => x.ClassInfo.KeyProperty.GetValue(x).ToString())) : new HashSet<string>();
      CriteriaOperator staticFilter = rule.GetTargetCriteria();
      foreach (var operatorBatch in operatorBatchList) {
        using (XPView view = new XPView(ElrivioUnitOfWork.UnitOfWork, targetType)) {
          CriteriaOperator complexFilter = null;
          // Single-member batches become an IN list, ORed with IS NULL when the batch carries the
          // null flag, or only IS NULL when it has no operands; multi-member batches OR their AND
          // groups.
          if (rule.TargetMembers.Length == 1) {
            if (operatorBatch.Operators.Count > 0) {
              if (operatorBatch.HasNullOperator) {
                complexFilter = CriteriaOperator.Or(new NullOperator(rule.TargetMembers[0].Name), new InOperator(new OperandProperty(rule.TargetMembers[0].Name), operatorBatch.Operators));
              } else {
                complexFilter = new InOperator(new OperandProperty(rule.TargetMembers[0].Name), operatorBatch.Operators);
              }
            } else if (operatorBatch.HasNullOperator) {
              complexFilter = new NullOperator(rule.TargetMembers[0].Name);
            }
          } else {
            complexFilter = CriteriaOperator.Or(operatorBatch.Operators);
          }
          // Genereller Filter mit UND verknüpfen
          if (staticFilter != null) {
            view.Criteria = CriteriaOperator.And(staticFilter, complexFilter);
          } else {
            view.Criteria = complexFilter;
          }
          // Loads the key plus one column per target member; references are loaded as their key
          // path so they compare with the key ids built from pending objects.
          view.AddProperty(keyPropertyName, keyPropertyName, true, true, SortDirection.None);
          foreach (ElrivioMemberInfo targetMember in rule.TargetMembers) {
            if (targetMember.Source.MemberTypeInfo != null && targetMember.Source.MemberTypeInfo.KeyMember != null) {
              string referenceKeyPath = targetMember.Source.Name + "." + targetMember.Source.MemberTypeInfo.KeyMember.Name;
              view.AddProperty(targetMember.Source.Name, referenceKeyPath, true, true, SortDirection.None);
            } else {
              view.AddProperty(targetMember.Source.Name, targetMember.Source.Name, true, true, SortDirection.None);
            }
          }
          string[] valueArray = new string[rule.TargetMembers.Length];
          int loadedObjectPacks = view.Count;
          foreach (ViewRecord record in view) {
            string keyValue = record[keyPropertyName].ToString();
            if (!deletedObjectsSet.Contains(keyValue)) {
              for (int i = 0; i < rule.TargetMembers.Length; i++) {
                string value = rule.TargetMembers[i].Source.Name;
                object entityStoreValue = record[value];
                // BusinessModelType values are reduced to Key, matching the ids built in
                // ValidateAgainstCurrentUnitOfWork.
                BusinessModelType businessType = entityStoreValue as BusinessModelType;
                if (businessType != null) {
                  valueArray[i] = businessType.Key.ToString();
                } else {
                  valueArray[i] = ObjectExtension.GetObjectStringIdentification(entityStoreValue, true);
                }
              }
              // The joined, lower-cased values are looked up among the keys stored for the pending
              // objects; a hit with a different TargetObjectId than this row's key means another
              // stored row already holds these values.
              string valueKey = string.Join(";", valueArray).ToLowerInvariant();
              if (validationContext.ValueMetadataDictionary.TryGetValue(valueKey, out UniqueRuleValueMetadata valueMetadata) && valueMetadata.TargetObjectId != keyValue) {
                string message = rule.OriginalRule.Properties.CustomMessageTemplate;
                if (!string.IsNullOrWhiteSpace(message)) {
                  message = RuleBase.GetValidationResultMessage(message, rule.OriginalRule, valueMetadata.TargetObject);
                } else {
                  message = string.Format(LocalizationResource.PropertiesMustBeUniqueProperties0Values1,
                                          string.Join(", ", rule.TargetMembers.Select(x => XpoCache.FindTranslation(x.Owner.Source.Type, x.Source.Name))),
                                          string.Join(", ", valueMetadata.PropertyUserFriendlyValueNames));
                }
                // One item per distinct message, attached to the pending object and tagged with
                // the context identifier's string.
                if (!result.Results.Any(x => x.ErrorMessage == message)) {
                  RuleValidationResult msg = new RuleValidationResult(rule.OriginalRule, ValidationState.Invalid, message);
                  RuleSetValidationResultItem item = new RuleSetValidationResultItem(valueMetadata.TargetObject, validationContextIdentifier.ToString(), rule.OriginalRule, msg);
                  result.AddResult(item);
                }
              }
            }
          }
        }
      }
      return result;
    }
    #endregion ValidateAgainstDatabase

    /// <summary>
    /// Returns null when the rule doesn't apply to the object in this context or its outcome is
    /// Skipped; otherwise an item tagged with the context string and the original rule.
    /// </summary>
    private RuleSetValidationResultItem ValidateRuleInternal(Type targetType, object obj, ValidationContextIdentifier validationContext, ValidationRule rule) {
      RuleValidationResult ruleValidationResult = null;
      if (rule.NeedToValidateRule(ElrivioUnitOfWork.ObjectSpace, obj, targetType, validationContext)) {
        ruleValidationResult = rule.Validate(ElrivioUnitOfWork.ObjectSpace, obj);
      }
      if (ruleValidationResult != null && ruleValidationResult.ValidationOutcome != ValidationOutcome.Skipped) {
        return new RuleSetValidationResultItem(obj, validationContext.ToString(), rule.OriginalRule, ruleValidationResult);
      }
      return null;
    }
    #endregion UniqueValidation
    #endregion Local Methods

    #region internal methods
    /// <summary>
    /// Independent of ValidateInternal: calls CheckSystemObjectManipulation with true for every
    /// ISystemObject in saved, deleted and non-persistent collections whose type reports the
    /// system-object interface; empty collections are skipped.
    /// </summary>
    internal void ValidateSystemObjectsManipulation(SessionSnapshot snapshot) {
      foreach (PersistentObjectCollection poList in snapshot.PersistentObjectsToSave.Values) {
        if (poList.Count > 0 && poList.TypeInfo.HasSystemObjectInterface) {
          foreach (ISystemObject obj in poList.OfType<ISystemObject>()) {
            obj.CheckSystemObjectManipulation(ElrivioUnitOfWork, true);
          }
        }
      }
      foreach (PersistentObjectCollection poList in snapshot.PersistentObjectsToDelete.Values) {
        if (poList.Count > 0 && poList.TypeInfo.HasSystemObjectInterface) {
          foreach (ISystemObject obj in poList.OfType<ISystemObject>()) {
            obj.CheckSystemObjectManipulation(ElrivioUnitOfWork, true);
          }
        }
      }
      foreach (NonPersistentObjectCollection noList in snapshot.NonPersistentObjectsToSave.Values) {
        if (noList.Count > 0 && noList.TypeInfo.HasSystemObjectInterface) {
          foreach (ISystemObject obj in noList.OfType<ISystemObject>()) {
            obj.CheckSystemObjectManipulation(ElrivioUnitOfWork, true);
          }
        }
      }
    }
    #endregion internal methods
  }
}
