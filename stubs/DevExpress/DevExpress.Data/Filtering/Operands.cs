// Stand-in for DevExpress DevExpress.Data.Filtering (operands), written from this project's callers only.
using System;
using System.Collections.Generic;

namespace DevExpress.Data.Filtering
{
    /// <summary>A property path such as <c>[Owner.Name]</c>; <c>^.</c> steps up to the parent object of a collection condition, <c>This</c> is the object itself.</summary>
    [Serializable]
    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty() { }

        public OperandProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => ClientVisitor(visitor).Visit(this);

        internal static IClientCriteriaVisitor<T> ClientVisitor<T>(ICriteriaVisitor<T> visitor)
        {
            if (visitor is IClientCriteriaVisitor<T> client)
                return client;
            throw new InvalidOperationException("The visitor " + visitor?.GetType().FullName + " does not visit client operands (properties, aggregates, joins).");
        }

        public override bool Equals(object obj) => obj is OperandProperty other && other.GetType() == GetType() && string.Equals(other.PropertyName, PropertyName, StringComparison.Ordinal);

        public override int GetHashCode() => (PropertyName ?? string.Empty).GetHashCode() ^ 0x1234;
    }

    /// <summary>A value in a criteria: the operand created for a <c>?</c> placeholder, or (as <see cref="ConstantValue"/>) a literal.</summary>
    [Serializable]
    public class OperandValue : CriteriaOperator
    {
        public OperandValue() { }

        public OperandValue(object value)
        {
            Value = value;
        }

        public virtual object Value { get; set; }

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => visitor.Visit(this);

        public override bool Equals(object obj)
        {
            if (obj is not OperandValue other || other.GetType() != GetType())
                return false;
            return Equals(other.Value, Value);
        }

        public override int GetHashCode() => Value == null ? 0x5678 : Value.GetHashCode();
    }

    /// <summary>A literal value written in the criteria text.</summary>
    [Serializable]
    public class ConstantValue : OperandValue
    {
        public ConstantValue() { }

        public ConstantValue(object value) : base(value) { }
    }

    /// <summary>A named parameter <c>?Name</c> whose value is set before the criteria is evaluated.</summary>
    [Serializable]
    public class OperandParameter : OperandValue
    {
        public OperandParameter() { }

        public OperandParameter(string parameterName) : this(parameterName, null) { }

        public OperandParameter(string parameterName, object value) : base(value)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; set; }

        public override bool Equals(object obj) => base.Equals(obj) && string.Equals(((OperandParameter)obj).ParameterName, ParameterName, StringComparison.Ordinal);

        public override int GetHashCode() => base.GetHashCode() ^ (ParameterName ?? string.Empty).GetHashCode();
    }

    /// <summary>The aggregate computed over a collection or a free join.</summary>
    public enum Aggregate
    {
        Exists,
        Count,
        Max,
        Min,
        Avg,
        Sum,
        Single,
    }

    /// <summary>
    /// An aggregate over a collection property: <c>[Items][Price &gt; 5].Sum([Price])</c>. Without a collection property it
    /// is a top-level aggregate such as <c>Count()</c>, computed over the objects the criteria is evaluated on.
    /// </summary>
    [Serializable]
    public class AggregateOperand : CriteriaOperator
    {
        public AggregateOperand() { }

        public AggregateOperand(OperandProperty collectionProperty, CriteriaOperator aggregatedExpression, Aggregate type, CriteriaOperator condition)
        {
            CollectionProperty = collectionProperty;
            AggregatedExpression = aggregatedExpression;
            AggregateType = type;
            Condition = condition;
        }

        public AggregateOperand(OperandProperty collectionProperty, Aggregate type, CriteriaOperator condition)
            : this(collectionProperty, null, type, condition) { }

        public AggregateOperand(string collectionProperty, Aggregate type, CriteriaOperator condition)
            : this(new OperandProperty(collectionProperty), null, type, condition) { }

        public AggregateOperand(string collectionProperty, string aggregatedProperty, Aggregate type, CriteriaOperator condition)
            : this(new OperandProperty(collectionProperty), aggregatedProperty == null ? null : new OperandProperty(aggregatedProperty), type, condition) { }

        public OperandProperty CollectionProperty { get; set; }

        public CriteriaOperator AggregatedExpression { get; set; }

        public Aggregate AggregateType { get; set; }

        public CriteriaOperator Condition { get; set; }

        /// <summary>True for an aggregate without a collection property, such as <c>Count()</c>.</summary>
        public bool IsTopLevel => ReferenceEquals(CollectionProperty, null) || string.IsNullOrEmpty(CollectionProperty.PropertyName);

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => OperandProperty.ClientVisitor(visitor).Visit(this);

        public override bool Equals(object obj)
        {
            return obj is AggregateOperand other && other.GetType() == GetType()
                && other.AggregateType == AggregateType
                && Same(other.CollectionProperty, CollectionProperty)
                && Same(other.AggregatedExpression, AggregatedExpression)
                && Same(other.Condition, Condition);
        }

        public override int GetHashCode() => Combine((int)AggregateType, Hash(CollectionProperty), Hash(AggregatedExpression), Hash(Condition));
    }

    /// <summary>A free join over all objects of a type: <c>[&lt;TypeObject&gt;][Id = [^.ObjectType]].Single([FullName])</c>.</summary>
    [Serializable]
    public class JoinOperand : CriteriaOperator
    {
        public JoinOperand() { }

        public JoinOperand(string joinTypeName, CriteriaOperator condition, Aggregate type, CriteriaOperator aggregatedExpression)
        {
            JoinTypeName = joinTypeName;
            Condition = condition;
            AggregateType = type;
            AggregatedExpression = aggregatedExpression;
        }

        public JoinOperand(string joinTypeName, CriteriaOperator condition)
            : this(joinTypeName, condition, Aggregate.Exists, null) { }

        /// <summary>Name of the joined type as written between the angle brackets (short or full name).</summary>
        public string JoinTypeName { get; set; }

        public CriteriaOperator Condition { get; set; }

        public Aggregate AggregateType { get; set; }

        public CriteriaOperator AggregatedExpression { get; set; }

        public override T Accept<T>(ICriteriaVisitor<T> visitor) => OperandProperty.ClientVisitor(visitor).Visit(this);

        public override bool Equals(object obj)
        {
            return obj is JoinOperand other && other.GetType() == GetType()
                && other.AggregateType == AggregateType
                && string.Equals(other.JoinTypeName, JoinTypeName, StringComparison.Ordinal)
                && Same(other.AggregatedExpression, AggregatedExpression)
                && Same(other.Condition, Condition);
        }

        public override int GetHashCode() => Combine((int)AggregateType, (JoinTypeName ?? string.Empty).GetHashCode(), Hash(AggregatedExpression), Hash(Condition));
    }
}
