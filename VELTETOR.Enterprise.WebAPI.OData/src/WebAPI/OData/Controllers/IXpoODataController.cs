/*
 * Lets query filters ask a controller for its persistent entity type and key type.
 */
using System;

namespace VELTETOR.Enterprise.WebAPI.OData.Controllers
{
    public interface IXpoODataController
    {
        Type GetPersistentType();
        Type GetKeyType();
    }
}
