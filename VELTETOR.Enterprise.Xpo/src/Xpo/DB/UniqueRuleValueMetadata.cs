/*
 * Holds what one unique-rule check collects for a target object: the object itself, a criteria
 * operator, a list of property values with a list of user-friendly value names, and a flag telling
 * whether a result was written. GetPropertyValueIdentificator joins the values into one lower-case
 * key, and TargetObjectId reads the object's key property the first time it is used.
 */
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xpo.DB
{
    public class UniqueRuleValueMetadata
    {
        /// <summary>
        /// Used only as the initial capacity of both lists, so nothing here stops them from growing
        /// past ten.
        /// </summary>
        public const int MAX_PROPERTY_COUNT = 10;

        public ElrivioBaseObject TargetObject { get; }

        private string? targetObjectId;
        public string TargetObjectId
        {
            get
            {
                // The value is cached after the first read, but a null, empty or whitespace result
                // is read again on the next access.
                if (string.IsNullOrWhiteSpace(targetObjectId))
                {
                    targetObjectId = TargetObject.ClassInfo.KeyProperty.GetValue(TargetObject).ToString();
                }

                return targetObjectId;
            }
        }

        public CriteriaOperator CriteriaOperator { get; internal set; }

        public List<string> PropertyUserFriendlyValueNames { get; }

        public List<string> PropertyValues { get; }

        public bool IsResultWritten { get; internal set; } = false;

        public UniqueRuleValueMetadata(ElrivioBaseObject targetObject)
        {
            ElrivioArgumentException.ThrowIfNull(targetObject, nameof(targetObject));

            TargetObject = targetObject;
            PropertyValues = new List<string>(MAX_PROPERTY_COUNT);
            PropertyUserFriendlyValueNames = new List<string>(MAX_PROPERTY_COUNT);
        }

        internal string GetPropertyValueIdentificator()
        {
            // Values "ABC" and "x1" give "abc;x1", so keys that differ only in case match each
            // other.
            return string.Join(";", PropertyValues).ToLowerInvariant();
        }
    }
}
