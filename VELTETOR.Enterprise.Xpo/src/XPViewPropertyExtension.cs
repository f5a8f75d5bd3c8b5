/*
 * Checks that a criteria string for an XPView property can be parsed into a criteria operator, and
 * reports each failure as an InvalidOperationException with a localized message. Success is
 * signalled by returning true; the method never returns false.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo.Localization;

namespace VELTETOR.Enterprise
{
    public static class XPViewPropertyExtension
    {
        /// <summary>
        /// Validates a string in XPView.ViewProperty search criteria format, based on this string is possible to build a criteria operator. 
        /// </summary>
        /// <param name="viewPropertyCriteria">A search criteria string.</param>
        /// <returns>A search criteria validation result.</returns>
        public static bool ValidatePropertyCriteriaString(string viewPropertyCriteria)
        {
            bool result = true;

            // Null or empty input is rejected in the else branch rather than accepted as valid.
            if (!String.IsNullOrEmpty(viewPropertyCriteria))
            {
                CriteriaOperator basicCriteria = CriteriaOperator.Parse(viewPropertyCriteria, new object[] { });
                // A null parse result is turned into an error instead of being accepted as valid.
                if (basicCriteria == null)
                    throw new InvalidOperationException(String.Format(LocalizationResource.VELTETOR_ELRIVIO_XPViewPropertyExtension_ValidatePropertyCriteriaString_ConvertToCriteriaError,
                        viewPropertyCriteria));

                // The left-operand check applies only when the parsed root is exactly a
                // BinaryOperator; for example, "Amount > 10" qualifies, while other root types
                // pass once parsing succeeds.
                if (basicCriteria.GetType() == typeof(BinaryOperator))
                {
                    BinaryOperator binaryOperator = basicCriteria as BinaryOperator;
                    if (binaryOperator == null)
                        throw new InvalidOperationException(String.Format(LocalizationResource.VELTETOR_ELRIVIO_XPViewPropertyExtension_ValidatePropertyCriteriaString_ConvertToBinaryError,
                            viewPropertyCriteria));

                    if (binaryOperator.LeftOperand == null)
                        throw new InvalidOperationException(String.Format(LocalizationResource.VELTETOR_ELRIVIO_XPViewPropertyExtension_ValidatePropertyCriteriaString_NullCriteriaLeftOperator,
                            viewPropertyCriteria));
                }
            }
            else
            {
                throw new InvalidOperationException(LocalizationResource.VELTETOR_ELRIVIO_XPViewPropertyExtension_ValidatePropertyCriteriaString_NullViewPropertyCriteria);
            }

            return result;
        }
    }
}
