/*
 * A module descriptor that adds a schema path register and a calculated-JSON flag; both can be set
 * and start as null and false.
 */
using VELTETOR.Enterprise.Xaf.Code.CustomProperties;
using System;

namespace VELTETOR.Enterprise.Xaf.Modules;

public class ElrivioCustomPropertyModule : ElrivioXafModule
{
    public ICustomSchemaPathRegister CustomSchemaPathRegister { get; set; }
    public bool CalculatedJsonEnabled { get; set; }

    public ElrivioCustomPropertyModule(string moduleName, Func<string> moduleCaption) : base(moduleName, moduleCaption)
    {
    }
}
