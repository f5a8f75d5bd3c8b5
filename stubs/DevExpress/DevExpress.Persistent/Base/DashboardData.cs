// Stands in for DevExpress.Persistent.Base.IDashboardData (a stored dashboard), written from this project's callers.
namespace DevExpress.Persistent.Base
{
    public interface IDashboardData
    {
        /// <summary>Whether the dashboard's title follows the name of its record.</summary>
        bool SynchronizeTitle { get; set; }

        /// <summary>The dashboard as stored XML.</summary>
        string Content { get; set; }
    }
}
