// Stands in for DevExpress.ExpressApp.DC.XafDefaultPropertyAttribute (the member that names an object in views),
// written from this project's callers.
using System;

namespace DevExpress.ExpressApp.DC
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class XafDefaultPropertyAttribute : Attribute
    {
        public XafDefaultPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
