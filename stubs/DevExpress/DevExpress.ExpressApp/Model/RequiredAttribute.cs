// Stands in for DevExpress.ExpressApp.Model.RequiredAttribute (marks a property of a model interface whose value must
// be given), written from this project's callers (027 IModelUnboundColumn.Caption).
using System;

namespace DevExpress.ExpressApp.Model
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredAttribute : Attribute
    {
    }
}
