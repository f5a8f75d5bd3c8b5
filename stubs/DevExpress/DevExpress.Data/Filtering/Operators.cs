// Stand-in for DevExpress DevExpress.Data.Filtering (operators), written from this project's callers only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.Data.Filtering
{
    /// <summary>Kinds of <see cref="BinaryOperator"/>: comparisons, arithmetic and bitwise operations.</summary>
    public enum BinaryOperatorType
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual,
        /// <summary>SQL-style pattern match (<c>%</c> any run, <c>_</c> one character).</summary>
        Like,
        BitwiseAnd,
        BitwiseOr,
        BitwiseXor,
        Divide,
        Modulo,
        Multiply,
        Plus,
        Minus,
    }

    /// <summary>Kinds of <see cref="UnaryOperator"/>.</summary>
    public enum UnaryOperatorType
    {
        BitwiseNot,
        Plus,
        Minus,
        Not,
        IsNull,
    }

    /// <summary>Kinds of <see cref="GroupOperator"/>; the names are the keywords printed between the operands.</summary>
    public enum GroupOperatorType
    {
        And,
        Or,
    }

    /// <summary>Two operands joined by a comparison, arithmetic or bitwise operator.</summary>
    [Serializable]
    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator() { }

        public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand, BinaryOperatorType type)
        {
            LeftOperand = leftOperand;
            RightOperand = rightOperand;
            OperatorType = type;
        }

        /// <summary>The operands are equal.</summary>
        public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand)
            : this(leftOperand, rightOperand, BinaryOperatorType.Equal) { }

        /// <summary>Compares the property with the value (a criteria operator value is used as it is).</summary>
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
            : this(new OperandProperty(propertyName), value as CriteriaOperator ?? new OperandValue(value), type) { }

        /// <summary>Property equals value.</summary>
        public BinaryOperator(string propertyName, object value)
            : this(propertyName, value, BinaryOperatorType.Equal) { }

        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperator RightOperand { get; set; }

        public BinaryOperatorType OperatorType { get; set; }

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => visitor.Visit(this);

        public override bool Equals(object obj)
        {
            return obj is BinaryOperator other && other.GetType() == GetType()
                && other.OperatorType == OperatorType
                && Same(other.LeftOperand, LeftOperand)
                && Same(other.RightOperand, RightOperand);
        }

        public override int GetHashCode() => Combine((int)OperatorType, Hash(LeftOperand), Hash(RightOperand));
    }

    /// <summary>One operand with Not, Is Null, unary minus/plus or bitwise not.</summary>
    [Serializable]
    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator() { }

        public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand)
        {
            OperatorType = operatorType;
            Operand = operand;
        }

        public UnaryOperator(UnaryOperatorType operatorType, string propertyName)
            : this(operatorType, new OperandProperty(propertyName)) { }

        public UnaryOperatorType OperatorType { get; set; }

        public CriteriaOperator Operand { get; set; }

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => visitor.Visit(this);

        public override bool Equals(object obj)
        {
            // NullOperator and UnaryOperator(IsNull) mean the same, so only the base type is compared.
            return obj is UnaryOperator other
                && other.OperatorType == OperatorType
                && Same(other.Operand, Operand);
        }

        public override int GetHashCode() => Combine((int)OperatorType, Hash(Operand));
    }

    /// <summary><c>Operand Is Null</c>.</summary>
    [Serializable]
    public class NullOperator : UnaryOperator
    {
        public NullOperator() : base(UnaryOperatorType.IsNull, (CriteriaOperator)null) { }

        public NullOperator(CriteriaOperator operand) : base(UnaryOperatorType.IsNull, operand) { }

        public NullOperator(string propertyName) : base(UnaryOperatorType.IsNull, propertyName) { }
    }

    /// <summary>Operands joined by And or Or.</summary>
    [Serializable]
    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator()
        {
            Operands = new CriteriaOperatorCollection();
        }

        public GroupOperator(params CriteriaOperator[] operands) : this(GroupOperatorType.And, operands) { }

        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
            : this(type, (IEnumerable<CriteriaOperator>)operands) { }

        public GroupOperator(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
        {
            OperatorType = type;
            Operands = new CriteriaOperatorCollection();
            if (operands != null)
                Operands.AddRange(operands);
        }

        public GroupOperatorType OperatorType { get; set; }

        public CriteriaOperatorCollection Operands { get; }

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => visitor.Visit(this);

        public override bool Equals(object obj)
        {
            return obj is GroupOperator other && other.GetType() == GetType()
                && other.OperatorType == OperatorType
                && other.Operands.Equals(Operands);
        }

        public override int GetHashCode() => Combine((int)OperatorType, Operands.GetHashCode());
    }

    /// <summary><c>LeftOperand In (Operands...)</c>.</summary>
    [Serializable]
    public class InOperator : CriteriaOperator
    {
        public InOperator()
        {
            Operands = new CriteriaOperatorCollection();
        }

        public InOperator(CriteriaOperator leftOperand, IEnumerable<CriteriaOperator> operands)
        {
            LeftOperand = leftOperand;
            Operands = new CriteriaOperatorCollection();
            if (operands != null)
                Operands.AddRange(operands);
        }

        public InOperator(CriteriaOperator leftOperand, params CriteriaOperator[] operands)
            : this(leftOperand, (IEnumerable<CriteriaOperator>)operands) { }

        /// <summary>The property is one of the values; values that are criteria operators are used as they are.</summary>
        public InOperator(string propertyName, IEnumerable values)
        {
            LeftOperand = new OperandProperty(propertyName);
            Operands = new CriteriaOperatorCollection();
            if (values != null)
            {
                foreach (var value in values)
                    Operands.Add(value as CriteriaOperator ?? new OperandValue(value));
            }
        }

        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperatorCollection Operands { get; }

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => visitor.Visit(this);

        public override bool Equals(object obj)
        {
            return obj is InOperator other && other.GetType() == GetType()
                && Same(other.LeftOperand, LeftOperand)
                && other.Operands.Equals(Operands);
        }

        public override int GetHashCode() => Combine(Hash(LeftOperand), Operands.GetHashCode());
    }

    /// <summary><c>TestExpression Between(BeginExpression, EndExpression)</c>, both ends included.</summary>
    [Serializable]
    public class BetweenOperator : CriteriaOperator
    {
        public BetweenOperator() { }

        public BetweenOperator(CriteriaOperator testExpression, CriteriaOperator beginExpression, CriteriaOperator endExpression)
        {
            TestExpression = testExpression;
            BeginExpression = beginExpression;
            EndExpression = endExpression;
        }

        public BetweenOperator(string propertyName, object beginValue, object endValue)
            : this(new OperandProperty(propertyName), beginValue as CriteriaOperator ?? new OperandValue(beginValue), endValue as CriteriaOperator ?? new OperandValue(endValue)) { }

        public CriteriaOperator TestExpression { get; set; }

        public CriteriaOperator BeginExpression { get; set; }

        public CriteriaOperator EndExpression { get; set; }

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => visitor.Visit(this);

        public override bool Equals(object obj)
        {
            return obj is BetweenOperator other && other.GetType() == GetType()
                && Same(other.TestExpression, TestExpression)
                && Same(other.BeginExpression, BeginExpression)
                && Same(other.EndExpression, EndExpression);
        }

        public override int GetHashCode() => Combine(Hash(TestExpression), Hash(BeginExpression), Hash(EndExpression));
    }

    /// <summary>
    /// A function call. For <see cref="FunctionOperatorType.Custom"/> and <see cref="FunctionOperatorType.CustomNonDeterministic"/>
    /// the first operand is a <see cref="ConstantValue"/> holding the function name and the arguments follow.
    /// </summary>
    [Serializable]
    public class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator()
        {
            Operands = new CriteriaOperatorCollection();
        }

        public FunctionOperator(FunctionOperatorType type, IEnumerable<CriteriaOperator> operands)
        {
            OperatorType = type;
            Operands = new CriteriaOperatorCollection();
            if (operands != null)
                Operands.AddRange(operands);
        }

        public FunctionOperator(FunctionOperatorType type, params CriteriaOperator[] operands)
            : this(type, (IEnumerable<CriteriaOperator>)operands) { }

        /// <summary>A call of the custom function of this name.</summary>
        public FunctionOperator(string customFunctionName, IEnumerable<CriteriaOperator> operands)
            : this(FunctionOperatorType.Custom, Prepend(new ConstantValue(customFunctionName), operands)) { }

        /// <summary>A call of the custom function of this name.</summary>
        public FunctionOperator(string customFunctionName, params CriteriaOperator[] operands)
            : this(customFunctionName, (IEnumerable<CriteriaOperator>)operands) { }

        static IEnumerable<CriteriaOperator> Prepend(CriteriaOperator first, IEnumerable<CriteriaOperator> rest)
        {
            yield return first;
            if (rest != null)
            {
                foreach (var op in rest)
                    yield return op;
            }
        }

        public FunctionOperatorType OperatorType { get; set; }

        public CriteriaOperatorCollection Operands { get; }

        /// <summary>True for Custom and CustomNonDeterministic calls.</summary>
        public static bool IsCustomFunction(FunctionOperatorType type) => type == FunctionOperatorType.Custom || type == FunctionOperatorType.CustomNonDeterministic;

        /// <summary>Name of the called custom function, or null for a built-in function.</summary>
        public string CustomFunctionName => IsCustomFunction(OperatorType) && Operands.Count > 0 ? (Operands[0] as OperandValue)?.Value as string : null;

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => visitor.Visit(this);

        public override bool Equals(object obj)
        {
            return obj is FunctionOperator other && other.GetType() == GetType()
                && other.OperatorType == OperatorType
                && other.Operands.Equals(Operands);
        }

        public override int GetHashCode() => Combine((int)OperatorType, Operands.GetHashCode());
    }

    /// <summary>Ordered operands of a group, In or function operator. Equality compares the elements.</summary>
    [Serializable]
    public class CriteriaOperatorCollection : List<CriteriaOperator>
    {
        public CriteriaOperatorCollection() { }

        public CriteriaOperatorCollection(int capacity) : base(capacity) { }

        public CriteriaOperatorCollection(IEnumerable<CriteriaOperator> collection) : base(collection) { }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj is not CriteriaOperatorCollection other || other.Count != Count)
                return false;
            for (int i = 0; i < Count; i++)
            {
                if (!CriteriaOperator.Same(this[i], other[i]))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 19;
                foreach (var op in this)
                    hash = hash * 31 + CriteriaOperator.Hash(op);
                return hash;
            }
        }

        public override string ToString() => string.Join("; ", ConvertAll(op => op?.ToString()));
    }
}
