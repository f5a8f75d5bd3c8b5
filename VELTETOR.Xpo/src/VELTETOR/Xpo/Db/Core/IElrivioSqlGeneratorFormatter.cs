namespace VELTETOR.Xpo.Db.Core
{
    using DevExpress.Data.Filtering;
    using DevExpress.Xpo.DB;

    /// <summary>
    /// A SQL formatter that also gets the criteria behind each formatted piece, so a provider can
    /// change the SQL by the operand's kind (e.g. normalize string columns and values).
    /// <see cref="ElrivioSelectSqlGenerator"/> calls these members instead of the plain
    /// <see cref="ISqlGeneratorFormatter"/> ones where the formatter implements this interface.
    /// </summary>
    public interface IElrivioSqlGeneratorFormatter : ISqlGeneratorFormatter
    {
        /// <summary>
        /// SQL of a binary comparison or arithmetic operator over its already formatted operands.
        /// </summary>
        string FormatBinary(BinaryOperator theOperator, string processedLeftOperator, string processedRightOperator);

        /// <summary>
        /// One item of an ORDER BY clause.
        /// </summary>
        string FormatOrder(CriteriaOperator theOperator, string formattedValue, SortingDirection direction, ElrivioCommandType commandType);

        /// <summary>
        /// The tested expression (left side) of an IN operator.
        /// </summary>
        string FormatLeftInOperand(CriteriaOperator leftOperand, string left);

        /// <summary>
        /// One value of the list (right side) of an IN operator.
        /// </summary>
        string FormatRightInOperand(CriteriaOperator value, string right);
    }
}
