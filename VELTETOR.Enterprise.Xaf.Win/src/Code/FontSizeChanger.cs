/*
 * Base class for changing a control's font size by a delta, either from code or with Ctrl plus the
 * mouse wheel. It keeps that delta in step with a single-choice action whose item ids are the
 * delta values as strings. Subclasses hook their wheel event to Sender_MouseWheel in
 * EnableFontSizeChange and apply FontSizeDelta to their controls in UpdateControls. Wheel changes
 * also select the matching action item; SetFontSizeDelta does not.
 */
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public abstract class FontSizeChanger : IDisposable
    {
        private readonly ElrivioSingleChoiceAction _fontSizeAction;

        /// <summary>
        /// Wheel changes stay within -2 to 7 inclusive; SetFontSizeDelta applies any value without
        /// this check.
        /// </summary>
        public const int MinimumFontSizeDelta = -2;
        public const int MaximumFontSizeDelta = 7;

        protected abstract void UpdateControls();

        public abstract void EnableFontSizeChange();
        public abstract void DisableFontSizeChange();

        protected FontSizeChanger(ElrivioSingleChoiceAction action)
        {
            _fontSizeAction = action;
            XafFontSizeChangerAction = _fontSizeAction;
        }

        public int FontSizeDelta
        {
            get;
            private set;
        }

        public SingleChoiceAction XafFontSizeChangerAction
        {
            get;
        }

        public void SetFontSizeDelta(int fontSizeDelta)
        {
            SetFotnSizeDeltaCore(fontSizeDelta, false);
        }

        /// <summary>
        /// Stores the delta and calls UpdateControls before touching the action, so the controls
        /// change even when no action item has a matching id.
        /// </summary>
        private void SetFotnSizeDeltaCore(int fontSizeDelta, bool updateXafAction)
        {
            FontSizeDelta = fontSizeDelta;
            UpdateControls();
            if (updateXafAction)
            {
                try
                {
                    XafFontSizeChangerAction.BeginUpdate();

                    // Selects an item only when the current one differs; for a delta of 3 it looks
                    // up the item with id "3". The finally block pairs EndUpdate with BeginUpdate
                    // even if the lookup throws.
                    if (XafFontSizeChangerAction.SelectedItem == null || XafFontSizeChangerAction.SelectedItem.Id != FontSizeDelta.ToString())
                    {
                        XafFontSizeChangerAction.SelectedItem = _fontSizeAction.FindItemById(FontSizeDelta.ToString());
                    }
                }
                finally
                {
                    XafFontSizeChangerAction.EndUpdate();
                }
            }
        }

        protected void Sender_MouseWheel(object sender, MouseEventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control && e.Delta != 0)
            {
                // A negative wheel delta shrinks the font by one step and a positive one grows it
                // by one step. For example, at 7 a forward wheel gives 8, which is out of range
                // and ignored, yet the event is still marked handled.
                var newDelta = e.Delta < 0 ? FontSizeDelta - 1 : FontSizeDelta + 1;
                if (newDelta >= MinimumFontSizeDelta && newDelta <= MaximumFontSizeDelta)
                {
                    SetFotnSizeDeltaCore(newDelta, true);
                }

                // Marking DXMouseEventArgs handled stops further default handling of this
                // Ctrl+wheel event by the control.
                if (e is DevExpress.Utils.DXMouseEventArgs)
                    ((DevExpress.Utils.DXMouseEventArgs)e).Handled = true;
            }
        }

        public void Dispose()
        {
            Disposing();
            GC.SuppressFinalize(this);
        }

        protected virtual void Disposing()
        {
        }
    }
}
