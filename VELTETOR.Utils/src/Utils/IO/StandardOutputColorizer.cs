/*
 * Translates each of the sixteen StandardOutputColor members, one to one, to the ConsoleColor of
 * the same name, so callers can set console colours from the library's own enum.
 */
namespace VELTETOR.Utils.IO;

/// <summary>
/// Maps <see cref="StandardOutputColor"/> to console colours.
/// </summary>
public static class StandardOutputColorizer
{
    public static ConsoleColor ToConsoleColor(StandardOutputColor color)
    {
        // Any other value, such as an integer cast to StandardOutputColor that names no member,
        // reaches the discard arm and throws the exception that
        // ElrivioNotSupportedException.Create builds from that value.
        return color switch
        {
            StandardOutputColor.Black => ConsoleColor.Black,
            StandardOutputColor.DarkBlue => ConsoleColor.DarkBlue,
            StandardOutputColor.DarkGreen => ConsoleColor.DarkGreen,
            StandardOutputColor.DarkCyan => ConsoleColor.DarkCyan,
            StandardOutputColor.DarkRed => ConsoleColor.DarkRed,
            StandardOutputColor.DarkMagenta => ConsoleColor.DarkMagenta,
            StandardOutputColor.DarkYellow => ConsoleColor.DarkYellow,
            StandardOutputColor.Gray => ConsoleColor.Gray,
            StandardOutputColor.DarkGray => ConsoleColor.DarkGray,
            StandardOutputColor.Blue => ConsoleColor.Blue,
            StandardOutputColor.Green => ConsoleColor.Green,
            StandardOutputColor.Cyan => ConsoleColor.Cyan,
            StandardOutputColor.Red => ConsoleColor.Red,
            StandardOutputColor.Magenta => ConsoleColor.Magenta,
            StandardOutputColor.Yellow => ConsoleColor.Yellow,
            StandardOutputColor.White => ConsoleColor.White,
            _ => throw ElrivioNotSupportedException.Create(color)
        };
    }
}
