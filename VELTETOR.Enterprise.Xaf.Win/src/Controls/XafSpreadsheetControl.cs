/*
 * Hosts a DevExpress spreadsheet and ribbon in one user control, and hands callers those same
 * inner controls through read-only properties so they can configure them directly.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Controls
{
    public partial class XafSpreadsheetControl : UserControl
    {
        public XafSpreadsheetControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the hosted control itself, so changes made through it act on the displayed
        /// spreadsheet.
        /// </summary>
        public SpreadsheetControl SpreadSheetControl
        {
            get
            {
                return spreadsheetControl1;
            }
        }

        public RibbonControl Ribbon
        {
            get
            {
                return ribbonControl1;
            }
        }
    }
}
