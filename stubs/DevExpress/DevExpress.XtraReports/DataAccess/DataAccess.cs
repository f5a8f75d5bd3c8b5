// Stands in for DevExpress.DataAccess (the parameters of report data sources and their expressions), written from
// this project's callers.
using System;

namespace DevExpress.DataAccess
{
    /// <summary>A parameter of a data source; its value may be an <see cref="Expression"/>.</summary>
    public class DataSourceParameterBase
    {
        public DataSourceParameterBase()
        {
        }

        public DataSourceParameterBase(string name, Type type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }

        public Type Type { get; set; }

        public object Value { get; set; }
    }

    /// <summary>A criteria-language expression used as a parameter value.</summary>
    public class Expression
    {
        public Expression()
        {
        }

        public Expression(string expressionString, Type resultType = null)
        {
            ExpressionString = expressionString;
            ResultType = resultType;
        }

        public string ExpressionString { get; set; }

        public Type ResultType { get; set; }

        public override string ToString() => ExpressionString;
    }
}
