/*
 * Overrides the glue-to-item adorner's Draw, which only initializes the draw arguments from the
 * cache, view info and default appearances. It issues no drawing call of its own and does not call
 * the base Draw.
 */
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraDiagram.Adorners;
using DevExpress.XtraDiagram.Paint;
using DevExpress.XtraDiagram.ViewInfo;

namespace XAF.Module.Win.MonitoringDesigner;

internal class DiagramGlueToItemAdornerEx : DiagramGlueToItemAdorner
{
    public DiagramGlueToItemAdornerEx(IAdornerController controller) : base(controller)
    {
    }

    public override void Draw(GraphicsCache cache, DiagramControlViewInfo ViewInfo)
    {
        var drawArgs = new DiagramGlueToItemAdornerObjectInfoArgs();
        drawArgs.Cache = cache;

        drawArgs.Initialize(ViewInfo, ViewInfo.DefaultAppearances, this);
    }

    private static void DrawRectangle(DiagramGlueToItemAdornerObjectInfoArgs drawArgs)
    {
        drawArgs.Cache.DrawRectangle(new Pen(Brushes.Red), drawArgs.DisplayBounds);
    }
}
