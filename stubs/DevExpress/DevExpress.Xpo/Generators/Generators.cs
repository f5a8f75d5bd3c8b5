// Stands in for DevExpress.Xpo.Generators (the statement generators of DevExpress XPO), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo.Generators
{
    /// <summary>State shared by the statements generated for one batch: the session they are generated for.</summary>
    public class BatchWideDataHolder4Modification
    {
        public BatchWideDataHolder4Modification(Session session)
        {
            Session = session;
        }

        public Session Session { get; }
    }

    /// <summary>The criteria a statement generator applies to the objects of a class.</summary>
    public class ObjectGeneratorCriteriaSet
    {
        private ObjectGeneratorCriteriaSet(CriteriaOperator criteria)
        {
            CommonCriteria = criteria;
        }

        public CriteriaOperator CommonCriteria { get; }

        public static ObjectGeneratorCriteriaSet GetCommonCriteriaSet(CriteriaOperator criteria) => new ObjectGeneratorCriteriaSet(criteria);
    }

    /// <summary>Generates the statements that delete the stored records of a class that fit a criteria.</summary>
    public static class DeleteQueryGenerator
    {
        /// <summary>
        /// DELETE statements for every table of the class hierarchy, removing the stored records (of the class and
        /// the classes below it) that fit the criteria. The criteria is computed over the stored objects as the
        /// batch's session reads them; the statements name the matching keys.
        /// </summary>
        public static List<ModificationStatement> GenerateDelete(XPClassInfo classInfo, ObjectGeneratorCriteriaSet criteriaSet, BatchWideDataHolder4Modification batchWideData)
        {
            var session = batchWideData?.Session ?? throw new ArgumentNullException(nameof(batchWideData));
            var root = classInfo.IdClass ?? throw new InvalidOperationException($"The class '{classInfo.FullName}' is not persistent.");
            var keyMember = root.KeyProperty ?? throw new Exceptions.KeyPropertyAbsentException(root.FullName);
            var objects = session.QueryObjects(classInfo, criteriaSet?.CommonCriteria, null, 0, 0, false, false, false, null);
            var keys = objects.Select(o => new OperandValue(Session.NormalizeKey(root, root.GetId(o)))).ToArray();
            var result = new List<ModificationStatement>();
            if (keys.Length == 0)
            {
                return result;
            }

            var owners = session.Dictionary.Classes.OfType<XPClassInfo>()
                .Where(c => c.IsPersistent && ReferenceEquals(c.IdClass, root) && c.IsAssignableTo(classInfo))
                .SelectMany(c => c.PersistentChain)
                .Select(c => c.TableOwner)
                .Distinct()
                .OrderBy(c => ReferenceEquals(c, root) ? 1 : 0)
                .ToList();
            foreach (var owner in owners)
            {
                result.Add(new DeleteStatement(owner.Table, "N0")
                {
                    Condition = new InOperator(new QueryOperand(keyMember.MappingField, "N0"), keys)
                });
            }

            return result;
        }
    }
}
