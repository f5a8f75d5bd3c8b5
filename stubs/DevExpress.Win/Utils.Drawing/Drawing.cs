// Stands in for DevExpress.Utils.Drawing (the painting cache and the object painters of the skins), written from this
// project's callers: a cache wraps a Graphics; painters draw nothing.
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    public class GraphicsCache
    {
        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; }
        public void DrawRectangle(Pen pen, Rectangle rectangle) => Graphics?.DrawRectangle(pen, rectangle);
        /// <summary>
        /// A new brush each call in this stub; DevExpress caches them.
        /// </summary>
        public Brush GetSolidBrush(Color color) => new SolidBrush(color);
        public Pen GetPen(Color color, int width) => new Pen(color, width);
        public void DrawImage(Image image, RectangleF rectangle) => Graphics?.DrawImage(image, rectangle);
        public void DrawString(string text, Font font, Color color, RectangleF rectangle, StringFormat format) { using (var b = new SolidBrush(color)) Graphics?.DrawString(text, font, b, rectangle, format); }
        public void FillRectangle(Brush brush, RectangleF rectangle) => Graphics?.FillRectangle(brush, rectangle);
        public void FillRectangle(Color color, RectangleF rectangle) { using (var b = new SolidBrush(color)) FillRectangle(b, rectangle); }
        public void DrawRectangle(Pen pen, RectangleF rectangle) => Graphics?.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }

    public class ObjectInfoArgs
    {
        public GraphicsCache Cache { get; set; }
        public Rectangle Bounds { get; set; }
        public ObjectState State { get; set; }
    }

    public class ObjectPainter
    {
        /// <summary>
        /// Draws nothing in this stub, unlike DevExpress painters, which paint the object in the
        /// skin's look.
        /// </summary>
        public virtual void DrawObject(ObjectInfoArgs e) { }
        protected virtual ObjectInfoArgs UpdateInfo(ObjectInfoArgs e) => e;
    }

    [System.Flags]
    public enum ObjectState { Normal = 0, Hot = 1, Disabled = 4 }
}
