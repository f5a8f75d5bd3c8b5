/*
 * Plugs this service into the shared OData setup. It sets the OData namespace and makes
 * ModelXpoODataController the generic controller. Class and member publishing rules and model
 * building are left to the base class. ConfigureServices passes an instance to AddElrivioOData.
 */
using VELTETOR.BOMES.Interoperability.WebApi.Controllers;
using VELTETOR.Enterprise.WebAPI.OData;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using DevExpress.Xpo.Metadata;
using System;

namespace VELTETOR.BOMES.Interoperability.WebApi;

/// <summary>
/// Configuration of ODATA from ELRIVIO WebApi internals.
/// </summary>
public class ODataApiConfiguration : ElrivioODataConfiguration
{
    public override string Namespace => "VELTETOR.BOMES.Interoperability.WebApi";

    /// <summary>
    /// Returns the base decision unchanged, whether it is null, true or false.
    /// </summary>
    public override bool? ClassCanBePublished(XPClassInfo classInfo)
    {
        return base.ClassCanBePublished(classInfo);
    }

    public override bool? MemberCanBePublished(XPMemberInfo memberInfo)
    {
        return base.MemberCanBePublished(memberInfo);
    }

    public override Type GetGenericControllerType()
    {
        // Returned as an open generic, with its entity and key type parameters unbound.
        return typeof(ModelXpoODataController<,>);
    }

    public override void UpdateBuilder(XpoODataModelBuilder builder)
    {
        base.UpdateBuilder(builder);
    }
}
