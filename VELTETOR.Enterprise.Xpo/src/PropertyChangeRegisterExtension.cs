/*
 * Guards an object against string values longer than their mapped column. Each persistent string
 * property is read and compared with its field size. The first value that is too long raises a
 * SizeAttributeValidationException that carries the member, the object, both sizes and the value.
 */
using System;
using System.Linq;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.Localization;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Checks of property values before an object is saved.
    /// </summary>
    public static class PropertyChangeRegisterExtension
    {
        /// <summary>
        /// Throws when a persistent string property holds more characters than its column size.
        /// Unlimited columns (size 0 or less) are not checked.
        /// </summary>
        public static void CheckLengthOfStringProperty(this ElrivioBaseObject obj)
        {
            foreach (XPMemberInfo member in obj.ClassInfo.PersistentProperties.OfType<XPMemberInfo>())
            {
                if (member.MemberType != typeof(string))
                {
                    continue;
                }

                int maxSize = member.MappingFieldSize;
                // A null value fails the type pattern, so it passes whatever the size.
                if (maxSize > 0 && member.GetValue(obj) is string value && value.Length > maxSize)
                {
                    // The message joins the localized declaration text, the exceeded-length text
                    // and the two sizes, e.g. a 12-character value in a 10-character column ends
                    // with "12 > 10".
                    string details = string.Format(LocalizationResource.VELTETOR_ELRIVIO_PropertyChangeRegisterExtension_CheckLengthOfStringProperty_PropertyDeclaration, obj.ClassInfo.FullName, member.Name)
                                     + LocalizationResource.VELTETOR_ELRIVIO_PropertyChangeRegisterExtension_CheckLengthOfStringProperty_LengthExceeded
                                     + $"{value.Length} > {maxSize}";
                    // Throwing ends the loop, so only the first over-long property is reported.
                    throw new SizeAttributeValidationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_PropertyChangeRegisterExtension_CheckLengthOfStringProperty_ExceptionMessage, details))
                    {
                        MemberInfo = obj.TypeInfo.FindMember(member.Name, false),
                        CheckedObject = obj,
                        MaxSize = maxSize,
                        CheckedSize = value.Length,
                        CheckedValue = value
                    };
                }
            }
        }
    }
}
