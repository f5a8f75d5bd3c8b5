// Stand-in for DevExpress DevExpress.Data.Filtering.Exceptions, written from this project's callers only.
using System;

namespace DevExpress.Data.Filtering.Exceptions
{
    /// <summary>Thrown by <see cref="CriteriaOperator.Parse(string, object[])"/> when the text is not valid criteria syntax.</summary>
    [Serializable]
    public class CriteriaParserException : Exception
    {
        public CriteriaParserException(string message) : base(message) { }

        public CriteriaParserException(string message, int position) : base(message + " (at position " + position + ")")
        {
            Position = position;
        }

        /// <summary>Zero-based position in the criteria text where the error was found; -1 if unknown.</summary>
        public int Position { get; } = -1;
    }

    /// <summary>Thrown by the evaluator when a property path cannot be resolved on the object it is evaluated against.</summary>
    [Serializable]
    public class InvalidPropertyPathException : Exception
    {
        public InvalidPropertyPathException(string message) : base(message) { }
    }
}
