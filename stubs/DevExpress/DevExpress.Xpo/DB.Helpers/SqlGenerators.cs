// Stands in for DevExpress.Xpo.DB.Helpers (the SQL generators of DevExpress XPO), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DevExpress.Data.Db;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo.DB.Helpers
{
    /// <summary>
    /// Writes the SQL of statement criteria through a provider's formatter: columns, values as parameters,
    /// operators and functions in the provider's dialect.
    /// </summary>
    public abstract class BaseSqlGenerator : IClientCriteriaVisitor<string>
    {
        private readonly Dictionary<OperandValue, string> parameterNames = new Dictionary<OperandValue, string>();

        protected BaseSqlGenerator(ISqlGeneratorFormatter formatter)
        {
            Formatter = formatter ?? throw new ArgumentNullException(nameof(formatter));
        }

        protected ISqlGeneratorFormatter Formatter { get; }

        protected QueryParameterCollection QueryParameters { get; } = new QueryParameterCollection();

        protected List<string> QueryParameterNames { get; } = new List<string>();

        /// <summary>Whether table aliases are quoted like identifiers.</summary>
        protected bool EnableNodeAliasEscaping { get; private set; }

        public void SetEnableNodeAliasEscaping(bool enable) => EnableNodeAliasEscaping = enable;

        protected string FormatAlias(string alias)
        {
            if (string.IsNullOrEmpty(alias) || !EnableNodeAliasEscaping)
            {
                return alias;
            }

            return Formatter.FormatColumn(alias).Trim();
        }

        /// <summary>The SQL of a criteria; null stays null.</summary>
        public virtual string Process(CriteriaOperator operand)
        {
            return ReferenceEquals(operand, null) ? null : operand.Accept(this);
        }

        protected string ProcessParameter(object parameter)
        {
            return parameter is CriteriaOperator criteria ? Process(criteria) : Process(new OperandValue(parameter));
        }

        public virtual string Visit(OperandValue theOperand)
        {
            // a null goes without a type, so each one is a parameter of its own: one shared by columns of
            // different types is refused by the database
            if (theOperand.Value == null || !parameterNames.TryGetValue(theOperand, out var name))
            {
                var create = true;
                name = Formatter.GetParameterName(theOperand, QueryParameters.Count, ref create);
                if (create)
                {
                    QueryParameters.Add(theOperand);
                    QueryParameterNames.Add(name);
                }

                parameterNames[theOperand] = name;
            }

            return name;
        }

        public virtual string Visit(OperandProperty theOperand)
        {
            if (theOperand is QueryOperand column)
            {
                return Formatter.FormatColumn(Formatter.ComposeSafeColumnName(column.ColumnName), FormatAlias(column.NodeAlias));
            }

            return Formatter.FormatColumn(Formatter.ComposeSafeColumnName(theOperand.PropertyName));
        }

        public virtual string Visit(BinaryOperator theOperator) => Formatter.FormatBinary(theOperator.OperatorType, Process(theOperator.LeftOperand), Process(theOperator.RightOperand));

        public virtual string Visit(UnaryOperator theOperator) => BaseFormatterHelper.DefaultFormatUnary(theOperator.OperatorType, Process(theOperator.Operand));

        public virtual string Visit(GroupOperator theOperator)
        {
            var parts = theOperator.Operands.Select(Process).Where(p => p != null).ToList();
            if (parts.Count == 0)
            {
                return null;
            }

            return "(" + string.Join(theOperator.OperatorType == GroupOperatorType.And ? " and " : " or ", parts) + ")";
        }

        public virtual string Visit(InOperator theOperator)
        {
            // an empty list matches nothing (SQL has no "in ()"); "not" around it then matches everything
            if (theOperator.Operands.Count == 0)
            {
                return "(1=0)";
            }

            return Process(theOperator.LeftOperand) + " in (" + string.Join(",", theOperator.Operands.Select(Process)) + ")";
        }

        public virtual string Visit(BetweenOperator theOperator)
        {
            return "(" + Process(theOperator.TestExpression) + " between " + Process(theOperator.BeginExpression) + " and " + Process(theOperator.EndExpression) + ")";
        }

        public virtual string Visit(FunctionOperator theOperator)
        {
            var operands = theOperator.Operands.Cast<object>().ToArray();
            if ((theOperator.OperatorType == FunctionOperatorType.Custom || theOperator.OperatorType == FunctionOperatorType.CustomNonDeterministic) && operands.Length > 0 && operands[0] is OperandValue name && name.Value is string functionName)
            {
                operands[0] = functionName;
            }

            return Formatter.FormatFunction(ProcessParameter, theOperator.OperatorType, operands);
        }

        /// <summary>Aggregates over the selected rows (Count(), Sum([X]) ...), as grouped selects read them.</summary>
        public virtual string Visit(AggregateOperand theOperand)
        {
            if (!theOperand.IsTopLevel || !ReferenceEquals(theOperand.Condition, null))
            {
                throw new NotSupportedException("Collection aggregates have no SQL form in this generator.");
            }

            var operand = Process(theOperand.AggregatedExpression) ?? "*";
            switch (theOperand.AggregateType)
            {
                case Aggregate.Count: return "count(" + operand + ")";
                case Aggregate.Sum: return "sum(" + operand + ")";
                case Aggregate.Min: return "min(" + operand + ")";
                case Aggregate.Max: return "max(" + operand + ")";
                case Aggregate.Avg: return "avg(" + operand + ")";
                default: throw new NotSupportedException("The aggregate " + theOperand.AggregateType + " has no SQL form in this generator.");
            }
        }

        public virtual string Visit(JoinOperand theOperand) => throw new NotSupportedException("Free joins have no SQL form in this generator.");
    }

    /// <summary>Writes the SQL of a select statement.</summary>
    public class SelectSqlGenerator : BaseSqlGenerator
    {
        public SelectSqlGenerator(ISqlGeneratorFormatter formatter) : base(formatter)
        {
        }

        public virtual Query GenerateSql(SelectStatement selects)
        {
            var operands = selects.Operands.Count == 0 ? "*" : string.Join(", ", selects.Operands.Select(Process));
            var from = new StringBuilder(Formatter.FormatTable(Formatter.ComposeSafeSchemaName(selects.Table.Name), Formatter.ComposeSafeTableName(selects.Table.Name), FormatAlias(selects.Alias)));
            AppendJoins(from, selects.SubNodes);
            var where = Process(selects.Condition);
            var groupBy = selects.GroupProperties.Count == 0 ? null : string.Join(", ", selects.GroupProperties.Select(Process));
            var having = Process(selects.GroupCondition);
            var orderBy = selects.SortProperties.Count == 0 ? null : string.Join(", ", selects.SortProperties.Select(s => Formatter.FormatOrder(Process(s.Property), s.Direction)));
            var sql = Formatter.FormatSelect(operands, from.ToString(), where, orderBy, groupBy, having, selects.SkipSelectedRecords, selects.TopSelectedRecords);
            return new Query(sql, QueryParameters, QueryParameterNames);
        }

        private void AppendJoins(StringBuilder from, List<JoinNode> nodes)
        {
            foreach (var node in nodes)
            {
                from.Append(node.Type == JoinType.LeftOuter ? " left join " : " inner join ")
                    .Append(Formatter.FormatTable(Formatter.ComposeSafeSchemaName(node.Table.Name), Formatter.ComposeSafeTableName(node.Table.Name), FormatAlias(node.Alias)))
                    .Append(" on ").Append(Process(node.Condition) ?? "(1=1)");
                AppendJoins(from, node.SubNodes);
            }
        }
    }

    /// <summary>
    /// Writes the SQL of an insert, update or delete: the columns of the statement's table (without alias), the
    /// values as parameters, the condition through the formatter.
    /// </summary>
    public class ModificationSqlGenerator : BaseSqlGenerator
    {
        public ModificationSqlGenerator(ISqlGeneratorFormatter formatter) : base(formatter)
        {
        }

        public override string Visit(OperandProperty theOperand)
        {
            return Formatter.FormatColumn(Formatter.ComposeSafeColumnName(theOperand is QueryOperand column ? column.ColumnName : theOperand.PropertyName));
        }

        public virtual Query GenerateSql(ModificationStatement statement)
        {
            var table = Formatter.FormatTable(Formatter.ComposeSafeSchemaName(statement.Table.Name), Formatter.ComposeSafeTableName(statement.Table.Name));
            var columns = statement.Operands.Select(Process).ToList();
            // a value may be an expression over the row's columns
            var values = statement.Parameters.Select(p => p?.Value is CriteriaOperator expression && !(expression is OperandValue) ? Process(expression) : Process(p ?? new OperandValue(null))).ToList();
            var where = Process(statement.Condition);
            where = where == null ? string.Empty : " where " + where;
            string sql;
            switch (statement)
            {
                case InsertStatement _:
                    sql = columns.Count == 0 ? $"insert into {table} default values" : $"insert into {table}({string.Join(",", columns)}) values({string.Join(",", values)})";
                    break;
                case UpdateStatement _:
                    sql = $"update {table} set {string.Join(",", columns.Select((c, i) => c + "=" + values[i]))}{where}";
                    break;
                case DeleteStatement _:
                    sql = $"delete from {table}{where}";
                    break;
                default:
                    throw new NotSupportedException("Unknown modification statement: " + statement.GetType().FullName);
            }

            return new Query(sql, QueryParameters, QueryParameterNames);
        }
    }

    /// <summary>
    /// Base of WHERE-clause writers: <see cref="Process"/> writes a criteria through the visitor methods of the
    /// derived class; properties go through <see cref="FormatOperandProperty"/>.
    /// </summary>
    public abstract class BaseWhereGenerator : IClientCriteriaVisitor<object>
    {
        protected BaseWhereGenerator()
        {
        }

        public virtual string Process(CriteriaOperator operand)
        {
            if (ReferenceEquals(operand, null))
            {
                return null;
            }

            if (operand is OperandProperty property)
            {
                return FormatOperandProperty(property);
            }

            return (string)operand.Accept(this);
        }

        /// <summary>Writes a function the dialect has no form for: every operand formatted, then the function name.</summary>
        protected virtual string VisitInternal(FunctionOperator theOperator)
        {
            var operands = theOperator.Operands.Select(Process).ToArray();
            return theOperator.OperatorType + "(" + string.Join(", ", operands) + ")";
        }

        protected abstract string FormatOperandProperty(OperandProperty operand);

        object IClientCriteriaVisitor<object>.Visit(OperandProperty theOperand) => FormatOperandProperty(theOperand);

        object IClientCriteriaVisitor<object>.Visit(AggregateOperand theOperand) => throw new NotSupportedException("Collection aggregates have no SQL form.");

        object IClientCriteriaVisitor<object>.Visit(JoinOperand theOperand) => throw new NotSupportedException("Free joins have no SQL form.");

        object ICriteriaVisitor<object>.Visit(BetweenOperator theOperator) => VisitBetween(theOperator);
        object ICriteriaVisitor<object>.Visit(BinaryOperator theOperator) => VisitBinary(theOperator);
        object ICriteriaVisitor<object>.Visit(UnaryOperator theOperator) => VisitUnary(theOperator);
        object ICriteriaVisitor<object>.Visit(InOperator theOperator) => VisitIn(theOperator);
        object ICriteriaVisitor<object>.Visit(GroupOperator theOperator) => VisitGroup(theOperator);
        object ICriteriaVisitor<object>.Visit(OperandValue theOperand) => VisitValue(theOperand);
        object ICriteriaVisitor<object>.Visit(FunctionOperator theOperator) => VisitFunction(theOperator);

        protected virtual object VisitBetween(BetweenOperator theOperator) => "(" + Process(theOperator.TestExpression) + " between " + Process(theOperator.BeginExpression) + " and " + Process(theOperator.EndExpression) + ")";

        protected virtual object VisitBinary(BinaryOperator theOperator) => SqlFormatterHelperAccess.FormatBinary(theOperator.OperatorType, Process(theOperator.LeftOperand), Process(theOperator.RightOperand));

        protected virtual object VisitUnary(UnaryOperator theOperator) => BaseFormatterHelper.DefaultFormatUnary(theOperator.OperatorType, Process(theOperator.Operand));

        protected virtual object VisitIn(InOperator theOperator) => theOperator.Operands.Count == 0 ? "(1=0)" : Process(theOperator.LeftOperand) + " in (" + string.Join(",", theOperator.Operands.Select(Process)) + ")";

        protected virtual object VisitGroup(GroupOperator theOperator) => "(" + string.Join(theOperator.OperatorType == GroupOperatorType.And ? " and " : " or ", theOperator.Operands.Select(Process).Where(s => s != null)) + ")";

        protected virtual object VisitValue(OperandValue theOperand) => theOperand.Value == null ? "null" : Convert.ToString(theOperand.Value, CultureInfo.InvariantCulture);

        protected virtual object VisitFunction(FunctionOperator theOperator) => VisitInternal(theOperator);

        private static class SqlFormatterHelperAccess
        {
            public static string FormatBinary(BinaryOperatorType type, string left, string right) => DB.SqlFormatterHelper.FormatBinary(type, left, right);
        }
    }
}
