// Stands in for DevExpress.XtraPrinting.Preview.PrintPreviewRibbonPageGroupKind (the kind of a group of the print
// preview's ribbon), written from this project's callers: 027 hides the preview's Export group.
namespace DevExpress.XtraPrinting.Preview
{
    public enum PrintPreviewRibbonPageGroupKind
    {
        Export
    }
}
