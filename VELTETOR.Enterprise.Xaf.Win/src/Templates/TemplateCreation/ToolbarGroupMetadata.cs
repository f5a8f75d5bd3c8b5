namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{
    /// <summary>
    /// Information about a toolbar group
    /// </summary>
    public class ToolbarGroupMetadata : BaseGroupMetadata
    {
		/// <summary>
		/// Specifies whether both, the toolbar group and it's bar items should be displayed as a single drop down list
		/// </summary>
		public bool IsDropDownGroup { get; set; }

		/// <summary>
		/// Specifies whether the toolbar group should start a new group
		/// </summary>
		public bool BeginGroup { get; set; }

		/// <summary>
		/// Creates a new instance
		/// </summary>
		/// <param name="id">An id for this instance</param>
		internal ToolbarGroupMetadata(string id) : base(id)
        {

        }
    }
}
