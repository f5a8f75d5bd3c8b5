using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Installer.CustomControls
{

    /// <summary>
    /// Represents a custom CheckBox control that supports ImageList images, custom text colors, and designer serialization.
    /// </summary>
    internal class ImageStateCheckBox : CheckBox
    {
        /// <summary>
        /// Null is a third, indeterminate state shown with a separate image and a warning colour,
        /// independent of the base Checked property.
        /// </summary>
        private bool? _customChecked = null;  // Use bool? to support three states

        /// <summary>
        /// Gets or sets the custom checked state of the CheckBox. 
        /// If set to true, shows the check images; if set to false, shows the uncheck images; if null, shows the default image.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(null)]
        public bool? CustomChecked
        {
            get => _customChecked;
            set
            {
                _customChecked = value;
                // Repaint is needed because OnPaint reads CustomChecked, not Checked.
                Invalidate();  // Refresh the control to reflect the new state
            }
        }

        /// <summary>
        /// Initializes a new instance of the ImageStateCheckBox class and sets default properties.
        /// </summary>
        public ImageStateCheckBox()
        {
            // Set default properties
            Appearance = Appearance.Normal;
            FlatStyle = FlatStyle.Flat;
            TextAlign = ContentAlignment.MiddleRight;
            ImageAlign = ContentAlignment.MiddleLeft;
            Font = new Font("Segoe UI", 10, FontStyle.Regular);

            // UserPaint routes all drawing through OnPaint so the images below replace the
            // standard check glyph.
            SetStyle(ControlStyles.UserPaint, true);  // Allow custom painting
        }

        /// <summary>
        /// Handles the custom painting of the CheckBox control, drawing the appropriate image and text based on the checked state.
        /// </summary>
        /// <param name="pevent">The PaintEventArgs containing information about the paint event.</param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            // Do not draw if ImageList is not set or images are missing
            if (this.ImageList == null || this.ImageList.Images.Count < 2)
            {
                // With fewer than 2 images the base rendering is left as is, since indexes 0 and 1
                // are required.
                return;
            }

            // Clear the background
            pevent.Graphics.Clear(BackColor);

            Image img;
            Color drawColor;

            // Choose the correct image and text color based on the CustomChecked state
            if (CustomChecked != null)
            {
                if (CustomChecked == true)
                {
                    img = this.ImageList.Images[1];  // Check image
                    drawColor = ForeColor;
                }
                else
                {
                    img = this.ImageList.Images[0];  // Uncheck image
                    drawColor = ForeColor;
                }
            }
            else
            {
                // Default image (if more than 2 images exist)
                img = this.ImageList.Images.Count > 2 ? this.ImageList.Images[2] : this.ImageList.Images[0];
                // The null state draws in OrangeRed only while ForeColor is the default
                // ControlText; a custom ForeColor is kept. Image index 2 is used when present,
                // otherwise index 0.
                drawColor = ForeColor == SystemColors.ControlText ? Color.OrangeRed : ForeColor;
            }

            // Draw the selected image
            pevent.Graphics.DrawImage(img, new Rectangle(0, 2, 20, 20));

            // Draw the text next to the image
            TextRenderer.DrawText(pevent.Graphics, Text, Font, new Point(22, 2), drawColor);
        }

        private void InitializeComponent()
        {
        }
    }
}
