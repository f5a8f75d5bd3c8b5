namespace VELTETOR.Utils.IO;

/// <summary>
/// Text colour of <see cref="IStandardOutput"/>, independent of the console; <see cref="StandardOutputColorizer"/>
/// maps it to a <see cref="ConsoleColor"/>.
/// </summary>
public enum StandardOutputColor
{
    Black,
    DarkBlue,
    DarkGreen,
    DarkCyan,
    DarkRed,
    DarkMagenta,
    DarkYellow,
    Gray,
    DarkGray,
    Blue,
    Green,
    Cyan,
    Red,
    Magenta,
    Yellow,
    White,
}
