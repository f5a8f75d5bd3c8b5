/*
 * Exposes one process-wide flag for integration test mode that any caller can read or set.
 */
namespace VELTETOR.BOMES;

public static class BomesEnvironment
{
    /// <summary>
    /// Stays false until some caller sets it.
    /// </summary>
    public static bool IntegrationTestModeEnabled { get; set; }
}
