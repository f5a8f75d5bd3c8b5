/*
 * Extends the common module options with a schema path register and a calculated-JSON switch that
 * starts enabled.
 */
using VELTETOR.Enterprise.Xaf.Code.CustomProperties;

namespace VELTETOR.Enterprise.Xaf.Modules.ApplicationBuilder;

public class ElrivioCustomSchemaModuleOptions : ElrivioXafModuleOptions
{
    public ICustomSchemaPathRegister CustomSchemaPathRegister { get; set; }
    public bool CalculatedJsonEnabled { get; set; } = true;
}
