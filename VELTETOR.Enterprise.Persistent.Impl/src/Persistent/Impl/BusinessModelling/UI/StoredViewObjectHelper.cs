/*
 * Supplies localized captions for stored views, filters and dashboards, and picks a free numbered
 * name for a stored object.
 */
using VELTETOR.Enterprise.Persistent.Impl.Localization;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;

public static class StoredViewObjectHelper
{
    public static string MESSAGE_CAPTION => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectHelper_Message_Caption;
    public static string STORED_VIEW_CAPTION => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectHelper_Stored_List_View;
    public static string STORED_DATASET_CAPTION => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectHelper_Stored_Filter;
    public static string STORED_HEADER_COLUMNS_CAPTION => "Columns";
    public static string UNIQUE_MESSAGE => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectHelper_Unique_Message;
    public static string DASHBOARD_DATA_CAPTION => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectHelper_DASHBOARD_DATA_CAPTION_Dashboard;

    public static string FindNextAvailableName(string[] usedNames, string storedObjectName)
    {
        // Tries "name (1)", "name (2)" and so on, up to usedNames.Length + 1, and takes the first
        // candidate that no used name starts with; for example, with "View (1)" and "View (2)"
        // used, the result is "View (3)".
        for (int i = 1; i < usedNames.Length + 2; i++)
        {
            var candidate = $"{storedObjectName} ({i})";
            // The prefix test also rejects "View (1)" when only "View (10)" is used, because "View
            // (10)" starts with "View (1)".
            if (!usedNames.Any(x => x.StartsWith(candidate)))
            {
                return candidate;
            }
        }
        throw new InvalidOperationException("Name must be find");
    }
}
