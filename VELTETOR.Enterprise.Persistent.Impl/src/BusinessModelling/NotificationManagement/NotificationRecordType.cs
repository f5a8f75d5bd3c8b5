/*
 * Kinds of change a notification record reports: create, change, delete, and adding or removing
 * comments and documents.
 */
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement
{
    public enum NotificationRecordType
    {
        Create,
        Change,
        Delete,
        AddComment,
        ChangeComment,
        DeleteComment,
        AddDocument,
        DeleteDocument
    }
}
