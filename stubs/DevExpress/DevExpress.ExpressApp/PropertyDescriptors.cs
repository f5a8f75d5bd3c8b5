// Stands in for DevExpress.ExpressApp's XafPropertyDescriptorCollection and CustomizePropertyDescriptorCollectionEventArgs,
// written from this project's callers: the property descriptors a list editor binds its columns to, made for a type
// info, which a handler may change before they are used.
using System.ComponentModel;
using DevExpress.ExpressApp.DC;

namespace DevExpress.ExpressApp
{
    /// <summary>The property descriptors of the members of a type info.</summary>
    public class XafPropertyDescriptorCollection : PropertyDescriptorCollection
    {
        public XafPropertyDescriptorCollection(ITypeInfo typeInfo)
            : base(new PropertyDescriptor[0])
        {
            TypeInfo = typeInfo;
        }

        public ITypeInfo TypeInfo { get; }
    }

    public class CustomizePropertyDescriptorCollectionEventArgs : System.EventArgs
    {
        public CustomizePropertyDescriptorCollectionEventArgs(PropertyDescriptorCollection propertyDescriptorCollection)
        {
            PropertyDescriptorCollection = propertyDescriptorCollection;
        }

        public PropertyDescriptorCollection PropertyDescriptorCollection { get; }
    }
}
