/*
 * Wraps a single XAF ActionBase reference in a settable property.
 */
using DevExpress.ExpressApp.Actions;

namespace VELTETOR.Enterprise.Xaf.Win.Actions
{
    public class BarItemTag
    {
        public ActionBase Action { get; set; }
    }
}
