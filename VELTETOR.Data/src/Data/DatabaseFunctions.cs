/*
 * Holds a Postgres string-normalization switch, on by default, and a function name constant.
 */
namespace VELTETOR.Data
{
    public static class DatabaseFunctions
    {
        public static bool PostgresStringNormalizationEnabled { get; set; } = true;
        public const string POSTGRES_NORMALIZE_STRING = "public.normalize_ci_ai";
    }
}
