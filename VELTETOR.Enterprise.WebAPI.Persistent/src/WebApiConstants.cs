/*
 * Holds the DMS feature key, whose value equals its own name.
 */
namespace VELTETOR.Enterprise.WebAPI.Persistent;

public static class WebApiConstants
{
    public const String DMSApiFeature = nameof(DMSApiFeature);
}
