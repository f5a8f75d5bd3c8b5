/*
 * Bundles a criteria with the type it targets and the names it should accept beyond that type's
 * own members: custom calculated properties per type, function operators and parameters. Validate
 * passes the wrapper to ClientWrapperCriteriaVisitor, which reads these sets and flags, and turns
 * what that visitor reports as invalid into a CriteriaWrapperValidationResult. The longer
 * constructors chain to the base one, which checks both arguments for null, resolves the type info
 * from XpoCache and seeds the sets, so any extra names are added on top of those defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.Data.Filtering
{
    public class ElrivioCriteriaWrapper
    {
        public ElrivioTypeInfo TypeInfo { get; }

        /// <summary>
        /// Keyed by type info, so each type can carry its own set of extra property names.
        /// </summary>
        public Dictionary<ElrivioTypeInfo, HashSet<string>> CustomCalculatedProperties { get; }

        public HashSet<string> CustomFunctionOperators { get; }

        public HashSet<string> CustomParameters { get; }

        /// <summary>
        /// Всегда составлять свойство для обращения из клиента. Например, в случае IsAssignedTo();  будет FileRef.IsAssignedTo();
        /// Более подробно <see cref="ClientWrapperCriteriaVisitor"/>
        /// </summary>
        public bool AlwaysEnablePropertyPath { get; set; }

        public CriteriaOperator Criteria { get; }

        /// <summary>
        /// Включает возможность работать с непубличными свойствами.
        /// </summary>
        public bool AllowNonPublicProperties { get; set; }

        /// <summary>
        /// Флаг, который включает возможность обработки исключительно пользовательских свойств
        /// (<see cref="CustomCalculatedProperties"/>).
        /// </summary>
        public bool SearchOnlyWithinCustomProperties { get; set; }

        public ElrivioCriteriaWrapper(Type objectType, CriteriaOperator criteria)
        {
            ElrivioArgumentException.ThrowIfNull(objectType, nameof(objectType));
            ElrivioArgumentException.ThrowIfNull(criteria, nameof(criteria));
            Criteria = criteria;
            TypeInfo = XpoCache.FindTypeInfo(objectType);
            CustomCalculatedProperties = new Dictionary<ElrivioTypeInfo, HashSet<string>>();
            // Every constructor chains here, so the enum name of ToStr starts in the set of each
            // wrapper.
            CustomFunctionOperators = new HashSet<string> { FunctionOperatorType.ToStr.ToString() };
            CustomParameters = new HashSet<string>();
        }

        public ElrivioCriteriaWrapper(Type objectType, CriteriaOperator criteria, IEnumerable<string> customCalculatedProperties, IEnumerable<string> parameters = null) : this(objectType, criteria)
        {
            if (customCalculatedProperties != null)
            {
                var properties = new HashSet<string>();
                // Duplicate names collapse in the set, and the names are stored under the
                // wrapper's own TypeInfo only.
                properties.AddRange(customCalculatedProperties);
                CustomCalculatedProperties[TypeInfo] = properties;
            }

            if (parameters != null)
            {
                CustomParameters.AddRange(parameters);
            }
        }

        public ElrivioCriteriaWrapper(Type objectType, CriteriaOperator criteria, Dictionary<ElrivioTypeInfo, HashSet<string>> customCalculatedProperties, IEnumerable<string> parameters = null) : this(objectType, criteria)
        {
            if (customCalculatedProperties != null)
            {
                // The caller's dictionary replaces the empty one and is kept by reference, so
                // later changes made through either side are shared.
                CustomCalculatedProperties = customCalculatedProperties;
            }

            if (parameters != null)
            {
                CustomParameters.AddRange(parameters);
            }
        }

        public CriteriaWrapperValidationResult Validate()
        {
            // The visitor receives this wrapper so it can consult its sets and flags while walking
            // the criteria.
            var visitor = new ClientWrapperCriteriaVisitor(this) { CanConvertNullToOperandParameter = true };
            Criteria.Accept(visitor);
            // Only the Values of InvalidProperties are passed on, so whatever that collection is
            // keyed by is dropped from the result.
            return new CriteriaWrapperValidationResult(visitor.InvalidProperties.Values, visitor.InvalidRegisterParameters);
        }

        /// <summary>
        /// Adds Rgb, Argb and the report summary function names. Because the target is a HashSet,
        /// calling this twice changes nothing. Call it before Validate so these names are in the
        /// set during the walk.
        /// </summary>
        public void FillReportCustomOperators()
        {
            CustomFunctionOperators.Add("Rgb");
            CustomFunctionOperators.Add("Argb");

            CustomFunctionOperators.Add("sumAvg");
            CustomFunctionOperators.Add("sumCount");
            CustomFunctionOperators.Add("sumSum");
            CustomFunctionOperators.Add("sumRunningSum");
            CustomFunctionOperators.Add("sumPercentage");
            CustomFunctionOperators.Add("sumMin");
            CustomFunctionOperators.Add("sumMax");
            CustomFunctionOperators.Add("sumMedian");
            CustomFunctionOperators.Add("sumVar");
            CustomFunctionOperators.Add("sumVarP");
            CustomFunctionOperators.Add("sumStdDev");
            CustomFunctionOperators.Add("sumStdDevP");
            CustomFunctionOperators.Add("sumDAvg");
            CustomFunctionOperators.Add("sumDCount");
            CustomFunctionOperators.Add("sumDSum");
            CustomFunctionOperators.Add("sumDVar");
            CustomFunctionOperators.Add("sumDVarP");
            CustomFunctionOperators.Add("sumDStdDev");
            CustomFunctionOperators.Add("sumDStdDevP");
            CustomFunctionOperators.Add("sumRecordNumber");
            CustomFunctionOperators.Add("sumWAvg");
        }
    }
}
