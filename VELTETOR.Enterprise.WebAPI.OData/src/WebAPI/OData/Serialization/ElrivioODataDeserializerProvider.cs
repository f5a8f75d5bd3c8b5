/*
 * Makes the OData formatter use a single ElrivioODataResourceDeserializer for all entity and
 * complex types, and the default deserializers for everything else.
 */
using System;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Formatter.Deserialization;
using Microsoft.OData.Edm;
using VELTETOR.WebAPI;

namespace VELTETOR.Enterprise.WebAPI.OData.Serialization
{
    public class ElrivioODataDeserializerProvider : DefaultODataDeserializerProvider
    {
        ElrivioODataResourceDeserializer customODataResourceDeserializer;
        
        public ElrivioODataDeserializerProvider(IServiceProvider rootContainer) : base (rootContainer) {
            // Created once per provider and given the provider itself; MapElrivioOData registers
            // the provider as a singleton of the route container.
            customODataResourceDeserializer = new ElrivioODataResourceDeserializer(this);
        }
        
        public override ODataEdmTypeDeserializer GetEdmTypeDeserializer(IEdmTypeReference edmType)
        {
            if (edmType.IsEntity())
            {
                return customODataResourceDeserializer;
            }
            if (edmType.IsComplex())
            {
                return customODataResourceDeserializer;
            }

            return base.GetEdmTypeDeserializer(edmType);
        }
    }
}
