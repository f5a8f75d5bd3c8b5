namespace VELTETOR.Utils.IO;

/// <summary>
/// An output that can be muted: while <see cref="IsOutputMuted"/> is true nothing is written.
/// </summary>
public interface ISilencedStandardOutput
{
    bool IsOutputMuted { get; set; }
}
