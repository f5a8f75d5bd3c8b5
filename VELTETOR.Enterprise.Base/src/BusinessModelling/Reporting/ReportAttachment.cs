/*
 * Holds a report attachment's file name and byte content, set only by the constructor; the array
 * is stored as passed.
 */
namespace VELTETOR.Enterprise.BusinessModelling.Reporting
{
    public class ReportAttachment
    {
        public byte[] Content { get; private set; }
        public string Filename { get; private set; }
        public ReportAttachment(string filename, byte[] content)
        {
            Filename = filename;
            Content = content;
        }


    }

}
