// Stands in for DevExpress.XtraGauges (gauge controls, circular gauges and their scale parts), written from this
// project's callers: gauges hold their scales, ranges, needles and labels and the brushes set on them; no drawing.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGauges.Core.Drawing;
using DevExpress.XtraGauges.Core.Model;

namespace DevExpress.XtraGauges.Win
{
    /// <summary>
    /// This stub is a plain WinForms control that only holds its gauges in a list that takes any
    /// object; unlike the DevExpress GaugeControl, it never draws them.
    /// </summary>
    public class GaugeControl : Control
    {
        public List<object> Gauges { get; } = new List<object>();
    }
}

namespace DevExpress.XtraGauges.Win.Gauges.Circular
{
    public class CircularGauge
    {
        public List<ArcScaleComponent> Scales { get; } = new List<ArcScaleComponent>();
        public List<ArcScaleNeedleComponent> Needles { get; } = new List<ArcScaleNeedleComponent>();
        public List<object> RangeBars { get; } = new List<object>();
        public List<LabelComponent> Labels { get; } = new List<LabelComponent>();
    }

    public class ArcScaleComponent
    {
        public BaseShapeAppearance AppearanceMajorTickmark { get; } = new BaseShapeAppearance();
        public BaseTextAppearance AppearanceTickmarkText { get; } = new BaseTextAppearance();
        public List<ArcScaleRange> Ranges { get; } = new List<ArcScaleRange>();
        public float MinValue { get; set; }
        public float MaxValue { get; set; } = 100;
        public ArcScaleRange CreateRange() => new ArcScaleRange();
    }

    public class ArcScaleRange
    {
        public float StartValue { get; set; }
        public float EndValue { get; set; }
        public float StartThickness { get; set; }
        public float EndThickness { get; set; }
        public float ShapeOffset { get; set; }
        public BaseShapeAppearance AppearanceRange { get; } = new BaseShapeAppearance();
    }

    public class ArcScaleNeedleComponent
    {
        public float ActualValue { get; set; }
        public BaseColorShader Shader { get; set; }
    }

    public class LabelComponent
    {
        public TextShape TextShape { get; } = new TextShape();
    }

    public class TextShape
    {
        public BaseTextAppearance AppearanceText { get; } = new BaseTextAppearance();
    }
}

namespace DevExpress.XtraGauges.Core.Model
{
    public class BaseShapeAppearance
    {
        public BrushObject ContentBrush { get; set; }
        public BrushObject BorderBrush { get; set; }
    }

    public class BaseTextAppearance
    {
        public BrushObject TextBrush { get; set; }
    }
}

namespace DevExpress.XtraGauges.Core.Base
{
    public class BaseObject { }
}

namespace DevExpress.XtraGauges.Core.Drawing
{
    /// <summary>Changes the colours a gauge element is drawn with.</summary>
    public class BaseColorShader : DevExpress.XtraGauges.Core.Base.BaseObject
    {
        public static BaseColorShader Empty { get; } = new BaseColorShader();
        protected virtual void Assign(string shaderData) { }
        protected virtual DevExpress.XtraGauges.Core.Base.BaseObject CloneCore() => new BaseColorShader();
        protected virtual string GetShaderDataTag() => "";
        protected virtual string GetShaderTypeTag() => "";
        protected virtual void ProcessCore(ref Color sourceColor) { }
        public Color Process(Color color) { ProcessCore(ref color); return color; }
    }

    public abstract class BrushObject : DevExpress.XtraGauges.Core.Base.BaseObject { }

    public class SolidBrushObject : BrushObject
    {
        public SolidBrushObject(Color color) { Color = color; }
        public Color Color { get; }
    }
}
