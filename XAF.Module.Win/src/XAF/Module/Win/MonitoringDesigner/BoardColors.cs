/*
 * Holds the colors used to paint monitoring boards: the background, label and accent colors stay
 * null until assigned, Black and White start with fixed values, and the SVG palette is given once
 * to the constructor.
 */
using System.Drawing;
using DevExpress.Utils.Svg;

namespace XAF.Module.Win.MonitoringDesigner;

public class BoardColors
{
    public BoardColors(SvgPalette svgPallete)
    {
        SvgPallete = svgPallete;
    }

    public Color? MonitoringBoardBackground { get; set; }
    public Color? MonitoringBoardInstanceBackground { get; set; }
    public Color? MonitoringBoardInstanceLabelBackground { get; set; }
    public Color Black { get; set; } = Color.Gray;
    public Color White { get; set; } = Color.White;
    public Color? BlueColor { get; set; }
    public Color? RedColor { get; set; }
    public Color? GreenColor { get; set; }
    public SvgPalette SvgPallete { get; }
}
