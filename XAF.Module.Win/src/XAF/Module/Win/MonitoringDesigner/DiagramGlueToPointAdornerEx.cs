/*
 * Overrides the glue-to-point adorner's Draw, which only initializes the draw arguments from the
 * graphics cache, view info and default appearances. It issues no drawing call of its own and does
 * not call the base Draw.
 */
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraDiagram.Adorners;
using DevExpress.XtraDiagram.Paint;
using DevExpress.XtraDiagram.ViewInfo;

namespace XAF.Module.Win.MonitoringDesigner;

internal class DiagramGlueToPointAdornerEx : DiagramGlueToPointAdorner
{
    public DiagramGlueToPointAdornerEx(SizeF pointSize, IAdornerController controller) : base(pointSize, controller)
    {
    }

    public override void Draw(GraphicsCache cache, DiagramControlViewInfo ViewInfo)
    {
        var drawArgs = new DiagramGlueToPointAdornerObjectInfoArgs();
        drawArgs.Cache = cache;

        drawArgs.Initialize(ViewInfo, ViewInfo.DefaultAppearances, this);
    }

    private static void DrawPoint(DiagramGlueToPointAdornerObjectInfoArgs drawArgs)
    {
        drawArgs.Graphics.FillEllipse(Brushes.Red, drawArgs.PointRect.X - 3, drawArgs.PointRect.Y - 3, 10, 10);
    }
}
