/*
 * Localizes validation exception messages from the UserVisibleExceptions resources embedded in
 * this assembly. The resource localizer builds resource manager parameters from that base name,
 * the listed names and this assembly. Activate then stores the localizer as the shared Instance of
 * the template that ValidationExceptionLocalizer is built on, keyed by ValidationExceptionId.
 */
using DevExpress.ExpressApp.Localization;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public class ValidationExceptionResourceLocalizer : UserVisibleExceptionResourceLocalizer
    {
        protected override IXafResourceManagerParameters GetXafResourceManagerParameters()
        {
            return new XafResourceManagerParameters(null,
                new[] {
                    "Exceptions",
                    "UserVisibleExceptions",
                    "Validation"
                },
                $"VELTETOR.Enterprise.Xaf.Win.Localization.UserVisibleExceptions",
                string.Empty,
                GetType().Assembly);
        }

        public override void Activate()
        {
            ExceptionLocalizerTemplate<ValidationExceptionResourceLocalizer, ValidationExceptionId>.Instance = this;
        }
    }

    public class ValidationExceptionLocalizer : ExceptionLocalizerTemplate<ValidationExceptionResourceLocalizer, ValidationExceptionId>
    { }
}
