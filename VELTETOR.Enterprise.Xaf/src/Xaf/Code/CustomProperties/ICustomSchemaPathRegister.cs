/*
 * Returns the custom schema paths that apply to a given ElrivioTypeInfo.
 */
using System.Collections.Generic;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Code.CustomProperties
{
    public interface ICustomSchemaPathRegister
    {
        IEnumerable<CustomSchemaPath> GetPaths(ElrivioTypeInfo typeInfo);
    }
}
