/*
 * Supplies the time editor's view info. Its context image padding is computed from the base
 * padding when it is constructed, and again whenever the default look-and-feel style changes.
 */
using System;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.TimeEditor
{
    public class ElrivioTimeEditViewInfo : TextEditViewInfo
    {
        public override Padding ContextImagePadding => ContextImagePaddingCore;
            
        private Padding ContextImagePaddingCore { get; set; }

        public ElrivioTimeEditViewInfo(RepositoryItem item)
            : base(item)
        {
            // This subscribes to the static default look-and-feel, which keeps this instance
            // reachable, so Dispose must unhook the handler before disposing the base.
            UserLookAndFeel.Default.StyleChanged += Default_StyleChanged;
            UpdateImagePadding();
        }

        private void Default_StyleChanged(object sender, EventArgs e)
        {
            UpdateImagePadding();
        }

        private void UpdateImagePadding()
        {
            ContextImagePaddingCore = Code.PaddingUtils.CalculateContextImagePadding(base.ContextImagePadding);
        }

        public override void Dispose()
        {
            UserLookAndFeel.Default.StyleChanged -= Default_StyleChanged;
            base.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
