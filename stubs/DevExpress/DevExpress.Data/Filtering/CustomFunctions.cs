// Stand-in for DevExpress DevExpress.Data.Filtering (custom function contracts and criteria events), written from this project's callers only.
using System;
using System.Collections.Generic;

namespace DevExpress.Data.Filtering
{
    /// <summary>A criteria function registered with <see cref="CriteriaOperator.RegisterCustomFunction"/>; the evaluator calls <see cref="Evaluate"/>.</summary>
    public interface ICustomFunctionOperator
    {
        string Name { get; }

        Type ResultType(params Type[] operands);

        object Evaluate(params object[] operands);
    }

    /// <summary>A custom function that can also be written as SQL for a connection provider type.</summary>
    public interface ICustomFunctionOperatorFormattable : ICustomFunctionOperator
    {
        string Format(Type providerType, params string[] operands);
    }

    /// <summary>A custom function that describes itself to expression editors.</summary>
    public interface ICustomFunctionOperatorBrowsable : ICustomFunctionOperator
    {
        int MinOperandCount { get; }

        int MaxOperandCount { get; }

        bool IsValidOperandCount(int count);

        bool IsValidOperandType(int operandIndex, int operandCount, Type type);

        FunctionCategory Category { get; }

        string Description { get; }
    }

    /// <summary>Display name and image of a custom function in expression editors.</summary>
    public interface ICustomFunctionDisplayAttributes : ICustomFunctionOperator
    {
        string DisplayName { get; }

        object Image { get; }
    }

    /// <summary>Categories of functions in expression editors.</summary>
    public enum FunctionCategory
    {
        DateTime,
        Logical,
        Text,
        All,
    }

    /// <summary>
    /// Arguments of <see cref="CriteriaOperator.QueryCustomFunctions"/>: <see cref="Name"/> is the function looked up;
    /// handlers offer functions with <see cref="Add"/>.
    /// </summary>
    public class CustomFunctionEventArgs : EventArgs
    {
        readonly List<ICustomFunctionOperator> functions = new List<ICustomFunctionOperator>();

        public CustomFunctionEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Add(ICustomFunctionOperator customFunction)
        {
            if (customFunction != null)
                functions.Add(customFunction);
        }

        public IEnumerable<ICustomFunctionOperator> GetCustomFunctions() => functions;
    }

    /// <summary>
    /// Arguments of <see cref="CriteriaOperator.UserValueToString"/> and <see cref="CriteriaOperator.UserValueParse"/>:
    /// a value with no literal form of its own travels in criteria text as <c>##Tag#Data#</c>.
    /// </summary>
    public class UserValueProcessingEventArgs : EventArgs
    {
        public UserValueProcessingEventArgs(object value)
        {
            Value = value;
        }

        public UserValueProcessingEventArgs(string tag, string data)
        {
            Tag = tag;
            Data = data;
        }

        public bool Handled { get; set; }

        public object Value { get; set; }

        public string Tag { get; set; }

        public string Data { get; set; }
    }
}
