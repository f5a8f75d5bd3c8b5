/*
 * Editor option attribute for string properties or fields; DrawBorders starts true, matching its
 * DefaultValue.
 */
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class StringPropertyEditorOptionsAttribute : Attribute
    {
        [DefaultValue(true)]
        public bool DrawBorders { get; set; } = true;
    }
}
