/*
 * Builds the select SQL itself only when the formatter also implements the Elrivio interface;
 * otherwise each override hands the call to the base generator. GenerateSql assembles the column
 * list, the FROM clause with nested joins, WHERE, GROUP BY, HAVING and ORDER BY, then lets the
 * formatter's FormatSelect join them with skip and top. The Visit overrides are reached while
 * Process walks the criteria, and they give the formatter each operand's criteria along with its
 * processed SQL.
 */
namespace VELTETOR.Xpo.Db.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using DevExpress.Data.Filtering;
    using DevExpress.Xpo.DB;
    using DevExpress.Xpo.DB.Helpers;

    /// <summary>
    /// Writes the SQL of a select statement like <see cref="SelectSqlGenerator"/>, but hands
    /// comparisons, IN operands and ORDER BY items to an <see cref="IElrivioSqlGeneratorFormatter"/>
    /// together with the criteria they come from. With any other formatter it writes what the base
    /// generator writes.
    /// </summary>
    public class ElrivioSelectSqlGenerator : SelectSqlGenerator
    {
        private readonly IElrivioSqlGeneratorFormatter _elrivioFormatter;

        public ElrivioSelectSqlGenerator(ISqlGeneratorFormatter formatter)
            : base(formatter)
        {
            // Null when the formatter lacks the Elrivio interface; every override checks this
            // first.
            _elrivioFormatter = formatter as IElrivioSqlGeneratorFormatter;
        }

        public override Query GenerateSql(SelectStatement selects)
        {
            if (_elrivioFormatter == null)
                return base.GenerateSql(selects);

            // With no operands, every column is selected with *.
            var operands = selects.Operands.Count == 0 ? "*" : string.Join(", ", selects.Operands.Select(Process));
            var from = new StringBuilder(FormatTableNode(selects));
            AppendJoins(from, selects.SubNodes);
            var where = Process(selects.Condition);
            var groupBy = selects.GroupProperties.Count == 0 ? null : string.Join(", ", selects.GroupProperties.Select(Process));
            var having = Process(selects.GroupCondition);
            // Each sort item passes its criteria and its processed SQL, so the formatter can
            // change the sorting by the operand's kind.
            var orderBy = selects.SortProperties.Count == 0
                ? null
                : string.Join(", ", selects.SortProperties.Select(s => _elrivioFormatter.FormatOrder(s.Property, Process(s.Property), s.Direction, ElrivioCommandType.Default)));

            // The query parameters are collected while the operands and conditions above are
            // processed, so the Query has to be built after them.
            var sql = Formatter.FormatSelect(operands, from.ToString(), where, orderBy, groupBy, having, selects.SkipSelectedRecords, selects.TopSelectedRecords);
            return new Query(sql, QueryParameters, QueryParameterNames);
        }

        public override string Visit(BinaryOperator theOperator)
        {
            if (_elrivioFormatter == null)
                return base.Visit(theOperator);

            return _elrivioFormatter.FormatBinary(theOperator, Process(theOperator.LeftOperand), Process(theOperator.RightOperand));
        }

        public override string Visit(InOperator theOperator)
        {
            // An empty IN list goes to the base generator, because joining no values here would
            // write "in ()".
            if (_elrivioFormatter == null || theOperator.Operands.Count == 0)
                return base.Visit(theOperator);

            var left = _elrivioFormatter.FormatLeftInOperand(theOperator.LeftOperand, Process(theOperator.LeftOperand));
            var values = theOperator.Operands.Select(value => _elrivioFormatter.FormatRightInOperand(value, Process(value)));
            return left + " in (" + string.Join(",", values) + ")";
        }

        private string FormatTableNode(JoinNode node)
        {
            return Formatter.FormatTable(Formatter.ComposeSafeSchemaName(node.Table.Name), Formatter.ComposeSafeTableName(node.Table.Name), FormatAlias(node.Alias));
        }

        private void AppendJoins(StringBuilder from, List<JoinNode> nodes)
        {
            foreach (var node in nodes)
            {
                // A join without a condition gets (1=1) so the ON clause stays valid; sub-joins
                // follow their parent, depth first.
                from.Append(node.Type == JoinType.LeftOuter ? " left join " : " inner join ")
                    .Append(FormatTableNode(node))
                    .Append(" on ").Append(Process(node.Condition) ?? "(1=1)");
                AppendJoins(from, node.SubNodes);
            }
        }
    }
}
