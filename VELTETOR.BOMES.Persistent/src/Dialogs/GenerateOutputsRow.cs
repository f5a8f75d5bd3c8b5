/*
 * One selectable row in a list of outputs to generate, pairing an action with an output text and
 * an optional processing node. Action, Output and ProcessingNode are fixed by the constructor and
 * read-only afterwards. Execute is the only editable value and marks whether the row should be
 * run.
 */
using System;
using System.ComponentModel;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;

using DevExpress.Persistent.Base;
using DevExpress.Xpo;

using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using DevExpress.Data.Filtering;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Logging;

namespace VELTETOR.BOMES.Persistent.Dialogs
{
    [DomainComponent]
    [TypeId("1b0cb16e-7819-47f4-82de-dcffdbf27247")]
    public class GenerateOutputsRow : BaseNonPersistentClass
    {
        /// <summary>
        /// Defaults to true, so a new row is selected for execution until the user clears it.
        /// </summary>
        private bool execute = true;        

        public GenerateOutputsRow(Session session, GenerateOutputsRowAction action, string output, ProcessingNode? processingNode = null)
            : base(session)
        {
            Action = action;
            Output = output;
            ProcessingNode = processingNode;
        }

        [ImmediatePostData]
        public bool Execute
        {
            get { return execute; }
            set { SetPropertyValue(nameof(Execute), ref execute, value); }
        }

        public GenerateOutputsRowAction Action { get; }

        public string Output { get; }

        /// <summary>
        /// Hidden from the UI; null when the constructor is called without a node.
        /// </summary>
        [Browsable(false)]
        public ProcessingNode? ProcessingNode { get; }
    }
}
