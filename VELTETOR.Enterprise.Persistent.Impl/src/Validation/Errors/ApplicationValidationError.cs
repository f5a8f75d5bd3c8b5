using System;
namespace VELTETOR.Enterprise.Validation.Errors;
/// <summary>
/// Base class for all Validation errors.
/// </summary>
public abstract class ApplicationValidationError
{
    /// <summary>
    /// Name of the invalid property.
    /// </summary>
    /// <value>string</value>
    public string? PropertyName { get; protected set; }
    /// <summary>
    /// Indicates whether the error was fatal or not.
    /// </summary>
    public bool IsFatalError { get; internal set; }
    /// <summary>
    /// Exception associated with the error.
    /// </summary>
    public Exception? Exception { get; protected set; }
    /// <summary>
    /// Creates new ApplicationValidationError instance.
    /// </summary>
    public ApplicationValidationError()
    {
    }
    /// <summary>
    /// Returns plain text for the error.
    /// </summary>
    /// <returns>Plain text of the error.</returns>
    public virtual string ToPlainText()
    {
        // Subclasses override this to describe their own error; the base text shows only the
        // property name.
        return "PropertyName: " + PropertyName;
    }
}
