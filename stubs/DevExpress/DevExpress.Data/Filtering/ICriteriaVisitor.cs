// Stand-in for DevExpress DevExpress.Data.Filtering (criteria visitors), written from this project's callers only.
namespace DevExpress.Data.Filtering
{
    /// <summary>Visits the operator and value nodes of a criteria tree (those a SQL generator handles).</summary>
    public interface ICriteriaVisitor<T>
    {
        T Visit(BetweenOperator theOperator);
        T Visit(BinaryOperator theOperator);
        T Visit(UnaryOperator theOperator);
        T Visit(InOperator theOperator);
        T Visit(GroupOperator theOperator);
        T Visit(OperandValue theOperand);
        T Visit(FunctionOperator theOperator);
    }

    /// <summary>Visits the client-side nodes as well: properties, collection aggregates and free joins.</summary>
    public interface IClientCriteriaVisitor<T> : ICriteriaVisitor<T>
    {
        T Visit(OperandProperty theOperand);
        T Visit(AggregateOperand theOperand);
        T Visit(JoinOperand theOperand);
    }
}
