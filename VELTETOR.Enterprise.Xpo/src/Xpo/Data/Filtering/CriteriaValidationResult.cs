/*
 * Holds the outcome of checking a criteria string against a target type: the text, the parsed
 * criteria, the type and any exception. Validity means only that no exception was stored.
 */
using System;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xpo.Data.Filtering
{
    public class CriteriaValidationResult
    {
        public bool IsValid => Exception == null;

        public string CriteriaString { get; }

        public CriteriaOperator Criteria { get; }

        public Type TargetType { get; }

        public Exception Exception { get; }

        public CriteriaValidationResult(string criteriaString, Type targetType, Exception exception, CriteriaOperator criteria)
        {
            CriteriaString = criteriaString;
            TargetType = targetType;
            Exception = exception;
            Criteria = criteria;
        }
    }
}
