/*
 * Layout item for one property, visible by default, with an optional row count. The
 * single-argument constructor uses the property name as the id, while the other allows a separate
 * id; FindOrCreatePropertyMember matches by name only.
 */
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Layout
{
    public class LayoutPropertyInfo : LayoutContentInfo
    {
        public bool Visible { get; set; } = true;
        public int? RowCount { get; set; }
        public string PropertyName { get; }
        public override LayoutContentType Type => LayoutContentType.Property;
        internal LayoutPropertyInfo(string propertyName)
            : base(propertyName)
        {
            PropertyName = propertyName;
        }
        internal LayoutPropertyInfo(string propertyName, string id)
            : base(id)
        {
            PropertyName = propertyName;
        }
    }
}
