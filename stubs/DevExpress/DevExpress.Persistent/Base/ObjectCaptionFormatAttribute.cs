// Stands in for DevExpress.Persistent.Base.ObjectCaptionFormatAttribute (the format of the caption a business
// object's detail view is shown with), written from this project's callers.
using System;

namespace DevExpress.Persistent.Base
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class ObjectCaptionFormatAttribute : Attribute
    {
        public ObjectCaptionFormatAttribute(string formatString)
        {
            FormatString = formatString;
        }

        public string FormatString { get; }
    }
}
