using System;
namespace VELTETOR.Enterprise.Validation.Errors
{
    /// <summary>
    /// Validation error for missing properties.
    /// </summary>
    public class PropertyNotFoundError : ApplicationValidationError{
        /// <summary>
        /// Type for which the property was not found.
        /// </summary>
        /// <value>Type</value>
        public Type TargetType { get; }
        /// <summary>
        /// Creates new PropertyNotFoundError instance.
        /// </summary>
        /// <param name="targetType">Type for which the property was not found.</param>
        /// <param name="propertyName">Name of the missing property.</param>
        public PropertyNotFoundError(Type targetType, string propertyName){
            // The target type is kept for callers but does not appear in the plain text message.
            TargetType = targetType;
            PropertyName = propertyName;
        }
        /// <summary>
        /// Returns plain text.
        /// </summary>
        /// <returns>Plain text.</returns>
        public override string ToPlainText(){
            return "Property '" + PropertyName + "' was not found.";
        }
    }
}
