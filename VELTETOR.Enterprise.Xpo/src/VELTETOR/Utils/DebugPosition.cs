using System.Diagnostics;

namespace VELTETOR.Utils;

/// <summary>
/// Marks a place in the code where a developer should look: with a debugger attached the program
/// stops there; without one nothing happens.
/// </summary>
public static class DebugPosition
{
    /// <summary>
    /// Writes the message to the debug output and breaks into an attached debugger.
    /// </summary>
    public static void Break(string message)
    {
        if (Debugger.IsAttached)
        {
            Debug.WriteLine(message);
            Debugger.Break();
        }
    }
}
