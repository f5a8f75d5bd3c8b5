/*
 * Wraps one import document as either a JSON object or an XML document, and sorts it into a
 * dashboard or a stored view. The factory methods check the JSON 'ObjectType' string or the XML
 * root element name. They return null for any other kind, and the importers use that null to drop
 * the document. JSON is checked first, so a document that has JSON is never classified by its XML.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.StoredComponents;

public class StoredComponentDocument
{
    public System.Xml.XmlDocument? XmlDocument { get; }
    public System.Text.Json.Nodes.JsonObject? JsonObject { get; }

    /// <summary>
    /// Each private constructor sets exactly one of the two properties and leaves the other null.
    /// </summary>
    private StoredComponentDocument(System.Xml.XmlDocument xmlDocument)
        => XmlDocument = xmlDocument;

    private StoredComponentDocument(System.Text.Json.Nodes.JsonObject jsonObject)
        => JsonObject = jsonObject;

    public static StoredComponentDocument? ParseDashboard(ImportDocument document)
    {
        if (document?.Json is not null)
        {
            var type = (document?.Json).GetStringOrDefault("ObjectType");
            // Matching is exact and case-sensitive. For example, 'DashboardData' is accepted but
            // 'dashboard' is not.
            if (type is not null && (type is "Dashboard" or "DashboardData"))
            { return new StoredComponentDocument(document?.Json!); }
        }
        else if (document?.Xml is not null)
        {
            if (document.Xml.DocumentElement.Name == "DashboardData")
            { return new StoredComponentDocument(document?.Xml!); }
        }

        return null;
    }

    public static StoredComponentDocument? ParseStoredView(ImportDocument document)
    {
        if (document?.Json is not null)
        {
            var type = (document?.Json).GetStringOrDefault("ObjectType");
            // The JSON list accepts 'StoredView', which the XML root-name list below does not
            // include.
            if (type is not null && (type is "StoredFilter" or "StoredHeader" or "StoredView" or "StoredListView"))
            { return new StoredComponentDocument(document?.Json!); }
        }
        else if (document?.Xml is not null)
        {
            if (document.Xml.DocumentElement.Name == "StoredFilter"
                || document.Xml.DocumentElement.Name == "StoredHeader"
                || document.Xml.DocumentElement.Name == "StoredListView")
            { return new StoredComponentDocument(document?.Xml!); }
        }

        return null;
    }
}
