namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;

public partial class ListViewDesigner {
    /// <summary>
    /// A list view has no layout tabs, so there is no document tab to add.
    /// </summary>
    public override void AddDocumentTab() {
    }

    /// <summary>
    /// A list view has no layout tabs, so there is no attachment tab to remove.
    /// </summary>
    public override void RemoveAttachmentTab() {
    }
}
