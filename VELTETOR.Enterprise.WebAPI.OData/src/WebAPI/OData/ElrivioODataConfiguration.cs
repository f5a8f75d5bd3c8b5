/*
 * Supplies the overridable publishing and write policy for the OData layer, together with fixed
 * internal rules. The abstract class provides what AddElrivioOData and MapElrivioOData read: time
 * zone, namespace, which classes and members may be published, the generic controller type and
 * extra operations added to the model builder. Its write-value hook wraps an optional
 * customization and records whether the value changed. The internal class holds rules that cannot
 * be overridden: hiding the script types, authentication settings on system setup and members
 * stored through the security value converter, and keeping the author and owner reference members
 * out of writes.
 */
using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Formatter.Deserialization;
using Microsoft.AspNet.OData.Formatter.Serialization;
using Microsoft.AspNet.OData.Routing.Conventions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Microsoft.OData;
using Microsoft.OData.Edm;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Interoperability;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.WebAPI.OData.Controllers;
using VELTETOR.Enterprise.WebAPI.OData.Providers;
using VELTETOR.Enterprise.WebAPI.OData.Serialization;
using VELTETOR.Utils;
using VELTETOR.WebAPI.Caching;

namespace VELTETOR.Enterprise.WebAPI.OData
{
    public abstract class ElrivioODataConfiguration : IElrivioODataConfiguration
    {
        /// <summary>
        /// A getter-only auto-property with no initializer, so it is false unless a subclass
        /// overrides it.
        /// </summary>
        public virtual bool IsMemberProcessValueOnWriteOperationsEnabled { get; } // No need for default configuration - Is not optional

        public virtual Func<ElrivioMemberInfo, object, HandledODataValueEventArgs, object> MemberProcessValueOnWriteOperations
        {
            get
            {
                // When disabled, this returns null rather than a pass-through delegate, so callers
                // must check for null.
                if (!IsMemberProcessValueOnWriteOperationsEnabled)
                    return null;
                return (memberInfo, value, args) =>
                   {
                       // The original is kept to compare after customization. != on object
                       // compares references, so returning the same instance leaves the flag
                       // unchanged, while a new boxed or string instance with an equal value sets
                       // it.
                       var valueBackup = value;
                       if (CustomizeMemberProcessValueOnWriteOperations != null)
                           value = CustomizeMemberProcessValueOnWriteOperations(memberInfo, value, args);
                       // The flag is only ever raised here, never cleared; if earlier processing
                       // marked the value modified it stays true.
                       if (!args.IsValueModified)
                           args.IsValueModified = valueBackup != value;
                       return value;
                   };
            }
        }

        /// <summary>
        /// Null by default, in which case the wrapper returns the value unchanged and the flag
        /// stays as it was.
        /// </summary>
        public virtual Func<ElrivioMemberInfo, object, HandledODataValueEventArgs, object> CustomizeMemberProcessValueOnWriteOperations { get; } // No need for default configuration - Is not optional

        /// <summary>
        /// UTC by default; MapElrivioOData applies whatever this returns to the route builder.
        /// </summary>
        public virtual TimeZoneInfo TimeZoneInfo { get { return TimeZoneInfo.Utc; } }

        public virtual bool EnableImplicitSelectOnGetRequests { get { return false; } }

        public virtual bool AdditionalMemberFilterOnImplicitSelect(ElrivioMemberInfo memberInfo)
        {
            return false;
        }

        /// <summary>
        /// Uses the namespace of the concrete subclass, so the EDM namespace follows wherever the
        /// subclass is declared.
        /// </summary>
        public virtual string Namespace { get { return GetType().Namespace; } }

        public virtual bool? ClassCanBePublished(XPClassInfo classInfo)
        {
            return true;
        }

        public virtual bool? MemberCanBePublished(XPMemberInfo memberInfo)
        {
            // For types that implement IBaseSafeDeleting only DateSafelyDeleted is hidden; every
            // other member, on any class, is published.
            if (typeof(IBaseSafeDeleting).IsAssignableFrom(memberInfo.Owner.ClassType))
            {
                if (memberInfo.Name == nameof(IBaseSafeDeleting.DateSafelyDeleted))
                {
                    return false;
                }
            }

            return true;
        }

        public virtual GenericTypeControllerFeatureProvider GetGenericTypeControllerFeatureProvider(XpoODataModelBuilder modelBuilder)
        {
            var genericControllerType = GetGenericControllerType();
            return new GenericTypeControllerFeatureProvider(modelBuilder, genericControllerType);
        }

        public virtual Type GetGenericControllerType()
        {
            return typeof(XpoODataController<,>);
        }

        /// <summary>
        /// Adds an unbound function GetCustomProperties(guid, objectType), a function bound to
        /// WorkflowStatus named after GetSymbol, and an action bound to the ApplicationNotification
        /// collection taking an int UserId. nameof ties the operation names to the controller
        /// methods. An override that does not call base drops all three.
        /// </summary>
        public virtual void UpdateBuilder(XpoODataModelBuilder builder)
        {
            var customPropertiesFunction = builder.Function("GetCustomProperties").Returns<IActionResult>();
            customPropertiesFunction.Parameter<string>("guid");
            customPropertiesFunction.Parameter<string>("objectType");
            var action = builder.EntityType<WorkflowStatus>().Function(nameof(WorkflowStatusesController.GetSymbol));
            action.Returns<IActionResult>();
            builder.EntityType<ApplicationNotification>().Collection.Action(nameof(ApplicationNotificationsController.MarkAllNotificationsAsRead)).Returns<IActionResult>().Parameter<int>("UserId");
        }
    }

    internal sealed class ElrivioODataInternalConfiguration
    {
        public static bool ClassCanBePublished(XPClassInfo classInfo)
        {
            // Exact type comparison, so subclasses of Script or ScriptComponent are not excluded
            // by this check.
            if (classInfo.ClassType == typeof(Script) || classInfo.ClassType == typeof(ScriptComponent))
                return false;

            return true;
        }

        internal static bool MemberCanBePublished(XPMemberInfo memberInfo)
        {
            // Hide secure data
            if (memberInfo.Name.StartsWith("Authentication_") && memberInfo.Owner.ClassType.IsAssignableTo(typeof(BusinessModelling.SystemSetup)))
                return false;

            // Only the first ValueConverterAttribute on the member is inspected.
            var convAttrib = memberInfo.Attributes.OfType<ValueConverterAttribute>().FirstOrDefault();
            if (convAttrib != null)
            {
                var converter = convAttrib.ConverterType;
                if (converter == typeof(Enterprise.Xpo.ValueConverters.SecurityValueConverter))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a new delegate on each access. Member names are matched exactly and
        /// case-sensitively against the three audit reference names.
        /// </summary>
        internal static Func<ElrivioMemberInfo, bool> IsMemberAllowedOnWriteOperations
        {
            get
            {
                Func<ElrivioMemberInfo, bool> isMemberAllowedOnWriteOperations = (memberInfo) =>
                    !new[] { "ObjectOwnerRefId", "ObjectLastUpdateAuthorRefId", "ObjectAuthorRefId" }.Contains(memberInfo.Name);

                return isMemberAllowedOnWriteOperations;
            }
        }
    }
}
