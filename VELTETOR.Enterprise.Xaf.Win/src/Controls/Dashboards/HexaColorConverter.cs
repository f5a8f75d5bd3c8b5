using System;
using System.Drawing;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;

/// <summary>
/// Writes colours as hex strings, "#AARRGGBB" with the alpha channel or "#RRGGBB" without it, and reads both forms back;
/// an empty colour is written as null.
/// </summary>
public class HexaColorConverter : JsonConverter<Color>
{
    private readonly bool _includeAlpha;

    public HexaColorConverter(bool includeAlpha)
    {
        _includeAlpha = includeAlpha;
    }

    public override Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string? text = reader.TokenType == JsonTokenType.Null ? null : reader.GetString()?.TrimStart('#');
        if (string.IsNullOrEmpty(text))
        {
            return Color.Empty;
        }
        int value = int.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        // Six digits carry no alpha channel: the colour is opaque.
        return Color.FromArgb(text!.Length <= 6 ? unchecked((int)0xFF000000) | value : value);
    }

    public override void Write(Utf8JsonWriter writer, Color value, JsonSerializerOptions options)
    {
        if (value.IsEmpty)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStringValue(_includeAlpha ? $"#{value.A:X2}{value.R:X2}{value.G:X2}{value.B:X2}" : $"#{value.R:X2}{value.G:X2}{value.B:X2}");
    }
}
