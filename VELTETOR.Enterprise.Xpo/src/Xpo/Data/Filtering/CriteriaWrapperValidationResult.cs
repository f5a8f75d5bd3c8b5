/*
 * Reports which properties and registered parameters failed validation.
 * ElrivioCriteriaWrapper.Validate builds it from what its visitor flags as invalid.
 */
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xpo.Data.Filtering
{
    public class CriteriaWrapperValidationResult
    {
        public bool IsValid { get; }

        public CriteriaPropertyWrapper[] InvalidProperties { get; }

        public string[] InvalidRegisteredParameters { get; }

        /// <summary>
        /// This form marks the result valid and leaves both arrays null.
        /// </summary>
        public CriteriaWrapperValidationResult()
        {
            IsValid = true;
        }

        public CriteriaWrapperValidationResult(IEnumerable<CriteriaPropertyWrapper> invalidProperties = null, IEnumerable<string> invalidRegisteredParameters = null)
        {
            if (invalidProperties != null)
            {
                InvalidProperties = invalidProperties.ToArray();
            }

            if (invalidRegisteredParameters != null)
            {
                InvalidRegisteredParameters = invalidRegisteredParameters.ToArray();
            }

            // The result is valid only when both lists are null or empty, so passing two empty
            // sequences gives a valid result whose arrays are empty rather than null.
            IsValid = (InvalidProperties == null || InvalidProperties.Length == 0) && (InvalidRegisteredParameters == null || InvalidRegisteredParameters.Length == 0);
        }
    }
}
