// Stands in for DevExpress.ExpressApp.Editors.CriteriaOptionsAttribute (marks a string property as a criteria over the
// type another member names), written from this project's callers.
using System;

namespace DevExpress.ExpressApp.Editors
{
    /// <summary>The property holds criteria text over the objects of the type the member <see cref="ObjectTypeMemberName"/> holds.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class CriteriaOptionsAttribute : Attribute
    {
        public CriteriaOptionsAttribute(string objectTypeMemberName)
        {
            ObjectTypeMemberName = objectTypeMemberName;
        }

        public string ObjectTypeMemberName { get; }
    }
}
