/*
 * Abstract base for view designers, which lay out a view and add or remove document tabs; the
 * static flags are shared by every designer.
 */
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;

public abstract class XafViewDesigner {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool CanDesignESENT { get; set; }
    public static bool IncludeHasDocuments { get; set; }
    public static bool IncludeHasComments { get; set; }

    public abstract void LayoutView();
    public abstract void AddDocumentTab();
    public abstract void RemoveAttachmentTab();
}
