/*
 * Applies the font size delta kept by FontSizeChanger to a grid view's header panel and rows. The
 * constructor requires a wrapper and records the view's starting header and row fonts.
 * EnableFontSizeChange subscribes the view's MouseWheel to the base handler. Disposing
 * unsubscribes and drops the wrapper, after which UpdateControls does nothing.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.XtraGrid.Views.Base;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    internal sealed class GridFontSizeChanger : FontSizeChanger
    {
        private IGridListWrapper GridWrapper { get; set; }
        private System.Drawing.Font DefaultHeaderFont { get; set; }
        private System.Drawing.Font DefaultRowFont { get; set; }

        public GridFontSizeChanger(IGridListWrapper gridWrapper, ElrivioSingleChoiceAction action) : base(action)
        {
            ElrivioArgumentException.ThrowIfNull(gridWrapper, nameof(gridWrapper));
            GridWrapper = gridWrapper;
            DefaultHeaderFont = gridWrapper.GridView.Appearance.HeaderPanel.Font;
            DefaultRowFont = gridWrapper.GridView.Appearance.Row.Font;
        }

        public override void EnableFontSizeChange()
        {
            GridWrapper.GridView.MouseWheel += Sender_MouseWheel;
        }

        public override void DisableFontSizeChange()
        {
            // The null checks let a repeated Dispose, or a call after disposal, pass without
            // error.
            if (GridWrapper?.GridView != null)
            {
                GridWrapper.GridView.MouseWheel -= Sender_MouseWheel;
            }
        }

        protected override void Disposing()
        {
            DisableFontSizeChange();
            GridWrapper = null;
        }

        protected override void UpdateControls()
        {
            if (GridWrapper?.GridView != null)
            {
                try
                {
                    // BeginUpdate and EndUpdate batch both appearance changes into one update, and
                    // the finally block makes EndUpdate run even if setting a delta throws.
                    GridWrapper.GridView.BeginUpdate();
                    GridWrapper.GridView.Appearance.HeaderPanel.FontSizeDelta = FontSizeDelta;
                    GridWrapper.GridView.Appearance.Row.FontSizeDelta = FontSizeDelta;
                }
                finally
                {
                    GridWrapper.GridView.EndUpdate();
                }
            }
        }
    }
}
