/*
 * Range control whose only addition is RefreshRange, a public method that runs the base class's
 * protected UpdateRealRange so code outside the control can trigger it.
 */
using DevExpress.XtraScheduler;
using VELTETOR.Utils;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraScheduler.Drawing;
using System;
using System.ComponentModel.Design;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Range
{
    public class ElrivioRangeControl : RangeControl
    {
        public void RefreshRange()
        {
            UpdateRealRange();
        }
    }
}
