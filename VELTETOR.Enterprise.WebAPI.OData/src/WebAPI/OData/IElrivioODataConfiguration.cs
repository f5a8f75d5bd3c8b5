/*
 * Gathers the settings and hooks that the model builder and query attribute consult. It holds
 * vetoes for classes and members, where the builder treats a null answer as false. It also holds
 * the implicit-select switch and its extra member filter, the time zone and namespace, generic
 * controller types, a builder update step, and a value-processing callback for write operations.
 */
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.WebAPI.OData.Abstractions;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.WebAPI.OData.Providers;
using VELTETOR.Enterprise.WebAPI.OData.Serialization;
using System;

namespace VELTETOR.Enterprise.WebAPI.OData
{
    public interface IElrivioODataConfiguration
    {
        TimeZoneInfo TimeZoneInfo { get; }
        bool EnableImplicitSelectOnGetRequests { get; }
        bool AdditionalMemberFilterOnImplicitSelect(ElrivioMemberInfo memberInfo);
        string Namespace { get; }
        bool? ClassCanBePublished(XPClassInfo classInfo);
        bool? MemberCanBePublished(XPMemberInfo memberInfo);
        Type GetGenericControllerType();
        GenericTypeControllerFeatureProvider GetGenericTypeControllerFeatureProvider(XpoODataModelBuilder modelBuilder);
        void UpdateBuilder(XpoODataModelBuilder builder);
        bool IsMemberProcessValueOnWriteOperationsEnabled { get; }
        Func<ElrivioMemberInfo, object, HandledODataValueEventArgs, object> MemberProcessValueOnWriteOperations { get; }
    }
}
