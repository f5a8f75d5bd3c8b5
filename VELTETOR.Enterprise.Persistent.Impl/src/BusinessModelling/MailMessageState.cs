/*
 * Sending states of a mail message, stored as a byte and numbered from 1.
 */
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum MailMessageState : byte
    {
        /// <summary>
        /// Because numbering starts at 1, default(MailMessageState) is 0, which matches no named
        /// state.
        /// </summary>
        [ImageName("Enum_MailMessageState_Draft")]
        Draft = 1,
        [ImageName("Enum_MailMessageState_Waiting")]
        Waiting = 2,
        [ImageName("Enum_MailMessageState_SuccessfullySent")]
        SuccessfullySent = 3,
        [ImageName("Enum_MailMessageState_LastSendingFailed")]
        LastSendingFailed = 4,
        [ImageName("Enum_MailMessageState_CanceledByUser")]
        CanceledByUser = 5,

        /// <summary>
        /// Other names of the values above.
        /// </summary>
        Idle = Draft,
        /// <summary>
        /// This alias has Waiting's stored value 2, so comparisons and switch cases cannot tell the
        /// two names apart.
        /// </summary>
        RetryPending = Waiting,
        Error = LastSendingFailed,
        Cancel = CanceledByUser
    }
}
