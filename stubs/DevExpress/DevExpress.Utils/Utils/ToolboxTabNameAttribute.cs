// Stands in for DevExpress.Utils.ToolboxTabNameAttribute (the designer toolbox tab a component shows in), written from
// this project's callers.
using System;

namespace DevExpress.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ToolboxTabNameAttribute : Attribute
    {
        public ToolboxTabNameAttribute(string tabName)
        {
            TabName = tabName;
        }

        public string TabName { get; }
    }
}
