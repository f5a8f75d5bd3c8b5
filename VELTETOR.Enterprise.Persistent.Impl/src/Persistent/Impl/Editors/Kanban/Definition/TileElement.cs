namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

using System;
using System.ComponentModel;
using DevExpress.Drawing;
using DevExpress.Utils;

/// <summary>
/// Represents the Kanban element.
/// </summary>
public class TileElement
{
    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    public int Width { get; set; }

    /// <summary>
    /// Gets or sets the height.
    /// </summary>
    public int Height { get; set; }

    /// <summary>
    /// Gets the element row.
    /// </summary>
    public TileRow Row { get; }

    /// <summary>
    /// Gets the element column.
    /// </summary>
    public TileColumn Column { get;  }

    /// <summary>
    /// Gets or sets the field name that belongs to the type of the Kanban data source.
    /// </summary>
    public string FieldName { get; set; }

    /// <summary>
    /// Gets or sets the static text.
    /// </summary>
    public string StaticText { get; set; }

    /// <summary>
    /// Gets or sets the function that is used to paint the desired foreground color to the text.
    /// </summary>
    public Func<object, System.Drawing.Color> DynamicForeColor { get; set; }

    /// <summary>
    /// Gets or sets the maximum line count.
    /// </summary>
    [DefaultValue(0)]
    public int MaxLineCount { get; set; }

    /// <summary>
    /// Gets or sets whether an element will change its own image and color (through a DynamicForeColor function).
    /// See the DevEpress.Data documentation for more details.
    /// </summary>
    public DevExpress.Utils.DefaultBoolean AnimateTransition { get; set; }

    /// <summary>
    /// Gets or sets whether the element'z image content is shown.
    /// </summary>
    [DefaultValue(true)]
    public bool ImageVisible { get; set; }

    /// <summary>
    /// Gets or sets a value whether an element'z text content is shown.
    /// </summary>
    [DefaultValue(true)]
    public bool TextVisible { get; set; }

    /// <summary>
    /// Gets or sets the text horizontal alignment.
    /// </summary>
    public KanbanContentAlignment TextAlignment { get; set; }

    /// <summary>
    /// Gets or sets the image horizontal alignment.
    /// </summary>
    public KanbanContentAlignment ImageAlignment { get; set; }

    /// <summary>
    /// Gets or sets the font.
    /// </summary>
    public DXFont Font { get; set; }

    /// <summary>
    /// Gets or sets the fore color.
    /// </summary>
    public System.Drawing.Color ForeColor { get; set; }

    /// <summary>
    /// Gets or sets the format string.
    /// </summary>
    public string FormatString { get; set; }

    /// <summary>
    /// Gets or sets whether an element's value's image will be shown instead of the value itself for Enums. See the DevEpress.Data documentation for more details.
    /// </summary>
    [DefaultValue(true)]
    public bool ShowImagesForEnums { get; set; } = true;

    /// <summary>
    /// Gets or sets the ConditionalAppearanceModule's rule field name
    /// (https://docs.devexpress.com/eXpressAppFramework/113194/ui-building-blocks/module-reference/conditional-appearance-module)
    /// to control the element'z visibility.
    /// </summary>
    public string ConditionalValueVisibilityFieldName { get; set; }

    /// <summary>
    /// Internal: every element is created by TileDefinition together with its row and column.
    /// </summary>
    internal TileElement(TileRow row, TileColumn column)
    {
        Row = row;
        Column = column;
        ImageVisible = true;
        TextVisible = true;
        // -1 is the width and height value for an element that has not been given an explicit
        // size.
        Width = -1;
        Height = -1;
        ForeColor = System.Drawing.Color.Black;
        // Each element gets its own default font of 9.7pt regular. The header helpers below
        // replace it.
        Font = new("Segoe UI", 9.7f, DXFontStyle.Regular, DXGraphicsUnit.Point);
    }

    /// <summary>
    /// These helpers overwrite any font or color set earlier, so call them before any custom
    /// changes.
    /// </summary>
    public void SetDefaultMainHeaderFont() => Font = new DXFont("Segoe UI", 11, DXFontStyle.Bold, DXGraphicsUnit.Point);

    public void SetDefaultSecondaryHeaderFont() => Font = new DXFont("Segoe UI", 9.5f, DXFontStyle.Bold, DXGraphicsUnit.Point);

    public void SetDefaultSecondaryHeaderForeColor() => ForeColor = System.Drawing.Color.DimGray;
}
