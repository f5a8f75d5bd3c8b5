using Xunit;

namespace VELTETOR.Enterprise.Persistent.Tests;

/// <summary>
/// A test whose job makes a thumbnail through SkiaSharp (every stored document gets one). Under Mono (the net48 test
/// run here) SkiaSharp's native stream set-up now and then aborts the process, so there the test is skipped.
/// </summary>
public sealed class SkiaFactAttribute : FactAttribute
{
    public SkiaFactAttribute()
    {
        if (Type.GetType("Mono.Runtime") != null)
            Skip = "SkiaSharp's native stream set-up may abort the process under Mono.";
    }
}
