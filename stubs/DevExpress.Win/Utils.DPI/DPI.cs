// Stands in for DevExpress.Utils.DPI (scaling sizes to the screen's DPI), written from this project's callers: this
// stand-in scales by one.
namespace DevExpress.Utils.DPI
{
    public class ScaleHelper
    {
        public int ScaleHorizontal(int value) => value;
        public int ScaleVertical(int value) => value;
        public int DeScaleHorizontal(int value) => value;
        public int DeScaleVertical(int value) => value;
        public System.Drawing.Size ScaleSize(System.Drawing.Size size) => size;
    }
}

namespace DevExpress.Utils.DPI.Internal
{
    public interface IScaleDpiProvider
    {
        ScaleHelper ScaleDPI { get; }
    }
}
