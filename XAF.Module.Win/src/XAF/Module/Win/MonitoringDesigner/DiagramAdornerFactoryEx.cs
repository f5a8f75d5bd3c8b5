/*
 * Re-implements three IAdornerFactory members of the DevExpress diagram adorner factory, so calls
 * made through that interface get the custom subclasses: a glue-to-point adorner with a 4×4 point
 * size, a glue-to-item adorner, and connection-point adorners with 8×8 rectangles.
 */
using System.Drawing;
using DevExpress.Diagram.Core;
using DevExpress.XtraDiagram;
using DevExpress.XtraDiagram.Adorners;

namespace XAF.Module.Win.MonitoringDesigner;

internal class DiagramAdornerFactoryEx : DiagramAdornerFactory, IAdornerFactory
{

    public DiagramAdornerFactoryEx(DiagramControl diagram) : base(diagram)
    {
    }


    IAdorner<IGlueToPointAdorner> IAdornerFactory.CreateGlueToPointAdorner()
    {
        return GetController().Create(x => new DiagramGlueToPointAdornerEx(new System.Drawing.SizeF(4, 4), x));
    }

    IAdorner<IGlueToPointAdorner> IAdornerFactory.CreateGlueToItemAdorner()
    {
        return GetController().Create(x => new DiagramGlueToItemAdornerEx(x));
    }

    IAdorner<IConnectionPointsAdorner> IAdornerFactory.CreateConnectionPointsAdorner()
    {
        return GetController()
            .Create(x => new DiagramConnectionPointsAdornerEx(new Size(8, 8), x));
    }
}
