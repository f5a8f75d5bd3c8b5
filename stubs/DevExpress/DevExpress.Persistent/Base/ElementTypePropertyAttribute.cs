// Stands in for DevExpress.Persistent.Base.ElementTypePropertyAttribute, written from this project's callers: names
// the property that holds the type an expression or criteria property is written against.
using System;

namespace DevExpress.Persistent.Base
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ElementTypePropertyAttribute : Attribute
    {
        public ElementTypePropertyAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}
