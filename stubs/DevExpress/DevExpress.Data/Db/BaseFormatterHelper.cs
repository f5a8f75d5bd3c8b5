// Stand-in for DevExpress DevExpress.Data.Db (BaseFormatterHelper), written from this project's callers only.
using System;
using System.Globalization;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Db
{
    /// <summary>SQL text shared by the SQL formatters of the connection providers.</summary>
    public static class BaseFormatterHelper
    {
        /// <summary>SQL for a unary operator over an already formatted operand.</summary>
        public static string DefaultFormatUnary(UnaryOperatorType operatorType, string operand)
        {
            switch (operatorType)
            {
                case UnaryOperatorType.IsNull:
                    return string.Format(CultureInfo.InvariantCulture, "{0} is null", operand);
                case UnaryOperatorType.Not:
                    return string.Format(CultureInfo.InvariantCulture, "not ({0})", operand);
                case UnaryOperatorType.Minus:
                    return string.Format(CultureInfo.InvariantCulture, "-{0}", operand);
                case UnaryOperatorType.Plus:
                    return string.Format(CultureInfo.InvariantCulture, "+{0}", operand);
                case UnaryOperatorType.BitwiseNot:
                    return string.Format(CultureInfo.InvariantCulture, "~({0})", operand);
                default:
                    throw new NotSupportedException("Unary operator " + operatorType + " has no SQL form.");
            }
        }
    }
}
