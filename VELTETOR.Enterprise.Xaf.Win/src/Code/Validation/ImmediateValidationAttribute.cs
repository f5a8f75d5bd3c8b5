using System;
using VELTETOR.Enterprise.Validation;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Validation
{
    /// <summary>
    /// Set on a collection property to choose how its nested list view is validated while it is edited:
    /// <see cref="ImmediateValidationMode.Direct"/> validates each changed row at once,
    /// <see cref="ImmediateValidationMode.Buffered"/> when the row is left; IsEnabled false turns it off.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ImmediateValidationAttribute : Attribute
    {
        public ImmediateValidationAttribute(ImmediateValidationMode mode = ImmediateValidationMode.Buffered, bool isEnabled = true)
        {
            Mode = mode;
            IsEnabled = isEnabled;
        }

        public ImmediateValidationMode Mode { get; }

        public bool IsEnabled { get; }
    }
}
