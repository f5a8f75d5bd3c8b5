/*
 * Property attribute holding the text shown for a null value. The shared Default instance starts
 * with NullText null, and NullText remains settable.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class NullTextAttribute : Attribute
    {
        public static NullTextAttribute Default { get; } = new NullTextAttribute(null);
        public NullTextAttribute(string nullText)
        {
            NullText = nullText;
        }
        public string NullText { get; set; }

    }
}
