using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xpo.DB
{
    /// <summary>
    /// Objects that one unique rule checks during one validation run, and the value combinations
    /// already seen. Objects of a persistent rule target type are checked together through that
    /// type; otherwise each object type is checked on its own.
    /// </summary>
    public class UniqueRuleValidationContext
    {
        private readonly HashSet<ElrivioBaseObject> _objectsToValidateSet = new HashSet<ElrivioBaseObject>();
        private readonly HashSet<ElrivioBaseObject> _objectsToDeleteSet = new HashSet<ElrivioBaseObject>();

        public ValidationContextIdentifier ContextIdentifier { get; }

        public ValidationUniqueRule Rule { get; }

        /// <summary>
        /// Keyed by the joined, lower-cased property values of an object.
        /// </summary>
        public Dictionary<string, UniqueRuleValueMetadata> ValueMetadataDictionary { get; } = new Dictionary<string, UniqueRuleValueMetadata>();

        public List<ElrivioBaseObject> ObjectsToValidate { get; } = new List<ElrivioBaseObject>();

        public List<ElrivioBaseObject> ObjectsToDelete { get; } = new List<ElrivioBaseObject>();

        public Dictionary<Type, List<ElrivioBaseObject>> ObjectsToValidateInDictionary { get; } = new Dictionary<Type, List<ElrivioBaseObject>>();

        public Dictionary<Type, List<ElrivioBaseObject>> ObjectsToDeleteInDictionary { get; } = new Dictionary<Type, List<ElrivioBaseObject>>();

        public int ObjectsToValidateCount => ObjectsToValidate.Count;

        public int ObjectsToValidateInDictionaryCount => ObjectsToValidateInDictionary.Count;

        public UniqueRuleValidationContext(ValidationContextIdentifier contextIdentifier, ValidationUniqueRule rule)
        {
            ContextIdentifier = contextIdentifier;
            Rule = rule;
        }

        /// <summary>
        /// An object added twice is kept once.
        /// </summary>
        public void AddPersistentObjectToValidate(ElrivioTypeInfo targetTypeInfo, ElrivioBaseObject obj)
        {
            if (_objectsToValidateSet.Add(obj))
            {
                Add(targetTypeInfo, obj, ObjectsToValidate, ObjectsToValidateInDictionary);
            }
        }

        public void AddPersistentObjectToDelete(ElrivioTypeInfo targetTypeInfo, ElrivioBaseObject obj)
        {
            if (_objectsToDeleteSet.Add(obj))
            {
                Add(targetTypeInfo, obj, ObjectsToDelete, ObjectsToDeleteInDictionary);
            }
        }

        private static void Add(ElrivioTypeInfo targetTypeInfo, ElrivioBaseObject obj, List<ElrivioBaseObject> list, Dictionary<Type, List<ElrivioBaseObject>> dictionary)
        {
            if (targetTypeInfo.IsPersistent)
            {
                list.Add(obj);
            }
            else
            {
                Type objectType = obj.ClassInfo.ClassType;
                if (!dictionary.TryGetValue(objectType, out var objects))
                {
                    objects = new List<ElrivioBaseObject>();
                    dictionary[objectType] = objects;
                }

                objects.Add(obj);
            }
        }
    }
}
