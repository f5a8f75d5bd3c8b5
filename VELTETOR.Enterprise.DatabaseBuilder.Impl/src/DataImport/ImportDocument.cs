/*
 * Wraps either an XML or a JSON document. Each constructor sets only one of them, so the other
 * property stays null.
 */
using System.Xml;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport
{
    public class ImportDocument
    {
        public XmlDocument Xml { get; }

        public JsonObject Json { get; }
        
        public ImportDocument(XmlDocument xml)
        {
            Xml = xml;
        }

        public ImportDocument(JsonObject json)
        {
            Json = json;
        }
    }
}
