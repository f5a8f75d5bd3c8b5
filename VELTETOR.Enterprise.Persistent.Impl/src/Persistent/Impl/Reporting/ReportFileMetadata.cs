/*
 * Describes an exported report file: its name, file extension and media type.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    public class ReportFileMetadata
    {
        public string Name { get; set; }

        public string Extension { get; set; }

        public string MediaType { get; set; }
    }
}
