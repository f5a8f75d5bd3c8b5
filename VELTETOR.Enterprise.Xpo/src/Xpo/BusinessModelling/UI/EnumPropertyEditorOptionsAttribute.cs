using System;

namespace VELTETOR.Enterprise.Xpo.BusinessModelling.UI
{
    /// <summary>
    /// Specifies the options for the enum property editor.
    /// <para><see cref="DataSourceMethod"/></para>
    /// <para><see cref="SortByCaption"/></para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EnumPropertyEditorOptionsAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the name of the method that provides the items to be rendered. 
        /// </summary>
        public string DataSourceMethod { get; set; }

        /// <summary>
        /// Gets or sets whether the items will be sorted by their captions.
        /// </summary>
        public bool SortByCaption { get; set; }
    }
}
