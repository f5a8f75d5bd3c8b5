/*
 * Settings for database creation: a PostGIS flag, off by default, and a collation name.
 */
namespace VELTETOR.Data.Db
{
    public class CreateDatabaseOptions
    {
        public bool UsePostgis { get; set; }
        public string Collation { get; set; } = "Latin1_General_CI_AI";
    }
}
