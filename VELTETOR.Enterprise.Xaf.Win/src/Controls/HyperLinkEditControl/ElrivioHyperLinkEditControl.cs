/*
 * A HyperLinkEdit variant that opens its link only while Ctrl alone is held, and shows a hand
 * cursor only then. Both the control and its repository item register the editor under a fixed
 * type name, so editors and designers can create it by name. The key handlers refresh the cursor
 * as soon as Ctrl is pressed or released, without waiting for mouse movement.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.HyperLinkEditControl
{
    public class ElrivioHyperLinkEditControl : HyperLinkEdit
    {
        public override string EditorTypeName => "ElrivioHyperLinkEditControl";

        /// <summary>
        /// Hides the base Properties and casts them to the registered repository item type.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemElrivioHyperLinkEditControl Properties => base.Properties as RepositoryItemElrivioHyperLinkEditControl;

        /// <summary>
        /// Registration runs before the first instance so the designer and repository can resolve
        /// the "ElrivioHyperLinkEditControl" type name.
        /// </summary>
        static ElrivioHyperLinkEditControl()
        {
            RepositoryItemElrivioHyperLinkEditControl.RegisterElrivioHyperLinkEditControl();
        }

        public ElrivioHyperLinkEditControl()
        {
            this.KeyDown += new KeyEventHandler(ElrivioHyperLinkEditControl_KeyDown);
            this.KeyUp += new KeyEventHandler(ElrivioHyperLinkEditControl_KeyUp);
            this.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(ElrivioHyperLinkEditControl_OpenLink);
        }

        /// <summary>
        /// Marks the event handled, which blocks opening, unless the modifier state is exactly
        /// Control; Ctrl+Shift blocks it too.
        /// </summary>
        private void ElrivioHyperLinkEditControl_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
            if (Control.ModifierKeys != Keys.Control)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reacts only to the Ctrl key itself, so the cursor changes right away when Ctrl is let
        /// go.
        /// </summary>
        private void ElrivioHyperLinkEditControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == (int)Keys.ControlKey)
            {
                CheckMouseCursorShape(Control.MousePosition);
            }
        }

        private void ElrivioHyperLinkEditControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == (int)Keys.ControlKey)
            {
                CheckMouseCursorShape(Control.MousePosition);
            }
        }

        /// <summary>
        /// Ignores the point and replaces the base cursor logic: a hand with Ctrl alone held,
        /// otherwise an arrow.
        /// </summary>
        protected override void CheckMouseCursorShape(Point pt)
        {
            if (Control.ModifierKeys == Keys.Control)
            {
                Cursor.Current = Cursors.Hand;
            }
            else
            {
                Cursor.Current = Cursors.Arrow;
            }
        }
    }


    /// <summary>
    /// The attribute names the static method that registers this repository item.
    /// </summary>
    [UserRepositoryItem(nameof(RegisterElrivioHyperLinkEditControl))]
    public class RepositoryItemElrivioHyperLinkEditControl : RepositoryItemHyperLinkEdit
    {
        public const string ElrivioHyperLinkEditControlName = "ElrivioHyperLinkEditControl";

        public override string EditorTypeName => ElrivioHyperLinkEditControlName;

        static RepositoryItemElrivioHyperLinkEditControl()
        {
            RegisterElrivioHyperLinkEditControl();
        }

        /// <summary>
        /// Reuses the stock HyperLinkEdit view info and painter, so only the behaviour differs from
        /// the base editor.
        /// </summary>
        public static void RegisterElrivioHyperLinkEditControl()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(
                ElrivioHyperLinkEditControlName, typeof(ElrivioHyperLinkEditControl), typeof(RepositoryItemElrivioHyperLinkEditControl)
                , typeof(HyperLinkEditViewInfo), new HyperLinkEditPainter(), true));
        }
    }
}
