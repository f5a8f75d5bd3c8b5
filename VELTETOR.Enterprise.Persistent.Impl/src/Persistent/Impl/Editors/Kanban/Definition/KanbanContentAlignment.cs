namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition
{
    /// <summary>
    /// Specifies the content alignment settings.
    /// </summary>
    public enum KanbanContentAlignment
    {
        /// <summary>
        /// Inherits the content alignment from predefined setting.
        /// </summary>
        Default,
        /// <summary>
        /// Aligns the content to the top left corner of the content area.
        /// </summary>
        TopLeft,
        /// <summary>
        /// Aligns the content to the top center of the content area.
        /// </summary>
        TopCenter,
        /// <summary>
        /// Aligns the content to the top right corner of the content area. 
        /// </summary>
        TopRight,
        /// <summary>
        /// Aligns the content to the middle left of the content area.
        /// </summary>
        MiddleLeft,
        /// <summary>
        /// Aligns the content to the center of the content area.
        /// </summary>
        MiddleCenter,
        /// <summary>
        /// Aligns the content to the middle right of the content area.
        /// </summary>
        MiddleRight,
        /// <summary>
        /// Aligns the content to the lower left corner of the content area.
        /// </summary>
        BottomLeft,
        /// <summary>
        /// Aligns the content to the lower center of the content area.
        /// </summary>
        BottomCenter,
        /// <summary>
        /// Aligns the content to the lower right corner of the content area.
        /// </summary>
        BottomRight,
        /// <summary>
        /// Has no summary, unlike the other members; it is last, so appending before it shifts its
        /// value.
        /// </summary>
        Manual,
    }
}
