/*
 * Maps a colour enum value to a fixed hex colour string through a single switch expression.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Reporting;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise;

/// <summary>
/// When a member is added to SvgImageColor, ToHexColor needs a matching switch arm. Without one,
/// calls for that value reach the throwing default.
/// </summary>
public static class ModelUiExtension
{
    /// <summary>
    /// Hex codes for the five icon colours. Any other value throws.
    /// </summary>
    public static string ToHexColor(this SvgImageColor hexColor) => hexColor switch
    {
        SvgImageColor.Black => "#727272",
        SvgImageColor.Blue => "#1177D7",
        SvgImageColor.Green => "#039C23",
        SvgImageColor.Red => "#D11C1C",
        SvgImageColor.Yellow => "#FFB115",
        _ => throw ElrivioNotSupportedException.Create(hexColor)
    };
}
