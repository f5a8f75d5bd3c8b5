// Stands in for DevExpress.XtraBars.Navigation (the accordion navigation control and its elements), written from this
// project's callers.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Navigation
{
    public class AccordionControl : Control
    {
        public AccordionControlElementCollection Elements { get; } = new AccordionControlElementCollection();
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public class AccordionControlElement
    {
        public string Text { get; set; }
        public bool Expanded { get; set; }
        public AccordionControlElementCollection Elements { get; } = new AccordionControlElementCollection();
    }

    public class AccordionControlElementCollection : Collection<AccordionControlElement> { }
}
