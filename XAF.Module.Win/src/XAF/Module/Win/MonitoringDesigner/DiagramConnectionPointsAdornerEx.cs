/*
 * Replaces the drawing of a diagram's connection points. Draw initializes the draw arguments from
 * the view info and then paints every point rectangle itself, without calling the base Draw.
 */
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraDiagram.Adorners;
using DevExpress.XtraDiagram.Paint;
using DevExpress.XtraDiagram.Utils;
using DevExpress.XtraDiagram.ViewInfo;

namespace XAF.Module.Win.MonitoringDesigner;

internal class DiagramConnectionPointsAdornerEx : DiagramConnectionPointsAdorner
{
    public DiagramConnectionPointsAdornerEx(SizeF rectSize, IAdornerController controller) : base(rectSize, controller)
    {
    }

    public override void Draw(GraphicsCache cache, DiagramControlViewInfo ViewInfo)
    {
        var drawArgs = new DiagramConnectionPointsAdornerObjectInfoArgs
        {
            Cache = cache
        };
        drawArgs.Initialize(ViewInfo, ViewInfo.DefaultAppearances, this);
        drawArgs.Rects.ForEachPoint(rect => { DrawConnectionPoint(drawArgs, rect); });
    }

    private static void DrawConnectionPoint(DiagramConnectionPointsAdornerObjectInfoArgs drawArgs, RectangleF displayRect)
    {
        // Every point uses the same fixed amber color: a filled rectangle plus a cloud effect with
        // intensity 200 around it.
        var color = Color.FromArgb(250, 201, 87);
        DrawUtils.FillRectangle(drawArgs.Cache, displayRect, color, 1, 1);
        DrawUtils.DrawRectangularCloudEffect(drawArgs.Cache, color, displayRect, 200);
    }
}
