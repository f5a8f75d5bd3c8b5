// Stands in for DevExpress.XtraPrinting.Preview's ribbon print preview (the preview form, the controller of its
// ribbon, the preview pages and their groups of a kind), written from this project's callers: 027 finds the page with
// the Export group and hides that group. No document is rendered.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraPrinting.Preview
{
    /// <summary>The print preview form: a ribbon form whose ribbon holds the preview page.</summary>
    public class PrintPreviewRibbonForm : RibbonForm
    {
        public PrintPreviewRibbonForm()
        {
            Ribbon = new RibbonControl { Dock = DockStyle.Top };
            Controls.Add(Ribbon);
            PrintRibbonController = new PrintRibbonController(Ribbon);
        }

        public PrintRibbonController PrintRibbonController { get; }
    }

    /// <summary>Puts the preview page (one group per kind) on a ribbon and finds the preview pages there.</summary>
    public class PrintRibbonController : Component
    {
        public PrintRibbonController(RibbonControl ribbonControl)
        {
            RibbonControl = ribbonControl;
            var page = new PrintPreviewRibbonPage { Text = "Print Preview" };
            foreach (PrintPreviewRibbonPageGroupKind kind in System.Enum.GetValues(typeof(PrintPreviewRibbonPageGroupKind)))
                page.Groups.Add(new PrintPreviewRibbonPageGroup(kind) { Text = kind.ToString() });
            ribbonControl.Pages.Add(page);
        }

        public RibbonControl RibbonControl { get; }

        public IEnumerable<PrintPreviewRibbonPage> PreviewRibbonPages => RibbonControl.Pages.OfType<PrintPreviewRibbonPage>();
    }

    public class PrintPreviewRibbonPage : RibbonPage
    {
        public IEnumerable<PrintPreviewRibbonPageGroup> PreviewRibbonPageGroups => Groups.OfType<PrintPreviewRibbonPageGroup>();
    }

    /// <summary>A group of the preview page, of a kind (print, export...).</summary>
    public class PrintPreviewRibbonPageGroup : RibbonPageGroup
    {
        public PrintPreviewRibbonPageGroup(PrintPreviewRibbonPageGroupKind kind) { Kind = kind; }

        public PrintPreviewRibbonPageGroupKind Kind { get; }
    }
}
