/*
 * Pairs an import error message with a flag marking it as a related-object error; both stay
 * settable after construction.
 */
namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Metadata
{
    public class ImportError
    {
        public ImportError(bool isRealtedObjectError, string message)
        {
            IsRealtedObjectError = isRealtedObjectError;
            Message = message;
        }

        public bool IsRealtedObjectError { get; set; }

        public string Message { get; set; }
    }
}
