/*
 * Non-persistent dialog object holding the data needed to copy a monitoring board: the source
 * board, a required new board name and a JSON text field. The source board is hidden from the UI
 * and is expected to be assigned by the caller. Both string setters trim the incoming value
 * through StringUtils.TrimToEmptyString before storing it with SetPropertyValue. The required-name
 * rule is checked only in the Save context.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Utils;

using System.ComponentModel;

namespace VELTETOR.BOMES.Persistent.Dialogs
{
    /// <summary>
    /// Dialog class for copying a monitoring board.
    /// </summary>
    [DomainComponent]
    [TypeId("0c0cb16e-8819-47f4-82de-acffdbf22447")]
    public class CopyMonitoringBoardDialog : BaseNonPersistentClass
    {
        /// <summary>
        /// Fixed caption text; the setter is internal, so only code in the same assembly can change
        /// it.
        /// </summary>
        public string Name { get; internal set; } = "Replicate Monitoring Board";

        private string newBoardName = string.Empty;

        private string monitoringBoardJson = string.Empty;

        public CopyMonitoringBoardDialog(Session session)
            : base(session)
        {
        }

        [MemberDesignTimeVisibility(false)]
        [Browsable(false)]
        public MonitoringBoard MonitoringBoard { get; set; } = default!;


        /// <summary>
        /// ImmediatePostData makes the UI commit each edit of the name right away rather than when
        /// the editor loses focus.
        /// </summary>
        [ImmediatePostData]
        [RuleRequiredField("CopyMonitoringBoardDialog_NewBoardName_Required", DefaultContexts.Save)]
        public string NewBoardName
        {
            get
            {
                return newBoardName;
            }
            set
            {
                SetPropertyValue(nameof(NewBoardName), ref newBoardName, StringUtils.TrimToEmptyString(value));
            }
        }


        /// <summary>
        /// Shows the JSON in a three-row text editor.
        /// </summary>
        [ModelDefault("RowCount", "3")]
        public string MonitoringBoardJson
        {
            get
            {
                return monitoringBoardJson;
            }
            set
            {
                SetPropertyValue(nameof(MonitoringBoardJson), ref monitoringBoardJson, StringUtils.TrimToEmptyString(value));
            }
        }
    }
}
