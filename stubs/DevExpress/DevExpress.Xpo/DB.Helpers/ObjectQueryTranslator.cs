// Stands in for the part of DevExpress XPO that turns object queries into select statements (criteria over members into criteria over columns), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo.DB.Helpers
{
    /// <summary>
    /// Turns criteria over the members of a persistent class into criteria over columns, for a select of the rows of
    /// the class's root table (alias N0): a member path becomes a column, and the tables it passes through (a class's
    /// own table below the root, the table of a referenced class) are left-joined on their key; a reference compared
    /// with an object compares its key. What has no column form, or could fit other rows in SQL than in the
    /// evaluator (collections and their aggregates, non-persistent or converted members, up-casts, parent
    /// references, free joins, Not, comparisons other than of a column with a value of its kind, text order and
    /// patterns), throws <see cref="NotSupportedException"/>.
    /// </summary>
    internal sealed class ObjectQueryTranslator : ClientCriteriaVisitorBase
    {
        private const string RootAlias = "N0";
        private readonly XPClassInfo classInfo;
        private readonly Dictionary<string, string> aliases = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly List<XPClassInfo> classes = new List<XPClassInfo>();

        private ObjectQueryTranslator(XPClassInfo classInfo)
        {
            this.classInfo = classInfo;
            var root = classInfo.IdClass;
            Statement = new SelectStatement(root.Table, RootAlias);
            classes.Add(root);
            // a class with its own table below the root: its rows are those with a row in that table
            if (!ReferenceEquals(classInfo.TableOwner, root) && ReferenceEquals(classInfo.TableOwner, classInfo))
            {
                JoinTable("|" + classInfo.TableName, classInfo, KeyColumn(root, RootAlias), JoinType.Inner);
            }
        }

        private SelectStatement Statement { get; }

        /// <summary>Whether the statement reads the rows of the class alone (not those of sibling classes sharing its table).</summary>
        private bool ReadsClassAlone => ReferenceEquals(classInfo.TableOwner, classInfo);

        /// <summary>The SQL store of a session over a data layer (not of a nested unit of work); null for other stores.</summary>
        private static ConnectionProviderSql SqlStore(Session session)
        {
            return session.ParentSession == null && session.DataLayer is BaseDataLayer layer ? layer.ConnectionProvider as ConnectionProviderSql : null;
        }

        /// <summary>
        /// The select of the stored rows of the class (and the classes below it) that can fit the criteria, for a
        /// session over a SQL store: the parts of a top-level And that have a column form the store can write go to
        /// its WHERE (the session still tests the whole criteria on the objects it loads). Null for other stores, or
        /// when nothing of the criteria goes to SQL.
        /// </summary>
        public static SelectStatement Prepare(Session session, XPClassInfo classInfo, CriteriaOperator criteria, bool selectDeleted)
        {
            var provider = SqlStore(session);
            if (provider == null || ReferenceEquals(criteria, null) || classInfo.IdClass?.KeyProperty == null)
            {
                return null;
            }

            var translator = new ObjectQueryTranslator(classInfo);
            var parts = criteria is GroupOperator group && group.OperatorType == GroupOperatorType.And ? group.Operands.ToList() : new List<CriteriaOperator> { criteria };
            var conditions = new List<CriteriaOperator>();
            foreach (var part in parts.Where(p => !ReferenceEquals(p, null)))
            {
                try
                {
                    var condition = AsCondition(translator.Translate(session, part));
                    if (provider.CanFormat(condition))
                    {
                        conditions.Add(condition);
                    }
                }
                catch (NotSupportedException)
                {
                    // evaluated on the loaded objects only
                }
            }

            if (conditions.Count == 0 && translator.Statement.SubNodes.Count == 0)
            {
                return null;
            }

            translator.Statement.Condition = CriteriaOperator.And(conditions.Concat(translator.NotDeleted(selectDeleted)));
            session.EnsureSchema(translator.classes.ToArray());
            return translator.Statement;
        }

        /// <summary>
        /// The records of a grouped view, read with one grouped select (GROUP BY the group properties, the aggregates
        /// in SQL) for a session over a SQL store. Null when the store is not SQL or a part of the view has no SQL
        /// form; the view then groups the objects itself.
        /// </summary>
        public static List<object[]> SelectGroups(Session session, XPClassInfo classInfo, IList<ViewProperty> properties, CriteriaOperator criteria, CriteriaOperator groupCriteria, bool selectDeleted)
        {
            if (SqlStore(session) == null || classInfo.IdClass?.KeyProperty == null || properties.Any(p => !p.Group && !TopLevelAggregateFinder.Contains(p.Property)))
            {
                return null;
            }

            var translator = new ObjectQueryTranslator(classInfo);
            if (!translator.ReadsClassAlone)
            {
                return null;
            }

            try
            {
                var select = translator.Statement;
                foreach (var property in properties)
                {
                    var operand = translator.Translate(session, property.Property);
                    select.Operands.Add(operand);
                    if (property.Group)
                    {
                        select.GroupProperties.Add(operand);
                    }
                }

                select.Condition = CriteriaOperator.And(new[] { AsCondition(translator.Translate(session, criteria)) }.Concat(translator.NotDeleted(selectDeleted)));
                select.GroupCondition = translator.Translate(session, groupCriteria);
                session.EnsureSchema(translator.classes.ToArray());
                var rows = session.DataLayer.SelectData(select).ResultSet[0].Rows;
                return rows.Select(row => row.Values.Select((value, i) => translator.ViewValue(session, properties[i].Property, value)).ToArray()).ToList();
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        private CriteriaOperator Translate(Session session, CriteriaOperator criteria)
        {
            return Process(ReferenceKeyCriteriaPatcher.Patch(session, criteria, classInfo));
        }

        private IEnumerable<CriteriaOperator> NotDeleted(bool selectDeleted)
        {
            var gcRecord = classInfo.IdClass.GCRecordMember;
            if (!selectDeleted && gcRecord != null)
            {
                yield return new UnaryOperator(UnaryOperatorType.IsNull, new QueryOperand(gcRecord.MappingField, RootAlias, gcRecord.MappingFieldDBType));
            }
        }

        /// <summary>A value read for a view property: counts as numbers, member values (and aggregates of them) as the member holds them.</summary>
        private object ViewValue(Session session, CriteriaOperator property, object value)
        {
            var aggregate = property as AggregateOperand;
            if (value == null || aggregate?.AggregateType == Aggregate.Count)
            {
                return value == null ? null : (object)Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }

            var member = (aggregate == null || aggregate.AggregateType != Aggregate.Avg ? (aggregate?.AggregatedExpression ?? property) : null) is OperandProperty path ? Resolve(path.PropertyName) : null;
            return member != null ? session.ConvertFromStorage(member, value) : value;
        }

        private static QueryOperand KeyColumn(XPClassInfo classInfo, string alias)
        {
            var key = classInfo.IdClass.KeyProperty;
            return new QueryOperand(key.MappingField, alias, key.MappingFieldDBType);
        }

        /// <summary>The alias of the table joined for the path, joining it on its key the first time.</summary>
        private string JoinTable(string path, XPClassInfo owner, QueryOperand joinedKey, JoinType type)
        {
            if (!aliases.TryGetValue(path, out var alias))
            {
                alias = "N" + (aliases.Count + 1).ToString(CultureInfo.InvariantCulture);
                aliases[path] = alias;
                Statement.SubNodes.Add(new JoinNode(owner.Table, alias, type) { Condition = new BinaryOperator(KeyColumn(owner, alias), joinedKey, BinaryOperatorType.Equal) });
                classes.Add(owner);
            }

            return alias;
        }

        /// <summary>The last member of a path of stored members; null when the path does not resolve.</summary>
        private XPMemberInfo Resolve(string path)
        {
            XPMemberInfo member = null;
            var current = classInfo;
            foreach (var segment in path.Split('.'))
            {
                member = current?.FindMember(segment.Trim());
                current = member?.ReferenceType;
            }

            return member;
        }

        private QueryOperand Column(string path)
        {
            if (string.IsNullOrEmpty(path) || path.IndexOfAny(new[] { '^', '<' }) >= 0)
            {
                throw new NotSupportedException($"The property path '{path}' has no column form.");
            }

            var current = classInfo;
            var alias = RootAlias;
            var prefix = string.Empty;
            var segments = path.Split('.').Select(s => s.Trim()).ToArray();
            for (var i = 0; ; i++)
            {
                var member = current.FindMember(segments[i]);
                if (member == null || !member.IsPersistent || member.Converter != null)
                {
                    throw new NotSupportedException($"The member '{segments[i]}' of '{current.FullName}' has no column form.");
                }

                var tableOwner = current.PersistentChain.FirstOrDefault(c => c.StoredOwnMembers.Contains(member))?.TableOwner;
                var tableAlias = tableOwner == null || ReferenceEquals(tableOwner, current.IdClass) ? alias : JoinTable(prefix + "|" + tableOwner.TableName, tableOwner, KeyColumn(current, alias), JoinType.LeftOuter);
                var column = new QueryOperand(member.MappingField, tableAlias, member.MappingFieldDBType);
                var next = member.ReferenceType;
                if (i == segments.Length - 1 || (next != null && i == segments.Length - 2 && ReferenceEquals(next.FindMember(segments[i + 1]), next.IdClass?.KeyProperty)))
                {
                    // the key of a referenced object is the reference's own column
                    return column;
                }

                if (next?.IdClass?.KeyProperty == null)
                {
                    throw new NotSupportedException($"The member '{segments[i]}' of '{current.FullName}' is not a reference.");
                }

                prefix += "." + member.Name;
                alias = JoinTable(prefix, next.IdClass, column, JoinType.LeftOuter);
                current = next;
            }
        }

        private static bool IsText(CriteriaOperator operand) => operand is QueryOperand column ? column.ColumnType == DBColumnType.String : operand is OperandValue value && value.Value is string;

        /// <summary>A condition as every dialect writes it: a boolean column compared with true.</summary>
        private static CriteriaOperator AsCondition(CriteriaOperator condition)
        {
            if (condition is QueryOperand column)
            {
                return column.ColumnType == DBColumnType.Boolean ? new BinaryOperator(column, new OperandValue(true), BinaryOperatorType.Equal) : throw new NotSupportedException("Only a boolean column is a condition.");
            }

            return condition;
        }

        private static object KindOf(DBColumnType type) => type >= DBColumnType.Byte && type <= DBColumnType.UInt64 && type != DBColumnType.Char ? (object)"number" : type;

        /// <summary>
        /// Comparisons go to SQL between columns and values only, a value of the column's kind: SQL compares other
        /// operands with other rules than the evaluator, or fails on them.
        /// </summary>
        private static void CheckComparable(CriteriaOperator left, CriteriaOperator right)
        {
            var column = left as QueryOperand ?? right as QueryOperand;
            var value = (left as OperandValue ?? right as OperandValue)?.Value;
            if (!(left is QueryOperand || left is OperandValue) || !(right is QueryOperand || right is OperandValue)
                || (column != null && value != null && column.ColumnType != DBColumnType.Unknown && !Equals(KindOf(column.ColumnType), KindOf(DBColumn.GetColumnType(value.GetType())))))
            {
                throw new NotSupportedException("Only a column compared with a value of its kind goes to SQL.");
            }
        }

        protected override CriteriaOperator Visit(OperandProperty theOperand) => Column(theOperand.PropertyName);

        protected override CriteriaOperator Visit(OperandValue theOperand)
        {
            if (theOperand.Value is PersistentBase persistent)
            {
                return new OperandValue(Session.NormalizeKey(persistent.ClassInfo, persistent.ClassInfo.GetId(persistent)));
            }

            return theOperand.Value == null || DBColumn.GetColumnType(theOperand.Value.GetType()) != DBColumnType.Unknown ? theOperand : throw new NotSupportedException("The value has no column type.");
        }

        protected override CriteriaOperator Visit(BinaryOperator theOperator)
        {
            var result = (BinaryOperator)base.Visit(theOperator);
            var type = result.OperatorType;
            if (type <= BinaryOperatorType.Like)
            {
                CheckComparable(result.LeftOperand, result.RightOperand);
                if (type != BinaryOperatorType.Equal && type != BinaryOperatorType.NotEqual && (IsText(result.LeftOperand) || IsText(result.RightOperand)))
                {
                    throw new NotSupportedException("Text order and patterns follow the database's collation.");
                }
            }

            return result;
        }

        protected override CriteriaOperator Visit(InOperator theOperator)
        {
            var result = (InOperator)base.Visit(theOperator);
            foreach (var operand in result.Operands)
            {
                CheckComparable(result.LeftOperand, operand);
            }

            return result;
        }

        protected override CriteriaOperator Visit(BetweenOperator theOperator)
        {
            var result = (BetweenOperator)base.Visit(theOperator);
            CheckComparable(result.TestExpression, result.BeginExpression);
            CheckComparable(result.TestExpression, result.EndExpression);
            if (IsText(result.TestExpression) || IsText(result.BeginExpression))
            {
                throw new NotSupportedException("Text order follows the database's collation.");
            }

            return result;
        }

        protected override CriteriaOperator Visit(GroupOperator theOperator)
        {
            return new GroupOperator(theOperator.OperatorType, theOperator.Operands.Select(o => AsCondition(Process(o))));
        }

        protected override CriteriaOperator Visit(UnaryOperator theOperator)
        {
            if (theOperator.OperatorType == UnaryOperatorType.Not && !(theOperator.Operand is UnaryOperator inner && inner.OperatorType == UnaryOperatorType.IsNull))
            {
                // SQL leaves a negated comparison with null unknown, the evaluator makes it true
                throw new NotSupportedException("Not has other null rules in SQL.");
            }

            return base.Visit(theOperator);
        }

        protected override CriteriaOperator Visit(AggregateOperand theOperand)
        {
            if (!theOperand.IsTopLevel || !ReferenceEquals(theOperand.Condition, null))
            {
                throw new NotSupportedException("Aggregates over collections have no column form.");
            }

            return new AggregateOperand(null, Process(theOperand.AggregatedExpression), theOperand.AggregateType, null);
        }

        protected override CriteriaOperator Visit(JoinOperand theOperand) => throw new NotSupportedException("Free joins have no column form.");
    }
}
