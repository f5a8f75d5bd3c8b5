/*
 * Property attribute that bundles lookup editor options: three permission flags that default to
 * true, plus an optional data-source property name and tree lookup criteria that default to null.
 * The constructor's optional parameters fill every value, and each stays settable afterwards as a
 * named attribute property.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LookupEditorOptionsAttribute : Attribute
    {
        public bool AllowNew { get; set; }
        public bool AllowOpen { get; set; }
        public bool AllowDelete { get; set; }
        public string TypesToCreateDataSourcePropertyName { get; set; }
        public string TreeLookupCriteria { get; set; }

        public LookupEditorOptionsAttribute(bool allowNew = true, bool allowOpen = true, bool allowDelete = true, string typesToCreateDataSourcePropertyName = null, string treeLookupCriteria = null)
        {
            AllowNew = allowNew;
            AllowOpen = allowOpen;
            AllowDelete = allowDelete;
            TypesToCreateDataSourcePropertyName = typesToCreateDataSourcePropertyName;
            TreeLookupCriteria = treeLookupCriteria;
        }
    }
}
