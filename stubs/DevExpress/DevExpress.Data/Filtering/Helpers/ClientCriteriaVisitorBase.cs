// Stand-in for DevExpress DevExpress.Data.Filtering.Helpers (ClientCriteriaVisitorBase), written from this project's callers only.
using System.Collections.Generic;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// A rewriting visitor: each Visit returns the node to put in place of the visited one. The base methods visit
    /// the children and return the same instance when no child changed, else a new node with the new children.
    /// Subclasses override the Visit methods of the nodes they replace.
    /// </summary>
    public abstract class ClientCriteriaVisitorBase : IClientCriteriaVisitor<CriteriaOperator>
    {
        /// <summary>Visits an operand; null stays null.</summary>
        protected virtual CriteriaOperator Process(CriteriaOperator input)
        {
            return ReferenceEquals(input, null) ? null : input.Accept(this);
        }

        /// <summary>Visits every operand; <paramref name="modified"/> tells whether any of them was replaced.</summary>
        protected virtual CriteriaOperatorCollection ProcessCollection(CriteriaOperatorCollection operands, out bool modified)
        {
            modified = false;
            var result = new CriteriaOperatorCollection(operands.Count);
            foreach (var operand in operands)
            {
                var processed = Process(operand);
                if (!ReferenceEquals(processed, operand))
                    modified = true;
                result.Add(processed);
            }
            return result;
        }

        protected virtual CriteriaOperator Visit(BetweenOperator theOperator)
        {
            var test = Process(theOperator.TestExpression);
            var begin = Process(theOperator.BeginExpression);
            var end = Process(theOperator.EndExpression);
            if (ReferenceEquals(test, theOperator.TestExpression) && ReferenceEquals(begin, theOperator.BeginExpression) && ReferenceEquals(end, theOperator.EndExpression))
                return theOperator;
            return new BetweenOperator(test, begin, end);
        }

        protected virtual CriteriaOperator Visit(BinaryOperator theOperator)
        {
            var left = Process(theOperator.LeftOperand);
            var right = Process(theOperator.RightOperand);
            if (ReferenceEquals(left, theOperator.LeftOperand) && ReferenceEquals(right, theOperator.RightOperand))
                return theOperator;
            return new BinaryOperator(left, right, theOperator.OperatorType);
        }

        protected virtual CriteriaOperator Visit(UnaryOperator theOperator)
        {
            var operand = Process(theOperator.Operand);
            if (ReferenceEquals(operand, theOperator.Operand))
                return theOperator;
            return new UnaryOperator(theOperator.OperatorType, operand);
        }

        protected virtual CriteriaOperator Visit(InOperator theOperator)
        {
            var left = Process(theOperator.LeftOperand);
            var operands = ProcessCollection(theOperator.Operands, out bool modified);
            if (!modified && ReferenceEquals(left, theOperator.LeftOperand))
                return theOperator;
            return new InOperator(left, operands);
        }

        protected virtual CriteriaOperator Visit(GroupOperator theOperator)
        {
            var operands = ProcessCollection(theOperator.Operands, out bool modified);
            if (!modified)
                return theOperator;
            return new GroupOperator(theOperator.OperatorType, operands);
        }

        protected virtual CriteriaOperator Visit(OperandValue theOperand)
        {
            return theOperand;
        }

        protected virtual CriteriaOperator Visit(FunctionOperator theOperator)
        {
            var operands = ProcessCollection(theOperator.Operands, out bool modified);
            if (!modified)
                return theOperator;
            return new FunctionOperator(theOperator.OperatorType, operands);
        }

        protected virtual CriteriaOperator Visit(OperandProperty theOperand)
        {
            return theOperand;
        }

        protected virtual CriteriaOperator Visit(AggregateOperand theOperand)
        {
            // The collection stays a property; a visitor that returns another node for it leaves it as it was.
            var collection = Process(theOperand.CollectionProperty) as OperandProperty ?? theOperand.CollectionProperty;
            var condition = Process(theOperand.Condition);
            var aggregated = Process(theOperand.AggregatedExpression);
            if (ReferenceEquals(collection, theOperand.CollectionProperty) && ReferenceEquals(condition, theOperand.Condition) && ReferenceEquals(aggregated, theOperand.AggregatedExpression))
                return theOperand;
            return new AggregateOperand(collection, aggregated, theOperand.AggregateType, condition);
        }

        protected virtual CriteriaOperator Visit(JoinOperand theOperand)
        {
            var condition = Process(theOperand.Condition);
            var aggregated = Process(theOperand.AggregatedExpression);
            if (ReferenceEquals(condition, theOperand.Condition) && ReferenceEquals(aggregated, theOperand.AggregatedExpression))
                return theOperand;
            return new JoinOperand(theOperand.JoinTypeName, condition, theOperand.AggregateType, aggregated);
        }

        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(BetweenOperator theOperator) => Visit(theOperator);
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(BinaryOperator theOperator) => Visit(theOperator);
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(UnaryOperator theOperator) => Visit(theOperator);
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(InOperator theOperator) => Visit(theOperator);
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(GroupOperator theOperator) => Visit(theOperator);
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(OperandValue theOperand) => Visit(theOperand);
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(FunctionOperator theOperator) => Visit(theOperator);
        CriteriaOperator IClientCriteriaVisitor<CriteriaOperator>.Visit(OperandProperty theOperand) => Visit(theOperand);
        CriteriaOperator IClientCriteriaVisitor<CriteriaOperator>.Visit(AggregateOperand theOperand) => Visit(theOperand);
        CriteriaOperator IClientCriteriaVisitor<CriteriaOperator>.Visit(JoinOperand theOperand) => Visit(theOperand);
    }
}
