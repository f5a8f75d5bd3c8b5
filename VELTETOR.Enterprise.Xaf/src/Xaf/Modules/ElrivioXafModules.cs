/*
 * Creates one descriptor per module, each named after its property. Localization and
 * CustomProperties get localized captions, while Workflow uses its own name as its caption. The
 * CustomProperties entry uses the specialised custom-property module type.
 */
using VELTETOR.Enterprise.Xaf.Localization;

namespace VELTETOR.Enterprise.Xaf.Modules
{
    public class ElrivioXafModules
    {
        public ElrivioXafModule Localization { get; } = new ElrivioXafModule(nameof(Localization), () => LocalizationResource.Localization);
#pragma warning disable S1075 // URIs should not be hardcoded
        public ElrivioXafModule Workflow { get; } = new ElrivioXafModule(nameof(Workflow), () => nameof(Workflow));
#pragma warning restore S1075 // URIs should not be hardcoded

        public ElrivioCustomPropertyModule CustomProperties { get; } = new ElrivioCustomPropertyModule(nameof(CustomProperties), () => LocalizationResource.CustomProperties);
    }
}
