// Stands in for DevExpress.ExpressApp.Model.ModelDefaultAttribute (the default value a member or class gives a
// property of its application model node), written from this project's callers.
using System;

namespace DevExpress.ExpressApp.Model
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class ModelDefaultAttribute : Attribute
    {
        public ModelDefaultAttribute(string name, string value)
        {
            PropertyName = name;
            PropertyValue = value;
        }

        public string PropertyName { get; }

        public string PropertyValue { get; }
    }
}
