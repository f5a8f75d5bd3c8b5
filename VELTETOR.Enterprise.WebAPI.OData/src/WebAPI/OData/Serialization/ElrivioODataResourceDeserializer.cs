/*
 * Customizes how OData request bodies are applied to entity objects. Navigation properties in the
 * payload are ignored, and properties unknown to the EDM type are skipped. For typed deltas and
 * Elrivio objects, each value is checked against XPO member metadata before the base deserializer
 * assigns it. Nulls on non-nullable non-string members and DateTime values below
 * ModelSetup.ZERO_DATE_TIME are rejected, read-only or unmapped members are dropped silently, and
 * null-argument failures from the base are rethrown with the property name.
 */
using System;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Formatter.Deserialization;
using Microsoft.OData;
using Microsoft.OData.Edm;

using DevExpress.Xpo;

namespace VELTETOR.Enterprise.WebAPI.OData.Serialization
{
    public class ElrivioODataResourceDeserializer : ODataResourceDeserializer
    {
        public ElrivioODataResourceDeserializer(ODataDeserializerProvider deserializerProvider) : base(deserializerProvider)
        {
        }

        public override void ApplyNestedProperty(object resource, ODataNestedResourceInfoWrapper resourceInfoWrapper, IEdmStructuredTypeReference structuredType, ODataDeserializerContext readContext)
        {
            // The EDM property is looked up by the nested resource's name on the declared
            // structured type.
            IEdmProperty property = structuredType.FindProperty(resourceInfoWrapper.NestedResourceInfo.Name);

            if (property is IEdmNavigationProperty)
            {
                // DO NOT USE THIS!!!!
                // Since the OData API does not allow us to exclude Associations from the request body, we cannot allow
                // the ElrivioODataResourceDeserializer to modify any nested property that is also a Navigation Property.
                // This will cause unexpected errors when updating the current resource. For example, in the case of
                // performing a sync from Salesforce, the Pricebook for an OpportunityItem is being populated after the
                // PricebookEntry and by the time we are updating the OpportunityItem, a standard validation that checks
                // for un-colliding Pricebooks would be marked to fail since we don't actual send the Pricebook through
                // the configured endpoint.
                return;
            }

            // Anything that is not a navigation property goes to the base implementation,
            // including a name not found on the type.
            base.ApplyNestedProperty(resource, resourceInfoWrapper, structuredType, readContext);
        }

        public override void ApplyStructuralProperty(object resource, ODataProperty structuralProperty, IEdmStructuredTypeReference structuredType, ODataDeserializerContext readContext)
        {
            bool hasProperty = HasProperty(structuralProperty, structuredType, readContext.Model);
            if (!hasProperty)
            {
                // When property from payload is not on the FE Model, Items are not initialized, see XpoHelper.CreateXpoObject
                return;
            }

            // Metadata checks run only for typed deltas and Elrivio business objects; any other
            // resource goes straight to the base assignment.
            if (resource is TypedDelta || resource is ElrivioBaseObject)
            {
                Type memberType = null;
                if (resource is TypedDelta delta)
                {
                    // For a delta, the target type is the delta's structured type, not the type of
                    // the Delta wrapper itself.
                    memberType = delta.StructuredType;
                }
                else if (resource is PersistentBase persistent)
                {
                    memberType = persistent.GetType();
                }

                if (memberType != null)
                {
                    // Member metadata comes from XpoCache by CLR type, and the member is matched
                    // by the payload property name.
                    ElrivioTypeInfo stTypeInfo = XpoCache.FindTypeInfo(memberType);
                    ElrivioMemberInfo member = stTypeInfo.FindMember(structuralProperty.Name, false);

                    if (member != null && !member.Source.MemberTypeInfo.IsNullable && structuralProperty.Value == null)
                    {
                        // string is a bit complicated. it is implicitly convertible to null. so any string property is
                        // ignored on value assignment. we have to add addiitonal checks since it is nullable/not nullable with
                        // DataAnnotations only.
                        if (member.Source.MemberType != typeof(string))
                        {
                            throw new ArgumentException("Sending a null value on non nullable property is not allowed.", structuralProperty.Name);
                        }
                    }

                    // The payload value is cast to DateTimeOffset before it is compared with
                    // ModelSetup.ZERO_DATE_TIME. A DateTime member that receives an earlier value
                    // fails with an ArgumentException naming the property.
                    if (member != null && member.Source.MemberType == typeof(DateTime) && (DateTimeOffset)structuralProperty.Value < ModelSetup.ZERO_DATE_TIME)
                    {
                        throw new ArgumentException($"Sending a DateTime value ({((DateTimeOffset)structuralProperty.Value)}) smaller " +
                                                    $"than minimal value {ModelSetup.ZERO_DATE_TIME} is not allowed.", structuralProperty.Name);

                    }

                    // Unknown members are dropped here too. This step comes after the null and
                    // minimum-date checks, so those checks still reject bad values sent to
                    // read-only members.
                    if (member == null || member.Source.IsReadOnly)
                    {
                        // setting values might throw out exceptions in OData.ApplyStructuralProperty (for read-only
                        // values) e.g. JW type fields might have a hard coded value that is present in the original
                        // payload. this code drops the applying of this property.
                        return;
                    }
                }
            }

            try
            {
                base.ApplyStructuralProperty(resource, structuralProperty, structuredType, readContext);
            }
            catch (ArgumentNullException nu)
            {
                // Rewraps the error with the property name as a prefix, for example "Property
                // 'Name' - <original message>", and keeps the original as the inner exception.
                ArgumentNullException newThrow = new ArgumentNullException("Property '" + structuralProperty.Name + "' - " + nu.Message, nu);
                throw newThrow;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false only when the definition is an EdmStructuredType that lacks the property;
        /// for any other definition type the property is assumed to exist.
        /// </summary>
        private bool HasProperty(ODataProperty structuralProperty, IEdmStructuredTypeReference structuredType, IEdmModel model)
        {
            if (structuredType.Definition is EdmStructuredType definition)
            {
                IEdmProperty property = definition.FindProperty(structuralProperty.Name);
                return property != null;
            }

            return true;
        }
    }
}
